/*
 * Acts as the plug-in for the CFD335B_ND chip. It holds one capability object per frame rate
 * (CardParam) and the register pages, and it patches the scan-board configuration areas that the
 * shared receiver-card code builds. SynAllFreParam copies one blank or row parameter from the
 * selected frame rate to every frame rate, then saves and recalculates the selected one. Both
 * address-patching methods run the base patch first and then write the chip's own bytes.
 * SetRegisterBadPoint builds the display, bad-point and power-on CBB streams in that order. The
 * auto-setting overrides chain the base step with the chip's AutoSetProperty step.
 */
using System;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Chip_CFD335B_ND_Pro.ExtendProperties;
using Chip_CFD335B_ND_Pro.SmartSettings;
using Common.Log;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using ScanBoardAccessor;

namespace Chip_CFD335B_ND_Pro.SupportFrequency
{
    /// <summary>
    /// CFD335B_ND: the 2.1 frame-rate plug-in (its calculator is SupportFrequency2_1's) over its
    /// capability and extend page.
    /// </summary>
    [ChipPlugin("CFD335B_ND", "1", true, "1.0.0.1", "222222",
        MainFrmDllFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent",
        AddFrequencyFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY2",
        UpdateCapabilityFullName = "ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp",
        VsFreqVersion = FreVerionEnum.V2_1)]
    public class Chip_CFD335B_ND : ChipAbstract2<Chip_CFD335B_ND_Capability>, ICommunication2, IConvertChipReadDataFromScanBoard, ICommonCbbInterface
    {
        public override float VsFreqVersion => 2f;

        protected override void ClearCardParamReferences()
        {
            // A null CardParam skips the per-item clearing, but the base clearing still runs.
            CardParam?.ForEach(cap => cap.ClearReferences());
            base.ClearCardParamReferences();
        }

        protected override void ClearRegisterVMReferences()
        {
            // Only pages whose view has this chip's extend view model as DataContext are cleared;
            // views that are null, or that hold another model, are skipped.
            Register?.ForEach(model => (model.UC_Resister?.DataContext as UC_CFD335B_ND_ExtendViewModel)?.ClearReferences());
            base.ClearRegisterVMReferences();
        }

        /// <summary>
        /// Copies a parameter of the selected frame rate to the others (when this chip is the
        /// card's selected model and nothing is being edited), then saves and recalculates the
        /// selected one.
        /// </summary>
        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                // An edit in progress, or a SelectIndex at or past the end of CardParam (e.g. 3
                // with three frame rates), leaves every frame rate unchanged. The index check also
                // keeps CardParam[SelectIndex] below in range.
                if (Common.Params.ConstValue.Instance.IsEditing || SelectIndex >= CardParam.Count)
                {
                    return;
                }
                // A null card or chip list yields null and the method returns. Comparing ModeName
                // means only the card's currently selected chip model spreads its values.
                var selected = _receiverCard?.ChipList?[_receiverCard.SelectChipModelIndex] as IChipCommon;
                if (selected == null || selected.ModeName != ModeName)
                {
                    return;
                }
                var current = CardParam[SelectIndex];
                // Values not listed here copy nothing, but the selected frame rate is still saved
                // and recalculated below.
                switch (paramEnum)
                {
                    case ReceiverParamEnum.BlankTime:
                        CardParam.ForEach(x => x.BlankTime = current.BlankTime);
                        break;
                    case ReceiverParamEnum.BlankStartTime:
                        CardParam.ForEach(x => x.BalnkStartTimecbb = current.BalnkStartTimecbb);
                        break;
                    case ReceiverParamEnum.RowChgPntLab:
                        CardParam.ForEach(x => x.RowChangPointEndLabCbb = current.RowChangPointEndLabCbb);
                        break;
                    case ReceiverParamEnum.RowCtrlEnd:
                        CardParam.ForEach(x => x.RowCtrlEndCbb = current.RowCtrlEndCbb);
                        break;
                }
                // Saving comes first, so the selected frame rate's UI values are on the card
                // before the recalculation runs.
                current.SaveUIParamToReceiverCard();
                current.UpdateCapability();
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "CFD335B_ND场频2.1更新参数同步异常=>SynAllFreParam", Content = e.Message, ErrLevel = ErrLevel.Error });
            }
        }

        public override void AfterInitParam()
        {
            base.AfterInitParam();
            // The index is checked before the selected frame rate's status is set, since base
            // initialisation may leave fewer frame rates than SelectIndex.
            if (SelectIndex < CardParam.Count)
            {
                CardParam[SelectIndex].SetParamStatus();
            }
        }

        /// <summary>
        /// The 0x02 area with the bad-point removal flag (register 1 bit 4) at 425: 0x5A on, 0x54
        /// off, as the extend page sends it.
        /// </summary>
        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            base.IReplace02Address(ref data, isSmartMode);
            // A null area, or one shorter than 512 bytes, keeps only the base patch, since offset
            // 425 must exist.
            if (data == null || data.Length < 512)
            {
                return;
            }
            // Example: a group 1 red value of 0x10 has bit 4 set and writes 0x5A; a value of 0x0F
            // writes 0x54.
            data[425] = (byte)(_receiverCard.ConstData.ChipRegisterGroups[1].Red.GetBitsValue(4, 4) == 1 ? 0x5A : 0x54);
        }

        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            base.IReplacecbbAddress(data, isSmartMode);
            // The chip helper runs after the base, so wherever both write the same offset, the
            // helper's value stays.
            ChipHelper.IReplacecbbData(data, _receiverCard);
        }

        /// <summary>
        /// The bad-point registers (each group once per colour) and the three CBB streams; the
        /// bad-point stream carries 0x12 at 123, as the extend page's removal CBB.
        /// </summary>
        public void SetRegisterBadPoint(bool isSmartMode = false)
        {
            ChipHelper.SetBadPointRegiser(_receiverCard);
            // The lat-power copy of the register groups is taken only after the bad-point
            // registers have been set.
            _receiverCard.ConstData.ChipRegisterLatPower = WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups);
            var info = _receiverCard.Scanboard02Info;
            // Each stream comes from its own ScanboardCbbData call and gets its own
            // IReplacecbbAddress patch; only the bad-point stream is changed further.
            info.SendDataDisplay = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(info.SendDataDisplay);
            info.SendDataBadPoint = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(info.SendDataBadPoint);
            // This byte is set after the patch, so IReplacecbbAddress cannot overwrite it.
            info.SendDataBadPoint[123] = 0x12;
            info.SendDataPowerOn = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(info.SendDataPowerOn);
        }

        public override bool FilledModuleInfoToScanBoardProperty()
        {
            // && short-circuits: when the base step fails, the chip step is not run and false is
            // returned. The same holds for the two update steps below.
            return base.FilledModuleInfoToScanBoardProperty() && Chip_CFD335B_ND_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard);
        }

        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            return base.UpdateScanBoardParamAfterScanSetting(param) && Chip_CFD335B_ND_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard);
        }

        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            return base.UpdateScanBoardParamAfterDistributionFinish(param) && Chip_CFD335B_ND_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard);
        }

        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            base.UpdateScanParamBeforeReturnScanSetting(card);
            // Neither result is checked here; both steps always run, and the chip step uses
            // _receiverCard rather than the card passed in.
            Chip_CFD335B_ND_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(_receiverCard);
        }
    }
}
