/*
 * Backs a register-editing panel for the ICND2169_ND driver chip, where each bindable property
 * maps a UI value onto a bit range of one register, chosen by index and channel (R, G, B, V or
 * combined). Setters store the value, hand a UCPropertyNotifyModel list to the UCPropertyNotify
 * callback for the owner to write, and raise PropertyChanged. SetUCPropertyValue decodes a
 * Register back through the same setters, so reading also re-sends changed bits; energy-mode
 * selections are the exception, held back by a flag. RegisterList must be supplied through Init
 * first. Commands push register groups and fixed packets to the scan board, or restore defaults
 * while keeping timing parameters.
 */
using Chip_ICND2169_ND_Pro.SupportFrequency;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Log;
using Common.Params;
using Controls.MessageBox;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LangStrResource;
using Newtonsoft.Json;
using Nova.DMLayer.Object.ChipCommonData;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.XxController;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.PDLayer.Plugins.ChipsLoader;
using ProtocalLibComomon;
using ScanBoardAccessor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using ThirdGenProtocolLib;
using static Common.Log.LogHelper;
using CommonConstValue = Nova.DMLayer.Object.CommonConstValue;

namespace Chip_ICND2169_ND_Pro.ViewModel
{
    /// <summary>
    /// Implements both register-to-UI decoding and UI-to-register notification, plus the gain
    /// interface used to read and write the three current gains and the gain step table; panels
    /// listed in ListTransfer receive copies of some shared settings.
    /// </summary>
    public class UC_ICND2169_ND_ExtendViewModel : ViewModelBase, IUCPropertyNotify, IChipCurrentGain
    {
        /// <summary>
        /// Register snapshot the panel decodes; list positions are used as zero-based register
        /// numbers (entry 5 gives the coupling cap, entries 13, 20 and 26 feed the energy-mode and
        /// slow-open lookups), so those lookups act only when the list is long enough.
        /// </summary>
        public List<Register> RegisterList { get; set; }
        /// <summary>
        /// Receives each batch of bit writes; when null, setters only update local state and the
        /// UI. Each model carries an Index, an RGBType, a StartBitIndex/EndBitIndex pair with the
        /// higher bit first, and the value for that range.
        /// </summary>
        public Action<List<UCPropertyNotifyModel>> UCPropertyNotify { get; set; }
        /// <summary>
        /// Other panels whose UC_Resister.DataContext must be this view model type;
        /// SetUCPropertyValue copies the error-gain sync flag, the error gains and the failed-LED
        /// flag into each of them.
        /// </summary>
        public List<RegisterModel> ListTransfer { get; set; }

        /// <summary>
        /// Captured once at construction; the error-gain setters write their byte into its
        /// ChipRegisterGroups[2..4].VRed as well as notifying.
        /// </summary>
        private readonly ReceiverCard _receiverCard = CommonConstValue.Instance.ReceiverCardInstance;
        /// <summary>
        /// Used by BtnSettingConfig to send bad-point register data.
        /// </summary>
        private readonly GetBadPointHelper _getBadPointHelper = new GetBadPointHelper();

        // 电流档位
        [JsonIgnore]
        private CurrentGainStepInfo _currentGainStepInfo2;
        /// <summary>
        /// Gain step table built in the constructor; GetGainStepInfo returns the backing field.
        /// </summary>
        public CurrentGainStepInfo CurrentGainStepInfo2
        {
            get => _currentGainStepInfo2;
            set
            {
                _currentGainStepInfo2 = value;
                RaisePropertyChanged(() => CurrentGainStepInfo2);
            }
        }

        /// <summary>
        /// Backs SynAdjustEnable: while true, writing any of the three current gains copies it to
        /// the other two.
        /// </summary>
        private bool synAdjustEnable = false;
        /// <summary>
        /// Backs SynAdjustEnableErr, the same linkage for the three error gains.
        /// </summary>
        private bool _synAdjustEnableErr = false;
        /// <summary>
        /// True only while UpdateLanguage runs; it stops the decoding of registers 13 and 26 from
        /// recomputing the energy-mode selections in that window.
        /// </summary>
        private bool isEnableLanguage = false;
        /// <summary>
        /// Raised and lowered by UpdateSavingEnergyMode inside try/finally, so an exception thrown
        /// by a setter cannot leave the energy-mode notifications switched off.
        /// </summary>
        private bool _isUpdatingEnergyModeFromRegister = false; // 标志位：是否正在从寄存器更新UI

        //屏幕速度
        private byte _rShadowEliminationLevel = 0;
        private byte _gShadowEliminationLevel = 0;
        private byte _bShadowEliminationLevel = 0;
        private byte _rShadowEliminationTime = 0;
        private byte _gShadowEliminationTime = 0;
        private byte _bShadowEliminationTime = 0;

        // 高灰均匀度
        private byte _lowAshUniformity = 0;

        // 色彩优化
        private bool _couplingEnhancedMode = false;
        /// <summary>
        /// First-stage coupling values are capped at MaxCoupling on every write.
        /// </summary>
        private byte _rCouplingOptimizationFirst = 0;
        private byte _gCouplingOptimizationFirst = 0;
        private byte _bCouplingOptimizationFirst = 0;

        private byte _rCouplingOptimizationSecond = 0;
        private byte _gCouplingOptimizationSecond = 0;
        private byte _bCouplingOptimizationSecond = 0;

        /// <summary>
        /// Each low-gray color compensation value is split into a two-bit high part in register 9
        /// and a three-bit low part in register 26; these fields keep the parts, not the combined
        /// value.
        /// </summary>
        private byte _rLowAshColorCompensationH = 0;
        private byte _rLowAshColorCompensationL = 0;

        private byte _gLowAshColorCompensationH = 0;
        private byte _gLowAshColorCompensationL = 0;

        private byte _bLowAshColorCompensationH = 0;
        private byte _bLowAshColorCompensationL = 0;

        private bool _rLowAshColorCompensationEnhance = false;
        private bool _gLowAshColorCompensationEnhance = false;
        private bool _bLowAshColorCompensationEnhance = false;

        // 省电模式
        private bool _Lasbsabled = false;
        private bool _RLasbsableEn = false;
        private bool _GLasbsableEn = false;
        private bool _BLasbsableEn = false;

        private byte _RLevelOne = 0;
        private byte _GLevelOne = 0;
        private byte _BLevelOne = 0;
        private byte _RLevelTwo = 0;
        private byte _GLevelTwo = 0;
        private byte _BLevelTwo = 0;
        private byte _RLevelThree = 0;
        private byte _GLevelThree = 0;
        private byte _BLevelThree = 0;

        // 电流调节
        private ushort _rCurrentGain = 0;
        private ushort _gCurrentGain = 0;
        private ushort _bCurrentGain = 0;
        private byte _rCurrentGainErr = 0;
        private byte _gCurrentGainErr = 0;
        private byte _bCurrentGainErr = 0;

        // 斜线暗补
        private byte _rLowGrayFirstLineDarkCompsentionH = 0;
        private byte _rLowGrayFirstLineDarkCompsentionL = 0;

        private byte _gLowGrayFirstLineDarkCompsentionH = 0;
        private byte _gLowGrayFirstLineDarkCompsentionL = 0;

        private byte _bLowGrayFirstLineDarkCompsentionH = 0;
        private byte _bLowGrayFirstLineDarkCompsentionL = 0;

        private byte _rTheFirstLineSlantsDarkCompensationTuning = 0;
        private byte _gTheFirstLineSlantsDarkCompensationTuning = 0;
        private byte _bTheFirstLineSlantsDarkCompensationTuning = 0;

        private byte _rLowGrayFirstLineDarkCompsentionTime = 0;
        private byte _gLowGrayFirstLineDarkCompsentionTime = 0;
        private byte _bLowGrayFirstLineDarkCompsentionTime = 0;

        // 颜色耦合二次优化
        private bool _rCouplingOptimizationSecondEnable = false;
        private bool _gCouplingOptimizationSecondEnable = false;
        private bool _bCouplingOptimizationSecondEnable = false;
        private bool _rCouplingOptimizationSecondEnhace = false;
        private bool _gCouplingOptimizationSecondEnhace = false;
        private bool _bCouplingOptimizationSecondEnhace = false;

        //消除失效灯
        private bool _failureLEDEliminationEn = false;

        // 测试电流
        private bool _testGainEnable = false;

        /// <summary>
        /// Builds the gain table and the option lists before anything binds to them; the language
        /// handler is removed before it is added, so this instance is subscribed at most once.
        /// </summary>
        public UC_ICND2169_ND_ExtendViewModel()
        {
            CurrentGainStepInfo2 = CreateDefineCurrentGainStepInfo2();
            InitializeItemLists();
            ConstValue.SwitchLanguage -= UpdateLanguage;
            ConstValue.SwitchLanguage += UpdateLanguage;
        }

        /// <summary>
        /// Runs ClearReferences when the object is finalized, dropping the callbacks and detaching
        /// from the language event.
        /// </summary>
        ~UC_ICND2169_ND_ExtendViewModel()
        {
            ClearReferences();
        }

        /// <summary>
        /// Fills the slow-open, energy-mode, display-mode and knee-voltage option lists that the
        /// selection properties index into.
        /// </summary>
        private void InitializeItemLists()
        {
            InitSlowOpenItemList();
            InitBlackScreenModeList();
            InitDisplayModeList();
            InitKneeVoltageItemList();
        }

        public byte RShadowEliminationLevel
        {
            get => _rShadowEliminationLevel;
            // Inverted storage: level 10 writes 21 into bits 4 to 0 of register 21, and case 21 of
            // SetUCPropertyValue turns 21 back into 10.
            set => SetRGBRegisterProperty(ref _rShadowEliminationLevel, value, 21, RGBType.R, 4, 0, (byte)(31 - value),
                nameof(RShadowEliminationLevel));
        }

        public byte GShadowEliminationLevel
        {
            get => _gShadowEliminationLevel;
            set => SetRGBRegisterProperty(ref _gShadowEliminationLevel, value, 21, RGBType.G, 4, 0, (byte)(31 - value),
                nameof(GShadowEliminationLevel));
        }

        public byte BShadowEliminationLevel
        {
            get => _bShadowEliminationLevel;
            set => SetRGBRegisterProperty(ref _bShadowEliminationLevel, value, 21, RGBType.B, 4, 0, (byte)(31 - value),
                nameof(BShadowEliminationLevel));
        }

        public byte RShadowEliminationTime
        {
            get => _rShadowEliminationTime;
            // Written unchanged into the five-bit field 4 to 0 of register 7 for this channel.
            set => SetRGBRegisterProperty(ref _rShadowEliminationTime, value, 7, RGBType.R, 4, 0, value,
                nameof(RShadowEliminationTime));
        }

        public byte GShadowEliminationTime
        {
            get => _gShadowEliminationTime;
            set => SetRGBRegisterProperty(ref _gShadowEliminationTime, value, 7, RGBType.G, 4, 0, value,
                nameof(GShadowEliminationTime));
        }

        public byte BShadowEliminationTime
        {
            get => _bShadowEliminationTime;
            set => SetRGBRegisterProperty(ref _bShadowEliminationTime, value, 7, RGBType.B, 4, 0, value,
                nameof(BShadowEliminationTime));
        }

        public byte LowAshUniformity
        {
            get => _lowAshUniformity;
            set
            {
                // Index 0 to 3 is doubled into bits 7 to 5 of register 10 (3 becomes 6) and index
                // 4 becomes 7; case 10 decodes 7 as 4 and halves anything else, so a field of 5
                // reads back as 2.
                if (_lowAshUniformity == value) return;
                _lowAshUniformity = value;
                NotifyRegisterUpdate(10, RGBType.RGB, 7, 5, value != 4 ? (byte)(value * 2) : (byte)7);
                RaisePropertyChanged(() => LowAshUniformity);
            }
        }

