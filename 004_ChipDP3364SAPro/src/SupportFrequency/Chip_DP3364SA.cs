/*
 * Builds the DP3364SA receiver-card register buffers and keeps the per-frequency parameter entries
 * in step with one another. IReplace02Address and IReplacecbbAddress take a buffer the base class
 * has already filled and overwrite fixed offsets with constants or with values from the card's
 * capability and register groups. SetRegisterBadPoint produces three separate buffers from the
 * same card state: display, bad point and power-on. The bad-point and power-on buffers reuse the
 * display patch and then change a few bytes. SynAllFreParam copies one edited field from the
 * selected CardParam entry to all entries, then saves and recalculates the selected one. The clear
 * methods drop view-model and parameter references before the base class runs its own cleanup.
 */
using ChipCommon;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Chip_DP3364SA_Pro.SmartSettings;
using Chip_DP3364SA_Pro.SupportFrequency2_1;
using Chip_DP3364SA_Pro.ViewModel;
using Common.Controls;
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using LangStrResource;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using ScanBoardAccessor;
using System;
using System.Windows;

namespace Chip_DP3364SA_Pro.SupportFrequency
{
    /// <summary>
    /// 调整内部参数后，使用DRI 24和 DRI 48的占比可大幅提升， 无频闪 
    ///
    /// 原来60Hz,48kHZ的使用占比为1.2%;调整内存参数后，此占比遍他50% 而且频率(反解后的,计算器30Hz), 
    /// </summary>
    [ChipPlugin("DP3364SA", "1", true,"1.0.0.1","222222", AddFrequencyFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,"
          + "Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY2",
        MainFrmDllFullName="Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent",
        UpdateCapabilityFullName =  "ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp",
        VsFreqVersion =FreVerionEnum.CPN)]
    public class Chip_DP3364SA : ChipAbstract2<Chip_DP3364SA_Capability>, ICommunication2, IConvertChipReadDataFromScanBoard, ICommonCbbInterface
    {
        private Chip_DP3364SA_Caculator _caculator;

        /// <summary>
        /// 重写场频
        /// </summary>
        public override float VsFreqVersion => 2;

        /// <summary>
        /// 清理参数对象的引用关系
        /// </summary>
        protected override void ClearCardParamReferences()
        {
            // When CardParam is null the method returns before the base cleanup, so
            // base.ClearCardParamReferences runs only when there is a list.
            if (CardParam == null)
            {
                return;
            }

            foreach (Chip_DP3364SA_Capability item in CardParam)
            {
                item.ClearReferences();
            }

            base.ClearCardParamReferences();
        }


        /// <summary>
        /// 释放寄存器视图的对象引用
        /// </summary>
        protected override void ClearRegisterVMReferences()
        {
            //知识点：基类AbstractChip，里面的Register寄存器字段，比如在UC，用到VM模型引用着，所以这里清理
            if (Register?.Count > 0)//若集合里面有成员
            {
                // Register3 and its LoadingView are walked only when Register has members; the
                // base cleanup runs in every case.
                foreach (var item in Register)
                {
                    (item.UC_Resister?.DataContext as UC_DP3364SA_ExtendViewModel)?.ClearReferences();
                }

                foreach (var item in Register3)
                {
                    (item.VM as UC_DP3364SA_ExtendViewModel)?.ClearReferences();
                }

                foreach (var item in Register3.LoadingView)
                {
                    // Loading entries whose view was never created are skipped, because they hold
                    // no view model.
                    if (item.View == null)
                    {
                        continue;
                    }

                    (item.View.DataContext as UC_DP3364SA_ExtendViewModel)?.ClearReferences();
                }
            }

            base.ClearRegisterVMReferences();
        }

        /// <summary>
        /// 纯DP地址偏移8
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isSmartMode"></param>
        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            // The base fills the buffer first. The overrides below must come after it so they are
            // not overwritten.
            base.IReplace02Address(ref data, isSmartMode);

            // Buffers shorter than 512 bytes keep the base result unchanged, since the highest
            // offset written here is 493.
            if (data == null || data.Length < 512)
            {
                return;
            }
            data[402] = 6;//LOCAL_MODE_CTRL 显示控制寄存器\626[7:0] 厂家预留 默认 0x06 不可更改
            // Bit 1 of register group 10's Red word selects the byte: a value of 1 writes 0x55 and
            // anything else writes 0x54.
            data[425] = (byte)(_receiverCard.ConstData.ChipRegisterGroups[10].Red.GetBitsValue(1, 1) == 1 ? 0X55 : 0x54);//0X55=竖接模式 0x54 横接模式

