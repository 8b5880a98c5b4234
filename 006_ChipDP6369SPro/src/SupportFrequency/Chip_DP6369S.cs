/*
 * Plugs the DP6369S chip into the chip framework for the 2.1 field-frequency path. It patches
 * fixed bytes into outgoing register and CBB buffers, copies one edited parameter from the
 * selected card to every card, builds the display, bad-point and power-on CBB buffers, and passes
 * each auto-setting step to Chip_DP6369S_AutoSetProperty after the base logic has run. Per-card
 * state lives in CardParam, and SelectIndex picks the card whose values are copied and saved. The
 * Clear*References overrides release card and view-model links before the base cleanup runs.
 */
using System;
using Nova.DMLayer.Common;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.DMLayer.Object;
using ChipCommon.Helper;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using ChipCommon.Attributes;
using Chip_DP6369S_Pro.SmartSettings;
using ScanBoardAccessor;
using Chip_DP6369S_Pro.ViewModel;
using Nova.DMLayer.Object.ScanBoard;
using ChipCommon.Model;
using Common.Public.Enums;
using ChipCommon.Enums;
using Common.Params;
using Common.Log;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;

namespace Chip_DP6369S_Pro.SupportFrequency
{
    [ChipPluginAttribute("DP6369S", "1", true,
        "1.0.0.1", "222222",
        MainFrmDllFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent",
        AddFrequencyFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY2",
        UpdateCapabilityFullName = "ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp",
        VsFreqVersion = FreVerionEnum.Ver11)]
    public class Chip_DP6369S : ChipAbstract2<Chip_DP6369S_Capability>, ICommunication2, ICommonCbbInterface
    {

        public override float VsFreqVersion => 2f;

        protected override void ClearCardParamReferences()
        {
            // Each card capability drops its Chip and FrequencyModel links before the base cleanup
            // runs.
            foreach (var card in CardParam)
            {
                card.ClearReferences();
            }

            base.ClearCardParamReferences();
        }

        protected override void ClearRegisterVMReferences()
        {
            if (Register?.Count > 0)
            {
                foreach (var model in Register)
                {
                    // Only view models of type UC_DP6369S_ExtendViewModel are cleared. A register
                    // with no UC_Resister, or with another DataContext type, fails the as-cast and
                    // null check and is skipped.
                    UC_DP6369S_ExtendViewModel viewModel = model.UC_Resister?.DataContext as UC_DP6369S_ExtendViewModel;
                    if (viewModel != null)
                    {
                        viewModel.ClearReferences();
                    }
                }
            }

            base.ClearRegisterVMReferences();
        }

        /// <summary>
        /// 重写下发函数，填充CBB数据 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isSmartMode"></param>
        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            // The base fill runs first, so the fixed bytes written below overwrite whatever it
            // placed at those offsets. Arrays under 512 bytes keep what the base produced, which
            // also keeps the write at offset 493 inside bounds.
            base.IReplace02Address(ref data, isSmartMode);
            if (data == null || data.Length < 512) return;