        public bool CouplingEnhancedMode
        {
            get => _couplingEnhancedMode;
            set
            {
                if (_couplingEnhancedMode == value) return;
                _couplingEnhancedMode = value;
                // One bit shared by all channels (bit 6 of register 23); case 23 reads it from the
                // R part.
                NotifyRegisterUpdate(23, RGBType.RGB, 6, 6, (byte)(value ? 1 : 0));
                RaisePropertyChanged(() => CouplingEnhancedMode);
            }
        }

        public byte RCouplingOptimizationFirst
        {
            get => _rCouplingOptimizationFirst;
            set
            {
                // Caps at the live MaxCoupling, which re-reads register 5 on each access; there is
                // no equality check here, so every assignment sends a notification, even when it
                // repeats the same value.
                value = value > MaxCoupling ? (byte)MaxCoupling : value;
                _rCouplingOptimizationFirst = value;
                NotifyRegisterUpdate(6, RGBType.R, 7, 0, value);
                RaisePropertyChanged(() => RCouplingOptimizationFirst);
            }
        }

        public byte GCouplingOptimizationFirst
        {
            get => _gCouplingOptimizationFirst;
            set
            {
                value = value > MaxCoupling ? (byte)MaxCoupling : value;
                _gCouplingOptimizationFirst = value;
                NotifyRegisterUpdate(6, RGBType.G, 7, 0, value);
                RaisePropertyChanged(() => GCouplingOptimizationFirst);
            }
        }

        public byte BCouplingOptimizationFirst
        {
            get => _bCouplingOptimizationFirst;
            set
            {
                value = value > MaxCoupling ? (byte)MaxCoupling : value;
                _bCouplingOptimizationFirst = value;
                NotifyRegisterUpdate(6, RGBType.B, 7, 0, value);
                RaisePropertyChanged(() => BCouplingOptimizationFirst);
            }
        }

        public byte RCouplingOptimizationSecond
        {
            get => _rCouplingOptimizationSecond;
            set => SetRGBRegisterProperty(ref _rCouplingOptimizationSecond, value, 23, RGBType.R, 4, 0, value,
                nameof(RCouplingOptimizationSecond));
        }

        public byte GCouplingOptimizationSecond
        {
            get => _gCouplingOptimizationSecond;
            set => SetRGBRegisterProperty(ref _gCouplingOptimizationSecond, value, 23, RGBType.G, 4, 0, value,
                nameof(GCouplingOptimizationSecond));
        }

        public byte BCouplingOptimizationSecond
        {
            get => _bCouplingOptimizationSecond;
            set => SetRGBRegisterProperty(ref _bCouplingOptimizationSecond, value, 23, RGBType.B, 4, 0, value,
                nameof(BCouplingOptimizationSecond));
        }

        public byte RLowAshColorCompensation
        {
            // Recombines the two parts: high 2 and low 5 give 2 << 3 | 5 = 21.
            get => (byte)(RLowAshColorCompensationH << 3 | RLowAshColorCompensationL);
            set
            {
                // Masks to five bits and splits: 21 (10101 in binary) gives high 2 and low 5, each
                // written through its own private setter, so one change can send two
                // notifications.
                byte masked = (byte)(value & 31);
                RLowAshColorCompensationH = (byte)(masked >> 3 & 3);
                RLowAshColorCompensationL = (byte)(masked & 7);
                RaisePropertyChanged(() => RLowAshColorCompensation);
            }
        }

        public byte GLowAshColorCompensation
        {
            get => (byte)(GLowAshColorCompensationH << 3 | GLowAshColorCompensationL);
            set
            {
                byte masked = (byte)(value & 31);
                GLowAshColorCompensationH = (byte)(masked >> 3 & 3);
                GLowAshColorCompensationL = (byte)(masked & 7);
                RaisePropertyChanged(() => GLowAshColorCompensation);
            }
        }

        public byte BLowAshColorCompensation
        {
            get => (byte)(BLowAshColorCompensationH << 3 | BLowAshColorCompensationL);
            set
            {
                byte masked = (byte)(value & 31);
                BLowAshColorCompensationH = (byte)(masked >> 3 & 3);
                BLowAshColorCompensationL = (byte)(masked & 7);
                RaisePropertyChanged(() => BLowAshColorCompensation);
            }
        }

        private byte RLowAshColorCompensationH
        {
            get => _rLowAshColorCompensationH;
            // The high part goes to bits 5 to 4 of register 9, masked to two bits; this private
            // setter raises PropertyChanged under its own name, while the public wrapper raises it
            // for the combined value.
            set => SetRGBRegisterProperty(ref _rLowAshColorCompensationH, value, 9, RGBType.R, 5, 4, (byte)(value & 3),
                nameof(RLowAshColorCompensationH));
        }

        private byte RLowAshColorCompensationL
        {
            get => _rLowAshColorCompensationL;
            // The low part goes to bits 3 to 1 of register 26, masked to three bits.
            set => SetRGBRegisterProperty(ref _rLowAshColorCompensationL, value, 26, RGBType.R, 3, 1, (byte)(value & 7),
                nameof(RLowAshColorCompensationL));
        }

        private byte GLowAshColorCompensationH
        {
            get => _gLowAshColorCompensationH;
            set => SetRGBRegisterProperty(ref _gLowAshColorCompensationH, value, 9, RGBType.G, 5, 4, (byte)(value & 3),
                nameof(GLowAshColorCompensationH));
        }

        private byte GLowAshColorCompensationL
        {
            get => _gLowAshColorCompensationL;
            set => SetRGBRegisterProperty(ref _gLowAshColorCompensationL, value, 26, RGBType.G, 3, 1, (byte)(value & 7),
                nameof(GLowAshColorCompensationL));
        }

        private byte BLowAshColorCompensationH
        {
            get => _bLowAshColorCompensationH;
            set => SetRGBRegisterProperty(ref _bLowAshColorCompensationH, value, 9, RGBType.B, 5, 4, (byte)(value & 3),
                nameof(BLowAshColorCompensationH));
        }

        private byte BLowAshColorCompensationL
        {
            get => _bLowAshColorCompensationL;
            set => SetRGBRegisterProperty(ref _bLowAshColorCompensationL, value, 26, RGBType.B, 3, 1, (byte)(value & 7),
                nameof(BLowAshColorCompensationL));
        }

        public bool RLowAshColorCompensationEnhance
        {
            get => _rLowAshColorCompensationEnhance;
            // Like the G and B variants, this setter targets a single channel.
            set => SetRGBRegisterProperty(ref _rLowAshColorCompensationEnhance, value, 27, RGBType.R, 3, 3,
                (byte)(value ? 1 : 0), nameof(RLowAshColorCompensationEnhance));
        }

        public bool GLowAshColorCompensationEnhance
        {
            get => _gLowAshColorCompensationEnhance;
            set => SetRGBRegisterProperty(ref _gLowAshColorCompensationEnhance, value, 27, RGBType.G, 3, 3,
                (byte)(value ? 1 : 0), nameof(GLowAshColorCompensationEnhance));
        }

        public bool BLowAshColorCompensationEnhance
        {
            get => _bLowAshColorCompensationEnhance;
            set => SetRGBRegisterProperty(ref _bLowAshColorCompensationEnhance, value, 27, RGBType.B, 3, 3,
                (byte)(value ? 1 : 0), nameof(BLowAshColorCompensationEnhance));
        }

        public bool Lasbsabled
        {
            get => _Lasbsabled;
            // Shared switch at bit 4 of register 32; case 32 reads it from the R part.
            set => SetRGBRegisterProperty(ref _Lasbsabled, value, 32, RGBType.RGB, 4, 4, (byte)(value ? 1 : 0),
                nameof(Lasbsabled));
        }

        public bool RLasbsableEn
        {
            get => _RLasbsableEn;
            // Per-channel enable at bit 7 of register 32.
            set => SetRGBRegisterProperty(ref _RLasbsableEn, value, 32, RGBType.R, 7, 7, (byte)(value ? 1 : 0),
                nameof(RLasbsableEn));
        }

        public bool GLasbsableEn
        {
            get => _GLasbsableEn;
            set => SetRGBRegisterProperty(ref _GLasbsableEn, value, 32, RGBType.G, 7, 7, (byte)(value ? 1 : 0),
                nameof(GLasbsableEn));
        }

        public bool BLasbsableEn
        {
            get => _BLasbsableEn;
            set => SetRGBRegisterProperty(ref _BLasbsableEn, value, 32, RGBType.B, 7, 7, (byte)(value ? 1 : 0),
                nameof(BLasbsableEn));
        }

        public byte RLevelOne
        {
            get => _RLevelOne;
            // Level one uses bits 3 to 0 of register 31, level two bits 7 to 4 of the same
            // register, and level three bits 3 to 0 of register 32; the value is passed without
            // masking.
            set => SetRGBRegisterProperty(ref _RLevelOne, value, 31, RGBType.R, 3, 0, value, nameof(RLevelOne));
        }

        public byte GLevelOne
        {
            get => _GLevelOne;
            set => SetRGBRegisterProperty(ref _GLevelOne, value, 31, RGBType.G, 3, 0, value, nameof(GLevelOne));
        }

        public byte BLevelOne
        {
            get => _BLevelOne;
            set => SetRGBRegisterProperty(ref _BLevelOne, value, 31, RGBType.B, 3, 0, value, nameof(BLevelOne));
        }

        public byte RLevelTwo
        {
            get => _RLevelTwo;
            set => SetRGBRegisterProperty(ref _RLevelTwo, value, 31, RGBType.R, 7, 4, value, nameof(RLevelTwo));
        }

        public byte GLevelTwo
        {
            get => _GLevelTwo;
            set => SetRGBRegisterProperty(ref _GLevelTwo, value, 31, RGBType.G, 7, 4, value, nameof(GLevelTwo));
        }

        public byte BLevelTwo
        {
            get => _BLevelTwo;
            set => SetRGBRegisterProperty(ref _BLevelTwo, value, 31, RGBType.B, 7, 4, value, nameof(BLevelTwo));
        }

        public byte RLevelThree
        {
            get => _RLevelThree;
            set => SetRGBRegisterProperty(ref _RLevelThree, value, 32, RGBType.R, 3, 0, value, nameof(RLevelThree));
        }

        public byte GLevelThree
        {
            get => _GLevelThree;
            set => SetRGBRegisterProperty(ref _GLevelThree, value, 32, RGBType.G, 3, 0, value, nameof(GLevelThree));
        }

        public byte BLevelThree
        {
            get => _BLevelThree;
            set => SetRGBRegisterProperty(ref _BLevelThree, value, 32, RGBType.B, 3, 0, value, nameof(BLevelThree));
        }

        public ushort RCurrentGain
        {
            get => _rCurrentGain;
            set
            {
                // This equality check is what ends the synchronised chain further down.
                if (_rCurrentGain == value) return;
                _rCurrentGain = value;
                // Converted to the register byte: gain 0 writes 42, 85 writes 127, 86 writes 170
                // and 171 writes 255, so the byte cast keeps gains 0 to 171 intact.
                NotifyRegisterUpdate(19, RGBType.R, 7, 0, (byte)CurrentGainToRegValue(value));
                RaisePropertyChanged(() => RCurrentGain);
                // The current readout depends on both the gain and the adjustment mode, so it is
                // recomputed after every gain change.
                RefreshInternalResistanceCurrentDisplay();
                // With sync on, R = 50 sets G = 50, whose setter sets R (already 50, so it returns
                // at once) and B = 50; B's setter then finds R and G already equal and stops.
                if (SynAdjustEnable)
                {
                    GCurrentGain = value;
                    BCurrentGain = value;
                }
            }
        }

