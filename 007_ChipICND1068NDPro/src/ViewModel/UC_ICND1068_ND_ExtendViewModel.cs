/*
 * Backs an extended WPF settings view for one LED driver chip model by mapping bindable properties
 * onto bit fields of numbered chip registers, split per red, green and blue lane or held in a
 * shared lane. Setters pass the changed fields to the UCPropertyNotify callback set by the owning
 * window. SetUCPropertyValue and SetAllRegisterToNormalMode work the other way, decoding a
 * RegisterList back into the properties. Brightness gain exists as a UI step, a register value and
 * a percentage, linked through a 128-step table. When real-time sending is on, each decode ends by
 * pushing RegisterList to the scan boards, and separate commands restore defaults and toggle
 * dead-LED repair.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using ChipCommon;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Chip_ICND1068_ND_Pro.SupportFrequency;
using Common.Log;
using Common.Params;
using Controls.MessageBox;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Nova.Base.SplashToWPF;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ChipCommonData;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.XxController;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.PDLayer.Plugins.ChipsLoader;
using Nova.SILayer.HardwareWrapper;
using Newtonsoft.Json;
using ProtocalLibComomon;
using ScanBoardAccessor;
using Singleton;
using BRARARIO.ControllerMode.Equipment;
using ThirdGenProtocolLib;

namespace Chip_ICND1068_ND_Pro.ViewModel
{
    /// <summary>
    /// 1068扩展带载参界面
    /// </summary>
    public class UC_ICND1068_ND_ExtendViewModel : ViewModelBase, IUCPropertyNotify, IChipCurrentGain
    {
        #region IChipCurrentGain

        /// <summary>
        /// Step table behind RCurrentGainP, GCurrentGainP, BCurrentGainP and the percent strings;
        /// it maps a step index 0 to 127 to a gain fraction. The constructor fills it, and each
        /// reader rebuilds it with CreateDefineCurrentGainStepInfo if it is null, so lookups never
        /// run on a null table.
        /// </summary>
        private CurrentGainStepInfo _currentGainStepInfo;

        #endregion IChipCurrentGain

       

        #region 私有变量

        /// <summary>
        /// 接收卡对象
        /// </summary>
        private readonly ReceiverCard _reciverCard;
        /// <summary>
        /// 去除坏点帮助类
        /// </summary>
        private readonly GetBadPointHelper _getBadPointHelper = new GetBadPointHelper();

        /// <summary>
        /// 去残影等级
        /// </summary>
        private byte _rShadowEliminationLevel;
        /// <summary>
        /// 
        /// </summary>
        private byte _gShadowEliminationLevel;
        /// <summary>
        /// 
        /// </summary>
        private byte _bShadowEliminationLevel;

        /// <summary>
        /// 去残影越灭
        /// </summary>
        private byte _rShadowEliminationTime;
        /// <summary>
        /// 
        /// </summary>
        private byte _gShadowEliminationTime;
        /// <summary>
        /// 
        /// </summary>
        private byte _bShadowEliminationTime;
        /// <summary>
        /// 灰阶均匀性
        /// </summary>
        private byte _lowAshUniformity;

        /// <summary>
        /// 低灰首行暗补等级
        /// </summary>
        private byte _rLowGrayFirstLineDarkCompsention;
        /// <summary>
        /// 
        /// </summary>
        private byte _gLowGrayFirstLineDarkCompsention;
        /// <summary>
        /// 
        /// </summary>
        private byte _bLowGrayFirstLineDarkCompsention;

        /// <summary>
        /// 低灰首行暗补消退
        /// </summary>
        private byte _rLowGrayFirstLineDarkCompsentionTime;
        /// <summary>
        /// 
        /// </summary>
        private byte _gLowGrayFirstLineDarkCompsentionTime;
        /// <summary>
        /// 
        /// </summary>
        private byte _bLowGrayFirstLineDarkCompsentionTime;

        /// <summary>
        /// 
        /// </summary>
        private byte _rLowAshColorCompensation;
        /// <summary>
        /// 
        /// </summary>
        private byte _gLowAshColorCompensation;
        /// <summary>
        /// 
        /// </summary>
        private byte _bLowAshColorCompensation;
        /// <summary>
        /// 
        /// </summary>
        private ObservableCollection<string> _couplingOptimizationModeList;
        /// <summary>
        /// 
        /// </summary>
        private int _rCouplingOptimizationMode;
        /// <summary>
        /// 
        /// </summary>
        private int _gCouplingOptimizationMode;
        /// <summary>
        /// 
        /// </summary>
        private int _bCouplingOptimizationMode;

        /// <summary>
        /// 
        /// </summary>
        private byte _rCouplingOptimizationFirst;
        /// <summary>
        /// 
        /// </summary>
        private byte _gCouplingOptimizationFirst;
        /// <summary>
        /// 
        /// </summary>
        private byte _bCouplingOptimizationFirst;

        /// <summary>
        /// 
        /// </summary>
        private int _maxCoupling;

        /// <summary>
        /// 
        /// </summary>
        private bool _rEnableCouplingToAdjust;
        /// <summary>
        /// 
        /// </summary>
        private bool _gEnableCouplingToAdjust;
        /// <summary>
        /// 
        /// </summary>
        private bool _bEnableCouplingToAdjust;

        /// <summary>
        /// 
        /// </summary>
        private byte _rCouplingOptimization2_1;
        /// <summary>
        /// 
        /// </summary>
        private byte _gCouplingOptimization2_1;
        /// <summary>
        /// 
        /// </summary>
        private byte _bCouplingOptimization2_1;

        /// <summary>
        /// 
        /// </summary>
        private byte _rCouplingOptimization2_2;
        /// <summary>
        /// 
        /// </summary>
        private byte _gCouplingOptimization2_2;
        /// <summary>
        /// 
        /// </summary>
        private byte _bCouplingOptimization2_2;
        /// <summary>
        /// 
        /// </summary>
        private int _selectedRSlowlyOpen;
        /// <summary>
        /// 
        /// </summary>
        private int _selectedGSlowlyOpen;
        /// <summary>
        /// 
        /// </summary>
        private int _selectedBSlowlyOpen;

        /// <summary>
        /// 
        /// </summary>
        private readonly List<Tuple<byte, byte>> SlowSpeedTuples = new List<Tuple<byte, byte>>
        {                                                                      //   UI菜单显示            寄存器
            new Tuple<byte, byte>(0,1), //         OFF              5'h1(缓开系数=5);
            new Tuple<byte, byte>(1,2), //         OP1              5'h2(缓开系数=4);
            new Tuple<byte, byte>(2,3), //         OP2              5'h3(缓开系数=3.74);
            new Tuple<byte, byte>(3,4), //         OP3              5'h4(缓开系数=3.6);
            new Tuple<byte, byte>(4,5), //         OP4              5'h5(缓开系数=3.5);
            new Tuple<byte, byte>(5,6), //         OP5              5'h6(缓开系数=3.44);
            new Tuple<byte, byte>(6,7), //         OP6              5'h7(缓开系数=3.39);
            new Tuple<byte, byte>(7,8)  //         OP7              5'h8(缓开系数=3.35);
        };
        /// <summary>
        /// 
        /// </summary>
        private bool slowlyOpenEnhancementMode;

        /// <summary>
        /// 
        /// </summary>
        private int _selectedRKneeVoltage;
        /// <summary>
        /// 
        /// </summary>
        private int _selectedGKneeVoltage;
        /// <summary>
        /// 
        /// </summary>
        private int _selectedBKneeVoltage;

        /// <summary>
        /// 
        /// </summary>
        private bool bKneeVoltageEnhancementMode;

        /// <summary>
        ///硬件坏掉的LED像素点修复开关
        /// </summary>
        private bool _failureLEDEliminationEn;
        /// <summary>
        /// 
        /// </summary>
        private ObservableCollection<string> _BlackScreenEnergyList;

        /// <summary>
        /// 
        /// </summary>
        private int _rSelectedEnergyMode;
        /// <summary>
        /// 
        /// </summary>
        private int _gSelectedEnergyMode;
        /// <summary>
        /// 
        /// </summary>
        private int _bSelectedEnergyMode;
        /// <summary>
        /// 
        /// </summary>
        private byte _rEnergyModeReg13Bit2;
        /// <summary>
        /// 
        /// </summary>
        private byte _rEnergyModeReg13Bit4;
        /// <summary>
        /// 
        /// </summary>
        private byte _rEnergyModeReg24Bit7;
        /// <summary>
        /// 
        /// </summary>
        private byte _gEnergyModeReg13Bit2;
        /// <summary>
        /// 
        /// </summary>
        private byte _gEnergyModeReg13Bit4;
        /// <summary>
        /// 
        /// </summary>
        private byte _gEnergyModeReg24Bit7;
        /// <summary>
        /// 
        /// </summary>
        private byte _bEnergyModeReg13Bit2;
        /// <summary>
        /// 
        /// </summary>
        private byte _bEnergyModeReg13Bit4;
        /// <summary>
        /// 
        /// </summary>
        private byte _bEnergyModeReg24Bit7;
        /// <summary>
        /// 
        /// </summary>
        private bool _takePhotosOptimization;
        /// <summary>
        /// 
        /// </summary>
        private bool _eletricVerifyEnable;
        /// <summary>
        /// 
        /// </summary>
        private ushort _rCurrentGain;
        /// <summary>
        /// 
        /// </summary>
        private ushort _gCurrentGain;
        /// <summary>
        /// 
        /// </summary>
        private ushort _bCurrentGain;
        /// <summary>
        /// 
        /// </summary>
        private bool synAdjustEnable;
        /// <summary>
        /// 
        /// </summary>
        private double _RCurrentGainP;
        /// <summary>
        /// 
        /// </summary>
        private double _GCurrentGainP;
        /// <summary>
        /// 
        /// </summary>
        private double _BCurrentGainP;
        /// <summary>
        /// 
        /// </summary>
        private CurrentGainStepInfo _CurrentGainStepInfo2;
        /// <summary>
        /// 亮度矫正 或坏点控制
        /// </summary>
        private byte _rCurrentGainBadPoint;
        /// <summary>
        /// 
        /// </summary>
        private byte _gCurrentGainBadPoint;
        /// <summary>
        /// 
        /// </summary>
        private byte _bCurrentGainBadPoint;
        /// <summary>
        /// 
        /// </summary>
        private bool synAdjustEnableBadPoint;

       
        /// <summary>
        /// 
        /// </summary>
        private double _RCurrentGainPBadPoint;
        /// <summary>
        /// 
        /// </summary>
        private double _GCurrentGainPBadPoint;
        /// <summary>
        /// 
        /// </summary>
        private double _BCurrentGainPBadPoint;
        /// <summary>
        /// 
        /// </summary>
        private CurrentGainStepInfo _CurrentGainStepInfo2BadPoint;

        /// <summary>
        /// Backing field for BtnSettingConfig. The getter creates the command on first read and
        /// returns that same instance afterwards, so a binding that re-reads the property keeps one
        /// command.
        /// </summary>
        private RelayCommand _btnSettingConfig;

        /// <summary>
        /// Backing field for ClickFailureLEDEliminationEn, created lazily around OnUnSetConfig. A
        /// click runs OnUnSetConfig with whatever FailureLEDEliminationEn holds at that moment.
        /// </summary>
        private RelayCommand _clickFailureLEDEliminationEn;

        private RelayCommand _btnSendData;

        /// <summary>
        /// 初始化
        /// </summary>
        public UC_ICND1068_ND_ExtendViewModel()
        {
            // 接收卡对象
            _reciverCard = CommonConstValue.Instance.ReceiverCardInstance;
            // 创建默认的亮度矫正参数列表
            this._currentGainStepInfo = CreateDefineCurrentGainStepInfo();
            // The bad-point table and CurrentGainStepInfo2 are separate instances built by the
            // same method. They are assigned through their properties, so PropertyChanged is
            // raised. Replacing either one later leaves _currentGainStepInfo as it is.
            CurrentGainStepInfo2BadPoint = CreateDefineCurrentGainStepInfo();
            CurrentGainStepInfo2 = CreateDefineCurrentGainStepInfo();
            // The option lists must exist before UpdateLanguage can run, because that handler
            // clears and refills BlackScreenEnergyList and CouplingOptimizationModeList in place,
            // and calling Clear on a null collection would throw.
            InitBlackScreenModeList();

            InitCouplingOptimizationModeList();

            // KneeVoltageItemList gets four labels, one for each value the knee voltage setters
            // allow after clamping to 0..3.
            InitCouplingModeList();

            // Removing the handler before adding it means that a second run for the same instance
            // still leaves only one subscription, so a language switch calls UpdateLanguage once
            // per view model.
            Common.Params.ConstValue.SwitchLanguage -= this.UpdateLanguage;
            Common.Params.ConstValue.SwitchLanguage += this.UpdateLanguage;
        }

        #endregion 私有变量
        /// <summary>
        /// 析构函数
        /// </summary>
        ~UC_ICND1068_ND_ExtendViewModel()
        {
            // Finalizer hook that detaches the register data, the owning window's callback and the
            // language handler through ClearReferences.
            this.ClearReferences();
        }

       /// <summary>
       /// After this runs, the setters still store values and raise PropertyChanged.
       /// NotifyRegisterChange then sends nothing because UCPropertyNotify is null, MaxCoupling
       /// falls back to 0x7F, and SendToHardwareIfEnabled returns early because RegisterList is
       /// null.
       /// </summary>
       public void ClearReferences()
        {
            RegisterList = null;
            UCPropertyNotify = null;
            ListTransfer = null;
            Common.Params.ConstValue.SwitchLanguage -= this.UpdateLanguage;
        }


        #region 带载参视图公共参数Start

        /// <summary>
        /// UC产生参数，通知到窗口，然后窗口调用发送函数
        /// </summary>
        [JsonIgnore]
        public Action<List<UCPropertyNotifyModel>> UCPropertyNotify { get; set; }

        /// <summary>
        /// 所有的寄存器列表
        /// </summary>
        public List<Register> RegisterList { get; set; }

        /// <summary>
        /// 扩展带载参视图，统一高级界面
        /// </summary>
        public List<RegisterModel> ListTransfer { get; set; }

        /// <summary>
        /// Packs one register field change into a single-item list for the window's callback.
        /// Throughout this file startBit is the high bit and endBit the low one, so (19, Red, 4, 0,
        /// v) names bits 4..0 of register 19 on the red lane. The value is cast to int without
        /// masking. If no callback is assigned, the call has no effect.
        /// </summary>
        private void NotifyRegisterChange(int index, RGBType rgbType, byte startBit, byte endBit, uint value)
        {
            var models = new List<UCPropertyNotifyModel>
            {
                new UCPropertyNotifyModel
                {
                    Index = index,
                    RGBType = rgbType,
                    StartBitIndex = startBit,
                    EndBitIndex = endBit,
                    Value = (int)value
                }
            };
            UCPropertyNotify?.Invoke(models);
        }
        /// <summary>
        /// Delivers several field changes in one callback invocation. It is used where one UI value
        /// is split across two registers, or where the same bit is written into several registers,
        /// so the receiver gets them together.
        /// </summary>
        private void NotifyRegisterChanges(List<UCPropertyNotifyModel> models)
        {
            UCPropertyNotify?.Invoke(models);
        }

        #endregion 带载参视图公共参数End

        #region 性能参数Start

        /// <summary>
        /// 去残影等级
        /// </summary>
        public byte RShadowEliminationLevel
        {
            get => _rShadowEliminationLevel;
            set
            {
                // The guard makes a repeated value a no-op. A decode that finds the register
                // already matching therefore sends nothing back through UCPropertyNotify and
                // raises no PropertyChanged.
                if (value == _rShadowEliminationLevel) return;
                _rShadowEliminationLevel = value;
                // Register 19 holds the inverse of the level in bits 4..0: level 0 writes 0x1F and
                // level 5 writes 26. Case 19 of SetUCPropertyValue subtracts the field from 0x1F
                // again, which gives back 5.
                NotifyRegisterChange(19, RGBType.Red, 4, 0, ((uint)(0x1F - value)));
                RaisePropertyChanged(nameof(RShadowEliminationLevel));
            }
        }
        /// <summary>
        /// 去残影等级
        /// </summary>
        public byte GShadowEliminationLevel
        {
            get => _gShadowEliminationLevel;
            set
            {
                if (value == _gShadowEliminationLevel) return;
                _gShadowEliminationLevel = value;
                // Green lane of register 19, using the same 0x1F-minus-level encoding as red.
                NotifyRegisterChange(19, RGBType.Green, 4, 0, ((uint)(0x1F - value)));
                RaisePropertyChanged(nameof(GShadowEliminationLevel));
            }
        }
        /// <summary>
        /// 去残影等级
        /// </summary>
        public byte BShadowEliminationLevel
        {
            get => _bShadowEliminationLevel;
            set
            {
                if (value == _bShadowEliminationLevel) return;
                _bShadowEliminationLevel = value;
                // Blue lane of register 19, again stored as 0x1F minus the level so that the
                // decode in case 19 returns the UI value.
                NotifyRegisterChange(19, RGBType.Blue, 4, 0, ((uint)(0x1F - value)));
                RaisePropertyChanged(nameof(BShadowEliminationLevel));
            }
        }

        /// <summary>
        /// 低灰首行消暗时间
        /// </summary>
        public byte RShadowEliminationTime
        {
            get => _rShadowEliminationTime;
            set
            {
                if (value == _rShadowEliminationTime) return;
                _rShadowEliminationTime = value;
                // Stored unchanged and unclamped in bits 4..0 of register 7 on the red lane. Case
                // 7 reads the same five bits back, so values 0 to 31 round-trip.
                NotifyRegisterChange(07, RGBType.Red, 4, 0, value);
                RaisePropertyChanged(nameof(RShadowEliminationTime));
            }
        }
        /// <summary>
        /// 低灰首行消暗时间
        /// </summary>
        public byte GShadowEliminationTime
        {
            get => _gShadowEliminationTime;
            set
            {
                if (value == _gShadowEliminationTime) return;
                _gShadowEliminationTime = value;
                NotifyRegisterChange(07, RGBType.Green, 4, 0, value);
                RaisePropertyChanged(nameof(GShadowEliminationTime));
            }
        }
        /// <summary>
        /// 低灰首行消暗时间
        /// </summary>
        public byte BShadowEliminationTime
        {
            get => _bShadowEliminationTime;
            set
            {
                if (value == _bShadowEliminationTime) return;
                _bShadowEliminationTime = value;
                // Blue lane of register 7. The setter passes the byte straight through into a
                // field that is five bits wide (4..0).
                NotifyRegisterChange(07, RGBType.Blue, 4, 0, value);
                RaisePropertyChanged(nameof(BShadowEliminationTime));
            }
        }

        /// <summary>
        /// 灰阶均匀性
        /// </summary>
        public byte LowAshUniformity
        {
            get => _lowAshUniformity;
            set
            {
                if (value == _lowAshUniformity) return;
                _lowAshUniformity = value;
                // One setting shared by all channels, sent on the Vsync lane of register 10 in
                // bits 7..6, a two-bit field that holds values 0 to 3. Case 10 of
                // SetUCPropertyValue reads it back from the red lane of the incoming register.
                NotifyRegisterChange(10, RGBType.Vsync, 7, 6, value);
                RaisePropertyChanged(nameof(LowAshUniformity));
            }
        }

        /// <summary>
        /// 低灰首行暗补强度
        /// </summary>
        public byte RLowGrayFirstLineDarkCompsention
        {
            get => _rLowGrayFirstLineDarkCompsention;
            set
            {
                if (value == _rLowGrayFirstLineDarkCompsention) return;
                _rLowGrayFirstLineDarkCompsention = value;
                // The five-bit strength is split across two registers: bits 4..3 go to register 15
                // bits 5..4, and bits 2..0 go to register 16 bits 7..5. Example: 19 (0b10011)
                // sends 2 to register 15 and 3 to register 16, and
                // GetLowGrayFirstLineDarkCompsention rebuilds 2 * 8 + 3 = 19.
                NotifyRegisterChanges(new List<UCPropertyNotifyModel> {
                    new UCPropertyNotifyModel
                    {
                        Index = 15,
                        RGBType = RGBType.Red,
                        StartBitIndex = 5,
                        EndBitIndex =4,
                        Value = (value&0x18) >>3
                    }, new UCPropertyNotifyModel
                    {
                        Index = 16,
                        RGBType = RGBType.Red,
                        StartBitIndex = 7,
                        EndBitIndex =5,
                        Value = (value&0x7)
                    }
                }
            );
                RaisePropertyChanged(nameof(RLowGrayFirstLineDarkCompsention));
            }
        }
        /// <summary>
        /// 低灰首行暗补强度
        /// </summary>
        public byte GLowGrayFirstLineDarkCompsention
        {
            get => _gLowGrayFirstLineDarkCompsention;
            set
            {
                if (value == _gLowGrayFirstLineDarkCompsention) return;
                _gLowGrayFirstLineDarkCompsention = value;
                // Uses the same split as red on the green lanes of registers 15 and 16, sent as
                // one batch so both halves arrive in the same callback.
                NotifyRegisterChanges(new List<UCPropertyNotifyModel> {
                    new UCPropertyNotifyModel
                    {
                        Index = 15,
                        RGBType = RGBType.Green,
                        StartBitIndex = 5,
                        EndBitIndex =4,
                        Value = (value&0x18) >>3
                    }, new UCPropertyNotifyModel
                    {
                        Index = 16,
                        RGBType = RGBType.Green,
                        StartBitIndex = 7,
                        EndBitIndex =5,
                        Value = (value&0x7)
                    }
                }
            );
                RaisePropertyChanged(nameof(GLowGrayFirstLineDarkCompsention));
            }
        }
        /// <summary>
        /// 低灰首行暗补强度
        /// </summary>
        public byte BLowGrayFirstLineDarkCompsention
        {
            get => _bLowGrayFirstLineDarkCompsention;
            set
            {
                if (value == _bLowGrayFirstLineDarkCompsention) return;
                _bLowGrayFirstLineDarkCompsention = value;
                // Blue lanes of registers 15 and 16. For 31 the high part is 3 and the low part is
                // 7, the largest pair the two fields hold.
                NotifyRegisterChanges(new List<UCPropertyNotifyModel> {
                    new UCPropertyNotifyModel
                    {
                        Index = 15,
                        RGBType = RGBType.Blue,
                        StartBitIndex = 5,
                        EndBitIndex =4,
                        Value = (value&0x18) >> 3
                    }, new UCPropertyNotifyModel
                    {
                        Index = 16,
                        RGBType = RGBType.Blue,
                        StartBitIndex = 7,
                        EndBitIndex =5,
                        Value = (value&0x7)
                    }
                }
            );
                RaisePropertyChanged(nameof(BLowGrayFirstLineDarkCompsention));
            }
        }

        /// <summary>
        /// 低灰首行暗补消退时间
        /// </summary>
        public byte RLowGrayFirstLineDarkCompsentionTime
        {
            get => _rLowGrayFirstLineDarkCompsentionTime;
            set
            {
                if (value == _rLowGrayFirstLineDarkCompsentionTime) return;
                _rLowGrayFirstLineDarkCompsentionTime = value;
                // Passed unchanged to bits 4..0 of register 8. Case 8 of SetUCPropertyValue reads
                // the same field back for each lane.
                NotifyRegisterChange(08, RGBType.Red, 4, 0, value);
                RaisePropertyChanged(nameof(RLowGrayFirstLineDarkCompsentionTime));
            }
        }
        /// <summary>
        /// 低灰首行暗补消退时间
        /// </summary>
        public byte GLowGrayFirstLineDarkCompsentionTime
        {
            get => _gLowGrayFirstLineDarkCompsentionTime;
            set
            {
                if (value == _gLowGrayFirstLineDarkCompsentionTime) return;
                _gLowGrayFirstLineDarkCompsentionTime = value;
                NotifyRegisterChange(08, RGBType.Green, 4, 0, value);
                RaisePropertyChanged(nameof(GLowGrayFirstLineDarkCompsentionTime));
            }
        }
        /// <summary>
        /// 低灰首行暗补消退时间
        /// </summary>
        public byte BLowGrayFirstLineDarkCompsentionTime
        {
            get => _bLowGrayFirstLineDarkCompsentionTime;
            set
            {
                if (value == _bLowGrayFirstLineDarkCompsentionTime) return;
                _bLowGrayFirstLineDarkCompsentionTime = value;
                // Blue lane of register 8, five-bit field 4..0, with no clamp in the setter.
                NotifyRegisterChange(08, RGBType.Blue, 4, 0, value);
                RaisePropertyChanged(nameof(BLowGrayFirstLineDarkCompsentionTime));
            }
        }

        /// <summary>
        /// 低灰色彩补偿
        /// </summary>
        public byte RLowAshColorCompensation
        {
            get => _rLowAshColorCompensation;
            set
            {
                if (value == _rLowAshColorCompensation) return;
                _rLowAshColorCompensation = value;
                // Split the same way as the dark compensation strength but into different
                // registers: bits 4..3 go to register 9 bits 5..4, and bits 2..0 go to register 24
                // bits 3..1. Example: 13 (0b01101) sends 1 and 5, and GetRLowAshColorCompensation
                // rebuilds 1 * 8 + 5 = 13.
                NotifyRegisterChanges((new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 9,
                        RGBType = RGBType.Red,
                        StartBitIndex = 5,
                        EndBitIndex = 4,
                        Value =(value&0x18)>>3
                    } ,//3bits
                    new UCPropertyNotifyModel
                    {
                        Index = 24,
                        RGBType = RGBType.Red,
                        StartBitIndex = 3,
                        EndBitIndex = 1,
                        Value = value&0x7
                    }
                }));
                RaisePropertyChanged(nameof(RLowAshColorCompensation));
            }
        }
        /// <summary>
        /// 低灰色彩补偿
        /// </summary>
        public byte GLowAshColorCompensation
        {
            get => _gLowAshColorCompensation;
            set
            {
                if (value == _gLowAshColorCompensation) return;
                _gLowAshColorCompensation = value;
                // Green lanes of registers 9 and 24, with the same two-part split as red.
                NotifyRegisterChanges((new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 9,
                        RGBType = RGBType.Green,
                        StartBitIndex = 5,
                        EndBitIndex = 4,
                        Value =(value&0x18)>>3
                    } ,//3bits
                    new UCPropertyNotifyModel
                    {
                        Index = 24,
                        RGBType = RGBType.Green,
                        StartBitIndex = 3,
                        EndBitIndex = 1,
                        Value = value&0x7
                    }
                }));
                RaisePropertyChanged(nameof(GLowAshColorCompensation));
            }
        }
        /// <summary>
        /// 低灰色彩补偿
        /// </summary>
        public byte BLowAshColorCompensation
        {
            get => _bLowAshColorCompensation;
            set
            {
                if (value == _bLowAshColorCompensation) return;
                _bLowAshColorCompensation = value;
                // Blue lanes of registers 9 and 24. Case 24 also decodes the slow-open enhancement
                // switch and the energy modes, so a read of register 24 refreshes all of these
                // together.
                NotifyRegisterChanges((new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 9,
                        RGBType = RGBType.Blue,
                        StartBitIndex = 5,
                        EndBitIndex = 4,
                        Value =(value&0x18)>>3
                    } ,//3bits
                    new UCPropertyNotifyModel
                    {
                        Index = 24,
                        RGBType = RGBType.Blue,
                        StartBitIndex = 3,
                        EndBitIndex = 1,
                        Value = value&0x7
                    }
                }));
                RaisePropertyChanged(nameof(BLowAshColorCompensation));
            }
        }

      

        /// <summary>
        /// 梳状光补偿列表
        /// </summary>
        public ObservableCollection<string> CouplingOptimizationModeList
        {
            get => _couplingOptimizationModeList;
            set
            {
                // The setter swaps the whole collection and has no equality guard. UpdateLanguage
                // instead clears and refills the existing collection, which keeps the same
                // instance bound.
                _couplingOptimizationModeList = value;
                RaisePropertyChanged(nameof(CouplingOptimizationModeList));
            }
        }

        /// <summary>
        /// 梳状光补偿模式
        /// </summary>
        public int RCouplingOptimizationMode
        {
            get => _rCouplingOptimizationMode;
            set
            {
                if (value == _rCouplingOptimizationMode) return;
                _rCouplingOptimizationMode = value;
                // The three-way mode is encoded in two one-bit fields, (register 12 bit 4,
                // register 16 bit 4): mode 0 gives (0, 0), mode 1 gives (1, 0) and mode 2 gives
                // (1, 1). GetRCouplingOptimizationMode adds the two bits, so decoding yields 0, 1
                // or 2 again.
                byte reg12Bit4 = (byte)(value == 0 ? 0 : 1);
                byte reg16Bit4 = (byte)(value == 2 ? 1 : 0);

                NotifyRegisterChanges(new List<UCPropertyNotifyModel> {
                    new UCPropertyNotifyModel
                    {
                        Index = 12,
                        RGBType = RGBType.Red,
                        StartBitIndex = 4,
                        EndBitIndex = 4,
                        Value = reg12Bit4
                    }, new UCPropertyNotifyModel
                    {
                        Index = 16,
                        RGBType = RGBType.Red,
                        StartBitIndex = 4,
                        EndBitIndex = 4,
                        Value = reg16Bit4
                    }
                });
                RaisePropertyChanged(nameof(RCouplingOptimizationMode));
            }
        }
        /// <summary>
        /// 梳状光补偿模式
        /// </summary>
        public int GCouplingOptimizationMode
        {
            get => _gCouplingOptimizationMode;
            set
            {
                if (value == _gCouplingOptimizationMode) return;
                _gCouplingOptimizationMode = value;
                // Green uses the same mapping. Any mode value other than 0 or 2 sets register 12
                // bit 4 and clears register 16 bit 4, so it is sent the same way as mode 1.
                byte reg12Bit4 = (byte)(value == 0 ? 0 : 1);
                byte reg16Bit4 = (byte)(value == 2 ? 1 : 0);

                NotifyRegisterChanges(new List<UCPropertyNotifyModel> {
                    new UCPropertyNotifyModel
                    {
                        Index = 12,
                        RGBType = RGBType.Green,
                        StartBitIndex = 4,
                        EndBitIndex = 4,
                        Value = reg12Bit4
                    }, new UCPropertyNotifyModel
                    {
                        Index = 16,
                        RGBType = RGBType.Green,
                        StartBitIndex = 4,
                        EndBitIndex = 4,
                        Value = reg16Bit4
                    }
                });
                RaisePropertyChanged(nameof(GCouplingOptimizationMode));
            }
        }
        /// <summary>
        /// 梳状光补偿模式
        /// </summary>
        public int BCouplingOptimizationMode
        {
            get => _bCouplingOptimizationMode;
            set
            {
                if (value == _bCouplingOptimizationMode) return;
                _bCouplingOptimizationMode = value;
                // Blue lanes of registers 12 and 16. The decode reads both (0, 1) and (1, 0) as 1,
                // although this setter only ever writes (0, 0), (1, 0) or (1, 1).
                byte reg12Bit4 = (byte)(value == 0 ? 0 : 1);
                byte reg16Bit4 = (byte)(value == 2 ? 1 : 0);

                NotifyRegisterChanges(new List<UCPropertyNotifyModel> {
                    new UCPropertyNotifyModel
                    {
                        Index = 12,
                        RGBType = RGBType.Blue,
                        StartBitIndex = 4,
                        EndBitIndex = 4,
                        Value = reg12Bit4
                    }, new UCPropertyNotifyModel
                    {
                        Index = 16,
                        RGBType = RGBType.Blue,
                        StartBitIndex = 4,
                        EndBitIndex =4,
                        Value = reg16Bit4
                    }
                });
                RaisePropertyChanged(nameof(BCouplingOptimizationMode));
            }
        }

        /// <summary>
        /// 梳状光补偿限制值
        /// </summary>
        public int MaxCoupling
        {

            get
            {
                // If the register list has fewer than six entries, the limit falls back to 0x7F,
                // the largest value a seven-bit field holds. Otherwise it is read live from
                // register 5, red lane, bits 6..0, so the limit follows RegisterList without
                // caching.
                if (RegisterList == null || RegisterList.Count <= 5)
                {
                    return 0x7F;
                }

                return (int)RegisterList[5].R.GetBitsValue(6, 0);

            }
            // The getter does not return _maxCoupling. Assigning only raises PropertyChanged so
            // that bindings re-read the live register value, and the guard compares against the
            // last assigned value rather than against the getter.
            set
            {
                if (_maxCoupling == value) return;
                _maxCoupling = value;
                RaisePropertyChanged(nameof(MaxCoupling));
            }

        }

        /// <summary>
        /// 红灯1行梳妆光补偿值
        /// </summary>
        public byte RCouplingOptimizationFirst
        {
            get => _rCouplingOptimizationFirst;
            set
            {
                if (value == _rCouplingOptimizationFirst) return;
                // The limit is read from register 5 through MaxCoupling on every assignment, and
                // the equality check above runs before this clamp. Example with MaxCoupling 64:
                // setting 100 stores 64 and sends 64 to register 6, bits 7..0, red lane.
                int maxValue = MaxCoupling;
                if (value > maxValue)
                {
                    value = (byte)maxValue;
                }

                _rCouplingOptimizationFirst = value;
                NotifyRegisterChange(06, RGBType.Red, 7, 0, value);
                RaisePropertyChanged(nameof(RCouplingOptimizationFirst));
            }
        }
        /// <summary>
        /// 绿灯1行梳妆光补偿值
        /// </summary>
        public byte GCouplingOptimizationFirst
        {
            get => _gCouplingOptimizationFirst;
            set
            {
                if (value == _gCouplingOptimizationFirst) return;
                int maxValue = MaxCoupling;
                if (value > maxValue)
                {
                    value = (byte)maxValue;
                }

                _gCouplingOptimizationFirst = value;
                // Green lane of register 6. All eight bits 7..0 are addressed, but the setter
                // limits the value to MaxCoupling.
                NotifyRegisterChange(06, RGBType.Green, 7, 0, value);
                RaisePropertyChanged(nameof(GCouplingOptimizationFirst));
            }
        }
        /// <summary>
        /// 蓝灯1行梳妆光补偿值
        /// </summary>
        public byte BCouplingOptimizationFirst
        {
            get => _bCouplingOptimizationFirst;
            set
            {
                if (value == _bCouplingOptimizationFirst) return;
                int maxValue = MaxCoupling;
                if (value > maxValue)
                {
                    value = (byte)maxValue;
                }


                _bCouplingOptimizationFirst = value;
                NotifyRegisterChange(06, RGBType.Blue, 7, 0, value);
                RaisePropertyChanged(nameof(BCouplingOptimizationFirst));
            }
        }

        /// <summary>
        /// 红梳妆光补偿开关
        /// </summary>
        public bool REnableCouplingToAdjust
        {
            get => _rEnableCouplingToAdjust;
            set
            {
                if (value == _rEnableCouplingToAdjust) return;
                _rEnableCouplingToAdjust = value;
                // Bit 5 of register 20 holds this switch, and bits 4..0 of the same register hold
                // RCouplingOptimization2_2. Case 20 decodes both from one register.
                NotifyRegisterChange(20, RGBType.Red, 5, 5, (uint)(value ? 1 : 0));
                RaisePropertyChanged(nameof(REnableCouplingToAdjust));
            }
        }
        /// <summary>
        /// 绿梳妆光补偿开关
        /// </summary>
        public bool GEnableCouplingToAdjust
        {
            get => _gEnableCouplingToAdjust;
            set
            {
                if (value == _gEnableCouplingToAdjust) return;
                _gEnableCouplingToAdjust = value;
                NotifyRegisterChange(20, RGBType.Green, 5, 5, (uint)(value ? 1 : 0));
                RaisePropertyChanged(nameof(GEnableCouplingToAdjust));
            }
        }
        /// <summary>
        /// 蓝梳妆光补偿开关
        /// </summary>
        public bool BEnableCouplingToAdjust
        {
            get => _bEnableCouplingToAdjust;
            set
            {
                if (value == _bEnableCouplingToAdjust) return;
                _bEnableCouplingToAdjust = value;
                NotifyRegisterChange(20, RGBType.Blue, 5, 5, (uint)(value ? 1 : 0));
                RaisePropertyChanged(nameof(BEnableCouplingToAdjust));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public byte RCouplingOptimization2_1
        {
            get => _rCouplingOptimization2_1;
            set
            {
                if (value == _rCouplingOptimization2_1) return;
                // Clamped to the five-bit field at register 21 bits 4..0, so setting 40 stores and
                // sends 31. As with the first-line values, the guard runs before the clamp.
                if (value > 0x1F)
                {
                    value = 0x1F;
                }

                _rCouplingOptimization2_1 = value;
                NotifyRegisterChange(21, RGBType.Red, 4, 0, value);
                RaisePropertyChanged(nameof(RCouplingOptimization2_1));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte GCouplingOptimization2_1
        {
            get => _gCouplingOptimization2_1;
            set
            {
                if (value == _gCouplingOptimization2_1) return;
                if (value > 0x1F)
                {
                    value = 0x1F;
                }
                _gCouplingOptimization2_1 = value;
                NotifyRegisterChange(21, RGBType.Green, 4, 0, value);
                RaisePropertyChanged(nameof(GCouplingOptimization2_1));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte BCouplingOptimization2_1
        {
            get => _bCouplingOptimization2_1;
            set
            {
                if (value == _bCouplingOptimization2_1) return;
                if (value > 0x1F)
                {
                    value = 0x1F;
                }
                _bCouplingOptimization2_1 = value;
                NotifyRegisterChange(21, RGBType.Blue, 4, 0, value);
                RaisePropertyChanged(nameof(BCouplingOptimization2_1));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public byte RCouplingOptimization2_2
        {
            get => _rCouplingOptimization2_2;
            set
            {
                if (value == _rCouplingOptimization2_2) return;
                _rCouplingOptimization2_2 = value;
                // Unlike the 2_1 values, there is no clamp here. The value goes straight to
                // register 20 bits 4..0, next to the switch in bit 5.
                NotifyRegisterChange(20, RGBType.Red, 4, 0, value);
                RaisePropertyChanged(nameof(RCouplingOptimization2_2));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte GCouplingOptimization2_2
        {
            get => _gCouplingOptimization2_2;
            set
            {
                if (value == _gCouplingOptimization2_2) return;
                _gCouplingOptimization2_2 = value;
                NotifyRegisterChange(20, RGBType.Green, 4, 0, value);
                RaisePropertyChanged(nameof(GCouplingOptimization2_2));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte BCouplingOptimization2_2
        {
            get => _bCouplingOptimization2_2;
            set
            {
                if (value == _bCouplingOptimization2_2) return;
                _bCouplingOptimization2_2 = value;
                NotifyRegisterChange(20, RGBType.Blue, 4, 0, value);
                RaisePropertyChanged(nameof(BCouplingOptimization2_2));
            }
        }

        /// <summary>
        /// 缓开启系数——红
        /// </summary>
        public int SelectedRSlowlyOpen
        {
            get => _selectedRSlowlyOpen;
            set
            {
                if (value == _selectedRSlowlyOpen) return;
                _selectedRSlowlyOpen = value;
                // The combo index is converted through SlowSpeedTuples before sending: index 0
                // sends 1, index 3 sends 4 and index 7 sends 8. An index outside 0..7 finds no
                // entry and sends 0.
                NotifyRegisterChange(18, RGBType.Red, 7, 5, GetOrSetSlowSpeedOpen((byte)value, false));
                RaisePropertyChanged(nameof(SelectedRSlowlyOpen));
            }
        }
        /// <summary>
        /// 缓开启系数——绿
        /// </summary>
        public int SelectedGSlowlyOpen
        {
            get => _selectedGSlowlyOpen;
            set
            {
                if (value == _selectedGSlowlyOpen) return;
                _selectedGSlowlyOpen = value;
                NotifyRegisterChange(18, RGBType.Green, 7, 5, GetOrSetSlowSpeedOpen((byte)value, false));
                RaisePropertyChanged(nameof(SelectedGSlowlyOpen));
            }
        }
        /// <summary>
        /// 缓开启系数——蓝
        /// </summary>
        public int SelectedBSlowlyOpen
        {
            get => _selectedBSlowlyOpen;
            set
            {
                if (value == _selectedBSlowlyOpen) return;
                _selectedBSlowlyOpen = value;
                NotifyRegisterChange(18, RGBType.Blue, 7, 5, GetOrSetSlowSpeedOpen((byte)value, false));
                RaisePropertyChanged(nameof(SelectedBSlowlyOpen));
            }
        }
        /// <summary>
        /// 缓开启强化模式
        /// </summary>
        public bool SlowlyOpenEnhancementMode
        {
            get => slowlyOpenEnhancementMode;
            set
            {
                if (value == slowlyOpenEnhancementMode) return;
                slowlyOpenEnhancementMode = value;
                // A single setting for all channels, held in bit 4 of register 24's Vsync lane.
                // Case 24 reads it from the red lane of the incoming register.
                NotifyRegisterChange(24, RGBType.Vsync, 4, 4, (uint)(value ? 1 : 0));
                RaisePropertyChanged(nameof(SlowlyOpenEnhancementMode));
            }
        }

        /// <summary>
        /// 门 限 电 压—红
        /// </summary>
        public int SelectedRKneeVoltage
        {
            get => _selectedRKneeVoltage;
            set
            {
                if (value == _selectedRKneeVoltage) return;
                // Clamped to 0..3 to match the two-bit field at register 18 bits 3..2 and the four
                // KneeVoltageItemList entries. A negative value becomes 0, and 9 becomes 3.
                if (value < 0) value = 0;
                if (value > 3) value = 3;

                _selectedRKneeVoltage = value;
                NotifyRegisterChange(18, RGBType.Red, 3, 2, (byte)value);
                RaisePropertyChanged(nameof(SelectedRKneeVoltage));
            }
        }
        /// <summary>
        /// 门 限 电 压—绿
        /// </summary>
        public int SelectedGKneeVoltage
        {
            get => _selectedGKneeVoltage;
            set
            {
                if (value == _selectedGKneeVoltage) return;
                if (value < 0) value = 0;
                if (value > 3) value = 3;

                _selectedGKneeVoltage = value;
                // Green lane of register 18, which shares the register with the slow-open code in
                // bits 7..5.
                NotifyRegisterChange(18, RGBType.Green, 3, 2, (byte)value);
                RaisePropertyChanged(nameof(SelectedGKneeVoltage));
            }
        }
        /// <summary>
        /// 门 限 电 压—蓝
        /// </summary>
        public int SelectedBKneeVoltage
        {
            get => _selectedBKneeVoltage;
            set
            {
                if (value == _selectedBKneeVoltage) return;
                if (value < 0) value = 0;
                if (value > 3) value = 3;

                _selectedBKneeVoltage = value;
                NotifyRegisterChange(18, RGBType.Blue, 3, 2, (byte)value);
                RaisePropertyChanged(nameof(SelectedBKneeVoltage));
            }
        }
        /// <summary>
        /// 门 限 电 压 强 化 模 式
        /// </summary>
        public bool BKneeVoltageEnhancementMode
        {
            get => bKneeVoltageEnhancementMode;
            set
            {
                if (value == bKneeVoltageEnhancementMode) return;
                bKneeVoltageEnhancementMode = value;
                // Bit 6 of register 25's Vsync lane. Case 25 reads it from the red lane.
                NotifyRegisterChange(25, RGBType.Vsync, 6, 6, (uint)(value ? 1 : 0));
                RaisePropertyChanged(nameof(BKneeVoltageEnhancementMode));
            }
        }

        /// <summary>
        ///  坏点消除开关（如果硬件子卡上好的灯珠连续三盏为暗，那么可以开启这个开关把）
        /// </summary>
        public bool FailureLEDEliminationEn
        {
            get => _failureLEDEliminationEn;
            set
            {
                // This write to the receiver card object happens before the equality guard. It is
                // therefore refreshed on every assignment, including repeats of the current value
                // and propagation from other linked views.
                _reciverCard.Scanboard02Info.IsCommonStarSwipPoint = value;
                if (_failureLEDEliminationEn == value) return;
                _failureLEDEliminationEn = value;
                // Bit 1 of register 14. OnUnSetConfig writes the same bit into RegisterList before
                // sending the repair sequence, so both the click path and this notification carry
                // the flag.
                NotifyRegisterChange(14, RGBType.Vsync, 1, 1, (uint)(value ? 1 : 0));

                RaisePropertyChanged(nameof(FailureLEDEliminationEn));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public ObservableCollection<string> BlackScreenEnergyList
        {
            get => _BlackScreenEnergyList;
            set
            {
                // There is no guard, so every assignment raises PropertyChanged. UpdateLanguage
                // refills the existing collection instead of assigning a new one.
                _BlackScreenEnergyList = value;
                RaisePropertyChanged(nameof(BlackScreenEnergyList));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public int RSelectedEnergyMode
        {
            get => _rSelectedEnergyMode;
            set
            {
                if (value == _rSelectedEnergyMode) return;
                _rSelectedEnergyMode = value;
                // Mode to bits, as (register 13 bit 2, register 13 bit 4, register 24 bit 7): mode
                // 0 gives (0, 0, 0), mode 1 gives (1, 1, 0) and mode 2 gives (1, 1, 1). Any value
                // other than 0 or 2 is encoded like 1.
                byte reg13Bit2 = (byte)(value == 0 ? 0 : 1);
                byte reg13Bit4 = (byte)(value == 0 ? 0 : 1);
                byte reg24Bit7 = (byte)(value == 2 ? 1 : 0);

                // Each bit property sends its own one-field notification and then re-derives the
                // mode from RegisterList. Moving from mode 1 to mode 2 changes only register 24
                // bit 7, so the two bit-13 setters stop at their guards and a single notification
                // goes out.
                REnergyModeReg13Bit2 = reg13Bit2;
                REnergyModeReg13Bit4 = reg13Bit4;
                REnergyModeReg24Bit7 = reg24Bit7;
                RaisePropertyChanged(nameof(RSelectedEnergyMode));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte REnergyModeReg13Bit2
        {
            get => _rEnergyModeReg13Bit2;
            set
            {
                // Sends bit 2 of register 13 directly through UCPropertyNotify rather than through
                // NotifyRegisterChange. A null callback skips it in the same way.
                if (_rEnergyModeReg13Bit2 == value) return;
                _rEnergyModeReg13Bit2 = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 13,
                        RGBType = RGBType.Red,
                        StartBitIndex = 2,
                        EndBitIndex = 2,
                        Value = value
                    }
                });

                // The mode is re-derived from RegisterList, not from the value just set, and only
                // when the list reaches index 24. It writes _rSelectedEnergyMode directly, so the
                // RSelectedEnergyMode setter and its three notifications do not run again.
                if (RegisterList != null && RegisterList.Count > 24)
                {
                    var redReg13Bit2 = (byte)RegisterList[13].R.GetBitsValue(2, 2);
                    var redReg13Bit4 = (byte)RegisterList[13].R.GetBitsValue(4, 4);
                    var redReg24Bit7 = (byte)RegisterList[24].R.GetBitsValue(7, 7);
                    // Only the three patterns that RSelectedEnergyMode writes are recognised. A
                    // mixed pattern such as (1, 0, 0) is shown as mode 0.
                    if (redReg13Bit2 == 0 && redReg13Bit4 == 0 && redReg24Bit7 == 0)
                    {
                        _rSelectedEnergyMode = 0;
                    }
                    else if (redReg13Bit2 == 1 && redReg13Bit4 == 1 && redReg24Bit7 == 0)
                    {
                        _rSelectedEnergyMode = 1;
                    }
                    else if (redReg13Bit2 == 1 && redReg13Bit4 == 1 && redReg24Bit7 == 1)
                    {
                        _rSelectedEnergyMode = 2;
                    }
                    else
                    {
                        _rSelectedEnergyMode = 0;
                    }
                    RaisePropertyChanged(nameof(RSelectedEnergyMode));
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte REnergyModeReg13Bit4
        {
            get => _rEnergyModeReg13Bit4;
            set
            {
                // In the mode mapping, bit 4 of register 13 always takes the same value as bit 2,
                // so the two change together when switching between mode 0 and the other modes.
                if (_rEnergyModeReg13Bit4 == value) return;
                _rEnergyModeReg13Bit4 = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 13,
                        RGBType = RGBType.Red,
                        StartBitIndex = 4,
                        EndBitIndex = 4,
                        Value = value
                    }
                });

                if (RegisterList != null && RegisterList.Count > 24)
                {
                    var redReg13Bit2 = (byte)RegisterList[13].R.GetBitsValue(2, 2);
                    var redReg13Bit4 = (byte)RegisterList[13].R.GetBitsValue(4, 4);
                    var redReg24Bit7 = (byte)RegisterList[24].R.GetBitsValue(7, 7);
                    if (redReg13Bit2 == 0 && redReg13Bit4 == 0 && redReg24Bit7 == 0)
                    {
                        _rSelectedEnergyMode = 0;
                    }
                    else if (redReg13Bit2 == 1 && redReg13Bit4 == 1 && redReg24Bit7 == 0)
                    {
                        _rSelectedEnergyMode = 1;
                    }
                    else if (redReg13Bit2 == 1 && redReg13Bit4 == 1 && redReg24Bit7 == 1)
                    {
                        _rSelectedEnergyMode = 2;
                    }
                    else
                    {
                        _rSelectedEnergyMode = 0;
                    }
                    RaisePropertyChanged(nameof(RSelectedEnergyMode));
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte REnergyModeReg24Bit7
        {
            get => _rEnergyModeReg24Bit7;
            set
            {
                // Bit 7 of register 24 is what separates mode 1 from mode 2. On the red lane it
                // shares register 24 with the low colour compensation bits 3..1.
                if (_rEnergyModeReg24Bit7 == value) return;
                _rEnergyModeReg24Bit7 = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 24,
                        RGBType = RGBType.Red,
                        StartBitIndex = 7,
                        EndBitIndex = 7,
                        Value = value
                    }
                });
                if (RegisterList != null && RegisterList.Count > 24)
                {
                    var redReg13Bit2 = (byte)RegisterList[13].R.GetBitsValue(2, 2);
                    var redReg13Bit4 = (byte)RegisterList[13].R.GetBitsValue(4, 4);
                    var redReg24Bit7 = (byte)RegisterList[24].R.GetBitsValue(7, 7);
                    if (redReg13Bit2 == 0 && redReg13Bit4 == 0 && redReg24Bit7 == 0)
                    {
                        _rSelectedEnergyMode = 0;
                    }
                    else if (redReg13Bit2 == 1 && redReg13Bit4 == 1 && redReg24Bit7 == 0)
                    {
                        _rSelectedEnergyMode = 1;
                    }
                    else if (redReg13Bit2 == 1 && redReg13Bit4 == 1 && redReg24Bit7 == 1)
                    {
                        _rSelectedEnergyMode = 2;
                    }
                    else
                    {
                        _rSelectedEnergyMode = 0;
                    }
                    RaisePropertyChanged(nameof(RSelectedEnergyMode));
                }

            }
        }
        /// <summary>
        /// 
        /// </summary>
        public int GSelectedEnergyMode
        {
            get => _gSelectedEnergyMode;
            set
            {
                if (value == _gSelectedEnergyMode) return;
                // Green mode uses the same three-bit encoding as red, on the green lanes of
                // registers 13 and 24.
                _gSelectedEnergyMode = value;
                byte reg13Bit2 = (byte)(value == 0 ? 0 : 1);
                byte reg13Bit4 = (byte)(value == 0 ? 0 : 1);
                byte reg24Bit7 = (byte)(value == 2 ? 1 : 0);

                GEnergyModeReg13Bit2 = reg13Bit2;
                GEnergyModeReg13Bit4 = reg13Bit4;
                GEnergyModeReg24Bit7 = reg24Bit7;

                RaisePropertyChanged(nameof(GSelectedEnergyMode));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte GEnergyModeReg13Bit2
        {
            get => _gEnergyModeReg13Bit2;
            set
            {
                if (_gEnergyModeReg13Bit2 == value) return;
                _gEnergyModeReg13Bit2 = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 13,
                        RGBType = RGBType.Green,
                        StartBitIndex = 2,
                        EndBitIndex = 2,
                        Value = value
                    }
                });

                // Re-derived from the green lane of RegisterList, and as for red, only when at
                // least 25 registers are present.
                if (RegisterList != null && RegisterList.Count > 24)
                {
                    var greenReg13Bit2 = (byte)RegisterList[13].G.GetBitsValue(2, 2);
                    var greenReg13Bit4 = (byte)RegisterList[13].G.GetBitsValue(4, 4);
                    var greenReg24Bit7 = (byte)RegisterList[24].G.GetBitsValue(7, 7);
                    if (greenReg13Bit2 == 0 && greenReg13Bit4 == 0 && greenReg24Bit7 == 0)
                    {
                        _gSelectedEnergyMode = 0;
                    }
                    else if (greenReg13Bit2 == 1 && greenReg13Bit4 == 1 && greenReg24Bit7 == 0)
                    {
                        _gSelectedEnergyMode = 1;
                    }
                    else if (greenReg13Bit2 == 1 && greenReg13Bit4 == 1 && greenReg24Bit7 == 1)
                    {
                        _gSelectedEnergyMode = 2;
                    }
                    else
                    {
                        _gSelectedEnergyMode = 0;
                    }

                    RaisePropertyChanged(nameof(GSelectedEnergyMode));
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte GEnergyModeReg13Bit4
        {
            get => _gEnergyModeReg13Bit4;
            set
            {
                if (_gEnergyModeReg13Bit4 == value) return;
                _gEnergyModeReg13Bit4 = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 13,
                        RGBType = RGBType.Green,
                        StartBitIndex = 4,
                        EndBitIndex = 4,
                        Value = value
                    }
                });

                if (RegisterList != null && RegisterList.Count > 24)
                {
                    var greenReg13Bit2 = (byte)RegisterList[13].G.GetBitsValue(2, 2);
                    var greenReg13Bit4 = (byte)RegisterList[13].G.GetBitsValue(4, 4);
                    var greenReg24Bit7 = (byte)RegisterList[24].G.GetBitsValue(7, 7);
                    if (greenReg13Bit2 == 0 && greenReg13Bit4 == 0 && greenReg24Bit7 == 0)
                    {
                        _gSelectedEnergyMode = 0;
                    }
                    else if (greenReg13Bit2 == 1 && greenReg13Bit4 == 1 && greenReg24Bit7 == 0)
                    {
                        _gSelectedEnergyMode = 1;
                    }
                    else if (greenReg13Bit2 == 1 && greenReg13Bit4 == 1 && greenReg24Bit7 == 1)
                    {
                        _gSelectedEnergyMode = 2;
                    }
                    else
                    {
                        _gSelectedEnergyMode = 0;
                    }

                    RaisePropertyChanged(nameof(GSelectedEnergyMode));
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte GEnergyModeReg24Bit7
        {
            get => _gEnergyModeReg24Bit7;
            set
            {
                if (_gEnergyModeReg24Bit7 == value) return;
                _gEnergyModeReg24Bit7 = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 24,
                        RGBType = RGBType.Green,
                        StartBitIndex = 7,
                        EndBitIndex = 7,
                        Value = value
                    }
                });
                if (RegisterList != null && RegisterList.Count > 24)
                {
                    var greenReg13Bit2 = (byte)RegisterList[13].G.GetBitsValue(2, 2);
                    var greenReg13Bit4 = (byte)RegisterList[13].G.GetBitsValue(4, 4);
                    var greenReg24Bit7 = (byte)RegisterList[24].G.GetBitsValue(7, 7);
                    if (greenReg13Bit2 == 0 && greenReg13Bit4 == 0 && greenReg24Bit7 == 0)
                    {
                        _gSelectedEnergyMode = 0;
                    }
                    else if (greenReg13Bit2 == 1 && greenReg13Bit4 == 1 && greenReg24Bit7 == 0)
                    {
                        _gSelectedEnergyMode = 1;
                    }
                    else if (greenReg13Bit2 == 1 && greenReg13Bit4 == 1 && greenReg24Bit7 == 1)
                    {
                        _gSelectedEnergyMode = 2;
                    }
                    else
                    {
                        _gSelectedEnergyMode = 0;
                    }

                    RaisePropertyChanged(nameof(GSelectedEnergyMode));
                }

            }
        }
        /// <summary>
        /// 
        /// </summary>
        public int BSelectedEnergyMode
        {
            get => _bSelectedEnergyMode;
            set
            {
                // When encoding, any value other than 0 or 2 is treated as mode 1. The stored
                // field keeps the raw value until a bit setter re-derives it from RegisterList.
                if (value == _bSelectedEnergyMode) return;
                _bSelectedEnergyMode = value;
                byte reg13Bit2 = (byte)(value == 0 ? 0 : 1);
                byte reg13Bit4 = (byte)(value == 0 ? 0 : 1);
                byte reg24Bit7 = (byte)(value == 2 ? 1 : 0);

                BEnergyModeReg13Bit2 = reg13Bit2;
                BEnergyModeReg13Bit4 = reg13Bit4;
                BEnergyModeReg24Bit7 = reg24Bit7;

                RaisePropertyChanged(nameof(BSelectedEnergyMode));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte BEnergyModeReg13Bit2
        {
            get => _bEnergyModeReg13Bit2;
            set
            {
                if (_bEnergyModeReg13Bit2 == value) return;
                _bEnergyModeReg13Bit2 = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 13,
                        RGBType = RGBType.Blue,
                        StartBitIndex = 2,
                        EndBitIndex = 2,
                        Value = value
                    }
                });

                // Reads the blue lane of RegisterList after notifying, so the displayed mode
                // reflects whatever that list holds at this moment.
                if (RegisterList != null && RegisterList.Count > 24)
                {
                    var blueReg13Bit2 = (byte)RegisterList[13].B.GetBitsValue(2, 2);
                    var blueReg13Bit4 = (byte)RegisterList[13].B.GetBitsValue(4, 4);
                    var blueReg24Bit7 = (byte)RegisterList[24].B.GetBitsValue(7, 7);
                    if (blueReg13Bit2 == 0 && blueReg13Bit4 == 0 && blueReg24Bit7 == 0)
                    {
                        _bSelectedEnergyMode = 0;
                    }
                    else if (blueReg13Bit2 == 1 && blueReg13Bit4 == 1 && blueReg24Bit7 == 0)
                    {
                        _bSelectedEnergyMode = 1;
                    }
                    else if (blueReg13Bit2 == 1 && blueReg13Bit4 == 1 && blueReg24Bit7 == 1)
                    {
                        _bSelectedEnergyMode = 2;
                    }
                    else
                    {
                        _bSelectedEnergyMode = 0;
                    }

                    RaisePropertyChanged(nameof(BSelectedEnergyMode));
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte BEnergyModeReg13Bit4
        {
            get => _bEnergyModeReg13Bit4;
            set
            {
                if (_bEnergyModeReg13Bit4 == value) return;
                _bEnergyModeReg13Bit4 = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 13,
                        RGBType = RGBType.Blue,
                        StartBitIndex = 4,
                        EndBitIndex = 4,
                        Value = value
                    }
                });

                if (RegisterList != null && RegisterList.Count > 24)
                {
                    var blueReg13Bit2 = (byte)RegisterList[13].B.GetBitsValue(2, 2);
                    var blueReg13Bit4 = (byte)RegisterList[13].B.GetBitsValue(4, 4);
                    var blueReg24Bit7 = (byte)RegisterList[24].B.GetBitsValue(7, 7);
                    if (blueReg13Bit2 == 0 && blueReg13Bit4 == 0 && blueReg24Bit7 == 0)
                    {
                        _bSelectedEnergyMode = 0;
                    }
                    else if (blueReg13Bit2 == 1 && blueReg13Bit4 == 1 && blueReg24Bit7 == 0)
                    {
                        _bSelectedEnergyMode = 1;
                    }
                    else if (blueReg13Bit2 == 1 && blueReg13Bit4 == 1 && blueReg24Bit7 == 1)
                    {
                        _bSelectedEnergyMode = 2;
                    }
                    else
                    {
                        _bSelectedEnergyMode = 0;
                    }

                    RaisePropertyChanged(nameof(BSelectedEnergyMode));
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public byte BEnergyModeReg24Bit7
        {
            get => _bEnergyModeReg24Bit7;
            set
            {
                if (_bEnergyModeReg24Bit7 == value) return;
                _bEnergyModeReg24Bit7 = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 24,
                        RGBType = RGBType.Blue,
                        StartBitIndex = 7,
                        EndBitIndex = 7,
                        Value = value
                    }
                });
                if (RegisterList != null && RegisterList.Count > 24)
                {
                    var blueReg13Bit2 = (byte)RegisterList[13].B.GetBitsValue(2, 2);
                    var blueReg13Bit4 = (byte)RegisterList[13].B.GetBitsValue(4, 4);
                    var blueReg24Bit7 = (byte)RegisterList[24].B.GetBitsValue(7, 7);
                    if (blueReg13Bit2 == 0 && blueReg13Bit4 == 0 && blueReg24Bit7 == 0)
                    {
                        _bSelectedEnergyMode = 0;
                    }
                    else if (blueReg13Bit2 == 1 && blueReg13Bit4 == 1 && blueReg24Bit7 == 0)
                    {
                        _bSelectedEnergyMode = 1;
                    }
                    else if (blueReg13Bit2 == 1 && blueReg13Bit4 == 1 && blueReg24Bit7 == 1)
                    {
                        _bSelectedEnergyMode = 2;
                    }
                    else
                    {
                        _bSelectedEnergyMode = 0;
                    }

                    RaisePropertyChanged(nameof(BSelectedEnergyMode));
                }
            }
        }

        #endregion 性能参数End

        #region 带载参Start

        /// <summary>
        /// 切换低灰优化
        /// </summary>
        public bool TakePhotosOptimization
        {
            get => _takePhotosOptimization;
            set
            {
                if (value == _takePhotosOptimization) return;
                _takePhotosOptimization = value;
                // Inverted: true writes 0 to register 10 bit 5, and false writes 1. Case 10 maps a
                // 0 back to true.
                NotifyRegisterChange(10, RGBType.Vsync, 5, 5, (uint)(value ? 0 : 1)); // 寄存器值 1： 关闭（电气验证） 0： 打开（性能模式）
                RaisePropertyChanged(nameof(TakePhotosOptimization));
            }
        }

        /// <summary>
        /// 切换电气验证
        /// </summary>
        public bool EletricVerifyEnable
        {
            get => _eletricVerifyEnable;
            set
            {
                if (value == _eletricVerifyEnable) return;
                _eletricVerifyEnable = value;
                // The same bit 7 is written on the Shift lane of registers 2, 3, 11 and 12 in one
                // batch. Cases 11 and 12 of SetUCPropertyValue read it back from the red lane of
                // either register.
                var uintValue = (byte)(value ? 1 : 0);
                NotifyRegisterChanges(new List<UCPropertyNotifyModel>
                {
                    new UCPropertyNotifyModel
                    {
                        Index = 2,
                        RGBType = RGBType.Shift,
                        StartBitIndex = 7,
                        EndBitIndex = 7,
                        Value = uintValue  // 寄存器值 1： 启动（电气验证） 0： 关闭（性能模式）
                    },
                    new UCPropertyNotifyModel
                    {
                        Index = 3,
                        RGBType = RGBType.Shift,
                        StartBitIndex = 7,
                        EndBitIndex = 7,
                        Value = uintValue  // 寄存器值 1： 启动（电气验证） 0： 关闭（性能模式）
                    },
                    new UCPropertyNotifyModel
                    {
                        Index = 11,
                        RGBType = RGBType.Shift,
                        StartBitIndex = 7,
                        EndBitIndex = 7,
                        Value = uintValue  // 寄存器值 1： 启动（电气验证） 0： 关闭（性能模式）
                    },
                    new UCPropertyNotifyModel
                    {
                        Index = 12,
                        RGBType = RGBType.Shift,
                        StartBitIndex = 7,
                        EndBitIndex = 7,
                        Value = uintValue  // 寄存器值 1： 启动（电气验证） 0： 关闭（性能模式）
                    }
                });
                RaisePropertyChanged(nameof(EletricVerifyEnable));
            }
        }

        /// <summary>
        /// 红灯亮度矫正
        /// </summary>
        public ushort RCurrentGain
        {
            get => _rCurrentGain;
            set
            {
                if (value == _rCurrentGain) return;
                _rCurrentGain = value;
                // Red
                var models = new List<UCPropertyNotifyModel>();
                // Register 17 holds the converted register value, not the UI step.
                // CurrentGainToRegValue gives 42 for step 0 and 170 for step 86, skipping register
                // values 128..169.
                models.Add(
                    new UCPropertyNotifyModel
                    {
                        Index = 17,
                        RGBType = RGBType.Red,
                        StartBitIndex = 7,
                        EndBitIndex = 0,
                        Value = CurrentGainToRegValue(value)
                    }
                );
                UCPropertyNotify?.Invoke(models);
                RaisePropertyChanged(nameof(RCurrentGain));
                // Updates the percent text and RCurrentGainP. That chain calls back into this
                // setter with the same step, where the equality guard stops it.
                this.UpdateRCurrentGainPercent(value);
                // With sync on, the other two channels take the same step. Their setters then try
                // to set red again, which the guard ends, so each channel is sent once per change.
                if (SynAdjustEnable)
                {
                    GCurrentGain = value;
                    BCurrentGain = value;
                }
            }
        }
        /// <summary>
        /// 绿灯亮度矫正
        /// </summary>
        public ushort GCurrentGain
        {

            get => _gCurrentGain;
            set
            {
                if (value == _gCurrentGain) return;
                _gCurrentGain = value;
                // Green
                var models = new List<UCPropertyNotifyModel>();
                models.Add(
                    new UCPropertyNotifyModel
                    {
                        Index = 17,
                        RGBType = RGBType.Green,
                        StartBitIndex = 7,
                        EndBitIndex = 0,
                        Value = CurrentGainToRegValue(value)
                    }
                );
                UCPropertyNotify?.Invoke(models);
                RaisePropertyChanged(nameof(GCurrentGain));
                this.UpdateGCurrentGainPercent(value);
                // Green-driven sync sets red first and then blue. Each of them reaches a guard
                // when it tries to echo the value back.
                if (SynAdjustEnable)
                {
                    RCurrentGain = value;
                    BCurrentGain = value;
                }
            }
        }

        /// <summary>
        /// 蓝灯亮度矫正
        /// </summary>
        public ushort BCurrentGain
        {
            get => _bCurrentGain;
            set
            {
                if (value == _bCurrentGain) return;
                _bCurrentGain = value;
                // Blue
                var models = new List<UCPropertyNotifyModel>();
                models.Add(
                    new UCPropertyNotifyModel
                    {
                        Index = 17,
                        RGBType = RGBType.Blue,
                        StartBitIndex = 7,
                        EndBitIndex = 0,
                        Value = CurrentGainToRegValue(value)
                    }
                );
                UCPropertyNotify?.Invoke(models);
                RaisePropertyChanged(nameof(BCurrentGain));
                this.UpdateBCurrentGainPercent(value);
                if (SynAdjustEnable)
                {
                    RCurrentGain = value;
                    GCurrentGain = value;
                }
            }
        }
        /// <summary>
        /// 同步调节开关
        /// </summary>
        public bool SynAdjustEnable
        {
            get => synAdjustEnable;
            set
            {
                if (value == synAdjustEnable) return;
                synAdjustEnable = value;
                // Global
                var models = new List<UCPropertyNotifyModel>();
                // The sync state travels as bit 0 of global register 0, and the bad-point sync
                // uses bit 1 of the same register. Setting the flag does not copy gains between
                // channels by itself; the copy happens on the next gain change.
                models.Add(
                    new UCPropertyNotifyModel
                    {
                        Index = 0,
                        RGBType = RGBType.Global,
                        StartBitIndex = 0,
                        EndBitIndex = 0,
                        Value = value ? 1 : 0
                    }
                );
                UCPropertyNotify?.Invoke(models);
                RaisePropertyChanged(nameof(SynAdjustEnable));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private string _rCurrentGainPercent = "0%";

        /// <summary>
        /// 
        /// </summary>
        private string _gCurrentGainPercent = "0%";

        /// <summary>
        /// 
        /// </summary>
        private string _bCurrentGainPercent = "0%";

        /// <summary>
        /// 
        /// </summary>
        public string RCurrentGainPercent
        {
            get => _rCurrentGainPercent;
            set
            {
                // There is no guard here, so every assignment raises PropertyChanged, even when
                // the text is the same.
                _rCurrentGainPercent = value;
                RaisePropertyChanged(nameof(RCurrentGainPercent));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public string GCurrentGainPercent
        {
            get => _gCurrentGainPercent;
            set
            {
                _gCurrentGainPercent = value;
                RaisePropertyChanged(nameof(GCurrentGainPercent));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public string BCurrentGainPercent
        {
            get => _bCurrentGainPercent;
            set
            {
                _bCurrentGainPercent = value;
                RaisePropertyChanged(nameof(BCurrentGainPercent));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public double RCurrentGainP
        {
            get => _RCurrentGainP;
            set
            {
                if (value == _RCurrentGainP) return;
                // Rebuilt if null, so the lookup below always has 128 steps to search.
                if (this._currentGainStepInfo == null)
                {
                    // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表

                    // 创建默认的亮度矫正参数列表
                    this._currentGainStepInfo = CreateDefineCurrentGainStepInfo();
                }
                // Snaps the typed percentage to the nearest table step. Example: 80 is nearest to
                // step 38 (0.5 + 38/128 = 79.6875 %), so 79.69 is stored and RCurrentGain becomes
                // 38, which is sent as register value 80.
                var index = this.GetNearIndex(value);
                _RCurrentGainP = Math.Round(_currentGainStepInfo.GainStepMapping[index].CurrentGain * 100, 2);
                RaisePropertyChanged(nameof(RCurrentGainP));
                // Assigning RCurrentGain sends the register. Through UpdateRCurrentGainPercent it
                // also sets RCurrentGainP to the same rounded value, which the guard at the top
                // turns into a no-op.
                this.RCurrentGain = (ushort)_currentGainStepInfo.GainStepMapping[index].RegistorValue;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public double GCurrentGainP
        {
            get => _GCurrentGainP;
            set
            {
                if (value == _GCurrentGainP) return;
                if (this._currentGainStepInfo == null)
                {
                    // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表

                    // 创建默认的亮度矫正参数列表
                    this._currentGainStepInfo = CreateDefineCurrentGainStepInfo();
                }
                var index = this.GetNearIndex(value);
                _GCurrentGainP = Math.Round(_currentGainStepInfo.GainStepMapping[index].CurrentGain * 100, 2);
                RaisePropertyChanged(nameof(GCurrentGainP));
                this.GCurrentGain = (ushort)_currentGainStepInfo.GainStepMapping[index].RegistorValue;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public double BCurrentGainP
        {
            get => _BCurrentGainP;
            set
            {
                if (value == _BCurrentGainP) return;
                if (this._currentGainStepInfo == null)
                {
                    // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表

                    // 创建默认的亮度矫正参数列表
                    this._currentGainStepInfo = CreateDefineCurrentGainStepInfo();
                }
                var index = this.GetNearIndex(value);
                // Blue follows the same snap. With sync on, the BCurrentGain assignment that
                // follows also moves red and green to the same step.
                _BCurrentGainP = Math.Round(_currentGainStepInfo.GainStepMapping[index].CurrentGain * 100, 2);
                RaisePropertyChanged(nameof(BCurrentGainP));
                this.BCurrentGain = (ushort)_currentGainStepInfo.GainStepMapping[index].RegistorValue;
            }
        }


        /// <summary>
        /// 坏点控制红灯
        /// </summary>
        public byte RCurrentGainBadPoint
        {
            get => _rCurrentGainBadPoint;
            set
            {

                if (value == _rCurrentGainBadPoint) return;
                _rCurrentGainBadPoint = value;
                // Bad-point levels go to global registers, bits 7..0: red to index 2, green to 3
                // and blue to 4. These are the indices that cases 2, 3 and 4 of SetUCPropertyValue
                // decode.
                var models = new List<UCPropertyNotifyModel>();
                models.Add(
                    new UCPropertyNotifyModel
                    {
                        Index = 02,
                        RGBType = RGBType.Global,
                        StartBitIndex = 7,
                        EndBitIndex = 0,
                        Value = value
                    }
                );
                UCPropertyNotify?.Invoke(models);
                RaisePropertyChanged(nameof(RCurrentGainBadPoint));
                // The percent lookup uses the bad-point table with the byte as the step. Values
                // 128 to 255 fall outside the 128-step table and leave the percent text unchanged.
                this.UpdateRCurrentGainPercentBadPoint(value);
                // Also writes the level into the receiver card's constant register group 2, VRed
                // lane, bits 7..0, so that object stays in step with the UI. The green and blue
                // setters use groups 3 and 4, also on VRed.
                _reciverCard.ConstData.ChipRegisterGroups[02].VRed = _reciverCard.ConstData.ChipRegisterGroups[02].VRed.SetBitsValue(7, 0, value);
                // Sync runs before propagation, so linked views receive this channel's value after
                // the other channels here have already been set.
                if (SynAdjustEnableBadPoint)
                {
                    GCurrentGainBadPoint = value;
                    BCurrentGainBadPoint = value;
                }
                // Copies the level to every linked extended view in ListTransfer. Each item's
                // UserControl must have a DataContext of this type, or the cast throws
                // InvalidCastException. A view that already holds the value stops at its guard,
                // and this includes this instance if it appears in the list.
                if (ListTransfer != null)
                {
                    for (int i = 0; i < ListTransfer.Count; i++)
                    {
                        UserControl usercontrol = ListTransfer[i].UC_Resister;
                        UC_ICND1068_ND_ExtendViewModel detail_data = (UC_ICND1068_ND_ExtendViewModel)usercontrol.DataContext;
                        detail_data.RCurrentGainBadPoint = RCurrentGainBadPoint;
                    }
                }
            }
        }
        /// <summary>
        /// 坏点控制-绿色
        /// </summary>
        public byte GCurrentGainBadPoint
        {
            get => _gCurrentGainBadPoint;
            set
            {
                if (value == _gCurrentGainBadPoint) return;
                _gCurrentGainBadPoint = value;
                var models = new List<UCPropertyNotifyModel>();
                models.Add(
                    new UCPropertyNotifyModel
                    {
                        Index = 03,
                        RGBType = RGBType.Global,
                        StartBitIndex = 7,
                        EndBitIndex = 0,
                        Value = value
                    }
                );
                UCPropertyNotify?.Invoke(models);
                RaisePropertyChanged(nameof(GCurrentGainBadPoint));
                this.UpdateGCurrentGainPercentBadPoint(value);

                // Green is written into group 3 of the constant data, on the VRed lane like red
                // and blue.
                _reciverCard.ConstData.ChipRegisterGroups[03].VRed = _reciverCard.ConstData.ChipRegisterGroups[03].VRed.SetBitsValue(7, 0, value);
                if (SynAdjustEnableBadPoint)
                {
                    RCurrentGainBadPoint = value;
                    BCurrentGainBadPoint = value;
                }
                if (ListTransfer != null)
                {
                    for (int i = 0; i < ListTransfer.Count; i++)
                    {
                        UserControl usercontrol = ListTransfer[i].UC_Resister;
                        UC_ICND1068_ND_ExtendViewModel detail_data = (UC_ICND1068_ND_ExtendViewModel)usercontrol.DataContext;
                        detail_data.GCurrentGainBadPoint = GCurrentGainBadPoint;
                    }
                }
            }
        }
        /// <summary>
        /// 坏点控制-蓝色
        /// </summary>
        public byte BCurrentGainBadPoint
        {
            get => _bCurrentGainBadPoint;
            set
            {
                // The guard matters here because sync, propagation and the percent snap can each
                // call this setter again with the same value.
                if (value == _bCurrentGainBadPoint) return;
                _bCurrentGainBadPoint = value;
                // Blue
                var models = new List<UCPropertyNotifyModel>();
                models.Add(
                    new UCPropertyNotifyModel
                    {
                        Index = 04,
                        RGBType = RGBType.Global,
                        StartBitIndex = 7,
                        EndBitIndex = 0,
                        Value = value
                    }
                );
                UCPropertyNotify?.Invoke(models);
                RaisePropertyChanged(nameof(BCurrentGainBadPoint));
                this.UpdateBCurrentGainPercentBadPoint(value);
                _reciverCard.ConstData.ChipRegisterGroups[04].VRed = _reciverCard.ConstData.ChipRegisterGroups[04].VRed.SetBitsValue(7, 0, value);
                if (SynAdjustEnableBadPoint)
                {
                    RCurrentGainBadPoint = value;
                    GCurrentGainBadPoint = value;
                }
                if (ListTransfer != null)
                {
                    for (int i = 0; i < ListTransfer.Count; i++)
                    {
                        UserControl usercontrol = ListTransfer[i].UC_Resister;
                        UC_ICND1068_ND_ExtendViewModel detail_data = (UC_ICND1068_ND_ExtendViewModel)usercontrol.DataContext;
                        detail_data.BCurrentGainBadPoint = BCurrentGainBadPoint;
                    }
                }
            }
        }


        /// <summary>
        /// 同步调节开关
        /// </summary>
        public bool SynAdjustEnableBadPoint
        {
            get => synAdjustEnableBadPoint;
            set
            {
                if (value == synAdjustEnableBadPoint) return;
                synAdjustEnableBadPoint = value;
                // Global
                var models = new List<UCPropertyNotifyModel>();
                // The bad-point sync state is bit 1 of global register 0, next to the gain sync
                // flag in bit 0. Case 0 decodes both.
                models.Add(
                    new UCPropertyNotifyModel
                    {
                        Index = 0,
                        RGBType = RGBType.Global,
                        StartBitIndex = 1,
                        EndBitIndex = 1,
                        Value = value ? 1 : 0
                    }
                );
                UCPropertyNotify?.Invoke(models);

                RaisePropertyChanged(nameof(SynAdjustEnableBadPoint));
                // The flag is also pushed to each linked view, so toggling sync in one extended
                // view toggles it in the others through their own setters and notifications.
                if (ListTransfer != null)
                {
                    for (int i = 0; i < ListTransfer.Count; i++)
                    {
                        UserControl usercontrol = ListTransfer[i].UC_Resister;
                        var detail_data = (UC_ICND1068_ND_ExtendViewModel)usercontrol.DataContext;
                        detail_data.SynAdjustEnableBadPoint = SynAdjustEnableBadPoint;
                    }
                }
            }
        }


        /// <summary>
        /// 
        /// </summary>
        private string _rCurrentGainPercentBadPoint = "0%";

        /// <summary>
        /// 
        /// </summary>
        private string _gCurrentGainPercentBadPoint = "0%";

        /// <summary>
        /// 
        /// </summary>
        private string _bCurrentGainPercentBadPoint = "0%";

        /// <summary>
        /// 
        /// </summary>
        public string RCurrentGainPercentBadPoint
        {
            get => _rCurrentGainPercentBadPoint;
            set
            {
                _rCurrentGainPercentBadPoint = value;
                RaisePropertyChanged(nameof(RCurrentGainPercentBadPoint));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public string GCurrentGainPercentBadPoint
        {
            get => _gCurrentGainPercentBadPoint;
            set
            {
                _gCurrentGainPercentBadPoint = value;
                RaisePropertyChanged(nameof(GCurrentGainPercentBadPoint));
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public string BCurrentGainPercentBadPoint
        {
            get => _bCurrentGainPercentBadPoint;
            set
            {
                _bCurrentGainPercentBadPoint = value;
                RaisePropertyChanged(nameof(BCurrentGainPercentBadPoint));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public double RCurrentGainPBadPoint
        {
            get => _RCurrentGainPBadPoint;
            set
            {
                if (value == _RCurrentGainPBadPoint) return;
                // Rebuilt through the property if null, which also raises PropertyChanged for
                // CurrentGainStepInfo2BadPoint.
                if (this.CurrentGainStepInfo2BadPoint == null)
                {
                    // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表

                    // 创建默认的亮度矫正参数列表
                    this.CurrentGainStepInfo2BadPoint = CreateDefineCurrentGainStepInfo();
                }
                // Nearest-step lookup on the bad-point table. In the default table every
                // RegistorValue is 0..127, so the byte cast below keeps it intact.
                var index = this.GetNearIndexBadPoint(value);
                _RCurrentGainPBadPoint = Math.Round(CurrentGainStepInfo2BadPoint.GainStepMapping[index].CurrentGain * 100, 2);
                RaisePropertyChanged(nameof(RCurrentGainPBadPoint));
                // Sets the register level, which sends it, writes the receiver card's constant
                // data and propagates to linked views. The percent update inside that setter comes
                // back here and stops at the guard.
                this.RCurrentGainBadPoint = (byte)CurrentGainStepInfo2BadPoint.GainStepMapping[index].RegistorValue;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public double GCurrentGainPBadPoint
        {
            get => _GCurrentGainPBadPoint;
            set
            {
                if (value == _GCurrentGainPBadPoint) return;
                if (this.CurrentGainStepInfo2BadPoint == null)
                {
                    // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表

                    // 创建默认的亮度矫正参数列表
                    this.CurrentGainStepInfo2BadPoint = CreateDefineCurrentGainStepInfo();
                }
                var index = this.GetNearIndexBadPoint(value);
                _GCurrentGainPBadPoint = Math.Round(CurrentGainStepInfo2BadPoint.GainStepMapping[index].CurrentGain * 100, 2);
                RaisePropertyChanged(nameof(GCurrentGainPBadPoint));
                this.GCurrentGainBadPoint = (byte)CurrentGainStepInfo2BadPoint.GainStepMapping[index].RegistorValue;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public double BCurrentGainPBadPoint
        {
            get => _BCurrentGainPBadPoint;
            set
            {
                if (value == _BCurrentGainPBadPoint) return;
                if (this.CurrentGainStepInfo2BadPoint == null)
                {
                    // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表

                    // 创建默认的亮度矫正参数列表
                    this.CurrentGainStepInfo2BadPoint = CreateDefineCurrentGainStepInfo();
                }
                var index = this.GetNearIndexBadPoint(value);
                _BCurrentGainPBadPoint = Math.Round(CurrentGainStepInfo2BadPoint.GainStepMapping[index].CurrentGain * 100, 2);
                RaisePropertyChanged(nameof(BCurrentGainPBadPoint));
                this.BCurrentGainBadPoint = (byte)CurrentGainStepInfo2BadPoint.GainStepMapping[index].RegistorValue;
            }
        }

        #endregion 带载参End

        #region 亮度矫正Start

        /// <summary>
        /// 
        /// </summary>
        public CurrentGainStepInfo CurrentGainStepInfo2
        {
            get => _CurrentGainStepInfo2;
            set
            {
                // There is no guard, so replacing the table raises PropertyChanged even for the
                // same instance. GetGainStepInfo hands this table out to callers.
                _CurrentGainStepInfo2 = value;
                RaisePropertyChanged(nameof(CurrentGainStepInfo2));
            }
        }

        /// <summary>
        /// 去除坏点配置
        /// </summary>
        public RelayCommand BtnSettingConfig
        {
            get
            {
                // Runs the helper's configuration with the chip's bad-point data from
                // ChipHelper.GetBadPoint, independently of the FailureLEDEliminationEn switch.
                return _btnSettingConfig ??
                       (_btnSettingConfig = new RelayCommand(() => { _getBadPointHelper.OnButtonSetConfig(ChipHelper.GetBadPoint()); }));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public CurrentGainStepInfo CurrentGainStepInfo2BadPoint
        {
            get => _CurrentGainStepInfo2BadPoint;
            set
            {
                _CurrentGainStepInfo2BadPoint = value;
                RaisePropertyChanged(nameof(CurrentGainStepInfo2BadPoint));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public RelayCommand ClickFailureLEDEliminationEn
        {
            get
            {
                // The click handler is OnUnSetConfig, which sends the repair sequence for the
                // current switch state.
                return _clickFailureLEDEliminationEn ??
                       (_clickFailureLEDEliminationEn =
                           new RelayCommand(OnUnSetConfig));
            }
        }

        /// <summary>
        /// Clamps the value to the current MaxCoupling and narrows it to byte. Example: with
        /// MaxCoupling 0x20, 50 becomes 32 and 10 stays 10.
        /// </summary>
        private byte SetMaxCoupling(int value)
        {
            if (value > MaxCoupling)
            {
                value = (byte)MaxCoupling;
            }

            return (byte)value;
        }

        #endregion 亮度矫正End

        #region 实现接口

        /// <summary>
        /// 设置UC界面的值，根据下位机传过来的生产参数
        /// </summary>
        public void SetUCPropertyValue(Register register)
        {
            // Register indices arrive 1-based, and a null register or an index below 1 is ignored.
            // Every call that passes this check ends with SendToHardwareIfEnabled, so with
            // real-time sending on, each decoded register triggers a send of the whole
            // RegisterList.
            if (register == null || register.Index < 1)
                return;

            // Zero-based index used by the switch: for example, a register with Index 18 is
            // handled by case 17, the gain register.
            int index = register.Index - 1;

            if (RegisterList != null)
            {
                // Raises PropertyChanged for MaxCoupling so the view re-reads the limit from
                // register 5, red lane, bits 6..0.
                MaxCoupling = (int)RegisterList[5].R.GetBitsValue(6, 0);
            }

            // Runs for every register, not only for case 6, so a limit lowered through register 5
            // is applied to the stored first-line values at once, which also sends them.
            RCouplingOptimizationFirst = SetMaxCoupling(RCouplingOptimizationFirst);
            GCouplingOptimizationFirst = SetMaxCoupling(GCouplingOptimizationFirst);
            BCouplingOptimizationFirst = SetMaxCoupling(BCouplingOptimizationFirst);

            switch (index)
            {
                case 0:
                    // Register 0's V lane carries both sync flags: bit 0 for gain sync and bit 1
                    // for bad-point sync.
                    SynAdjustEnable = register.V.GetBitsValue(0, 0) != 0;

                    SynAdjustEnableBadPoint = register.V.GetBitsValue(1, 1) != 0;
                    // Bad-point sync is copied to every linked view whatever the chip type. Gain
                    // sync below is copied only when the selected chip is Chip_ICND1068_ND.
                    if (ListTransfer != null)
                    {
                        foreach (RegisterModel item in ListTransfer)
                        {
                            UserControl usercontrol = item.UC_Resister;
                            UC_ICND1068_ND_ExtendViewModel viewmodel = (UC_ICND1068_ND_ExtendViewModel)usercontrol.DataContext;
                            viewmodel.SynAdjustEnableBadPoint = SynAdjustEnableBadPoint;
                        }
                    }
                    // Type test on the currently selected chip object. For other chip types the
                    // linked views keep their own gain sync flag.
                    if (ChipCommon.ConstValue.NowSelectChipCommon is Chip_ICND1068_ND)
                    {
                        if (ListTransfer != null)
                        {
                            foreach (RegisterModel item in ListTransfer)
                            {
                                UserControl usercontrol = item.UC_Resister;
                                UC_ICND1068_ND_ExtendViewModel viewmodel = (UC_ICND1068_ND_ExtendViewModel)usercontrol.DataContext;
                                viewmodel.SynAdjustEnable = SynAdjustEnable;
                            }
                        }
                    }
                    break;

                case 2:

                    // The bad-point level comes from the V lane bits 7..0 and runs the full
                    // setter, including the receiver card write and the setter's own propagation.
                    // The loop after it repeats that propagation.
                    RCurrentGainBadPoint = (byte)register.V.GetBitsValue(7, 0);

                    if (ListTransfer != null)
                    {
                        foreach (RegisterModel item in ListTransfer)
                        {
                            UserControl usercontrol = item.UC_Resister;
                            UC_ICND1068_ND_ExtendViewModel viewmodel = (UC_ICND1068_ND_ExtendViewModel)usercontrol.DataContext;
                            viewmodel.RCurrentGainBadPoint = RCurrentGainBadPoint;
                        }
                    }
                    break;

                case 3:

                    GCurrentGainBadPoint = (byte)register.V.GetBitsValue(7, 0);

                    if (ListTransfer != null)
                    {
                        foreach (RegisterModel item in ListTransfer)
                        {
                            UserControl usercontrol = item.UC_Resister;
                            UC_ICND1068_ND_ExtendViewModel viewmodel = (UC_ICND1068_ND_ExtendViewModel)usercontrol.DataContext;
                            viewmodel.GCurrentGainBadPoint = GCurrentGainBadPoint;
                        }
                    }
                    break;

                case 4:
                    BCurrentGainBadPoint = (byte)register.V.GetBitsValue(7, 0);

                    if (ListTransfer != null)
                    {
                        foreach (RegisterModel item in ListTransfer)
                        {
                            UserControl usercontrol = item.UC_Resister;
                            UC_ICND1068_ND_ExtendViewModel viewmodel = (UC_ICND1068_ND_ExtendViewModel)usercontrol.DataContext;
                            viewmodel.BCurrentGainBadPoint = BCurrentGainBadPoint;
                        }
                    }
                    break;

                case 11:
                case 12:

                    // Both registers carry the same bit 7, so decoding either one sets the flag,
                    // and whichever is decoded last wins.
                    EletricVerifyEnable = register.R.GetBitsValue(7, 7) == 1;
                    break;

                case 6:

                    // Each value goes through its setter and is clamped to MaxCoupling, so a
                    // register holding more than the limit is shown, and sent back, at the limit.
                    RCouplingOptimizationFirst = (byte)register.R.GetBitsValue(7, 0);
                    GCouplingOptimizationFirst = (byte)register.G.GetBitsValue(7, 0);
                    BCouplingOptimizationFirst = (byte)register.B.GetBitsValue(7, 0);
                    break;

                //寄存器1，第7次激活后没有消退
                case 7:

                    // Five-bit field 4..0 per lane, taken as is.
                    RShadowEliminationTime = (byte)register.R.GetBitsValue(4, 0);
                    GShadowEliminationTime = (byte)register.G.GetBitsValue(4, 0);
                    BShadowEliminationTime = (byte)register.B.GetBitsValue(4, 0);
                    break;

                //寄存器第二行不同程度低灰暗补补偿
                case 8:

                    RLowGrayFirstLineDarkCompsentionTime = (byte)register.R.GetBitsValue(4, 0);
                    GLowGrayFirstLineDarkCompsentionTime = (byte)register.G.GetBitsValue(4, 0);
                    BLowGrayFirstLineDarkCompsentionTime = (byte)register.B.GetBitsValue(4, 0);
                    break;

                case 9:
                case 24:

                    // Registers 9 and 24 each hold part of the colour compensation, so the whole
                    // value is rebuilt from RegisterList whichever of the two arrives. This reads
                    // index 24 and therefore needs RegisterList to hold at least 25 registers.
                    GetRLowAshColorCompensation(RegisterList);
                    if (index == 24)
                    {
                        //缓开模式
                        SlowlyOpenEnhancementMode = register.R.GetBitsValue(4, 4) == 1;
                        // Register 24 bit 7 is part of the energy mode, so all three channel modes
                        // are re-derived here as well as in case 13.
                        GeRSelectedEnergyMode(RegisterList);
                    }
                    break;

                //切换低灰优化
                case 10:
                    // Bits 7..6 and bit 5 share register 10, so one decode updates both the
                    // uniformity level and the low-grey switch.
                    LowAshUniformity = (byte)register.R.GetBitsValue(7, 6);
                    TakePhotosOptimization = register.R.GetBitsValue(5, 5) == 0;  // 寄存器值 1： 关闭（电气验证） 0： 打开（性能模式）
                    break;

                case 13:

                    // Re-reads all three energy modes from RegisterList rather than from the
                    // passed register, setting the fields without sending anything.
                    GeRSelectedEnergyMode(RegisterList);
                    break;

                //硬件坏掉的LED像素点修复开关
                case 14:
                    // Setting the flag also updates the receiver card's Scanboard02Info before the
                    // guard. The loop then pushes the flag to every linked view.
                    FailureLEDEliminationEn = register.R.GetBitsValue(1, 1) == 1;
                    if (ListTransfer != null)
                    {
                        foreach (RegisterModel item in ListTransfer)
                        {
                            UserControl usercontrol = item.UC_Resister;
                            UC_ICND1068_ND_ExtendViewModel viewmodel = (UC_ICND1068_ND_ExtendViewModel)usercontrol.DataContext;
                            viewmodel.FailureLEDEliminationEn = FailureLEDEliminationEn;
                        }
                    }
                    break;
                //寄存器第二行不同程度低灰暗补补偿,寄存器第三行不同程度低灰梳状光补偿控制
                case 15:
                case 16:
                    // The dark compensation strength spans registers 15 and 16, so it is rebuilt
                    // from RegisterList whichever of them arrives. Register 16 also holds the
                    // coupling mode bit 4, which is decoded only for index 16.
                    GetLowGrayFirstLineDarkCompsention(RegisterList);
                    if (index == 16)
                    {
                        GetRCouplingOptimizationMode(RegisterList);
                    }

                    break;

                case 17:
                    // Register values are turned back into UI steps: 42 gives 0, 127 gives 85 and
                    // 170 gives 86. With sync on, each assignment also moves the other two
                    // channels, so after these three lines all channels hold the blue step.
                    RCurrentGain = RegValueToCurrentGain((ushort)register.R.GetBitsValue(7, 0));
                    GCurrentGain = RegValueToCurrentGain((ushort)register.G.GetBitsValue(7, 0));
                    BCurrentGain = RegValueToCurrentGain((ushort)register.B.GetBitsValue(7, 0));
                    // Only for Chip_ICND1068_ND are the three gains pushed to every linked view,
                    // and each view sends its own register 17 notifications.
                    if (ChipCommon.ConstValue.NowSelectChipCommon is Chip_ICND1068_ND)
                    {
                        if (this.ListTransfer != null)
                        {
                            foreach (var item in this.ListTransfer)
                            {
                                UserControl usercontrol = item.UC_Resister;
                                UC_ICND1068_ND_ExtendViewModel viewmodel = (UC_ICND1068_ND_ExtendViewModel)usercontrol.DataContext;
                                viewmodel.RCurrentGain = this.RCurrentGain;
                                viewmodel.GCurrentGain = this.GCurrentGain;
                                viewmodel.BCurrentGain = this.BCurrentGain;
                            }
                        }
                    }
                    break;

                case 18:

                    // Decoding passes true so that the register code in bits 7..5 is turned back
                    // into the combo index. A code of 0 also yields index 0.
                    SelectedRSlowlyOpen = GetOrSetSlowSpeedOpen((byte)register.R.GetBitsValue(7, 5), true);
                    SelectedGSlowlyOpen = GetOrSetSlowSpeedOpen((byte)register.G.GetBitsValue(7, 5), true);
                    SelectedBSlowlyOpen = GetOrSetSlowSpeedOpen((byte)register.B.GetBitsValue(7, 5), true);

                    // Bits 3..2 of the same register give the knee voltage step, 0 to 3, which is
                    // already within the setter's clamp.
                    SelectedRKneeVoltage = (byte)register.R.GetBitsValue(3, 2);
                    SelectedGKneeVoltage = (byte)register.G.GetBitsValue(3, 2);
                    SelectedBKneeVoltage = (byte)register.B.GetBitsValue(3, 2);
                    break;
                //寄存器第一行不同程度残影消除等级
                case 19:

                    // Inverse of the setter's encoding: a field of 0x1F shows level 0, and a field
                    // of 0 shows level 31.
                    RShadowEliminationLevel = (byte)(0x1F - register.R.GetBitsValue(4, 0));
                    GShadowEliminationLevel = (byte)(0x1F - register.G.GetBitsValue(4, 0));
                    BShadowEliminationLevel = (byte)(0x1F - register.B.GetBitsValue(4, 0));
                    break;

                case 20:
                    // Register 20 carries the switch in bit 5 and the second coupling value in
                    // bits 4..0 on each lane.
                    REnableCouplingToAdjust = register.R.GetBitsValue(5, 5) == 1;
                    GEnableCouplingToAdjust = register.G.GetBitsValue(5, 5) == 1;
                    BEnableCouplingToAdjust = register.B.GetBitsValue(5, 5) == 1;
                    RCouplingOptimization2_2 = (byte)register.R.GetBitsValue(4, 0);
                    GCouplingOptimization2_2 = (byte)register.G.GetBitsValue(4, 0);
                    BCouplingOptimization2_2 = (byte)register.B.GetBitsValue(4, 0);
                    break;

                case 21:
                    // Register 21 bits 4..0 already fit the 0x1F clamp in the setter, so nothing
                    // is altered here.
                    RCouplingOptimization2_1 = (byte)register.R.GetBitsValue(4, 0);
                    GCouplingOptimization2_1 = (byte)register.G.GetBitsValue(4, 0);
                    BCouplingOptimization2_1 = (byte)register.B.GetBitsValue(4, 0);

                    break;

                case 25:
                    // Bit 6 of the red lane stands for the shared enhancement switch, which the
                    // setter writes on the Vsync lane.
                    BKneeVoltageEnhancementMode = register.R.GetBitsValue(6, 6) == 1;
                    break;
            }

            // 如果开启了实时发送，就发送数据
            SendToHardwareIfEnabled();
        }
        /// <summary>
        /// 从本地接收卡对象中获取寄存器的值
        /// </summary>
        public void UpdateDataFromRecvcard()
        {
        }
        /// <summary>
        /// 一次性设置带载参视图的寄存器列表中所有值，View界面会被修改成寄存器列表中的状态值
        /// </summary>
        /// <param name="registers">所有的寄存器及其状态值</param>
        public void SetAllRegisterToNormalMode(List<Register> registers)
        {
            // A null or empty list is ignored, and RegisterList keeps its previous value.
            if (registers == null || registers.Count == 0)
            {
                return;
            }

            // The list is stored before any decode because several cases read other registers from
            // RegisterList, and MaxCoupling depends on register 5 in it.
            RegisterList = registers;
            // The last register is decoded once before the in-order pass, so it is applied twice.
            // With real-time sending on, this method triggers Count + 1 sends.
            SetUCPropertyValue(registers[registers.Count - 1]);
            foreach (var register in registers)
            {
                SetUCPropertyValue(register);
            }
        }
        /// <summary>
        /// 从接收卡对象中拿到亮度数据，显示到扩展的性能界面中
        /// 这个UC是遵循统一接口的ViewModel，但是内部实现是每个视图的ViewModel自己实现的
        /// </summary>
        /// <param name="gainInfo"></param>
        public void SetGainInfo(GainInfo gainInfo)
        {
            // A null GainInfo leaves all gains and the stored object unchanged.
            if (gainInfo == null)
            {
                return;
            }

            _gainInfo = gainInfo;
            // Sync is applied before the gains, so with IsSynAdjust true the three assignments
            // cascade. Example: RGain 10, GGain 20 and BGain 30 leave all three channels at 30.
            SynAdjustEnable = _gainInfo.IsSynAdjust;

            // The gains are cast to ushort without range checks. CurrentGainToRegValue then
            // converts each one to the register value sent for register 17.
            RCurrentGain = (ushort)_gainInfo.RGain;
            GCurrentGain = (ushort)_gainInfo.GGain;
            BCurrentGain = (ushort)_gainInfo.BGain;
        }

        /// <summary>
        /// 获取这个UC的亮度数据对象
        /// Nova.XxController
        /// </summary>
        /// <returns></returns>
        public GainInfo GetGainInfo()
        {
            // Reuses the object passed to SetGainInfo if there was one, so callers holding it see
            // the updated values. Otherwise a new one is created and kept.
            if (_gainInfo == null)
            {
                _gainInfo = new GainInfo();
            }
            // Copies the current UI state into the object on each call. The gains are UI steps,
            // not the register values sent for register 17.
            _gainInfo.IsSynAdjust = SynAdjustEnable;
            _gainInfo.RGain = RCurrentGain;
            _gainInfo.GGain = GCurrentGain;
            _gainInfo.BGain = BCurrentGain;

            return _gainInfo;
        }

        #endregion 实现接口

        /// <summary>
        /// Converts between the UI index and the register code in SlowSpeedTuples. Writing UI index
        /// 3 gives 4, and a read code of 4 gives back index 3. A read code of 0 has no matching
        /// entry, so the index becomes 0 as well.
        /// </summary>
        private byte GetOrSetSlowSpeedOpen(byte val, bool flag)
        {
            // When flag is true, the lookup matches on Item2 and returns Item1. When flag is
            // false, it matches on Item1 and returns Item2. No match returns 0.
            var item = flag ? SlowSpeedTuples.Find(x => x.Item2 == val) : SlowSpeedTuples.Find(x => x.Item1 == val);
            if (item == null)
                return 0;
            return flag ? item.Item1 : item.Item2;
        }

        /// <summary>
        /// Linear search for the step whose gain, as a percentage, is closest to value; the strict
        /// comparison keeps the first of two equally close steps. Example: 100 matches step 64
        /// exactly (gain 1.0). For 99.5, step 63 (99.22) is 0.28 away and step 64 is 0.5 away, so
        /// 63 is returned.
        /// </summary>
        private int GetNearIndex(double value)
        {
            if (this._currentGainStepInfo == null)
            {
                this._currentGainStepInfo = CreateDefineCurrentGainStepInfo();
            }
            var index = 0;
            var minValue = double.MaxValue;
            for (int i = 0; i < this._currentGainStepInfo.GainStepMapping.Count; i++)
            {
                var gainStepInfo = this._currentGainStepInfo.GainStepMapping[i];
                var gap = Math.Abs(gainStepInfo.CurrentGain * 100 - value);
                if (minValue > gap)
                {
                    minValue = gap;
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Same search over the bad-point table. Indices are positions 0 to Count - 1 and are used
        /// as keys into GainStepMapping, which matches the keys that
        /// CreateDefineCurrentGainStepInfo adds.
        /// </summary>
        private int GetNearIndexBadPoint(double value)
        {
            if (this.CurrentGainStepInfo2BadPoint == null)
            {
                this.CurrentGainStepInfo2BadPoint = CreateDefineCurrentGainStepInfo();
            }
            var index = 0;
            var minValue = double.MaxValue;
            for (int i = 0; i < this.CurrentGainStepInfo2BadPoint.GainStepMapping.Count; i++)
            {
                var gainStepInfo = this.CurrentGainStepInfo2BadPoint.GainStepMapping[i];
                var gap = Math.Abs(gainStepInfo.CurrentGain * 100 - value);
                if (minValue > gap)
                {
                    minValue = gap;
                    index = i;
                }
            }
            return index;
        }

        #region 亮度矫正计算

        /// <summary>
        /// 更新百分比（radValue与registorValue一样的）
        /// </summary>
        /// <param name="rGain"></param>
        private void UpdateRCurrentGainPercent(ushort rGain)
        {
            if (this._currentGainStepInfo == null)
            {
                // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表

                // 创建默认的亮度矫正参数列表
                this._currentGainStepInfo = CreateDefineCurrentGainStepInfo();
            }
            // Only steps 0 to TotalStep - 1 have an entry. A gain of 128 or more, such as 171 from
            // RegValueToCurrentGain, leaves the text and RCurrentGainP unchanged.
            if (rGain >= 0 && rGain < _currentGainStepInfo.TotalStep)
            {
                // The text formats the raw gain fraction, while RCurrentGainP scales it by 100:
                // step 0 gives the text 0.50% and RCurrentGainP 50.
                RCurrentGainPercent = _currentGainStepInfo.GainStepMapping[rGain].CurrentGain.ToString("f2") + "%";
                // Assigning RCurrentGainP runs its nearest-step snap, which lands on this same
                // step and reassigns RCurrentGain with the unchanged value, so the guard there
                // ends the round trip.
                RCurrentGainP = Math.Round(_currentGainStepInfo.GainStepMapping[rGain].CurrentGain * 100, 2);
            }
        }

        /// <summary>
        /// 更新百分比（radValue与registorValue一样的）
        /// </summary>
        /// <param name="gGain"></param>
        private void UpdateGCurrentGainPercent(ushort gGain)
        {
            if (this._currentGainStepInfo == null)
            {
                // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表

                // 创建默认的亮度矫正参数列表
                this._currentGainStepInfo = CreateDefineCurrentGainStepInfo();
            }
            if (gGain >= 0 && gGain < _currentGainStepInfo.TotalStep)
            {
                GCurrentGainPercent = _currentGainStepInfo.GainStepMapping[gGain].CurrentGain.ToString("f2") + "%";
                GCurrentGainP = Math.Round(_currentGainStepInfo.GainStepMapping[gGain].CurrentGain * 100, 2);
            }
        }

        /// <summary>
        /// 更新百分比（radValue与registorValue一样的）
        /// </summary>
        /// <param name="bGain"></param>
        private void UpdateBCurrentGainPercent(ushort bGain)
        {
            if (this._currentGainStepInfo == null)
            {
                // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表

                // 创建默认的亮度矫正参数列表
                this._currentGainStepInfo = CreateDefineCurrentGainStepInfo();
            }
            if (bGain >= 0 && bGain < _currentGainStepInfo.TotalStep)
            {
                BCurrentGainPercent = _currentGainStepInfo.GainStepMapping[bGain].CurrentGain.ToString("f2") + "%";
                BCurrentGainP = Math.Round(_currentGainStepInfo.GainStepMapping[bGain].CurrentGain * 100, 2);
            }
        }

        /// <summary>
        /// 更新百分比（radValue与registorValue一样的）
        /// </summary>
        /// <param name="rGain"></param>
        private void UpdateRCurrentGainPercentBadPoint(byte rGain)
        {
            if (this.CurrentGainStepInfo2BadPoint == null)
            {
                // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表

                // 创建默认的亮度矫正参数列表
                this.CurrentGainStepInfo2BadPoint = CreateDefineCurrentGainStepInfo();
            }
            if (rGain >= 0 && rGain < CurrentGainStepInfo2BadPoint.TotalStep)
            {
                RCurrentGainPercentBadPoint = CurrentGainStepInfo2BadPoint.GainStepMapping[rGain].CurrentGain.ToString("f2") + "%";
                RCurrentGainPBadPoint = Math.Round(CurrentGainStepInfo2BadPoint.GainStepMapping[rGain].CurrentGain * 100, 2);
            }
        }

        /// <summary>
        /// 更新百分比（radValue与registorValue一样的）
        /// </summary>
        /// <param name="gGain"></param>
        private void UpdateGCurrentGainPercentBadPoint(byte gGain)
        {
            if (this.CurrentGainStepInfo2BadPoint == null)
            {
                // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表

                // 创建默认的亮度矫正参数列表
                this.CurrentGainStepInfo2BadPoint = CreateDefineCurrentGainStepInfo();
            }
            if (gGain >= 0 && gGain < CurrentGainStepInfo2BadPoint.TotalStep)
            {
                GCurrentGainPercentBadPoint = CurrentGainStepInfo2BadPoint.GainStepMapping[gGain].CurrentGain.ToString("f2") + "%";
                GCurrentGainPBadPoint = Math.Round(CurrentGainStepInfo2BadPoint.GainStepMapping[gGain].CurrentGain * 100, 2);
            }
        }

        /// <summary>
        /// 更新百分比（radValue与registorValue一样的）
        /// </summary>
        /// <param name="bGain"></param>
        private void UpdateBCurrentGainPercentBadPoint(byte bGain)
        {
            if (this.CurrentGainStepInfo2BadPoint == null)
            {
                // 应该从硬件上获取对应的亮度矫正参数列表,如果哪些定制化驱动没有提供，那么SDK提供一个默认的亮度矫正参数列表
                // 创建默认的亮度矫正参数列表
                this.CurrentGainStepInfo2BadPoint = CreateDefineCurrentGainStepInfo();
            }
            if (bGain >= 0 && bGain < CurrentGainStepInfo2BadPoint.TotalStep)
            {
                BCurrentGainPercentBadPoint = CurrentGainStepInfo2BadPoint.GainStepMapping[bGain].CurrentGain.ToString("f2") + "%";
                BCurrentGainPBadPoint = Math.Round(CurrentGainStepInfo2BadPoint.GainStepMapping[bGain].CurrentGain * 100, 2);
            }
        }

        #endregion 亮度矫正计算

        /// <summary>
        /// 获取一个接收卡驱动需要提供的亮度矫正参数对象
        /// 这个对象目前作为 界面上百分比显示(文本) 和 doule类型的寄存器值相互转换使用
        /// </summary>
        /// <returns></returns>
        public CurrentGainStepInfo GetGainStepInfo()
        {
            // Returns CurrentGainStepInfo2, a table built the same way as _currentGainStepInfo but
            // a distinct object. The percent and nearest-step logic in this class uses the other
            // table.
            return _CurrentGainStepInfo2;
        }

        /// <summary>
        /// 获取默认的亮度
        /// </summary>
        /// <returns></returns>
        public DefaultGain GetDefaultGain()
        {
            // 1068是124级寄存器
            return new DefaultGain()
            {
                RLevel = 124,
                GLevel = 124,
                BLevel = 124
            };
        }

        /// <summary>
        /// 创建定制化的亮度矫正步骤
        /// </summary>
        /// <returns></returns>
        public CurrentGainStepInfo CreateDefineCurrentGainStepInfo()
        {
            // Builds the default 128-step table keyed by step. Steps 0..63 rise from 0.5 in steps
            // of 1/128 (step 63 is 0.9921875), and steps 64..127 are 2 * i / 128 (step 64 is 1.0,
            // step 127 is 1.984375). The curve is continuous at 1.0, but its slope doubles there.
            var result = new CurrentGainStepInfo();
            result.TotalStep = 128;
            for (int i = 0; i < result.TotalStep; i++)
            {
                var registorGainMapping = new RegistorGainMapping();
                registorGainMapping.RegistorValue = i;
                if (i <= 0x3F)
                {
                    registorGainMapping.CurrentGain = (float)(0.5 + i / 128.0f);
                }
                else
                {
                    registorGainMapping.CurrentGain = (2 * i) / 128.0f;
                }
                result.GainStepMapping.Add(i, registorGainMapping);
            }
            return result;
        }


        /// <summary>
        /// 经过测试，亮度矫正点击某个级别123，sendData的也是这个级别
        /// </summary>
        /// <param name="gain"></param>
        /// <returns></returns>
        private static ushort CurrentGainToRegValue(ushort gain)
        {
            // Step to register value: steps 0..85 add 42 (0 gives 42, 85 gives 127), and steps 86
            // and above add 84 (86 gives 170, 127 gives 211). Register values 128..169 are
            // therefore never produced for steps up to 127.
            if (gain <= 127 - 42)
            {
                return (ushort)(gain + 42);
            }
            else
            {
                return (ushort)(gain + 84);
            }
        }

        /// <summary>
        /// 把寄存器最终传递的值给界面，如寄存器实际传递的0x2A，返回给界面的值是0
        /// </summary>
        /// <param name="regValue"></param>
        /// <returns></returns>
        private static ushort RegValueToCurrentGain(ushort regValue)
        {
            // Inverse of CurrentGainToRegValue: 42..127 subtract 42, and 170..255 subtract 84, so
            // 170 gives 86 and 211 gives 127. Values 128..169 subtract 42 (150 gives 108),
            // anything above 255 gives 171, and anything below 42 gives 0.
            if (regValue <= 127 * 1 && regValue >= 42)
            {
                return (ushort)(regValue - 42);
            }
            else if (regValue >= 1 * 170 && regValue <= 255)
            {
                return (ushort)(regValue - 84);
            }
            else if (regValue > 255)
            {
                return 171;
            }
            else if (regValue > 127 && regValue < 170)   //这两个责连续
            {
                return (ushort)(regValue - 42);
            }
            else
            {
                return 0;
            }
        }

        #region 低灰色彩补偿

        private void GetRLowAshColorCompensation(List<Register> registers)
        {
            if (registers == null)
                return;
            // Rebuilds the five-bit value from register 9 bits 5..4 times 8 plus register 24 bits
            // 3..1; for example, 1 and 5 give 13. Each assignment goes through the setter, which
            // sends both parts back only if the value changed.
            RLowAshColorCompensation = (byte)(registers[9].R.GetBitsValue(5, 4) * 8 + registers[24].R.GetBitsValue(3, 1));
            GLowAshColorCompensation = (byte)(registers[9].G.GetBitsValue(5, 4) * 8 + registers[24].G.GetBitsValue(3, 1));
            BLowAshColorCompensation = (byte)(registers[9].B.GetBitsValue(5, 4) * 8 + registers[24].B.GetBitsValue(3, 1));
        }

        #endregion 低灰色彩补偿

        #region 性能模块

        private void GeRSelectedEnergyMode(List<Register> registers)
        {
            // Needs indices 13 and 24, so a list of 24 or fewer registers is ignored.
            if (registers == null || registers.Count <= 24)
            {
                return;
            }
            // Writing the backing fields instead of the bit properties keeps this decode from
            // sending notifications. Only PropertyChanged for the derived mode is raised; the
            // individual bit properties get none here.
            _rEnergyModeReg13Bit2 = (byte)registers[13].R.GetBitsValue(2, 2);
            _rEnergyModeReg13Bit4 = (byte)registers[13].R.GetBitsValue(4, 4);
            _rEnergyModeReg24Bit7 = (byte)registers[24].R.GetBitsValue(7, 7);

            var redReg13Bit2 = this._rEnergyModeReg13Bit2;
            var redReg13Bit4 = this._rEnergyModeReg13Bit4;
            var redReg24Bit7 = this._rEnergyModeReg24Bit7;
            // Same three-pattern mapping as the setters; unrecognised mixes are shown as mode 0.
            if (redReg13Bit2 == 0 && redReg13Bit4 == 0 && redReg24Bit7 == 0)
            {
                _rSelectedEnergyMode = 0;
            }
            else if (redReg13Bit2 == 1 && redReg13Bit4 == 1 && redReg24Bit7 == 0)
            {
                _rSelectedEnergyMode = 1;
            }
            else if (redReg13Bit2 == 1 && redReg13Bit4 == 1 && redReg24Bit7 == 1)
            {
                _rSelectedEnergyMode = 2;
            }
            else
            {
                _rSelectedEnergyMode = 0;
            }
            RaisePropertyChanged(nameof(RSelectedEnergyMode));

            this._gEnergyModeReg13Bit2 = (byte)registers[13].G.GetBitsValue(2, 2);
            this._gEnergyModeReg13Bit4 = (byte)registers[13].G.GetBitsValue(4, 4);
            this._gEnergyModeReg24Bit7 = (byte)registers[24].G.GetBitsValue(7, 7);

            var greenReg13Bit2 = this._gEnergyModeReg13Bit2;
            var greenReg13Bit4 = this._gEnergyModeReg13Bit4;
            var greenReg24Bit7 = this._gEnergyModeReg24Bit7;
            if (greenReg13Bit2 == 0 && greenReg13Bit4 == 0 && greenReg24Bit7 == 0)
            {
                _gSelectedEnergyMode = 0;
            }
            else if (greenReg13Bit2 == 1 && greenReg13Bit4 == 1 && greenReg24Bit7 == 0)
            {
                _gSelectedEnergyMode = 1;
            }
            else if (greenReg13Bit2 == 1 && greenReg13Bit4 == 1 && greenReg24Bit7 == 1)
            {
                _gSelectedEnergyMode = 2;
            }
            else
            {
                _gSelectedEnergyMode = 0;
            }
            RaisePropertyChanged(nameof(GSelectedEnergyMode));

            this._bEnergyModeReg13Bit2 = (byte)registers[13].B.GetBitsValue(2, 2);
            this._bEnergyModeReg13Bit4 = (byte)registers[13].B.GetBitsValue(4, 4);
            this._bEnergyModeReg24Bit7 = (byte)registers[24].B.GetBitsValue(7, 7);

            var blueReg13Bit2 = this._bEnergyModeReg13Bit2;
            var blueReg13Bit4 = this._bEnergyModeReg13Bit4;
            var blueReg24Bit7 = this._bEnergyModeReg24Bit7;
            if (blueReg13Bit2 == 0 && blueReg13Bit4 == 0 && blueReg24Bit7 == 0)
            {
                _bSelectedEnergyMode = 0;
            }
            else if (blueReg13Bit2 == 1 && blueReg13Bit4 == 1 && blueReg24Bit7 == 0)
            {
                _bSelectedEnergyMode = 1;
            }
            else if (blueReg13Bit2 == 1 && blueReg13Bit4 == 1 && blueReg24Bit7 == 1)
            {
                _bSelectedEnergyMode = 2;
            }
            else
            {
                _bSelectedEnergyMode = 0;
            }
            RaisePropertyChanged(nameof(BSelectedEnergyMode));
        }

        #endregion 性能模块

        #region 梳状光补偿模块

        /// <summary>
        /// There is no guard, so assigning raises PropertyChanged. InitCouplingModeList fills the
        /// list with four voltage labels in step order 0 to 3.
        /// </summary>
        public ObservableCollection<string> KneeVoltageItemList
        {
            get => m_KneeVoltageItemList;
            set
            {
                m_KneeVoltageItemList = value;
                RaisePropertyChanged(nameof(KneeVoltageItemList));
            }
        }

        #endregion 梳状光补偿模块

        #region 亮度矫正模块

        /// <summary>
        /// Adds register 12 bit 4 and register 16 bit 4 per lane to get mode 0, 1 or 2, the reverse
        /// of the mode setters. Assigning through the setters re-sends both bits if the mode
        /// changed. Indices 12 and 16 are read with only a null check.
        /// </summary>
        private void GetRCouplingOptimizationMode(List<Register> registers)
        {
            if (registers == null)
                return;
            RCouplingOptimizationMode = (byte)(registers[12].R.GetBitsValue(4, 4) + registers[16].R.GetBitsValue(4, 4));
            GCouplingOptimizationMode = (byte)(registers[12].G.GetBitsValue(4, 4) + registers[16].G.GetBitsValue(4, 4));
            BCouplingOptimizationMode = (byte)(registers[12].B.GetBitsValue(4, 4) + registers[16].B.GetBitsValue(4, 4));
        }

        #endregion 亮度矫正模块

        private void GetLowGrayFirstLineDarkCompsention(List<Register> registers)
        {
            if (registers == null)
                return;
            // Register 15 bits 5..4 times 8, plus register 16 bits 7..5, gives the strength. For
            // example, 3 and 7 give 31, the largest value.
            RLowGrayFirstLineDarkCompsention = (byte)(registers[15].R.GetBitsValue(5, 4) * 8 + registers[16].R.GetBitsValue(7, 5));
            GLowGrayFirstLineDarkCompsention = (byte)(registers[15].G.GetBitsValue(5, 4) * 8 + registers[16].G.GetBitsValue(7, 5));
            BLowGrayFirstLineDarkCompsention = (byte)(registers[15].B.GetBitsValue(5, 4) * 8 + registers[16].B.GetBitsValue(7, 5));
        }

        /// <summary>
        /// Writes the current scan type minus one into bits 6..0 of register 0 on each lane, so
        /// real-time sends carry the cabinet's scan setting.
        /// </summary>
        private void SyncScanToRegilist(List<Register> registers)
        {


            // Skips when the list has fewer than ten registers, or when there is no receiver card
            // or no cabinet construction info. ModuleInfos itself must have an entry at index 0.
            if (registers == null || registers.Count < 0x0A || CommonConstValue.Instance.ReceiverCardInstance?.ConstData.CabinetConstructionInfo == null)
            {
                return;
            }
            // Only the first module's scan type is used. Example: a scan type of 32 writes 31 into
            // the seven-bit field.
            var scanType = (int)CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            ushort scanField = (ushort)(scanType - 1);
            registers[0].R = registers[0].R.SetBitsValue(6, 0, scanField);
            registers[0].G = registers[0].G.SetBitsValue(6, 0, scanField);
            registers[0].B = registers[0].B.SetBitsValue(6, 0, scanField);
        }

        #region 带载参

        /// <summary>
        /// 如果界面上开启了实时发送数据，并且是带载参界面，开启数据发送
        /// </summary>
        private void SendToHardwareIfEnabled()
        {
            // Nothing is sent unless real-time sending is on, the receiver card has a chip list,
            // no edit is in progress, RegisterList is set and at least one device is selected.
            if (!CommonConstValue.Instance.IsDriverChipParamsSendRealTime ||
                CommonConstValue.Instance.ReceiverCardInstance.ChipList == null ||
                Common.Params.ConstValue.Instance.IsEditing ||
                RegisterList == null ||
                Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count == 0)
            {
                return;
            }
            // The scan field is refreshed in RegisterList itself before packaging, so the change
            // stays in the list after the send.
            SyncScanToRegilist(RegisterList);

            // The chip object is picked by SelectChipModelIndex from the receiver card's chip list
            // and passed to the helper that builds the packages.
            var chip = (IChipCommon)CommonConstValue.Instance.ReceiverCardInstance.ChipList[CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex];
            //发送不带状态值的寄存器列表
            ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(ChipRegisterHelper.GetSpecialGroupPackage(RegisterList, chip));
            //发送带状态值的寄存器列表
            foreach (var item in ChipRegisterHelper.GetSpecialNormalGroupPackages(RegisterList, chip))
            {
                // Each package from the normal-group helper is sent in order, after the single
                // special-group package above.
                ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(item);
            }
        }

        private void InitBlackScreenModeList()
        {
            // Three energy mode labels in index order 0, 1 and 2, matching the values that the
            // energy mode setters encode. Each text is looked up through LangStrResource by its
            // key.
            this.BlackScreenEnergyList = new
                    ObservableCollection<string>
            {LangStrResource.ModeBase.GetLangStrEx("效果优先","chip_EffectFirst"),
                LangStrResource.ModeBase.GetLangStrEx("性能优先","chip_EffectFirst1"),
                LangStrResource.ModeBase.GetLangStrEx("节能优先","chip_EffectFirst2")
            };
        }

        #endregion 带载参

        #region 扩展带载参界面

        public void InitCouplingOptimizationModeList()
        {
            // Three coupling mode labels for indices 0, 1 and 2, the values the coupling mode
            // setters encode into registers 12 and 16.
            this.CouplingOptimizationModeList =
                new ObservableCollection<string>
                {
                    LangStrResource.ModeBase.GetLangStrEx("模式1","chip_Module1"),
                    LangStrResource.ModeBase.GetLangStrEx("模式2","chip_Module2"),
                    LangStrResource.ModeBase.GetLangStrEx("模式3","chip_Module3")
                };
        }

        public void InitCouplingModeList()
        {
            // These labels are fixed text with no language lookup, so UpdateLanguage leaves this
            // list alone.
            this.KneeVoltageItemList =
                new ObservableCollection<string>(new List<string> { "0.17V", "0.2V", "0.24V", "0.3V" });
        }

        #endregion 扩展带载参界面


        /// <summary>
        /// 动态语言更新
        /// </summary>
        private void UpdateLanguage()
        {
            // The selections are saved first because clearing the bound lists may make a bound
            // selector push a new index into these properties.
            int rSelectedEnergyMode = this.RSelectedEnergyMode;
            int gSelectedEnergyMode = this.GSelectedEnergyMode;
            int bSelectedEnergyMode = this.BSelectedEnergyMode;
            int rCouplingOptimizationMode = this.RCouplingOptimizationMode;
            int gCouplingOptimizationMode = this.GCouplingOptimizationMode;
            int bCouplingOptimizationMode = this.BCouplingOptimizationMode;

            // The collections are cleared and refilled in place, so the same instances stay bound
            // and only their texts change.
            BlackScreenEnergyList.Clear();
            CouplingOptimizationModeList.Clear();
            BlackScreenEnergyList.Add(LangStrResource.ModeBase.GetLangStrEx("效果优先", "chip_EffectFirst"));
            BlackScreenEnergyList.Add(LangStrResource.ModeBase.GetLangStrEx("性能优先", "chip_EffectFirst1"));
            BlackScreenEnergyList.Add(LangStrResource.ModeBase.GetLangStrEx("节能优先", "chip_EffectFirst2"));
            CouplingOptimizationModeList.Add(LangStrResource.ModeBase.GetLangStrEx("模式1", "chip_Module1"));
            CouplingOptimizationModeList.Add(LangStrResource.ModeBase.GetLangStrEx("模式2", "chip_Module2"));
            CouplingOptimizationModeList.Add(LangStrResource.ModeBase.GetLangStrEx("模式3", "chip_Module3"));

            // Restores the saved selections. Where a property still holds the same value, its
            // guard makes this a no-op; otherwise the register bits are sent again.
            this.RSelectedEnergyMode = rSelectedEnergyMode;
            this.GSelectedEnergyMode = gSelectedEnergyMode;
            this.BSelectedEnergyMode = bSelectedEnergyMode;
            this.RCouplingOptimizationMode = rCouplingOptimizationMode;
            this.GCouplingOptimizationMode = gCouplingOptimizationMode;
            this.BCouplingOptimizationMode = bCouplingOptimizationMode;
        }

        /// <summary>
        /// Sends one fixed package to the scan board when the dead-LED switch is on, then reports
        /// success or failure in a message box. With the switch off it returns before sending
        /// anything.
        /// </summary>
        private void OnSetConfig()
        {
            if (!FailureLEDEliminationEn)
                return;
            List<IPackage> packages = new List<IPackage>();

            // Only the network port, card reader and USB connection modes add the package. Any
            // other mode leaves the list empty, so nothing is sent and the success text is shown.
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Connect_NetPort:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Connect_CardReader:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Connect_USB:
                    packages.Add(new PackageRequestV3() { DataThree = new byte[] { 0x02 }, ScanboardAddr = 0x100009E, SleepTime = 0 });
                    break;
            }
            bool Isset = true;
            foreach (var item in packages)
            {
                // Stops at the first package that does not return Result_Success.
                if (ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(item) != PackageResult.Result_Success)
                {
                    Isset = false;
                    break;
                }
            }

            string str = Isset ? LangStrResource.ModeBase.GetLangStrEx("去除坏点成功！", "Chip_RemoveSuccess") : LangStrResource.ModeBase.GetLangStrEx("去坏点失败！", "Chip_RemoveFail"); ;
            NovaMessageBox.Show(str);
        }

        //去除坏点发送
        private void OnUnSetConfig()
        {
            // Writes the switch state into bit 1 of register 14 on each lane of RegisterList
            // before anything is sent, so the list matches the switch even if sending is skipped
            // below.
            var setvalue = this.FailureLEDEliminationEn ? 1u : 0u;
            this.RegisterList[14].R = this.RegisterList[14].R.SetBitsValue(1, 1, setvalue);
            this.RegisterList[14].G = this.RegisterList[14].G.SetBitsValue(1, 1, setvalue);
            this.RegisterList[14].B = this.RegisterList[14].B.SetBitsValue(1, 1, setvalue);

            // Without a scan board accessor nothing is sent, and the RegisterList change above
            // stays in place.
            if (ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor == null)
                return;
            // The selected chip must be a ChipAbstract of the ICND1068 ND capability type, or this
            // cast throws. Its Register groups are the source of the data sent below.
            var registers = ((ChipAbstract<Chip_ICND1068_ND_Pro.SupportFrequency.Chip_ICND1068_ND_Capability>)CommonConstValue.Instance.ReceiverCardInstance.ChipList[CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex]).Register;
            for (int i = 0; i < registers.Count; i++)
            {
                var itemRegister = registers[i].Registers;
                // Each register group is serialised with GetSpecialGroupBytes and sent to its own
                // address, 0x2000 above the previous group's address, starting from the base.
                var data = ChipRegisterHelper.GetSpecialGroupBytes(itemRegister);
                ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3()
                {
                    ScanboardAddr = (uint)(0x37000000 + i * 0x2000),
                    DataThree = data
                });
            }
            // Six fixed packets, whose last byte is replaced below by the switch state before
            // sending.
            var data3 = new[]
            {
                new byte[]{ 0x70,0x00,0x00,0x1B, 0xFD, 0x00 },
                new byte[]{ 0x72,0x00,0x00,0x1B, 0xFD, 0x00 },
                new byte[]{ 0x74,0x00,0x00,0x1B, 0xFD, 0x00 },
                new byte[]{ 0xF0,0x0E,0x20,0x37, 0xFD, 0x00 },
                new byte[]{ 0xF2,0x0E,0x20,0x37, 0xFD, 0x00 },
                new byte[]{ 0xF4,0x0E,0x20,0x37, 0xFD, 0x00 }
            };
            // The last byte becomes 2 when the switch is on and 0 when it is off, the same for all
            // six packets.
            data3[0][5] = this.FailureLEDEliminationEn ? (byte)2 : (byte)0;
            data3[1][5] = this.FailureLEDEliminationEn ? (byte)2 : (byte)0;
            data3[2][5] = this.FailureLEDEliminationEn ? (byte)2 : (byte)0;
            data3[3][5] = this.FailureLEDEliminationEn ? (byte)2 : (byte)0;
            data3[4][5] = this.FailureLEDEliminationEn ? (byte)2 : (byte)0;
            data3[5][5] = this.FailureLEDEliminationEn ? (byte)2 : (byte)0;
            foreach (var dt in data3)
            {
                // Each packet goes to the same scan board address, with true passed as the second
                // argument of SendData.
                var reslut = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3()
                {
                    ScanboardAddr = 0x10000B5,
                    DataThree = dt
                }, true);
                // On the first failed packet, a status text is shown in a wait window for one
                // second while the calling thread is blocked. The method then returns without
                // sending the remaining packets or the final package.
                if (reslut != PackageResult.Result_Success)
                {
                    Nova.Base.SplashToWPF.Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("发送失败，请检查设备连接状态！", "Device_SendFialPleaseLink");
                    Nova.Base.SplashToWPF.Splasher.Show(typeof(Nova.Base.SplashToWPF.WaitWindow), false, null);
                    System.Threading.Thread.Sleep(1000);
                    Nova.Base.SplashToWPF.Splasher.Close();
                    return;
                }
            }
            // Final one-byte packet chosen by the switch state. It is reached only when all six
            // packets above succeeded.
            ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3()
            {
                ScanboardAddr = 0x20001A9,
                DataThree = new byte[] { (byte)(FailureLEDEliminationEn ? 0x55 : 0x54) }
            });

        }

        /// <summary>
        /// 应用全部
        /// </summary>
        public RelayCommand BtnSendData
        {
            get
            {
                return _btnSendData ??
                    (_btnSendData = new RelayCommand(() =>
                    {
                    }));
            }
        }

        /// <summary>
        /// 增益
        /// </summary>
        private GainInfo _gainInfo;

        /// <summary>
        /// 
        /// </summary>
        private ObservableCollection<string> m_KneeVoltageItemList;

        private RelayCommand _btnSettingDefault;
        /// <summary>
        /// 恢复默认
        /// </summary>
        public RelayCommand BtnSettingDefault
        {
            get
            {
                // Restores defaults on the current RegisterList through SetRegisterDefaultValue.
                return _btnSettingDefault
                       ?? (_btnSettingDefault = new RelayCommand(() =>
                       {
                           //带载参数
                           SetRegisterDefaultValue(RegisterList);

                       }));
            }
        }

        private void SetRegisterDefaultValue(List<Register> registers)
        {
            // With no registers there is nothing to reset, so an Info-level log entry is written
            // and the method returns.
            if (registers == null || registers.Count == 0)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    // 定位信息
                    Caption = "1068芯片RegisterList为空",
                    Content = "Function = OnRestoreDefault",
                    ErrLevel = ErrLevel.Info
                });
                return;
            }

            // The default values come from a receiver card built for the driver chip type of the
            // first module. It is held in a local variable that hides the _reciverCard field
            // inside this method.
            var drivingChip = CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType;
            var _reciverCard = FourthChipLoader.GetFourthGenerationReceiverCard(ModuleChipTypeHelper.Parse(drivingChip));
  
            // If no default card exists for that chip type, the registers are left untouched and
            // only a log entry is written.
            if (_reciverCard == null)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    // 定位信息
                    Caption = "1068芯片未拿到默认接收卡对象",
                    Content = "Function = SetRegisterDefaultValue",
                    ErrLevel = ErrLevel.Info
                });
                return;
            }
            //扫描方式
            var scanType = (int)CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;

            //梳妆光补偿开关
            var rEnableCouplingToAdjust = (int)registers[3].R.GetBitsValue(4, 0);
            // These fields are read from the current registers before the defaults overwrite them
            // and are written back afterwards, so the reset keeps them. The list must have at
            // least 26 entries, since index 25 is read.
            var rCouplingOptimization2_1 = (int)registers[2].R.GetBitsValue(4, 0);
            //去残模式开关
            var rSlowlyOpenEnhancementMode = (int)registers[4].R.GetBitsValue(1, 0);
            //梳行光补偿强度
            var rCouplingOptimizationFirst = (int)registers[5].R.GetBitsValue(7, 0);
            // Bits 15..8 of register 5's V lane, restored after the reset.
            var bCurrentGainBadPoint = (int)registers[5].V.GetBitsValue(15, 8);
            var synAdjustEnableBadPoint = (int)registers[23].V.GetBitsValue(0, 0);
            var failureLEDEliminationEn = (int)registers[25].R.GetBitsValue(1, 1);

            //载参数
            RegValueGroup[] vListRegValueGroup = _reciverCard.ConstData.ChipRegisterGroups;

            // Copies only as many groups as both lists hold; registers beyond the default table
            // keep their old values.
            var iLength = Math.Min(registers.Count, vListRegValueGroup.Length);
            for (int i = 0; i < iLength; i++)
            {
                // Each lane, including V, is replaced from the default group, which is why the
                // fields captured above have to be written back.
                registers[i].R = vListRegValueGroup[i].Red;
                registers[i].G = vListRegValueGroup[i].Green;
                registers[i].B = vListRegValueGroup[i].Blue;
                registers[i].V = vListRegValueGroup[i].VRed;
            }

            //扫描方式
            WriteRegisterHelper.WriteRegister(registers, RGBType.Shift, 0, 6, 0, (byte)(scanType - 1));

            //梳妆光补偿开关
            WriteRegisterHelper.WriteRegister(registers, RGBType.Shift, 03, 4, 0, (byte)rEnableCouplingToAdjust);
            // Restores a value captured before the copy. The scan type written above comes from
            // the live cabinet info, not from the default card.
            WriteRegisterHelper.WriteRegister(registers, RGBType.Shift, 02, 4, 0, (byte)rCouplingOptimization2_1);
            //去残模式开关
            WriteRegisterHelper.WriteRegister(registers, RGBType.Shift, 04, 1, 0, (byte)rSlowlyOpenEnhancementMode);
            //梳行光补偿强度
            WriteRegisterHelper.WriteRegister(registers, RGBType.Shift, 05, 7, 0, (byte)rCouplingOptimizationFirst);
            // Restored through the Global lane into bits 15..8, after being narrowed to a byte.
            WriteRegisterHelper.WriteRegister(registers, RGBType.Global, 05, 15, 8, (byte)bCurrentGainBadPoint);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Global, 23, 0, 0, (byte)synAdjustEnableBadPoint);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Global, 25, 1, 1, (byte)failureLEDEliminationEn);
            // Decodes the reset list into the properties, which sends each changed field back and,
            // with real-time sending on, pushes the list to the hardware.
            SetAllRegisterToNormalMode(registers);
            // Shown once the list has been reset and decoded.
            NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("恢复默认值成功!", "Chip_RestoreDefaultSuccess"));
        }
    }
}
