/*
 * Builds, syncs and parses the per-frequency configuration of a receiver-card chip plugin.
 * GetPackages walks CardParam and pushes each entry's registers and UI values into _receiverCard.
 * It then reads the patched CBB bytes and driver-register bytes back into a 2048-byte block,
 * placed at an 8192-byte stride, and ends with two follow-up writes plus any color-gamut packages.
 * AnalysisChipRelatedDataV2_1 reads the same 8192-byte frame layout back into FrequencyDefaults,
 * Register, CardParam and the card's calibration list. These four lists are indexed by the same
 * position. SynAllFreParam copies one selected-entry value across all entries, and the IReplace
 * methods patch fixed byte positions in scan-board buffers.
 */
using ChipCommon;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Factory;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Chip_CFD656A_Pro.ExtendUI;
using Chip_CFD656A_Pro.Utils;
using Common.Log;
using FourthGenProtocolLib;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using PDLayer.Bin;
using ScanBoardAccessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chip_CFD656A_Pro.SupportFrequency
{
    /// <summary>
    /// CFD656A专业版
    /// </summary>
    [ChipPlugin("CFD656A",
        "1",
        true,
        "1.0.0.1",
        "222222",
        VsFreqVersion = FreVerionEnum.V2_1,
        UpdateCapabilityFullName = @"ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp",
        AddFrequencyFullName = @"Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY2",
        MainFrmDllFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent")]
    public class Chip_CFD656A : ChipAbstract2<Chip_CFD656A_Capability>, ICommunication2, IConvertChipReadDataFromScanBoard, ICommonCbbInterface
    {

        public override float VsFreqVersion => 2f;

        /// <summary>
        /// Releases each per-frequency parameter's references before the base class clears its own.
        /// </summary>
        protected override void ClearCardParamReferences()
        {
            foreach (var param in CardParam)
            {
                param.ClearReferences();
            }
            base.ClearCardParamReferences();
        }
        /// <summary>
        /// Only register models whose view's DataContext is a UC_CFD656A_ExtendViewModel are
        /// released; other models are skipped, and a null or empty Register list goes straight to
        /// the base call.
        /// </summary>
        protected override void ClearRegisterVMReferences()
        {
            if (Register != null && Register.Count > 0)
            {
                foreach (var regModel in Register)
                {
                    if (regModel.UC_Resister?.DataContext is UC_CFD656A_ExtendViewModel vm)
                    {
                        vm.ClearReferences();
                    }
                }
            }
            base.ClearRegisterVMReferences();
        }
        /// <summary>
        /// Filled from the card's BlankOptPreSet when read-back data is parsed.
        /// </summary>
        public override int Blackfield { get; set; }

        /// <summary>
        /// TSource picks the wire format: PackageRequestV4 yields tagged requests with an Offset,
        /// and any other type yields Blocks addressed by base plus offset. Each CardParam entry
        /// with a frequency model adds one 2048-byte package, then the two trailing writes and the
        /// color-gamut packages follow.
        /// </summary>
        public override List<TSource> GetPackages<TSource>()
        {
            OneMutiModePreciseGrayscaleCoef oneMode = null;
            // Picks the calibration coefficients whose ModeName equals the currently selected
            // mode. The list stays null when no calibration info exists or no mode matches.
            oneMode = _receiverCard.MutiModeCalibrationInfo?.PreciseGrayscaleCoefsList.Find(item =>
                item.ModeName == _receiverCard.Modes[_receiverCard.SelectChipModelIndex]);

            var list = oneMode?.PreciseGrayscaleCoefsList;

            List<TSource> pkgs = new List<TSource>();

            byte[] pkgStart8, cbbBytes, regBytes;
            byte[] data = null;
            uint offset = 0;
            var chipCapability = CardParam;
            var sleep = 0;

            // The flag is raised only while the per-frequency data is being assembled and is
            // lowered before the trailing packages are built.
            CommonConstValue.Instance.IsSending = true;

            for (int i = 0; i < chipCapability.Count; i++)
            {
                var frequencyModel = chipCapability[i].GetFrequencyModel();
                // A skipped entry produces no package, but offset is still computed from i, so
                // later entries keep their own slots; for example, i = 2 always lands at 16384.
                if (frequencyModel == null) continue;
                var fre = frequencyModel.FixedValue;

                // Entry i is written into _receiverCard first, so the following ScanboardCbbData
                // and ChipRegisterGroups reads return this frequency's values rather than the
                // previous entry's.
                SyncRegisterDataToReceiver(_receiverCard, i);
                chipCapability[i].SaveUIParamToReceiverCard();
                chipCapability[i].UpdateCapability(-1);

                // Block layout: bytes 0–1023 hold the CBB data and bytes 1024–2047 hold the driver
                // registers. Longer sources are cut at 1024 bytes and shorter ones leave trailing
                // zeros.
                data = new byte[2048];
                pkgStart8 = chipCapability[i].CbbHeadToArray(fre);
                cbbBytes = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, false);

                IReplacecbbAddress(cbbBytes);
                regBytes = PackageBuilder.ConvertToBytesByRgbCode(_receiverCard.ConstData.ChipRegisterGroups);
                if (regBytes == null) continue;
                // The 8192-byte stride matches the frame size that AnalysisChipRelatedDataV2_1
                // uses when reading data back.
                offset = (uint)(i * 8192);

                // The frequency header is copied after IReplacecbbAddress has patched cbbBytes, so
                // its first 8 bytes take precedence over any patched values there.
                Array.Copy(pkgStart8, 0, cbbBytes, 0, pkgStart8.Length >= 8 ? 8 : pkgStart8.Length);  //CBB寄存器
                Array.Copy(cbbBytes, 0, data, 0, cbbBytes.Length >= 1024 ? 1024 : cbbBytes.Length);  //CBB寄存器
                Array.Copy(regBytes, 0, data, 1024, regBytes.Length >= 1024 ? 1024 : regBytes.Length);

                // The V4 request uses tag 169 with the slot offset; the Block path encodes the
                // same slot as 0x37000000 plus offset.
                if (typeof(TSource) == typeof(PackageRequestV4))
                {
                    pkgs.Add((TSource)(object)GetPackage<PackageRequestV4>(new PackageRequestV4 { TagAddr = 36 + 133, DataFour = data, Offset = (int)offset, SleepTime = sleep }));
                }
                else
                {
                    pkgs.Add((TSource)(object)GetPackage<Block>(SendPackage.GetBlock(data, (uint)(0x37000000 + offset), sleep, 0, 0)));
                }


            }
            CommonConstValue.Instance.IsSending = false;

            // The list may be null here; the result is added only when it holds at least one
            // package.
            var colorpkg = ImageEngineHelper.GetColorGamutPackageList<TSource>(list);

            // Both branches send the same pair of follow-ups: a single byte 5 at position 130,
            // then a one-byte zero write carrying a timeout and after-timeout delay (2000/100 for
            // V4, 5000/100 for Block).
            if (typeof(TSource) == typeof(PackageRequestV4))
            {
                pkgs.Add((TSource)(object)GetPackage<PackageRequestV4>(new PackageRequestV4 { TagAddr = 160, DataFour = new byte[] { 5 }, Offset = 130 }));
                pkgs.Add((TSource)(object)GetPackage<PackageRequestV4>(new PackageRequestV4 { TagAddr = 163, DataFour = new byte[1], Offset = -1, Timeout = 2000, AfterTimeout = 100 }));
                if (colorpkg?.Count > 0)
                {
                    pkgs.AddRange(colorpkg);
                }
            }
            else
            {

                pkgs.Add((TSource)(object)GetPackage<Block>(SendPackage.GetBlock(new byte[] { 5 }, (uint)(0x02000000 + 130), 0, 0, 0)));
                pkgs.Add((TSource)(object)GetPackage<Block>(SendPackage.GetBlock(new byte[1], (uint)(0x01000000 + 193), 0, 5000, 100)));
                if (colorpkg?.Count > 0)
                {
                    pkgs.AddRange(colorpkg);
                }
            }
            return pkgs;
        }

        /// <summary>
        /// Copies one parameter from the selected entry to every entry, then saves and recomputes
        /// only the selected entry. The method returns without changes while editing, or when the
        /// selected chip on the card has a different mode name. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                if (Common.Params.ConstValue.Instance.IsEditing) return;
                var vh = _receiverCard?.ChipList?[_receiverCard.SelectChipModelIndex] as IChipCommon;
                var vm = this as IChipCommon;
                // Both casts must succeed; if this instance does not implement IChipCommon, vm is
                // null and nothing is synced.
                if (!(vh != null && vm != null) || vh.ModeName != vm.ModeName) return;

                switch (paramEnum)
                {
                    case ReceiverParamEnum.DClk传输脉冲数:
                        CardParam.ForEach(x => x.BlankTime = CardParam[SelectIndex].BlankTime);
                        break;
                    case ReceiverParamEnum.消隐前开始时间:
                        CardParam.ForEach(x => x.BalnkStartTimecbb = CardParam[SelectIndex].BalnkStartTimecbb);
                        break;
                    case ReceiverParamEnum.行驱动转换时钟脉冲数cbb:
                        CardParam.ForEach(x => x.RowChangPointEndLabCbb = CardParam[SelectIndex].RowChangPointEndLabCbb);
                        break;
                    case ReceiverParamEnum.行驱动控制脉冲cbb:
                        CardParam.ForEach(x => x.RowCtrlEndCbb = CardParam[SelectIndex].RowCtrlEndCbb);
                        break;
                    // DclkUnitCycle is overwritten on every pass, so it ends up holding the last
                    // entry's DclkClock.Key; with three entries it takes CardParam[2]'s value.
                    case ReceiverParamEnum.DCLK单位脉冲数:
                        for (var i = 0; i < CardParam.Count; i++)
                        {
                            _receiverCard.ConstData.CapabilityParam.DclkUnitCycle = (uint)CardParam[i].DclkClock.Key;
                            CardParam[i].DrivedDclkMode = CardParam[SelectIndex].DrivedDclkMode;
                        }

                        break;

                }

                // The other entries hold the copied value only in memory until their own
                // SaveUIParamToReceiverCard runs, as it does per entry in GetPackages.
                CardParam[SelectIndex].SaveUIParamToReceiverCard();
                CardParam[SelectIndex].UpdateCapability(-1);


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "CFD656A场频2.1更新参数同步异常=>SynAllFreParam", Content = ex.Message, ErrLevel = ErrLevel.error });
            }
        }


        /// <summary>
        /// The base patch always runs first. Buffers shorter than 512 bytes keep only the base
        /// changes.
        /// </summary>
        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            base.IReplace02Address(ref data, isSmartMode);
            if (data == null || data.Length < 512)
                return;
            // Byte 425 is 0x5a when EnableRemoveBadPoint reads 1 and 0x54 for any other value.
            data[425] = (byte)(RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.EnableRemoveBadPoint) == 1 ? 0x5a : 0x54);  // 控制补偿坏点
            // Clears only the top bit of 0x1d9, leaving its other seven bits unchanged.
            data[0x1d9] = (byte)(data[0x1d9] & 0x7F);//关闭光感 0x1d9
            ushort lvvr = 0;
            var count = _receiverCard.ConstData.CapabilityParam.PointCountPerDriver;

            // Integer division truncates first: 100 points per driver gives 100/6 = 16, times 16 =
            // 256, stored little-endian as data[232] = 0x00 and data[233] = 0x01.
            lvvr = (ushort)((count / 6 * 16)); //留点 两组间做balanck

            data[232] = (byte)(lvvr & 0xFF);
            data[233] = (byte)((lvvr >> 8) & 0xFF);
        }

        /// <summary>
        /// Unlike IReplace02Address, the length check comes before the base call, so a buffer under
        /// 1024 bytes is left entirely untouched.
        /// </summary>
        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            if (data == null || data.Length < 1024)
                return;
            base.IReplacecbbAddress(data, isSmartMode);
            PackageBuilder.IReplacecbbData(data, _receiverCard);
        }

        /// <summary>
        /// Bad-point variant: the normal CBB patch with byte 0x7b forced to 6 afterwards.
        /// </summary>
        private void UpdateCBBBadPointData(byte[] data)
        {
            IReplacecbbAddress(data);
            data[0x7b] = 0x06;
        }

        /// <summary>
        /// Power-mode variant: the bad-point settings plus byte 0x86 set to 1. The forced bytes are
        /// written after IReplacecbbAddress, so they override whatever it placed there.
        /// </summary>
        private void UpdateLatPowerData(byte[] data)
        {
            IReplacecbbAddress(data);
            data[0x7b] = 0x06;  //功耗工作模式 
            data[0x86] = 0x01;  //空白列电平状态
        }

        /// <summary>
        /// Fetches three CBB buffers with separate calls and patches each one differently: display
        /// (normal patch), power-on and bad-point. After each of the last two patches, the current
        /// register groups are converted and stored on the card as well.
        /// </summary>
        public void SetRegisterBadPoint(bool isSmartMode = false)
        {

            _receiverCard.Scanboard02Info.SendDataDisplay = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay);

            _receiverCard.Scanboard02Info.SendDataPowerOn = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            UpdateLatPowerData(_receiverCard.Scanboard02Info.SendDataPowerOn);
            _receiverCard.ConstData.ChipRegisterLatPower = PackageBuilder.ConvertRegistersByRgbCode(
                                       _receiverCard.ConstData.ChipRegisterGroups);

            _receiverCard.Scanboard02Info.SendDataBadPoint = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            UpdateCBBBadPointData(_receiverCard.Scanboard02Info.SendDataBadPoint);
            _receiverCard.ConstData.ChipRegisterBadPoint = PackageBuilder.ConvertRegistersByRgbCode(
                                       _receiverCard.ConstData.ChipRegisterGroups);
        }

        /// <summary>
        /// Each frame is laid out as: CBB bytes 0–1023 (the first 8 form the header), driver
        /// registers 1024–2047, then red, green and blue grayscale data of 2048 bytes each. The 9
        /// chroma bytes come from CBB offset 474. Input shorter than one frame, or any null
        /// argument, leaves everything unchanged.
        /// </summary>
        public override void AnalysisChipRelatedDataV2_1(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, ref ReceiverCard card)
        {
            if (readScanBoardParam == null
                || card == null
                || readScanBoardParam.ChipAutoAdjustRefreshData == null
                || readScanBoardParam.ChipAutoAdjustRefreshData.Length < Common.Params.ConstValue.Instance.OneFrequencyDataLenghtOfV2_1) //判断检验是否合法
                return;
            if (card != null)
            {
                Blackfield = (int)card.ConstData.CapabilityParam.BlankOptPreSet;
            }
            byte[] oneFreData = readScanBoardParam.ChipAutoAdjustRefreshData;

            #region 解析数据
            if (card.MutiModeCalibrationInfo == null)
                card.MutiModeCalibrationInfo = new MutiModeCalibrationInfo();
            if (card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList == null)
                card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList = new List<OneMutiModePreciseGrayscaleCoef>();
            // Calibration for all modes is discarded here and replaced by at most one entry at the
            // end.
            card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Clear();
            //设置当前多模式的矫正数据
            List<PreciseGrayscaleCoef> preciseGrayscaleCoef_Infos = new List<PreciseGrayscaleCoef>();

            // index advances only for frames whose header passes verification, so valid frames
            // fill positions 0, 1, 2… contiguously; valid frames 0 and 2 become entries 0 and 1.
            var index = 0;
            for (int indexFre = 0; indexFre < oneFreData.Length / Common.Params.ConstValue.Instance.OneFrequencyDataLenghtOfV2_1; indexFre++)
            {
                byte[] arrOneCapData = new byte[Common.Params.ConstValue.Instance.OneFrequencyDataLenghtOfV2_1];
                byte[] cbbHead = new byte[8]; //cbb头信息
                byte[] cbbData = new byte[1024 * 1]; //cbb寄存器数据
                byte[] regInfo = new byte[1024 * 1]; //驱动IC寄存器
                byte[] redGrayData = new byte[1024 * 2]; //红基色亮度校正系数和共灰阶时间
                byte[] greenGrayData = new byte[1024 * 2]; //绿基色亮度校正系数和共灰阶时间
                byte[] blueGrayData = new byte[1024 * 2]; //蓝基色亮度校正系数和共灰阶时间
                byte[] offChromaData = new byte[9]; //色度校正点灰系数

                Array.Copy(oneFreData, indexFre * 8192, arrOneCapData, 0, arrOneCapData.Length);
                Array.Copy(arrOneCapData, 0, cbbHead, 0, cbbHead.Length);
                Array.Copy(arrOneCapData, 0, cbbData, 0, 1024 * 1);
                Array.Copy(arrOneCapData, 1024 * 1, regInfo, 0, regInfo.Length);
                Array.Copy(arrOneCapData, 1024 * 2, redGrayData, 0, redGrayData.Length);
                Array.Copy(arrOneCapData, 1024 * 4, greenGrayData, 0, greenGrayData.Length);
                Array.Copy(arrOneCapData, 1024 * 6, blueGrayData, 0, blueGrayData.Length);
                Array.Copy(cbbData, 474, offChromaData, 0, offChromaData.Length);
                if (!ReadScanBoardParamHelper.VertifyAutoFre2_1Head(cbbHead))
                    continue;

                // The frequency is 125000000 divided by the 24-bit little-endian header value;
                // bytes 0x20, 0xA1, 0x07 give 500000 and therefore 250.
                var fre = (int)(125000000f / (cbbHead[2] << 16 | cbbHead[1] << 8 | cbbHead[0]));
              
                // An existing default at this position is overwritten as a fixed value with min =
                // max = fre; otherwise a new model is appended. Register and CardParam must
                // already hold an entry at index.
                if (FrequencyDefaults != null && FrequencyDefaults.Count > index)
                {
                    FrequencyDefaults[index].RangeValueMax = fre;
                    FrequencyDefaults[index].RangeValueMin = fre;
                    FrequencyDefaults[index].FrequencyType = FrequencyTypeEnum.FixedValue;
                    FrequencyDefaults[index].FixedValue = fre;
                }
                else
                {
                    AddFrequencyModel fredefult = new AddFrequencyModel();
                    fredefult.RangeValueMax = fre;
                    fredefult.RangeValueMin = fre;
                    fredefult.FrequencyType = FrequencyTypeEnum.FixedValue;
                    fredefult.FixedValue = fre;
                    AddItem(fredefult);
                }

                // Order matters: registers are restored from the read-back bytes and CBB data is
                // applied to the card before the register data is saved. Only then is CardParam
                // initialised from those registers and the frequency model.
                ConvertRegisterDataWithReadback(regInfo, Register[index].Registers);
                NormalSingleton<ReceiverCardOperate>.Instance.AddressCbbDataToScanBoard(cbbData, ref card);
                SaveRegisterDataToReceiver(card, index);

                var item = CardParam[index];
                if (item != null)
                {
                    item.Init(this, Register[index].Registers, FrequencyDefaults[index], true);
                }

                // Frames whose grayscale data converts to null still count as frequencies but add
                // no coefficient.
                PreciseGrayscaleCoef gray = ReadScanBoardParamHelper.ConvertImageEngineData(FrequencyDefaults[index], redGrayData,
                    greenGrayData, blueGrayData, offChromaData, readScanBoardParam.ColorGamutData);
                if (gray != null)
                {
                    preciseGrayscaleCoef_Infos.Add(gray);
                }

                index++;
            }


            if (preciseGrayscaleCoef_Infos.Count > 0)
            {
                OneMutiModePreciseGrayscaleCoef modeItem = new OneMutiModePreciseGrayscaleCoef();
                // The fixed name "Mode1" is what GetPackages compares against the selected mode
                // name when it looks up these coefficients.
                modeItem.ModeName = "Mode1";
                modeItem.PreciseGrayscaleCoefsList = preciseGrayscaleCoef_Infos;
                card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Add(modeItem);
            }
            #endregion 解析数据

        }

        /// <summary>
        /// 还原芯片寄存器   
        /// </summary>
        /// <param name="data">驱动IC寄存器数据</param>
        /// <param name="regList">芯片寄存器列表</param>
        public static void ConvertRegisterDataWithReadback(byte[] data, List<Register> regList)
        {
            if (data?.Length < 48)
            {
                return;
            }
            ProcessGroup(0, 0, regList, data, true);
            ProcessGroup(1, 2, regList, data, true);
            ProcessGroup(2, 4, regList, data, true);
            ProcessGroup(0, 6, regList, data);
            ProcessGroup(3, 8, regList, data, true);
            ProcessGroup(4, 10, regList, data, true);
            ProcessGroup(5, 12, regList, data, true);
            ProcessGroup(6, 16, regList, data, true);
            ProcessGroup(7, 18, regList, data, true);
            ProcessGroup(8, 20, regList, data, true);
            ProcessGroup(9, 24, regList, data, true);
            ProcessGroup(10, 26, regList, data, true);
            ProcessGroup(11, 28, regList, data, true);
            ProcessGroup(12, 32, regList, data, true);
            ProcessGroup(13, 34, regList, data, true);
            ProcessGroup(14, 36, regList, data, true);
            ProcessGroup(15, 40, regList, data, true);
            ProcessGroup(16, 42, regList, data, true);
        }
        /// <summary>
        /// Groups past the end of regList are skipped, so a shorter list receives only its leading
        /// groups. readR selects between the R and V fields.
        /// </summary>
        private static void ProcessGroup(int groupIndex, int byteOffset, List<Register> regList, byte[] data,
            bool readR = false)
        {
            if (groupIndex >= regList.Count)
                return;
            if (readR)
            {
                regList[groupIndex].R = data[byteOffset] | (uint)(data[byteOffset + 1] << 8);
            }
            else
            {
                regList[groupIndex].V = data[byteOffset] | (uint)(data[byteOffset + 1] << 8);
            }

        }
        /// <summary>
        /// A false result from the base check short-circuits the smart-setting fill.
        /// </summary>
        public override bool FilledModuleInfoToScanBoardProperty()
        {
            if (!base.FilledModuleInfoToScanBoardProperty()) { return false; }
            return SmartSetting.FilledModuleInfoToScanBoardProperty(_receiverCard);
        }

        /// <summary>
        /// The base result is discarded; this override always returns true once both steps run.
        /// </summary>
        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            base.UpdateScanBoardParamAfterScanSetting(param);
            SmartSetting.UpdateScanBoardParamAfterScanSetting(_receiverCard);
            return true;
        }

        /// <summary>
        /// As above, the base result is ignored and true is always returned.
        /// </summary>
        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            base.UpdateScanBoardParamAfterDistributionFinish(param);
            SmartSetting.UpdateScanBoardParamAfterDistributionFinish(_receiverCard);
            return true;
        }

        /// <summary>
        /// The smart-setting step works on the plugin's own _receiverCard, not on the card
        /// argument.
        /// </summary>
        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            base.UpdateScanParamBeforeReturnScanSetting(card);
            Chip_CFD656A_Pro.Utils.SmartSetting.UpdateScanParamBeforeReturnScanSetting(_receiverCard);
        }
    }
}
