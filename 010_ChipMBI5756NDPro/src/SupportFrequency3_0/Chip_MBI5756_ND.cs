/*
 * Drives the field-frequency adaptive configuration for one LED driver chip on a receiver card,
 * and builds the register images and scan-board byte buffers sent to hardware. Per-frequency
 * parameter objects in CardParam supply DCLK dividers and brightness efficiency, which
 * UpdateGlobalParam folds into the shared DclkFreMax and BrightEfficiency limits. The GCLK/DCLK
 * limit and refresh-rate formulas derive from DclkFreMax, ScanNum and cycle counts.
 * SetRegisterBadPoint derives bad-point and power-on register groups from ChipRegisterGroups and
 * writes three byte buffers into Scanboard02Info. The auto-scan hooks run the base step and the
 * AutoSetProperty helper, then copy scan-count bits back into the editable Registers.
 */
using System;
using System.Linq;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Instances;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Chip_MBI5756_ND_Pro.SupportFrequency2_1;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using LangStrResource;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using ScanBoardAccessor;
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using Chip_MBI5756_ND_Pro.SmartSettings;
using Nova.DMLayer.Object;
using Chip_MBI5756_ND_Pro.ViewModel;
using System.Windows;
namespace Chip_MBI5756_ND_Pro.SupportFrequency3_0
{
    /// <summary>
    /// Registers the class as a version-3.0 field-frequency plugin and names the UI and capability
    /// types the host loads for it; the class itself holds no state beyond the few cycle constants
    /// below.
    /// </summary>
    [ChipPlugin("MBI5756_ND", "1", true, "1.0.0.1", "MBI5756_ND场频自适应3.0", MainFrmDllFullName = @"Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent", AddFrequencyFullName = @"Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY3_1", 
       UpdateCapabilityFullName = @"ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp", VsFreqVersion = FreVerionEnum.V3_0)]
    public class Chip_MBI5756_ND : ChipAbstract3<Chip_MBI5756_ND_Capability>, ICommunication2, IConvertChipReadDataFromScanBoard, ICommonCbbInterface
    {
        const int VsyncDcyc = 6;//屏幕刷新2帧的Vsync
        const int PreConfgDcyc = 20;
        const int EnOpDcyc = 23;
        /// <summary>
        /// Trailing cycle count added to the per-frame cycle sum in both GetRefeshVsFreMax and
        /// GetDclkTMin.
        /// </summary>
        const int EndDcyc = 0x02;
        const int ChangeLDcyc = 0x02;
        /// <summary>
        /// 清除CardParam内引用关系，主要解决CardParam中event事件导致内存溢出
        /// </summary>
        protected override void ClearCardParamReferences()
        {
            // Each parameter object drops its own references before the base class clears the
            // collection, so none stays reachable through event handlers.
            foreach (var param in CardParam)
            {
                param.ClearReferences();
            }
            base.ClearCardParamReferences();
        }
        /// <summary>
        /// 清除Register中ViewModel的引用关系，主要解决event事件导致内存溢出
        /// </summary>
        protected override void ClearRegisterVMReferences()
        {
            if (Register?.Count > 0)
            {
                foreach (var item in Register)
                {
                    // Only view models of this chip's extended type are cleared; other or missing
                    // DataContext values are skipped.
                    var vm = item.UC_Resister?.DataContext as UC_MBI5756_ND_ExtendViewModel;
                    if (vm != null)
                    {
                        vm.ClearReferences();
                    }
                }
            }
            base.ClearRegisterVMReferences();
        }

        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            // The base fills the buffer first; the write below then overrides byte 425 from
            // register group 0 and does so only for buffers of at least 512 bytes.
            base.IReplace02Address(ref data, isSmartMode);
            if (null != data && data.Length >= 512)
            {
                // Bit 13 of group 0's red register picks the byte: 1 writes 0x55, 0 writes 0x54.
                // SetRegisterBadPoint forces this same bit to 1 in bad-point group 2.
                data[425] = (byte)(Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[0].Red, 13, 13) == 0x1 ? 0x55 : 0x54);
            }
        }

        public override void AfterInitParam()
        {
            base.AfterInitParam();
            // Runs after base initialisation, so the selected parameter object sees the finished
            // parameter list before setting its status and decode range.
            CardParam[SelectIndex].SetParamStatus();
            CardParam[SelectIndex].UpdateDecodeParamRange();
        }

        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            // A buffer shorter than 1024 bytes is left untouched; neither the base nor the helper
            // replacement runs.
            if (null != data && data.Length >= 1024)
            {
                base.IReplacecbbAddress(data, isSmartMode);
                ChipHelper.IReplacecbbData(data, _receiverCard);
            }
        }

        public override object UpdateCapability<T1>(params object[] param)
        {
            // The generic argument is ignored; a new calculator is created per call and always
            // asked with ModuleChipType.
            return new Chip_MBI5756_ND_Caculator().UpdateCapability<ModuleChipType>(param);
        }

        public override void UpdatePMNToSelectFreq(SampleConfig sample, int index)
        {
            // A missing sample or a zero M1 or N1 leaves the current DclkClock unchanged.
            // Otherwise the divider whose key equals DclkUnitcycle is chosen, or the default value
            // when none matches.
            if (sample == null || sample.M1 == 0 || sample.N1 == 0) return;
            CardParam[index].DclkClock = CardParam[index].DclkClock_ItemSourse.FirstOrDefault(x => x.Key == sample.DclkUnitcycle);
        }

        public override void AnalysisChipRelatedData(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, ref ReceiverCard card)
        {
            // Version 3.0 reuses the 3.1 read-back parsing unchanged.
            AnalysisChipRelatedDataV3_1(readScanBoardParam, ref card);
        }

        /// <summary>
        /// Requires ChipRegisterGroups to hold at least seven entries, since indices 0 to 6 are
        /// read. Each of the eight bad-point entries starts from Clone() of a source group and
        /// changes one bit in all four colour channels, so ChipRegisterGroups itself is only read
        /// here.
        /// </summary>
        public void SetRegisterBadPoint(bool isSmartMode = false)
        {
            _receiverCard.ConstData.ChipRegisterBadPoint = new RegValueGroup[8];

            // Entry 0 comes from group 1 with bit 0 set to 1.
            _receiverCard.ConstData.ChipRegisterBadPoint[0] = _receiverCard.ConstData.ChipRegisterGroups[1].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[0].Red = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[0].Red, 0, 0, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[0].Green = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[0].Green, 0, 0, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[0].Blue = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[0].Blue, 0, 0, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[0].VRed = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[0].VRed, 0, 0, 1);

            // Entries 1 and 5 are plain clones of groups 6 and 4; entry 2 is group 0 with bit 13
            // set.
            _receiverCard.ConstData.ChipRegisterBadPoint[1] = _receiverCard.ConstData.ChipRegisterGroups[6].Clone();

            _receiverCard.ConstData.ChipRegisterBadPoint[2] = _receiverCard.ConstData.ChipRegisterGroups[0].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[2].Red = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[2].Red, 13, 13, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[2].Green = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[2].Green, 13, 13, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[2].Blue = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[2].Blue, 13, 13, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[2].VRed = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[2].VRed, 13, 13, 1);

            // Entries 3 and 4 clear bit 15 of groups 2 and 3, while entries 6 and 7 set that bit
            // on the same two groups.
            _receiverCard.ConstData.ChipRegisterBadPoint[3] = _receiverCard.ConstData.ChipRegisterGroups[2].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[3].Red = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[3].Red, 15, 15, 0);
            _receiverCard.ConstData.ChipRegisterBadPoint[3].Green = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[3].Green, 15, 15, 0);
            _receiverCard.ConstData.ChipRegisterBadPoint[3].Blue = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[3].Blue, 15, 15, 0);
            _receiverCard.ConstData.ChipRegisterBadPoint[3].VRed = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[3].VRed, 15, 15, 0);

            _receiverCard.ConstData.ChipRegisterBadPoint[4] = _receiverCard.ConstData.ChipRegisterGroups[3].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[4].Red = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[4].Red, 15, 15, 0);
            _receiverCard.ConstData.ChipRegisterBadPoint[4].Green = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[4].Green, 15, 15, 0);
            _receiverCard.ConstData.ChipRegisterBadPoint[4].Blue = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[4].Blue, 15, 15, 0);
            _receiverCard.ConstData.ChipRegisterBadPoint[4].VRed = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[4].VRed, 15, 15, 0);

            _receiverCard.ConstData.ChipRegisterBadPoint[5] = _receiverCard.ConstData.ChipRegisterGroups[4].Clone();

            _receiverCard.ConstData.ChipRegisterBadPoint[6] = _receiverCard.ConstData.ChipRegisterGroups[2].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[6].Red = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[6].Red, 15, 15, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[6].Green = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[6].Green, 15, 15, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[6].Blue = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[6].Blue, 15, 15, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[6].VRed = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[6].VRed, 15, 15, 1);

            _receiverCard.ConstData.ChipRegisterBadPoint[7] = _receiverCard.ConstData.ChipRegisterGroups[3].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[7].Red = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[7].Red, 15, 15, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[7].Green = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[7].Green, 15, 15, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[7].Blue = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[7].Blue, 15, 15, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[7].VRed = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterBadPoint[7].VRed, 15, 15, 1);

            // Three buffers are built in turn: display gets only address replacement, bad-point
            // also gets byte 123 set to 0x08, and power-on is built last, after the latch-power
            // groups and latch tables below are assigned.
            _receiverCard.Scanboard02Info.SendDataDisplay = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard,isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay, false);

            _receiverCard.Scanboard02Info.SendDataBadPoint = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard,isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataBadPoint, false);
            IReplacecbbBadPoint(_receiverCard.Scanboard02Info.SendDataBadPoint);

            // The latch-power array is twice the group count: the first half keeps bits 9..8 of
            // group 4 at 0, the second half sets them to 2. For example, with len 8 the modified
            // entries are indices 4 and 12.
            int len = _receiverCard.ConstData.ChipRegisterGroups.Length;
            _receiverCard.ConstData.ChipRegisterLatPower = new RegValueGroup[len * 2];

            for (int i = 0; i < len; i++)
            {
                _receiverCard.ConstData.ChipRegisterLatPower[i] = _receiverCard.ConstData.ChipRegisterGroups[i].Clone();

                if (i == 4)
                {
                    _receiverCard.ConstData.ChipRegisterLatPower[i].Red = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterLatPower[i].Red, 9, 8, 0);
                    _receiverCard.ConstData.ChipRegisterLatPower[i].Green = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterLatPower[i].Green, 9, 8, 0);
                    _receiverCard.ConstData.ChipRegisterLatPower[i].Blue = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterLatPower[i].Blue, 9, 8, 0);
                    _receiverCard.ConstData.ChipRegisterLatPower[i].VRed = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterLatPower[i].VRed, 9, 8, 0);
                }
            }

            for (int i = 0; i < len; i++)
            {
                _receiverCard.ConstData.ChipRegisterLatPower[len + i] = _receiverCard.ConstData.ChipRegisterGroups[i].Clone();

                if (i == 4)
                {
                    _receiverCard.ConstData.ChipRegisterLatPower[len + i].Red = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterLatPower[len + i].Red, 9, 8, 2);
                    _receiverCard.ConstData.ChipRegisterLatPower[len + i].Green = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterLatPower[len + i].Green, 9, 8, 2);
                    _receiverCard.ConstData.ChipRegisterLatPower[len + i].Blue = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterLatPower[len + i].Blue, 9, 8, 2);
                    _receiverCard.ConstData.ChipRegisterLatPower[len + i].VRed = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterLatPower[len + i].VRed, 9, 8, 2);
                }
            }

            // The power-on table is the 16-entry display table repeated twice, matching the
            // doubled latch-power array; the bad-point table has eight entries, as
            // ChipRegisterBadPoint does.
            _receiverCard.ConstData.LatRamPowerOn = new byte[] { 0x04, 0x08, 0x10, 0x12, 0x0D, 0x0F, 0x06, 0x17, 0x18, 0x19, 0x1A, 0x1B, 0x1C, 0x1D, 0x1E, 0x1F, 0x04, 0x08, 0x10, 0x12, 0x0D, 0x0F, 0x06, 0x17, 0x18, 0x19, 0x1A, 0x1B, 0x1C, 0x1D, 0x1E, 0x1F };
            _receiverCard.ConstData.LatRamDisplay = new byte[] { 0x04, 0x08, 0x10, 0x12, 0x0D, 0x0F, 0x06, 0x17, 0x18, 0x19, 0x1A, 0x1B, 0x1C, 0x1D, 0x1E, 0x1F };
            _receiverCard.ConstData.LatRamBadPoint = new byte[] { 0x08, 0x06, 0x04, 0x10, 0x12, 0x0d, 0x10, 0x12 };

            _receiverCard.Scanboard02Info.SendDataPowerOn = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard,isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataPowerOn, false);
            IReplacecbbPowerOn(_receiverCard.Scanboard02Info.SendDataPowerOn);
        }

        private void IReplacecbbBadPoint(byte[] data)
        {
            // Replacement is applied again here with smart mode off, and only afterwards is byte
            // 123 written, so that byte holds the bad-point value and not whatever replacement put
            // there.
            IReplacecbbAddress(data);
            data[123] = 0x08;
        }

        private void IReplacecbbPowerOn(byte[] data)
        {
            IReplacecbbAddress(data);
            // Same sequence as the bad-point variant but writes 0x20 into byte 123.
            data[123] = 0x20;
        }

        public override void UpdateAllPreinstallsParams()
        {
            // Assumes CardParam has at least as many entries as FrequencyDefaults. DclkFreMin is
            // recomputed each pass, and that recomputation also rewrites TDclkFreMin through
            // GetDclkTMin.
            if (FrequencyDefaults == null)
                return;
            for (int i = 0; i < FrequencyDefaults.Count; i++)
            {
                DclkFreMin = GetDclkFreMin();
                CardParam[i].SaveUIParamToReceiverCard();
                CardParam[i].UpdateCapability(CardParam[i].GetFrequencyModel().RangeValueMax);
            }
        }

        public override double GetRefeshVsFreMax()
        {
            //187.5Mhz的VS周期
            double result = (Math.Pow(10, 9) / (125d / DclkFreMax * 4 * (32 + ConfgDcyc + 16 * ScanNum * DataOutDcyc + ScanNum * 2 + EndDcyc) + VsFrontporchNs));
            return Math.Round(result, 2);
        }

        public override double GetDclkFreMin()
        {
            float filedRate = GetMaxFrequency();
            // Converts the minimum DCLK period into a rate as 1000 / (T × 8), rounded to two
            // decimals, using the highest configured field rate.
            return Math.Round((1 / (GetDclkTMin(filedRate) * 8)) * 1000, 2);
        }

        public override double GetDclkFreMin(float filedRate)
        {
            // A zero or negative rate falls back to 60, so the division in GetDclkTMin never sees
            // zero.
            if (filedRate <= 0)
            {
                filedRate = 60;
            }
            double dclkTMin = GetDclkTMin(filedRate);
            return Math.Round((1 / (dclkTMin * 8)) * 1000, 2);
        }

        public override double GetDclkTMin()
        {
            float filedRate = GetMaxFrequency();
            double dclkTMin = GetDclkTMin(filedRate);
            return dclkTMin;
        }

        public override double GetDclkTMin(float filedRate)
        {
            if (filedRate <= 0)
            {
                filedRate = 60;
            }
            // Subtracts the front porch from the frame period (10^9 / rate), then divides by the
            // cycle count and by 4. Example: rate 60, porch 0, ScanNum 16, DataOutDcyc 2 gives
            // cycles 32+2+512+32+2 = 580, so 16,666,666.67 / 580 / 4 ≈ 7183.9.
            double result = (Math.Pow(10, 9) / filedRate - VsFrontporchNs) / (32 + DataOutDcyc + 16 * ScanNum * DataOutDcyc + ScanNum * 2 + EndDcyc) / 4d;
            // Side effect: every call stores the truncated result in the card's capability
            // parameters, so callers of the rate overloads update it too.
            _receiverCard.ConstData.CapabilityParam.TDclkFreMin = (uint)result;
            return result;
        }

        public override double GetGclkFreMin()
        {
            // The factor is 1/31, the inverse of the multiplier used for the GCLK maximum, so the
            // minimum GCLK scales with DclkFreMin.
            return 0.03225806451612903 * DclkFreMin;
        }

        public override double GetGclkFreMax()
        {
            return 31d * DclkFreMax;
        }

        public override void UpdateGlobalParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                switch (paramEnum)
                {
                    case ReceiverParamEnum.DclkClock:
                        {
                            // The smallest divider key yields the fastest DCLK: keys {2, 4} give
                            // 125 / 2 = 62.50. The DclkClock case rounds through an "F2" string,
                            // while the All case uses Math.Round to two places.
                            double leastDclkClock = Convert.ToDouble((125f / CardParam.Select(x => x.DclkClock.Key).Min()).ToString("F2"));
                            DclkFreMax = leastDclkClock;
                            break;
                        }
                    case ReceiverParamEnum.BrightEfficiency:
                        {
                            // The lowest efficiency across all frequencies becomes the shared
                            // value, so one slow entry limits every frequency.
                            BrightEfficiency = CardParam.Select(x => x.BrightEfficiency).Min();
                            break;
                        }
                    case ReceiverParamEnum.All:
                        {
                            var leastDclkClock = Math.Round(125f / CardParam.Select(x => x.DclkClock.Key).Min(), 2);
                            DclkFreMax = leastDclkClock;

                            BrightEfficiency = CardParam.Select(x => x.BrightEfficiency).Min();
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "MBI5756_ND场频3.0更新参数异常=>UpdateGlobalParam",
                    Content = ex.Message
                });
            }
        }

        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                // While the host is editing, nothing is propagated or saved.
                if (ConstValue.Instance.IsEditing)
                    return;
                switch (paramEnum)
                {
                    case ReceiverParamEnum.BlankTime:
                        {
                            // The four blanking and row-control settings are copied from the
                            // selected frequency to every frequency, the selected one included.
                            CardParam.ForEach(x => x.BlankTime = CardParam[SelectIndex].BlankTime);
                            break;
                        }
                    case ReceiverParamEnum.BalnkStartTimecbb:
                        {
                            CardParam.ForEach(x => x.BalnkStartTimecbb = CardParam[SelectIndex].BalnkStartTimecbb);
                            break;
                        }
                    case ReceiverParamEnum.RowChangPointEndLabCbb:
                        {
                            CardParam.ForEach(x => x.RowChangPointEndLabCbb = CardParam[SelectIndex].RowChangPointEndLabCbb);
                            break;
                        }
                    case ReceiverParamEnum.RowCtrlEndCbb:
                        {
                            CardParam.ForEach(x => x.RowCtrlEndCbb = CardParam[SelectIndex].RowCtrlEndCbb);
                            break;
                        }
                }
                // Runs for every enum value, including ones with no copy case, but saves and
                // recalculates only the selected frequency.
                CardParam[SelectIndex].SaveUIParamToReceiverCard();
                CardParam[SelectIndex].UpdateCapability();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "MBI5756_ND场频3.0更新参数异常=>SynAllFreParam",
                    Content = ex.Message
                });
            }
        }
        #region 场频
        public override bool FilledModuleInfoToScanBoardProperty()
        {
            // The base result is discarded and the method always reports success; the
            // chip-specific helper fills properties after the base.
            base.FilledModuleInfoToScanBoardProperty();
            Chip_MBI5756_ND_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard);
            return true;
        }

        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            base.UpdateScanBoardParamAfterScanSetting(param);
            // The sync must follow the helper, because the scan-count bits are read back from
            // ChipRegisterGroups after the helper has updated the card.
            Chip_MBI5756_ND_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard);
            SyncScanCountFromChipRegisterGroupsToRegisters();
            return true;
        }

        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            base.UpdateScanBoardParamAfterDistributionFinish(param);
            Chip_MBI5756_ND_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard);
            SyncScanCountFromChipRegisterGroupsToRegisters();
            return true;
        }

        public override bool GetAutoStepRGBShowHeight(out int height)
        {
            // Uses the global receiver card instance, not this plugin's _receiverCard.
            height = Chip_MBI5756_ND_AutoSetProperty.GetMaxScanCount(CommonConstValue.Instance.ReceiverCardInstance);
            return true;
        }

        public override bool IsSupportScanType(AutoSetStepParam param)
        {
            int maxScanCount = Chip_MBI5756_ND_AutoSetProperty.GetMaxScanCount(CommonConstValue.Instance.ReceiverCardInstance);

            // A null parameter, or a scan type whose integer value exceeds the chip's maximum scan
            // count, is rejected; for example, with a maximum of 32, a type of 64 returns false.
            if (param == null || (int)param.ScanType > maxScanCount)
            {
                return false;
            }
            return true;
        }

        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            base.UpdateScanParamBeforeReturnScanSetting(card);
            Chip_MBI5756_ND_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(_receiverCard);
        }

        /// <summary>
        /// ChipRegisterGroups中的ScanCount时修改扫描模式的时候重新写入的，所以Registers中的ScanCount需要重新更新
        /// </summary>
        private void SyncScanCountFromChipRegisterGroupsToRegisters()
        {
            // Only the register set at SelectIndex is updated; the method returns silently when
            // groups, registers or the index are missing or out of range.
            if (_receiverCard?.ConstData?.ChipRegisterGroups == null || Register == null || Register.Count == 0)
                return;

            int regIndex = SelectIndex;
            if (regIndex < 0 || regIndex >= Register.Count)
                return;

            var regModel = Register[regIndex];
            if (regModel?.Registers == null || regModel.Registers.Count == 0)
                return;

            var regGroup0 = _receiverCard.ConstData.ChipRegisterGroups[0];
            // Group 6 is optional; when it is absent, the second scan-count bit defaults to 0
            // below.
            var regGroup6 = _receiverCard.ConstData.ChipRegisterGroups.Length > 6 ? _receiverCard.ConstData.ChipRegisterGroups[6] : null;

            if (regGroup0 == null || regModel.Registers.Count == 0)
                return;

            // Bits 12..8 hold the primary scan count per channel. For example, a red value of
            // 0x1F00 yields 31, which is then written into the same bits of register 0's R.
            ushort scanCountRed = (ushort)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(regGroup0.Red, 12, 8);
            ushort scanCountGreen = (ushort)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(regGroup0.Green, 12, 8);
            ushort scanCountBlue = (ushort)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(regGroup0.Blue, 12, 8);

            ushort scanCount2Red = 0, scanCount2Green = 0, scanCount2Blue = 0;
            if (regGroup6 != null)
            {
                // Bit 2 of group 6 is the second scan-count field copied to register 6.
                scanCount2Red = (ushort)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(regGroup6.Red, 2, 2);
                scanCount2Green = (ushort)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(regGroup6.Green, 2, 2);
                scanCount2Blue = (ushort)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(regGroup6.Blue, 2, 2);
            }
            var register0 = regModel.Registers[0];
            // If register 6 exists but group 6 does not, its bit 2 is written as 0.
            var register6 = regModel.Registers.Count > 6 ? regModel.Registers[6] : null;

            if (register0 != null)
            {
                // Only the R, G and B channels are synced; other bits of each register are
                // preserved by the bit-field set.
                register0.R = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(register0.R, 12, 8, scanCountRed);
                register0.G = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(register0.G, 12, 8, scanCountGreen);
                register0.B = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(register0.B, 12, 8, scanCountBlue);
            }
            if (register6 != null)
            {
                register6.R = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(register6.R, 2, 2, scanCount2Red);
                register6.G = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(register6.G, 2, 2, scanCount2Green);
                register6.B = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(register6.B, 2, 2, scanCount2Blue);
            }
        }
        #endregion
    }

}