            data[493] = 0X01;//把38去地址替换成17的替换19  --对应01 RCLK_DC_OPTION clk_dly为0
        }

        public override void AfterInitParam()
        {
            base.AfterInitParam();

            // Every entry gets its status and decode range refreshed. The selected entry's status
            // is then set once more after the loop, so it is the last one applied.
            for (int i = 0; i < CardParam?.Count; i++)
            {
                CardParam[i].SetParamStatus();
                CardParam[i].UpdateDecodeParamRange();

            }
            CardParam[SelectIndex].SetParamStatus();
        }

        /// <summary>
        /// 配合扩屏是回读时 第一位为控收的寄存器地址，其他数据从控收数据中获取
        /// </summary>
        /// <param name="data"></param>
        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            // The length check comes before the base call, so a buffer shorter than 1024 bytes is
            // left untouched by both the base and this override.
            if (data == null || data.Length < 1024)
            {
                return;
            }

            base.IReplacecbbAddress(data, isSmartMode);

            //R换算值
            //G换算值
            //B换算值
            //应用R值 //应用G值 //应用B值
            data[8] = 0x00;
            data[9] = 0x0A;
            data[10] = 0x00;
            data[11] = 0x0A;
            data[12] = 0x00;
            data[13] = 0x0A;
            data[14] = 0x00;
            data[15] = 0x00;

            data[46] = 0x00;
            data[47] = 0x00;
            data[54] = 0x00;
            data[55] = 0x00;
            data[56] = 0x13;
            data[57] = 0x00;
            data[59] = 0x00;
            data[61] = 0x00;



            // 16-bit values are stored low byte first. For example, ShiftUnitCount 300 (0x012C)
            // gives data[62]=0x2C and data[63]=0x01.
            data[62] = (byte)(_receiverCard.ConstData.CapabilityParam.ShiftUnitCount);
            data[63] = (byte)(_receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);
            // BlankTime is converted to DCLK units by integer division, so the remainder is
            // dropped. For example, 1000 / 8 gives 125, which is stored as 125 and 0.
            // DclkUnitCycle must be nonzero, or the division throws.
            data[64] = (byte)(_receiverCard.ConstData.DecodeParamCBB.BlankTime / (long)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle);//数据解码参数 :黑电平展示时间
            data[65] = (byte)(_receiverCard.ConstData.DecodeParamCBB.BlankTime / (long)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle >> 8);
            data[67] = 0;//BLANK_PIX_R 清黑点RGB每行多多少个byte 3364为负数，是因为
            data[69] = 0;
            data[71] = 0;
            data[73] = 0;

            data[75] = 0;//BLANK_STOP_LO 清黑结束时间0st:ctrl_start一个gclk单位由DCLK决定//BLANK_STOP_OFFSET---对应06 22
            data[76] = (byte)(_receiverCard.ConstData.CapabilityParam.ShiftUnitCount);// BLANK_STOP_OFFSET
            data[77] = (byte)(_receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);
            data[79] = 0;
            data[81] = 0;
            data[83] = 0;
            // Bits 15..14 of group 11's VRed word choose the value: 0 gives 0x08 here and 0x05 at
            // data[140]; any other value gives 0x04 and 0x07.
            data[84] = (byte)(_receiverCard.ConstData.ChipRegisterGroups[11].VRed.GetBitsValue(15, 14) == 0 ? 0x08 : 0x04);//TOP_POINT = 1~255
            data[86] = 0;
            data[88] = 0;
            data[90] = 0;