        public ushort GCurrentGain
        {
            get => _gCurrentGain;
            set
            {
                if (_gCurrentGain == value) return;
                _gCurrentGain = value;
                NotifyRegisterUpdate(19, RGBType.G, 7, 0, (byte)CurrentGainToRegValue(value));
                RaisePropertyChanged(() => GCurrentGain);
                RefreshInternalResistanceCurrentDisplay();
                if (SynAdjustEnable)
                {
                    RCurrentGain = value;
                    BCurrentGain = value;
                }
            }
        }

        public ushort BCurrentGain
        {
            get => _bCurrentGain;
            set
            {
                if (_bCurrentGain == value) return;
                _bCurrentGain = value;
                NotifyRegisterUpdate(19, RGBType.B, 7, 0, (byte)CurrentGainToRegValue(value));
                RaisePropertyChanged(() => BCurrentGain);
                RefreshInternalResistanceCurrentDisplay();
                if (SynAdjustEnable)
                {
                    RCurrentGain = value;
                    GCurrentGain = value;
                }
            }
        }

        public bool SynAdjustEnable
        {
            get => synAdjustEnable;
            // Stored in bit 0 of register 0's V part; turning it on does not align the three gains
            // by itself, it only links later changes.
            set => SetRGBRegisterProperty(ref synAdjustEnable, value, 0, RGBType.V, 0, 0, (byte)(value ? 1 : 0),
                nameof(SynAdjustEnable));
        }

        public byte RCurrentGainErr
        {
            get => _rCurrentGainErr;
            set
            {
                if (_rCurrentGainErr == value) return;
                _rCurrentGainErr = value;
                // Register 2's V byte holds the R error gain; register 3 holds G and register 4
                // holds B.
                NotifyRegisterUpdate(2, RGBType.V, 7, 0, value);
                // Writes the same byte into the shared receiver card's register group, so its
                // cached V value matches what was notified.
                _receiverCard.ConstData.ChipRegisterGroups[2].VRed =
                    _receiverCard.ConstData.ChipRegisterGroups[2].VRed.SetBitsValue(7, 0, value);
                RaisePropertyChanged(() => RCurrentGainErr);
                // Propagation ends on the same equality checks as the current-gain chain.
                if (SynAdjustEnableErr) SyncErrorGains(value);
            }
        }

        public byte GCurrentGainErr
        {
            get => _gCurrentGainErr;
            set
            {
                if (_gCurrentGainErr == value) return;
                _gCurrentGainErr = value;
                NotifyRegisterUpdate(3, RGBType.V, 7, 0, value);
                _receiverCard.ConstData.ChipRegisterGroups[3].VRed =
                    _receiverCard.ConstData.ChipRegisterGroups[3].VRed.SetBitsValue(7, 0, value);
                RaisePropertyChanged(() => GCurrentGainErr);
                if (SynAdjustEnableErr) SyncErrorGains(value);
            }
        }

        public byte BCurrentGainErr
        {
            get => _bCurrentGainErr;
            set
            {
                if (_bCurrentGainErr == value) return;
                _bCurrentGainErr = value;
                NotifyRegisterUpdate(4, RGBType.V, 7, 0, value);
                _receiverCard.ConstData.ChipRegisterGroups[4].VRed =
                    _receiverCard.ConstData.ChipRegisterGroups[4].VRed.SetBitsValue(7, 0, value);
                RaisePropertyChanged(() => BCurrentGainErr);
                if (SynAdjustEnableErr) SyncErrorGains(value);
            }
        }

        public bool SynAdjustEnableErr
        {
            get => _synAdjustEnableErr;
            // Bit 1 of register 0's V part.
            set => SetRGBRegisterProperty(ref _synAdjustEnableErr, value, 0, RGBType.V, 1, 1, (byte)(value ? 1 : 0),
                nameof(SynAdjustEnableErr));
        }

        /// <summary>
        /// Assigns all three error gains; the setter that started the call already holds the value,
        /// so only the other two change and the recursion stops after one level.
        /// </summary>
        private void SyncErrorGains(byte value)
        {
            RCurrentGainErr = value;
            GCurrentGainErr = value;
            BCurrentGainErr = value;
        }

        public DefaultGain GetDefaultGain()
        {
            // 108 for each channel, which CurrentGainToRegValue turns into register byte 192.
            return new DefaultGain { RLevel = 108, GLevel = 108, BLevel = 108 };
        }

        public byte RLowGrayFirstLineDarkCompsention
        {
            // Same packing as the low-gray color compensation: high 1 and low 5 give 13.
            get => (byte)(RLowGrayFirstLineDarkCompsentionH << 3 | RLowGrayFirstLineDarkCompsentionL);
            set
            {
                // Splits without masking: the high field keeps value >> 3, while its setter sends
                // only the two low bits of that to register 17; 13 gives high 1 and low 5.
                RLowGrayFirstLineDarkCompsentionH = (byte)(value >> 3);
                RLowGrayFirstLineDarkCompsentionL = (byte)(value & 7);
                RaisePropertyChanged(() => RLowGrayFirstLineDarkCompsention);
            }
        }

        public byte GLowGrayFirstLineDarkCompsention
        {
            get => (byte)(GLowGrayFirstLineDarkCompsentionH << 3 | GLowGrayFirstLineDarkCompsentionL);
            set
            {
                GLowGrayFirstLineDarkCompsentionH = (byte)(value >> 3);
                GLowGrayFirstLineDarkCompsentionL = (byte)(value & 7);
                RaisePropertyChanged(() => GLowGrayFirstLineDarkCompsention);
            }
        }

        public byte BLowGrayFirstLineDarkCompsention
        {
            get => (byte)(BLowGrayFirstLineDarkCompsentionH << 3 | BLowGrayFirstLineDarkCompsentionL);
            set
            {
                BLowGrayFirstLineDarkCompsentionH = (byte)(value >> 3);
                BLowGrayFirstLineDarkCompsentionL = (byte)(value & 7);
                RaisePropertyChanged(() => BLowGrayFirstLineDarkCompsention);
            }
        }

        private byte RLowGrayFirstLineDarkCompsentionH
        {
            get => _rLowGrayFirstLineDarkCompsentionH;
            // The high part goes to bits 5 to 4 of register 17.
            set => SetRGBRegisterProperty(ref _rLowGrayFirstLineDarkCompsentionH, value, 17, RGBType.R, 5, 4,
                (byte)(value & 3), nameof(RLowGrayFirstLineDarkCompsentionH));
        }

        private byte RLowGrayFirstLineDarkCompsentionL
        {
            get => _rLowGrayFirstLineDarkCompsentionL;
            // The low part goes to bits 7 to 5 of register 18, which also holds the slant tuning
            // value at bits 4 to 3.
            set => SetRGBRegisterProperty(ref _rLowGrayFirstLineDarkCompsentionL, value, 18, RGBType.R, 7, 5,
                (byte)(value & 7), nameof(RLowGrayFirstLineDarkCompsentionL));
        }

        private byte GLowGrayFirstLineDarkCompsentionH
        {
            get => _gLowGrayFirstLineDarkCompsentionH;
            set => SetRGBRegisterProperty(ref _gLowGrayFirstLineDarkCompsentionH, value, 17, RGBType.G, 5, 4,
                (byte)(value & 3), nameof(GLowGrayFirstLineDarkCompsentionH));
        }

        private byte GLowGrayFirstLineDarkCompsentionL
        {
            get => _gLowGrayFirstLineDarkCompsentionL;
            set => SetRGBRegisterProperty(ref _gLowGrayFirstLineDarkCompsentionL, value, 18, RGBType.G, 7, 5,
                (byte)(value & 7), nameof(GLowGrayFirstLineDarkCompsentionL));
        }

        private byte BLowGrayFirstLineDarkCompsentionH
        {
            get => _bLowGrayFirstLineDarkCompsentionH;
            set => SetRGBRegisterProperty(ref _bLowGrayFirstLineDarkCompsentionH, value, 17, RGBType.B, 5, 4,
                (byte)(value & 3), nameof(BLowGrayFirstLineDarkCompsentionH));
        }

        private byte BLowGrayFirstLineDarkCompsentionL
        {
            get => _bLowGrayFirstLineDarkCompsentionL;
            set => SetRGBRegisterProperty(ref _bLowGrayFirstLineDarkCompsentionL, value, 18, RGBType.B, 7, 5,
                (byte)(value & 7), nameof(BLowGrayFirstLineDarkCompsentionL));
        }

        public byte RLowGrayFirstLineDarkCompsentionTime
        {
            get => _rLowGrayFirstLineDarkCompsentionTime;
            // Five-bit field 4 to 0 of register 8 for this channel.
            set => SetRGBRegisterProperty(ref _rLowGrayFirstLineDarkCompsentionTime, value, 8, RGBType.R, 4, 0, value,
                nameof(RLowGrayFirstLineDarkCompsentionTime));
        }

        public byte GLowGrayFirstLineDarkCompsentionTime
        {
            get => _gLowGrayFirstLineDarkCompsentionTime;
            set => SetRGBRegisterProperty(ref _gLowGrayFirstLineDarkCompsentionTime, value, 8, RGBType.G, 4, 0, value,
                nameof(GLowGrayFirstLineDarkCompsentionTime));
        }

        public byte BLowGrayFirstLineDarkCompsentionTime
        {
            get => _bLowGrayFirstLineDarkCompsentionTime;
            set => SetRGBRegisterProperty(ref _bLowGrayFirstLineDarkCompsentionTime, value, 8, RGBType.B, 4, 0, value,
                nameof(BLowGrayFirstLineDarkCompsentionTime));
        }

        public byte RTheFirstLineSlantsDarkCompensationTuning
        {
            get => _rTheFirstLineSlantsDarkCompensationTuning;
            // Two-bit field 4 to 3 of register 18, shared with the low part of the dark
            // compensation.
            set => SetRGBRegisterProperty(ref _rTheFirstLineSlantsDarkCompensationTuning, value, 18, RGBType.R, 4, 3,
                value, nameof(RTheFirstLineSlantsDarkCompensationTuning));
        }

        public byte GTheFirstLineSlantsDarkCompensationTuning
        {
            get => _gTheFirstLineSlantsDarkCompensationTuning;
            set => SetRGBRegisterProperty(ref _gTheFirstLineSlantsDarkCompensationTuning, value, 18, RGBType.G, 4, 3,
                value, nameof(GTheFirstLineSlantsDarkCompensationTuning));
        }

        public byte BTheFirstLineSlantsDarkCompensationTuning
        {
            get => _bTheFirstLineSlantsDarkCompensationTuning;
            set => SetRGBRegisterProperty(ref _bTheFirstLineSlantsDarkCompensationTuning, value, 18, RGBType.B, 4, 3,
                value, nameof(BTheFirstLineSlantsDarkCompensationTuning));
        }

        public bool RCouplingOptimizationSecondEnable
        {
            get => _rCouplingOptimizationSecondEnable;
            // Bit 5 of register 22 for this channel.
            set => SetRGBRegisterProperty(ref _rCouplingOptimizationSecondEnable, value, 22, RGBType.R, 5, 5,
                (byte)(value ? 1 : 0), nameof(RCouplingOptimizationSecondEnable));
        }

        public bool GCouplingOptimizationSecondEnable
        {
            get => _gCouplingOptimizationSecondEnable;
            set => SetRGBRegisterProperty(ref _gCouplingOptimizationSecondEnable, value, 22, RGBType.G, 5, 5,
                (byte)(value ? 1 : 0), nameof(GCouplingOptimizationSecondEnable));
        }

