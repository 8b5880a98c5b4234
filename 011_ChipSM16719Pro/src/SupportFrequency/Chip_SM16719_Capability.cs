/*
 * Backs a chip's frequency-settings panel by mapping its register fields to bindable properties,
 * writing edits back, and recomputing the derived capability figures shown beside them. Init
 * stores the register list, chip object and frequency model, builds the option lists on first use,
 * copies register values into the properties, and then runs UpdateCapability. Each editable setter
 * writes its own register through SaveRegisterAndRecValue and then calls UpdateCapability.
 * UpdateCapability uses _caculator to compute the refresh rate, GCLK, gamma, gray depth, RCLK and
 * IC count, writes some of them back to registers, and ends by refreshing which controls are
 * enabled or marked red.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ChipCommon;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Chip_SM16719_Pro.SupportFrequency2_1;
using Common.Log;
using Common.Public.Models;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.SampleFrameWork.UI.Wpf.Controls;

namespace Chip_SM16719_Pro.SupportFrequency
{
    [ChipChild("Chip_SM16719_Pro.UC_SM16719Drive")]
    public class Chip_SM16719_Capability : Chip_CapabilityBaseV2_1
    {
        #region 字段
        /// <summary>
        /// One calculator instance is reused for every recalculation; UpdateCapability must run its
        /// UpdateCapability before the Get* calls read results from it.
        /// </summary>
        private readonly Chip_SM16719_Caculator _caculator = new Chip_SM16719_Caculator(); //频率计算器

        /// <summary>
        /// Read from the shared singleton once at construction; UpdateCapability uses it only to
        /// test BrightEfficiency &gt; 0 before showing the value taken from _receiverCard.
        /// </summary>
        private readonly ReceiverCardConstData _receiverConstData = CommonConstValue.Instance.ReceiverCardInstance.ConstData;

        private ObservableCollection<KeyAndValue> _refershMult_ItemSourse = new ObservableCollection<KeyAndValue>();

        private ObservableCollection<int> _lowGrayHighRefRate_ItemSourse = new ObservableCollection<int>();

        private int _grayDepth;

        private string _gclkFreq;

        /// <summary>
        /// Starts enabled; SetControlEnable forces it off when the calculator's gamma maximum
        /// exceeds 32767.
        /// </summary>
        private bool _frequencyDoublingEn = true;

        private int _p;

        private KeyAndValue _refershMult;

        private int _lowGrayHighRefLab;

        private int _startRefresh;

        #endregion

        #region 实现基类方法

        /// <summary>
        /// Drops the chip object and frequency model so that UpdateCapability and
        /// RegisterUpdateCapability return early until Init is called again.
        /// </summary>
        public void ClearReferences()
        {
            Chip = null; //解除芯片对象的引用
            FrequencyModel = null;
        }

        private object Chip = null;

        public Chip_SM16719_Capability()
        {
            // These are shared settings, so creating this panel hides the blue and green columns
            // for the whole application (the host's pages, WPF: none while sending).
            if (!CommonConstValue.Instance.IsSending) HideBlueAndGreenColumns();
        }

        /// <summary>
        /// Writes Collapsed into the application-wide CommonConstValue singleton, so the change
        /// reaches every view bound to those flags and not only this panel.
        /// </summary>
        private static void HideBlueAndGreenColumns()
        {
            CommonConstValue.Instance.IsShowBlueColunm = Visibility.Collapsed;
            CommonConstValue.Instance.IsShowGreenColunm = Visibility.Collapsed;
        }

        #endregion

        #region 自定义字段

        public ObservableCollection<KeyAndValue> RefershMult1_ItemSourse
        {
            get => _refershMult_ItemSourse;
            set
            {
                _refershMult_ItemSourse = value;
                RaisePropertyChanged(() => RefershMult1_ItemSourse);
            }
        }

        public ObservableCollection<int> LowGrayHighRefLab_ItemSourse
        {
            get { return _lowGrayHighRefRate_ItemSourse; }
            set
            {
                _lowGrayHighRefRate_ItemSourse = value;
                RaisePropertyChanged(() => LowGrayHighRefLab_ItemSourse);
            }
        }

        public int GrayDepth
        {
            get { return _grayDepth; }
            set
            {
                _grayDepth = value;
                RaisePropertyChanged(() => GrayDepth);
            }
        }

        public int Line2Col4Empty { get; set; }

        public string GclkFreq
        {
            get { return _gclkFreq; }
            set
            {
                _gclkFreq = value;
                RaisePropertyChanged(() => GclkFreq);
            }
        }

        /// <summary>
        /// 计数器的倍乘因子
        /// </summary>
        public int P
        {
            get { return _p; }
            set
            {
                // The equality guard stops loops: UpdateCapability can call SetControlEnable,
                // which assigns FrequencyDoublingEn, and any repeat of the same value ends here.
                if (_p == value)
                {
                    return;
                }
                _p = value;
                this.RaisePropertyChanged(() => P);
                //界面的接收卡参数
                SaveP();
                UpdateCapability();
            }
        }

        /// <summary>
        /// 使能倍频
        /// </summary>
        public bool FrequencyDoublingEn
        {
            get { return _frequencyDoublingEn; }
            set
            {
                if (_frequencyDoublingEn == value)
                {
                    return;
                }
                _frequencyDoublingEn = value;
                RaisePropertyChanged(() => FrequencyDoublingEn);
                SaveFrequencyDoublingEn();
                UpdateCapability();
            }
        }

        public int Line3Col4Empty { get; set; }


        public KeyAndValue RefershMult1
        {
            get { return _refershMult; }
            set
            {
                // Returns on a null value, on the instance already selected, or when there is no
                // list to match against.
                if (_refershMult == value || RefershMult1_ItemSourse == null || value == null)
                {
                    return;
                }
                // Rebuilds the default list when it is empty so that the key lookup below has
                // entries to search.
                if (IsItemSourceNullOrEmpty(RefershMult1_ItemSourse))
                {
                    InitPartNumPerRefList();
                }
                // Stores the list's own item with the same Key, not the object passed in, so the
                // combo box selection matches by reference; if no key matches, the property
                // becomes null.
                _refershMult = RefershMult1_ItemSourse.FirstOrDefault(x => value.Key == x.Key);
                RaisePropertyChanged(() => RefershMult1);
                //界面的接收卡参数
                SaveRefershMult();
                UpdateCapability();
            }
        }

        public int LowGrayHighRefLab
        {
            get { return _lowGrayHighRefLab; }
            set
            {
                if (_lowGrayHighRefLab == value)
                {
                    return;
                }
                // Only 1, 2, 4 or 8 are accepted; any other value falls back to 0, which is the
                // default FirstOrDefault gives for int.
                _lowGrayHighRefLab = LowGrayHighRefLab_ItemSourse.FirstOrDefault(x => x == value);
                RaisePropertyChanged(() => LowGrayHighRefLab);
                SaveLowGrayHighRef();
                UpdateCapability();
            }
        }

        public int StartRefresh
        {
            get { return _startRefresh; }
            set
            {
                if (_startRefresh == value)
                {
                    return;
                }
                _startRefresh = value;
                RaisePropertyChanged(() => StartRefresh);
            }
        }

        public int Line4Col4Empty { get; set; }

        #endregion

        #region 自定义方法

        /// <summary>
        /// Each assignment goes through a property setter, so every changed value is also written
        /// back and triggers a recalculation before base.UpdateReceiverCardToUIParam runs.
        /// </summary>
        public override void UpdateReceiverCardToUIParam()
        {
            UpdateRefershMult();
            UpdateP();
            UpdateFrequencyDoublingEn();
            UpdateLowGrayHighRef();
            base.UpdateReceiverCardToUIParam();
        }



        private void UpdateRefershMult()
        {
            if (RefershMult1_ItemSourse == null ||
            Registers == null)
            {
                return;
            }
            // The register holds the list Key, not the multiple; register 1 selects Key 1, which
            // is shown as 8.
            uint partnumber = (uint)RegisterAddressHelper.GetRegisterValue(Registers, RegisterAddressMap.RefershMult, RGBType.R);
            KeyAndValue keyAndValue =
                RefershMult1_ItemSourse.FirstOrDefault(item => item.Key == (int)partnumber);
            if (keyAndValue != null)
            {
                RefershMult1 = keyAndValue;
            }
        }

        private void UpdateP()
        {
            if (Registers == null)
            {
                return;
            }
            // Adds one to the stored divisor, so a register value of 0 gives P = 1.
            P = RegisterAddressHelper.GetRegisterValue(Registers, RegisterAddressMap.MultiplierDivFactor, RGBType.R) + 1;
        }

        private void UpdateFrequencyDoublingEn()
        {
            if (Registers == null)
            {
                return;
            }
            // Only a register value of exactly 1 counts as enabled; 0 or any other value disables
            // doubling.
            FrequencyDoublingEn = RegisterAddressHelper.GetRegisterValue(Registers,
                RegisterAddressMap.FrequencyDoublingEn, RGBType.R) == 1;
        }

        private void UpdateLowGrayHighRef()
        {
            if (Registers == null)
            {
                return;
            }
            // The register holds an exponent: 0 gives 1, 2 gives 4, 3 gives 8, matching the items
            // in LowGrayHighRefLab_ItemSourse.
            LowGrayHighRefLab = (int)Math.Pow(2, RegisterAddressHelper.GetRegisterValue(Registers,
                RegisterAddressMap.LowGrayHighRef, RGBType.R));
        }



        /// <summary>
        /// 初始化刷新倍数项列表
        /// </summary>
        private void InitPartNumPerRefList()
        {
            // Key is the register code and Value the refresh multiple, in reverse order: Key 3 is
            // 2 and Key 0 is 16.
            RefershMult1_ItemSourse = new ObservableCollection<KeyAndValue>
                {
                    new KeyAndValue{Key = 3,Value = 2,DispalyName = "2"},
                    new KeyAndValue{Key = 2,Value = 4,DispalyName = "4"},
                    new KeyAndValue{Key = 1,Value = 8,DispalyName = "8"},
                    new KeyAndValue{Key = 0,Value = 16,DispalyName = "16"}
                };
        }

        private void InitLowGrayHighRefItemList()
        {
            LowGrayHighRefLab_ItemSourse = new ObservableCollection<int>
                {
                    1,2,4,8
                };
        }

        /// <summary>
        /// isFirst builds the option lists before UpdateReceiverCardToUIParam runs, because that
        /// method looks up the register value in RefershMult1_ItemSourse and sets nothing when no
        /// item matches.
        /// </summary>
        public override void Init(object chipTemp, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true)
        {
            Registers = regs;
            Chip = chipTemp;
            FrequencyModel = frequencyModel;
            if (isFirst)
            {
                InitDclkItemList();
                InitDclkPhaseItemList();
                InitPartNumPerRefList();
                InitLowGrayHighRefItemList();
            }
            UpdateReceiverCardToUIParam();
            UpdateCapability();
        }



        /// <summary>
        /// Writes the base fields and the DCLK values first, then this class's four register
        /// fields, each one skipped when the receiver card or register list is null.
        /// </summary>
        public override void SaveUIParamToReceiverCard() //如果UI保存方法却不一样,可以重写
        {
            base.SaveUIParamToReceiverCard();
            SaveDclkFreq();
            SaveDclkPhase();
            SaveDclkHighRatio();
            SaveP();
            SaveFrequencyDoublingEn();
            SaveLowGrayHighRef();
            SaveRefershMult();
        }

        private void SaveRefershMult()
        {
            if (_receiverCard == null ||
                Registers == null ||
                RefershMult1 == null)
            {
                return;
            }
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterAddressMap.RefershMult,
                RGBType.R, (uint)RefershMult1.Key);
        }

        private void SaveP()
        {
            if (_receiverCard == null ||
                Registers == null)
            {
                return;
            }
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers,
                RegisterAddressMap.MultiplierDivFactor,
                RGBType.R, (uint)(P - 1));
        }

        private void SaveFrequencyDoublingEn()
        {
            if (_receiverCard == null ||
                Registers == null)
            {
                return;
            }
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers,
                RegisterAddressMap.FrequencyDoublingEn,
                RGBType.R, (uint)(FrequencyDoublingEn ? 1 : 0));
        }

        private void SaveLowGrayHighRef()
        {
            if (_receiverCard == null ||
                Registers == null)
            {
                return;
            }
            // Converts the label back to its exponent with a base-2 log, so 8 is written as 3 and
            // 1 as 0.
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers,
                RegisterAddressMap.LowGrayHighRef,
                RGBType.R, (uint)Math.Log(LowGrayHighRefLab,2));
        }
        #endregion

        #region 实现基类的方法
        /// <summary>
        /// Acts only when the callback's frequency equals this model's FixedValue and the chip
        /// selected on the receiver card has the same ModeName as this panel's chip; otherwise it
        /// does nothing.
        /// </summary>
        public override void RegisterUpdateCapability(float vsfreq = -1)
        {
            if (_receiverCard.ConstData.CabinetConstructionInfo == null
                || _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos == null
                || vsfreq != FrequencyModel?.FixedValue) return;
            //只有被选中的接收卡的芯片更新频率对象回调的时候才会执行,否则啥都不做
            var selectedChip = _receiverCard.ChipList?[_receiverCard.SelectChipModelIndex] as IChipCommon;
            var instance = Chip as IChipCommon;
            if (selectedChip == null || instance == null ||
                selectedChip.ModeName != instance.ModeName)
            {
                return;
            }
            // Registers are pulled from the card first so the recalculation works from the card's
            // current values and not the panel's stale copy.
            SyncRegisterData(); //先从接收卡接收寄存器
            UpdateCapability();
        }


        public override void SetScanCountToRegister(List<Register> registers, ushort index = 0,
            byte startBit = 5, byte endBit = 0)
        {
            // Ignores the arguments passed in and always writes the scan count at index 0 into
            // bits 4 to 0.
            base.SetScanCountToRegister(registers, 0, 4, 0);
        }

        public override AddFrequencyModel GetFrequencyModel()
        {
            // The direct cast throws if the selected chip is not a Chip_SM16719. This panel's
            // position in that chip's CardParam list picks the matching entry in
            // FrequencyDefaults, and null is returned when there is no such position.
            var instance = (Chip_SM16719)(ConstValue.NowSelectChipCommon);
            int cardParamIndex = instance.CardParam.IndexOf(this);
            if (cardParamIndex<0 || cardParamIndex >= instance.FrequencyDefaults.Count)
            {
                return null;
            }
            return instance.FrequencyDefaults[cardParamIndex];
        }


        public override void UpdateCapability(float vsfreq = -1)
        {
            // The frame rate is chosen in order: 60 by default, then the model's FixedValue, then
            // vsfreq whenever it is not -1.
            float fixedValue = 60.0f;
            if (Chip == null || _receiverCard == null || Registers == null)
            {
                return;
            }
            if (FrequencyModel != null)
            {
                fixedValue = FrequencyModel.FixedValue;
            }
            if (vsfreq != -1)
            {
                fixedValue = vsfreq;
            }
            // The calculator is refreshed first; LittleRefNumPerVs and every Get* call below read
            // the state it leaves.
            _caculator.UpdateCapability<ModuleChipType>(new object[] { _receiverCard, fixedValue, false });
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterAddressMap.LittleRef, RGBType.R,
                (uint)_caculator.LittleRefNumPerVs);
            //刷新率
            try
            {
                // Refresh rate is refreshes per frame times frame rate, for example 32 × 60 =
                // 1920, cast to int.
                RefreshRate = (int)(_receiverCard.ConstData.CapabilityParam.RefNumPerVs*fixedValue);
                // GCLK in MHz is 125 divided by the DCLK unit cycle, times P; with a cycle of 5
                // and P = 2 this gives 50, shown as "50.00MHz".
                float gclkFreq = 125.0f / _receiverCard.ConstData.CapabilityParam.DclkUnitCycle * P;
                GclkFreq = gclkFreq.ToString("f2") + "MHz";
                if (_receiverConstData.CapabilityParam.BrightEfficiency > 0)
                {
                    BrightEfficiency = decimal.Parse((_receiverCard.ConstData.CapabilityParam
                        .BrightEfficiency*100).ToString("f2"));
                }
                //异步启动刷新
                StartRefresh = (int)(LowGrayHighRefLab * fixedValue);
                // When doubling is enabled the stored maximum gamma is twice the calculator's
                // value.
                _receiverCard.ConstData.CapabilityParam.MaxGamma
                    = (uint) (FrequencyDoublingEn
                        ? _caculator.GetGammaMax(_receiverCard)*2
                        : _caculator.GetGammaMax(_receiverCard));
                _receiverCard.ConstData.CapabilityParam.GrayDepth =
                    (uint)_caculator.GetGrayDepth(_receiverCard);
                GrayDepth = (int) _receiverCard.ConstData.CapabilityParam.GrayDepth;
                //计算rclk的值
                ushort rclk = _caculator.GetRCLK(_receiverCard);
                // The 16-bit RCLK is split across two registers: 300 writes 1 to the high register
                // and 44 to the low one.
                RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterAddressMap.RCLKHigh, RGBType.R, (uint)rclk >> 8);
                RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterAddressMap.RCLKLow, RGBType.R, (uint)rclk & 0xFF);
                //计算icnum的值
                int icNum = _caculator.GetICNum(_receiverCard);
                // The register holds the count minus one, so 4 ICs are written as 3.
                RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers,
                    RegisterAddressMap.ICNum,
                    RGBType.R, (uint) (icNum - 1));
            }
            catch (System.DivideByZeroException e)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "计算参数错误",
                    Content = "Function = UpdateCapability, Exception=" + e.StackTrace,
                    ErrLevel = ErrLevel.Warning
                });
            }
            SetControlStatus();
        }
        #endregion

        #region 重写控制相关

        public override void SetControlStatus()
        {
            // Control states are left unchanged while data is being sent.
            if (CommonConstValue.Instance.IsSending) return;
            SetControlEnable();
            SetControlRed();
        }

        public override void SetControlEnable()
        {
            //倍频控制
            var frequencyDoublingEn = ExpandHelper.FindFrequencyControl("FrequencyDoublingEn",
                FreqyencyGroupEnum.Capability) as NovaCheckBox;
            if (frequencyDoublingEn == null) return;
            // Above 32767 the checkbox is disabled and doubling is forced off; because that setter
            // runs UpdateCapability, MaxGamma is recomputed without the doubling.
            bool isSupportMax = _caculator.GetGammaMax(_receiverCard) > 32767;
            if (isSupportMax)
            {
                FrequencyDoublingEn = false;
            }
            frequencyDoublingEn.IsEnabled = !isSupportMax;
        }

        public override void SetControlRed()
        {
            //DCLK红色状态
            var dclkClock = ExpandHelper.FindFrequencyControl("DclkClock",
                FreqyencyGroupEnum.Capability) as NovaComboBox;
            var gclkFreq = ExpandHelper.FindFrequencyControl("GclkFreq",
                FreqyencyGroupEnum.Capability) as NovaTextBlock;
            var brightEfficiency = ExpandHelper.FindFrequencyControl("BrightEfficiency",
                FreqyencyGroupEnum.Capability) as NovaTextBlock;
            if (DclkClock == null ||
                dclkClock == null ||
                gclkFreq == null ||
                brightEfficiency == null ||
                _receiverCard == null ||
                FrequencyModel == null)
            {
                return;
            }
            // The combo Key is a divisor of 125 MHz, so a Key of 5 means 25 MHz, which turns red
            // below the calculator's minimum for the model's frame rate.
            float currentDclk = 125.0f/DclkClock.Key;
            double minDclk = _caculator.GetDclkFreMin(_receiverCard, FrequencyModel.FixedValue);
            dclkClock.IsError = currentDclk < minDclk;
            // Brightness efficiency is a percentage here, so any value above 100 is flagged.
            brightEfficiency.IsError = BrightEfficiency > 100;
            double gclkFreqDouble = 0;
            // Strips the unit added in UpdateCapability; if parsing fails, only the GCLK count
            // comparison can mark the field red.
            bool sucess = double.TryParse(GclkFreq.Replace("MHz", ""), out gclkFreqDouble);
            // The GCLK field turns red when the total GCLK units per scan fall below the required
            // count divided by P, or when the frequency is above 85 MHz.
            gclkFreq.IsError =
                _receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan <
                _receiverCard.ConstData.CapabilityParam.GclkCountPerScan / P
                || (sucess && gclkFreqDouble > 85);
        } 
        #endregion
    }
}
