/*
 * Presents and stores the timing and gray-depth settings of one receiver card's chip entry
 * (support frequency 2.1), moving values between bindable properties, register bit fields and the
 * card's capability parameters. Init stores the register list, chip and frequency model, builds
 * the option lists on the first call, reads the registers back into the UI fields and then
 * recalculates. Property setters write their bit fields through WriteRegisterHelper and most then
 * call UpdateCapability. UpdateCapability runs the calculator, derives refresh rate, GCLK
 * frequency, DllNum and brightness efficiency, and restyles the page controls unless a send is in
 * progress. Gray depth is stored as a 2-bit code and shown one step higher while enhance mode is
 * on.
 */
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Controls;
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using Common.Public.Models;
using GalaSoft.MvvmLight;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.SampleFrameWork.UI.Wpf.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Chip_MBI5756_ND_Pro.SupportFrequency2_1
{
    [ChipChild("Chip_MBI5756_ND_Pro.ViewModel.UC_MBI5756_ND_Extend")]
    public class Chip_MBI5756_ND_Capability : Chip_CapabilityBaseV2_1
    {
        /// <summary>
        /// Chip object handed to Init; UpdateCapability does nothing while it is null, and
        /// RegisterUpdateCapability compares its ModeName with the card's selected chip.
        /// </summary>
        private object Chip;
        /// <summary>
        /// Calculator that fills the capability parameters and supplies the M, G, K, double-refresh
        /// and adaptive-refresh values read back from the card.
        /// </summary>
        private readonly Chip_MBI5756_ND_Caculator _caculator;
        /// <summary>
        /// Taken once from the shared receiver card instance at construction; UpdateCapability only
        /// reads its BrightEfficiency, to decide whether to refresh the displayed efficiency.
        /// </summary>
        private readonly ReceiverCardConstData _receiverConstData;

        // 基础字段
        private KeyAndValue _dclkClock;
        /// <summary>
        /// GCLK frequency text from the calculator; SaveGclk strips "MHz" from it and parses the
        /// rest.
        /// </summary>
        private string _gclkFreq;
        /// <summary>
        /// Product of the DCLK rate and M; only whether it exceeds 250 reaches the register.
        /// </summary>
        private float dllNum;

        // 新增的字段
        private ObservableCollection<KeyAndValue> coefficientM_ItemSourse;
        /// <summary>
        /// Selected entry of CoefficientM_ItemSourse; its Key is what gets written, its Value is
        /// the multiplier.
        /// </summary>
        private KeyAndValue coefficientM;
        private ObservableCollection<int> g_ItemSourse;
        private int g;
        private ObservableCollection<KeyAndValue> doubleRefresh_ItemSourse;
        private KeyAndValue doubleRefresh;
        private ObservableCollection<int> grayDepth_ItemSourse;
        private int grayDepth;
        /// <summary>
        /// Enhance flag; while true the GrayDepth setter ignores input and a register depth of 14
        /// or 15 is shown one higher.
        /// </summary>
        private bool grayScaleEnhanceMode;
        private ObservableCollection<int> nTimesRefreshFun_ItemSourse;
        private int nTimesRefreshFun;
        /// <summary>
        /// Adaptive refresh count, split into five bit fields by SaveAdaptiveRefresh.
        /// </summary>
        private int adaptiveRefresh;

        /// <summary>
        /// Sets defaults before Init runs: DllNum 200 (below the 250 threshold), G 1, refresh
        /// multiple 1, adaptive refresh 0.
        /// </summary>
        public Chip_MBI5756_ND_Capability()
        {
            Chip = null;
            _caculator = new Chip_MBI5756_ND_Caculator();
            _receiverConstData = CommonConstValue.Instance.ReceiverCardInstance.ConstData;

            dllNum = 200;
            g = 1;
            nTimesRefreshFun = 1;
            adaptiveRefresh = 0;
            // Removing before adding keeps a single UpdateLanguage subscription even if the
            // handler was already attached.
            ConstValue.SwitchLanguage -= UpdateLanguage;
            ConstValue.SwitchLanguage += UpdateLanguage;
        }

        /// <summary>
        /// Guard used by the read-back and gray-depth helpers: they need a card and a non-empty
        /// register list before indexing Registers.
        /// </summary>
        private bool ValidateBasicData()
        {
            return _receiverCard != null && Registers != null && Registers.Count > 0;
        }

        /// <summary>
        /// Detaches the language handler, since the event holds a reference to this instance, then
        /// empties and drops every option list and selection so bound views release them.
        /// </summary>
        public void ClearReferences()
        {
            ConstValue.SwitchLanguage -= UpdateLanguage;
            Chip = null;
            FrequencyModel = null;
            Registers = null;

            if (DclkClock_ItemSourse != null)
            {
                DclkClock_ItemSourse.Clear();
                DclkClock_ItemSourse = null;
            }

            if (CoefficientM_ItemSourse != null)
            {
                CoefficientM_ItemSourse.Clear();
                CoefficientM_ItemSourse = null;
            }
            if (G_ItemSourse != null)
            {
                G_ItemSourse.Clear();
                G_ItemSourse = null;
            }
            if (DoubleRefresh_ItemSourse != null)
            {
                DoubleRefresh_ItemSourse.Clear();
                DoubleRefresh_ItemSourse = null;
            }
            if (GrayDepth_ItemSourse != null)
            {
                GrayDepth_ItemSourse.Clear();
                GrayDepth_ItemSourse = null;
            }
            if (NTimesRefreshFun_ItemSourse != null)
            {
                NTimesRefreshFun_ItemSourse.Clear();
                NTimesRefreshFun_ItemSourse = null;
            }

            _dclkClock = null;
            coefficientM = null;
            doubleRefresh = null;
            _gclkFreq = null;
        }

        #region 初始化数据源
        /// <summary>
        /// Refresh multiples 1 to 4, stored minus one in a 2-bit field.
        /// </summary>
        private void InitNTimesRefreshFun_ItemSourse()
        {
            NTimesRefreshFun_ItemSourse = new ObservableCollection<int>
            {
                1, 2, 3, 4
            };
        }

        /// <summary>
        /// Gray depths 13 to 16, the same range GetRegisterGrayDepth can decode.
        /// </summary>
        private void InitGrayDepth_ItemSourse()
        {
            GrayDepth_ItemSourse = new ObservableCollection<int>
            {
                13, 14, 15, 16
            };
        }

        /// <summary>
        /// Key 0 or 1 is written as a single bit; the names label it as 1x or 2x.
        /// </summary>
        private void InitDoubleRefresh()
        {
            DoubleRefresh_ItemSourse = new ObservableCollection<KeyAndValue>
            {
                new KeyAndValue() { Key = 0, Value = 0, DispalyName = "1x" },
                new KeyAndValue() { Key = 1, Value = 1, DispalyName = "2x" },
            };
        }

        /// <summary>
        /// Keys 0 to 4 go into a 3-bit field; Values 12 to 20 are the multiplier used by GetDllNum
        /// and matched against the calculator's M in UpdateMUI.
        /// </summary>
        private void InitCoefficientM_ItemSourse()
        {
            CoefficientM_ItemSourse = new ObservableCollection<KeyAndValue>
            {
                new KeyAndValue() { Key = 0, Value = 12, DispalyName = "12" },
                new KeyAndValue() { Key = 1, Value = 14, DispalyName = "14" },
                new KeyAndValue() { Key = 2, Value = 16, DispalyName = "16" },
                new KeyAndValue() { Key = 3, Value = 18, DispalyName = "18" },
                new KeyAndValue() { Key = 4, Value = 20, DispalyName = "20" }
            };
        }

        /// <summary>
        /// G values 1 to 8, written as 0 to 7 into a 3-bit field.
        /// </summary>
        private void InitG_ItemSourse()
        {
            G_ItemSourse = new ObservableCollection<int>
            {
                1, 2, 3, 4, 5, 6, 7, 8
            };
        }
        #endregion

        /// <summary>
        /// Builds the DCLK choices from divisors of 125 MHz, from 64 down to 4, or down to 8 when
        /// bit 2 of register group 6's VRed is set. Key is the divisor and Value the rate text,
        /// e.g. 64 gives "1.95", 8 gives "15.63", 4 gives "31.25".
        /// </summary>
        public override void InitDclkItemList()
        {
            if (_receiverCard == null)
            {
                return;
            }

            DclkClock_ItemSourse.Clear();
            byte minRateDclkNum = 4;
            byte maxRateDlckNum = 64;
            // This bit raises the smallest divisor to 8, which caps the fastest choice at 15.63
            // MHz.
            if (UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[6].VRed, 2, 2) == 1)
            {
                minRateDclkNum = 8;
            }

            var rateList = new List<KeyAndValue>();
            var existingRates = new List<string>();

            // The loop counter is a byte, and since the lower bound is at least 4 it never wraps
            // below zero.
            for (var i = maxRateDlckNum; i >= minRateDclkNum; i--)
            {
                var rate = 125 / (float)i; 
                var rateString = rate.ToString("f2");
                // Divisors whose rates round to the same two-decimal text would give duplicate
                // entries; only the first, i.e. the larger divisor, is kept.
                if (!existingRates.Contains(rateString))
                {
                    rateList.Add(new KeyAndValue { Key = i, Value = rateString, DispalyName = rateString + " MHz" });
                    existingRates.Add(rateString);
                }
            }
            // The cleared collection is replaced by a new instance, so the list binding is
            // notified through the property setter.
            DclkClock_ItemSourse = new ObservableCollection<KeyAndValue>(rateList);
        }
        #region 属性定义
        /// <summary>
        /// Setting resolves the value by Key to the instance held in the list, so a divisor not in
        /// the list stores null. It then saves the frequency, rebuilds the phase list, recalculates
        /// and reports a settings change.
        /// </summary>
        public override KeyAndValue DclkClock
        {
            get { return _dclkClock; }
            set
            {
                if (value == null || DclkClock_ItemSourse == null)
                    return;

                if (IsItemSourceNullOrEmpty(DclkClock_ItemSourse))
                {
                    InitDclkItemList();
                }

                _dclkClock = DclkClock_ItemSourse.FirstOrDefault(x => value.Key == x.Key);
                RaisePropertyChanged("DclkClock");
                SaveDclkFreq();
                InitDclkPhaseItemList();
                UpdateCapability();
                CapParamChangeComplete(ReceiverParamEnum.SETTING_CHANGE, MessengerToken.RECEIVERCOUNT_CHANGE);
            }
        }

        /// <summary>
        /// Each assignment saves the frequency into the capability parameters and, unless a send is
        /// running, refreshes the AdaptiveRefresh limit through SetControlEnable.
        /// </summary>
        public string GclkFreq
        {
            get
            {
                return _gclkFreq;
            }
            set
            {
                _gclkFreq = value;
                RaisePropertyChanged("GclkFreq");
                SaveGclk();
                if (!CommonConstValue.Instance.IsSending)
                {
                    SetControlEnable();
                }
            }
        }

        /// <summary>
        /// Equal values are ignored, so UpdateCapability writes the register only when the product
        /// changes.
        /// </summary>
        public float DllNum
        {
            get { return dllNum; }
            set
            {
                if (dllNum == value)
                    return;
                dllNum = value;
                SaveDllNum();
                RaisePropertyChanged("DllNum");
            }
        }
        
        /// <summary>
        /// Parses the DCLK rate text and multiplies it by M, e.g. "15.63" × 16 = 250.08 and "31.25"
        /// × 12 = 375. It returns 0 if either selection is missing.
        /// </summary>
        private float GetDllNum()
        {
            if (CoefficientM == null || DclkClock == null) return 0;
            
            return (Convert.ToSingle(DclkClock?.Value) * Convert.ToSingle(CoefficientM?.Value));
        }

        public ObservableCollection<KeyAndValue> CoefficientM_ItemSourse
        {
            get { return coefficientM_ItemSourse; }
            set
            {
                coefficientM_ItemSourse = value;
                RaisePropertyChanged("CoefficientM_ItemSourse");
            }
        }

        /// <summary>
        /// Writes the register but does not recalculate; UpdateMUI also assigns through this setter
        /// while reading back.
        /// </summary>
        public KeyAndValue CoefficientM
        {
            get { return coefficientM; }
            set
            {
                if (coefficientM == value) return;
                if(value == null) return;
                coefficientM = value;
                SaveCoefficientM();
                RaisePropertyChanged("CoefficientM");
            }
        }

        public ObservableCollection<int> G_ItemSourse
        {
            get { return g_ItemSourse; }
            set
            {
                g_ItemSourse = value;
                RaisePropertyChanged("G_ItemSourse");
            }
        }

        /// <summary>
        /// G is written as G minus one, then the capability is recalculated.
        /// </summary>
        public int G
        {
            get { return g; }
            set
            {
                if (g == value) return;
                g = value;
                SaveG();
                RaisePropertyChanged("G");
                UpdateCapability();
            }
        }

        public ObservableCollection<KeyAndValue> DoubleRefresh_ItemSourse
        {
            get { return doubleRefresh_ItemSourse; }
            set
            {
                doubleRefresh_ItemSourse = value;
                RaisePropertyChanged("DoubleRefresh_ItemSourse");
            }
        }

        /// <summary>
        /// The stored item comes from DoubleRefresh_ItemSourse matched by Key, so the selection
        /// stays the list's own instance.
        /// </summary>
        public KeyAndValue DoubleRefresh
        {
            get { return doubleRefresh; }
            set
            {
                if (value == null || doubleRefresh == value || DoubleRefresh_ItemSourse == null)
                    return;

                doubleRefresh = DoubleRefresh_ItemSourse.FirstOrDefault(x => x.Key == value.Key);
                SaveDoubleRefresh();
                RaisePropertyChanged("DoubleRefresh");
                UpdateCapability();
            }
        }

        public ObservableCollection<int> GrayDepth_ItemSourse
        {
            get { return grayDepth_ItemSourse; }
            set
            {
                grayDepth_ItemSourse = value;
                RaisePropertyChanged("GrayDepth_ItemSourse");
            }
        }

        /// <summary>
        /// Ignored while enhance mode is on, because the shown depth is then register depth plus
        /// one. Otherwise the value goes straight to the register code and to
        /// CapabilityParam.GrayDepth.
        /// </summary>
        public int GrayDepth
        {
            get => grayDepth;
            set
            {
                if (grayDepth == value) return;
                if (grayScaleEnhanceMode) return;
                grayDepth = value;
                SaveGrayDepthToRegister(value);
                UpdateCapabilityParamGrayDepth();
                RaisePropertyChanged(() => GrayDepth);
                UpdateCapability();
            }
        }

        /// <summary>
        /// Re-read from the registers on every access; it does not use the grayDepth field.
        /// </summary>
        private int RegisterGrayDepth => GetRegisterGrayDepth();

        /// <summary>
        /// Turning enhance on is refused when the register depth is 13 or 16, so it only applies at
        /// 14 or 15. On change the shown depth is recomputed before the flag bit is written.
        /// </summary>
        public bool GrayScaleEnhanceMode
        {
            get => grayScaleEnhanceMode;
            set
            {
                if (grayScaleEnhanceMode == value) return;

                var currentRegisterGrayDepth = RegisterGrayDepth;
                if (value && (currentRegisterGrayDepth == 13 || currentRegisterGrayDepth == 16)) return;

                grayScaleEnhanceMode = value;
                UpdateGrayDepthForEnhanceMode();
                SaveGrayScaleEnhanceMode();
                UpdateCapabilityParamGrayDepth();
                RaisePropertyChanged(() => GrayScaleEnhanceMode);
                UpdateCapability();
            }
        }

        public ObservableCollection<int> NTimesRefreshFun_ItemSourse
        {
            get { return nTimesRefreshFun_ItemSourse; }
            set
            {
                nTimesRefreshFun_ItemSourse = value;
                RaisePropertyChanged("NTimesRefreshFun_ItemSourse");
            }
        }

        public int NTimesRefreshFun
        {
            get { return nTimesRefreshFun; }
            set
            {
                if (nTimesRefreshFun == value) return;
                nTimesRefreshFun = value;
                SaveNTimesRefreshFun();
                RaisePropertyChanged("NTimesRefreshFun");
                UpdateCapability();
            }
        }

        public int AdaptiveRefresh
        {
            get { return adaptiveRefresh; }
            set
            {
                if (adaptiveRefresh == value) return;
                adaptiveRefresh = value;
                RaisePropertyChanged("AdaptiveRefresh");
                SaveAdaptiveRefresh(value);
                UpdateCapability();
            }
        }

        // 其他属性
        public int Line2Col4Empty { get; set; }
        public int Line3Col4Empty { get; set; }
        public int Line4Col3Empty { get; set; }
        public int Line4Col4Empty { get; set; }
        public int Line5Col4Empty { get; set; }
        #endregion

        #region UI更新方法
        /// <summary>
        /// Goes through the AdaptiveRefresh setter, so a changed value is also written back and
        /// triggers UpdateCapability.
        /// </summary>
        private void UpdateAdqute()
        {
            if (!ValidateBasicData()) return;
            AdaptiveRefresh = _caculator.GetAdaptiveRefreshNum(_receiverCard);
        }

        /// <summary>
        /// Sets the field and raises the change directly, so reading back writes no register and
        /// does not recalculate.
        /// </summary>
        private void UpdatenTimesRefreshFunUI()
        {
            if (!ValidateBasicData()) return;
            nTimesRefreshFun = _caculator.GetKValue(_receiverCard);
            RaisePropertyChanged("NTimesRefreshFun");
        }

        /// <summary>
        /// Picks the list entry whose Value equals the calculator's M. If none matches,
        /// FirstOrDefault gives null and the setter ignores it.
        /// </summary>
        private void UpdateMUI()
        {
            if (!ValidateBasicData() || CoefficientM_ItemSourse == null) return;
            
            CoefficientM = CoefficientM_ItemSourse.FirstOrDefault(s => 
                Convert.ToInt32(s.Value) == _caculator.GetMValue(_receiverCard));
        }

        /// <summary>
        /// FirstOrDefault on ints gives 0 when nothing matches, and the G setter then stores 0 and
        /// saves -1 into the field.
        /// </summary>
        private void UpdateGUI()
        {
            if (!ValidateBasicData() || G_ItemSourse == null) return;
            
            G = G_ItemSourse.FirstOrDefault(x => 
                x == _caculator.GetGValue(_receiverCard));
        }

        /// <summary>
        /// Bit 15 of Registers[7].R is the enhance flag; the field is set directly so nothing is
        /// written back.
        /// </summary>
        private void UpdateGrayEn()
        {
            if (!ValidateBasicData()) return;

            var grayEn = UIntOperation.GetBitsValue(Registers[7].R, 15, 15) == 1;
            grayScaleEnhanceMode = grayEn;
            RaisePropertyChanged("GrayScaleEnhanceMode");
        }

        /// <summary>
        /// Matches the calculator's double-refresh number against the list Keys; an unmatched
        /// number leaves the selection null.
        /// </summary>
        private void UpdatePartNumPerRef()
        {
            if (!ValidateBasicData() || IsItemSourceNullOrEmpty(DoubleRefresh_ItemSourse))
            {
                return;
            }
            doubleRefresh = DoubleRefresh_ItemSourse.FirstOrDefault(x => 
                x.Key == _caculator.GetDoubleRefreshNum(_receiverCard));
            RaisePropertyChanged("DoubleRefresh");
        }

        /// <summary>
        /// Derives the shown depth from the register code: 14 or 15 with enhance on become 15 or
        /// 16, everything else shows as stored. The GrayDepth combo box is locked while the depth
        /// is enhanced.
        /// </summary>
        private void UpdateGrayDepthForEnhanceMode()
        {
            if (!ValidateBasicData()) return;

            var registerGrayDepth = RegisterGrayDepth;
            var enhanced = grayScaleEnhanceMode && (registerGrayDepth == 14 || registerGrayDepth == 15);
            if (enhanced)
            {
                grayDepth = registerGrayDepth + 1;
            }
            else
            {
                grayDepth = registerGrayDepth;
            }

            // The host's page controls (WPF) are left alone while sending, as in SetControlStatus.
            if (!CommonConstValue.Instance.IsSending) UpdateGrayDepthControlReadOnly(enhanced);
            RaisePropertyChanged(() => GrayDepth);
        }

        /// <summary>
        /// Disables or enables the GrayDepth combo box on the frequency page if that control is
        /// found.
        /// </summary>
        private void UpdateGrayDepthControlReadOnly(bool readOnly)
        {
            var control = ExpandHelper.FindFrequencyControl("GrayDepth", FreqyencyGroupEnum.FreqyencyGroupb) as NovaComboBox;
            if (control != null)
            {
                ComboxControlOperation.SetControlEnableValue(control, !readOnly);
            }
        }

        /// <summary>
        /// Builds a 2-bit code from bit 14 of Registers[1].R (high) and bit 7 of Registers[0].G
        /// (low) and subtracts it from 16. Code 0 gives 16, 3 gives 13; for example high 1, low 0
        /// gives 2, so depth 14. Missing data or an exception gives 13.
        /// </summary>
        private int GetRegisterGrayDepth()
        {
            if (!ValidateBasicData() || Registers == null || Registers.Count <= 1)
            {
                return 13;
            }

            try
            {
                byte highBit = (byte)UIntOperation.GetBitsValue(Registers[1].R, 14, 14);
                byte lowBit = (byte)UIntOperation.GetBitsValue(Registers[0].G, 7, 7);
                var encoded = (highBit << 1) | (lowBit & 0x01);
                var depth = 16 - encoded;
                if (depth < 13) depth = 13;
                if (depth > 16) depth = 16;
                return depth;
            }
            catch
            {
                return 13;
            }
        }

        /// <summary>
        /// Clamps to 13..16, converts to a register value through ChipHelper and splits it into two
        /// bits: the high bit to bit 14 of RG_PT_BANK_SEL and the low bit to bit 7 of R_OE_AREA.
        /// </summary>
        private void SaveGrayDepthToRegister(int registerGrayDepth)
        {
            if (!ValidateBasicData()) return;

            if (registerGrayDepth < 13) registerGrayDepth = 13;
            if (registerGrayDepth > 16) registerGrayDepth = 16;

            var grayScale = ChipHelper.grayScaleToRegValue(registerGrayDepth);
            int highBit, lowBit;
            ChipHelper.Set1bitValueForReg(grayScale, out highBit, out lowBit);

            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.RG_PT_BANK_SEL, 14, 14, (ushort)highBit);
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.R_OE_AREA, 7, 7, (ushort)lowBit);
        }

        /// <summary>
        /// Publishes the effective depth to the capability parameters: register 15 with enhance on
        /// becomes 16, register 13 stays 13.
        /// </summary>
        private void UpdateCapabilityParamGrayDepth()
        {
            if (_receiverCard?.ConstData?.CapabilityParam == null) return;

            var registerGrayDepth = RegisterGrayDepth;
            uint capabilityGrayDepth;

            if (grayScaleEnhanceMode && (registerGrayDepth == 14 || registerGrayDepth == 15))
            {
                capabilityGrayDepth = (uint)(registerGrayDepth + 1);
            }
            else
            {
                capabilityGrayDepth = (uint)registerGrayDepth;
            }

            _receiverCard.ConstData.CapabilityParam.GrayDepth = capabilityGrayDepth;
        }

        /// <summary>
        /// Converts a shown depth back to its register code: with enhance on, 15 and 16 become 14
        /// and 15. Other values are written as given.
        /// </summary>
        private void SaveGrayDepth(int value)
        {
            var registerValue = value;
            if (grayScaleEnhanceMode && (value == 15 || value == 16))
            {
                registerValue = value - 1;
            }

            SaveGrayDepthToRegister(registerValue);
            UpdateCapabilityParamGrayDepth();
        }

        /// <summary>
        /// GclkUnitCycle receives the DCLK divisor (the Key). TargetGclk is left unchanged when the
        /// text without "MHz" does not parse.
        /// </summary>
        public void SaveGclk()
        {
            if (_receiverCard == null || DclkClock == null || _gclkFreq == null)
                return;

            _receiverCard.ConstData.CapabilityParam.GclkUnitCycle = (uint)DclkClock.Key;
            
            string numericPart = _gclkFreq.Replace("MHz", "");
            if (float.TryParse(numericPart, out float gclkFreq))
            {
                _receiverCard.ConstData.CapabilityParam.TargetGclk = gclkFreq;
            }
        }

        private void SaveDllNum()
        {
            if (_receiverCard == null || Registers == null)
                return;

            // Only the threshold is stored: 250.08 or less writes 0, 375 writes 1.
            int z = dllNum > 250 ? 1 : 0;
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.G_OE_AREA, 0, 0, (ushort)z);
        }

        private void SaveCoefficientM()
        {
            if (_receiverCard == null || Registers == null || CoefficientM == null) return;
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.G_OE_AREA, 3, 1, (ushort)CoefficientM.Key);
        }

        private void SaveG()
        {
            if (_receiverCard == null || Registers == null) return;
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.G_BLK_PWM, 10, 8, (ushort)(G - 1));
        }

        private void SaveDoubleRefresh()
        {
            if (_receiverCard == null || Registers == null || DoubleRefresh == null) return;
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.RG_PT_BANK_SEL, 10, 10, (ushort)DoubleRefresh.Key);
        }

        private void SaveGrayScaleEnhanceMode()
        {
            if (_receiverCard == null || Registers == null) return;
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.G_BLK_PWM, 15, 15, (ushort)(GrayScaleEnhanceMode ? 1 : 0));
        }

        private void SaveNTimesRefreshFun()
        {
            if (_receiverCard == null || Registers == null) return;
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.B_H2_DELAY_CTRL, 10, 9, (ushort)(NTimesRefreshFun - 1));
        }

        /// <summary>
        /// Splits the value into fields: bits 0–1 to RG_PT_BANK_SEL 12..11, bit 2 to B_DISABLE_TIME
        /// 11, bit 3 to B_DISABLE_TIME 0, bits 4–5 to B_H2_DELAY_CTRL 1..0, bit 6 to
        /// B_H2_DELAY_CTRL 5. For example 45 gives 1, 1, 1, 2, 0; bits above 6 are dropped.
        /// </summary>
        private void SaveAdaptiveRefresh(int value)
        {
            var r0 = value & 3;
            var r1 = (value & 4) >> 2;
            var r2 = (value & 8) >> 3;
            var r3 = (value & 48) >> 4;
            var r4 = (value & 64) >> 6;
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.RG_PT_BANK_SEL, 12, 11, (ushort)r0);
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.B_DISABLE_TIME, 11, 11, (ushort)r1);
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.B_DISABLE_TIME, 0, 0, (ushort)r2);
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.B_H2_DELAY_CTRL, 1, 0, (ushort)r3);
            WriteRegisterHelper.SaveRegister(_receiverCard, Registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.B_H2_DELAY_CTRL, 5, 5, (ushort)r4);
        }

        /// <summary>
        /// The option lists are built only when isFirst is true. They must exist before
        /// UpdateReceiverCardToUIParam, since the M, G and double-refresh read-backs return early
        /// on a null list.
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
                
                // 初始化新增的数据源
                InitG_ItemSourse();
                InitCoefficientM_ItemSourse();
                InitDoubleRefresh();
                InitGrayDepth_ItemSourse();
                InitNTimesRefreshFun_ItemSourse();
            }
            
            UpdateReceiverCardToUIParam();
            UpdateCapability();
        }

        /// <summary>
        /// Stores ModuleInfos[0].ScanType minus one: its low five bits go to bits 12..8 of register
        /// 0, and a flag for values above 31 goes to FRESH_COL_CTRL. For example scan 40 gives 39,
        /// so low bits 7 and flag 1.
        /// </summary>
        public override void SetScanCountToRegister(List<Register> registers, ushort index = (byte)0, byte startBit = 5, byte endBit = 0)
        {
            // 扫描类型
            var nScanType = (int)(_receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType) - 1;
            byte low5Bits = (byte)(nScanType & 0x1F);
            WriteRegisterHelper.WriteRegister(registers, RGBType.RGB_G, (ushort)0, 12, 8, low5Bits);

            // 将扫描数-1的值的bit5保存到REG6.2.2
            var bit5Value = (ushort)(nScanType > 31 ? 1 : 0);
            WriteRegisterHelper.WriteRegister(registers, RGBType.RGB_G, (ushort)SUPPORT_FUNCTION_2_1.FRESH_COL_CTRL, 2, 2, bit5Value);
        }

        /// <summary>
        /// Re-syncs from the registers only for the frame rate equal to the model's fixed value. It
        /// is skipped while sending or calculating, and when the card's selected chip has a
        /// different ModeName from this one.
        /// </summary>
        public override void RegisterUpdateCapability(float vsfreq = -1)
        {
            if (_receiverCard.ConstData.CabinetConstructionInfo == null ||
                _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos == null ||
                vsfreq != FrequencyModel.FixedValue || CommonConstValue.Instance.IsSending || CommonConstValue.Instance.IsCaculateChipParam)
            {
                return;
            }
            
            var targetChip = ((List<object>)_receiverCard.ChipList)?[_receiverCard.SelectChipModelIndex] as IChipCommon;
            var currentChip = Chip as IChipCommon;
            
            if (targetChip == null || currentChip == null || 
                targetChip.ModeName != currentChip.ModeName)
            {
                return;
            }
            
            this.SyncRegisterData();
            UpdateCapability();
        }

        /// <summary>
        /// Finds this instance's position in the selected chip's CardParam and returns the
        /// FrequencyDefaults entry at that position. The SupportFrequency3_0 chip type is tested
        /// first; null is returned when no type or index matches.
        /// </summary>
        public override AddFrequencyModel GetFrequencyModel()
        {
            if (ChipCommon.ConstValue.NowSelectChipCommon is Chip_MBI5756_ND_Pro.SupportFrequency3_0.Chip_MBI5756_ND chip)
            {
                var index = chip.CardParam.IndexOf(this);
                if (index >= 0 && index < chip.FrequencyDefaults.Count)
                    return chip.FrequencyDefaults[index];
            }
            else if (ChipCommon.ConstValue.NowSelectChipCommon is Chip_MBI5756_ND chip5560)
            {
                var index = chip5560.CardParam.IndexOf(this);
                if (index >= 0 && index < chip5560.FrequencyDefaults.Count)
                    return chip5560.FrequencyDefaults[index];
            }
            
            return null;
        }

        /// <summary>
        /// Rewrites the gray-depth code with the value just read from the registers, so the stored
        /// depth stays as it is while CapabilityParam.GrayDepth is refreshed. The other fields are
        /// then saved from their current values.
        /// </summary>
        public override void SaveUIParamToReceiverCard()
        {
            if (_receiverCard == null)
                return;

            base.SaveUIParamToReceiverCard();

            SaveGclk();

            var registerGrayDepth = RegisterGrayDepth;
            SaveGrayDepthToRegister(registerGrayDepth);
            UpdateCapabilityParamGrayDepth();

            SaveDllNum();

            SaveCoefficientM();
            SaveG();
            SaveDoubleRefresh();
            SaveGrayScaleEnhanceMode();
            SaveNTimesRefreshFun();
            SaveAdaptiveRefresh(AdaptiveRefresh);
        }
        
        /// <summary>
        /// UpdateGrayEn must run before UpdateGrayDepthFromRegister, because the shown depth
        /// depends on the enhance flag. The base read-back runs last.
        /// </summary>
        public override void UpdateReceiverCardToUIParam()
        {
            UpdatePartNumPerRef();
            UpdateAdqute();
            UpdatenTimesRefreshFunUI();
            UpdateMUI();
            UpdateGUI();
            UpdateGrayEn();
            UpdateGrayDepthFromRegister();

            base.UpdateReceiverCardToUIParam();
        }

        /// <summary>
        /// Same derivation as UpdateGrayDepthForEnhanceMode, and it also pushes the effective depth
        /// into the capability parameters.
        /// </summary>
        private void UpdateGrayDepthFromRegister()
        {
            if (!ValidateBasicData()) return;

            var registerGrayDepth = RegisterGrayDepth;
            var enhanced = grayScaleEnhanceMode && (registerGrayDepth == 14 || registerGrayDepth == 15);
            if (enhanced)
            {
                grayDepth = registerGrayDepth + 1;
            }
            else
            {
                grayDepth = registerGrayDepth;
            }

            UpdateCapabilityParamGrayDepth();
            // The host's page controls (WPF) are left alone while sending, as in SetControlStatus.
            if (!CommonConstValue.Instance.IsSending) UpdateGrayDepthControlReadOnly(enhanced);
            RaisePropertyChanged("GrayDepth");
        }
        #endregion

        #region 计算和状态更新
        /// <summary>
        /// The frame rate defaults to 60, is replaced by the model's fixed value and then by vsfreq
        /// when that is not -1. Nothing happens until Init has supplied the chip and registers.
        /// </summary>
        public override void UpdateCapability(float vsfreq = -1)
        {
            var vs = 60f;
            if (Chip == null || _receiverCard == null || Registers == null)
                return;

            if (FrequencyModel != null)
            {
                vs = FrequencyModel.FixedValue;
            }

            if (vsfreq != -1)
            {
                vs = vsfreq;
            }

            // 计算芯片参数
            _caculator.UpdateCapability<ModuleChipType>(new object[] { _receiverCard, vs, false });

            // 更新UI状态
            try
            {
                // Refresh rate is refreshes per frame times frame rate, truncated; e.g. 8 × 60 =
                // 480.
                base.RefreshRate = (int)(_receiverCard.ConstData.CapabilityParam.RefNumPerVs * vs);
                
                if (DclkClock != null && DclkClock.Value != null)
                {
                    // The DCLK rate passed in is 125 MHz divided by the calculated DclkUnitCycle,
                    // e.g. 8 gives 15.625. Setting GclkFreq also saves it through SaveGclk.
                    GclkFreq = _caculator.GetGclkFreq(125f / _receiverCard.ConstData.CapabilityParam.DclkUnitCycle, _receiverCard);
                    DllNum = GetDllNum();
                }
                
                if (_receiverConstData.CapabilityParam.BrightEfficiency > 0)
                {
                    // Efficiency is shown as a percentage rounded to two decimals, e.g. 0.8734
                    // becomes 87.34.
                    BrightEfficiency = decimal.Parse((_receiverCard.ConstData.CapabilityParam.BrightEfficiency * 100).ToString("f2"));
                }
            }
            catch (DivideByZeroException be)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "计算参数错误",
                    Content = "Function = UpdateCapability, Exception=" + be.StackTrace,
                    ErrLevel = ErrLevel.ERR
                });
            }

            // When not sending, SetControlStatus runs next, and SetControlEnable replaces this
            // maximum with RefNumPerVs.
            if (!CommonConstValue.Instance.IsSending) UpdataRefMax();
            SetControlStatus();
        }

        /// <summary>
        /// All three control updates are skipped during a send, leaving the page controls as they
        /// are.
        /// </summary>
        public override void SetControlStatus()
        {
            if (!CommonConstValue.Instance.IsSending)
            {
                SetControlRed();
                SetControlEnable();
                UpdateGrayDepthControlState();
            }
        }

        private void UpdateGrayDepthControlState()
        {
            if (!ValidateBasicData()) return;

            var registerGrayDepth = RegisterGrayDepth;
            var enhanced = grayScaleEnhanceMode && (registerGrayDepth == 14 || registerGrayDepth == 15);
            UpdateGrayDepthControlReadOnly(enhanced);
        }

        /// <summary>
        /// Chooses the AdaptiveRefresh upper limit from the shown gray depth and bit 10 of register
        /// group 1's Red. For depths 13–15 it is 63 or 31, for 16 it is 127 or 63, and otherwise
        /// 31.
        /// </summary>
        private void UpdataRefMax()
        {
            var refmax = UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[1].Red, 10, 10) == 1 ? true : false;
            int max;
            switch (GrayDepth)
            {
                case 13:
                case 14:
                case 15:
                    max = refmax ? 63 : 31;
                    break;
                case 16:
                    max = refmax ? 127 : 63;
                    break;
                default:
                    max = 31;
                    break;
            }
            var freqView = ExpandHelper.FindFrequencyControl("AdaptiveRefresh", FreqyencyGroupEnum.FreqyencyGroupb);
            NovaNumberField refNum = freqView as NovaNumberField;
            if (refNum != null)
            {
                refNum.MaxValue = max;
            }
        }

        /// <summary>
        /// Flags GrayDepth, CoefficientM and G as errors together when the GCLK units per scan
        /// exceed the calculator's total. It also flags brightness efficiency above 100 percent.
        /// </summary>
        public override void SetControlRed()
        {
            var gclkUnitnum = _caculator.GetGclkUnitNumPerScan(_receiverCard);
            var maxGclkUnitnum = _caculator.GetTotalGclkUnitNumPerScan();
            bool isError = false;
            if (gclkUnitnum > maxGclkUnitnum)
                isError = true;

            var freqView = ExpandHelper.FindFrequencyControl("GrayDepth", FreqyencyGroupEnum.FreqyencyGroupb);
            NovaComboBox ghosting = freqView as NovaComboBox;
            if (ghosting != null)
            {
                ghosting.IsError = isError;
            }
            freqView = ExpandHelper.FindFrequencyControl("CoefficientM", FreqyencyGroupEnum.FreqyencyGroupb);
            NovaComboBox m = freqView as NovaComboBox;
            if (m != null)
            {
                m.IsError = isError;
            }

            freqView = ExpandHelper.FindFrequencyControl("G", FreqyencyGroupEnum.FreqyencyGroupb);
            NovaComboBox g = freqView as NovaComboBox;
            if (g != null)
            {
                g.IsError = isError;
            }
            freqView = ExpandHelper.FindFrequencyControl("BrightEfficiency", FreqyencyGroupEnum.FreqyencyGroupb);
            NovaTextBlock bmax = freqView as NovaTextBlock;
            if (bmax != null)
            {
                bmax.IsError = BrightEfficiency > 100;
            }
        }

        /// <summary>
        /// Caps the AdaptiveRefresh field at the calculated refreshes per frame.
        /// </summary>
        public override void SetControlEnable()
        {
            var freqView = ExpandHelper.FindFrequencyControl("AdaptiveRefresh", FreqyencyGroupEnum.FreqyencyGroupb);
            NovaNumberField refNum = freqView as NovaNumberField;
            if (refNum != null)
            {
                refNum.MaxValue = _receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            }
        }
        #endregion
    }
}
