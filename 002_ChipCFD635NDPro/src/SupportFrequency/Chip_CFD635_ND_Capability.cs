/*
 * Backs a settings panel for one chip's frequency capability. It exposes selectable lists and
 * current values for DCLK edge mode, the N and M factors, high/low gray enhancement, low-gray
 * optimisation and the GCLK line count, and keeps them in step with a register list and the
 * receiver card. Init or Update first reads bit fields from the registers and the card into the
 * properties. Each property setter then writes its value back through a Save method and, except
 * for DclkMode, calls UpdateCapability. UpdateCapability takes derived figures from the calculator
 * and ends by marking out-of-range controls red.
 */
using ChipCommon;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Public.Models;
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using LangStrResource;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Chip_CFD635_ND_Pro.SupportFrequency
{
    [ChipChild("Chip_CFD635_ND_Pro.ViewModel.UC_CFD635_ND_Extend")]
    public class Chip_CFD635_ND_Capability : Chip_CapabilityBaseV2_1
    {
        #region Templates
        /// <summary>
        /// Declared with new, so it hides the base member: a call made through a base-class
        /// reference does not reach these two assignments.
        /// </summary>
        public new void ClearReferences()
        {
            Chip = null;
            FrequencyModel = null;
        }
        #endregion Templates
        #region DCLK
        /// <summary>DCLK选择列表项</summary>
        public ObservableCollection<KeyAndValue> DclkFreq_ItemSourse
        {
            get
            {
                return _dclkDclock_ItemSourse;
            }
            set
            {
                _dclkDclock_ItemSourse = value;
                RaisePropertyChanged("DclkFreq_ItemSourse");
            }
        }
        /// <summary>DCLK模式选择列表项</summary>
        public ObservableCollection<KeyAndValue> DclkMode_ItemSourse
        {
            get
            {
                return _dclkMode_ItemSourse;
            }
            set
            {
                _dclkMode_ItemSourse = value;
                RaisePropertyChanged("DclkMode_ItemSourse");
            }
        }
        /// <summary>灰度增强选择列表项</summary>
        public ObservableCollection<KeyAndValue> LowGrayOpt_ItemSourse
        {
            get
            {
                return _lowGrayOpt_ItemSourse;
            }
            set
            {
                _lowGrayOpt_ItemSourse = value;
                RaisePropertyChanged("LowGrayOpt_ItemSourse");
            }
        }
        /// <summary>4.35N 选择列表项</summary>
        public ObservableCollection<int> N_ItemSourse
        {
            // InitNItemList fills this list with 1 to 4, so position i holds the value i+1.
            // UpdateNUI relies on this when it indexes the list with a raw register field.
            get => _n_ItemSourse;
            set
            {
                _n_ItemSourse = value;
                RaisePropertyChanged("N_ItemSourse");
            }
        }
        /// <summary>4.32M 选择列表项</summary>
        public ObservableCollection<int> M_ItemSourse
        {
            // InitMItemList fills this list with 1 to 64, so, as with N, index i holds i+1,
            // matching the six-bit field that UpdateMUI reads.
            get => _m_ItemSourse;
            set
            { _m_ItemSourse = value;
                RaisePropertyChanged("M_ItemSourse");
            }
        }

        /// <summary>
        /// 高低灰增强
        /// </summary>
        public ObservableCollection<KeyAndValue> GrayEnhance_ItemSourse
        {
            get
            {
                return _grayEnhance_ItemSourse;
            }
            set
            {
                _grayEnhance_ItemSourse = value;
                RaisePropertyChanged("GrayEnhance_ItemSourse");
            }
        }
        /// <summary>
        /// 灰阶
        /// </summary>
        public int GrayDepth
        {
            get
            {
                return _grayDepth;
            }
            set
            {
                // Equal values return early, so repeated capability refreshes with an unchanged
                // depth raise no change notification.
                if (_grayDepth == value)
                {
                    return;
                }
                _grayDepth = value;
                RaisePropertyChanged("GrayDepth");
            }
        }

        /// <summary>选择DCLK与OE mode</summary>
        public KeyAndValue DclkMode
        {
            get
            {
                return _dclkMode;
            }
            set
            {
                // Ignores null, a missing list and a key equal to the current one, so reselecting
                // the same mode neither saves nor sends the change messages. A null list returns
                // here, so the rebuild below only happens for an empty list.
                if (value == null || DclkMode_ItemSourse == null || _dclkMode != null && _dclkMode.Key == value.Key)
                {
                    return;
                }
                if (IsItemSourceNullOrEmpty(DclkMode_ItemSourse))
                {
                    InitDclkModeItemList();
                }
                // Stores the list's own item with the matching key rather than the passed object,
                // so the selection is the instance the list holds. A key not in the list leaves
                // the mode null.
                _dclkMode = DclkMode_ItemSourse.FirstOrDefault(x => x.Key == value.Key);
                RaisePropertyChanged("DclkMode");
                // SaveDclkMode reads the DclkMode property, so it must run after the field is
                // assigned above.
                SaveDclkMode();
                // Two change messages go out, one for the clock mode and one for the DCLK clock,
                // both with the module-data token.
                CapParamChangeComplete(ReceiverParamEnum.DclkClockMode, MessengerToken.ModuleDataChanged);
                CapParamChangeComplete(ReceiverParamEnum.DclkClock, MessengerToken.ModuleDataChanged);
            }
        }
        #endregion DCLK
        /// <summary>GCLK 寄存器写入频率</summary>
        public float GclkFreq
        {
            get
            {
                return _gclkFreq;
            }
            set
            {
                // There is no equality check, so every assignment, including each one from
                // UpdateCapability, rewrites GclkUnitCycle and TargetGclk on the card through
                // SaveGclk.
                _gclkFreq = value;
                RaisePropertyChanged("GclkFreq");
                SaveGclk();
            }
        }

        /// <summary>4.32M</summary>
        public int M
        {
            get
            {
                return _m;
            }
            set
            {
                if (_m == value)
                {
                    return;
                }

                // The list is rebuilt only if it is empty, so UpdateMUI can index it. The incoming
                // value itself is not checked against the list.
                if (IsItemSourceNullOrEmpty(M_ItemSourse))
                {
                    InitMItemList();
                }
                _m = value;
                RaisePropertyChanged("M");
                // Saves before recomputing, so UpdateCapability works from a card that already
                // holds the new M in register 2.
                SaveM();
                UpdateCapability();
            }
        }

        /// <summary>4.35N</summary>
        public int N
        {
            get
            {
                return _n;
            }
            set
            {
                if (_n == value)
                {
                    return;
                }

                if (IsItemSourceNullOrEmpty(N_ItemSourse))
                {
                    InitNItemList();
                }
                _n = value;
                RaisePropertyChanged("N");
                // Same order as M: the register fields are written first, then the capability
                // refresh runs.
                SaveN();
                UpdateCapability();
            }
        }
        public virtual int Line3Col4Empty { get; set; }

        public int GclkNumLines
        {
            get
            {
                return _gclkNumLines;
            }
            set
            {
                if (_gclkNumLines == value)
                {
                    return;
                }
                _gclkNumLines = value;
                RaisePropertyChanged("GclkNumLines");
                // Here the capability refresh runs before the line count is saved, the reverse of
                // M and N, so that refresh still sees the previous bits 14..8 of register 1.
                UpdateCapability();
                SaveGclkNumLines();
            }
        }
        /// <summary>
        /// 选择的高低灰增强
        /// </summary>
        public KeyAndValue GrayEnhance
        {
            get
            {
                return _grayEnhance;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                if (IsItemSourceNullOrEmpty(GrayEnhance_ItemSourse))
                {
                    InitGrayEnhanceItemList();
                }
                // Unlike DclkMode there is no same-key check, so every assignment saves and
                // recomputes. Looking the item up by key keeps the list's own instance as the
                // selection.
                _grayEnhance = GrayEnhance_ItemSourse.FirstOrDefault(x => x.Key == value.Key);
                RaisePropertyChanged("GrayEnhance");
                SaveGrayEnhance();
                UpdateCapability();
            }
        }
        /// <summary>
        /// 灰度增强选择值
        /// </summary>
        public KeyAndValue LowGrayOpt
        {
            get
            {
                return _lowGrayOpt;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                if (IsItemSourceNullOrEmpty(LowGrayOpt_ItemSourse))
                {
                    InitLowGrayOptItemList();
                }
                _lowGrayOpt = LowGrayOpt_ItemSourse.FirstOrDefault(x => x.Key == value.Key);
                RaisePropertyChanged("LowGrayOpt");
                // Saving here also changes what SaveSubFieldReg computes, because its divisor is
                // LowGrayOpt.Key + 1. UpdateCapability, called next, runs SaveSubFieldReg.
                SaveLowGrayOpt();
                UpdateCapability();
            }
        }
        public virtual int Line4Col4Empty { get; set; }
        #region Constructor
        public Chip_CFD635_ND_Capability()
        {
            // Chip stays null until Init or Update supplies it. While it is null,
            // RegisterUpdateCapability stops at its ModeName check.
            Chip = null;
            _caculator = new Chip_CFD635_ND_Pro.SupportFrequency2_1.Chip_CFD635_ND_Caculator();
            // _receiver and _receiverConstData are taken from the shared constant instance when
            // the object is built. UpdateCapability reads efficiency from _receiverConstData,
            // while its other figures come from _receiverCard.
            _receiver = CommonConstValue.Instance.ReceiverCardInstance;
            _receiverConstData = CommonConstValue.Instance.ReceiverCardInstance.ConstData;
            _dclkDclock_ItemSourse = new ObservableCollection<KeyAndValue>();
            _dclkMode_ItemSourse = new ObservableCollection<KeyAndValue>();
            _lowGrayOpt_ItemSourse = new ObservableCollection<KeyAndValue>();
            _grayEnhance_ItemSourse = new ObservableCollection<KeyAndValue>();
            // Default of 32 lines, which SaveGclkNumLines would write as 31 in register 1 bits
            // 14..8.
            _gclkNumLines = 32;
            // Removing the handler before adding it leaves at most one subscription of this
            // instance's handler to the static language event.
            Common.Params.ConstValue.SwitchLanguage -= UpdateLanguage;
            Common.Params.ConstValue.SwitchLanguage += UpdateLanguage;
        }
        #endregion
        #region Fields
        /// <summary>
        /// Holds the chip passed to Init or taken from the global selection in Update. In this
        /// class, only RegisterUpdateCapability reads it, comparing its ModeName with the card's
        /// selected chip.
        /// </summary>
        private object Chip = null;
        private readonly Chip_CFD635_ND_Pro.SupportFrequency2_1.Chip_CFD635_ND_Caculator _caculator;
        private readonly ReceiverCard _receiver;
        private readonly ReceiverCardConstData _receiverConstData;
        private ObservableCollection<KeyAndValue> _dclkDclock_ItemSourse;
        private ObservableCollection<KeyAndValue> _dclkMode_ItemSourse;
        private ObservableCollection<KeyAndValue> _lowGrayOpt_ItemSourse;
        private ObservableCollection<int> _n_ItemSourse;
        private ObservableCollection<int> _m_ItemSourse;
        private KeyAndValue _dclkMode;
        private float _gclkFreq;
        private int _n;
        private int _m;
        private int _gclkNumLines;
        private ObservableCollection<KeyAndValue> _grayEnhance_ItemSourse;
        private int _grayDepth;
        private KeyAndValue _grayEnhance;
        private KeyAndValue _lowGrayOpt;
        public const byte SHIFT_UNIT_MIN = 4;
        public const byte SHIFT_UNIT_MAX = 64;
        #endregion
        #region Methods
        public override void Init(object chipTemp, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true)
        {
            // Registers, chip and model must be set before the list builds and UI reads below,
            // because every Save and Update method checks Registers.
            Registers = regs;
            Chip = chipTemp;
            FrequencyModel = frequencyModel;
            // Lists are built only on the first call. Later calls keep the existing collections
            // and only reread values.
            if (isFirst)
            {
                InitDclkItemList();
                InitDclkPhaseItemList();
                InitDclkModeItemList();
                InitNItemList();
                InitMItemList();
                InitGrayEnhanceItemList();
                InitLowGrayOptItemList();
            }
            // Reading card values into the UI goes through the property setters, so it also writes
            // the same values back and triggers capability refreshes. UpdateCapability then runs
            // once more with the final state.
            UpdateReceiverCardToUIParam();
            UpdateCapability();
        }
        public override AddFrequencyModel GetFrequencyModel()
        {
            // The selected chip may be either of two chip classes with the same CardParam and
            // FrequencyDefaults shape. This capability's position in CardParam picks the default
            // model at the same position. For example, the third CardParam entry gets
            // FrequencyDefaults[2], or null if only two defaults exist.
            if (ChipCommon.ConstValue.NowSelectChipCommon is Chip_CFD635_ND_Pro.SupportFrequency3_1.Chip_CFD635_ND)
            {
                var chip = ChipCommon.ConstValue.NowSelectChipCommon as Chip_CFD635_ND_Pro.SupportFrequency3_1.Chip_CFD635_ND;
                int index = chip.CardParam.IndexOf(this);
                if (index < 0 || index >= chip.FrequencyDefaults.Count)
                {
                    return null;
                }
                return chip.FrequencyDefaults[index];
            }
            else
            {
                var chip = ChipCommon.ConstValue.NowSelectChipCommon as Chip_CFD635_ND;
                int index = chip.CardParam.IndexOf(this);
                if (index < 0 || index >= chip.FrequencyDefaults.Count)
                {
                    return null;
                }
                return chip.FrequencyDefaults[index];
            }
        }
        /// <summary>
        /// 保存UI显示的数据到接收卡
        /// </summary>
        public override void SaveUIParamToReceiverCard()
        {
            // This guard checks _receiver, while each saver below checks _receiverCard on its own.
            if (_receiver == null)
            {
                return;
            }

            // The base save runs first, and the chip-specific bit fields follow, so they are
            // written last.
            base.SaveUIParamToReceiverCard();

            SaveDclkMode();
            SaveN();
            SaveM();
            SaveGrayEnhance();
            SaveLowGrayOpt();
            // SaveSubFieldReg follows SaveLowGrayOpt because its divisor comes from the LowGrayOpt
            // selection.
            SaveSubFieldReg();

            // SaveGclk copies DclkClock.Key and the current GCLK frequency into the card's
            // capability parameters.
            SaveGclk();
        }
        /// <summary>
        /// 从接收卡中读取参数显示到UI控件
        /// </summary>
        public override void UpdateReceiverCardToUIParam()
        {
            // Each Update*UI method assigns through a public setter, so reading also runs that
            // setter's save and, for all but DclkMode, UpdateCapability.
            base.UpdateReceiverCardToUIParam();
            UpdateDclkModeUI();
            UpdateNUI();
            UpdateMUI();
            UpdateGclkNumLinesUI();
            UpdateGrayEnhanceUI();
            UpdateLowGrayOptUI();
        }
        /// <summary>刷新能力值</summary>
        /// <param name="vsfreq">指定的场频，默认为-1</param>
        public override void UpdateCapability(float vsfreq = -1f)
        {
            // Frequency falls back to 60 when no FrequencyModel is set, otherwise takes the
            // model's FixedValue. An explicit vsfreq other than -1 overrides both.
            float freq = 60f;
            if (FrequencyModel != null)
            {
                freq = FrequencyModel.FixedValue;
            }
            if (_receiverCard == null)
            {
                return;
            }
            if (vsfreq != -1f)
            {
                freq = vsfreq;
            }

            // The values read below come from the card's CapabilityParam after this call.
            _caculator.UpdateCapability<ModuleChipType>(
                _receiverCard,
                freq,
                false);

            try
            {
                // RefNumPerVs times the frequency, truncated to int: RefNumPerVs 16 at 60 gives
                // 960.
                RefreshRate = (int)((float)_receiverCard.ConstData.CapabilityParam.RefNumPerVs * freq);

                // Register 1 bits 7..0 are recomputed here because they are derived from the
                // calculator's RefNumPerVs.
                SaveSubFieldReg();
                if (DclkClock != null && DclkClock.Value != null)
                {
                    // The GCLK frequency is derived from the DCLK item's value parsed from its
                    // string form. Assigning it also runs SaveGclk.
                    GclkFreq = _caculator.GetGclkFreq(float.Parse(DclkClock.Value.ToString()));
                }
                GrayDepth = (int)_receiverCard.ConstData.CapabilityParam.GrayDepth;

                if(_receiverConstData.CapabilityParam.BrightEfficiency > 0)
                {
                    // Efficiency becomes a percentage with two decimals: 0.8734 is stored as
                    // 87.34. A value of zero or below leaves the previous figure in place.
                    BrightEfficiency = decimal.Parse(Math.Round(_receiverConstData.CapabilityParam.BrightEfficiency* 100d, 2).ToString("f2"));
                }
            }
            catch (DivideByZeroException ex)
            {
                // Only DivideByZeroException is caught. It is logged with its stack trace, and the
                // remaining assignments in the block are skipped.
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "计算参数错误",
                    Content = "Function = UpdateCapability, Exception=" + ex.StackTrace,
                    ErrLevel = ErrLevel.Normal,
                });
            }
            // Control status is refreshed even when the calculation threw, so the error colours
            // follow the latest values.
            SetControlStatus();
        }

        public override void SetControlStatus()
        {
            // While a send is in progress, the red-error state is left unchanged.
            if (CommonConstValue.Instance.IsSending)
            {
                return;
            }
            SetControlRed();
        }

        #region 初始化列表项
        /// <summary>初始化Dclk Mode选择列表项</summary>
        private void InitDclkModeItemList()
        {
            // Keys 1 and 3 are the only edge modes offered. UpdateDclkModeUI matches the card's
            // DriverDclkMode against these keys; any other stored value finds nothing, and the
            // setter ignores the null.
            DclkMode_ItemSourse = new ObservableCollection<KeyAndValue>
            {
                new KeyAndValue{Key=1,Value=1,DispalyName=ModeBase.GetLangStrEx("单沿","chip_SingleEdge") },
                new KeyAndValue{Key=3,Value=3,DispalyName=ModeBase.GetLangStrEx("双沿","chip_DoubleEdge") },
            };
        }


        private void InitMItemList()
        {
            var mItemList = new ObservableCollection<int>();
            // Values 1 to 64, one per code of the six-bit field in register 2 bits 5..0.
            for (int i = 1; i < 65; i++)
            {
                mItemList.Add(i);
            }

            M_ItemSourse = mItemList;
        }
        private void InitNItemList()
        {
            // Values 1 to 4 match the four codes of register 2 bits 7..6.
            N_ItemSourse = new ObservableCollection<int>() { 1, 2, 3, 4 };
        }
       
        private void InitGrayEnhanceItemList()
        {
            // Key 0 turns enhancement off. Keys 1 to 4 are stored as 0 to 3 in register 11 bits
            // 6..5, with bit 4 set.
            GrayEnhance_ItemSourse = new ObservableCollection<KeyAndValue>
            {
                new KeyAndValue{Key=0,Value=0,DispalyName=ModeBase.GetLangStrEx("关闭","Module_close") },
                new KeyAndValue{Key=1,Value=1,DispalyName="1bit" },
                new KeyAndValue{Key=2,Value=2,DispalyName="2bit" },
                new KeyAndValue{Key=3,Value=3,DispalyName="3bit" },
                new KeyAndValue{Key=4,Value=4,DispalyName="4bit" },
            };
        }
        private void InitLowGrayOptItemList()
        {
            // Keys 0 to 3 go unchanged into register 0 bits 11..10. Key + 1 is the sub-field
            // divisor in SaveSubFieldReg, so x2 (key 1) divides by 2.
            LowGrayOpt_ItemSourse = new ObservableCollection<KeyAndValue>
            {
                new KeyAndValue{Key=0,Value=0,DispalyName=ModeBase.GetLangStrEx("关闭","Module_close") },
                new KeyAndValue{Key=1,Value=1,DispalyName="x2" },
                new KeyAndValue{Key=2,Value=2,DispalyName="x3" },
                new KeyAndValue{Key=3,Value=3,DispalyName="x4" },
            };
        }
        #endregion
        #region 刷新UI
        private void UpdateDclkModeUI()
        {
            // Every read and save uses the same guard: no card, no registers, or fewer registers
            // than the card's ChipRegisterGroups length means do nothing.
            if (_receiverCard == null ||
                Registers == null || Registers.Count < _receiverCard.ConstData.ChipRegisterGroups.Length)
            {
                return;
            }

            // The edge mode lives on the card's scan-board info, not in the chip registers.
            int key = _receiverCard.Scanboard02Info.DriverDclkMode;
            DclkMode = DclkMode_ItemSourse.FirstOrDefault(x => x.Key == key);
        }
        private void UpdateNUI()
        {
            if (_receiverCard == null ||
               Registers == null || Registers.Count < _receiverCard.ConstData.ChipRegisterGroups.Length)
            {
                return;
            }
            // The two-bit code indexes the list: code 2 picks N_ItemSourse[2], which is 3.
            N = N_ItemSourse[(int)UIntOperation.GetBitsValue(Registers[2].R, 7, 6)];
        }
        private void UpdateMUI()
        {
            if (_receiverCard == null ||
               Registers == null || Registers.Count < _receiverCard.ConstData.ChipRegisterGroups.Length)
            {
                return;
            }

            // A six-bit code from 0 to 63 maps to M from 1 to 64; code 63 gives 64.
            M = M_ItemSourse[(int)UIntOperation.GetBitsValue(Registers[2].R, 5, 0)];
        }
        private void UpdateGclkNumLinesUI()
        {
            if (_receiverCard == null ||
               Registers == null || Registers.Count < _receiverCard.ConstData.ChipRegisterGroups.Length)
            {
                return;
            }

            // Seven-bit field plus one: a stored 31 gives 32 lines, so the range is 1 to 128.
            GclkNumLines = (int)UIntOperation.GetBitsValue(Registers[1].R, 14, 8) + 1;
        }
        /// <summary>
        /// 高低灰增强界面刷新
        /// </summary>
        private void UpdateGrayEnhanceUI()
        {
            if (_receiverCard == null || 
                Registers == null || Registers.Count < _receiverCard.ConstData.ChipRegisterGroups.Length)
            {
                return;
            }
            // Bit 4 is the enable flag. When it is clear, the off item (key 0) is chosen and bits
            // 6..5 are ignored.
            if (UIntOperation.GetBitsValue(Registers[11].R, 4, 4) == 0)
            {
                GrayEnhance = GrayEnhance_ItemSourse.FirstOrDefault(x => x.Key == 0);
                return;
            }
            uint gryaEnhanceKey = UIntOperation.GetBitsValue(Registers[11].R, 6, 5);
            // The stored code is one less than the key: bits 6..5 equal to 2 select key 3 (3bit).
            GrayEnhance = GrayEnhance_ItemSourse.FirstOrDefault(x => x.Key == (gryaEnhanceKey + 1));
        }
        /// <summary>
        /// 刷新灰度增强界面
        /// </summary>
        private void UpdateLowGrayOptUI()
        {
            if (_receiverCard == null ||
                Registers == null || Registers.Count < _receiverCard.ConstData.ChipRegisterGroups.Length)
            {
                return;
            }
            uint lowGrayOptKey = UIntOperation.GetBitsValue(Registers[0].R, (byte)11, (byte)10);
            // The uint code is compared with the int keys directly, so codes 0 to 3 select the
            // matching item.
            LowGrayOpt = LowGrayOpt_ItemSourse.FirstOrDefault(x => x.Key == lowGrayOptKey);
        }
        #endregion
        #region 保存UI数据到接收卡
        private void SaveDclkMode()
        {
            if (_receiverCard == null ||
                Registers == null || Registers.Count < _receiverCard.ConstData.ChipRegisterGroups.Length ||
                DclkMode == null)
            {
                return;
            }
            _receiverCard.Scanboard02Info.DriverDclkMode = (byte)DclkMode.Key;
        }
        private void SaveN()
        {
            if (_receiverCard == null ||
                Registers == null ||
                Registers.Count < _receiverCard.ConstData.ChipRegisterGroups.Length)
            {
                return;
            }
            // Each value is written twice, to the local register list and to the card's registers,
            // so both stay in step. N = 4 stores 3.
            WriteRegisterHelper.WriteRegister(Registers, RGBType.All, 2, 7, 6, (uint)(N - 1));
            WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.All, 2, 7, 6, (uint)(N - 1));
        }
        private void SaveM()
        {
            if (_receiverCard == null ||
                Registers == null ||
                Registers.Count < _receiverCard.ConstData.ChipRegisterGroups.Length)
            {
                return;
            }
            // M - 1 fills six bits: M = 64 stores 63.
            WriteRegisterHelper.WriteRegister(Registers, RGBType.All, 2, 5, 0, (uint)(M - 1));
            WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.All, 2, 5, 0, (uint)(M - 1));
        }
        /// <summary>保存GCLK时钟频率使用的过采样行数</summary>
        private void SaveGclkNumLines()
        {
            if (_receiverCard == null ||
                Registers == null ||
                Registers.Count < _receiverCard.ConstData.ChipRegisterGroups.Length)
            {
                return;
            }
            // The default of 32 lines stores 31 here.
            WriteRegisterHelper.WriteRegister(Registers, RGBType.All, 1, 14, 8, (uint)(GclkNumLines - 1));
            WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.All, 1, 14, 8, (uint)(GclkNumLines - 1));
        }
        /// <summary>
        /// 保存UI高低增强选择值到接收卡
        /// </summary>
        private void SaveGrayEnhance()
        {
            if (_receiverCard == null || 
                Registers == null || Registers.Count < _receiverCard.ConstData.ChipRegisterGroups.Length)
            {
                return;
            }
            // Key 0 clears only the enable bit; bits 6..5 keep whatever code they held.
            if (GrayEnhance.Key == 0)
            {
                WriteRegisterHelper.WriteRegister(Registers, RGBType.All, 11, 4, 4, 0);
                WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.All, 11, 4, 4, 0);
            }
            else
            {
                WriteRegisterHelper.WriteRegister(Registers, RGBType.All, 11, 4, 4, 1);///代表Ehanace0自动增强二进制数加1开启
                WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.All, 11, 4, 4, 1);
                // Key 3 stores 2 in bits 6..5, matching the +1 in UpdateGrayEnhanceUI.
                WriteRegisterHelper.WriteRegister(Registers, RGBType.All, 11, 6, 5, (uint)(GrayEnhance.Key - 1));
                WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.All, 11, 6, 5, (uint)(GrayEnhance.Key - 1));
            }
        }
        /// <summary>
        /// 保存UI灰度增强选择值到接收卡
        /// </summary>
        private void SaveLowGrayOpt()
        {
            if (Registers == null ||
                _receiverCard == null ||
                LowGrayOpt == null)
            {
                return;
            }
            // Unlike the other savers, this one does not check the register count.
            WriteRegisterHelper.WriteRegister(Registers, RGBType.All, 00, 11, 10, (uint)LowGrayOpt.Key);
            WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.All, 00, 11, 10, (uint)LowGrayOpt.Key);
        }

        /// <summary>保存帧周期分割因子，即将一帧分割为多个子帧，在每个子帧中显示灰度</summary>

        private void SaveSubFieldReg()
        {
            if (Registers == null ||
                _receiverCard == null ||
                LowGrayOpt == null)
            {
                return;
            }
            // The divisor is LowGrayOpt.Key + 1, so off (key 0) divides by 1.
            uint divide = (uint)(LowGrayOpt.Key + 1);
            // 行周期(RefNumPerVs) = 所有扫描线的总计数
            uint refnum = (uint)_caculator.GetRefNumPerVs(_receiverCard);
            // 式子中去除"RefNumPerVs / Divide / 扫描线个数(ScanLine)"中的"/扫描线个数(ScanLine)"，是因为扫描线个数无法在此获取
            uint value = refnum / divide - 1;

            // Worked example: refnum 64 with x2 selected gives 64 / 2 - 1 = 31 in register 1 bits
            // 7..0. SetControlRed flags the GCLK text whenever this field reads below 31.
            WriteRegisterHelper.WriteRegister(Registers, RGBType.All, 1, 7, 0, value);
            WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.All, 1, 7, 0, value);
        }
        private void SaveGclk()
        {
            if (_receiverCard == null || DclkClock == null)
            {
                return;
            }

            // GclkUnitCycle takes the DCLK item's key, the same key SetControlRed divides 125 by
            // to get the DCLK frequency.
            _receiverCard.ConstData.CapabilityParam.GclkUnitCycle = (uint)DclkClock.Key;
            // Uses the backing field, so the value just assigned by the GclkFreq setter is the one
            // stored.
            _receiverCard.ConstData.CapabilityParam.TargetGclk = this._gclkFreq;
        }
        #endregion
        #endregion
        public override void SetControlRed()
        {
            // Controls are looked up by name in the frequency group on every call. Any that are
            // not found are skipped below.
            var nControl = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("N", FreqyencyGroupEnum.FreqyencyGroupEnum_37) as Nova.SampleFrameWork.UI.Wpf.Controls.NovaComboBox;
            var mControl = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("M", FreqyencyGroupEnum.FreqyencyGroupEnum_37) as Nova.SampleFrameWork.UI.Wpf.Controls.NovaComboBox;
            var effTextBlock = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("BrightEfficiency", FreqyencyGroupEnum.FreqyencyGroupEnum_37) as Nova.SampleFrameWork.UI.Wpf.Controls.NovaTextBlock;
            var gclkTextBlock = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("GclkFreq", FreqyencyGroupEnum.FreqyencyGroupEnum_37) as Nova.SampleFrameWork.UI.Wpf.Controls.NovaTextBlock;
            var dclkCombo = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("DclkClock", FreqyencyGroupEnum.FreqyencyGroupEnum_37) as Nova.SampleFrameWork.UI.Wpf.Controls.NovaComboBox;
            if (dclkCombo !=null && DclkClock!=null && FrequencyModel != null)
            {
                // The DCLK frequency is 125 divided by the item key, so key 5 gives 25. It is
                // flagged when it falls below the calculator's minimum for the model's fixed
                // frequency or below 4.
                float dclkValue = 125f / DclkClock.Key;
                double minDclk = _caculator.GetDclkFreMin(FrequencyModel.FixedValue);
                dclkCombo.IsError = dclkValue < minDclk || dclkValue < 4f;
            }
            // Efficiency is a percentage, so anything above 100 is flagged.
            if (effTextBlock != null)
            {
                //红色显示
                effTextBlock.IsError = BrightEfficiency > 100;
                RaisePropertyChanged("BrightEfficiency");
            }
            if (gclkTextBlock != null && Registers != null)
            {
                // GCLK is flagged outside 4 to 200, or when register 1 bits 7..0, written by
                // SaveSubFieldReg, hold less than 31.
                gclkTextBlock.IsError = (GclkFreq > 200 || GclkFreq < 4) ||
                    UIntOperation.GetBitsValue(Registers[1].R, 7, 0) < 31;//PWM分辨率
            }
        }
        public void Update(Nova.DMLayer.Object.ScanBoard.ReceiverCard receiver, AddFrequencyModel model)
        {
            // The chip comes from the global selection rather than from a parameter.
            Chip = ChipCommon.ConstValue.NowSelectChipCommon;
            FrequencyModel = model;

            // 初始化时，执行一次参数获取
            UpdateReceiverCardToUIParam();
            UpdateCapability();
        }
        /// <summary>
        /// 更新控件为当前语言
        /// </summary>
        public override void UpdateLanguage()
        {
            // Each list is rebuilt so its display names use the new language. The selection is
            // then found again by key through the backing field, bypassing the setters, so nothing
            // is saved or recalculated.
            if (_dclkMode != null)
            {
                InitDclkModeItemList();
                _dclkMode = DclkMode_ItemSourse.FirstOrDefault(x => x.Key == _dclkMode.Key);
                RaisePropertyChanged("DclkMode");
            }
            if (_grayEnhance != null)
            {
                InitGrayEnhanceItemList();
                _grayEnhance = GrayEnhance_ItemSourse.FirstOrDefault(x => x.Key == _grayEnhance.Key);
                RaisePropertyChanged("GrayEnhance");
            }
            if (_lowGrayOpt != null)
            {
                InitLowGrayOptItemList();
                _lowGrayOpt = LowGrayOpt_ItemSourse.FirstOrDefault(x => x.Key == _lowGrayOpt.Key);
                RaisePropertyChanged("LowGrayOpt");
            }
        }
        public override void RegisterUpdateCapability(float vsfreq = -1)
        {
            // Proceeds only when the card and its module info exist, a model is set, vsfreq equals
            // the model's fixed frequency, and no send is in progress. Any other frequency is
            // ignored.
            if(!(_receiverCard != null &&
                _receiverCard.ConstData.CabinetConstructionInfo != null &&
                _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos != null &&
                FrequencyModel != null && vsfreq == FrequencyModel.FixedValue) || CommonConstValue.Instance.IsSending)
            {
                return;
            }
            // The card's selected chip index must fall within its chip list.
            if (!(_receiverCard.ChipList != null
                && _receiverCard.SelectChipModelIndex >= 0 && _receiverCard.SelectChipModelIndex < _receiverCard.ChipList.Count))
            {
                return;
            }
            var selected = _receiverCard.ChipList?[_receiverCard.SelectChipModelIndex] as IChipCommon;
            var chip = Chip as IChipCommon;
            // Only a card whose selected chip has the same ModeName as this instance's chip goes
            // on; a null Chip stops here.
            if (!(selected != null && chip != null && selected.ModeName == chip.ModeName))
            {
                return;
            }
            // Registers are synced before the refresh. UpdateCapability is called without vsfreq,
            // so it uses the model's FixedValue, which equals vsfreq at this point.
            SyncRegisterData();
            UpdateCapability();
        }
    }
}
