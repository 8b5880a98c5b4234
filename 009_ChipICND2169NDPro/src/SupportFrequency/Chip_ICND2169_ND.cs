/*
 * Acts as the plug-in for the ICND2169_ND chip. It holds one capability object per frame rate
 * (CardParam) and the register pages, and it patches the scan-board areas that the shared
 * receiver-card code builds. SynAllFreParam copies one blank or row parameter from the selected
 * frame rate to all of them, then saves and recalculates the selected one. IReplace02Address
 * patches the 0x02 area and reuses IReplacecbbAddress on it. SetRegisterBadPoint builds the
 * display, bad-point and power-on CBB streams, each with its own extra patch. The auto-setting
 * overrides delegate to Chip_ICND2169_ND_AutoSetProperty, and the scan-type checks use the shared
 * card's maximum scan count.
 */
using System;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Chip_ICND2169_ND_Pro.SmartSettings;
using Chip_ICND2169_ND_Pro.ViewModel;
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SILayer.HardwareWrapper;
using ScanBoardAccessor;

namespace Chip_ICND2169_ND_Pro.SupportFrequency
{
    /// <summary>
    /// Chip_ICND2169_ND: the plug-in (the sibling ICND2167's, over this chip's helper, smart
    /// settings and registers).
    /// </summary>
    [ChipPlugin("ICND2169_ND", "1", true, "1.0.0.1", "222222", MainFrmDllFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent", AddFrequencyFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY2",
        UpdateCapabilityFullName = "ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp", VsFreqVersion = FreVerionEnum.VsFre2_1)]
    public class Chip_ICND2169_ND : ChipAbstract2<Chip_ICND2169_ND_Capability>, ICommunication2, IConvertChipReadDataFromScanBoard, ICommonCbbInterface
    {
        /// <summary>
        /// 设置场频版本
        /// </summary>
        public override float VsFreqVersion => 2.0f;

        protected override void ClearCardParamReferences()
        {
            // A null list skips the loop and null entries are skipped; the base clearing always
            // runs.
            CardParam?.ForEach(item => item?.ClearReferences());
            base.ClearCardParamReferences();
        }

        protected override void ClearRegisterVMReferences()
        {
            // Only pages whose view holds this chip's extend view model are cleared.
            Register?.ForEach(item => (item.UC_Resister?.DataContext as UC_ICND2169_ND_ExtendViewModel)?.ClearReferences());
            base.ClearRegisterVMReferences();
        }

