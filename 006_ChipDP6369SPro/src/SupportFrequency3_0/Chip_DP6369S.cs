/*
 * Plugs the DP6369S chip into the common chip framework under the version 3.1 frequency scheme. It
 * computes refresh and DCLK limits from register bits and from the per-frequency card parameters,
 * and keeps those parameters in step across all CardParam entries. It also patches the byte
 * buffers sent to the scan board and forwards each smart-setting step to
 * Chip_DP6369S_AutoSetProperty after running the base class step. All of this works on the shared
 * _receiverCard, _chipSetting and CardParam list, with SelectIndex naming the entry being edited.
 * SetRegisterBadPoint reuses the same buffer patching that the framework calls directly.
 */
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Chip_DP6369S_Pro.SupportFrequency;
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using ScanBoardAccessor;
using System;
using System.Linq;

namespace Chip_DP6369S_Pro.SupportFrequency3_0
{
    /// <summary>
    /// VsFreqVersion V3_1 matches AnalysisChipRelatedData, which hands off to the V3_1 parser.
    /// </summary>
    [ChipPlugin("DP6369S", "1", true,
        "1.0.0.1", "222222",
        MainFrmDllFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent",
        AddFrequencyFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY3_1",
        UpdateCapabilityFullName = "ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp",
        VsFreqVersion = FreVerionEnum.V3_1
        )]
    public class Chip_DP6369S : ChipAbstract3<
        Chip_DP6369S_Pro.SupportFrequency.Chip_DP6369S_Capability>
        , ICommunication2, IConvertChipReadDataFromScanBoard
        , ICommonCbbInterface
    {
        #region 常量定义

        private const int ModeSwitch = 16;

        private const int VsyncDcyc = 16;

        private const int PreConfgDcyc = 16;

        private const int ChangeLDcyc = 2;

        private const int EndDcyc = 2;

        #endregion 常量定义

        /// <summary>
        /// 清除接收卡参数的反向引用-解决卡内存问题
        /// </summary>
        protected override void ClearCardParamReferences()
        {
            // Each card parameter drops its own references first, and the base class clearing runs
            // afterwards.
            foreach (var item in CardParam)
            {
                item.ClearReferences();
            }

            base.ClearCardParamReferences();
        }

        /// <summary>
        /// 清除WPF视图的反向引用-解决卡内存问题
        /// </summary>
        protected override void ClearRegisterVMReferences()
        {
            if (Register?.Count > 0)
            {
                foreach (var item in Register)
                {
                    // Only views whose DataContext is the DP6369S extend view model are cleared,
                    // and other or missing contexts are skipped. The base call runs even when
                    // Register is null or empty.
                    var vm = item.UC_Resister?.DataContext as ViewModel.UC_DP6369S_ExtendViewModel;
                    if (vm != null)
                    {
                        vm.ClearReferences();
                    }
                }
            }
            base.ClearRegisterVMReferences();
        }
        #region ICommonCbb接口的实现代码

        #region IConvertChipReadDataFromScanBoard接口的实现代码

        /// <summary>
        /// 处理02指令
        /// 解决扫描板的问题
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isSmartMode"></param>
        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            // The base patch runs first and runs even on null data. The length guard below only
            // protects the fixed offsets written after it, the highest being 493.
            base.IReplace02Address(ref data, isSmartMode);

            if (data == null || data.Length < 512)
            {
                return;
            }

            data[400 + 2] = 6;

            // Byte 425 follows bit 1 of register group 10 red: 0x55 when that bit is 1, otherwise
            // 0x54.
            data[400 + 25] = (byte)(UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[10].Red, 0X01, 1) == 1 ? 0X55 : 0X54);

