/*
 * Implements the SM16719 chip plugin for multi-frequency scan boards, translating between
 * scan-board memory and editable per-frequency settings in both directions.
 * AnalysisChipRelatedDataV2_1 splits readback into 8192-byte frequency blocks, turning each valid
 * block into a frequency model, register values, a capability parameter and image-engine
 * coefficients. GetPackages reverses this by packing each frequency's header, cbb data and
 * registers back into the same block offsets, then appending fixed trailing writes and
 * colour-gamut packages. CardParam, Register and FrequencyDefaults are indexed in parallel by
 * frequency slot, and all methods read and write the shared _receiverCard. The remaining overrides
 * shape send buffers for normal, bad-point and power-on data, and forward auto-setting steps to
 * the chip's SmartSettings helper.
 */
using System;
using System.Collections.Generic;

using Common.Log;
using Common.Params;

using Nova.SILayer.HardwareWrapper;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;

using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;

using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using ChipCommon.Helper;
using ChipCommon.Factory;

using ScanBoardAccessor;
using FourthGenProtocolLib;

using Nova.DMLayer.Object.Cabinet;

using Nova.SampleFrameWork.Common;
using Common.Public.Enums;

using Common.SmartSetting.CommonData;

namespace Chip_SM16719_Pro.SupportFrequency
{
    /// <summary>
    /// Registers the plugin under the chip name and binds it to its frequency, add-frequency and
    /// capability-update implementations, which are named by assembly and type strings.
    /// </summary>
    [ChipPlugin("SM16719", "1", true,
        "1.0.0.1", "222222", MainFrmDllFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent",
        AddFrequencyFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY2", UpdateCapabilityFullName = "ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp", VsFreqVersion = FreVerionEnum.YS)]
    public class Chip_SM16719 : ChipAbstract2<Chip_SM16719_Capability>, ICommunication2, IConvertChipReadDataFromScanBoard, ICommonCbbInterface
    {

        public override float VsFreqVersion => 2.0f;

        /// <summary>
        /// Each capability releases its own references before the base class does its part.
        /// </summary>
        protected override void ClearCardParamReferences()
        {
            foreach (Chip_SM16719_Capability capability in CardParam)
            {
                capability.ClearReferences();
            }
            base.ClearCardParamReferences();
        }

        /// <summary>
        /// Only registers whose control DataContext is the SM16719 extend view model get their view
        /// model cleared. Registers without a control, or with a different DataContext, are left to
        /// the base call.
        /// </summary>
        protected override void ClearRegisterVMReferences()
        {
            if (Register?.Count > 0)
            {
                foreach (ChipCommon.Model.RegisterModel register in Register)
                {
                    if (register.UC_Resister?.DataContext is ViewModel.UC_SM16719_ExtendViewModel xvm)
                    {
                        xvm.ClearReferences();
                    }
                }
            }
            base.ClearRegisterVMReferences();
        }

        private int m_blackField;
        public override int Blackfield
        {
            get
            {
                return m_blackField;
            }
            set
            {
                m_blackField = 0;
                RaisePropertyChanged("Blackfield");
                if (_receiverCard != null && _receiverCard.ConstData != null && _receiverCard.ConstData.CapabilityParam != null)
                {
                    _receiverCard.ConstData.CapabilityParam.BlankOptPreSet = (ushort)m_blackField;
                }
            }
        }

        private static int GetRegisterIndexMsgValue(int listIndex, uint redFallback)
        {
            if (listIndex >= 14 && listIndex <= 16)
            {
                return 16 + (listIndex - 14);
            }

            if (listIndex >= 17 && listIndex <= 19)
            {
                return 19 + (listIndex - 17);
            }

            if (listIndex >= 21 && listIndex <= 23)
            {
                return 23 + (listIndex - 21);
            }

            return (int)((redFallback >> 8) & 0xFF);
        }

        /// <summary>
        /// Parses the per-frequency data first, then copies the card's blank preset into
        /// Blackfield. The null check on card is needed because the V2_1 parse can return early.
        /// </summary>
        public override void AnalysisChipRelatedData(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, ref ReceiverCard card)
        {
            AnalysisChipRelatedDataV2_1(readScanBoardParam, ref card);

            if (card != null)
            {
                Blackfield = (int)card.ConstData.CapabilityParam.BlankOptPreSet;
            }
        }

        /// <summary>
        /// Requires at least one full frequency block of readback. Any shorter, null or missing
        /// input leaves the card and models unchanged.
        /// </summary>
        public override void AnalysisChipRelatedDataV2_1(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, ref ReceiverCard card)
        {
            if (card == null || readScanBoardParam == null || readScanBoardParam.ChipAutoAdjustRefreshData == null || readScanBoardParam.ChipAutoAdjustRefreshData.Length < ConstValue.Instance.OneFrequencyDataLenghtOfV2_1)
            {
                return;
            }
            byte[] chipFreqData = readScanBoardParam.ChipAutoAdjustRefreshData;
            if (card.MutiModeCalibrationInfo == null)
            {
                card.MutiModeCalibrationInfo = new MutiModeCalibrationInfo();
            }
            if (card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList == null)
            {
                card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList = new List<OneMutiModePreciseGrayscaleCoef>();
            }
            // Coefficients from any earlier parse are dropped, so after a read the card holds only
            // what this readback produced.
            card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Clear();
            List<PreciseGrayscaleCoef> preciseGrayscaleCoefsList = new List<PreciseGrayscaleCoef>();

            // i walks the raw blocks, while j counts only the blocks whose header passed the
            // check. A block with a bad header is therefore skipped, and the next valid block
            // fills the same slot instead of leaving a gap.
            for (int i = 0, j = 0; i < chipFreqData.Length / ConstValue.Instance.OneFrequencyDataLenghtOfV2_1; i++)
            {
                byte[] oneFrequencyData = new byte[ConstValue.Instance.OneFrequencyDataLenghtOfV2_1];
                byte[] synPreamble = new byte[8];
                byte[] lk = new byte[1024];
                byte[] ll = new byte[1024];
                byte[] deltaE_data = new byte[2048];
                byte[] rbSiGray_data = new byte[2048];
                byte[] gSiGray_data = new byte[2048];
                byte[] matrixEnableData = new byte[9];


                // The source offset steps by a fixed 8192 bytes (16*512) per block. The loop count
                // instead comes from the configured per-frequency length.
                Array.Copy(chipFreqData, i * 16 * 512, oneFrequencyData, 0, oneFrequencyData.Length);
                // Block layout: the first 8 bytes of the cbb area are the sync header, 0-1023 is
                // cbb data, 1024-2047 is register data, 2048-4095 is deltaE, 4096-6143 is red/blue
                // and 6144-8191 is green gray data. The 9 matrix-enable bytes start at offset 474
                // inside the cbb area.
                Array.Copy(oneFrequencyData, 0, synPreamble, 0, synPreamble.Length);
                Array.Copy(oneFrequencyData, 0, lk, 0, 1024);
                Array.Copy(oneFrequencyData, 1024, ll, 0, ll.Length);
                Array.Copy(oneFrequencyData, 2048, deltaE_data, 0, deltaE_data.Length);
                Array.Copy(oneFrequencyData, 4096, rbSiGray_data, 0, rbSiGray_data.Length);
                Array.Copy(oneFrequencyData, 6144, gSiGray_data, 0, gSiGray_data.Length);
                Array.Copy(lk, 474, matrixEnableData, 0, matrixEnableData.Length);
                if (!ReadScanBoardParamHelper.VertifyAutoFre2_1Head(synPreamble)) //校验场频头
                {
                }
                else
                {
                    // The frequency is 125,000,000 divided by the little-endian 24-bit value in
                    // header bytes 0..2, truncated to a whole number. For example, bytes
                    // 0x40,0x42,0x0F give 1,000,000, so the frequency is 125.
                    float freq = (int)((float)(500 * 250000) / ((synPreamble[2] << 16) | (synPreamble[1] << 8) | synPreamble[0]));
                    // An existing slot is overwritten in place; otherwise a new fixed-frequency
                    // model is added. The code that follows indexes Register, CardParam and
                    // FrequencyDefaults by j, so each must have an entry for j by this point.
                    if (FrequencyDefaults != null && FrequencyDefaults.Count > j)
                    {
                        FrequencyDefaults[j].RangeValueMax = freq;
                        FrequencyDefaults[j].RangeValueMin = freq;
                        FrequencyDefaults[j].FrequencyType = FrequencyTypeEnum.Fixed;
                        FrequencyDefaults[j].FixedValue = freq;
                    }
                    else
                    {
                        AddFrequencyModel model = new AddFrequencyModel();
                        model.RangeValueMax = freq;
                        model.RangeValueMin = freq;
                        model.FrequencyType = FrequencyTypeEnum.Fixed;
                        model.FixedValue = freq;
                        AddItem(model);
                    }
                    // The register area is decoded into slot j's registers and the cbb area into
                    // the card. The registers are saved to the receiver before the capability is
                    // initialised from them.
                    ChipHelper.ConvertRegisterDataWithReadback(ll, Register[j].Registers);
                    NormalSingleton<ReceiverCardOperate>.Instance.AddressCbbDataToScanBoard(lk, ref card);
                    SaveRegisterDataToReceiver(card, j);
                    ICapabilityBase cardParam = CardParam[j];
                    if (cardParam != null)
                    {
                        cardParam.Init(this, Register[j].Registers, FrequencyDefaults[j], true);
                    }

                    // Image-engine coefficients are built per frequency from the three gray
                    // tables, the matrix-enable bytes and the card's colour-gamut data. A null
                    // result is simply not collected.
                    PreciseGrayscaleCoef oneFrequencyImageEngineData = ReadScanBoardParamHelper.ConvertImageEngineData(FrequencyDefaults[j], deltaE_data, rbSiGray_data, gSiGray_data, matrixEnableData, readScanBoardParam.ColorGamutData);
                    if (oneFrequencyImageEngineData != null)
                    {
                        preciseGrayscaleCoefsList.Add(oneFrequencyImageEngineData);
                    }
                    j++;
                }
            }
            // All frequencies' coefficients are stored together as one mode named "Mode1".
            // GetPackages looks coefficients up by the card's selected mode name.
            if (preciseGrayscaleCoefsList.Count > 0)
            {
                OneMutiModePreciseGrayscaleCoef oneMutiModePreciseGrayscaleCoef = new OneMutiModePreciseGrayscaleCoef();
                oneMutiModePreciseGrayscaleCoef.ModeName = "Mode1";
                oneMutiModePreciseGrayscaleCoef.PreciseGrayscaleCoefsList = preciseGrayscaleCoefsList;
                card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Add(oneMutiModePreciseGrayscaleCoef);
            }
        }

        /// <summary>
        /// Produces the write packages for every frequency. The generic type picks between the V4
        /// request form and the Block form, with matching addresses in each.
        /// </summary>
        public override List<TSource> GetPackages<TSource>()
        {
            OneMutiModePreciseGrayscaleCoef preciseGrayscaleCoefData = null;
            // Selects the coefficient set whose ModeName equals the card's currently selected
            // mode. If none matches, imageEngineData stays null.
            preciseGrayscaleCoefData = _receiverCard.MutiModeCalibrationInfo?.PreciseGrayscaleCoefsList.Find(item => item.ModeName == _receiverCard.Modes[_receiverCard.SelectChipModelIndex]);
            List<PreciseGrayscaleCoef> imageEngineData = preciseGrayscaleCoefData?.PreciseGrayscaleCoefsList;
            List<TSource> list = new List<TSource>();
            byte[] senddata = null;
            byte[] head_bak, data;
            uint currentAddress = 0;
            List<Chip_SM16719_Capability> param = CardParam;
            int delayTime = 0;
            CommonConstValue.Instance.IsSending = true;
            for (int i = 0; i < param.Count; i++)
            {
                // A capability with no frequency model is skipped, but later slots keep their own
                // i-based offsets.
                AddFrequencyModel model = param[i].GetFrequencyModel();

                if (model == null)
                    continue;
                float strVale = model.FixedValue;
                // Registers are synced and the UI values saved and applied before the cbb data is
                // read, so the buffer reflects the current edits.
                SyncRegisterDataToReceiver(_receiverCard, i);
                param[i].SaveUIParamToReceiverCard();
                param[i].UpdateCapability(-1);

                // Each send buffer is 2048 bytes: 1024 of cbb data whose first 8 bytes are
                // replaced by the frequency header, then up to 1024 register bytes. Shorter
                // sources leave the remainder zero.
                senddata = new byte[1024 + 1024];
                head_bak = param[i].CbbHeadToArray(strVale);

                data = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard);
                IReplacecbbAddress(data);
                byte[] register = ChipHelper.ChipRegValuesToBytes(Register[i].Registers);
                // i*8192 mirrors the stride used when reading. For example, slot 2 goes to offset
                // 16384, which in the Block form is address 0x37004000.
                currentAddress = (uint)(i * 16 * 512);
                Array.Copy(head_bak, 0, data, 0, head_bak.Length >= 8 ? 8 : head_bak.Length);
                Array.Copy(data, 0, senddata, 0, data.Length >= 512 * 2 ? 512 * 2 : data.Length);
                Array.Copy(register, 0, senddata, 512 * 2, register.Length >= 512 * 2 ? 512 * 2 : register.Length);
                if (typeof(TSource) == typeof(PackageRequestV4))
                {
                    list.Add((TSource)(object)GetPackage<PackageRequestV4>(new PackageRequestV4() { TagAddr = 169, DataFour = senddata, Offset = (int)currentAddress, SleepTime = delayTime }));
                }
                else
                {
                    list.Add((TSource)(object)GetPackage<PDLayer.Bin.Block>(SendPackage.GetBlock(senddata, 0x37000000u + currentAddress, delayTime, 0, 0)));
                }
            }
            CommonConstValue.Instance.IsSending = false;
            // After all frequency blocks come two fixed one-byte writes, value 5 at address 130
            // and a zero with a longer timeout, followed by the colour-gamut packages when any
            // were produced.
            List<TSource> temp = ImageEngineHelper.GetColorGamutPackageList<TSource>(imageEngineData);
            if (typeof(TSource) == typeof(PackageRequestV4))
            {
                list.Add((TSource)(object)GetPackage<PackageRequestV4>(new PackageRequestV4() { TagAddr = 160, DataFour = new byte[1] { 5 }, Offset = 130 }));
                list.Add((TSource)(object)GetPackage<PackageRequestV4>(new PackageRequestV4() { TagAddr = 163, DataFour = new byte[1], Offset = -1, Timeout = 2000, AfterTimeout = 100 }));
                if (temp?.Count > 0)
                {
                    list.AddRange(temp);
                }
            }
            else
            {
                list.Add((TSource)(object)GetPackage<PDLayer.Bin.Block>(SendPackage.GetBlock(new byte[1] { 5 }, 0x02000000u + 130, 0, 0, 0)));
                list.Add((TSource)(object)GetPackage<PDLayer.Bin.Block>(SendPackage.GetBlock(new byte[1], 0x01000000u + 193, 0, 5000, 100)));
                if (temp?.Count > 0)
                {
                    list.AddRange(temp);
                }
            }


            return list;
        }
        /// <summary>
        /// Copies one setting from the selected frequency's capability to every frequency, then
        /// saves and applies only the selected one. Any exception is logged with its message rather
        /// than thrown.
        /// </summary>
        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                // Nothing is synced while editing is in progress or when there are no
                // capabilities.
                if (ConstValue.Instance.IsEditing || CardParam?.Count == 0)
                {
                    return;
                }

                //不是同一参数模板不更新
                IChipCommon preModel = _receiverCard?.ChipList?[_receiverCard.SelectChipModelIndex] as IChipCommon;
                IChipCommon currentModel = this as IChipCommon;
                // Syncing happens only when the chip selected on the card has the same ModeName as
                // this instance.
                if (preModel == null || currentModel == null || preModel.ModeName != currentModel.ModeName)
                {
                    return;
                }
                // Parameter kinds other than the four listed copy nothing, but they still reach
                // the save and update calls below.
                switch (paramEnum)
                {
                    case ReceiverParamEnum.BlankTime:
                        CardParam.ForEach(x => x.BlankTime = CardParam[SelectIndex].BlankTime);
                        break;
                    case ReceiverParamEnum.OpenBlankTime:
                        CardParam.ForEach(x => x.BalnkStartTimecbb = CardParam[SelectIndex].BalnkStartTimecbb);
                        break;
                    case ReceiverParamEnum.ScanLine_Changepoint:
                        CardParam.ForEach(x => x.RowChangPointEndLabCbb = CardParam[SelectIndex].RowChangPointEndLabCbb);
                        break;
                    case ReceiverParamEnum.ScanLine_EndSelect:
                        CardParam.ForEach(x => x.RowCtrlEndCbb = CardParam[SelectIndex].RowCtrlEndCbb);
                        break;
                    default:
                        break;
                }
                CardParam[SelectIndex].SaveUIParamToReceiverCard();
                CardParam[SelectIndex].UpdateCapability(-1);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "SM16719场频2.1更新参数同步异常=>SynAllFreParam", Content = ex.Message, ErrLevel = ErrLevel.Error });
            }
        }


        /// <summary>
        /// 前辅助发送数据，更换地址及数据
        /// </summary>
        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            // The base replacement runs first. Byte 425 is then written only when the buffer has
            // at least 512 bytes: 0x55 when the red value of FailureLEDEliminationEn is 1,
            // otherwise 0x54.
            base.IReplace02Address(ref data, isSmartMode);
            if (data == null || data.Length < 512)
            {
                return;
            }
            data[425] = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterAddressMap.FailureLEDEliminationEn, RGBType.Red) == 1 ? (byte)0x55 : (byte)0x54;
        }
        /// <summary>
        /// cbb接收卡发送数据
        /// </summary>
        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            // Buffers shorter than 1024 bytes are returned untouched, without calling the base
            // class either.
            if (data == null || data.Length < 512 * 2)
            {
                return;
            }
            base.IReplacecbbAddress(data, isSmartMode);
            ChipHelper.IReplacecbbData(data, _receiverCard);
        }

        /// <summary>
        /// 坏点数据写入
        /// </summary>
        private void IReplacecbbBadPoint(byte[] data)
        {
            // Applies the normal cbb replacement, then sets byte 123 to 0x08, the same value used
            // for the bad-point register group. Byte 123 is written even when the buffer is too
            // short for the replacement step, so the buffer needs at least 124 bytes.
            IReplacecbbAddress(data);
            data[122 + 1] = 0x08;
        }

        /// <summary>
        /// 坏点写入
        /// </summary>
        public void SetRegisterBadPoint(bool isSmartMode = false)
        {
            // Builds three separate buffers, for display, bad point and power-on, each from its
            // own ScanboardCbbData call. These calls are interleaved with the register-group
            // assignments, so reordering the steps changes the card state each buffer is built
            // from.
            _receiverCard.ConstData.ChipRegisterBadPoint = WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups, 0x08);
            ChipHelper.SetBadPointRegiser(_receiverCard);
            _receiverCard.Scanboard02Info.SendDataDisplay = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay);
            _receiverCard.Scanboard02Info.SendDataBadPoint = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbBadPoint(_receiverCard.Scanboard02Info.SendDataBadPoint);
            _receiverCard.ConstData.ChipRegisterLatPower = ChipHelper.ApplyRgbCodeSwapToLatPowerGroupsSameAsChipHelper(_receiverCard.ConstData.ChipRegisterGroups);
            _receiverCard.Scanboard02Info.SendDataPowerOn = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataPowerOn);
        }

        public override bool FilledModuleInfoToScanBoardProperty()
        {
            // Fails at once if the base fill fails; otherwise the chip-specific helper decides the
            // result.
            if (!base.FilledModuleInfoToScanBoardProperty())
                return false;
            return SmartSettings.Chip_SM16719_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard);
        }

        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            // The base result is not checked, and the method always reports success after the chip
            // helper runs.
            base.UpdateScanBoardParamAfterScanSetting(param);
            SmartSettings.Chip_SM16719_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard);
            return true;
        }

        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            // As with scan setting, the base runs, then the chip helper, and true is always
            // returned.
            base.UpdateScanBoardParamAfterDistributionFinish(param);
            SmartSettings.Chip_SM16719_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard);
            return true;
        }

        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            // The helper is given _receiverCard rather than the card argument.
            base.UpdateScanParamBeforeReturnScanSetting(card);
            SmartSettings.Chip_SM16719_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(_receiverCard);
        }
    }
}