            data[91] = (byte)(_receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan);// CTRL_START_INPROC_LO
            data[92] = (byte)(_receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);
            data[93] = (byte)(_receiverCard.ConstData.DecodeParamCBB.BlankTime / (long)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            data[94] = (byte)(_receiverCard.ConstData.DecodeParamCBB.BlankTime / (long)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle >> 8);
            data[96] = 0;
            data[98] = 0;
            data[100] = 0;
            data[102] = 0;

            data[104] = 0;//PD_STOP_OFFSET 黑点消失时间
            data[105] = (byte)(_receiverCard.ConstData.DecodeParamCBB.BlankTime / (long)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle);//
            data[106] = (byte)(_receiverCard.ConstData.DecodeParamCBB.BlankTime / (long)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle >> 8);
            data[108] = 0;
            data[110] = 0;

            data[111] = (byte)(_receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan);//
            data[112] = (byte)(_receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);
            data[114] = 0;
            data[116] = 0;
            data[118] = 0;


            data[120] = 0;//TOP_POS_OFFSET
            data[122] = 0;//TOP_POS_OFFSET_P1
            data[123] = 0x14;
            data[134] = 0x01;
            data[135] = (byte)_receiverCard.ConstData.CapabilityParam.DclkHigh;//DCLK_TCH，DCLK周期*0.75
            data[136] = (byte)_receiverCard.ConstData.CapabilityParam.DclkPhase;//DCLK_TCPH
            data[137] = 0;
            // The setup time is the DCLK unit cycle minus the DCLK phase, stored low byte first.
            // The subtraction is unsigned, so a phase larger than the cycle wraps around.
            data[138] = (byte)(_receiverCard.ConstData.CapabilityParam.DclkUnitCycle - _receiverCard.ConstData.CapabilityParam.DclkPhase);//DATA_SETUP
            data[139] = (byte)((_receiverCard.ConstData.CapabilityParam.DclkUnitCycle - _receiverCard.ConstData.CapabilityParam.DclkPhase) >> 8);
            data[140] = (byte)(_receiverCard.ConstData.ChipRegisterGroups[11].VRed.GetBitsValue(15, 14) == 0 ? 0x05 : 0x07);
            data[141] = (byte)_receiverCard.ConstData.CapabilityParam.RefNumPerVs; //WIDE_PERIOD
            data[142] = (byte)(_receiverCard.ConstData.CapabilityParam.RefNumPerVs >> 8);


            data[164] = 0;
            data[165] = 0;
            data[166] = 0;
            data[167] = 0;
            data[168] = 0;
            data[169] = 1;//是工作模式//168-169两个字节为工作模式设置，大家自行设置。 小屏上一代用的是17，低灰会残留，这一代改成1.


            /* 芯片文档说是需要设置最远行边沿加工作区，实测没操作*/
            //1-4-8=0 468 1234 工作区设置为8+1=9 减掉报错后的1 为8
            ushort regCtrlEnd = (ushort)(_receiverCard.ConstData.ChipRegisterGroups[13].Red.GetBitsValue(7, 7));//ROW_DRV_END_H0
            // The end flag is a single bit (0 or 1) and the change point is seven bits (0..127),
            // so cycleNum ranges from 1 to 256.
            ushort regChangePoint = (ushort)(_receiverCard.ConstData.ChipRegisterGroups[1].Red.GetBitsValue(6, 0));//ROW_DRV_END_L0

            //29 扫描模式加扫描行的边沿区间采样内容181--182对应芯片 设置为 ROW_DELTA+1  其中 183对应芯片06 7-4对应30 n可以看08 09章节 13 126 行下面占比大，设计约束为?
            ushort cycleNum = (ushort)(regCtrlEnd * 128 + regChangePoint + 1);
            // For example, end flag 1 and change point 5 give 1*128 + 5 + 1 = 134, stored as 134
            // and 0. The maximum, 256, is stored as 0x00 and 0x01.
            data[181] = (byte)cycleNum;
            data[182] = (byte)(cycleNum >> 8);

            // The repair value follows the same VRed bits 15..14: 0 gives 0, 2 gives 2, and 1 or 3
            // give 1.
            byte repair = _receiverCard.ConstData.ChipRegisterGroups[11].VRed.GetBitsValue(15, 14) == 0 ? (byte)0 : (byte)1;
            repair = _receiverCard.ConstData.ChipRegisterGroups[11].VRed.GetBitsValue(15, 14) == 2 ? (byte)2 : repair;
            byte blackMode = 0x00;

            /*根据不同模组 应用不同的黑灭参数*/
            byte rowEdgeCount = (byte)(this._chipSetting.K_ROW_EDGE == 0 ? 0 : 1);
            byte line = (byte)(this._chipSetting.K_OPEN_DET == 0 ? 0 : 1);
            // Bit layout: bit 7 is the open-detect flag, bit 6 is the row-edge flag, bits 5..4 are
            // blackMode (always 0 here), and repair + 8 fills the low bits. For example,
            // open-detect on, row-edge off and repair 2 give 128 + 0 + 0 + 2 + 8 = 138 (0x8A).
            data[183] = (byte)((line << 7) + (rowEdgeCount << 6) + (blackMode << 4) + repair + 8);


            /*根据不同模组 应用不同的黑灭参数*/
            data[184] = 0xFF;
            data[185] = 0x03;

            data[218] = 0x0C; ////TGCTRL_SETUP_TIME   消除 +4   但目涉及rclk shit寄存器  后续加  1             0c -》4
            data[219] = 0x04; //TGOE_SETUP_TIME           4份 1  -》大 同理   4

            data[232] = 0xC0;
            data[233] = 0x50;
            data[234] = 0x00;
            data[235] = 0x02;
        }

