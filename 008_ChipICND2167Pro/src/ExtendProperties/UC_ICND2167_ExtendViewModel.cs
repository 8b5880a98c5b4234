/*
 * Backs a chip-settings panel in which each bindable property is a bit field in the chip's
 * register groups. Most fields exist once per colour channel (R, G, B), and some sit in the shared
 * V field. Setting a property stores it, sends UCPropertyNotify a list of UCPropertyNotifyModel
 * entries (register number, channel, bit range, value), then raises PropertyChanged. Loading goes
 * the other way: SetAllRegisterToNormalMode stores the register list and passes each register to
 * SetUCPropertyValue, which decodes its bits back into the properties. Current gain and energy
 * mode are combined from several registers, so RegisterList must be complete before decoding
 * starts. Some values are copied to the other view models reached through ListTransfer, and the
 * commands either restore factory defaults or send the bad-point state to the scan boards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Chip_ICND2167_Pro.SupportFrequency;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Controls;
using Common.Log;
using Common.Params;
using Controls.MessageBox;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LangStrResource;
using Newtonsoft.Json;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ChipCommonData;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.XxController;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.PDLayer.Plugins.ChipsLoader;
using Nova.SampleFrameWork.UI.Wpf;
using ScanBoardAccessor;
using BRARARIO.ControllerMode.Equipment;
using PackageResult = ProtocalLibComomon.PackageResult;
using ThirdGenProtocolLib;
using ConstValue = Common.Params.ConstValue;

namespace Chip_ICND2167_Pro.ExtendProperties
{
    /// <summary>
    /// One instance serves one panel. Most setters change no register themselves: they describe the
    /// change through UCPropertyNotify and leave the write to whoever handles that callback. The
    /// three error-gain setters are the exception, because they also patch the receiver card's
    /// register groups directly. The derived error flags and the drop-down lists send nothing at
    /// all.
    /// </summary>
    public class UC_ICND2167_ExtendViewModel : ViewModelBase, IUCPropertyNotify, IChipCurrentGain
    {
        /// <summary>
        /// 属性改变访通知事件
        /// </summary>
        public Action<List<UCPropertyNotifyModel>> UCPropertyNotify { get; set; }

        /// <summary>
        /// 集合属性变化通知对象
        /// </summary>
        public List<RegisterModel> ListTransfer { get; set; }

        #region 公用属性

        /// <summary>
        /// Read once from the shared singleton when the view model is constructed.
        /// FailureLEDEliminationEn mirrors its switch into this object's scan-board info. The
        /// error-gain setters write bits 15..7 of VRed in groups 5 to 7 of its ConstData.
        /// </summary>
        private readonly ReceiverCard _reciverCard = CommonConstValue.Instance.ReceiverCardInstance;


        /// <summary>
        /// Gain-step table built by CreateDefineCurrentGainStepInfo in the constructor. Json.NET
        /// leaves this field out when serialising.
        /// </summary>
        [JsonIgnore] private CurrentGainStepInfo _CurrentGainStepInfo2;
        /// <summary>
        /// Last GainInfo passed to SetGainInfo. GetGainInfo reuses this object, or creates one on
        /// its first call, and overwrites its fields from the current properties each time.
        /// </summary>
        private GainInfo _gainInfo;
        /// <summary>
        /// Used only by the BtnSettingConfig command.
        /// </summary>
        private readonly GetBadPointHelper _getBadPointHelper = new GetBadPointHelper();

        /// <summary>
        /// Full register list of the chip, stored by SetAllRegisterToNormalMode and passed to
        /// SetRegisterDefaultValue by BtnSettingDefault. SetUCPropertyValue and UpDateEnergyMode
        /// read entries up to index 20 straight from it. It must therefore hold every register
        /// before any single register is decoded, or those reads go out of range.
        /// </summary>
        public List<Register> RegisterList { get; set; }


        #endregion

        #region  属性ViewMode 属性

        /// <summary>
        /// Returned by GetGainStepInfo. Replacing it raises PropertyChanged but sends no register
        /// change.
        /// </summary>
        public CurrentGainStepInfo CurrentGainStepInfo2
        {
            get { return _CurrentGainStepInfo2; }
            set
            {
                _CurrentGainStepInfo2 = value;
                RaisePropertyChanged("CurrentGainStepInfo2");
            }
        }


        private byte _rShadowEliminationLevel;

        /// <summary>
        /// Red shadow-elimination level, kept inverted in bits 3..0 of register 10: the field gets
        /// 15 minus the level, and case 10 of SetUCPropertyValue subtracts it from 15 again. Level
        /// 3 writes 12, and reading 12 gives 3. Only levels 0..15 keep the sent value inside the
        /// four-bit range. The Index in each model is the zero-based register number that
        /// SetUCPropertyValue switches on. An unchanged value returns early, so nothing is sent.
        /// </summary>
        public byte RShadowEliminationLevel
        {
            get { return _rShadowEliminationLevel; }
            set
            {
                if (value == _rShadowEliminationLevel) return;

                _rShadowEliminationLevel = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 10,
                    RGBType = RGBType.Red,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = 15 - value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RShadowEliminationLevel");
            }
        }

        private byte _gShadowEliminationLevel;

        /// <summary>
        /// Green counterpart of RShadowEliminationLevel: the same inverted four-bit field in
        /// register 10, green channel.
        /// </summary>
        public byte GShadowEliminationLevel
        {
            get { return _gShadowEliminationLevel; }
            set
            {
                if (value == _gShadowEliminationLevel) return;

                _gShadowEliminationLevel = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 10,
                    RGBType = RGBType.Green,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = 15 - value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GShadowEliminationLevel");
            }
        }

        private byte _bShadowEliminationLevel;

        /// <summary>
        /// Blue counterpart of RShadowEliminationLevel: the same inverted field in register 10,
        /// blue channel.
        /// </summary>
        public byte BShadowEliminationLevel
        {
            get { return _bShadowEliminationLevel; }
            set
            {
                if (value == _bShadowEliminationLevel) return;

                _bShadowEliminationLevel = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 10,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = 15 - value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BShadowEliminationLevel");
            }
        }


        private byte _rShadowEliminationTime;

        /// <summary>
        /// Red shadow-elimination time, stored as is in bits 4..0 of register 7, so values 0..31
        /// fit. Case 7 reads it back from the same bits, and that register's V field carries the
        /// blue error gain.
        /// </summary>
        public byte RShadowEliminationTime
        {
            get { return _rShadowEliminationTime; }
            set
            {
                if (value == _rShadowEliminationTime) return;

                _rShadowEliminationTime = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 7,
                    RGBType = RGBType.Red,
                    StartBitIndex = 4,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RShadowEliminationTime");
            }
        }

        private byte _gShadowEliminationTime;

        /// <summary>
        /// Green shadow-elimination time in register 7, bits 4..0, green channel.
        /// </summary>
        public byte GShadowEliminationTime
        {
            get { return _gShadowEliminationTime; }
            set
            {
                if (value == _gShadowEliminationTime) return;

                _gShadowEliminationTime = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 7,
                    RGBType = RGBType.Green,
                    StartBitIndex = 4,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GShadowEliminationTime");
            }
        }

        private byte _bShadowEliminationTime;

        /// <summary>
        /// Blue shadow-elimination time in register 7, bits 4..0, blue channel.
        /// </summary>
        public byte BShadowEliminationTime
        {
            get { return _bShadowEliminationTime; }
            set
            {
                if (value == _bShadowEliminationTime) return;
                _bShadowEliminationTime = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 7,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 4,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BShadowEliminationTime");
            }
        }

        private byte _rLowAshUniformity;

        /// <summary>
        /// Two-bit field in bits 6..5 of register 5, so values 0..3 fit. Register 5 also holds the
        /// photo-alias flag at bit 4 and, in its V field, the red error gain. Case 5 decodes all
        /// three together.
        /// </summary>
        public byte RLowAshUniformity
        {
            get => _rLowAshUniformity;
            set
            {
                if (value == _rLowAshUniformity) return;

                _rLowAshUniformity = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Red,
                    StartBitIndex = 6,
                    EndBitIndex = 5,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RLowAshUniformity");
            }
        }

        private byte _gLowAshUniformity;

        /// <summary>
        /// Green low-gray uniformity, register 5 bits 6..5.
        /// </summary>
        public byte GLowAshUniformity
        {
            get => _gLowAshUniformity;
            set
            {
                if (value == _gLowAshUniformity) return;

                _gLowAshUniformity = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Green,
                    StartBitIndex = 6,
                    EndBitIndex = 5,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GLowAshUniformity");
            }
        }


        private byte _bLowAshUniformity;

        /// <summary>
        /// Blue low-gray uniformity, register 5 bits 6..5.
        /// </summary>
        public byte BLowAshUniformity
        {
            get => _bLowAshUniformity;
            set
            {
                if (value == _bLowAshUniformity) return;

                _bLowAshUniformity = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 6,
                    EndBitIndex = 5,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BLowAshUniformity");
            }
        }

        private bool _rPhotoAliasOptimize;

        /// <summary>
        /// Single flag at bit 4 of register 5, sent as 1 or 0. Case 5 treats any non-zero bit as
        /// true.
        /// </summary>
        public bool RPhotoAliasOptimize
        {
            get => _rPhotoAliasOptimize;
            set
            {
                if (value == _rPhotoAliasOptimize) return;

                _rPhotoAliasOptimize = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Red,
                    StartBitIndex = 4,
                    EndBitIndex = 4,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RPhotoAliasOptimize");
            }
        }

        private bool _gPhotoAliasOptimize;

        /// <summary>
        /// Green photo-alias flag, register 5 bit 4.
        /// </summary>
        public bool GPhotoAliasOptimize
        {
            get => _gPhotoAliasOptimize;
            set
            {
                if (value == _gPhotoAliasOptimize) return;

                _gPhotoAliasOptimize = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Green,
                    StartBitIndex = 4,
                    EndBitIndex = 4,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GPhotoAliasOptimize");
            }
        }

        private bool _bPhotoAliasOptimize;

        /// <summary>
        /// Blue photo-alias flag, register 5 bit 4.
        /// </summary>
        public bool BPhotoAliasOptimize
        {
            get => _bPhotoAliasOptimize;
            set
            {
                if (value == _bPhotoAliasOptimize) return;

                _bPhotoAliasOptimize = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 4,
                    EndBitIndex = 4,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BPhotoAliasOptimize");
            }
        }

        private int _lowAshUniformityMax;

        /// <summary>
        /// Plain bindable value with no register field behind it. It has no equality guard, so
        /// every assignment raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        public int LowAshUniformityMax
        {
            get => _lowAshUniformityMax;
            set
            {
                _lowAshUniformityMax = value;
                RaisePropertyChanged("LowAshUniformityMax");
            }
        }

        private byte _rTheFirstSweepDarkCompensation;

        /// <summary>
        /// Upper nibble (bits 7..4) of register 22 on red. The lower nibble of the same register is
        /// RCouplingOptimizationSecond, and case 22 decodes both.
        /// </summary>
        public byte RTheFirstSweepDarkCompensation
        {
            get => _rTheFirstSweepDarkCompensation;
            set
            {
                if (value == _rTheFirstSweepDarkCompensation) return;

                _rTheFirstSweepDarkCompensation = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 22,
                    RGBType = RGBType.Red,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RTheFirstSweepDarkCompensation");
            }
        }

        private byte _gTheFirstSweepDarkCompensation;

        /// <summary>
        /// Green upper nibble of register 22.
        /// </summary>
        public byte GTheFirstSweepDarkCompensation
        {
            get => _gTheFirstSweepDarkCompensation;
            set
            {
                if (value == _gTheFirstSweepDarkCompensation) return;

                _gTheFirstSweepDarkCompensation = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 22,
                    RGBType = RGBType.Green,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GTheFirstSweepDarkCompensation");
            }
        }

        private byte _bTheFirstSweepDarkCompensation;

        /// <summary>
        /// Blue upper nibble of register 22.
        /// </summary>
        public byte BTheFirstSweepDarkCompensation
        {
            get => _bTheFirstSweepDarkCompensation;
            set
            {
                if (value == _bTheFirstSweepDarkCompensation) return;

                _bTheFirstSweepDarkCompensation = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 22,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);

                RaisePropertyChanged("BTheFirstSweepDarkCompensation");
            }
        }

        private byte _rLowGrayFirstLineDarkCompsentionTime;

        /// <summary>
        /// Six-bit field in bits 5..0 of register 19, so values 0..63 fit. Bit 6 of register 19 is
        /// bit 8 of the current-gain register value. For that reason case 19 decodes this time and
        /// also recomputes the gain from the same register.
        /// </summary>
        public byte RLowGrayFirstLineDarkCompsentionTime
        {
            get => _rLowGrayFirstLineDarkCompsentionTime;
            set
            {
                if (value == _rLowGrayFirstLineDarkCompsentionTime) return;

                _rLowGrayFirstLineDarkCompsentionTime = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 19,
                    RGBType = RGBType.Red,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RLowGrayFirstLineDarkCompsentionTime");
            }
        }

        private byte _gLowGrayFirstLineDarkCompsentionTime;

        /// <summary>
        /// Green dark-compensation time, register 19 bits 5..0.
        /// </summary>
        public byte GLowGrayFirstLineDarkCompsentionTime
        {
            get => _gLowGrayFirstLineDarkCompsentionTime;
            set
            {
                if (value == _gLowGrayFirstLineDarkCompsentionTime) return;

                _gLowGrayFirstLineDarkCompsentionTime = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 19,
                    RGBType = RGBType.Green,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GLowGrayFirstLineDarkCompsentionTime");
            }
        }

        private byte _bLowGrayFirstLineDarkCompsentionTime;

        /// <summary>
        /// Blue dark-compensation time, register 19 bits 5..0.
        /// </summary>
        public byte BLowGrayFirstLineDarkCompsentionTime
        {
            get => _bLowGrayFirstLineDarkCompsentionTime;
            set
            {
                if (value == _bLowGrayFirstLineDarkCompsentionTime) return;
                _bLowGrayFirstLineDarkCompsentionTime = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 19,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BLowGrayFirstLineDarkCompsentionTime");
            }
        }


        private bool _rFirstLineDarkCompsentionTimeEnhance;

        /// <summary>
        /// Flag at bit 3 of register 27. This setter has no equality guard, so assigning the same
        /// value again still sends a register change and raises PropertyChanged.
        /// </summary>
        public bool RFirstLineDarkCompsentionTimeEnhance
        {
            get => _rFirstLineDarkCompsentionTimeEnhance;
            set
            {
                _rFirstLineDarkCompsentionTimeEnhance = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 27,
                    RGBType = RGBType.Red,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RFirstLineDarkCompsentionTimeEnhance");
            }
        }


        private bool _gFirstLineDarkCompsentionTimeEnhance;

        /// <summary>
        /// Green flag at register 27 bit 3. It has no equality guard either.
        /// </summary>
        public bool GFirstLineDarkCompsentionTimeEnhance
        {
            get => _gFirstLineDarkCompsentionTimeEnhance;
            set
            {
                _gFirstLineDarkCompsentionTimeEnhance = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 27,
                    RGBType = RGBType.Green,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GFirstLineDarkCompsentionTimeEnhance");
            }
        }

        private bool _bFirstLineDarkCompsentionTimeEnhance;

        /// <summary>
        /// Blue flag at register 27 bit 3. It has no equality guard either.
        /// </summary>
        public bool BFirstLineDarkCompsentionTimeEnhance
        {
            get => _bFirstLineDarkCompsentionTimeEnhance;
            set
            {
                _bFirstLineDarkCompsentionTimeEnhance = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 27,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BFirstLineDarkCompsentionTimeEnhance");
            }
        }

        private byte _rLowAshColorCompensation;

        /// <summary>
        /// Upper nibble of register 24 on red. The lower nibble is RGradientoptimizationThird,
        /// which case 24 decodes alongside it.
        /// </summary>
        public byte RLowAshColorCompensation
        {
            get => _rLowAshColorCompensation;
            set
            {
                if (_rLowAshColorCompensation == value) return;
                _rLowAshColorCompensation = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 24,
                    RGBType = RGBType.Red,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RLowAshColorCompensation");
            }
        }

        private byte _gLowAshColorCompensation;

        /// <summary>
        /// Green upper nibble of register 24.
        /// </summary>
        public byte GLowAshColorCompensation
        {
            get => _gLowAshColorCompensation;
            set
            {
                if (_gLowAshColorCompensation == value) return;
                _gLowAshColorCompensation = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 24,
                    RGBType = RGBType.Green,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GLowAshColorCompensation");
            }
        }

        private byte _bLowAshColorCompensation;

        /// <summary>
        /// Blue upper nibble of register 24.
        /// </summary>
        public byte BLowAshColorCompensation
        {
            get => _bLowAshColorCompensation;
            set
            {
                if (_bLowAshColorCompensation == value) return;
                _bLowAshColorCompensation = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 24,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BLowAshColorCompensation");
            }
        }

        private bool _rLowAshColorCompensationEnhance;

        /// <summary>
        /// Flag at bit 4 of register 9, sent as 1 or 0 and read back in case 9.
        /// </summary>
        public bool RLowAshColorCompensationEnhance
        {
            get => _rLowAshColorCompensationEnhance;
            set
            {
                if (value == _rLowAshColorCompensationEnhance) return;

                _rLowAshColorCompensationEnhance = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 9,
                    RGBType = RGBType.Red,
                    StartBitIndex = 4,
                    EndBitIndex = 4,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RLowAshColorCompensationEnhance");
            }
        }


        private bool _gLowAshColorCompensationEnhance;

        /// <summary>
        /// Green flag at register 9 bit 4.
        /// </summary>
        public bool GLowAshColorCompensationEnhance
        {
            get => _gLowAshColorCompensationEnhance;
            set
            {
                if (value == _gLowAshColorCompensationEnhance) return;
                _gLowAshColorCompensationEnhance = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 9,
                    RGBType = RGBType.Green,
                    StartBitIndex = 4,
                    EndBitIndex = 4,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GLowAshColorCompensationEnhance");
            }
        }

        private bool _bLowAshColorCompensationEnhance;

        /// <summary>
        /// Blue flag at register 9 bit 4.
        /// </summary>
        public bool BLowAshColorCompensationEnhance
        {
            get => _bLowAshColorCompensationEnhance;
            set
            {
                if (value == _bLowAshColorCompensationEnhance) return;
                _bLowAshColorCompensationEnhance = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 9,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 4,
                    EndBitIndex = 4,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BLowAshColorCompensationEnhance");
            }
        }

        private byte _rCouplingOptimizationFirst;

        /// <summary>
        /// Whole byte of register 18 on red. After case 18 reads this value, it doubles it and
        /// compares the result with four times the red byte of register 4 to set
        /// RCouplingOptimizationFirstErr. The setter itself leaves that flag alone.
        /// </summary>
        public byte RCouplingOptimizationFirst
        {
            get => _rCouplingOptimizationFirst;
            set
            {
                if (_rCouplingOptimizationFirst == value) return;
                _rCouplingOptimizationFirst = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 18,
                    RGBType = RGBType.Red,
                    StartBitIndex = 7,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RCouplingOptimizationFirst");
            }
        }

        private byte _gCouplingOptimizationFirst;

        /// <summary>
        /// Green byte of register 18. The same doubled comparison sets
        /// GCouplingOptimizationFirstErr.
        /// </summary>
        public byte GCouplingOptimizationFirst
        {
            get => _gCouplingOptimizationFirst;
            set
            {
                if (_gCouplingOptimizationFirst == value) return;
                _gCouplingOptimizationFirst = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 18,
                    RGBType = RGBType.Green,
                    StartBitIndex = 7,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GCouplingOptimizationFirst");
            }
        }

        private byte _bCouplingOptimizationFirst;

        /// <summary>
        /// Blue byte of register 18. The same doubled comparison sets
        /// BCouplingOptimizationFirstErr.
        /// </summary>
        public byte BCouplingOptimizationFirst
        {
            get => _bCouplingOptimizationFirst;
            set
            {
                if (_bCouplingOptimizationFirst == value) return;
                _bCouplingOptimizationFirst = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 18,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 7,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BCouplingOptimizationFirst");
            }
        }

        private bool _rCouplingOptimizationFirstErr;

        /// <summary>
        /// Warning flag derived from two registers, not a register field, so it sends nothing
        /// through UCPropertyNotify. Cases 4 and 18 both set it, so it follows whichever of the two
        /// registers was decoded last.
        /// </summary>
        public bool RCouplingOptimizationFirstErr
        {
            get => _rCouplingOptimizationFirstErr;
            set
            {
                if (value == _rCouplingOptimizationFirstErr) return;
                _rCouplingOptimizationFirstErr = value;
                RaisePropertyChanged("RCouplingOptimizationFirstErr");
            }
        }

        private bool _gCouplingOptimizationFirstErr;

        /// <summary>
        /// Green warning flag, derived in cases 4 and 18.
        /// </summary>
        public bool GCouplingOptimizationFirstErr
        {
            get => _gCouplingOptimizationFirstErr;
            set
            {
                if (value == _gCouplingOptimizationFirstErr) return;
                _gCouplingOptimizationFirstErr = value;
                RaisePropertyChanged("GCouplingOptimizationFirstErr");
            }
        }

        private bool _bCouplingOptimizationFirstErr;

        /// <summary>
        /// Blue warning flag, derived in cases 4 and 18.
        /// </summary>
        public bool BCouplingOptimizationFirstErr
        {
            get => _bCouplingOptimizationFirstErr;
            set
            {
                if (value == _bCouplingOptimizationFirstErr) return;
                _bCouplingOptimizationFirstErr = value;
                RaisePropertyChanged("BCouplingOptimizationFirstErr");
            }
        }

        private byte _rCouplingOptimizationFirstMicroAdj;

        /// <summary>
        /// Upper nibble of register 25 on red. The rest of register 25 holds the second-stage flag
        /// at bit 3 and the inverted high-gray energy mode at bits 2..1, all decoded in case 25.
        /// </summary>
        public byte RCouplingOptimizationFirstMicroAdj
        {
            get => _rCouplingOptimizationFirstMicroAdj;
            set
            {
                if (_rCouplingOptimizationFirstMicroAdj == value) return;
                _rCouplingOptimizationFirstMicroAdj = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Red,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RCouplingOptimizationFirstMicroAdj");
            }
        }

        private byte _gCouplingOptimizationFirstMicroAdj;

        /// <summary>
        /// Green upper nibble of register 25.
        /// </summary>
        public byte GCouplingOptimizationFirstMicroAdj
        {
            get => _gCouplingOptimizationFirstMicroAdj;
            set
            {
                if (_gCouplingOptimizationFirstMicroAdj == value) return;
                _gCouplingOptimizationFirstMicroAdj = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Green,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GCouplingOptimizationFirstMicroAdj");
            }
        }

        private byte _bCouplingOptimizationFirstMicroAdj;

        /// <summary>
        /// Blue upper nibble of register 25.
        /// </summary>
        public byte BCouplingOptimizationFirstMicroAdj
        {
            get => _bCouplingOptimizationFirstMicroAdj;
            set
            {
                if (_bCouplingOptimizationFirstMicroAdj == value) return;
                _bCouplingOptimizationFirstMicroAdj = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BCouplingOptimizationFirstMicroAdj");
            }
        }

        private bool _rCouplingOptimizationSecondEnable;

        /// <summary>
        /// Flag at bit 3 of register 25, read back in case 25.
        /// </summary>
        public bool RCouplingOptimizationSecondEnable
        {
            get => _rCouplingOptimizationSecondEnable;
            set
            {
                if (_rCouplingOptimizationSecondEnable == value) return;
                _rCouplingOptimizationSecondEnable = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Red,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RCouplingOptimizationSecondEnable");
            }
        }

        private bool _gCouplingOptimizationSecondEnable;

        /// <summary>
        /// Green flag at register 25 bit 3.
        /// </summary>
        public bool GCouplingOptimizationSecondEnable
        {
            get => _gCouplingOptimizationSecondEnable;
            set
            {
                if (_gCouplingOptimizationSecondEnable == value) return;
                _gCouplingOptimizationSecondEnable = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Green,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GCouplingOptimizationSecondEnable");
            }
        }

        private bool _bCouplingOptimizationSecondEnable;

        /// <summary>
        /// Blue flag at register 25 bit 3.
        /// </summary>
        public bool BCouplingOptimizationSecondEnable
        {
            get => _bCouplingOptimizationSecondEnable;
            set
            {
                if (_bCouplingOptimizationSecondEnable == value) return;
                _bCouplingOptimizationSecondEnable = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BCouplingOptimizationSecondEnable");
            }
        }


        private byte _rCouplingOptimizationSecond;

        /// <summary>
        /// Lower nibble (bits 3..0) of register 22, next to the first-sweep dark compensation in
        /// the upper nibble.
        /// </summary>
        public byte RCouplingOptimizationSecond
        {
            get => _rCouplingOptimizationSecond;
            set
            {
                if (_rCouplingOptimizationSecond == value) return;
                _rCouplingOptimizationSecond = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 22,
                    RGBType = RGBType.Red,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RCouplingOptimizationSecond");
            }
        }

        private byte _gCouplingOptimizationSecond;

        /// <summary>
        /// Green lower nibble of register 22.
        /// </summary>
        public byte GCouplingOptimizationSecond
        {
            get => _gCouplingOptimizationSecond;
            set
            {
                if (_gCouplingOptimizationSecond == value) return;
                _gCouplingOptimizationSecond = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 22,
                    RGBType = RGBType.Green,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GCouplingOptimizationSecond");
            }
        }

        private byte _bCouplingOptimizationSecond;

        /// <summary>
        /// Blue lower nibble of register 22.
        /// </summary>
        public byte BCouplingOptimizationSecond
        {
            get => _bCouplingOptimizationSecond;
            set
            {
                if (_bCouplingOptimizationSecond == value) return;
                _bCouplingOptimizationSecond = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 22,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BCouplingOptimizationSecond");
            }
        }


        private bool _rCouplingOptimizationSecondEnhace;

        public bool RCouplingOptimizationSecondEnhace
        {
            get => _rCouplingOptimizationSecondEnhace;
            set
            {
                if (_rCouplingOptimizationSecondEnhace == value) return;
                _rCouplingOptimizationSecondEnhace = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Red,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RCouplingOptimizationSecondEnhace");
            }
        }

        private bool _gCouplingOptimizationSecondEnhace;

        public bool GCouplingOptimizationSecondEnhace
        {
            get => _gCouplingOptimizationSecondEnhace;
            set
            {
                if (_gCouplingOptimizationSecondEnhace == value) return;
                _gCouplingOptimizationSecondEnhace = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Green,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GCouplingOptimizationSecondEnhace");
            }
        }

        private bool _bCouplingOptimizationSecondEnhace;

        public bool BCouplingOptimizationSecondEnhace
        {
            get => _bCouplingOptimizationSecondEnhace;
            set
            {
                if (_bCouplingOptimizationSecondEnhace == value) return;
                _bCouplingOptimizationSecondEnhace = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BCouplingOptimizationSecondEnhace");
            }
        }


        private byte _rSlowlyOpen;

        /// <summary>
        /// Three-bit field in bits 7..5 of register 21, so values 0..7 fit. Bits 4..3 of the same
        /// register belong to RSlowlyClose, and case 21 decodes both.
        /// </summary>
        public byte RSlowlyOpen
        {
            get => _rSlowlyOpen;
            set
            {
                if (value == _rSlowlyOpen) return;
                _rSlowlyOpen = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 21,
                    RGBType = RGBType.Red,
                    StartBitIndex = 7,
                    EndBitIndex = 5,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RSlowlyOpen");
            }
        }

        private byte _gSlowlyOpen;

        /// <summary>
        /// Green field in register 21, bits 7..5.
        /// </summary>
        public byte GSlowlyOpen
        {
            get => _gSlowlyOpen;
            set
            {
                if (value == _gSlowlyOpen) return;
                _gSlowlyOpen = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 21,
                    RGBType = RGBType.Green,
                    StartBitIndex = 7,
                    EndBitIndex = 5,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GSlowlyOpen");
            }
        }

        private byte _bSlowlyOpen;

        /// <summary>
        /// Blue field in register 21, bits 7..5.
        /// </summary>
        public byte BSlowlyOpen
        {
            get => _bSlowlyOpen;
            set
            {
                if (value == _bSlowlyOpen) return;
                _bSlowlyOpen = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 21,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 7,
                    EndBitIndex = 5,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BSlowlyOpen");
            }
        }


        private byte _rSlowlyClose;

        /// <summary>
        /// Two-bit field in bits 4..3 of register 21, so values 0..3 fit.
        /// </summary>
        public byte RSlowlyClose
        {
            get => _rSlowlyClose;
            set
            {
                if (value == _rSlowlyClose) return;
                _rSlowlyClose = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 21,
                    RGBType = RGBType.Red,
                    StartBitIndex = 4,
                    EndBitIndex = 3,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RSlowlyClose");
            }
        }

        private byte _gSlowlyClose;

        /// <summary>
        /// Green field in register 21, bits 4..3.
        /// </summary>
        public byte GSlowlyClose
        {
            get => _gSlowlyClose;
            set
            {
                if (value == _gSlowlyClose) return;
                _gSlowlyClose = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 21,
                    RGBType = RGBType.Green,
                    StartBitIndex = 4,
                    EndBitIndex = 3,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GSlowlyClose");
            }
        }

        private byte _bSlowlyClose;

        /// <summary>
        /// Blue field in register 21, bits 4..3.
        /// </summary>
        public byte BSlowlyClose
        {
            get => _bSlowlyClose;
            set
            {
                if (value == _bSlowlyClose) return;

                _bSlowlyClose = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 21,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 4,
                    EndBitIndex = 3,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BSlowlyClose");
            }
        }


        private ObservableCollection<string> _rKneeVoltageItemList;

        /// <summary>
        /// Choices "0" to "3" filled by InitKneeVoltageItemList. The selected index is the number
        /// written to the register.
        /// </summary>
        public ObservableCollection<string> RKneeVoltageItemList
        {
            get { return _rKneeVoltageItemList; }
            set
            {
                _rKneeVoltageItemList = value;
                RaisePropertyChanged("RKneeVoltageItemList");
            }
        }

        private int _selectedRKneeVoltage;

        /// <summary>
        /// Selected index for the red knee voltage, written to bits 3..2 of register 15. The mask
        /// keeps only the low two bits: index 2 sends 2, and an index of 5 would send 1. Case 15
        /// reads the field back into this index.
        /// </summary>
        public int SelectedRKneeVoltage
        {
            get => _selectedRKneeVoltage;
            set
            {
                if (value == _selectedRKneeVoltage) return;
                _selectedRKneeVoltage = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 15,
                    RGBType = RGBType.Red,
                    StartBitIndex = 3,
                    EndBitIndex = 2,
                    Value = (byte)(value & 0x03)
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("SelectedRKneeVoltage");
            }
        }

        private ObservableCollection<string> _gKneeVoltageItemList;

        /// <summary>
        /// Choices for the green knee voltage, built apart from the red and blue lists.
        /// </summary>
        public ObservableCollection<string> GKneeVoltageItemList
        {
            get { return _gKneeVoltageItemList; }
            set
            {
                _gKneeVoltageItemList = value;
                RaisePropertyChanged("GKneeVoltageItemList");
            }
        }

        private int _selectedGKneeVoltage;

        /// <summary>
        /// Green knee-voltage index, masked to two bits and written to register 15 bits 3..2.
        /// </summary>
        public int SelectedGKneeVoltage
        {
            get => _selectedGKneeVoltage;
            set
            {
                if (value == _selectedGKneeVoltage) return;
                _selectedGKneeVoltage = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 15,
                    RGBType = RGBType.Green,
                    StartBitIndex = 3,
                    EndBitIndex = 2,
                    Value = (byte)(value & 0x03)
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("SelectedGKneeVoltage");
            }
        }


        private ObservableCollection<string> _bKneeVoltageItemList;

        /// <summary>
        /// Choices for the blue knee voltage.
        /// </summary>
        public ObservableCollection<string> BKneeVoltageItemList
        {
            get { return _bKneeVoltageItemList; }
            set
            {
                _bKneeVoltageItemList = value;
                RaisePropertyChanged("BKneeVoltageItemList");
            }
        }

        private int _selectedBKneeVoltage;

        /// <summary>
        /// Blue knee-voltage index, masked to two bits and written to register 15 bits 3..2.
        /// </summary>
        public int SelectedBKneeVoltage
        {
            get => _selectedBKneeVoltage;
            set
            {
                if (value == _selectedBKneeVoltage) return;
                _selectedBKneeVoltage = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 15,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 3,
                    EndBitIndex = 2,
                    Value = (byte)(value & 0x03)
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("SelectedBKneeVoltage");
            }
        }


        private int _rGradientoptimizationFirst = 0;

        /// <summary>
        /// Lower nibble of register 23 on red. None of the nine gradient setters has an equality
        /// guard, so every assignment sends a register change, including one made by
        /// SetUCPropertyValue with an unchanged value.
        /// </summary>
        public int RGradientoptimizationFirst
        {
            get => _rGradientoptimizationFirst;
            set
            {
                _rGradientoptimizationFirst = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 23,
                    RGBType = RGBType.Red,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RGradientoptimizationFirst");
            }
        }

        private int _gGradientoptimizationFirst = 0;

        /// <summary>
        /// Green lower nibble of register 23, sent on every assignment.
        /// </summary>
        public int GGradientoptimizationFirst
        {
            get => _gGradientoptimizationFirst;
            set
            {
                _gGradientoptimizationFirst = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 23,
                    RGBType = RGBType.Green,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GGradientoptimizationFirst");
            }
        }


        private int _bGradientoptimizationFirst = 0;

        /// <summary>
        /// Blue lower nibble of register 23, sent on every assignment.
        /// </summary>
        public int BGradientoptimizationFirst
        {
            get => _bGradientoptimizationFirst;
            set
            {
                _bGradientoptimizationFirst = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 23,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BGradientoptimizationFirst");
            }
        }


        private int _rGradientoptimizationSecond = 0;

        /// <summary>
        /// Upper nibble (bits 7..4) of register 23 on red, decoded in case 23 together with the
        /// lower nibble.
        /// </summary>
        public int RGradientoptimizationSecond
        {
            get => _rGradientoptimizationSecond;
            set
            {
                _rGradientoptimizationSecond = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 23,
                    RGBType = RGBType.Red,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RGradientoptimizationSecond");
            }
        }


        private int _gGradientoptimizationSecond = 0;

        /// <summary>
        /// Green upper nibble of register 23.
        /// </summary>
        public int GGradientoptimizationSecond
        {
            get => _gGradientoptimizationSecond;
            set
            {
                _gGradientoptimizationSecond = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 23,
                    RGBType = RGBType.Green,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GGradientoptimizationSecond");
            }
        }


        private int _bGradientoptimizationSecond = 0;

        /// <summary>
        /// Blue upper nibble of register 23.
        /// </summary>
        public int BGradientoptimizationSecond
        {
            get => _bGradientoptimizationSecond;
            set
            {
                _bGradientoptimizationSecond = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 23,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 7,
                    EndBitIndex = 4,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BGradientoptimizationSecond");
            }
        }

        int _rGradientoptimizationThird;

        /// <summary>
        /// Lower nibble of register 24 on red. The upper nibble holds the low-gray colour
        /// compensation.
        /// </summary>
        public int RGradientoptimizationThird
        {
            get => _rGradientoptimizationThird;
            set
            {
                _rGradientoptimizationThird = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 24,
                    RGBType = RGBType.Red,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RGradientoptimizationThird");
            }
        }

        int _gGradientoptimizationThird;

        /// <summary>
        /// Green lower nibble of register 24.
        /// </summary>
        public int GGradientoptimizationThird
        {
            get => _gGradientoptimizationThird;
            set
            {
                _gGradientoptimizationThird = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 24,
                    RGBType = RGBType.Green,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GGradientoptimizationThird");
            }
        }

        int _bGradientoptimizationThird;

        /// <summary>
        /// Blue lower nibble of register 24.
        /// </summary>
        public int BGradientoptimizationThird
        {
            get => _bGradientoptimizationThird;
            set
            {
                _bGradientoptimizationThird = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 24,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BGradientoptimizationThird");
            }
        }

        // 高灰节能效果模式
        private int _rHighGrayEnergyMode;

        /// <summary>
        /// Mode 0..3 kept inverted in bits 2..1 of register 25: mode 0 writes 3 and mode 3 writes
        /// 0. Case 25 takes 3 minus the field to get the mode back. Only modes 0..3 keep the sent
        /// value inside the two-bit range.
        /// </summary>
        public int RHighGrayEnergyMode
        {
            get => _rHighGrayEnergyMode;
            set
            {
                if (value == _rHighGrayEnergyMode) return;

                _rHighGrayEnergyMode = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Red,
                    StartBitIndex = 2,
                    EndBitIndex = 1,
                    Value = 3 - value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RHighGrayEnergyMode");
            }
        }

        // 高灰节能效果模式
        private int _gHighGrayEnergyMode;

        /// <summary>
        /// Green high-gray mode, inverted into register 25 bits 2..1.
        /// </summary>
        public int GHighGrayEnergyMode
        {
            get => _gHighGrayEnergyMode;
            set
            {
                if (value == _gHighGrayEnergyMode) return;

                _gHighGrayEnergyMode = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Green,
                    StartBitIndex = 2,
                    EndBitIndex = 1,
                    Value = 3 - value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GHighGrayEnergyMode");
            }
        }

        // 高灰节能效果模式
        private int _bHighGrayEnergyMode;

        /// <summary>
        /// Blue high-gray mode, inverted into register 25 bits 2..1.
        /// </summary>
        public int BHighGrayEnergyMode
        {
            get => _bHighGrayEnergyMode;
            set
            {
                if (value == _bHighGrayEnergyMode) return;
                _bHighGrayEnergyMode = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 25,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 2,
                    EndBitIndex = 1,
                    Value = 3 - value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BHighGrayEnergyMode");
            }
        }


        private bool _rDynamicEnergyMode;

        /// <summary>
        /// Flag at bit 3 of register 13. Case 13 reads it and then reruns UpDateEnergyMode, because
        /// bit 6 of the same register feeds the selected energy mode.
        /// </summary>
        public bool RDynamicEnergyMode
        {
            get => _rDynamicEnergyMode;
            set
            {
                if (_rDynamicEnergyMode == value) return;
                _rDynamicEnergyMode = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Red,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RDynamicEnergyMode");
            }
        }

        private bool _gDynamicEnergyMode;

        /// <summary>
        /// Green flag at register 13 bit 3.
        /// </summary>
        public bool GDynamicEnergyMode
        {
            get => _gDynamicEnergyMode;
            set
            {
                if (_gDynamicEnergyMode == value) return;
                _gDynamicEnergyMode = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Green,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GDynamicEnergyMode");
            }
        }

        private bool _bDynamicEnergyMode;

        /// <summary>
        /// Blue flag at register 13 bit 3.
        /// </summary>
        public bool BDynamicEnergyMode
        {
            get => _bDynamicEnergyMode;
            set
            {
                if (_bDynamicEnergyMode == value) return;
                _bDynamicEnergyMode = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BDynamicEnergyMode");
            }
        }


        private ObservableCollection<string> _BlackScreenEnergyList;

        /// <summary>
        /// Four energy-mode labels in a fixed order. The selected index is the mode number that the
        /// three SelectedEnergyMode setters spread over three registers.
        /// </summary>
        public ObservableCollection<string> BlackScreenEnergyList
        {
            get { return _BlackScreenEnergyList; }
            set
            {
                _BlackScreenEnergyList = value;
                RaisePropertyChanged("BlackScreenEnergyList");
            }
        }

        private int _rSelectedEnergyMode;

        /// <summary>
        /// Red energy mode 0..3, encoded across three single bits: bit 5 of register 10 is set for
        /// every mode but 0, bit 6 of register 13 only for mode 2, and bit 1 of register 17 only
        /// for mode 3. Mode 2 therefore sends 1, 1 and 0. All three entries go out in one
        /// UCPropertyNotify call. UpDateEnergyMode decodes the same bits, so the two must change
        /// together.
        /// </summary>
        public int RSelectedEnergyMode
        {
            get => _rSelectedEnergyMode;
            set
            {
                if (_rSelectedEnergyMode == value) return;
                _rSelectedEnergyMode = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 10,
                    RGBType = RGBType.Red,
                    StartBitIndex = 5,
                    EndBitIndex = 5,
                    Value = (byte)(value == 0 ? 0 : 1)
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Red,
                    StartBitIndex = 6,
                    EndBitIndex = 6,
                    Value = (byte)(value == 2 ? 1 : 0)
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 17,
                    RGBType = RGBType.Red,
                    StartBitIndex = 1,
                    EndBitIndex = 1,
                    Value = (byte)(value == 3 ? 1 : 0)
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RSelectedEnergyMode");
            }
        }

        private int _gSelectedEnergyMode;

        /// <summary>
        /// Green energy mode, spread over the same three bits on the green channel.
        /// </summary>
        public int GSelectedEnergyMode
        {
            get => _gSelectedEnergyMode;
            set
            {
                if (_gSelectedEnergyMode == value) return;
                _gSelectedEnergyMode = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 10,
                    RGBType = RGBType.Green,
                    StartBitIndex = 5,
                    EndBitIndex = 5,
                    Value = (byte)(value == 0 ? 0 : 1)
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Green,
                    StartBitIndex = 6,
                    EndBitIndex = 6,
                    Value = (byte)(value == 2 ? 1 : 0)
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 17,
                    RGBType = RGBType.Green,
                    StartBitIndex = 1,
                    EndBitIndex = 1,
                    Value = (byte)(value == 3 ? 1 : 0)
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GSelectedEnergyMode");
            }
        }

        private int _bSelectedEnergyMode;

        /// <summary>
        /// Blue energy mode, spread over the same three bits on the blue channel.
        /// </summary>
        public int BSelectedEnergyMode
        {
            get => _bSelectedEnergyMode;
            set
            {
                if (_bSelectedEnergyMode == value) return;
                _bSelectedEnergyMode = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 10,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 5,
                    EndBitIndex = 5,
                    Value = (byte)(value == 0 ? 0 : 1)
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 6,
                    EndBitIndex = 6,
                    Value = (byte)(value == 2 ? 1 : 0)
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 17,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 1,
                    EndBitIndex = 1,
                    Value = (byte)(value == 3 ? 1 : 0)
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BSelectedEnergyMode");
            }
        }

        private ObservableCollection<string> _displayModeList;

        /// <summary>
        /// Two display-mode labels. The selected index is the bit value that gets sent.
        /// </summary>
        public ObservableCollection<string> DisplayModeList
        {
            get { return _displayModeList; }
            set
            {
                _displayModeList = value;
                RaisePropertyChanged("DisplayModeList");
            }
        }

        private int _selectedDisplayMode;

        /// <summary>
        /// Index 0 or 1 from DisplayModeList, sent as bit 3 of register 13 with RGBType.Value.
        /// </summary>
        public int SelectedDisplayMode
        {
            get => _selectedDisplayMode;
            set
            {
                if (value == _selectedDisplayMode) return;
                _selectedDisplayMode = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Value,
                    StartBitIndex = 3,
                    EndBitIndex = 3,
                    Value = (byte)value
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("SelectedDisplayMode");
            }
        }


        private bool _couplingEnhancedMode;

        /// <summary>
        /// Flag at bit 6 of register 23 with RGBType.Value. It has no equality guard, so repeated
        /// assignments send it again.
        /// </summary>
        public bool CouplingEnhancedMode
        {
            get => _couplingEnhancedMode;
            set
            {
                _couplingEnhancedMode = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 23,
                    RGBType = RGBType.Value,
                    StartBitIndex = 6,
                    EndBitIndex = 6,
                    Value = (byte)(value ? 1 : 0)
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("CouplingEnhancedMode");
            }
        }


        private int _rOpenCircuitDetectionVoltage = 8;

        /// <summary>
        /// Starts at 8. The value is always stored and announced, but it goes to register 12 (bits
        /// 7..4, RGBType.Last, which case 12 reads from the V field) only while
        /// FailureLEDEliminationEn is true. Case 12 reads it back and copies it to every panel in
        /// ListTransfer.
        /// </summary>
        public int ROpenCircuitDetectionVoltage
        {
            get => _rOpenCircuitDetectionVoltage;
            set
            {
                if (value == _rOpenCircuitDetectionVoltage) return;

                _rOpenCircuitDetectionVoltage = value;
                if (FailureLEDEliminationEn)
                {
                    var modelList = new List<UCPropertyNotifyModel>();
                    modelList.Add(new UCPropertyNotifyModel
                    {
                        Index = 12,
                        RGBType = RGBType.Last,
                        StartBitIndex = 7,
                        EndBitIndex = 4,
                        Value = value
                    });
                    UCPropertyNotify?.Invoke(modelList);
                }

                RaisePropertyChanged("ROpenCircuitDetectionVoltage");
            }
        }

        private int _gOpenCircuitDetectionVoltage = 8;

        /// <summary>
        /// Green voltage, starting at 8. It uses register 13 rather than 12 and is sent only while
        /// bad-point removal is on.
        /// </summary>
        public int GOpenCircuitDetectionVoltage
        {
            get => _gOpenCircuitDetectionVoltage;
            set
            {
                if (value == _gOpenCircuitDetectionVoltage) return;

                _gOpenCircuitDetectionVoltage = value;
                if (FailureLEDEliminationEn)
                {
                    var modelList = new List<UCPropertyNotifyModel>();
                    modelList.Add(new UCPropertyNotifyModel
                    {
                        Index = 13,
                        RGBType = RGBType.Last,
                        StartBitIndex = 7,
                        EndBitIndex = 4,
                        Value = value
                    });
                    UCPropertyNotify?.Invoke(modelList);
                }

                RaisePropertyChanged("GOpenCircuitDetectionVoltage");
            }
        }

        private int _bOpenCircuitDetectionVoltage = 8;

        /// <summary>
        /// Blue voltage, starting at 8. It uses register 14 and is sent only while bad-point
        /// removal is on.
        /// </summary>
        public int BOpenCircuitDetectionVoltage
        {
            get => _bOpenCircuitDetectionVoltage;
            set
            {
                if (value == _bOpenCircuitDetectionVoltage) return;
                _bOpenCircuitDetectionVoltage = value;
                if (FailureLEDEliminationEn)
                {
                    var modelList = new List<UCPropertyNotifyModel>();
                    modelList.Add(new UCPropertyNotifyModel
                    {
                        Index = 14,
                        RGBType = RGBType.Last,
                        StartBitIndex = 7,
                        EndBitIndex = 4,
                        Value = value
                    });
                    UCPropertyNotify?.Invoke(modelList);
                }

                RaisePropertyChanged("BOpenCircuitDetectionVoltage");
            }
        }

        private string _rCurrentOutputRange;

        /// <summary>
        /// Display text such as "3.48mA", computed in cases 14, 19 and 20 from a gain register
        /// value and its reference field. It has no register of its own.
        /// </summary>
        public string RCurrentOutputRange
        {
            get => _rCurrentOutputRange;
            set
            {
                _rCurrentOutputRange = value;
                RaisePropertyChanged("RCurrentOutputRange");
            }
        }

        private string _gCurrentOutputRange;

        /// <summary>
        /// Green output-current text, set in cases 14, 19 and 20.
        /// </summary>
        public string GCurrentOutputRange
        {
            get => _gCurrentOutputRange;
            set
            {
                _gCurrentOutputRange = value;
                RaisePropertyChanged("GCurrentOutputRange");
            }
        }

        private string _bCurrentOutputRange;

        /// <summary>
        /// Blue output-current text, set in cases 14, 19 and 20.
        /// </summary>
        public string BCurrentOutputRange
        {
            get => _bCurrentOutputRange;
            set
            {
                _bCurrentOutputRange = value;
                RaisePropertyChanged("BCurrentOutputRange");
            }
        }

        private bool _failureLEDEliminationEn;

        /// <summary>
        /// Bad-point removal switch at bit 1 of register 11 (RGBType.Value; case 11 reads it from
        /// the red field). Besides the register change, it mirrors the switch onto the receiver
        /// card. It also gates whether the open-circuit voltage setters send anything, and
        /// OnUnSetConfig reads it to choose the bytes it sends.
        /// </summary>
        public bool FailureLEDEliminationEn
        {
            get => _failureLEDEliminationEn;
            set
            {
                if (_failureLEDEliminationEn == value) return;
                _failureLEDEliminationEn = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 11,
                    RGBType = RGBType.Value,
                    StartBitIndex = 1,
                    EndBitIndex = 1,
                    Value = (byte)(value ? 1 : 0)
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("FailureLEDEliminationEn");

                // The card is taken from the singleton at construction and may be null, so the
                // switch is mirrored only when a card exists.
                if (_reciverCard != null)
                    //设置去坏点开关状态
                    _reciverCard.Scanboard02Info.IsCommonStarSwipPoint = _failureLEDEliminationEn;
            }
        }

        private ushort _rCurrentGain;

        /// <summary>
        /// Red current gain 0..730, spread over three registers. Gains up to 495 put reference 8
        /// into bits 5..0 of register 14; higher gains put 60 there. The nine-bit register value is
        /// split into bit 6 of register 19 (its bit 8) and register 20 (its low byte). Gain 495
        /// gives 511: bit 8 is 1, low byte 0xFF. Gain 496 gives 246: bit 8 is 0, low byte 0xF6.
        /// </summary>
        public ushort RCurrentGain
        {
            get { return _rCurrentGain; }
            set
            {
                if (value == _rCurrentGain) return;
                _rCurrentGain = value;
                // Converted before the list is built, because two of the three entries each take a
                // part of this value.
                var gainInt = CurrentGainToRegValue(value);
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 14, RGBType = RGBType.Red, StartBitIndex = 5, EndBitIndex = 0,
                    Value = value <= 495 ? 8 : 60
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 19, RGBType = RGBType.Red, StartBitIndex = 6, EndBitIndex = 6,
                    Value = UShortOperation.GetBitsValue(gainInt, 8, 8)
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 20, RGBType = RGBType.Red, StartBitIndex = 7, EndBitIndex = 0,
                    Value = UShortOperation.GetBitsValue(gainInt, 7, 0)
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RCurrentGain");
            }
        }

        private ushort _gCurrentGain;

        /// <summary>
        /// Green gain, encoded as for RCurrentGain into registers 14, 19 and 20 on the green
        /// channel.
        /// </summary>
        public ushort GCurrentGain
        {
            get { return _gCurrentGain; }
            set
            {
                if (value == _gCurrentGain) return;
                _gCurrentGain = value;
                var gainInt = CurrentGainToRegValue(value);
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 14, RGBType = RGBType.Green, StartBitIndex = 5, EndBitIndex = 0,
                    Value = value <= 495 ? 8 : 60
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 19, RGBType = RGBType.Green, StartBitIndex = 6, EndBitIndex = 6,
                    Value = UShortOperation.GetBitsValue(gainInt, 8, 8)
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 20, RGBType = RGBType.Green, StartBitIndex = 7, EndBitIndex = 0,
                    Value = UShortOperation.GetBitsValue(gainInt, 7, 0)
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GCurrentGain");
            }
        }

        private ushort _bCurrentGain;

        /// <summary>
        /// Blue gain, encoded as for RCurrentGain into registers 14, 19 and 20 on the blue channel.
        /// </summary>
        public ushort BCurrentGain
        {
            get { return _bCurrentGain; }
            set
            {
                if (value == _bCurrentGain) return;
                _bCurrentGain = value;
                var gainInt = CurrentGainToRegValue(value);
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 14, RGBType = RGBType.Blue, StartBitIndex = 5, EndBitIndex = 0,
                    Value = value <= 495 ? 8 : 60
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 19, RGBType = RGBType.Blue, StartBitIndex = 6, EndBitIndex = 6,
                    Value = UShortOperation.GetBitsValue(gainInt, 8, 8)
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 20, RGBType = RGBType.Blue, StartBitIndex = 7, EndBitIndex = 0,
                    Value = UShortOperation.GetBitsValue(gainInt, 7, 0)
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BCurrentGain");
            }
        }

        private bool synAdjustEnable = false;

        /// <summary>
        /// Flag at bit 0 of register 0 in the V field. SetGainInfo and GetGainInfo carry it
        /// together with the three gains.
        /// </summary>
        public bool SynAdjustEnable
        {
            get { return synAdjustEnable; }
            set
            {
                if (value == synAdjustEnable) return;
                synAdjustEnable = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 0,
                    RGBType = RGBType.Last,
                    StartBitIndex = 0,
                    EndBitIndex = 0,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("SynAdjustEnable");
            }
        }


        private ushort _rCurrentGainErr;

        /// <summary>
        /// Red error-channel gain, using the same mapping as RCurrentGain. The reference goes to
        /// bits 5..0 of register 2, and the nine-bit register value to bits 15..7 of register 5,
        /// both in the V field. Case 5 combines the two again.
        /// </summary>
        public ushort RCurrentGainErr
        {
            get { return _rCurrentGainErr; }
            set
            {
                if (value == _rCurrentGainErr) return;
                _rCurrentGainErr = value;
                var gainInt = CurrentGainToRegValue(value);
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 2,
                    RGBType = RGBType.Last,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = value <= 495 ? 8 : 60
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Last,
                    StartBitIndex = 15,
                    EndBitIndex = 7,
                    Value = gainInt
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("RCurrentGainErr");
                // Bits 15..7 of VRed in group 5 of the receiver card's own register groups also
                // get the nine-bit value. _reciverCard must be non-null here and hold at least six
                // groups.
                _reciverCard.ConstData.ChipRegisterGroups[5].VRed =
                    UIntOperation.SetBitsValue(_reciverCard.ConstData.ChipRegisterGroups[5].VRed, 15, 7, gainInt);
            }
        }

        private ushort _gCurrentGainErr;

        /// <summary>
        /// Green error gain: reference in register 3 and register value in register 6, both in the
        /// V field.
        /// </summary>
        public ushort GCurrentGainErr
        {
            get { return _gCurrentGainErr; }
            set
            {
                if (value == _gCurrentGainErr) return;
                _gCurrentGainErr = value;
                var gainInt = CurrentGainToRegValue(value);
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 3,
                    RGBType = RGBType.Last,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = value <= 495 ? 8 : 60
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 6,
                    RGBType = RGBType.Last,
                    StartBitIndex = 15,
                    EndBitIndex = 7,
                    Value = gainInt
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("GCurrentGainErr");
                // Group 6 of the receiver card gets the same nine bits, so at least seven groups
                // must exist.
                _reciverCard.ConstData.ChipRegisterGroups[6].VRed =
                    UIntOperation.SetBitsValue(_reciverCard.ConstData.ChipRegisterGroups[6].VRed, 15, 7, gainInt);
            }
        }

        private ushort _bCurrentGainErr;

        /// <summary>
        /// Blue error gain: reference in register 4 and register value in register 7, both in the V
        /// field.
        /// </summary>
        public ushort BCurrentGainErr
        {
            get { return _bCurrentGainErr; }
            set
            {
                if (value == _bCurrentGainErr) return;
                _bCurrentGainErr = value;
                var gainInt = CurrentGainToRegValue(value);
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 4,
                    RGBType = RGBType.Last,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = value <= 495 ? 8: 60
                });
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 7,
                    RGBType = RGBType.Last,
                    StartBitIndex = 15,
                    EndBitIndex = 7,
                    Value = gainInt
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("BCurrentGainErr");
                // Group 7 of the receiver card gets the same nine bits, so at least eight groups
                // must exist.
                _reciverCard.ConstData.ChipRegisterGroups[7].VRed =
                    UIntOperation.SetBitsValue(_reciverCard.ConstData.ChipRegisterGroups[7].VRed, 15, 7, gainInt);
            }
        }


        private bool _synAdjustEnableErr = false;

        /// <summary>
        /// Flag at bit 1 of register 0 in the V field. It has no equality guard, so every pass
        /// through case 0 sends a register change even when the bit is unchanged.
        /// </summary>
        public bool SynAdjustEnableErr
        {
            get { return _synAdjustEnableErr; }
            set
            {
                _synAdjustEnableErr = value;
                var modelList = new List<UCPropertyNotifyModel>();
                modelList.Add(new UCPropertyNotifyModel
                {
                    Index = 0,
                    RGBType = RGBType.Last,
                    StartBitIndex = 1,
                    EndBitIndex = 1,
                    Value = value ? 1 : 0
                });
                UCPropertyNotify?.Invoke(modelList);
                RaisePropertyChanged("SynAdjustEnableErr");
            }
        }

        #endregion

        #region  构造函数

        /// <summary>
        /// Builds the 731-step gain table and the three sets of drop-down lists, then subscribes to
        /// language switches so that the translated lists can be rebuilt.
        /// </summary>
        public UC_ICND2167_ExtendViewModel()
        {
            if (CurrentGainStepInfo2 == null)
            {
                CurrentGainStepInfo2 = CreateDefineCurrentGainStepInfo();
            }

            InitKneeVoltageItemList();
            InitBlackScreenModeList();
            InitDisplayModeList();
            // 加载多语言字符串事件
            ConstValue.SwitchLanguage -= UpdateLanguage;
            // Removing the handler before adding it leaves this instance with at most one
            // subscription, even if this pair runs twice.
            ConstValue.SwitchLanguage += UpdateLanguage;
        }

        /// <summary>
        /// Drops the callback, the register list and the transfer list and detaches from
        /// SwitchLanguage, just as ClearReferences does.
        /// </summary>
        ~UC_ICND2167_ExtendViewModel()
        {
            RegisterList = null;
            UCPropertyNotify = null;
            ListTransfer = null;
            ConstValue.SwitchLanguage -= UpdateLanguage;
        }

        /// <summary>
        /// Breaks the links to the register list, the notify callback and the other panels, and
        /// detaches from the static language event, which otherwise holds a reference to this
        /// instance. After this call the setters still store and announce values but send nothing,
        /// and BtnSettingDefault only logs, because RegisterList is null.
        /// </summary>
        public void ClearReferences()
        {
            RegisterList = null;
            UCPropertyNotify = null;
            ListTransfer = null;
            ConstValue.SwitchLanguage -= UpdateLanguage;
        }

        /// <summary>
        /// Rebuilds the translated lists after a language switch. The four selected indices are
        /// saved first and assigned again once the new collections are in place. An index that did
        /// not change sends no register change because of the equality guards. The knee-voltage
        /// lists hold digits only and are not rebuilt.
        /// </summary>
        private void UpdateLanguage()
        {
            // 给ViewModel的成员重新赋值（如果传入值的话用传入值）
            // 三路下拉框数据源
            int rSelectedEnergyMode = RSelectedEnergyMode;
            int gSelectedEnergyMode = GSelectedEnergyMode;
            int bSelectedEnergyMode = BSelectedEnergyMode;
            int selectedDisplayMode = SelectedDisplayMode;

            // 重新加载集合
            InitBlackScreenModeList();
            InitDisplayModeList();


            // 初始化之后选择回之前的Item
            RSelectedEnergyMode = rSelectedEnergyMode;
            GSelectedEnergyMode = gSelectedEnergyMode;
            BSelectedEnergyMode = bSelectedEnergyMode;
            SelectedDisplayMode = selectedDisplayMode;
        }

        #endregion

        #region 按钮事件

        private RelayCommand _btnSettingConfig;

        /// <summary>
        /// 去坏点
        /// </summary>
        public RelayCommand BtnSettingConfig
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command. It
                // passes the current bad-point data from ChipHelper to the helper, with null as
                // the second argument.
                return _btnSettingConfig ?? (_btnSettingConfig = new RelayCommand(() =>
                {
                    _getBadPointHelper.OnButtonSetConfig(ChipHelper.GetBadPoint(), null);
                }));
            }
        }


        private RelayCommand _clickFailureLEDEliminationEn;

        /// <summary>
        /// 去坏点清除
        /// </summary>
        public RelayCommand ClickFailureLEDEliminationEn
        {
            get
            {
                // Cached like the other commands. It runs OnUnSetConfig synchronously within the
                // command, including that method's waits on failure.
                return _clickFailureLEDEliminationEn ?? (_clickFailureLEDEliminationEn = new RelayCommand((() =>
                {
                    OnUnSetConfig();
                })));
            }
        }

        private RelayCommand _btnSettingDefault;

        /// <summary>
        /// 恢复默认值
        /// </summary>
        public RelayCommand BtnSettingDefault
        {
            get
            {
                // Restores defaults on RegisterList. When the list is null or empty,
                // SetRegisterDefaultValue only writes a log entry.
                return _btnSettingDefault ?? (_btnSettingDefault = new RelayCommand(() =>
                {
                    SetRegisterDefaultValue(RegisterList);
                }));
            }
        }

        #endregion


        #region 属性列表

        /// <summary>
        /// 通过寄存器集合来进行设置
        /// </summary>
        /// <param name="register">寄存器</param>
        public void SetUCPropertyValue(Register register)
        {
            // Decodes one register into the properties. Each case reads bit fields of R, G, B or V
            // and assigns them through the setters, so every changed value also goes back out
            // through UCPropertyNotify. Nothing runs without RegisterList, which several cases
            // index into, or when Index is below 1.
            if (RegisterList == null || register == null || register.Index < 1) return;
            // Register.Index is one-based, while the switch uses the zero-based number that the
            // setters put into UCPropertyNotifyModel.Index: Index 11 lands in case 10.
            int index = register.Index - 1;
            switch (index)
            {
                // Register 0's V field holds both synchronous-adjust flags, bit 0 and bit 1. Only
                // the error flag is copied to the other panels.
                case 0:
                    //同步参数调节使能
                    SynAdjustEnable = UIntOperation.GetBitsValue(register.V, 0, 0) == 1;
                    SynAdjustEnableErr = UIntOperation.GetBitsValue(register.V, 1, 1) == 1;
                    //同步调节使能报错通知
                    if (ListTransfer != null)
                    {
                        // Every ListTransfer entry's control must have this view-model type as its
                        // DataContext, or the cast throws InvalidCastException. The receiving
                        // setter sends its own register change through its own callback.
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var u = ListTransfer[i].UC_Resister;
                            var item = (UC_ICND2167_ExtendViewModel) u.DataContext;
                            item.SynAdjustEnableErr = SynAdjustEnableErr;
                        }
                    }

                    break;
                case 2:
                    //RedErrLevelRegValue    0
                    break;
                case 3:
                    //GreenErrLevelRegValue    0
                    break;
                case 4:
                    //EnErrLevelRegValue    0
                    int iErr;
                    // The threshold is four times this register's red byte, and each colour's
                    // coupling byte from register 18 is doubled and compared with it. A red byte
                    // of 10 gives 40: a coupling byte of 21 (42) raises the flag, and 20 (40) does
                    // not.
                    iErr = (int) UIntOperation.GetBitsValue(register.R, 7, 0) * 4;
                    int red, green, blue;
                    red = (int) UIntOperation.GetBitsValue(RegisterList[18].R, 7, 0) * 2;
                    green = (int) UIntOperation.GetBitsValue(RegisterList[18].G, 7, 0) * 2;
                    blue = (int) UIntOperation.GetBitsValue(RegisterList[18].B, 7, 0) * 2;
                    RCouplingOptimizationFirstErr = red > iErr;
                    GCouplingOptimizationFirstErr = green > iErr;
                    BCouplingOptimizationFirstErr = blue > iErr;
                    break;
                case 5:
                    // Register 5 carries the low-gray uniformity (bits 6..5), the photo-alias flag
                    // (bit 4) and, in V bits 15..7, the red error-gain register value.
                    RLowAshUniformity = (byte) UIntOperation.GetBitsValue(register.R, 6, 5);
                    GLowAshUniformity = (byte) UIntOperation.GetBitsValue(register.G, 6, 5);
                    BLowAshUniformity = (byte) UIntOperation.GetBitsValue(register.B, 6, 5);
                    RPhotoAliasOptimize = UIntOperation.GetBitsValue(register.R, 4, 4) > 0;
                    GPhotoAliasOptimize = UIntOperation.GetBitsValue(register.G, 4, 4) > 0;
                    BPhotoAliasOptimize = UIntOperation.GetBitsValue(register.B, 4, 4) > 0;

                    // The reference for the red error gain is in register 2, so it comes from
                    // RegisterList rather than from this register. RegValueToCurrentGain turns the
                    // pair into a gain: reference 8 with value 116 gives 100.
                    var rCurrentIRef = (ushort) UIntOperation.GetBitsValue(RegisterList[2].V, 5, 0);
                    var rCurrentGainMapping = (ushort) UIntOperation.GetBitsValue(register.V, 15, 7);
                    RCurrentGainErr = RegValueToCurrentGain(rCurrentIRef, rCurrentGainMapping);

                    // The decoded red error gain is the same for all panels, so it is copied to
                    // each one in ListTransfer.
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var u = ListTransfer[i].UC_Resister;
                            var item = (UC_ICND2167_ExtendViewModel) u.DataContext;
                            item.RCurrentGainErr = RCurrentGainErr;
                        }
                    }

                    break;
                case 6:
                    // Green error gain: reference from register 3, register value from V bits
                    // 15..7 of this register, then shared with the other panels.
                    var gCurrentIRef = (ushort) UIntOperation.GetBitsValue(RegisterList[3].V, 5, 0);
                    var gCurrentGainMapping = (ushort) UIntOperation.GetBitsValue(register.V, 15, 7);
                    GCurrentGainErr = RegValueToCurrentGain(gCurrentIRef, gCurrentGainMapping);
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var u = ListTransfer[i].UC_Resister;
                            var item = (UC_ICND2167_ExtendViewModel) u.DataContext;
                            item.GCurrentGainErr = GCurrentGainErr;
                        }
                    }

                    break;
                case 7:
                    RShadowEliminationTime = (byte) UIntOperation.GetBitsValue(register.R, 4, 0);
                    GShadowEliminationTime = (byte) UIntOperation.GetBitsValue(register.G, 4, 0);
                    BShadowEliminationTime = (byte) UIntOperation.GetBitsValue(register.B, 4, 0);
                    // Blue error gain: reference from register 4, register value from this
                    // register's V field, then shared with the other panels.
                    var bCurrentIRef = (ushort) UIntOperation.GetBitsValue(RegisterList[4].V, 5, 0);
                    var bCurrentGainMapping = (ushort) UIntOperation.GetBitsValue(register.V, 15, 7);
                    BCurrentGainErr = RegValueToCurrentGain(bCurrentIRef, bCurrentGainMapping);


                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var u = ListTransfer[i].UC_Resister;
                            var item = (UC_ICND2167_ExtendViewModel) u.DataContext;
                            item.BCurrentGainErr = BCurrentGainErr;
                        }
                    }

                    break;
                case 8:
                    //RedGl1RegValue    0
                    break;
                case 9:
                    // Register 9 supplies only the three low-gray colour-compensation enhance
                    // flags at bit 4.
                    RLowAshColorCompensationEnhance = UIntOperation.GetBitsValue(register.R, 4, 4) > 0;
                    GLowAshColorCompensationEnhance = UIntOperation.GetBitsValue(register.G, 4, 4) > 0;
                    BLowAshColorCompensationEnhance = UIntOperation.GetBitsValue(register.B, 4, 4) > 0;
                    break;
                case 10:
                    // Undoes the inversion done by the shadow-level setters: a field of 12 gives
                    // level 3, and a field of 0 gives level 15.
                    RShadowEliminationLevel = (byte) (15 - UIntOperation.GetBitsValue(register.R, 3, 0));
                    GShadowEliminationLevel = (byte) (15 - UIntOperation.GetBitsValue(register.G, 3, 0));
                    BShadowEliminationLevel = (byte) (15 - UIntOperation.GetBitsValue(register.B, 3, 0));
                    // Bit 5 of register 10 is one of the three bits behind the energy mode, so the
                    // mode is recomputed from RegisterList.
                    UpDateEnergyMode();
                    break;
                case 11:
                    // Read from the red field only, then copied to every other panel. As case 11
                    // it comes before cases 12 to 14 in a full pass, so the open-circuit voltages
                    // decoded next already see the current switch.
                    FailureLEDEliminationEn = UIntOperation.GetBitsValue(register.R, 1, 1) > 0;
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var u = ListTransfer[i].UC_Resister;
                            var item = (UC_ICND2167_ExtendViewModel) u.DataContext;
                            item.FailureLEDEliminationEn = FailureLEDEliminationEn;
                        }
                    }

                    break;
                case 12:
                    // Red open-circuit voltage from V bits 7..4. The setter forwards it to the
                    // chip only while bad-point removal is on, and the value is also copied to the
                    // other panels.
                    ROpenCircuitDetectionVoltage = (byte) UIntOperation.GetBitsValue(register.V, 7, 4);
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var u = ListTransfer[i].UC_Resister;
                            var item = (UC_ICND2167_ExtendViewModel) u.DataContext;
                            item.ROpenCircuitDetectionVoltage = ROpenCircuitDetectionVoltage;
                        }
                    }

                    break;
                case 13:
                    RDynamicEnergyMode = UIntOperation.GetBitsValue(register.R, 3, 3) > 0;
                    GDynamicEnergyMode = UIntOperation.GetBitsValue(register.G, 3, 3) > 0;
                    BDynamicEnergyMode = UIntOperation.GetBitsValue(register.B, 3, 3) > 0;
                    // Bit 6 of register 13 feeds the energy mode, so the mode is recomputed here,
                    // as in cases 10 and 17.
                    UpDateEnergyMode();
                    // Register 13's V field holds the green open-circuit voltage, which is shared
                    // with the other panels.
                    GOpenCircuitDetectionVoltage = (byte) UIntOperation.GetBitsValue(register.V, 7, 4);
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var u = ListTransfer[i].UC_Resister;
                            var item = (UC_ICND2167_ExtendViewModel) u.DataContext;
                            item.GOpenCircuitDetectionVoltage = GOpenCircuitDetectionVoltage;
                        }
                    }

                    break;
                case 14:
                    // Register 14 holds the current reference for each colour. The gain register
                    // values come from register 19 (bit 6 as bit 8) and register 20, so this case
                    // refreshes only the output-current text, not the gain properties.
                    var rCurrentGain = (ushort) ((UIntOperation.GetBitsValue(RegisterList[19].R, 6, 6) << 8) +
                                                 UIntOperation.GetBitsValue(RegisterList[20].R, 7, 0));
                    var gCurrentGain = (ushort) ((UIntOperation.GetBitsValue(RegisterList[19].G, 6, 6) << 8) +
                                                 UIntOperation.GetBitsValue(RegisterList[20].G, 7, 0));
                    var bCurrentGain = (ushort) ((UIntOperation.GetBitsValue(RegisterList[19].B, 6, 6) << 8) +
                                                 UIntOperation.GetBitsValue(RegisterList[20].B, 7, 0));

                    var red_Cur = UIntOperation.GetBitsValue(register.R, 5, 0);
                    var green_Cur = UIntOperation.GetBitsValue(register.G, 5, 0);
                    var blue_Cur = UIntOperation.GetBitsValue(register.B, 5, 0);
                    // Reference 8 selects 120 and any other reference 250. The text is range ×
                    // register value / 4 / 1000 with two decimals: reference 8 and value 116 give
                    // 120 × 116 / 4000 = 3.48, shown as "3.48mA", and reference 60 and value 480
                    // give "30.00mA".
                    int redGainRange = red_Cur == 8 ? 120 : 250;
                    int greenGainRange = green_Cur == 8 ? 120 : 250;
                    int blueGainRange = blue_Cur == 8 ? 120 : 250;
                    RCurrentOutputRange = ((redGainRange*(float) rCurrentGain/4/1000).ToString("F2")) + "mA";
                    GCurrentOutputRange = ((greenGainRange*(float) gCurrentGain/4/1000).ToString("F2")) + "mA";
                    BCurrentOutputRange = ((blueGainRange*(float) bCurrentGain/4/1000).ToString("F2")) + "mA";

                    // The blue open-circuit voltage sits in this register's V field and is shared
                    // with the other panels.
                    BOpenCircuitDetectionVoltage = (byte) UIntOperation.GetBitsValue(register.V, 7, 4);
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var u = ListTransfer[i].UC_Resister;
                            var item = (UC_ICND2167_ExtendViewModel) u.DataContext;
                            item.BOpenCircuitDetectionVoltage = BOpenCircuitDetectionVoltage;
                        }
                    }

                    break;
                case 15:
                    // The two-bit field gives indices 0..3 into the knee-voltage lists.
                    SelectedRKneeVoltage = (byte) UIntOperation.GetBitsValue(register.R, 3, 2);
                    SelectedGKneeVoltage = (byte) UIntOperation.GetBitsValue(register.G, 3, 2);
                    SelectedBKneeVoltage = (byte) UIntOperation.GetBitsValue(register.B, 3, 2);
                    break;
                case 16:
                    break;
                case 17:
                    // Bit 1 of register 17 is the third energy-mode bit, so the mode is
                    // recomputed.
                    UpDateEnergyMode();
                    break;
                case 18:
                    RCouplingOptimizationFirst = (byte) UIntOperation.GetBitsValue(register.R, 7, 0);
                    GCouplingOptimizationFirst = (byte) UIntOperation.GetBitsValue(register.G, 7, 0);
                    BCouplingOptimizationFirst = (byte) UIntOperation.GetBitsValue(register.B, 7, 0);
                    // The same threshold test as case 4, seen from the register 18 side: four
                    // times register 4's red byte, compared against each doubled coupling byte.
                    int light = (int) UIntOperation.GetBitsValue(RegisterList[4].R, 7, 0) * 4;
                    int r = RCouplingOptimizationFirst*2;
                    int g = GCouplingOptimizationFirst*2;
                    int b = BCouplingOptimizationFirst*2;
                    RCouplingOptimizationFirstErr = r > light;
                    GCouplingOptimizationFirstErr = g > light;
                    BCouplingOptimizationFirstErr = b > light;
                    break;
                case 19:
                    // Register 19 gives the dark-compensation times and bit 8 of each gain
                    // register value. The low byte comes from register 20 and the reference from
                    // register 14. Bit 6 set with a low byte of 0xFF gives 511, which with
                    // reference 8 is gain 495.
                    RLowGrayFirstLineDarkCompsentionTime = (byte) UIntOperation.GetBitsValue(register.R, 5, 0);
                    GLowGrayFirstLineDarkCompsentionTime = (byte) UIntOperation.GetBitsValue(register.G, 5, 0);
                    BLowGrayFirstLineDarkCompsentionTime = (byte) UIntOperation.GetBitsValue(register.B, 5, 0);
                    var rCurGain = (ushort) ((UIntOperation.GetBitsValue(register.R, 6, 6) << 8) +
                                             UIntOperation.GetBitsValue(RegisterList[20].R, 7, 0));
                    var gCurGain = (ushort) ((UIntOperation.GetBitsValue(register.G, 6, 6) << 8) +
                                             UIntOperation.GetBitsValue(RegisterList[20].G, 7, 0));
                    var bCurGain = (ushort) ((UIntOperation.GetBitsValue(register.B, 6, 6) << 8) +
                                             UIntOperation.GetBitsValue(RegisterList[20].B, 7, 0));
                    var red_Current = (ushort) UIntOperation.GetBitsValue(RegisterList[14].R, 5, 0);
                    var green_Current = (ushort) UIntOperation.GetBitsValue(RegisterList[14].G, 5, 0);
                    var blue_Current = (ushort) UIntOperation.GetBitsValue(RegisterList[14].B, 5, 0);

                    // The gain setters encode the gain again and send registers 14, 19 and 20 only
                    // when the decoded gain differs from the stored one.
                    RCurrentGain = RegValueToCurrentGain(red_Current, rCurGain);
                    GCurrentGain = RegValueToCurrentGain(green_Current, gCurGain);
                    BCurrentGain = RegValueToCurrentGain(blue_Current, bCurGain);

                    // 计算出红电流除以调节系数乘以电阻差值就能得到各个通道的输出电流
                    int rGainRange = red_Current == 8 ? 120 : 250;
                    int gGainRange = green_Current == 8 ? 120 : 250;
                    int bGainRange = blue_Current == 8 ? 120 : 250;
                    RCurrentOutputRange = ((rGainRange*(float) rCurGain/4/1000).ToString("F2")) + "mA";
                    GCurrentOutputRange = ((gGainRange*(float) gCurGain/4/1000).ToString("F2")) + "mA";
                    BCurrentOutputRange = ((bGainRange*(float) bCurGain/4/1000).ToString("F2")) + "mA";

                    break;
                case 20:
                    // Mirror of case 19, with the low byte from this register and bit 8 from
                    // register 19. The same references and formula then rebuild the gains and the
                    // output-current text.
                    var rGain = (ushort) ((UIntOperation.GetBitsValue(RegisterList[19].R, 6, 6) << 8) +
                                          UIntOperation.GetBitsValue(register.R, 7, 0));
                    var gGain = (ushort) ((UIntOperation.GetBitsValue(RegisterList[19].G, 6, 6) << 8) +
                                          UIntOperation.GetBitsValue(register.G, 7, 0));
                    var bGain = (ushort) ((UIntOperation.GetBitsValue(RegisterList[19].B, 6, 6) << 8) +
                                          UIntOperation.GetBitsValue(register.B, 7, 0));
                    var red_I = (ushort) UIntOperation.GetBitsValue(RegisterList[14].R, 5, 0);
                    var green_I = (ushort) UIntOperation.GetBitsValue(RegisterList[14].G, 5, 0);
                    var blue_I = (ushort) UIntOperation.GetBitsValue(RegisterList[14].B, 5, 0);
                    RCurrentGain = RegValueToCurrentGain(red_I, rGain);
                    GCurrentGain = RegValueToCurrentGain(green_I, gGain);
                    BCurrentGain = RegValueToCurrentGain(blue_I, bGain);
                    int redGainR = red_I == 8 ? 120 : 250;
                    int greenGainR = green_I == 8 ? 120 : 250;
                    int blueGainR = blue_I == 8 ? 120 : 250;
                    // 计算出红电流除以调节系数乘以电阻差值就能得到各个通道的输出电流
                    RCurrentOutputRange = ((redGainR*(float) rGain/4/1000).ToString("F2")) + "mA";
                    GCurrentOutputRange = ((greenGainR*(float) gGain/4/1000).ToString("F2")) + "mA";
                    BCurrentOutputRange = ((blueGainR*(float) bGain/4/1000).ToString("F2")) + "mA";


                    break;
                case 21:
                    // Register 21 packs the slow-open field (bits 7..5) above the slow-close field
                    // (bits 4..3) for each colour.
                    RSlowlyOpen = (byte) UIntOperation.GetBitsValue(register.R, 7, 5);
                    GSlowlyOpen = (byte) UIntOperation.GetBitsValue(register.G, 7, 5);
                    BSlowlyOpen = (byte) UIntOperation.GetBitsValue(register.B, 7, 5);
                    RSlowlyClose = (byte) UIntOperation.GetBitsValue(register.R, 4, 3);
                    GSlowlyClose = (byte) UIntOperation.GetBitsValue(register.G, 4, 3);
                    BSlowlyClose = (byte) UIntOperation.GetBitsValue(register.B, 4, 3);
                    break;
                case 22:
                    // Register 22 splits into two nibbles: first-sweep compensation on top, second
                    // coupling stage below.
                    RTheFirstSweepDarkCompensation = (byte) UIntOperation.GetBitsValue(register.R, 7, 4);
                    GTheFirstSweepDarkCompensation = (byte) UIntOperation.GetBitsValue(register.G, 7, 4);
                    BTheFirstSweepDarkCompensation = (byte) UIntOperation.GetBitsValue(register.B, 7, 4);
                    RCouplingOptimizationSecond = (byte) UIntOperation.GetBitsValue(register.R, 3, 0);
                    GCouplingOptimizationSecond = (byte) UIntOperation.GetBitsValue(register.G, 3, 0);
                    BCouplingOptimizationSecond = (byte) UIntOperation.GetBitsValue(register.B, 3, 0);
                    break;
                case 23:
                    // Register 23's two nibbles per colour: the second gradient stage on top, the
                    // first below.
                    RGradientoptimizationSecond = (byte) UIntOperation.GetBitsValue(register.R, 7, 4);
                    GGradientoptimizationSecond = (byte) UIntOperation.GetBitsValue(register.G, 7, 4);
                    BGradientoptimizationSecond = (byte) UIntOperation.GetBitsValue(register.B, 7, 4);
                    RGradientoptimizationFirst = (byte) UIntOperation.GetBitsValue(register.R, 3, 0);
                    GGradientoptimizationFirst = (byte) UIntOperation.GetBitsValue(register.G, 3, 0);
                    BGradientoptimizationFirst = (byte) UIntOperation.GetBitsValue(register.B, 3, 0);
                    break;
                case 24:
                    // Register 24's two nibbles per colour: colour compensation on top, the third
                    // gradient stage below.
                    RLowAshColorCompensation = (byte) UIntOperation.GetBitsValue(register.R, 7, 4);
                    GLowAshColorCompensation = (byte) UIntOperation.GetBitsValue(register.G, 7, 4);
                    BLowAshColorCompensation = (byte) UIntOperation.GetBitsValue(register.B, 7, 4);
                    RGradientoptimizationThird = (byte) UIntOperation.GetBitsValue(register.R, 3, 0);
                    GGradientoptimizationThird = (byte) UIntOperation.GetBitsValue(register.G, 3, 0);
                    BGradientoptimizationThird = (byte) UIntOperation.GetBitsValue(register.B, 3, 0);
                    break;
                case 25:
                    // Register 25 packs the fine adjustment, the second-stage flag and the
                    // inverted high-gray mode for each colour.
                    RCouplingOptimizationFirstMicroAdj = (byte) UIntOperation.GetBitsValue(register.R, 7, 4);
                    GCouplingOptimizationFirstMicroAdj = (byte) UIntOperation.GetBitsValue(register.G, 7, 4);
                    BCouplingOptimizationFirstMicroAdj = (byte) UIntOperation.GetBitsValue(register.B, 7, 4);
                    RCouplingOptimizationSecondEnable = UIntOperation.GetBitsValue(register.R, 3, 3) > 0;
                    GCouplingOptimizationSecondEnable = UIntOperation.GetBitsValue(register.G, 3, 3) > 0;
                    BCouplingOptimizationSecondEnable = UIntOperation.GetBitsValue(register.B, 3, 3) > 0;
                    // Inverse of the high-gray setters: a field of 0 means mode 3, and a field of
                    // 3 means mode 0.
                    RHighGrayEnergyMode = (byte) (3 - UIntOperation.GetBitsValue(register.R, 2, 1));
                    GHighGrayEnergyMode = (byte) (3 - UIntOperation.GetBitsValue(register.G, 2, 1));
                    BHighGrayEnergyMode = (byte) (3 - UIntOperation.GetBitsValue(register.B, 2, 1));
                    break;
                case 26:
                    break;
                case 27:
                    // Register 27 supplies only the first-line enhance flags at bit 3.
                    RFirstLineDarkCompsentionTimeEnhance = UIntOperation.GetBitsValue(register.R, 3, 3) > 0;
                    GFirstLineDarkCompsentionTimeEnhance = UIntOperation.GetBitsValue(register.G, 3, 3) > 0;
                    BFirstLineDarkCompsentionTimeEnhance = UIntOperation.GetBitsValue(register.B, 3, 3) > 0;
                    break;
            }
        }

        public void UpdateDataFromRecvcard()
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// 正常显示模式
        /// </summary>
        /// <param name="registers"></param>
        public void SetAllRegisterToNormalMode(List<Register> registers)
        {
            // Entry point for loading a full register set. It stores the list as RegisterList
            // first, because decoding reads neighbouring registers, then derives the energy mode
            // from the saving bits, and finally decodes every register in list order. A null or
            // empty list changes nothing, and RegisterList keeps its old value.
            if ((registers == null) || (registers.Count <= 0)) return;
            RegisterList = registers;
            // Runs before the loop, so any energy mode that cases 10, 13 and 17 compute later
            // through UpDateEnergyMode replaces the one set here.
            UpdateSaveingEnergyMode(registers);

            foreach (var register in registers)
            {
                SetUCPropertyValue(register);
            }
        }

        /// <summary>
        /// 设置增益信息
        /// </summary>
        /// <param name="gainInfo"></param>
        public void SetGainInfo(GainInfo gainInfo)
        {
            // A null GainInfo leaves everything as it is. Otherwise the object is kept for
            // GetGainInfo, and each gain goes through its setter, which encodes it into registers
            // 14, 19 and 20 and sends only the gains that changed.
            if (gainInfo == null) return;
            _gainInfo = gainInfo;
            SynAdjustEnable = _gainInfo.IsSynAdjust;
            RCurrentGain = (ushort) _gainInfo.RGain;
            GCurrentGain = (ushort) _gainInfo.GGain;
            BCurrentGain = (ushort) _gainInfo.BGain;
        }

        /// <summary>
        /// 获取增益信息
        /// </summary>
        /// <returns></returns>
        public GainInfo GetGainInfo()
        {
            // The same object is updated and returned on every call, so callers that kept an
            // earlier result see the new values. The 0..730 range matches the 731 steps of the
            // gain table.
            if (_gainInfo == null)
            {
                _gainInfo = new GainInfo();
            }

            _gainInfo.IsSynAdjust = SynAdjustEnable;
            _gainInfo.RGain = RCurrentGain;
            _gainInfo.GGain = GCurrentGain;
            _gainInfo.BGain = BCurrentGain;
            _gainInfo.MaxGain = 730;
            _gainInfo.MinGain = 0;
            return _gainInfo;
        }


        void SetRegisterDefaultValue(List<Register> registers)
        {
            // Resets the list to the chip's factory values, keeping the scan setting and a set of
            // power-related fields. The list needs at least 48 entries, since saved fields are
            // read from indices up to 47.
            if (registers == null || registers.Count == 0)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "3065_ND芯片RegisterList为空",
                    Content = "Function = OnRestoreDefault",
                    ErrLevel = default(ErrLevel)
                });
                return;
            }

            // Only the driver type of the first module decides which default receiver card the
            // loader returns. If none comes back, the method logs and leaves the registers
            // untouched.
            int driverType = CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType;

            ReceiverCard defaultReceiverCard =
                FourthChipLoader.GetFourthGenerationReceiverCard(ModuleChipTypeHelpher.Parse(driverType));

            if (defaultReceiverCard == null)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "3065_ND芯片未拿到默认接收卡对象",
                    Content = "Function = SetRegisterDefaultValue",
                    ErrLevel = default(ErrLevel)
                });
                return;
            }

            // 记录下之前的电流档位
            int scanCount = (int) CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;

            // 功耗优先的相关寄存器的值
            int VCorrectEnable = (int) UIntOperation.GetBitsValue(registers[2].R, 6, 2);
            // Every preserved field is read before the defaults are copied, because the copy
            // overwrites all four fields of each register it reaches.
            int ICorrectEnable = (int) UIntOperation.GetBitsValue(registers[2].R, 1, 0);

            int Energy_R_9 = (int) UIntOperation.GetBitsValue(registers[4].R, 7, 0);
            int Energy_V_9 = (int) UIntOperation.GetBitsValue(registers[1].V, 15, 0);
            int SlowOpen_R3 = (int) UIntOperation.GetBitsValue(registers[5].R, 3, 2);

            int REnergy = (int) UIntOperation.GetBitsValue(registers[8].R, 7, 7);
            int DynamicEnergy = (int) UIntOperation.GetBitsValue(registers[47].R, 0, 0);
            int GammaThirdLineEnergy = (int) UIntOperation.GetBitsValue(registers[6].R, 6, 6);

            int Energy_R_4 = (int) UIntOperation.GetBitsValue(registers[1].R, 7, 0);
            int Energy_V_4 = (int) UIntOperation.GetBitsValue(registers[12].R, 7, 0);
            int SlowOpen_R2 = (int) UIntOperation.GetBitsValue(registers[5].R, 0, 0);

            // 使用解析后的恢复出厂值赋值给寄存器
            Nova.DMLayer.Object.RegValue.RegValueGroup[] defaultRegGroupValues = defaultReceiverCard.ConstData.ChipRegisterGroups;

            // Only as many registers as both lists hold are copied. Registers beyond the default
            // table keep their current values.
            int cnt = Math.Min(registers.Count, defaultRegGroupValues.Length);

            for (int i = 0; i < cnt; i++)
            {
                registers[i].R = defaultRegGroupValues[i].Red;
                registers[i].G = defaultRegGroupValues[i].Green;
                registers[i].B = defaultRegGroupValues[i].Blue;
                registers[i].V = defaultRegGroupValues[i].VRed;
            }

            // 恢复之前的电流档位
            WriteRegisterHelper.WriteRegister(registers, RGBType.Value, 0, 5, 0, (byte) (scanCount - 1));

            // 恢复之前功耗优先的相关设置
            WriteRegisterHelper.WriteRegister(registers, RGBType.Value, 2, 6, 2, (byte) VCorrectEnable);
            // Each saved field goes back to the register and bit range it was read from. The scan
            // setting is written as scan type minus one, so a scan type of 16 puts 15 into bits
            // 5..0 of register 0.
            WriteRegisterHelper.WriteRegister(registers, RGBType.Value, 2, 1, 0, (byte) ICorrectEnable);

            WriteRegisterHelper.WriteRegister(registers, RGBType.Value, 4, 7, 0, (byte) Energy_R_9);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Last, 1, 15, 0, (byte) Energy_V_9);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Value, 5, 3, 2, (byte) SlowOpen_R3);

            WriteRegisterHelper.WriteRegister(registers, RGBType.Value, 8, 7, 7, (byte) REnergy);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Value, 47, 0, 0, (byte) DynamicEnergy);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Value, 6, 6, 6, (byte) GammaThirdLineEnergy);

            WriteRegisterHelper.WriteRegister(registers, RGBType.Value, 1, 7, 0, (byte) Energy_R_4);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Value, 12, 7, 0, (byte) Energy_V_4);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Value, 5, 0, 0, (byte) SlowOpen_R2);

            // 把寄存器的值赋值到UI上
            SetAllRegisterToNormalMode(registers);

            // The registers are decoded into the panel before this message is shown, so the panel
            // already displays the defaults when it appears.
            NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("恢复默认值成功!", "Chip_RestoreDefaultSuccess"));
        }


        //判断节能模式
        private void UpDateEnergyMode()
        {
            // Inverse of the SelectedEnergyMode setters. With bit 5 of register 10 clear the mode
            // is 0; otherwise it is 1, plus bit 6 of register 13, plus twice bit 1 of register 17.
            // Bits 1, 1, 0 give mode 2, and 1, 0, 1 give mode 3. Assigning the result sends the
            // three bits again only when the mode changes. RegisterList needs at least 18 entries.
            var RenRGB_R = (byte) UIntOperation.GetBitsValue(RegisterList[10].R, 5, 5);
            var DenergyMode_R = (byte) UIntOperation.GetBitsValue(RegisterList[13].R, 6, 6);
            var MgrayEnRGB_R = (byte) UIntOperation.GetBitsValue(RegisterList[17].R, 1, 1);
            int iNumberR = MgrayEnRGB_R*2 + DenergyMode_R + 1;
            RSelectedEnergyMode = RenRGB_R == 0 ? 0 : iNumberR;

            // The same decoding for the green channel.
            var RenRGB_G = (byte) UIntOperation.GetBitsValue(RegisterList[10].G, 5, 5);
            var DenergyMode_G = (byte) UIntOperation.GetBitsValue(RegisterList[13].G, 6, 6);
            var MgrayEnRGB_G = (byte) UIntOperation.GetBitsValue(RegisterList[17].G, 1, 1);
            int iNumber_G = MgrayEnRGB_G*2 + DenergyMode_G + 1;
            GSelectedEnergyMode = RenRGB_G == 0 ? 0 : iNumber_G;

            // The same decoding for the blue channel.
            var RenRGB_B = (byte) UIntOperation.GetBitsValue(RegisterList[10].B, 5, 5);
            var DenergyMode_B = (byte) UIntOperation.GetBitsValue(RegisterList[13].B, 6, 6);
            var MgrayEnRGB_B = (byte) UIntOperation.GetBitsValue(RegisterList[17].B, 1, 1);
            int iNumber_B = MgrayEnRGB_B*2 + DenergyMode_B + 1;
            BSelectedEnergyMode = RenRGB_B == 0 ? 0 : iNumber_B;
        }

        //更新节能模式
        private void UpdateSaveingEnergyMode(List<Register> regList)
        {
            // Counts three bits per colour: bits 2 and 4 of register 13 and bit 7 of register 26.
            // A count of 0, 2 or 3 selects mode 0, 1 or 2, and a count of 1 leaves the mode
            // unchanged. For example, bits 2 and 4 set with bit 7 clear give a count of 2 and mode
            // 1. It works on the list passed in, which needs at least 27 entries.
            if (regList == null || regList.Count <= 0) return;
            var RSaveEnergyMode = UIntOperation.GetBitsValue(regList[13].R, 2, 2) +
                                  UIntOperation.GetBitsValue(regList[13].R, 4, 4) +
                                  UIntOperation.GetBitsValue(regList[26].R, 7, 7);
            if (RSaveEnergyMode == 2)
            {
                RSelectedEnergyMode = 1;
            }
            else if (RSaveEnergyMode == 3)
            {
                RSelectedEnergyMode = 2;
            }
            else if (RSaveEnergyMode == 0)
            {
                RSelectedEnergyMode = 0;
            }

            var GSaveEnergyMode = UIntOperation.GetBitsValue(regList[13].G, 2, 2) +
                                  UIntOperation.GetBitsValue(regList[13].G, 4, 4) +
                                  UIntOperation.GetBitsValue(regList[26].G, 7, 7);
            if (GSaveEnergyMode == 2)
            {
                GSelectedEnergyMode = 1;
            }
            else if (GSaveEnergyMode == 3)
            {
                GSelectedEnergyMode = 2;
            }
            else if (GSaveEnergyMode == 0)
            {
                GSelectedEnergyMode = 0;
            }

            var BSaveEnergyMode = UIntOperation.GetBitsValue(regList[13].B, 2, 2) +
                                  UIntOperation.GetBitsValue(regList[13].B, 4, 4) +
                                  UIntOperation.GetBitsValue(regList[26].B, 7, 7);
            if (BSaveEnergyMode == 2)
            {
                BSelectedEnergyMode = 1;
            }
            else if (BSaveEnergyMode == 3)
            {
                BSelectedEnergyMode = 2;
            }
            else if (BSaveEnergyMode == 0)
            {
                BSelectedEnergyMode = 0;
            }
        }

        private byte SlowlyOpenRegValueToUIValue(byte temp)
        {
            switch (temp)
            {
                case 0:
                    return 1;
                case 2:
                    return 2;
                case 4:
                    return 3;
                case 6:
                    return 4;
                case 1:
                    return 5;
                case 3:
                    return 6;
                case 5:
                    return 7;
                case 7:
                    return 8;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Builds three separate collections holding "0" to "3", so each channel's drop-down has
        /// its own list.
        /// </summary>
        void InitKneeVoltageItemList()
        {
            RKneeVoltageItemList = new ObservableCollection<string>();
            GKneeVoltageItemList = new ObservableCollection<string>();
            BKneeVoltageItemList = new ObservableCollection<string>();
            for (int i = 0; i < 4; i++)
            {
                RKneeVoltageItemList.Add(i.ToString());
                GKneeVoltageItemList.Add(i.ToString());
                BKneeVoltageItemList.Add(i.ToString());
            }
        }

        /// <summary>
        /// 初始化下拉列表选项
        /// </summary>
        private void InitBlackScreenModeList()
        {
            // The order fixes the mode numbers: 0 is effect first, 1 and 2 share one translated
            // label with the digit 1 or 2 appended by string concatenation, and 3 is energy saving
            // first.
            BlackScreenEnergyList = new ObservableCollection<string>
            {
                // 效果优先
                ModeBase.GetLangStrEx("效果优先", "chip_EffectFirst"),
                // 性能优先x
                ModeBase.GetLangStrEx("性能优先", "chip_EffectFirst1") + 1,
                ModeBase.GetLangStrEx("性能优先", "chip_EffectFirst1") + 2,
                // 节能优先
                ModeBase.GetLangStrEx("节能优先", "chip_EffectFirst2")
            };
        }

        private void InitDisplayModeList()
        {
            // Index 0 and index 1 are the values SelectedDisplayMode sends. Both labels are looked
            // up again on every language switch.
            DisplayModeList = new ObservableCollection<string>
            {
                // 帧同步模式
                ModeBase.GetLangStrEx("帧同步模式", "chip_EffectFirst3"),
                // 去帧间隔模式
                ModeBase.GetLangStrEx("去帧间隔模式", "chip_EffectFirst4")
            };
        }

        /// <summary>
        ///     当前档位
        /// </summary>
        public CurrentGainStepInfo CreateDefineCurrentGainStepInfo()
        {
            // Linear table of 731 steps keyed 0..730, each mapping register value i to the
            // fraction i/731. Step 365 gives about 0.499 and step 730 about 0.9986, so 1.0 is
            // never reached. The mapping is cleared first, so only these entries remain whatever
            // the new object started with.
            var info = new CurrentGainStepInfo();
            info.GainStepMapping.Clear();
            info.TotalStep = 731;
            for (int i = 0; i < info.TotalStep; i++)
            {
                var tmp = new RegistorGainMapping();
                tmp.RegistorValue = i;
                tmp.CurrentGain = ((float) i/(float) info.TotalStep);
                info.GainStepMapping.Add(i, tmp);
            }

            return info;
        }

        /// <summary>
        /// Returns the table built in the constructor, or whatever was later assigned to
        /// CurrentGainStepInfo2.
        /// </summary>
        public CurrentGainStepInfo GetGainStepInfo()
        {
            return _CurrentGainStepInfo2;
        }

        public DefaultGain GetDefaultGain()
        {
            // A fixed default of 124 for each colour, independent of the registers.
            return new DefaultGain {RLevel = 124, GLevel = 124, BLevel = 124};
        }


        /// <summary>
        /// 增益值转寄存器值
        /// </summary>
        /// <param name="gain"></param>
        /// <returns></returns>
        private ushort CurrentGainToRegValue(ushort gain)
        {
            // Two linear segments: gains 0..495 map to 16..511, and gains 496..730 map to 246..480
            // (gain minus 250). GetBitsValue keeps bits 8..0, so a gain above 761 would wrap: 762
            // gives 512, which masks to 0.
            ushort gainInt;
            if (gain <= 495)
            {
                gainInt = UShortOperation.GetBitsValue((ushort) (gain + 16), 8, 0);
            }
            else
            {
                gainInt = UShortOperation.GetBitsValue((ushort) (gain - (496) + 246), 8, 0);
            }
            return gainInt;
        }

        /// <summary>
        /// Inverse of CurrentGainToRegValue, chosen by the reference value the setters write next
        /// to the gain. Reference 8 subtracts 16, and values below 16 become 0; reference 60 adds
        /// 250; any other reference gives 0. Reference 8 with 511 gives 495, and reference 60 with
        /// 246 gives 496.
        /// </summary>
        private ushort RegValueToCurrentGain(ushort iref, ushort regValue)
        {
            if (iref == 8)
            {
                int gain = regValue - 16;
                if (gain < 0)
                    gain = 0;
                return (ushort)gain;
            }
            else if (iref == 60)
            {
                int gain = regValue - 246 + (496);
                if (gain < 0)
                    gain = 0;
                return (ushort)gain;
            }

            return 0;
        }

        /// <summary>
        /// 去坏点清除
        /// </summary>
        private void OnUnSetConfig()
        {
            // Pushes the bad-point state to the hardware in three steps: each module's special
            // register group, then six fixed six-byte packets whose last byte carries the switch,
            // then a single one-byte packet. Without an accessor it only writes a log entry.
            if (SendScanBoardParameters.Instance.Accessor == null)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "SendScanBoardParameters.Instance.Accessor为空",
                    Content = "Function = 勾选去坏点",
                    ErrLevel = ErrLevel.OnlyFile
                });
                return;
            }

            // Register models of the chip selected on the receiver card. The cast requires that
            // entry to be a ChipAbstract<Chip_ICND2167_Capability>, or it throws.
            List<RegisterModel> modules =
                ((ChipAbstract<Chip_ICND2167_Capability>) CommonConstValue.Instance.ReceiverCardInstance
                    .ChipList
                    [CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex])
                    .Register;
            for (int i = 0; i < modules.Count; i++)
            {
                List<Register> regList = modules[i].Registers;
                byte[] packageData = ChipRegisterHelper.GetSpecialGroupBytes(regList);

                // The target for module i is a base plus i times 0x2000, so module 1 adds 0x2000
                // and module 2 adds 0x4000.
                var request = new PackageRequestV3
                {
                    ScanboardAddr = (uint) (0x37000000 + i*0x2000),
                    DataThree = packageData
                };
                SendScanBoardParameters.Instance.Accessor.SendData(request, true, null, false, 30000);
                
            }

            // The arrays are built on every call, so overwriting byte 5 below changes only this
            // call's copies.
            var configs = new[]
            {
                (new byte[] {0x58, 0x00, 0x00, 0x1b, 0xFD, 0x00}),
                (new byte[] {0x5a, 0x00, 0x00, 0x1b, 0xFD, 0x00}),
                (new byte[] {0x5c, 0x00, 0x00, 0x1b, 0xFD, 0x00}),
                (new byte[] {0xD8, 0x0e, 0x20, 0x37, 0xFD, 0x00}),
                (new byte[] {0xDA, 0x0e, 0x20, 0x37, 0xFD, 0x00}),
                (new byte[] {0xDC, 0x0e, 0x20, 0x37, 0xFD, 0x00})
            };
            foreach (var t in configs)
            {
                // Byte 5 is 0x02 while bad-point removal is on and 0x00 when it is off.
                t[5] = FailureLEDEliminationEn ? (byte)0x02 : (byte)0x00;
                PackageResult res = SendScanBoardParameters.Instance.Accessor.SendData(
                    new PackageRequestV3
                    {
                        ScanboardAddr = 0x010000B5u,
                        DataThree = t
                    }, true, null, false, 30000);
                // The first failed packet shows a wait window with a send-failure message for one
                // second on the calling thread, then ends the method. The remaining packets and
                // the final one-byte packet are not sent.
                if (res != PackageResult.Success)
                {
                    Nova.Base.SplashToWPF.Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("发送失败，请检查设备连接状态！", "Device_SendFialPleaseLink");
                    Nova.Base.SplashToWPF.Splasher.Show(typeof(Nova.Base.SplashToWPF.WaitWindow));
                    Thread.Sleep(1000);
                    Nova.Base.SplashToWPF.Splasher.Close();
                    return;
                }
            }

            // Sent only after all six packets succeed: 0x55 when the switch is on and 0x54 when it
            // is off, using the accessor's shorter SendData overload.
            SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
            {
                ScanboardAddr = 0x020001A9u,
                DataThree = new byte[] {FailureLEDEliminationEn ? (byte) 0x55 : (byte) 0x54}
            });
        }

        #endregion
    }
}