        public bool BCouplingOptimizationSecondEnable
        {
            get => _bCouplingOptimizationSecondEnable;
            set => SetRGBRegisterProperty(ref _bCouplingOptimizationSecondEnable, value, 22, RGBType.B, 5, 5,
                (byte)(value ? 1 : 0), nameof(BCouplingOptimizationSecondEnable));
        }

        public bool RCouplingOptimizationSecondEnhace
        {
            get => _rCouplingOptimizationSecondEnhace;
            // Bit 1 of register 25 for this channel.
            set => SetRGBRegisterProperty(ref _rCouplingOptimizationSecondEnhace, value, 25, RGBType.R, 1, 1,
                (byte)(value ? 1 : 0), nameof(RCouplingOptimizationSecondEnhace));
        }

        public bool GCouplingOptimizationSecondEnhace
        {
            get => _gCouplingOptimizationSecondEnhace;
            set => SetRGBRegisterProperty(ref _gCouplingOptimizationSecondEnhace, value, 25, RGBType.G, 1, 1,
                (byte)(value ? 1 : 0), nameof(GCouplingOptimizationSecondEnhace));
        }

        public bool BCouplingOptimizationSecondEnhace
        {
            get => _bCouplingOptimizationSecondEnhace;
            set => SetRGBRegisterProperty(ref _bCouplingOptimizationSecondEnhace, value, 25, RGBType.B, 1, 1,
                (byte)(value ? 1 : 0), nameof(BCouplingOptimizationSecondEnhace));
        }

        public bool FailureLEDEliminationEn
        {
            get => _failureLEDEliminationEn;
            set
            {
                if (_failureLEDEliminationEn == value) return;
                _failureLEDEliminationEn = value;
                // Shared bit 1 of register 16; OnUnSetConfig reads this flag to choose its packet
                // values, and SetUCPropertyValue copies it into the ListTransfer panels.
                NotifyRegisterUpdate(16, RGBType.RGB, 1, 1, (byte)(value ? 1 : 0));
                RaisePropertyChanged(() => FailureLEDEliminationEn);
            }
        }

        public bool TestGainEnable
        {
            get => _testGainEnable;
            set
            {
                if (_testGainEnable == value) return;
                _testGainEnable = value;
                // The same bit 7 is set on registers 2 and 3 for all channels in one batch; case 2
                // reads it back from the R part of register 2 only.
                byte regValue = (byte)(value ? 1 : 0);
                List<UCPropertyNotifyModel> list = new List<UCPropertyNotifyModel>()
                {
                    new UCPropertyNotifyModel()
                    {
                        Index = 2, RGBType = RGBType.All, StartBitIndex = 7, EndBitIndex = 7, Value = regValue
                    },
                    new UCPropertyNotifyModel()
                    {
                        Index = 3, RGBType = RGBType.All, StartBitIndex = 7, EndBitIndex = 7, Value = regValue
                    }
                };
                UCPropertyNotify?.Invoke(list);
                RaisePropertyChanged(() => TestGainEnable);
            }
        }

        private RelayCommand _btnSettingConfig;
        public RelayCommand BtnSettingConfig
        {
            get
            {
                // Each access builds a fresh RelayCommand and stores it in the field; the command
                // passes the bad-point register data to the helper.
                return _btnSettingConfig = new RelayCommand(() =>
                    _getBadPointHelper.OnButtonSetConfig(ChipHelper.GetBadPointRegisterData(), null));
            }
        }

        private RelayCommand _clickFailureLEDEliminationEn;
        public RelayCommand ClickFailureLEDEliminationEn
        {
            get
            {
                // Runs OnUnSetConfig, which pushes every register group and the failed-LED packets
                // to the scan board.
                return _clickFailureLEDEliminationEn = new RelayCommand(OnUnSetConfig);
            }
        }

        private RelayCommand _btnSettingDefault;
        public RelayCommand BtnSettingDefault
        {
            get
            {
                // Restores defaults into whatever RegisterList holds when the command runs.
                return _btnSettingDefault = new RelayCommand(() => SetRegisterDefaultValue(RegisterList));
            }
        }

        /// <summary>
        /// Three per-channel option lists filled by InitBlackScreenModeList; R holds the original
        /// collection, and G and B hold copies.
        /// </summary>
        private ObservableCollection<string> _rBlackScreenEnergyList;
        public ObservableCollection<string> RBlackScreenEnergyList
        {
            get => _rBlackScreenEnergyList;
            set
            {
                _rBlackScreenEnergyList = value;
                RaisePropertyChanged(() => RBlackScreenEnergyList);
            }
        }

        // G通道省电模式列表
        private ObservableCollection<string> _gBlackScreenEnergyList;
        public ObservableCollection<string> GBlackScreenEnergyList
        {
            get => _gBlackScreenEnergyList;
            set
            {
                _gBlackScreenEnergyList = value;
                RaisePropertyChanged(() => GBlackScreenEnergyList);
            }
        }

        // B通道省电模式列表
        private ObservableCollection<string> _bBlackScreenEnergyList;
        public ObservableCollection<string> BBlackScreenEnergyList
        {
            get => _bBlackScreenEnergyList;
            set
            {
                _bBlackScreenEnergyList = value;
                RaisePropertyChanged(() => BBlackScreenEnergyList);
            }
        }

        private ObservableCollection<string> _displayModeList;
        public ObservableCollection<string> DisplayModeList
        {
            get => _displayModeList;
            set
            {
                _displayModeList = value;
                RaisePropertyChanged(() => DisplayModeList);
            }
        }

        // R通道省电模式选中值
        private int _rSelectedEnergyMode;
        public int RSelectedEnergyMode
        {
            get => _rSelectedEnergyMode;
            set
            {
                if (_rSelectedEnergyMode != value)
                {
                    _rSelectedEnergyMode = value;

                    // 如果正在从寄存器更新，不触发UCPropertyNotify（避免循环调用）
                    if (!_isUpdatingEnergyModeFromRegister)
                    {
                        // Maps the mode to bits: 0 clears bits 2 and 4 of register 13 and bit 7 of
                        // register 26, 1 sets only the two register-13 bits, and 2 sets all three;
                        // UpdateSavingEnergyMode reverses this by counting the bits that are set.
                        byte val1 = (byte)(value == 0 ? 0 : 1);
                        byte val2 = (byte)(value == 2 ? 1 : 0);
                        List<UCPropertyNotifyModel> list = new List<UCPropertyNotifyModel>()
                        {
                            new UCPropertyNotifyModel()
                            {
                                Index = 13, RGBType = RGBType.R, StartBitIndex = 2, EndBitIndex = 2, Value = val1
                            },
                            new UCPropertyNotifyModel()
                            {
                                Index = 13, RGBType = RGBType.R, StartBitIndex = 4, EndBitIndex = 4, Value = val1
                            },
                            new UCPropertyNotifyModel()
                            {
                                Index = 26, RGBType = RGBType.R, StartBitIndex = 7, EndBitIndex = 7, Value = val2
                            }
                        };
                        UCPropertyNotify?.Invoke(list);
                    }

                    RaisePropertyChanged(() => RSelectedEnergyMode);
                }
            }
        }

        // G通道省电模式选中值
        private int _gSelectedEnergyMode;
        public int GSelectedEnergyMode
        {
            get => _gSelectedEnergyMode;
            set
            {
                if (_gSelectedEnergyMode != value)
                {
                    _gSelectedEnergyMode = value;

                    // 如果正在从寄存器更新，不触发UCPropertyNotify（避免循环调用）
                    if (!_isUpdatingEnergyModeFromRegister)
                    {
                        byte val1 = (byte)(value == 0 ? 0 : 1);
                        byte val2 = (byte)(value == 2 ? 1 : 0);
                        List<UCPropertyNotifyModel> list = new List<UCPropertyNotifyModel>()
                        {
                            new UCPropertyNotifyModel()
                            {
                                Index = 13, RGBType = RGBType.G, StartBitIndex = 2, EndBitIndex = 2, Value = val1
                            },
                            new UCPropertyNotifyModel()
                            {
                                Index = 13, RGBType = RGBType.G, StartBitIndex = 4, EndBitIndex = 4, Value = val1
                            },
                            new UCPropertyNotifyModel()
                            {
                                Index = 26, RGBType = RGBType.G, StartBitIndex = 7, EndBitIndex = 7, Value = val2
                            }
                        };
                        UCPropertyNotify?.Invoke(list);
                    }

                    RaisePropertyChanged(() => GSelectedEnergyMode);
                }
            }
        }

        // B通道省电模式选中值
        private int _bSelectedEnergyMode;
        public int BSelectedEnergyMode
        {
            get => _bSelectedEnergyMode;
            set
            {
                if (_bSelectedEnergyMode != value)
                {
                    _bSelectedEnergyMode = value;

                    // 如果正在从寄存器更新，不触发UCPropertyNotify（避免循环调用）
                    if (!_isUpdatingEnergyModeFromRegister)
                    {
                        byte val1 = (byte)(value == 0 ? 0 : 1);
                        byte val2 = (byte)(value == 2 ? 1 : 0);
                        List<UCPropertyNotifyModel> list = new List<UCPropertyNotifyModel>()
                        {
                            new UCPropertyNotifyModel()
                            {
                                Index = 13, RGBType = RGBType.B, StartBitIndex = 2, EndBitIndex = 2, Value = val1
                            },
                            new UCPropertyNotifyModel()
                            {
                                Index = 13, RGBType = RGBType.B, StartBitIndex = 4, EndBitIndex = 4, Value = val1
                            },
                            new UCPropertyNotifyModel()
                            {
                                Index = 26, RGBType = RGBType.B, StartBitIndex = 7, EndBitIndex = 7, Value = val2
                            }
                        };
                        UCPropertyNotify?.Invoke(list);
                    }

                    RaisePropertyChanged(() => BSelectedEnergyMode);
                }
            }
        }

        private int _selectedDisplayMode;
        public int SelectedDisplayMode
        {
            get => _selectedDisplayMode;
            set
            {
                if (value != _selectedDisplayMode)
                {
                    _selectedDisplayMode = value;

                    // One shared bit (bit 3 of register 13); the index 0 or 1 from DisplayModeList
                    // is written as the bit value.
                    List<UCPropertyNotifyModel> uCPropertyNotifies = new List<UCPropertyNotifyModel>();
                    uCPropertyNotifies.Add(new UCPropertyNotifyModel()
                    {
                        Index = 13,
                        RGBType = RGBType.All,
                        StartBitIndex = 3,
                        EndBitIndex = 3,
                        Value = (byte)value
                    });

                    UCPropertyNotify?.Invoke(uCPropertyNotifies);
                    RaisePropertyChanged(() => SelectedDisplayMode);
                }
            }
        }

        // 渐变显示优化
        private bool _gradientOptimizationEnable;
        public bool GradientOptimizationEnable
        {
            get => _gradientOptimizationEnable;
            set
            {
                if (_gradientOptimizationEnable == value) return;
                _gradientOptimizationEnable = value;
                // Bits 1 to 0 of register 27 are set together (3) or cleared together; case 27
                // treats only 3 as on, so a field of 1 or 2 reads as off.
                NotifyRegisterUpdate(27, RGBType.All, 1, 0, (byte)(value ? 3 : 0));
                RaisePropertyChanged(() => GradientOptimizationEnable);
            }
        }

        private bool _rInterModeEnable;
        public bool RInterModeEnable
        {
            get => _rInterModeEnable;
            set
            {
                if (_rInterModeEnable == value) return;
                _rInterModeEnable = value;
                // Written as bit 7 of register 14 for all channels and read back from R; it
                // switches the current readout on or off for every channel.
                NotifyRegisterUpdate(14, RGBType.RGB, 7, 7, (byte)(value ? 1 : 0));
                RaisePropertyChanged(() => RInterModeEnable);
                RefreshInternalResistanceCurrentDisplay();
            }
        }