            data[493] = 1;
        }

        /// <summary>
        /// 转换智能模式的比特流
        /// </summary>
        /// <param name="data">80 09组多卡下，/
        /// 显示数据和清点数据按 1卡1 数据显示和 清点数据（每32字节包含ID+01+82+数据，02+80+09+数据）,智能模式同纯显模式
        /// 预亮使能和过饱和使能看似一致，其实不一致，看似显示数据之前的顺序一致，其实不一致/smartmode=true</param>
        /// <param name="isSmartMode"></param>
        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            // The length check comes before the base call here, so a buffer under 1024 bytes is
            // left entirely untouched, by the base patch as well.
            if (data == null || data.Length < 1024)
            {
                return;
            }

            base.IReplacecbbAddress(data, isSmartMode);

            //处理整体亮度翻倍问题
            CBBParamHepler.IReplacecbbData(data, _receiverCard, _chipSetting.K_ROW_EDGE);
        }
        public void SetRegisterBadPoint(bool isSmartMode = false)
        {
            // The config register arrays are replaced before any buffer is built. The first array
            // gets 2560 in its first three slots, and the other two are all zeros.
            _receiverCard.Scanboard02Info.FirstConfigRegister = new short[4] { 2560,2560,2560,0};
            _receiverCard.Scanboard02Info.SecondConfigRegister = new short[4] { 0,0,0,0 };
            _receiverCard.Scanboard02Info.ThirdConfigRegister = new short[4] { 0, 0, 0, 0 };


            // Each of the three buffers comes from its own ScanboardCbbData call using the
            // caller's isSmartMode. The patch step always passes false, so smart mode affects
            // building but not patching.
            _receiverCard.Scanboard02Info.SendDataDisplay = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay, false);

            _receiverCard.Scanboard02Info.SendDataBadPoint = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            // The bad-point buffer gets the same address patch plus byte 123 set to 6, while the
            // display and power-on buffers get the patch alone.
            IReplacecbbBadPoint(_receiverCard.Scanboard02Info.SendDataBadPoint);

            _receiverCard.Scanboard02Info.SendDataPowerOn = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataPowerOn, false);

            // Runs after all three buffers are built, so any register changes it makes are not in
            // those buffers.
            CBBParamHepler.SetBadPointRegiser(_receiverCard);

            // The power-on register set is taken after the bad-point step, from
            // CopyRegValueGroup's result on the register groups.
            _receiverCard.ConstData.ChipRegisterLatPower = CBBParamHepler.DealPowerOnICReg(WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups));
        }
        private void IReplacecbbBadPoint( byte[] data)
        {
            IReplacecbbAddress(data);

            // Written after the address patch, even when that patch returned early for a buffer
            // shorter than 1024 bytes.
            data[123] = 6;
        }
        #endregion IConvertChipReadDataFromScanBoard接口的实现代码



        #endregion ICommonCbb接口的实现代码

        #region IChip
        /// <summary>
        /// 根据频率信息来计算接收卡的能力
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public override object UpdateCapability<T1>(params object[] param)
        {
            // The type argument T1 is ignored: the calculator is always called with ModuleChipType
            // and the raw parameters.
            return new Chip_DP6369S_Caculator().UpdateCapability<ModuleChipType>(param);
        }

        /// <summary>
        /// 修改极限参数
        /// </summary>
        public override void UpdatePMNToSelectFreq(SampleConfig sample, int index)
        {
            // A null sample or a zero M1 or N1 leaves the entry unchanged.
            if (!(sample != null && sample.M1 != 0 && sample.N1 != 0))
            {
                return;
            }
            // Picks the first clock item whose Key equals the sample's DclkUnitcycle. With no
            // match, or with no item source, DclkClock becomes null.
            CardParam[index].DclkClock = CardParam[index].DclkClock_ItemSourse?.FirstOrDefault(x => x.Key == sample.DclkUnitcycle);
            CardParam[index].PLLM = sample.M1;
            CardParam[index].PLLN = sample.N1;
        }


        #endregion IChip

        #region 场频相关
        /// <summary>
        /// 解析芯片数据
        /// </summary>
        /// <param name="readScanBoardParam"></param>
        /// <param name="card"></param>
        public override void AnalysisChipRelatedData(
            CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, ref ReceiverCard card)
        {
            AnalysisChipRelatedDataV3_1(readScanBoardParam, ref card);
        }
        #endregion 场频相关
        #region 参数计算

        /// <summary>
        /// 获取刷新场频上限
        /// </summary>
        /// <returns></returns>
        public override double GetRefeshVsFreMax()
        {
            double t;
            // Reads bits 15..14 of register group 11 VRed. Only the value 1 halves the per-cycle
            // time, while 0, 2 and 3 take the full-time branch.
            uint doubleEn = UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[11].VRed, 15, 14);
            if (doubleEn == 0x01)
            {
                // Frame time in ns is 125/DclkFreMax*8 per cycle times the cycle count, plus
                // VsFrontporchNs, and 1e9 divided by it gives the rate. For example, with
                // DclkFreMax 12.5, ScanNum 32, DataOutDcyc 1 and ConfgDcyc 16, the cycles are
                // 48+16+512+64+2 = 642. At 80 ns each that is 51360 ns, which with a zero front
                // porch gives 19470.40. Doubled mode uses 40 ns per cycle and gives 38940.81.
                t = Math.Round(Math.Pow(10, 9)
                 / (125 / DclkFreMax * 8 / 2 * (48 + ConfgDcyc + 16 * ScanNum * DataOutDcyc + ScanNum * 2 + 2) + VsFrontporchNs), 2);
            }
            else
            {
                t = Math.Round(Math.Pow(10, 9)
                 / (125 / DclkFreMax * 8 * (48 + ConfgDcyc + 16 * ScanNum * DataOutDcyc + ScanNum * 2 + 2) + VsFrontporchNs), 2);
            }

            return t;
        }

        /// <summary>
        /// 最小DCLK频率计算
        /// </summary>
        /// <returns></returns>
        public override double GetDclkFreMin()
        {
            // Uses GetMaxFrequency as the rate with no fallback, unlike the overload below, which
            // replaces a non-positive rate with 60.
            var filedRate = GetMaxFrequency();
            return new Chip_DP6369S_Caculator().GetDclkFreMin(_receiverCard, filedRate);
        }
        public override double GetDclkFreMin(float filedRate)
        {
            if (filedRate <= 0)
            {
                filedRate = 60;
            }

            return new Chip_DP6369S_Caculator().GetDclkFreMin(_receiverCard, filedRate);
        }

        /// <summary>
        /// 获取最小刷新率对应的DCLK频率
        /// </summary>
        /// <returns></returns>
        public override double GetDclkTMin(float filedRate)
        {
            if (filedRate <= 0)
            {
                filedRate = 60;
            }

            var dclkFreMin = new Chip_DP6369S_Caculator().GetTDclkFreMin(_receiverCard, filedRate);
            // The value is stored truncated to uint while the unrounded double is returned, so
            // 12.7 is stored as 12 but 12.7 comes back.
            _receiverCard.ConstData.CapabilityParam.TDclkFreMin = (uint)dclkFreMin;

            return dclkFreMin;
        }

        #endregion 参数计算

        #region 频率属性
        /// <summary>
        /// 更新全局参数
        /// </summary>
        public override void UpdateGlobalParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                switch (paramEnum)
                {
                    case ReceiverParamEnum.DclkMax:
                        //获取最大dclk频率:最小值对应最大的频率
                        DclkFreMax = Math.Round(125 / (float)CardParam.Select(x => x.DclkClock.Key).Min(), 1);
                        break;
                    case ReceiverParamEnum.PowerBrightInit:
                        BrightEfficiency = CardParam.Select(x => x.BrightEfficiency).Min();//计算亮度，将最小亮度设置到全局
                        break;
                    case ReceiverParamEnum.All:
                        //获取最大dclk频率:最小值对应最大的频率
                        DclkFreMax = Math.Round(125 / (float)CardParam.Select(x => x.DclkClock.Key).Min(), 1);
                        BrightEfficiency = CardParam.Select(x => x.BrightEfficiency).Min();//计算亮度，将最小亮度设置到全局
                        break;
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "DP6369S场频3.0更新参数异常=>UpdateGlobalParam", Content = ex.Message, ErrLevel = ErrLevel.Error });
            }
        }


        #endregion 频率属性

        #region 频率不同步式特殊参数

        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                // While a value is being edited, nothing is synced, saved or recalculated.
                if (ConstValue.Instance.IsEditing)
                {
                    return;
                }

                switch (paramEnum)
                {
                    case ReceiverParamEnum.Dclk_unitcycle:
                        for (int i = 0; i < CardParam.Count; i++)
                        {
                            // Every entry writes its key into the single
                            // CapabilityParam.DclkUnitCycle, so after the loop it holds the last
                            // entry's key, not the selected entry's.
                            _receiverCard.ConstData.CapabilityParam.DclkUnitCycle = (uint)this.CardParam[i].DclkClock.Key;
                            this.CardParam[i].DrivedDclkMode = this.CardParam[this.SelectIndex].DrivedDclkMode;//驱动模式应该是统一设置的，所以同步下
                        }
                        break;
                    case ReceiverParamEnum.BlankTime:
                        // Each remaining case copies one field from the selected entry to all
                        // entries, the selected one included.
                        CardParam.ForEach(x => x.BlankTime = CardParam[SelectIndex].BlankTime);
                        break;
                    case ReceiverParamEnum.LatOff:
                        CardParam.ForEach(x => x.BalnkStartTimecbb = CardParam[SelectIndex].BalnkStartTimecbb);
                        break;
                    case ReceiverParamEnum.RowChangEndLab:
                        CardParam.ForEach(x => x.RowChangPointEndLabCbb = CardParam[SelectIndex].RowChangPointEndLabCbb);
                        break;
                    case ReceiverParamEnum.RowCtrlEnd:
                        CardParam.ForEach(x => x.RowCtrlEndCbb = CardParam[SelectIndex].RowCtrlEndCbb);
                        break;
                }
                // Runs for every paramEnum, including values with no case above: the selected
                // entry is saved to the card and its capability is recalculated with -1.
                CardParam[SelectIndex].SaveUIParamToReceiverCard();

                CardParam[SelectIndex].UpdateCapability(-1);


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "DP6369S场频3.0更新参数异常=>UpdateGlobalParam", Content = ex.Message, ErrLevel = ErrLevel.Error });
            }
        }
        #endregion 频率不同步式特殊参数

        #region 智能配置

        public override bool FilledModuleInfoToScanBoardProperty()
        {
            // Each smart-setting override runs the base step first and then the chip step, and
            // here the helper's result is returned.
            base.FilledModuleInfoToScanBoardProperty();

            return SmartSettings.Chip_DP6369S_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard, _chipSetting);
        }



        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            base.UpdateScanBoardParamAfterScanSetting(param);

            return SmartSettings.Chip_DP6369S_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard, _chipSetting);
        }

        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            base.UpdateScanBoardParamAfterDistributionFinish(param);

            SmartSettings.Chip_DP6369S_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard,
                _chipSetting);
            // The helper's result is discarded and true is always returned. SetReg13Bit7To6 on the
            // first card parameter runs after the helper, so its changes come last.
            this.CardParam[0].SetReg13Bit7To6();
            return true;
        }

        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            base.UpdateScanParamBeforeReturnScanSetting(card);
            // Works on the passed card rather than _receiverCard, while still using the stored
            // _chipSetting.
            SmartSettings.Chip_DP6369S_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(card, _chipSetting);
        }

        #endregion 智能配置
    }
}