        /// <summary>
        /// Copies the selected frame rate's blank and row parameters to every frame rate, then
        /// saves and recalculates the selected one; skipped while editing.
        /// </summary>
        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                // Editing is the only guard here. A SelectIndex outside CardParam makes the
                // indexer throw, and the catch below logs that.
                if (ConstValue.Instance.IsEditing) return;
                var current = CardParam[SelectIndex];
                // Values not listed copy nothing, but the selected frame rate is still saved and
                // recalculated.
                switch (paramEnum)
                {
                    case ReceiverParamEnum.BlankTime:
                        CardParam.ForEach(x => x.BlankTime = current.BlankTime);
                        break;
                    case ReceiverParamEnum.BalnkStartTimecbb:
                        CardParam.ForEach(x => x.BalnkStartTimecbb = current.BalnkStartTimecbb);
                        break;
                    case ReceiverParamEnum.RowChangPointEndLabCbb:
                        CardParam.ForEach(x => x.RowChangPointEndLabCbb = current.RowChangPointEndLabCbb);
                        break;
                    case ReceiverParamEnum.RowCtrlEndCbb:
                        CardParam.ForEach(x => x.RowCtrlEndCbb = current.RowCtrlEndCbb);
                        break;
                }
                // Saving first puts the UI values on the card before UpdateCapability recalculates
                // from it.
                current.SaveUIParamToReceiverCard();
                current.UpdateCapability();
            }
            catch (Exception e)
            {
                // The exception is logged with its message only and is not rethrown.
                LogHelper.WriteLog(new MsgInfo { Caption = "ICND2169_ND场频2.1更新参数同步异常=>SynAllFreParam", Content = e.Message });
            }
        }

        /// <summary>
        /// Byte 425 follows the failure-LED elimination (register 16 red bit 1: 0x55 on, 0x54 off),
        /// byte 493 is 0x01; areas shorter than 512 bytes keep the base result.
        /// </summary>
        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            base.IReplace02Address(ref data, isSmartMode);
            // When IsCheckArgument rejects the area for a 512-byte minimum, the area keeps only
            // the base patch.
            if (!IsCheckArgument(data, 512)) return;
            // The CBB patch is applied to the 0x02 area too. IReplacecbbAddress makes its own
            // check with 1024, so that check decides whether the CBB bytes are written.
            IReplacecbbAddress(data);
            // Example: a red value of 0x02 has bit 1 set and gives 0x55, while 0x01 gives 0x54.
            data[425] = (byte)(UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[16].Red, 1, 1) == 1 ? 0x55 : 0x54);
            data[493] = 0x01;
        }

        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            // The check runs before the base call, so a rejected buffer gets neither the base
            // patch nor the chip patch.
            if (!IsCheckArgument(data, 1024)) return;
            base.IReplacecbbAddress(data, isSmartMode);
            // The helper runs after the base and overwrites the base's values at the offsets it
            // writes.
            ChipHelper.IReplacecbbData(data, _receiverCard);
        }

        private void IReplacecbbBadPoint(byte[] data)
        {
            // The stream starts from the full CBB patch, and only bytes 64 and 65 differ
            // afterwards.
            IReplacecbbAddress(data);
            // B_SYNC_PERIOD: the blank in DCLK units, rounded up
            int syncPeriod = (int)Math.Ceiling(_receiverCard.ConstData.DecodeParamCBB.BlankTime / (double)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            // The value is stored little-endian at offsets 64 and 65. Example: a BlankTime of 1001
            // with a DclkUnitCycle of 8 gives 125.125, which is rounded up to 126, so 126 goes to
            // byte 64 and 0 to byte 65.
            data[64] = (byte)syncPeriod;
            data[65] = (byte)(syncPeriod >> 8);
        }

        private void IReplacecbbPowerOn(byte[] data) //上电掉电
        {
            IReplacecbbAddress(data);
            // These three bytes are set after the CBB patch, so they replace whatever
            // IReplacecbbAddress wrote at offsets 56, 57 and 123.
            data[56] = 0x40;
            data[57] = 0x00;
            data[123] = 0x40;
        }

        /// <summary>
        /// The bad-point registers (a copy of the card's groups with the bad-point patterns), then
        /// the display, bad-point and power-on areas, each built from the card and patched.
        /// </summary>
        public void SetRegisterBadPoint(bool isSmartMode = false)
        {
            // The groups are copied into ChipRegisterBadPoint before SetBadPointRegiser runs, so
            // the helper works on that copy.
            _receiverCard.ConstData.ChipRegisterBadPoint = WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups);
            ChipHelper.SetBadPointRegiser(_receiverCard);

            _receiverCard.Scanboard02Info.SendDataDisplay = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay);

            _receiverCard.Scanboard02Info.SendDataBadPoint = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbBadPoint(_receiverCard.Scanboard02Info.SendDataBadPoint);

            // The lat-power copy of the groups is taken only after the display and bad-point
            // streams are built.
            _receiverCard.ConstData.ChipRegisterLatPower = WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups);
            _receiverCard.Scanboard02Info.SendDataPowerOn = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbPowerOn(_receiverCard.Scanboard02Info.SendDataPowerOn);
        }

        #region 自动设置

        public override bool FilledModuleInfoToScanBoardProperty()
        {
            if (!base.FilledModuleInfoToScanBoardProperty())
                return false;

            return Chip_ICND2169_ND_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard);
        }

        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            // The base result is ignored and the chip step alone decides the return value. This
            // differs from FilledModuleInfoToScanBoardProperty, which stops on a base failure.
            base.UpdateScanBoardParamAfterScanSetting(param);
            return Chip_ICND2169_ND_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard);
        }

        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            base.UpdateScanBoardParamAfterDistributionFinish(param);
            return Chip_ICND2169_ND_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard);
        }

        public override bool GetAutoStepRGBShowHeight(out int height)
        {
            // The maximum comes from the shared ReceiverCardInstance, not from _receiverCard.
            height = Chip_ICND2169_ND_AutoSetProperty.GetMaxScanCount(CommonConstValue.Instance.ReceiverCardInstance);
            return true;
        }

        public override bool IsSupportScanType(AutoSetStepParam param)
        {
            // A null param is unsupported. Otherwise any scan type up to the maximum passes; with
            // a maximum of 64, for example, 64 passes and 128 fails.
            return param != null && (int)param.ScanType <= Chip_ICND2169_ND_AutoSetProperty.GetMaxScanCount(CommonConstValue.Instance.ReceiverCardInstance);
        }

        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            base.UpdateScanParamBeforeReturnScanSetting(card);
            // Neither step's result is checked, and the chip step uses _receiverCard rather than
            // the card passed in.
            Chip_ICND2169_ND_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(_receiverCard);
        }
        #endregion
    }
}