        // 调节通路
        private byte _rInterMode;
        public byte RInterMode
        {
            get => _rInterMode;
            set
            {
                // Clamped to 0 to 3, then mapped to the seven-bit code in bits 6 to 0 of register
                // 14: 0 gives 16, 1 gives 32, 2 gives 79 and 3 gives 127.
                value = Math.Max((byte)0, Math.Min((byte)3, value));
                if (_rInterMode == value) return;
                _rInterMode = value;
                NotifyRegisterUpdate(14, RGBType.R, 6, 0, GetInterModeValToReg(value));
                RaisePropertyChanged(() => RInterMode);
                RefreshInternalResistanceCurrentDisplay();
            }
        }

        private byte _gInterMode;
        public byte GInterMode
        {
            get => _gInterMode;
            set
            {
                value = Math.Max((byte)0, Math.Min((byte)3, value));
                if (_gInterMode == value) return;
                _gInterMode = value;
                NotifyRegisterUpdate(14, RGBType.G, 6, 0, GetInterModeValToReg(value));
                RaisePropertyChanged(() => GInterMode);
                RefreshInternalResistanceCurrentDisplay();
            }
        }

        private byte _bInterMode;
        public byte BInterMode
        {
            get => _bInterMode;
            set
            {
                value = Math.Max((byte)0, Math.Min((byte)3, value));
                if (_bInterMode == value) return;
                _bInterMode = value;
                NotifyRegisterUpdate(14, RGBType.B, 6, 0, GetInterModeValToReg(value));
                RaisePropertyChanged(() => BInterMode);
                RefreshInternalResistanceCurrentDisplay();
            }
        }

        // 电流显示
        private string _rCurrentValue = "--";
        /// <summary>
        /// Filled by RefreshInternalResistanceCurrentDisplay; "--" is shown while the R adjustment
        /// mode is off.
        /// </summary>
        public string RCurrentValue
        {
            get => _rCurrentValue;
            set
            {
                if (_rCurrentValue == value) return;
                _rCurrentValue = value;
                RaisePropertyChanged(() => RCurrentValue);
            }
        }

        private string _gCurrentValue = "--";
        public string GCurrentValue
        {
            get => _gCurrentValue;
            set
            {
                if (_gCurrentValue == value) return;
                _gCurrentValue = value;
                RaisePropertyChanged(() => GCurrentValue);
            }
        }

        private string _bCurrentValue = "--";
        public string BCurrentValue
        {
            get => _bCurrentValue;
            set
            {
                if (_bCurrentValue == value) return;
                _bCurrentValue = value;
                RaisePropertyChanged(() => BCurrentValue);
            }
        }

        /// <summary>
        /// Range text for the selected mode, taken from CurrentRange.
        /// </summary>
        private string _rCurrentRange = "--";
        public string RCurrentRange
        {
            get => _rCurrentRange;
            set
            {
                if (_rCurrentRange == value) return;
                _rCurrentRange = value;
                RaisePropertyChanged(() => RCurrentRange);
            }
        }

        private string _gCurrentRange = "--";
        public string GCurrentRange
        {
            get => _gCurrentRange;
            set
            {
                if (_gCurrentRange == value) return;
                _gCurrentRange = value;
                RaisePropertyChanged(() => GCurrentRange);
            }
        }

        private string _bCurrentRange = "--";
        public string BCurrentRange
        {
            get => _bCurrentRange;
            set
            {
                if (_bCurrentRange == value) return;
                _bCurrentRange = value;
                RaisePropertyChanged(() => BCurrentRange);
            }
        }

        // 缓开启
        private ObservableCollection<int> _rSlowlyOpenItemList;
        public ObservableCollection<int> RSlowlyOpenItemList
        {
            get => _rSlowlyOpenItemList;
            set
            {
                _rSlowlyOpenItemList = value;
                RaisePropertyChanged(() => RSlowlyOpenItemList);
            }
        }

        private ObservableCollection<int> _gSlowlyOpenItemList;
        public ObservableCollection<int> GSlowlyOpenItemList
        {
            get => _gSlowlyOpenItemList;
            set
            {
                _gSlowlyOpenItemList = value;
                RaisePropertyChanged(() => GSlowlyOpenItemList);
            }
        }

        private ObservableCollection<int> _bSlowlyOpenItemList;
        public ObservableCollection<int> BSlowlyOpenItemList
        {
            get => _bSlowlyOpenItemList;
            set
            {
                _bSlowlyOpenItemList = value;
                RaisePropertyChanged(() => BSlowlyOpenItemList);
            }
        }

        // 缓开启值
        private int _selectedRSlowlyOpen;
        public int SelectedRSlowlyOpen
        {
            get => _selectedRSlowlyOpen;
            set
            {
                // Clamped to 1 to 8, so the field's initial 0 can never be set through here.
                value = Math.Max(1, Math.Min(8, value));
                if (_selectedRSlowlyOpen == value) return;
                _selectedRSlowlyOpen = value;

                // The whole value − 1 is sent for the one-bit field at bit 4 of register 26, and
                // UpdateSlowOpen reads that bit as the low bit: for 6, value − 1 = 5, register 20
                // gets 5 >> 1 = 2, and with bit 4 set the read-back is 2 × 2 + 1 + 1 = 6.
                List<UCPropertyNotifyModel> list = new List<UCPropertyNotifyModel>();
                //缓开启
                list.Add(new UCPropertyNotifyModel()
                {
                    Index = 20,
                    RGBType = RGBType.R,
                    StartBitIndex = 7,
                    EndBitIndex = 6,
                    Value = (byte)(((byte)value - 1) >> 1)
                }); // 缓开启
                list.Add(new UCPropertyNotifyModel()
                {
                    Index = 26,
                    RGBType = RGBType.R,
                    StartBitIndex = 4,
                    EndBitIndex = 4,
                    Value = (byte)((byte)value - 1)
                }); // 缓开启

                UCPropertyNotify?.Invoke(list);
                RaisePropertyChanged(() => SelectedRSlowlyOpen);
            }
        }

        private int _selectedGSlowlyOpen;
        public int SelectedGSlowlyOpen
        {
            get => _selectedGSlowlyOpen;
            set
            {
                value = Math.Max(1, Math.Min(8, value));
                if (_selectedGSlowlyOpen == value) return;
                _selectedGSlowlyOpen = value;

                List<UCPropertyNotifyModel> list = new List<UCPropertyNotifyModel>();
                //缓开启
                list.Add(new UCPropertyNotifyModel()
                {
                    Index = 20,
                    RGBType = RGBType.G,
                    StartBitIndex = 7,
                    EndBitIndex = 6,
                    Value = (byte)(((byte)value - 1) >> 1)
                }); // 缓开启
                list.Add(new UCPropertyNotifyModel()
                {
                    Index = 26,
                    RGBType = RGBType.G,
                    StartBitIndex = 4,
                    EndBitIndex = 4,
                    Value = (byte)((byte)value - 1)
                }); // 缓开启

                UCPropertyNotify?.Invoke(list);
                RaisePropertyChanged(() => SelectedGSlowlyOpen);
            }
        }

        private int _selectedBSlowlyOpen;
        public int SelectedBSlowlyOpen
        {
            get => _selectedBSlowlyOpen;
            set
            {
                value = Math.Max(1, Math.Min(8, value));
                if (_selectedBSlowlyOpen == value) return;
                _selectedBSlowlyOpen = value;

                List<UCPropertyNotifyModel> list = new List<UCPropertyNotifyModel>();
                //缓开启
                list.Add(new UCPropertyNotifyModel()
                {
                    Index = 20,
                    RGBType = RGBType.B,
                    StartBitIndex = 7,
                    EndBitIndex = 6,
                    Value = (byte)(((byte)value - 1) >> 1)
                }); // 缓开启
                list.Add(new UCPropertyNotifyModel()
                {
                    Index = 26,
                    RGBType = RGBType.B,
                    StartBitIndex = 4,
                    EndBitIndex = 4,
                    Value = (byte)((byte)value - 1)
                }); // 缓开启

                UCPropertyNotify?.Invoke(list);
                RaisePropertyChanged(() => SelectedBSlowlyOpen);
            }
        }

        // 拐点电压值
        private ObservableCollection<string> _rKneeVoltageItemList;
        public ObservableCollection<string> RKneeVoltageItemList
        {
            get => _rKneeVoltageItemList;
            set
            {
                _rKneeVoltageItemList = value;
                RaisePropertyChanged(() => RKneeVoltageItemList);
            }
        }

        private ObservableCollection<string> _gKneeVoltageItemList;
        public ObservableCollection<string> GKneeVoltageItemList
        {
            get => _gKneeVoltageItemList;
            set
            {
                _gKneeVoltageItemList = value;
                RaisePropertyChanged(() => GKneeVoltageItemList);
            }
        }

        private ObservableCollection<string> _bKneeVoltageItemList;
        public ObservableCollection<string> BKneeVoltageItemList
        {
            get => _bKneeVoltageItemList;
            set
            {
                _bKneeVoltageItemList = value;
                RaisePropertyChanged(() => BKneeVoltageItemList);
            }
        }

        private int _selectedRKneeVoltage;
        public int SelectedRKneeVoltage
        {
            get => _selectedRKneeVoltage;
            // Index 0 to 3 goes to bits 3 to 2 of register 20; the listed items are 0.16 V plus
            // 0.08 V per step.
            set => SetRGBRegisterProperty(ref _selectedRKneeVoltage, value, 20, RGBType.R, 3, 2, (byte)(value & 3),
                nameof(SelectedRKneeVoltage));
        }

        private int _selectedGKneeVoltage;
        public int SelectedGKneeVoltage
        {
            get => _selectedGKneeVoltage;
            set => SetRGBRegisterProperty(ref _selectedGKneeVoltage, value, 20, RGBType.G, 3, 2, (byte)(value & 3),
                nameof(SelectedGKneeVoltage));
        }

        private int _selectedBKneeVoltage;
        public int SelectedBKneeVoltage
        {
            get => _selectedBKneeVoltage;
            set => SetRGBRegisterProperty(ref _selectedBKneeVoltage, value, 20, RGBType.B, 3, 2, (byte)(value & 3),
                nameof(SelectedBKneeVoltage));
        }

        private int _maxCoupling;
        /// <summary>
        /// The getter re-reads bits 7 to 0 of register 5's R part whenever RegisterList has more
        /// than five entries, so the backing field and the setter matter only when the list is null
        /// or shorter.
        /// </summary>
        public int MaxCoupling
        {
            get
            {
                if (RegisterList != null && RegisterList.Count > 5)
                {
                    _maxCoupling = (int)RegisterList[5].R.GetBitsValue(7, 0);
                }

                return _maxCoupling;
            }
            set
            {
                _maxCoupling = value;
                RaisePropertyChanged(() => MaxCoupling);
            }
        }

        #region 辅助属性设置方法

