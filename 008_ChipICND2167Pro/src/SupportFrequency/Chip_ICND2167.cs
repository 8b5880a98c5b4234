/*
 * A receiver-card chip plugin that copies frequency parameters across capability entries, patches
 * the CBB byte buffers sent to the scan board, builds the bad-point and power-on register sets,
 * and hands auto-setup steps to Chip_ICND2167_AutoSetProperty. Most members act on the inherited
 * _receiverCard. SetRegisterBadPoint fills its register copies and three Scanboard02Info buffers.
 * Each buffer comes from ReceiverCardOperate.ScanboardCbbData and is then patched by
 * IReplacecbbAddress, or by a private variant that calls it first and overwrites a few bytes. Four
 * of the auto-setup overrides run the base step before the chip helper.
 */
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Chip_ICND2167_Pro.ExtendProperties;
using Chip_ICND2167_Pro.SmartSettings;
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using LangStrResource;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using ScanBoardAccessor;
using System;
using System.Windows;
using System.Windows.Controls;


namespace Chip_ICND2167_Pro.SupportFrequency
{
    #region 控制卡芯片

    /// <summary>
    /// Chip_ICND2167
    /// </summary>
    [ChipPlugin("ICND2167", "1", true, "1.0.0.1", "222222", MainFrmDllFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent", AddFrequencyFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY2",
        UpdateCapabilityFullName = "ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp", VsFreqVersion = FreVerionEnum.EM2_1_WCFrequency)]
    public class Chip_ICND2167 : ChipAbstract2<Chip_ICND2167_Capability>, ICommunication2, IConvertChipReadDataFromScanBoard, ICommonCbbInterface
    {
        /// <summary>
        /// 接受卡
        /// </summary>

        private int m_blackField;

        /// <summary>
        /// 设置场频版本
        /// </summary>
        public override float VsFreqVersion => 2.0f;

        /// <summary>
        /// 黑场百分比
        /// </summary>
        public override int Blackfield
        {
            get
            {
                // When capability parameters exist, the cached field is refreshed from
                // BlankOptPreSet on every read. Otherwise the last cached value is returned.
                if (_receiverCard?.ConstData?.CapabilityParam != null)
                {
                    this.m_blackField = (int)_receiverCard.ConstData.CapabilityParam.BlankOptPreSet;
                }

                return m_blackField;
            }
            set
            {
                //重置黑场值
                this.m_blackField = 0;
                // The change notice is raised before the capability parameters are written, so a
                // view that re-reads at once may still see the earlier BlankOptPreSet.
                RaisePropertyChanged("Blackfield");

                //修改当前屏参的黑场亮度百分比
                if (_receiverCard?.ConstData?.CapabilityParam != null)
                {
                    // Keeps BlankOptPreSet equal to the field, because the getter reloads from it
                    // on the next read.
                    _receiverCard.ConstData.CapabilityParam.BlankOptPreSet = (ushort)m_blackField;
                }

                UpdateAllPreinstallsParams();
            }
        }

        protected override void ClearCardParamReferences()
        {
            // Each capability entry drops its own references before the base class clears the
            // collection-level ones.
            foreach (Chip_ICND2167_Capability item in this.CardParam)
            {
                item.ClearReferences();
            }

            base.ClearCardParamReferences();
        }

        protected override void ClearRegisterVMReferences()
        {
            if (this.Register?.Count > 0)
            {
                foreach (var item in this.Register)
                {
                    // Register entries whose control has no DataContext, or a DataContext of
                    // another type, give null here and are skipped.
                    var extend = item.UC_Resister?.DataContext as UC_ICND2167_ExtendViewModel;
                    extend?.ClearReferences();
                }
            }

            base.ClearRegisterVMReferences();
        }

        #region IParam


        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                // While editing is active nothing is copied, saved or recalculated.
                if (ConstValue.Instance.IsEditing) return;