        /// <summary>
        /// 用于同步场频参数其他场频项
        /// </summary>
        /// <param name="paramEnum"></param>
        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                // While the UI is in edit mode nothing is synchronised, and the save and
                // recalculation below are skipped as well.
                if (Common.Params.ConstValue.Instance.IsEditing)
                {
                    return;
                }

                switch (paramEnum)
                {
                    // GclkDelayCfg and TgxclkDelayCfg copy nothing, but they still reach the save
                    // and recalculation after the switch.
                    case ReceiverParamEnum.GclkDelayCfg:
                        break;
                    case ReceiverParamEnum.TgxclkDelayCfg:
                        break;
                    case ReceiverParamEnum.DrivedDClkMode:
                        for (int i = 0; i < CardParam.Count; i++)
                        {
                            // Each pass overwrites the shared DclkUnitCycle, so after the loop it
                            // holds the DclkClock key of the last entry, not of the selected one.
                            _receiverCard.ConstData.CapabilityParam.DclkUnitCycle = (uint)CardParam[i].DclkClock.Key;
                            CardParam[i].DrivedDclkMode = CardParam[SelectIndex].DrivedDclkMode;
                        }
                        break;
                    // Each case copies its own field from the selected entry to every entry,
                    // including itself.
                    case ReceiverParamEnum.BlankTime:
                        CardParam.ForEach(x => x.BlankTime = CardParam[SelectIndex].BlankTime);
                        break;
                    case ReceiverParamEnum.BalnkStartTimecbb:
                        CardParam.ForEach(x => x.BalnkStartTimecbb = CardParam[SelectIndex].BalnkStartTimecbb);
                        break;
                    case ReceiverParamEnum.RowChangPointEndLabCbb:
                        CardParam.ForEach(x => x.RowChangPointEndLabCbb = CardParam[SelectIndex].RowChangPointEndLabCbb);
                        break;
                    case ReceiverParamEnum.RowCtrlEndCbb:
                        CardParam.ForEach(x => x.RowCtrlEndCbb = CardParam[SelectIndex].RowCtrlEndCbb);
                        break;
                    default:
                        break;
                }
                //点击场频条目 也更新界面参数 点击保存按钮则是关闭编辑状态后更新参数 点击自动设置更新参数时 是因为打开编辑状态 为了保证视图更新一致性 调用更新参数方法也需要
                CardParam[SelectIndex].SaveUIParamToReceiverCard();
                CardParam[SelectIndex].UpdateCapability();
            }
            catch (Exception ex)
            {
                // Any exception, including an index or null error on CardParam, is only logged.
                // The caller sees no failure.
                LogHelper.WriteLog(new MsgInfo() { 
                    Caption = "DP3369S场频2.1更新参数同步异常=>SynAllFreParam", 
                    Content = ex.Message, ErrLevel = ErrLevel.Error });
            }
        }
        /// <summary>
        /// 设置EN焊盘高低电平
        /// </summary>
        public void SetRegisterBadPoint(bool isSmartMode = false)
        {
            // The current register groups are copied first, so bad-point changes go to the copy
            // rather than to the live groups.
            _receiverCard.ConstData.ChipRegisterBadPoint = WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups);
            ChipHelper.SetBadPointRegiser(_receiverCard);
            // Each of the three buffers is built fresh from ScanboardCbbData, so patches to one
            // buffer do not leak into the others. All three patches run IReplacecbbAddress with
            // its default isSmartMode of false.
            _receiverCard.Scanboard02Info.SendDataDisplay = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay);
            _receiverCard.Scanboard02Info.SendDataBadPoint = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbBadPoint(_receiverCard.Scanboard02Info.SendDataBadPoint);

            //上电
            _receiverCard.Scanboard02Info.SendDataPowerOn = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbPowerOn(_receiverCard.Scanboard02Info.SendDataPowerOn);


            //灌入锁存  上电 会发送灌入锁存 扩屏不会发送灌入锁存
            _receiverCard.ConstData.ChipRegisterLatPower = DealPowerOnICReg(_receiverCard.ConstData.ChipRegisterGroups.CopyRegValueGroup());
        }

        /// <summary>
        /// 往下发数据里面添加锁存添加
        /// </summary>
        /// <param name="regValueGroups"></param>
        /// <returns></returns>
        public static RegValueGroup[] DealPowerOnICReg(RegValueGroup[] regValueGroups)
        {
            // A null input gives an empty array instead of an exception.
            if(regValueGroups == null)
            {
                return new RegValueGroup[] { };
            }
            // The result has the same length as the input, but index 8 is skipped. With more than
            // 8 groups, the last slot of the result therefore stays null.
            RegValueGroup[] group = new RegValueGroup[regValueGroups.Length];
            int j = 0;
            for (int i = 0; i < regValueGroups.Length; i++)
            {
                if (i == 8)
                {//遍历寄存器组时,排除遍历到DATA_GROUP_MODE 4、8兼容项
                    continue;
                }


                //译码78回0
                if (i == 10)
                {//遍历到DCLK分频配置 DCLK_PLL_RES[6:0] 全部清零
                    // Bits 5..4 are cleared in all three colour words of the input group itself.
                    // Only then is the group cloned into the result.
                    regValueGroups[i].Red = regValueGroups[i].Red.SetBitsValue(5, 4, 0x00);
                    regValueGroups[i].Green = regValueGroups[i].Green.SetBitsValue(5, 4, 0x00);
                    regValueGroups[i].Blue = regValueGroups[i].Blue.SetBitsValue(5, 4, 0x00);
                }


                // Because j never exceeds i, this guard always passes for in-range indexes; the
                // clone goes to slot j, one position behind i after index 8.
                if (j < group.Length)
                {
                    group[j] = regValueGroups[i].Clone();
                    j++;
                }
            }
            return group;
        }
        /// <summary>
        /// 下发上电数据到控收
        /// </summary>
        /// <param name="sendDataPowerOn"></param>
        private void IReplacecbbPowerOn(byte[] sendDataPowerOn)
        {
            // The power-on buffer starts from the full display patch. It keeps the same bytes
            // 8..13 and then writes 0 to byte 57.
            IReplacecbbAddress(sendDataPowerOn);
            sendDataPowerOn[8] = 0x00;
            sendDataPowerOn[9] = 0x0A;
            sendDataPowerOn[10] = 0x00;
            sendDataPowerOn[11] = 0x0A;
            sendDataPowerOn[12] = 0x00;
            sendDataPowerOn[13] = 0x0A;

            sendDataPowerOn[57] = 0;//为了不让上电数据把里面掺杂的扫描使能数据关闭
        }
        /// <summary>
        /// 如果坏点、全绿全红黄青亮灭功能单独下发，0为EN高电平，否则低电平
        /// </summary>
        /// <param name="data"></param>
        private void IReplacecbbBadPoint(byte[] data)
        {
            // The bad-point buffer differs from the display buffer only at byte 123, which is 0x06
            // here instead of the 0x14 written by IReplacecbbAddress.
            IReplacecbbAddress(data);
            data[123] = 0x06;
        }

        public override bool FilledModuleInfoToScanBoardProperty()
        {
            // The base result is discarded; only the DP3364SA auto-set helper's result is
            // returned.
            base.FilledModuleInfoToScanBoardProperty();
            return Chip_DP3364SA_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard, _chipSetting);
        }

        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            base.UpdateScanBoardParamAfterScanSetting(param);
            return Chip_DP3364SA_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard, _chipSetting);
        }

        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            base.UpdateScanBoardParamAfterDistributionFinish(param);
            var ret = Chip_DP3364SA_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard, _chipSetting);

            // After distribution, the group 13 bits 7..6 setting is refreshed from the first
            // parameter entry only, whichever entry is selected.
            CardParam[0].SetReg13Bit7To6();
            return ret;
        }

        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            base.UpdateScanParamBeforeReturnScanSetting(card);
            Chip_DP3364SA_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(_receiverCard, _chipSetting);
        }
    }
}