            // Offset 425 depends on bit 1 of register group 10's red channel, read from the
            // receiver card at call time, so the register groups must hold current values before
            // this runs.
            data[402] = 0x06;
            //屏句柄同步码选择‘通常TE方式’时	第86字节 bit07~bit04	Bit04=1
            data[425] = (byte)(_receiverCard.ConstData.ChipRegisterGroups[10].Red.GetBitsValue(1, 1) == 1 ? 0x55 : 0x54);
            //补入分频系数----------
            data[493] = (byte)0x01;
        }

        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                // Nothing is synchronised while a parameter is being edited, so the copy and the
                // save below happen only after editing ends.
                if (ConstValue.Instance.IsEditing)
                    return;
                switch (paramEnum)
                {
                    #region case
                    case ReceiverParamEnum.SystemClock:
                        // Every card gets the selected card's DrivedDclkMode. The shared
                        // DclkUnitCycle is reassigned on each pass, so it ends up holding the last
                        // card's DclkClock key.
                        for (int i = 0; i < CardParam.Count; i++)
                        {
                            //扫描驱动每一级时钟极性变换
                            _receiverCard.ConstData.CapabilityParam.DclkUnitCycle = (uint)CardParam[i].DclkClock.Key;
                            CardParam[i].DrivedDclkMode = CardParam[SelectIndex].DrivedDclkMode;
                        }
                        break;
                    case ReceiverParamEnum.BlankTime:
                        // Each of these cases copies one value from the card at SelectIndex to all
                        // cards, including that card itself. Other enum values copy nothing but
                        // still reach the save below.
                        this.CardParam.ForEach(x => x.BlankTime = this.CardParam[this.SelectIndex].BlankTime);
                        break;
                    case ReceiverParamEnum.BalnkStartTime:
                        this.CardParam.ForEach(x => x.BalnkStartTimecbb = this.CardParam[this.SelectIndex].BalnkStartTimecbb);
                        break;
                    case ReceiverParamEnum.FirShdOutputDelayTime:
                        this.CardParam.ForEach(x => x.RowChangPointEndLabCbb = this.CardParam[this.SelectIndex].RowChangPointEndLabCbb);
                        break;
                    case ReceiverParamEnum.CtrlPulseStartTime:
                        this.CardParam.ForEach(x => x.RowCtrlEndCbb = this.CardParam[this.SelectIndex].RowCtrlEndCbb);
                        break;
                    default:
                        break;
                        #endregion
                }
                // Only the selected card is saved to the receiver card and recalculated; the other
                // cards keep the copied values in memory. An out-of-range SelectIndex throws, and
                // the exception is logged, not rethrown.
                this.CardParam[this.SelectIndex].SaveUIParamToReceiverCard();
                this.CardParam[this.SelectIndex].UpdateCapability();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "DP6369S场频2.1更新参数同步异常=>SynAllFreParam",
                    Content = ex.Message,
                    ErrLevel = ErrLevel.Error
                });
            }

        }

        /// <summary>
        /// 根据数据长度判断是否需要修改CBB地址
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="isSmartMode">是否是智能设置模式</param>
        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            //根据不同数据长度修改cbb数据地址
            //获取最大数据长度修改CBB地址
            if (data == null || data.Length < 1024)
                return;

            //修改CBB数据地址
            base.IReplacecbbAddress(data, isSmartMode);

            // This runs after the base address replacement, so the helper's CBB data, built with
            // the chip setting's K_ROW_EDGE, goes on top of it. Buffers shorter than 1024 bytes
            // skip both steps.
            CBBParamHepler.IReplacecbbData(data, _receiverCard, _chipSetting.K_ROW_EDGE);
        }

        /// <summary>
        /// 编辑行扫描的损坏点功能时将下发寄存器数组转换赋值到损坏点的下发数组上
        /// </summary>
        public void SetRegisterBadPoint(bool isSmartMode = false)
        {
            //先保留原寄存器组数据：亮灭屏、数据接收、坏点和显示
            _receiverCard.Scanboard02Info.FirstConfigRegister = new short[4] { 2560, 2560, 2560, 0 };
            _receiverCard.Scanboard02Info.SecondConfigRegister = new short[4];
            _receiverCard.Scanboard02Info.ThirdConfigRegister = new short[4];

            //获取显示CBB数据
            _receiverCard.Scanboard02Info.SendDataDisplay = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            //替换CBB数据
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay, false);

            //获取坏点CBB数据
            _receiverCard.Scanboard02Info.SendDataBadPoint = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            // The display, bad-point and power-on buffers each come from a separate
            // ScanboardCbbData call, so patching one leaves the others alone. The bad-point buffer
            // also gets byte 123 overwritten. Every patch passes isSmartMode as false, whatever
            // this method received.
            IReplacecbbBadPoint(_receiverCard.Scanboard02Info.SendDataBadPoint);

            //获取单独下发CBB数据上上电控制
            _receiverCard.Scanboard02Info.SendDataPowerOn = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            //替换CBB数据
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataPowerOn, false);

            //填充坏点数据
            CBBParamHepler.SetBadPointRegiser(_receiverCard);

            //重写上电控制IC待发送下的reg大帧
            _receiverCard.ConstData.ChipRegisterLatPower = CBBParamHepler.DealPowerOnICReg(WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups));
        }

        /// <summary>
        /// The full CBB address replacement runs first, so the fixed value written to byte 123 wins
        /// over anything that step placed there.
        /// </summary>
        private void IReplacecbbBadPoint(byte[] data)
        {
            IReplacecbbAddress(data);
            data[123] = 0x06;
        }

        #region ICommonCbbInterface 对应接口实现

        /// <summary>
        /// 格式化第一个智能界面  FormatArrayOfWCA
        /// !!!!!!不同机型，如果修改或新增字段，一定要重写这个方法--把新的属性取父类的值
        /// </summary>
        /// <returns></returns>
        public override bool FilledModuleInfoToScanBoardProperty()
        {
            // The base result is discarded. The returned value comes from the plugin helper, which
            // runs after the base has filled the common properties.
            base.FilledModuleInfoToScanBoardProperty();

            //以下是针对不同插件的特殊处理部分，如果不重写需要删除以下代码
            return Chip_DP6369S_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard, _chipSetting);
        }

        /// <summary>
        /// 更新扫描设置后的模块参数信息 SetArrayOfWCAAfterScanning
        /// !!!!不同机型，计算过程如果有不同的，一定要重写这个方法--把新的属性取父类的值
        /// </summary>
        /// <returns></returns>
        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            // Same pattern as above: the base update runs first, then the helper, whose result is
            // returned.
            base.UpdateScanBoardParamAfterScanSetting(param);

            //以下是针对不同插件的特殊处理部分，如果不重写需要删除以下代码
            return Chip_DP6369S_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard, _chipSetting);
        }

        /// <summary>
        /// 更新分网计算后模块属性
        /// </summary>
        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            // The helper's outcome is ignored and true is returned in every case. Before that,
            // card 0 (not the selected card) has its register 17 bit 6 recomputed from the
            // distribution result.
            base.UpdateScanBoardParamAfterDistributionFinish(param);

            //以下是针对不同插件的特殊处理部分，如果不重写需要删除以下代码
            Chip_DP6369S_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard, _chipSetting);
            //根据分网结果输出模块组成及分配结果
            CardParam[0].SetReg13Bit7To6();
            return true;
        }


        #endregion

        #region public methods
        /// <summary>
        /// 更新级联点参数、子场灰度3参数到模块抽象数据
        /// </summary>
        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            // The helper works on the stored _receiverCard, not on the card argument passed to
            // this method.
            base.UpdateScanParamBeforeReturnScanSetting(card);

            //以下是针对不同插件的特殊处理部分，如果不重写需要删除以下代码
            Chip_DP6369S_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(_receiverCard, _chipSetting);
        }

        #endregion
    }
}