                // The value in the selected entry is the source, and every entry, including the
                // selected one, is set to it. An enum value without a case copies nothing but
                // still reaches the save below.
                switch (paramEnum)
                {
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
                }

                // Only the selected entry is written back to the receiver card and recalculated,
                // after the copy has finished.
                this.CardParam[SelectIndex].SaveUIParamToReceiverCard();
                this.CardParam[SelectIndex].UpdateCapability();
            }
            catch (Exception e)
            {
                // Only the exception message is logged, and the exception is not rethrown, so
                // callers cannot tell that syncing failed.
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "ICND2167场频2.1更新参数同步异常=>SynAllFreParam",
                    Content = e.Message
                });
            }
        }
        #endregion

        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            // The base patch runs first, so the bytes written below take precedence over anything
            // it put at the same offsets.
            base.IReplace02Address(ref data, isSmartMode);
            //检查参数合法性
            if (!IsCheckArgument(data, 512)) return;
            //替换CBB地址
            IReplacecbbAddress(data);
            //赋值COLUMN_LIGHT_VALUE
            data[425] = (byte)((UIntOperation.GetBitsValue(this._receiverCard.ConstData.ChipRegisterGroups[11].Red, (byte)1, 1) == 1) ? 0x55 : 0x54);
            data[493] = 0x01;
            //regModeSet	0x0e	8	b0：模式设置寄存器全局开关 0：关闭 1：开启	
            if (data.Length > 473)
            {
                // Clears only bit 7 and keeps the rest. For example, 0xFF becomes 0x7F and 0x3C
                // stays 0x3C.
                data[473] = (byte)(data[473] & 0x7F);    //关掉模式设置开关
            }
        }

        /// <summary>
        /// 设置为CBB
        /// </summary>
        /// <param name="data"></param>
        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            //检查参数合法性
            if (!IsCheckArgument(data, 1024)) return;
            base.IReplacecbbAddress(data, isSmartMode);
            ChipHelper.IReplacecbbData(data, _receiverCard);
        }
        private void IReplacecbbBadPoint(byte[] data)
        {
            // The common CBB patch runs first, and the three bytes below overwrite whatever it
            // wrote there.
            IReplacecbbAddress(data);
            // bS_SYNC_PERIOD
            int bS_SYNC_PERIOD = (int)Math.Ceiling(_receiverCard.ConstData.DecodeParamCBB.BlankTime / (double)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            data[64] = (byte)bS_SYNC_PERIOD;//0x40			B_SYNC_PERIOD
            data[65] = (byte)(bS_SYNC_PERIOD >> 8);//0x41			B_SYNC_PERIOD
            data[123] = 0x21;//0x7b	Bit5：0x01：坏点模式，会将 wr_pixel_cmp 下降沿的输出一直保持直至下一次的 wr_pixel_cmp 下降沿输出到来
        }

        private void IReplacecbbPowerOn(byte[] data) //上电掉电
        {
            // As with the bad-point buffer, the fixed bytes below are written after the common
            // patch so they win.
            IReplacecbbAddress(data);
            data[56] = 0x40;//0x38	B_SYNC_PERIOD
            data[57] = 0x00;//0x39	
            data[123] = 0x40;//0x7b
        }


        /// <summary>
        /// SD版本数据有某个寄存器不需要填充，F版本数据不需要,所以写个方法
        /// </summary>
        public void SetRegisterBadPoint(bool isSmartMode = false)
        {
            // The bad-point register set starts as a copy of the live register groups and is then
            // adjusted by the helper. The live groups used for the display buffer stay as they
            // are.
            _receiverCard.ConstData.ChipRegisterBadPoint = WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups);
            //cbb设置的坏点寄存器
            ChipHelper.SetBadPointRegiser(_receiverCard);

            // ScanboardCbbData is called once per buffer. Each result is stored in its own
            // property and then patched by the matching method: display, bad-point, then power-on.
            _receiverCard.Scanboard02Info.SendDataDisplay = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay);

            _receiverCard.Scanboard02Info.SendDataBadPoint = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbBadPoint(_receiverCard.Scanboard02Info.SendDataBadPoint);
            //上电掉电
            _receiverCard.ConstData.ChipRegisterLatPower = DealPowerOnICReg(WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups));
            _receiverCard.Scanboard02Info.SendDataPowerOn = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode); //上电掉电
            IReplacecbbPowerOn(_receiverCard.Scanboard02Info.SendDataPowerOn);
        }

        /// <summary>
        /// 处理上电掉电寄存器
        /// </summary>
        /// <param name="regValueGroups">副本</param>
        /// <returns></returns>
        private RegValueGroup[] DealPowerOnICReg(RegValueGroup[] regValueGroups)
        {
            // Only a set of exactly 60 groups is processed. Null or any other length gives an
            // empty array, not null.
            if (regValueGroups == null || regValueGroups.Length != 60)
                return new RegValueGroup[0];
            // Each listed group has its own bit: 10 uses bit 5, 17 uses bit 1, 19 uses bit 7 and
            // 21 uses bit 2. The same bit is set to 1 in the leading copies and to 0 in the
            // trailing copies.
            int[] itemArray = new int[4]{
                10,     //$015A            CTRL_0ECH0C
                17,     //$0162            CTRL_0ECH0C
                19,     //$0166            CTRL_0ECH0C
                21};    //$016A            CTRL_0ECH0C
            // The layout is 4 leading set-bit copies, then the other 56 groups in their original
            // order, then 4 trailing cleared-bit copies, for 64 slots in all.
            RegValueGroup[] retRegValueGroup = new RegValueGroup[64];
            for (int i = 0; i < itemArray.Length; i++)
            {
                int index = itemArray[i];
                retRegValueGroup[i] = regValueGroups[index].Clone();
                switch (index)
                {
                    case 10:
                        // Sets bit 5 in all three colours. For example, Red 0x00 becomes 0x20 in
                        // slot 0.
                        retRegValueGroup[i].Red = UIntOperation.SetBitsValue(retRegValueGroup[i].Red, 5, 5, 1);
                        retRegValueGroup[i].Green = UIntOperation.SetBitsValue(retRegValueGroup[i].Green, 5, 5, 1);
                        retRegValueGroup[i].Blue = UIntOperation.SetBitsValue(retRegValueGroup[i].Blue, 5, 5, 1);
                        break;
                    case 17:
                        retRegValueGroup[i].Red = UIntOperation.SetBitsValue(retRegValueGroup[i].Red, 1, 1, 1);
                        retRegValueGroup[i].Green = UIntOperation.SetBitsValue(retRegValueGroup[i].Green, 1, 1, 1);
                        retRegValueGroup[i].Blue = UIntOperation.SetBitsValue(retRegValueGroup[i].Blue, 1, 1, 1);
                        break;
                    case 19:
                        retRegValueGroup[i].Red = UIntOperation.SetBitsValue(retRegValueGroup[i].Red, 7, 7, 1);
                        retRegValueGroup[i].Green = UIntOperation.SetBitsValue(retRegValueGroup[i].Green, 7, 7, 1);
                        retRegValueGroup[i].Blue = UIntOperation.SetBitsValue(retRegValueGroup[i].Blue, 7, 7, 1);
                        break;
                    case 21:
                        retRegValueGroup[i].Red = UIntOperation.SetBitsValue(retRegValueGroup[i].Red, 2, 2, 1);
                        retRegValueGroup[i].Green = UIntOperation.SetBitsValue(retRegValueGroup[i].Green, 2, 2, 1);
                        retRegValueGroup[i].Blue = UIntOperation.SetBitsValue(retRegValueGroup[i].Blue, 2, 2, 1);
                        break;
                    case 18:
                        break;
                    case 20:
                        break;
                }
            }
            // The remaining groups fill slots 4 through 59. The 56 groups not in itemArray fill
            // those slots exactly, with no gap and no overflow.
            int tmp = 4;
            for (int i = 0; i < 60; i++)
            {
                if (Array.IndexOf(itemArray, i) == -1)
                {
                    retRegValueGroup[tmp++] = regValueGroups[i].Clone();
                }
            }

            // Slots 60 to 63 follow the order of itemArray, so slot 60 pairs with slot 0 (group
            // 10) and slot 63 with slot 3 (group 21).
            for (int i = 0; i < 4; i++)
            {
                int index = itemArray[i];
                retRegValueGroup[60 + i] = regValueGroups[index].Clone();
                int itmp = 60 + i;
                switch (index)
                {
                    case 10:
                        // Clears bit 5 again. For example, Red 0x20 becomes 0x00 in slot 60, while
                        // slot 0 keeps 0x20.
                        retRegValueGroup[itmp].Red = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Red, 5, 5, 0);
                        retRegValueGroup[itmp].Green = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Green, 5, 5, 0);
                        retRegValueGroup[itmp].Blue = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Blue, 5, 5, 0);
                        break;
                    case 17:
                        retRegValueGroup[itmp].Red = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Red, 1, 1, 0);
                        retRegValueGroup[itmp].Green = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Green, 1, 1, 0);
                        retRegValueGroup[itmp].Blue = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Blue, 1, 1, 0);
                        break;
                    case 19:
                        retRegValueGroup[itmp].Red = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Red, 7, 7, 0);
                        retRegValueGroup[itmp].Green = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Green, 7, 7, 0);
                        retRegValueGroup[itmp].Blue = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Blue, 7, 7, 0);
                        break;
                    case 21:
                        retRegValueGroup[itmp].Red = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Red, 2, 2, 0);
                        retRegValueGroup[itmp].Green = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Green, 2, 2, 0);
                        retRegValueGroup[itmp].Blue = UIntOperation.SetBitsValue(retRegValueGroup[itmp].Blue, 2, 2, 0);
                        break;
                    case 18:
                        break;
                    case 20:
                        break;
                }
            }
            return retRegValueGroup;
        }

        #region 自动设置

        public override bool FilledModuleInfoToScanBoardProperty()
        {
            // The chip helper runs only when the base step succeeds, and a base failure is
            // returned at once.
            if (!base.FilledModuleInfoToScanBoardProperty())
                return false;

            return Chip_ICND2167_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard);
        }

        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            // The base result is ignored, and the method returns true whatever either step does.
            base.UpdateScanBoardParamAfterScanSetting(param);

            Chip_ICND2167_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard);

            return true;
        }

        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            // As after scan setting, the base result is discarded and the method returns true.
            base.UpdateScanBoardParamAfterDistributionFinish(param);

            Chip_ICND2167_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard);

            return true;
        }

        public override bool GetAutoStepRGBShowHeight(out int height)
        {
            // Reads the maximum scan count from the shared receiver-card instance rather than
            // _receiverCard, and always reports success.
            height = Chip_ICND2167_AutoSetProperty.GetMaxScanCount(CommonConstValue.Instance.ReceiverCardInstance);
            return true;
        }

        public override bool IsSupportScanType(AutoSetStepParam param)
        {
            // The limit comes from the shared receiver-card instance. A ScanType equal to the
            // maximum is accepted. For example, with a maximum of 32, 32 is supported and 33 is
            // not.
            int maxScanCount = Chip_ICND2167_AutoSetProperty.GetMaxScanCount(CommonConstValue.Instance.ReceiverCardInstance);
            if (param == null ||
                (int)param.ScanType > maxScanCount)
                return false;

            return true;
        }

        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            // The card argument goes only to the base method, and the chip helper updates
            // _receiverCard instead.
            base.UpdateScanParamBeforeReturnScanSetting(card);

            Chip_ICND2167_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(_receiverCard);
        }
        #endregion
    }

    #endregion

}
