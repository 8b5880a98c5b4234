/*
 * Adapts one receiver-card chip type to the shared chip plugin base: it keeps a list of
 * per-frequency card parameters in step with the receiver card and builds the chip's scan-board
 * payloads. InitParam and SynAllFreParam copy UI parameters into the receiver card and refresh
 * capability, acting on CardParam[SelectIndex] for most steps. SetRegisterBadPoint fills three
 * register and latch sets for display, bad-point and power-on. It then generates each send buffer
 * through ReceiverCardOperate and patches it through the IReplace methods. The smart-setting hooks
 * run the base step first and then hand the receiver card to Chip_CFD635_ND_AutoSetProperty.
 */
using System;
using System.Linq;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Model;
using Chip_CFD635_ND_Pro.ExtendProperties;
using Chip_CFD635_ND_Pro.SmartSettings;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using Common.Log;
using Common.Params;
using Common.SmartSetting.CommonData;
using ChipCommon.Interfaces;
using ScanBoardAccessor;

namespace Chip_CFD635_ND_Pro.SupportFrequency
{
    /// <summary>
    /// Registers the class as a chip plugin; the UI and capability types it uses are named by
    /// assembly-qualified strings in the attribute.
    /// </summary>
    [ChipPlugin("CFD635_ND", "1", true, "1.0.0.1", "222222",
        MainFrmDllFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent",
        AddFrequencyFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY2",
        UpdateCapabilityFullName = "ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp",
        VsFreqVersion = Common.Public.Enums.FreVerionEnum.FreGammaJC)]
    public class Chip_CFD635_ND :
        ChipAbstract2<Chip_CFD635_ND_Capability>, ICommunication2, IConvertChipReadDataFromScanBoard, ICommonCbbInterface
    {

        /// <summary>
        /// 允许场频2.1  2.2 
        /// </summary>
        public override float VsFreqVersion
        {
            get
            {
                return 2f;
            }
        }

        protected override void ClearCardParamReferences()
        {
            // Each card parameter is cleared before the base clear runs.
            foreach (var item in CardParam)
            {
                item.ClearReferences();
            }

            base.ClearCardParamReferences();
        }

        protected override void ClearRegisterVMReferences()
        {
            // Only register entries whose control's DataContext is the extend view model are
            // cleared; entries with a null control or another DataContext type are skipped.
            if (Register?.Count > 0)
                foreach (var item in Register)
                {
                    if (item.UC_Resister?.DataContext is UC_CFD635_ND_ExtendViewModel vm)
                    {
                        vm.ClearReferences();
                    }
                }

            base.ClearRegisterVMReferences();
        }

        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                // No syncing while an edit is in progress, so values being typed are not spread to
                // the other frequencies.
                if (ConstValue.Instance.IsEditing)
                {
                    return;
                }

                var receiverCard = _receiverCard?.ChipList?[_receiverCard.SelectChipModelIndex] as IChipCommon;
                var card = this as IChipCommon;
                // Stops when there is no receiver card, no chip list, or when the chip selected on
                // the receiver card is a different mode from this one, so another chip's
                // parameters are never overwritten.
                if (null == receiverCard || null == card || receiverCard.ModeName != card.ModeName)
                {
                    return;
                }

                switch (paramEnum)
                {
                    case ReceiverParamEnum.BlankTime:
                        // Each case copies one field from the selected frequency's parameters to
                        // every entry, the selected one included.
                        CardParam.ForEach(x => x.BlankTime = CardParam[SelectIndex].BlankTime);
                        break;
                    case ReceiverParamEnum.BlankStartTime:
                        CardParam.ForEach(x => x.BalnkStartTimecbb = CardParam[SelectIndex].BalnkStartTimecbb);
                        break;
                    case ReceiverParamEnum.RowChgPntLab:
                        CardParam.ForEach(x => x.RowChangPointEndLabCbb = CardParam[SelectIndex].RowChangPointEndLabCbb);
                        break;
                    case ReceiverParamEnum.RowCtrlEnd:
                        CardParam.ForEach(x => x.RowCtrlEndCbb = CardParam[SelectIndex].RowCtrlEndCbb);
                        break;
                    case ReceiverParamEnum.DCLKMode:
                        CardParam.ForEach(x => x.DclkMode = CardParam[SelectIndex].DclkMode);
                        break;
                }

                // Runs for every paramEnum, including values with no case, so the selected entry
                // is still saved and its capability refreshed.
                CardParam[SelectIndex].SaveUIParamToReceiverCard();
                CardParam[SelectIndex].UpdateCapability();
            }
            catch (Exception e)
            {
                // Any exception is logged at Trace level and swallowed; the caller is not told the
                // sync failed.
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "CFD635_ND场频2.1更新参数同步异常=>SynAllFreParam",
                    Content = e.Message,
                    ErrLevel = ErrLevel.Trace,
                });
            }
        }

        public override void AfterInitParam()
        {
            // Status is set before the decode range is updated, on the selected entry only.
            CardParam[SelectIndex].SetParamStatus();
            CardParam[SelectIndex].UpdateDecodeParamRange();
        }

        public override void InitParam(TransferState transferState)
        {
            // Base initialisation runs first so the receiver card and lists are ready before
            // ScanNum and the case steps use them.
            base.InitParam(transferState);
            //总扫描数
            ScanNum = (uint)_receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            switch (transferState)
            {
                case TransferState.ChipChanged:
                    // A chip change rebuilds only the first parameter entry from the first
                    // register set and first frequency default before presets and sync are
                    // refreshed.
                    CardParam[0].Init(this, Register[0].Registers, FrequencyDefaults[0], true);
                    UpdateAllPreinstallsParams();
                    UpdateGrainSync();
                    break;
                case TransferState.UpdateChipModelDatas:
                    UpdateAllPreinstallsParams();
                    UpdateGrainSync();
                    break;
                case TransferState.ReadData:
                case TransferState.ImportProject:
                    // After reading or importing, register data is saved to the receiver card
                    // before the UI parameters, so the later UI save writes over any overlapping
                    // values.
                    SaveRegisterDataToReceiver(this._receiverCard);
                    CardParam[SelectIndex].SaveUIParamToReceiverCard();
                    CardParam[SelectIndex].UpdateCapability();
                    CardParam[SelectIndex].SetParamStatus();
                    break;
                case TransferState.WriteData:
                    // VsFreMax takes the highest FixedValue among the frequency defaults, or 60
                    // when there are none; for defaults of 60 and 120 it becomes 120.
                    _receiverCard.ConstData.CabinetConstructionInfo.VsFreMax =
                        FrequencyDefaults?.Count > 0
                            ? FrequencyDefaults.Max(x => x.FixedValue)
                            : 60;
                    // Register data is synced before the UI parameters are saved and the
                    // capability is updated.
                    SyncRegisterDataToReceiver(this._receiverCard);
                    CardParam[SelectIndex].SaveUIParamToReceiverCard();
                    CardParam[SelectIndex].UpdateCapability();
                    break;
            }
        }

        #region „ÄêÂÅöÁÅØupdataÊó∂Áî®Âà∞„ÄëÂèëÁªìÊûú

        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            base.IReplace02Address(ref data, isSmartMode);
            // Buffers under 512 bytes are returned as the base left them.
            if (null == data || data.Length < 512)
            {
                return;
            }

            // IReplacecbbAddress returns early for buffers under 1024 bytes, so a buffer of 512 to
            // 1023 bytes gets only the two byte writes below.
            IReplacecbbAddress(data);
            //254ÂÖÉÁ¥†
            data[425] = (byte)((_receiverCard.ConstData.ChipRegisterGroups[2].Red
                                & 0x00008000) == 0x8000
                    ? 0x5A
                    : 0x54);
            data[473] = 0;
        }

        #region Pri Method

        private void IReplacecbbBadPoint(byte[] data)
        {
            IReplacecbbAddress(data);
            // The bad-point buffer is patched like the display buffer, then byte 123 is set to
            // 0x03.
            data[123] = 0x03;
        }

        private void IReplacecbbPowerOn(byte[] data)
        {
            IReplacecbbAddress(data);
            // The power-on buffer gets the same patch, then byte 123 is set to 0x2A.
            data[123] = 0x2A;
        }

        #endregion

        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            // Buffers under 1024 bytes are left unchanged; neither the base nor the helper is run.
            if (null == data || data.Length < 1024)
            {
                return;
            }

            base.IReplacecbbAddress(data, isSmartMode);
            ChipHelper.IReplacecbbData(data, _receiverCard);
        }

        public void SetRegisterBadPoint(bool isSmartMode = false)
        {
            // A missing link anywhere in the chain counts as false, so the field is cleared rather
            // than set.
            if (_receiverCard?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter
                ?.LowGrayCorrectEn ?? false)
            {
                // The same call is applied to Red, Green and Blue of register group 17 with value
                // 1 when low-gray correction is enabled, and 0 otherwise.
                _receiverCard.ConstData.ChipRegisterGroups[17].Red =
                        UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[17].Red, 6, 6, 1);
                _receiverCard.ConstData.ChipRegisterGroups[17].Green =
                    UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[17].Green, 6, 6, 1);
                _receiverCard.ConstData.ChipRegisterGroups[17].Blue =
                    UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[17].Blue, 6, 6, 1);
            }
            else
            {
                _receiverCard.ConstData.ChipRegisterGroups[17].Red =
                        UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[17].Red, 6, 6, 0);
                _receiverCard.ConstData.ChipRegisterGroups[17].Green =
                    UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[17].Green, 6, 6, 0);
                _receiverCard.ConstData.ChipRegisterGroups[17].Blue =
                    UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[17].Blue, 6, 6, 0);
            }

            // Built after the group 17 change, so the bad-point set carries it; the SetSync calls
            // below act on ChipRegisterBadPoint, not on ChipRegisterGroups.
            _receiverCard.ConstData.ChipRegisterBadPoint =
                WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups);
            //‰∏≠Èó¥ÂÄºÂ∞èÁÅ∞ÈìÅ‰∫ÆÁÇπ‰øÆÊ≠£
            WriteRegisterHelper.SetSync(_receiverCard.ConstData.ChipRegisterBadPoint, RGBType.Red, 1, 15, 0,
                UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[1].Red, 4, 3, 3));
            WriteRegisterHelper.SetSync(_receiverCard.ConstData.ChipRegisterBadPoint, RGBType.Green, 1, 15, 0,
                UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[1].Green, 4, 3, 3));
            WriteRegisterHelper.SetSync(_receiverCard.ConstData.ChipRegisterBadPoint, RGBType.Blue, 1, 15, 0,
                UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[1].Blue, 4, 3, 3));
            // The latch table is chosen by the scan board's driver DCLK mode: one table for Color
            // mode, the other for any other mode.
            var driverData = _receiverCard.Scanboard02Info.DriverDclkMode == (byte)DclkMode.Color
                ? new byte[]
                {
                    0x10, 0x14, 0x18, 0x24, 0x24, 0x24, 0x24, 0x24, 0x24, 0x24, 0x24, 0x24, 0x24, 0x24, 0x24, 0x24,
                    0x24, 0x24, 0x24, 0x28, 0x28, 0x28, 0x28, 0x28, 0x28, 0x28, 0x28, 0x28, 0x28, 0x28, 0x28, 0x28,
                    0x28, 0x28, 0x28, 0x2C, 0x2C, 0x2C, 0x2C, 0x2C, 0x2C, 0x2C
                }
                : new byte[]
                {
                    0x8, 0xA, 0xC, 0x12, 0x12, 0x12, 0x12, 0x12, 0x12, 0x12, 0x12, 0x12, 0x12, 0x12, 0x12, 0x12,
                    0x12, 0x12, 0x12, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14,
                    0x14, 0x14, 0x14, 0x16, 0x16, 0x16, 0x16, 0x16, 0x16, 0x16
                };
            // Display and power-on get the same array object, so a change made through one is seen
            // through the other.
            _receiverCard.ConstData.LatRamDisplay = driverData;
            _receiverCard.ConstData.LatRamPowerOn = driverData;
            _receiverCard.ConstData.LatRamBadPoint = new byte[] {0x12, 0x12, 0x12};
            // Each send buffer is generated from the receiver card's current state and then
            // patched, so the register and latch fields above must be set first.
            _receiverCard.Scanboard02Info.SendDataDisplay =
                NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay);

            _receiverCard.Scanboard02Info.SendDataBadPoint =
                NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbBadPoint(_receiverCard.Scanboard02Info.SendDataBadPoint);
            // Built from ChipRegisterGroups after the display and bad-point buffers are generated
            // and before the power-on buffer.
            _receiverCard.ConstData.ChipRegisterLatPower =
                WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups);
            _receiverCard.Scanboard02Info.SendDataPowerOn =
                NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbPowerOn(_receiverCard.Scanboard02Info.SendDataPowerOn);
        }

        public override bool FilledModuleInfoToScanBoardProperty()
        {
            // A base failure ends the call with false, and the chip-specific fill is skipped.
            if (!base.FilledModuleInfoToScanBoardProperty())
            {
                return false;
            }

            return Chip_CFD635_ND_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard);
        }

        #endregion

        #region Êô∫ËÉΩËÆæÁΩÆ

        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            // The base result is ignored; this method always returns true once the chip-specific
            // update has run.
            base.UpdateScanBoardParamAfterScanSetting(param);

            Chip_CFD635_ND_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard);

            return true;
        }

        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            // As above, the base result is discarded and true is returned.
            base.UpdateScanBoardParamAfterDistributionFinish(param);

            Chip_CFD635_ND_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard);

            return true;
        }

        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            // Base step first; the chip-specific update then uses the stored _receiverCard, not
            // the card argument.
            base.UpdateScanParamBeforeReturnScanSetting(card);

            Chip_CFD635_ND_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(_receiverCard);
        }

        #endregion
    }
}