        /// <summary>
        /// Shared path for simple properties: it returns before notifying when the value is
        /// unchanged, so decoding an unchanged register sends nothing. Otherwise it stores,
        /// notifies with the already converted regValue and raises PropertyChanged by name. Callers
        /// compute regValue from the new value before the call.
        /// </summary>
        private void SetRGBRegisterProperty<T>(ref T field, T value, int index, RGBType rgbType, int startBit, int endBit,
            byte regValue, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            NotifyRegisterUpdate(index, rgbType, startBit, endBit, regValue);
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Wraps one bit-range write in a single-item list; with no callback attached, nothing is
        /// sent.
        /// </summary>
        private void NotifyRegisterUpdate(int index, RGBType rgbType, int startBit, int endBit, byte value)
        {
            var list = new List<UCPropertyNotifyModel>
            {
                new UCPropertyNotifyModel
                {
                    Index = index,
                    RGBType = rgbType,
                    StartBitIndex = startBit,
                    EndBitIndex = endBit,
                    Value = value
                }
            };
            UCPropertyNotify?.Invoke(list);
        }

        #endregion

        /// <summary>
        /// Accepts the register list as the first argument; any other argument shape leaves
        /// RegisterList unchanged.
        /// </summary>
        public void Init(params object[] param)
        {
            if (param != null && param.Length != 0 && param[0] is List<Register> registers)
            {
                RegisterList = registers;
            }
        }

        /// <summary>
        /// Decodes one register into properties and needs a RegisterList with at least six entries,
        /// because register 5 is read before the switch. Case labels are Index − 1, the same
        /// numbers the setters send as Index, so a register with Index 20 lands in case 19 (current
        /// gains). Values go through the public setters, so changed values are re-sent; unlisted
        /// indices only refresh MaxCoupling.
        /// </summary>
        public void SetUCPropertyValue(Register register)
        {
            if (register == null || register.Index < 1 || RegisterList == null) return;
            // Refreshes the coupling cap first, so case 6 clamps against the current register 5.
            MaxCoupling = (int)RegisterList[5].R.GetBitsValue(7, 0);

            switch (register.Index - 1)
            {
                case 0:
                    // Both sync flags share register 0's V part; only the error-gain sync flag is
                    // copied into the other panels.
                    SynAdjustEnable = register.V.GetBitsValue(0, 0) != 0;
                    SynAdjustEnableErr = register.V.GetBitsValue(1, 1) != 0;
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            // Assigning on the other panel runs its setter, which notifies through
                            // that panel's own callback and, for error gains, patches the receiver
                            // card again.
                            var viewModel = (UC_ICND2169_ND_ExtendViewModel)ListTransfer[i].UC_Resister.DataContext;
                            viewModel.SynAdjustEnableErr = SynAdjustEnableErr;
                        }
                    }
                    break;
                case 2:
                    TestGainEnable = register.R.GetBitsValue(7, 7) == 1;
                    // The error gain is the whole V byte of register 2.
                    RCurrentGainErr = (byte)register.V.GetBitsValue(7, 0);
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var viewModel = (UC_ICND2169_ND_ExtendViewModel)ListTransfer[i].UC_Resister.DataContext;
                            viewModel.RCurrentGainErr = RCurrentGainErr;
                        }
                    }
                    break;
                case 3:
                    GCurrentGainErr = (byte)register.V.GetBitsValue(7, 0);
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var viewModel = (UC_ICND2169_ND_ExtendViewModel)ListTransfer[i].UC_Resister.DataContext;
                            viewModel.GCurrentGainErr = GCurrentGainErr;
                        }
                    }
                    break;
                case 4:
                    BCurrentGainErr = (byte)register.V.GetBitsValue(7, 0);
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var viewModel = (UC_ICND2169_ND_ExtendViewModel)ListTransfer[i].UC_Resister.DataContext;
                            viewModel.BCurrentGainErr = BCurrentGainErr;
                        }
                    }
                    break;
                case 6:
                    // Clamped by MaxCoupling in the setters, so a register byte above register 5's
                    // value is shown, and sent back, as the cap.
                    RCouplingOptimizationFirst = (byte)register.R.GetBitsValue(7, 0);
                    GCouplingOptimizationFirst = (byte)register.G.GetBitsValue(7, 0);
                    BCouplingOptimizationFirst = (byte)register.B.GetBitsValue(7, 0);
                    break;
                case 7:
                    RShadowEliminationTime = (byte)register.R.GetBitsValue(4, 0);
                    GShadowEliminationTime = (byte)register.G.GetBitsValue(4, 0);
                    BShadowEliminationTime = (byte)register.B.GetBitsValue(4, 0);
                    break;
                case 8:
                    RLowGrayFirstLineDarkCompsentionTime = (byte)register.R.GetBitsValue(4, 0);
                    GLowGrayFirstLineDarkCompsentionTime = (byte)register.G.GetBitsValue(4, 0);
                    BLowGrayFirstLineDarkCompsentionTime = (byte)register.B.GetBitsValue(4, 0);
                    break;
                case 9:
                    // Register 9 holds only the high parts and the low parts already in the fields
                    // are kept, so after both 9 and 26 are decoded the result is the same in
                    // either order.
                    RLowAshColorCompensation = (byte)(register.R.GetBitsValue(5, 4) << 3 | RLowAshColorCompensationL);
                    GLowAshColorCompensation = (byte)(register.G.GetBitsValue(5, 4) << 3 | GLowAshColorCompensationL);
                    BLowAshColorCompensation = (byte)(register.B.GetBitsValue(5, 4) << 3 | BLowAshColorCompensationL);
                    break;
                case 10:
                    // Reverses the LowAshUniformity encoding, reading the field from the R part.
                    LowAshUniformity = (byte)(register.R.GetBitsValue(7, 5) == 7 ? 4 : register.R.GetBitsValue(7, 5) / 2);
                    break;
                case 13:
                    // Energy mode also needs register 26, so it is re-derived from the whole
                    // RegisterList rather than from this register alone, and is skipped while
                    // UpdateLanguage runs.
                    SelectedDisplayMode = (int)register.R.GetBitsValue(3, 3);
                    if (!isEnableLanguage)
                    {
                        UpdateSavingEnergyMode(RegisterList);
                    }
                    break;
                case 14:
                    // The enable is decoded before the modes, so each mode change refreshes the
                    // readout with the new enable state; any code other than 16, 32 or 79 shows as
                    // mode 3.
                    RInterModeEnable = register.R.GetBitsValue(7, 7) != 0;
                    RInterMode = GetRegToInterModeVal((byte)register.R.GetBitsValue(6, 0));
                    GInterMode = GetRegToInterModeVal((byte)register.G.GetBitsValue(6, 0));
                    BInterMode = GetRegToInterModeVal((byte)register.B.GetBitsValue(6, 0));
                    break;
                case 17:
                    // Replaces only the high part and keeps the low part taken from register 18;
                    // case 18 does the reverse.
                    RLowGrayFirstLineDarkCompsention =
                        (byte)((byte)register.R.GetBitsValue(5, 4) << 3 | RLowGrayFirstLineDarkCompsentionL & 7);
                    GLowGrayFirstLineDarkCompsention =
                        (byte)((byte)register.G.GetBitsValue(5, 4) << 3 | GLowGrayFirstLineDarkCompsentionL & 7);
                    BLowGrayFirstLineDarkCompsention =
                        (byte)((byte)register.B.GetBitsValue(5, 4) << 3 | BLowGrayFirstLineDarkCompsentionL & 7);
                    break;
                case 18:
                    RLowGrayFirstLineDarkCompsention =
                        (byte)(RLowGrayFirstLineDarkCompsentionH << 3 | (byte)register.R.GetBitsValue(7, 5));
                    GLowGrayFirstLineDarkCompsention =
                        (byte)(GLowGrayFirstLineDarkCompsentionH << 3 | (byte)register.G.GetBitsValue(7, 5));
                    BLowGrayFirstLineDarkCompsention =
                        (byte)(BLowGrayFirstLineDarkCompsentionH << 3 | (byte)register.B.GetBitsValue(7, 5));
                    RTheFirstLineSlantsDarkCompensationTuning = (byte)register.R.GetBitsValue(4, 3);
                    GTheFirstLineSlantsDarkCompensationTuning = (byte)register.G.GetBitsValue(4, 3);
                    BTheFirstLineSlantsDarkCompensationTuning = (byte)register.B.GetBitsValue(4, 3);
                    break;
                case 16:
                    // Read from the R part, then copied to every ListTransfer panel.
                    FailureLEDEliminationEn = register.R.GetBitsValue(1, 1) != 0;
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var viewModel = (UC_ICND2169_ND_ExtendViewModel)ListTransfer[i].UC_Resister.DataContext;
                            viewModel.FailureLEDEliminationEn = FailureLEDEliminationEn;
                        }
                    }
                    break;
                case 19:
                    // Bytes 42 to 127 give gains 0 to 85 and bytes 170 to 255 give 86 to 171. With
                    // sync on, each assignment rewrites all three channels, so the three end at
                    // B's decoded gain.
                    RCurrentGain = RegValueToCurrentGain((ushort)register.R.GetBitsValue(7, 0));
                    GCurrentGain = RegValueToCurrentGain((ushort)register.G.GetBitsValue(7, 0));
                    BCurrentGain = RegValueToCurrentGain((ushort)register.B.GetBitsValue(7, 0));
                    break;
                case 20:
                    // Slow-open spans registers 20 and 26, so both cases re-derive it from the
                    // list; the knee voltages live in this register alone.
                    UpdateSlowOpen(RegisterList);
                    SelectedRKneeVoltage = (int)register.R.GetBitsValue(3, 2);
                    SelectedGKneeVoltage = (int)register.G.GetBitsValue(3, 2);
                    SelectedBKneeVoltage = (int)register.B.GetBitsValue(3, 2);
                    break;
                case 21:
                    // Undoes the 31 − level inversion applied by the level setters.
                    RShadowEliminationLevel = (byte)(31 - register.R.GetBitsValue(4, 0));
                    GShadowEliminationLevel = (byte)(31 - register.G.GetBitsValue(4, 0));
                    BShadowEliminationLevel = (byte)(31 - register.B.GetBitsValue(4, 0));
                    break;
                case 22:
                    RCouplingOptimizationSecondEnable = register.R.GetBitsValue(5, 5) != 0;
                    GCouplingOptimizationSecondEnable = register.G.GetBitsValue(5, 5) != 0;
                    BCouplingOptimizationSecondEnable = register.B.GetBitsValue(5, 5) != 0;
                    break;
                case 23:
                    // The shared enhanced-mode bit is taken from the R part.
                    CouplingEnhancedMode = register.R.GetBitsValue(6, 6) != 0;
                    RCouplingOptimizationSecond = (byte)register.R.GetBitsValue(4, 0);
                    GCouplingOptimizationSecond = (byte)register.G.GetBitsValue(4, 0);
                    BCouplingOptimizationSecond = (byte)register.B.GetBitsValue(4, 0);
                    break;
                case 25:
                    RCouplingOptimizationSecondEnhace = register.R.GetBitsValue(1, 1) != 0;
                    GCouplingOptimizationSecondEnhace = register.G.GetBitsValue(1, 1) != 0;
                    BCouplingOptimizationSecondEnhace = register.B.GetBitsValue(1, 1) != 0;
                    break;
                case 26:
                    UpdateSlowOpen(RegisterList);
                    // Replaces the low parts and keeps the high parts taken from register 9;
                    // energy mode is re-derived as in case 13.
                    RLowAshColorCompensation =
                        (byte)(RLowAshColorCompensationH << 3 | (byte)register.R.GetBitsValue(3, 1));
                    GLowAshColorCompensation =
                        (byte)(GLowAshColorCompensationH << 3 | (byte)register.G.GetBitsValue(3, 1));
                    BLowAshColorCompensation =
                        (byte)(BLowAshColorCompensationH << 3 | (byte)register.B.GetBitsValue(3, 1));
                    if (!isEnableLanguage)
                    {
                        UpdateSavingEnergyMode(RegisterList);
                    }
                    break;
                case 27:
                    // Only a field of 3 turns gradient optimisation on.
                    GradientOptimizationEnable = register.R.GetBitsValue(1, 0) == 3;
                    RLowAshColorCompensationEnhance = register.R.GetBitsValue(3, 3) != 0;
                    GLowAshColorCompensationEnhance = register.G.GetBitsValue(3, 3) != 0;
                    BLowAshColorCompensationEnhance = register.B.GetBitsValue(3, 3) != 0;
                    break;
                case 31:
                    // Level two (bits 7 to 4) and level one (bits 3 to 0) share register 31.
                    RLevelTwo = (byte)register.R.GetBitsValue(7, 4);
                    GLevelTwo = (byte)register.G.GetBitsValue(7, 4);
                    BLevelTwo = (byte)register.B.GetBitsValue(7, 4);
                    RLevelOne = (byte)register.R.GetBitsValue(3, 0);
                    GLevelOne = (byte)register.G.GetBitsValue(3, 0);
                    BLevelOne = (byte)register.B.GetBitsValue(3, 0);
                    break;
                case 32:
                    // The per-channel enables come from bit 7, and the shared switch comes from
                    // bit 4 of the R part.
                    RLasbsableEn = register.R.GetBitsValue(7, 7) == 1;
                    GLasbsableEn = register.G.GetBitsValue(7, 7) == 1;
                    BLasbsableEn = register.B.GetBitsValue(7, 7) == 1;
                    Lasbsabled = register.R.GetBitsValue(4, 4) == 1;
                    RLevelThree = (byte)register.R.GetBitsValue(3, 0);
                    GLevelThree = (byte)register.G.GetBitsValue(3, 0);
                    BLevelThree = (byte)register.B.GetBitsValue(3, 0);
                    break;
            }
        }

        public void UpdateDataFromRecvcard()
        {
            // This panel does not support reading back from the receiving card; any call throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Replaces RegisterList and decodes every register in list order; a null or empty list
        /// leaves the current state untouched. The list is assigned first, so cases that look up
        /// other registers (13, 20, 26) see the new values.
        /// </summary>
        public void SetAllRegisterToNormalMode(List<Register> registers)
        {
            if (registers == null || registers.Count <= 0) return;
            RegisterList = registers;
            foreach (Register register in registers)
            {
                SetUCPropertyValue(register);
            }
        }

        /// <summary>
        /// Sync is applied first, so with it on each gain assignment overwrites all three: R = 10,
        /// G = 20, B = 30 leaves all three at 30.
        /// </summary>
        public void SetGainInfo(GainInfo gainInfo)
        {
            if (gainInfo == null) return;
            SynAdjustEnable = gainInfo.IsSynAdjust;
            RCurrentGain = (ushort)gainInfo.RGain;
            GCurrentGain = (ushort)gainInfo.GGain;
            BCurrentGain = (ushort)gainInfo.BGain;
        }

        /// <summary>
        /// Reports UI gain steps, not register bytes; the range 0 to 171 matches the 172-entry step
        /// table.
        /// </summary>
        public GainInfo GetGainInfo()
        {
            GainInfo gainInfo = new GainInfo();
            gainInfo.IsSynAdjust = SynAdjustEnable;
            gainInfo.RGain = RCurrentGain;
            gainInfo.GGain = GCurrentGain;
            gainInfo.BGain = BCurrentGain;
            gainInfo.MaxGain = 171;
            gainInfo.MinGain = 0;
            return gainInfo;
        }

        /// <summary>
        /// Options 1 through 8, the same range the slow-open setters clamp to.
        /// </summary>
        private void InitSlowOpenItemList()
        {
            RSlowlyOpenItemList = new ObservableCollection<int>();
            GSlowlyOpenItemList = new ObservableCollection<int>();
            BSlowlyOpenItemList = new ObservableCollection<int>();
            for (int i = 0; i < 8; i++)
            {
                RSlowlyOpenItemList.Add(i + 1);
                GSlowlyOpenItemList.Add(i + 1);
                BSlowlyOpenItemList.Add(i + 1);
            }
        }

        /// <summary>
        /// Three energy modes in the order of the selection index 0, 1, 2; R keeps this collection,
        /// and G and B receive copies, so the three lists are separate objects.
        /// </summary>
        private void InitBlackScreenModeList()
        {
            ObservableCollection<string> modes = new ObservableCollection<string>()
            {
                ModeBase.GetLangStrEx("效果优先", "chip_EffectFirst"),
                ModeBase.GetLangStrEx("性能优先", "chip_EffectFirst1"),
                ModeBase.GetLangStrEx("节能优先", "chip_EffectFirst2")
            };
            RBlackScreenEnergyList = modes;
            GBlackScreenEnergyList = new ObservableCollection<string>(modes);
            BBlackScreenEnergyList = new ObservableCollection<string>(modes);
        }

        /// <summary>
        /// Index 0 and 1 match the value written to bit 3 of register 13.
        /// </summary>
        private void InitDisplayModeList()
        {
            DisplayModeList = new ObservableCollection<string>()
            {
                ModeBase.GetLangStrEx("帧同步模式", "chip_EffectFirst3"),
                ModeBase.GetLangStrEx("去帧间隔模式", "chip_EffectFirst4")
            };
        }

        private void InitKneeVoltageItemList()
        {
            RKneeVoltageItemList = new ObservableCollection<string>();
            GKneeVoltageItemList = new ObservableCollection<string>();
            BKneeVoltageItemList = new ObservableCollection<string>();
            for (int i = 0; i < 4; i++)
            {
                // 0.16 + i × 0.08 gives 0.16V, 0.24V, 0.32V and 0.40V, formatted with the current
                // culture.
                string item = string.Format("{0:f2}V", 0.16 + i * 0.08);
                RKneeVoltageItemList.Add(item);
                GKneeVoltageItemList.Add(item);
                BKneeVoltageItemList.Add(item);
            }
        }

        /// <summary>
        /// Needs at least 27 registers. For each channel, rebuilds the 1 to 8 selection as bits 7
        /// to 6 of register 20 times two, plus bit 4 of register 26, plus one; a field of 3 with
        /// the bit set gives 8. The setters re-send the bits only when the selection changed.
        /// </summary>
        private void UpdateSlowOpen(List<Register> regList)
        {
            if (regList == null || regList.Count < 27) return;
            SelectedRSlowlyOpen = ((int)regList[20].R.GetBitsValue(7, 6) << 1) + (int)regList[26].R.GetBitsValue(4, 4) + 1;
            SelectedGSlowlyOpen = ((int)regList[20].G.GetBitsValue(7, 6) << 1) + (int)regList[26].G.GetBitsValue(4, 4) + 1;
            SelectedBSlowlyOpen = ((int)regList[20].B.GetBitsValue(7, 6) << 1) + (int)regList[26].B.GetBitsValue(4, 4) + 1;
        }

        /// <summary>
        /// Counts the three mode bits per channel: three set means mode 2, two set means mode 1,
        /// anything else means mode 0; for example, only bit 7 of register 26 set counts 1 and
        /// shows as mode 0.
        /// </summary>
        private void UpdateSavingEnergyMode(List<Register> regList)
        {
            if (regList == null || regList.Count < 27) return;
            uint rSum = regList[13].R.GetBitsValue(2, 2) + regList[13].R.GetBitsValue(4, 4) + regList[26].R.GetBitsValue(7, 7);
            uint gSum = regList[13].G.GetBitsValue(2, 2) + regList[13].G.GetBitsValue(4, 4) + regList[26].G.GetBitsValue(7, 7);
            uint bSum = regList[13].B.GetBitsValue(2, 2) + regList[13].B.GetBitsValue(4, 4) + regList[26].B.GetBitsValue(7, 7);

            // Keeps the setters below from sending the bits they were just decoded from.
            _isUpdatingEnergyModeFromRegister = true;
            try
            {
                RSelectedEnergyMode = rSum == 3 ? 2 : (rSum == 2 ? 1 : 0);
                GSelectedEnergyMode = gSum == 3 ? 2 : (gSum == 2 ? 1 : 0);
                BSelectedEnergyMode = bSum == 3 ? 2 : (bSum == 2 ? 1 : 0);
            }
            finally
            {
                _isUpdatingEnergyModeFromRegister = false;
            }
        }

        /// <summary>
        /// The R enable switches the readout for all three channels; when it is off, every value
        /// and range shows "--".
        /// </summary>
        private void RefreshInternalResistanceCurrentDisplay()
        {
            if (!RInterModeEnable)
            {
                RCurrentValue = "--";
                GCurrentValue = "--";
                BCurrentValue = "--";
                RCurrentRange = "--";
                GCurrentRange = "--";
                BCurrentRange = "--";
            }
            else
            {
                RCurrentValue = CalculateCurrentValue(RCurrentGain, RInterMode);
                GCurrentValue = CalculateCurrentValue(GCurrentGain, GInterMode);
                BCurrentValue = CalculateCurrentValue(BCurrentGain, BInterMode);
                RCurrentRange = CurrentRange(RInterMode);
                GCurrentRange = CurrentRange(GInterMode);
                BCurrentRange = CurrentRange(BInterMode);
            }
        }

        /// <summary>
        /// Codes for the four adjustment modes; any input above 2 gives 127.
        /// </summary>
        private static byte GetInterModeValToReg(byte value)
        {
            if (value == 0) return 16;
            if (value == 1) return 32;
            if (value == 2) return 79;
            return 127;
        }

        /// <summary>
        /// Reverses GetInterModeValToReg; every code other than 16, 32 and 79 decodes to mode 3.
        /// </summary>
        private static byte GetRegToInterModeVal(byte value)
        {
            if (value == 16) return 0;
            if (value == 32) return 1;
            if (value == 79) return 2;
            return 3;
        }

        /// <summary>
        /// These bounds agree with CalculateCurrentValue at gains 0 and 171: mode 0 gives 0.56 and
        /// 5.08.
        /// </summary>
        private static string CurrentRange(byte mode)
        {
            if (mode == 0) return "0.56-5.08mA";
            if (mode == 1) return "1.12-10.16mA";
            if (mode == 2) return "1.68-15.24mA";
            return "2.24-20.32mA";
        }

        /// <summary>
        /// Works from the register byte: its low seven bits times the mode step (40, 80, 120 or
        /// 160), divided by 1000, then by 3 when bit 7 is clear and by 1 when it is set. Gain 0 in
        /// mode 0 gives byte 42, so 42 × 40 / 1000 / 3 = 0.56; gain 86 gives byte 170 with low bits
        /// 42 and bit 7 set, so 1.68; gain 171 in mode 3 gives 127 × 160 / 1000 = 20.32.
        /// </summary>
        private static string CalculateCurrentValue(ushort gain, byte mode)
        {
            ushort regValue = CurrentGainToRegValue(gain);
            int step;
            switch (mode)
            {
                case 0:
                    step = 40;
                    break;
                case 1:
                    step = 80;
                    break;
                case 2:
                    step = 120;
                    break;
                default:
                    step = 160;
                    break;
            }

            // For bytes up to 255, regValue >> 7 is 0 or 1, giving a divisor of 3 or 1; "0.##"
            // drops trailing zeros, so 1.60 prints as 1.6.
            return Math.Round((regValue & 127) * step / 1000d / (3 - 2 * (regValue >> 7)), 2).ToString("0.##");
        }

        /// <summary>
        /// Builds 172 entries keyed by step: steps 0 to 85 rise from 0.2205 by 0.00525 each (85
        /// gives 0.66675), and steps 86 to 171 use (i − 43) × 0.0156, so 86 gives 0.6708 and 171
        /// gives 1.9968. RegistorValue holds the step, not the register byte.
        /// </summary>
        public CurrentGainStepInfo CreateDefineCurrentGainStepInfo()
        {
            CurrentGainStepInfo stepInfo = new CurrentGainStepInfo { TotalStep = 172 };
            for (int i = 0; i < stepInfo.TotalStep; i++)
            {
                RegistorGainMapping mapping = new RegistorGainMapping
                {
                    RegistorValue = i,
                    CurrentGain = i <= 85 ? 0.2205f + i * 0.00525f : (i + 84 - 127) * 0.0156f
                };
                stepInfo.GainStepMapping.Add(i, mapping);
            }
            return stepInfo;
        }

        /// <summary>
        /// Builds the same table as CreateDefineCurrentGainStepInfo; this is the one the
        /// constructor stores and GetGainStepInfo returns.
        /// </summary>
        public CurrentGainStepInfo CreateDefineCurrentGainStepInfo2()
        {
            CurrentGainStepInfo stepInfo = new CurrentGainStepInfo { TotalStep = 172 };
            for (int i = 0; i < stepInfo.TotalStep; i++)
            {
                RegistorGainMapping mapping = new RegistorGainMapping
                {
                    RegistorValue = i,
                    CurrentGain = i <= 85 ? 0.2205f + i * 0.00525f : (i + 84 - 127) * 0.0156f
                };
                stepInfo.GainStepMapping.Add(i, mapping);
            }
            return stepInfo;
        }

        public CurrentGainStepInfo GetGainStepInfo() => _currentGainStepInfo2;

        /// <summary>
        /// Skips bytes 128 to 169: gains 0 to 85 map to 42 to 127, and gains from 86 upward map
        /// from 170, so 171 maps to 255.
        /// </summary>
        private static ushort CurrentGainToRegValue(ushort gain)
        {
            return gain <= 85 ? (ushort)(gain + 42) : (ushort)(gain + 84);
        }

        /// <summary>
        /// Reverses CurrentGainToRegValue for 42 to 127 and 170 to 255. Bytes 128 to 169 give their
        /// value minus 42 (128 gives 86), bytes below 42 give 0, and values above 255 give 171.
        /// </summary>
        private static ushort RegValueToCurrentGain(ushort regValue)
        {
            if (regValue <= 127 && regValue >= 42)
            {
                return (ushort)(regValue - 42);
            }
            if (regValue >= 170 && regValue <= 255)
            {
                return (ushort)(regValue - 84);
            }
            if (regValue > 255)
            {
                return 171;
            }
            if (regValue > 127 && regValue < 170)
            {
                return (ushort)(regValue - 42);
            }
            return 0;
        }

        /// <summary>
        /// Rebuilds the translated option lists and keeps the selected indices. isEnableLanguage
        /// blocks energy-mode re-derivation during the rebuild. The saved indices are assigned back
        /// afterwards, and the setters act only if a value changed in between, in which case they
        /// send register writes as for a user change.
        /// </summary>
        private void UpdateLanguage()
        {
            isEnableLanguage = true;
            int rEnergyMode = RSelectedEnergyMode;
            int gEnergyMode = GSelectedEnergyMode;
            int bEnergyMode = BSelectedEnergyMode;
            int displayMode = SelectedDisplayMode;
            InitBlackScreenModeList();
            InitDisplayModeList();
            RSelectedEnergyMode = rEnergyMode;
            GSelectedEnergyMode = gEnergyMode;
            BSelectedEnergyMode = bEnergyMode;
            SelectedDisplayMode = displayMode;
            isEnableLanguage = false;
        }

        /// <summary>
        /// Does nothing without a scan-board accessor. Sends each register group of the selected
        /// chip model to its own address, then six fixed packets carrying the failed-LED flag, then
        /// a one-byte value chosen by the same flag. Only the six packets' results are tested; the
        /// first failure shows an error and skips the remaining packets and the final write.
        /// </summary>
        private void OnUnSetConfig()
        {
            IDataAccessor accessor = SendScanBoardParameters.Instance.Accessor;
            if (accessor == null) return;

            ReceiverCard receiverCard = CommonConstValue.Instance.ReceiverCardInstance;
            // The selected chip entry must be a ChipAbstract2 of this capability, or the cast
            // throws.
            ChipAbstract<Chip_ICND2169_ND_Capability> chip =
                (ChipAbstract2<Chip_ICND2169_ND_Capability>)((List<object>)receiverCard.ChipList)[receiverCard.SelectChipModelIndex];
            List<RegisterModel> registerModels = chip.Register;
            for (int i = 0; i < registerModels.Count; i++)
            {
                byte[] groupBytes = ChipRegisterHelper.GetSpecialGroupBytes(registerModels[i].Registers);
                // Addresses step by 0x2000: group 0 goes to 0x37000000 and group 1 to 0x37002000.
                accessor.SendData(new PackageRequestV3
                {
                    ScanboardAddr = (uint)(0x37000000 + i * 0x2000),
                    DataThree = groupBytes
                }, true, null, false, 30000, false);
            }

            // Last byte of every packet: 2 when failed-LED elimination is on, 0 when it is off.
            byte flag = (byte)(FailureLEDEliminationEn ? 2 : 0);
            byte[][] packets =
            {
                new byte[] { 0x80, 0x00, 0x00, 0x1B, 0xFD, flag },
                new byte[] { 0x82, 0x00, 0x00, 0x1B, 0xFD, flag },
                new byte[] { 0x84, 0x00, 0x00, 0x1B, 0xFD, flag },
                new byte[] { 0x00, 0x0F, 0x20, 0x37, 0xFD, flag },
                new byte[] { 0x02, 0x0F, 0x20, 0x37, 0xFD, flag },
                new byte[] { 0x04, 0x0F, 0x20, 0x37, 0xFD, flag }
            };
            foreach (byte[] packet in packets)
            {
                PackageResult result = accessor.SendData(new PackageRequestV3
                {
                    ScanboardAddr = 0x010000B5,
                    DataThree = packet
                }, true, null, false, 30000, false);
                if (result != PackageResult.Success)
                {
                    NovaMessageBox.ShowError(ModeBase.GetLangStrEx("发送失败，请检查设备连接状态！", "Device_SendFialPleaseLink"));
                    return;
                }
            }

            // Final one-byte write: 0x55 when the flag is on, 0x54 when it is off.
            accessor.SendData(new PackageRequestV3
            {
                ScanboardAddr = 0x020001A9,
                DataThree = new byte[] { (byte)(FailureLEDEliminationEn ? 0x55 : 0x54) }
            }, true, null, false, 30000, false);
        }

        /// <summary>
        /// Loads the default receiver card for the first module's driver chip type and copies its
        /// register groups over the current list, keeping the timing and scan values. It then
        /// decodes every register, so the UI and the notifications follow. A null or empty list, or
        /// a null default card, is logged and leaves the registers unchanged; exceptions are logged
        /// without a message box.
        /// </summary>
        private void SetRegisterDefaultValue(List<Register> registers)
        {
            if (registers == null || registers.Count == 0)
            {
                WriteLog(new MsgInfo
                {
                    Caption = "2169_ND芯片RegisterList为空",
                    Content = "Function = SetRegisterDefaultValue",
                    ErrLevel = ErrLevel.Error
                });
                return;
            }

            try
            {
                // Only the first module's driver chip type is used; an empty ModuleInfos throws
                // into the catch below.
                int driverChipType = CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo
                    .ModuleInfos[0].DriverChipType;
                ReceiverCard defaultCard =
                    FourthChipLoader.GetFourthGenerationReceiverCard(ModuleChipTypeHelpher.Parse(driverChipType));
                if (defaultCard == null)
                {
                    WriteLog(new MsgInfo
                    {
                        Caption = "2169_ND芯片未拿到默认接收卡对象",
                        Content = "Function = SetRegisterDefaultValue",
                        ErrLevel = ErrLevel.Error
                    });
                    return;
                }

                // Must run before the copy, which overwrites the registers these values are read
                // from.
                Dictionary<string, byte> savedParams = SaveCurrentPerformanceParams(registers);
                RegValueGroup[] groups = defaultCard.ConstData.ChipRegisterGroups;
                // Copies only as many entries as both sides have, so any extra registers keep
                // their current values.
                int count = Math.Min(registers.Count, groups.Length);
                for (int i = 0; i < count; i++)
                {
                    registers[i].R = groups[i].Red;
                    registers[i].G = groups[i].Green;
                    registers[i].B = groups[i].Blue;
                    registers[i].V = groups[i].VRed;
                }

                // Reapplied before decoding, so the UI and the notifications reflect the kept
                // values rather than the defaults.
                RestorePerformanceParams(registers, savedParams);
                foreach (Register register in registers)
                {
                    SetUCPropertyValue(register);
                }

                NovaMessageBox.Show(ModeBase.GetLangStrEx("恢复默认值成功!", "Chip_RestoreDefaultSuccess"),
                    NovaMessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                WriteLog(new MsgInfo
                {
                    Caption = "恢复默认值异常",
                    Content = ex.Message,
                    ErrLevel = ErrLevel.Error
                });
            }
        }

        /// <summary>
        /// Reads registers 2 to 6, so at least seven entries are needed; ScanNum comes from the
        /// first module's scan type rather than from a register.
        /// </summary>
        private Dictionary<string, byte> SaveCurrentPerformanceParams(List<Register> registers)
        {
            return new Dictionary<string, byte>
            {
                ["ScanNum"] = (byte)CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo
                    .ModuleInfos[0].ScanType,
                ["GclkP"] = (byte)registers[3].R.GetBitsValue(4, 0),
                ["GclkM"] = (byte)registers[2].R.GetBitsValue(4, 0),
                ["GclkN"] = (byte)registers[4].R.GetBitsValue(1, 0),
                ["PartNumPerRef1"] = (byte)registers[5].R.GetBitsValue(7, 0),
                ["PartNumPerRef2"] = (byte)registers[6].R.GetBitsValue(7, 0),
                ["PartNumPerRefV"] = (byte)registers[5].V.GetBitsValue(7, 0),
                ["CustomRefreshRateV"] = (byte)registers[5].V.GetBitsValue(15, 8),
                ["GclkCustom"] = (byte)registers[6].V.GetBitsValue(0, 0)
            };
        }

        private void RestorePerformanceParams(List<Register> registers, Dictionary<string, byte> savedParams)
        {
            // The arguments after the channel are register index, high bit and low bit. Register 0
            // bits 5 to 0 get the scan count minus one, registers 2 to 5 get their saved fields on
            // all channels, and the V parts of registers 5 and 6 get their saved byte, high byte
            // and bit.
            WriteRegisterHelper.WriteRegister(registers, RGBType.All, 0, 5, 0, (byte)(savedParams["ScanNum"] - 1));
            WriteRegisterHelper.WriteRegister(registers, RGBType.All, 3, 4, 0, savedParams["GclkP"]);
            WriteRegisterHelper.WriteRegister(registers, RGBType.All, 2, 4, 0, savedParams["GclkM"]);
            WriteRegisterHelper.WriteRegister(registers, RGBType.All, 4, 1, 0, savedParams["GclkN"]);
            WriteRegisterHelper.WriteRegister(registers, RGBType.All, 5, 7, 0, savedParams["PartNumPerRef1"]);
            WriteRegisterHelper.WriteRegister(registers, RGBType.V, 5, 7, 0, savedParams["PartNumPerRefV"]);
            WriteRegisterHelper.WriteRegister(registers, RGBType.V, 5, 15, 8, savedParams["CustomRefreshRateV"]);
            WriteRegisterHelper.WriteRegister(registers, RGBType.V, 6, 0, 0, savedParams["GclkCustom"]);
        }

        /// <summary>
        /// Drops the register list and the callbacks, so later setter calls no longer notify, and
        /// detaches the language handler; it can be called directly as well as from the finalizer.
        /// </summary>
        public void ClearReferences()
        {
            RegisterList = null;
            UCPropertyNotify = null;
            ListTransfer = null;
            ConstValue.SwitchLanguage -= UpdateLanguage;
        }
    }
}
