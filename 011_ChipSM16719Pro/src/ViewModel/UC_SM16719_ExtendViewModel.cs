/*
 * Acts as the WPF view model for an extended register page of the SM16719 chip: each bindable
 * property mirrors one field of a chip register, and each change is sent as a list of register
 * notifications through the UCPropertyNotify callback before the property-changed event is raised.
 * Data flows back through SetAllRegisterToNormalMode and SetUCPropertyValue, which decode register
 * values into the properties and copy several of them into the view models held in ListTransfer.
 * The red, green and blue gains can be locked together so that setting one sets all three.
 * Restoring defaults reloads register values from a default receiver card while keeping a fixed
 * set of registers. OnSetConfig sends the selected chip's registers and a blanking setting to the
 * scan board, and the gain methods expose a 64-step gain table, default levels and a GainInfo
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ChipCommon.Model;
using ChipCommon.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Nova.DMLayer.Object.ChipCommonData;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.XxController;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.PDLayer.Plugins.ChipsLoader;
using Chip_SM16719_Pro.SupportFrequency;

namespace Chip_SM16719_Pro.ViewModel
{
    using Nova.DMLayer.Object;


    public class UC_SM16719_ExtendViewModel : ViewModelBase, IUCPropertyNotify, IChipCurrentGain
    {
        /// <summary>
        /// Backing store for GainStepInfo; GetGainStepInfo returns this field directly, so
        /// replacing GainStepInfo also changes what that method hands out.
        /// </summary>
        private CurrentGainStepInfo _currentGainStepInfo;

        /// <summary>
        /// Excluded from Json.NET serialization so the callback delegate is not written out or
        /// expected when the object is serialized.
        /// </summary>
        [JsonIgnore]
        public System.Action<List<UCPropertyNotifyModel>> UCPropertyNotify { get; set; }

        public CurrentGainStepInfo GainStepInfo
        {
            get { return _currentGainStepInfo; }
            set
            {
                _currentGainStepInfo = value;
                RaisePropertyChanged(() => GainStepInfo);
            }
        }

        /// <summary>
        /// Filled in the constructor with its own 64-step table, built by a separate call, so it is
        /// a distinct object from GainStepInfo.
        /// </summary>
        private CurrentGainStepInfo _currentGainStepInfo2;
        public CurrentGainStepInfo CurrentGainStepInfo2
        {
            get { return _currentGainStepInfo2; }
            set
            {
                _currentGainStepInfo2 = value;
                RaisePropertyChanged(() => CurrentGainStepInfo2);
            }
        }

        //坏点处理
        readonly GetBadPointHelper _getBadPointHelper = new GetBadPointHelper();

        /// <summary>
        /// Starts empty rather than null; SetAllRegisterToNormalMode replaces it with the caller's
        /// list, and SetUCPropertyValue reads register fields from whatever list is stored here.
        /// </summary>
        public List<Register> RegisterList { get; set; } = new List<Register>();

        /// <summary>
        /// Each call to CreateDefineCurrentGainStepInfo builds a new table, so changing one of the
        /// two tables later does not affect the other.
        /// </summary>
        public UC_SM16719_ExtendViewModel()
        {
            GainStepInfo = CreateDefineCurrentGainStepInfo();
            CurrentGainStepInfo2 = CreateDefineCurrentGainStepInfo();
        }

        /// <summary>
        /// Drops the same three references as ClearReferences when the object is finalized.
        /// </summary>
        ~UC_SM16719_ExtendViewModel()
        {
            RegisterList = null;
            UCPropertyNotify = null;
            ListTransfer = null;
        }

        /// <summary>
        /// After this, setters still update their fields and raise change events, but the
        /// null-conditional invoke sends no register notifications, the ListTransfer loops in
        /// SetUCPropertyValue run zero times, and SetUCPropertyValue falls back to a one-register
        /// list.
        /// </summary>
        public void ClearReferences()
        {
            this.RegisterList = null;
            this.UCPropertyNotify = null;
            this.ListTransfer = null;
        }

        #region Register 31 


        /// <summary>
        /// These hold the decoded register fields shown in the view; they start at zero or false
        /// until SetUCPropertyValue or SetGainInfo fills them, and each setter compares against
        /// them to skip unchanged values.
        /// </summary>
        private bool _failureLEDEliminationEn;
        private ushort _rCurrentGain;
        private ushort _gCurrentGain;
        private ushort _bCurrentGain;
        private bool _synAdjustEnable;
        private byte _eliminateLevelR;
        private byte _rCurrentGainErr;
        private byte _gCurrentGainErr;
        private byte _bCurrentGainErr;
        private bool _synAdjustEnableErr;
        private byte _blank1Level;
        private byte _ghostOfErasedText;
        private byte _rFirstLineDarkCompensationGrade;
        private byte _gFirstLineDarkCompensationGrade;
        private byte _bFirstLineDarkCompensationGrade;
        private byte _lowGrayBlance;
        private byte _rGrayRepair;
        private byte _gGrayRepair;
        private byte _bGrayRepair;
        private byte _portResponseAdjustment1;
        private byte _portResponseAdjustment2;

        #region 开路侦测开关 IC1R0 FailureLEDEliminationEn
        /// <summary>
        /// Same pattern as every setter below: an equal value returns at once, so no notification
        /// and no change event are produced; otherwise the field is stored, the register
        /// notification is sent, then the view is told. OnSetConfig also reads this flag when
        /// building its blanking packets.
        /// </summary>
        public bool FailureLEDEliminationEn
        {
            get
            {
                return this._failureLEDEliminationEn;
            }
            set
            {
                if (value == this._failureLEDEliminationEn)
                {
                    return;
                }
                this._failureLEDEliminationEn = value;
                List<UCPropertyNotifyModel> list = new List<UCPropertyNotifyModel>();
                
                
                // The register field takes an integer, so the flag is sent as 1 for true and 0 for
                // false.
                list.Add(RegisterAddressHelper.CreateNotify(RegisterAddressMap.FailureLEDEliminationEn, RGBType.Common, value ? 1 : 0));
                this.UCPropertyNotify?.Invoke(list);
                this.RaisePropertyChanged(() => this.FailureLEDEliminationEn);
            }
        }
        #endregion

        #region 红色数字电流增益 IC2R0 RCurrentGain
        /// <summary>
        /// With SynAdjustEnable on, setting R to 5 stores 5, notifies, then sets G to 5; G's setter
        /// stores and notifies, tries R (already 5, returns early) and sets B to 5; B tries R and
        /// G, both already 5. The equality guards are what stop this mutual recursion.
        /// </summary>
        public ushort RCurrentGain
        {
            get
            {
                return this._rCurrentGain;
            }
            set
            {
                if (value == this._rCurrentGain)
                {
                    return;
                }
                this._rCurrentGain = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.RCurrentGain, RGBType.Common, (int)value)
                });
                // The linked copies are made after this colour's own notification, so the
                // notifications arrive in the order R, G, B when R is changed.
                if (this.SynAdjustEnable)
                {
                    this.GCurrentGain = value;
                    this.BCurrentGain = value;
                }
                this.RaisePropertyChanged(() => this.RCurrentGain);
            }
        }
        #endregion

        #region 绿色数字电流增益 IC3R0 GCurrentGain
        public ushort GCurrentGain
        {
            get
            {
                return this._gCurrentGain;
            }
            set
            {
                if (value == this._gCurrentGain)
                {
                    return;
                }
                this._gCurrentGain = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.GCurrentGain, RGBType.Common, (int)value)
                });
                // Same linkage as the red gain; the early-return guards end the chain once all
                // three are equal.
                if (this.SynAdjustEnable)
                {
                    this.RCurrentGain = value;
                    this.BCurrentGain = value;
                }
                this.RaisePropertyChanged(() => this.GCurrentGain);
            }
        }
        #endregion

        #region 蓝色数字电流增益 IC4R0 BCurrentGai
        public ushort BCurrentGain
        {
            get
            {
                return this._bCurrentGain;
            }
            set
            {
                if (value == this._bCurrentGain)
                {
                    return;
                }
                this._bCurrentGain = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.BCurrentGain, RGBType.Common, (int)value)
                });
                // Same linkage as the red gain; changing blue with sync on sends blue first, then
                // red and green.
                if (this.SynAdjustEnable)
                {
                    this.RCurrentGain = value;
                    this.GCurrentGain = value;
                }
                this.RaisePropertyChanged(() => this.BCurrentGain);
            }
        }
        #endregion

        #region 同步调整 IC4R4 SynAdjustEnable
        /// <summary>
        /// Only controls whether later gain changes are copied across colours; turning it on does
        /// not make the existing R, G and B values equal. It is reported on the green channel,
        /// unlike the gain values themselves.
        /// </summary>
        public bool SynAdjustEnable
        {
            get
            {
                return this._synAdjustEnable;
            }
            set
            {
                if (value == this._synAdjustEnable)
                {
                    return;
                }
                this._synAdjustEnable = value;
                // Sent before the change event, so the register notification carries the new state
                // while the UI is still showing the old one.
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.SynAdjustEnable, RGBType.Green, (value ? 1 : 0))
                });
                this.RaisePropertyChanged(() => this.SynAdjustEnable);
            }
        }
        #endregion

        #region 色彩修正增益 IC5R12 EliminateLevelR
        /// <summary>
        /// Set from register index 11 in SetUCPropertyValue and copied into every ListTransfer view
        /// model there.
        /// </summary>
        public byte EliminateLevelR
        {
            get
            {
                return this._eliminateLevelR;
            }
            set
            {
                if (value == this._eliminateLevelR)
                {
                    return;
                }
                this._eliminateLevelR = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.EliminateLevelR, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.EliminateLevelR);
            }
        }
        #endregion

        #region 红色数字电流增益余数 IC2R1 RCurrentGainErr
        /// <summary>
        /// Linked through SynAdjustEnableErr, which is separate from SynAdjustEnable, so the gain
        /// values and these remainders can be synchronized independently; the remainder is read and
        /// written on the green channel.
        /// </summary>
        public byte RCurrentGainErr
        {
            get
            {
                return this._rCurrentGainErr;
            }
            set
            {
                if (value == this._rCurrentGainErr)
                {
                    return;
                }
                this._rCurrentGainErr = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.RCurrentGainErr, RGBType.Green, (int)value)
                });
                // Same mutual-recursion pattern as RCurrentGain, ended by the equality guards once
                // all three remainders match.
                if (this.SynAdjustEnableErr)
                {
                    this.GCurrentGainErr = value;
                    this.BCurrentGainErr = value;
                }
                this.RaisePropertyChanged(() => this.RCurrentGainErr);
            }
        }
        #endregion

        #region 绿色数字电流增益余数 IC3R1 GCurrentGainErr
        public byte GCurrentGainErr
        {
            get
            {
                return this._gCurrentGainErr;
            }
            set
            {
                if (value == this._gCurrentGainErr)
                {
                    return;
                }
                this._gCurrentGainErr = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.GCurrentGainErr, RGBType.Green, (int)value)
                });
                if (this.SynAdjustEnableErr)
                {
                    this.RCurrentGainErr = value;
                    this.BCurrentGainErr = value;
                }
                this.RaisePropertyChanged(() => this.GCurrentGainErr);
            }
        }
        #endregion

        #region 蓝色数字电流增益余数 IC4R1 BCurrentGairErr
        public byte BCurrentGainErr
        {
            get
            {
                return this._bCurrentGainErr;
            }
            set
            {
                if (value == this._bCurrentGainErr)
                {
                    return;
                }
                this._bCurrentGainErr = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.BCurrentGainErr, RGBType.Green, (int)value)
                });
                if (this.SynAdjustEnableErr)
                {
                    this.RCurrentGainErr = value;
                    this.GCurrentGainErr = value;
                }
                this.RaisePropertyChanged(() => this.BCurrentGainErr);
            }
        }
        #endregion

        #region 同步调整余数 SynAdjustEnableErr
        /// <summary>
        /// SetUCPropertyValue loads this from register index 1 and copies it to the ListTransfer
        /// view models, so each linked page follows this page's setting.
        /// </summary>
        public bool SynAdjustEnableErr
        {
            get
            {
                return this._synAdjustEnableErr;
            }
            set
            {
                if (value == this._synAdjustEnableErr)
                {
                    return;
                }
                this._synAdjustEnableErr = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.SynAdjustEnableErr, RGBType.Green, (value ? 1 : 0))
                });
                this.RaisePropertyChanged(() => this.SynAdjustEnableErr);
            }
        }
        #endregion

        #region 复位开关时间 IC4R10 Blank1Level
        /// <summary>
        /// Loaded together with GhostOfErasedText from register index 21 in SetUCPropertyValue.
        /// </summary>
        public byte Blank1Level
        {
            get
            {
                return this._blank1Level;
            }
            set
            {
                if (value == this._blank1Level)
                {
                    return;
                }
                this._blank1Level = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.Blank1Level, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.Blank1Level);
            }
        }
        #endregion

        #region 鬼影状态控制位 IC4R14 GhostOfErasedText
        public byte GhostOfErasedText
        {
            get
            {
                return this._ghostOfErasedText;
            }
            set
            {
                if (value == this._ghostOfErasedText)
                {
                    return;
                }
                this._ghostOfErasedText = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.GhostOfErasedText, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.GhostOfErasedText);
            }
        }
        #endregion

        #region 消隐增强等级 IC5R8 RFirstLineDarkCompensationGrade
        /// <summary>
        /// Each colour's grade has its own register: red comes from index 22, green from 23 and
        /// blue from 24 in SetUCPropertyValue.
        /// </summary>
        public byte RFirstLineDarkCompensationGrade
        {
            get
            {
                return this._rFirstLineDarkCompensationGrade;
            }
            set
            {
                if (value == this._rFirstLineDarkCompensationGrade)
                {
                    return;
                }
                this._rFirstLineDarkCompensationGrade = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.RFirstLineDarkCompensationGrade, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.RFirstLineDarkCompensationGrade);
            }
        }
        #endregion

        #region 消隐增强等级 IC5R9 GFirstLineDarkCompensationGrade
        public byte GFirstLineDarkCompensationGrade
        {
            get
            {
                return this._gFirstLineDarkCompensationGrade;
            }
            set
            {
                if (value == this._gFirstLineDarkCompensationGrade)
                {
                    return;
                }
                this._gFirstLineDarkCompensationGrade = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.GFirstLineDarkCompensationGrade, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.GFirstLineDarkCompensationGrade);
            }
        }
        #endregion

        #region 消隐增强等级 IC5R10 BFirstLineDarkCompensationGrade
        public byte BFirstLineDarkCompensationGrade
        {
            get
            {
                return this._bFirstLineDarkCompensationGrade;
            }
            set
            {
                if (value == this._bFirstLineDarkCompensationGrade)
                {
                    return;
                }
                this._bFirstLineDarkCompensationGrade = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.BFirstLineDarkCompensationGrade, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.BFirstLineDarkCompensationGrade);
            }
        }
        #endregion

        #region 低灰衰减补偿 IC5R14 LowGrayBlance
        /// <summary>
        /// Loaded from register index 10, which also refreshes IsAutoEnergyPattern.
        /// </summary>
        public byte LowGrayBlance
        {
            get
            {
                return this._lowGrayBlance;
            }
            set
            {
                if (value == this._lowGrayBlance)
                {
                    return;
                }
                this._lowGrayBlance = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.LowGrayBlance, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.LowGrayBlance);
            }
        }
        #endregion

        #region 红色误差修正 IC6R0 RGrayRepair
        /// <summary>
        /// Loaded from register index 18 alongside the red gain and its remainder; green and blue
        /// repairs come from indexes 19 and 20.
        /// </summary>
        public byte RGrayRepair
        {
            get
            {
                return this._rGrayRepair;
            }
            set
            {
                if (value == this._rGrayRepair)
                {
                    return;
                }
                this._rGrayRepair = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.RGrayRepair, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.RGrayRepair);
            }
        }
        #endregion

        #region 绿色误差修正 IC7R0 GGrayRepair
        public byte GGrayRepair
        {
            get
            {
                return this._gGrayRepair;
            }
            set
            {
                if (value == this._gGrayRepair)
                {
                    return;
                }
                this._gGrayRepair = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.GGrayRepair, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.GGrayRepair);
            }
        }
        #endregion

        #region 蓝色误差修正 IC8R0 BGrayRepair
        public byte BGrayRepair
        {
            get
            {
                return this._bGrayRepair;
            }
            set
            {
                if (value == this._bGrayRepair)
                {
                    return;
                }
                this._bGrayRepair = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.BGrayRepair, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.BGrayRepair);
            }
        }
        #endregion

        #region Port响应调整1和Port响应调整4 IC9R2 IC9R3 PortResponseAdjustment1
        /// <summary>
        /// Sends one notification to the address mapped for this property; how that address spreads
        /// across registers is up to RegisterAddressMap.
        /// </summary>
        public byte PortResponseAdjustment1
        {
            get
            {
                return this._portResponseAdjustment1;
            }
            set
            {
                if (value == this._portResponseAdjustment1)
                {
                    return;
                }
                this._portResponseAdjustment1 = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.PortResponseAdjustment1, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.PortResponseAdjustment1);
            }
        }
        #endregion

        #region Port响应调整2和Port响应调整3 IC9R4 IC9R5 PortResponseAdjustment2
        /// <summary>
        /// Loaded together with PortResponseAdjustment1 from register index 14.
        /// </summary>
        public byte PortResponseAdjustment2
        {
            get
            {
                return this._portResponseAdjustment2;
            }
            set
            {
                if (value == this._portResponseAdjustment2)
                {
                    return;
                }
                this._portResponseAdjustment2 = value;
                this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.PortResponseAdjustment2, RGBType.Common, (int)value)
                });
                this.RaisePropertyChanged(() => this.PortResponseAdjustment2);
            }
        }
        #endregion

        #region 低灰校正轮次 IC 9RA3 LowGrayOptimizationTime
        
        /// <summary>
        /// Starts at 1 so the default matches a register field of 0 under the offset used below.
        /// </summary>
        private byte _lowGrayOptimizationTime = 1;
        public byte LowGrayOptimizationTime
        {
            get
            {
                return _lowGrayOptimizationTime;
            }
            set
            {
                if (value == _lowGrayOptimizationTime)
                {
                    return;
                }
                _lowGrayOptimizationTime = value;
                // The property is one higher than the register field: a value of 3 is sent as 2,
                // and SetUCPropertyValue adds 1 back when reading, so register 2 shows as 3.
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.LowGrayOptimizationTime, RGBType.Common, value - 1)
                });
                RaisePropertyChanged(() => this.LowGrayOptimizationTime);
            }
        }
        #endregion
        #region 低灰优化档次 IC 9RA4 LowGrayOptimizationGradeR
        
        /// <summary>
        /// The red, green and blue grades come from register indexes 15, 16 and 17, each of which
        /// also carries the matching CrossBoardOptimization value.
        /// </summary>
        private byte _lowGrayOptimizationGradeR;
        public byte LowGrayOptimizationGradeR
        {
            get
            {
                return _lowGrayOptimizationGradeR;
            }
            set
            {
                if (value == _lowGrayOptimizationGradeR)
                {
                    return;
                }
                // The byte converts to the int field value without a cast, unlike the older
                // setters above.
                _lowGrayOptimizationGradeR = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.LowGrayOptimizationGradeR, RGBType.Common, value)
                });
                RaisePropertyChanged(() => this.LowGrayOptimizationGradeR);
            }
        }
        #endregion
        #region 低灰优化档次 IC 9RA4 LowGrayOptimizationGradeG
        
        private byte _lowGrayOptimizationGradeG;
        public byte LowGrayOptimizationGradeG
        {
            get
            {
                return _lowGrayOptimizationGradeG;
            }
            set
            {
                if (value == _lowGrayOptimizationGradeG)
                {
                    return;
                }
                _lowGrayOptimizationGradeG = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.LowGrayOptimizationGradeG, RGBType.Common, value)
                });
                RaisePropertyChanged(() => this.LowGrayOptimizationGradeG);
            }
        }
        #endregion
        #region 低灰优化档次 IC 9RA4 LowGrayOptimizationGradeB
        
        private byte _lowGrayOptimizationGradeB;
        public byte LowGrayOptimizationGradeB
        {
            get
            {
                return _lowGrayOptimizationGradeB;
            }
            set
            {
                if (value == _lowGrayOptimizationGradeB)
                {
                    return;
                }
                _lowGrayOptimizationGradeB = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.LowGrayOptimizationGradeB, RGBType.Common, value)
                });
                RaisePropertyChanged(() => this.LowGrayOptimizationGradeB);
            }
        }
        #endregion
        #region 低灰优化档次 IC 9RA5 CrossBoardOptimizationR
        
        /// <summary>
        /// Loaded from register index 15 together with LowGrayOptimizationGradeR; the green and
        /// blue values follow at indexes 16 and 17.
        /// </summary>
        private byte _crossBoardOptimizationR;
        public byte CrossBoardOptimizationR
        {
            get
            {
                return _crossBoardOptimizationR;
            }
            set
            {
                if (value == _crossBoardOptimizationR)
                {
                    return;
                }
                _crossBoardOptimizationR = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.CrossBoardOptimizationR, RGBType.Common, value)
                });
                RaisePropertyChanged(() => this.CrossBoardOptimizationR);
            }
        }
        #endregion
        #region 低灰优化档次 IC 9RA5 CrossBoardOptimizationG
        
        private byte _crossBoardOptimizationG;
        public byte CrossBoardOptimizationG
        {
            get
            {
                return _crossBoardOptimizationG;
            }
            set
            {
                if (value == _crossBoardOptimizationG)
                {
                    return;
                }
                _crossBoardOptimizationG = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.CrossBoardOptimizationG, RGBType.Common, value)
                });
                RaisePropertyChanged(() => this.CrossBoardOptimizationG);
            }
        }
        #endregion
        #region 低灰优化档次 IC 9RA5 CrossBoardOptimizationB
        
        private byte _crossBoardOptimizationB;
        public byte CrossBoardOptimizationB
        {
            get
            {
                return _crossBoardOptimizationB;
            }
            set
            {
                if (value == _crossBoardOptimizationB)
                {
                    return;
                }
                _crossBoardOptimizationB = value;
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.CrossBoardOptimizationB, RGBType.Common, value)
                });
                RaisePropertyChanged(() => this.CrossBoardOptimizationB);
            }
        }
        #endregion
        #region 图案自适应亮度调整 IC9RA2Bit0 IC9RA2Bit4
        
        /// <summary>
        /// One flag drives two register fields that are always written as opposites: true sends
        /// enable 1 and inverse 0, false sends enable 0 and inverse 1.
        /// </summary>
        private bool _isAutoEnergyPattern;
        public bool IsAutoEnergyPattern
        {
            get
            {
                return _isAutoEnergyPattern;
            }
            set
            {
                if (value == _isAutoEnergyPattern)
                {
                    return;
                }
                _isAutoEnergyPattern = value;
                // Both fields go out in one notification list, so the receiver gets the pair
                // together rather than in two callbacks.
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    RegisterAddressHelper.CreateNotify(RegisterAddressMap.AutoEnergyPatternEnable, RGBType.Common, (value ? 1 : 0)),
                     RegisterAddressHelper.CreateNotify(RegisterAddressMap.AutoEnergyPatternInverse, RGBType.Common, (value ? 0 : 1))  //(x)亮度输入反相    (1)增强效果生效 （0）增加效果失效  （1）表示关闭图案自适应亮度调整也即将输出值对亮度值反相
                });
                RaisePropertyChanged(() => this.IsAutoEnergyPattern);
            }
        }
        #endregion
        

        #endregion 
        #region ViewCommand
        
        /// <summary>
        /// Created on first access and cached, so bindings see the same command instance each time.
        /// </summary>
        private RelayCommand _clickFailureLEDEliminationEn;
        public RelayCommand ClickFailureLEDEliminationEn
        {
            get
            {
                return _clickFailureLEDEliminationEn ?? (_clickFailureLEDEliminationEn = new RelayCommand(() =>
                {
                    // Sends the whole chip configuration to the hardware; see OnSetConfig.
                    OnSetConfig();
                }));
            }
        }

        private RelayCommand _btnSettingConfig;
        public RelayCommand BtnSettingConfig
        {
            get
            {
                return _btnSettingConfig ?? (_btnSettingConfig = new RelayCommand(() =>
                {
                    // Hands the bad-point data from ChipHelper to the helper created with this
                    // view model.
                    _getBadPointHelper.OnButtonSetConfig(ChipHelper.GetBadPoint());
                }));
            }
        }

        private RelayCommand _btnDefaultParamCmd;
        public RelayCommand BtnDefaultParamCmd
        {
            get
            {
                return _btnDefaultParamCmd ?? (_btnDefaultParamCmd = new RelayCommand(() =>
                {
                    // Acts on the current RegisterList; if it is empty or null the method logs and
                    // does nothing.
                    this.OnBtnDefaultParamCmd(this.RegisterList);
                }));
            }
        }

        /// <summary>
        /// Restores defaults in four steps: read the listed registers' current values, overwrite
        /// every register with the default card's values, write the saved values back, then refresh
        /// all properties and show a success message.
        /// </summary>
        public void OnBtnDefaultParamCmd(List<Register> registers)
        {
            // A missing or empty list is logged and ignored, so nothing is overwritten and no
            // message is shown.
            if (registers == null || registers.Count == 0)
            {
                Common.Log.LogHelper.WriteLog(new Common.Log.MsgInfo()
                {
                    Caption = "SM16719芯片RegisterList为空",
                    Content = $"Function = {nameof(this.OnBtnDefaultParamCmd)}"
                });
                return;
            }
            
            // These registers survive a restore: their values are captured here before the
            // defaults overwrite the list and saved back afterwards.
            var registerAddressModels = new[]
            {
                RegisterAddressMap.ScanType,
                RegisterAddressMap.MultiplierDivFactor,
                RegisterAddressMap.RefershMult,
                RegisterAddressMap.FrequencyDoublingEn,
                RegisterAddressMap.DclkDuty,
                RegisterAddressMap.LowGrayHighRef,
                RegisterAddressMap.LittleRef,
                RegisterAddressMap.RCLKHigh,
                RegisterAddressMap.RCLKLow,
                RegisterAddressMap.ICNum
            };
            // Picks the driver chip type from the first module entry, so the construction info
            // needs at least one module for this indexing to succeed.
            int driverChipType = CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType;
            ReceiverCard fourthGenerationReceiverCard =
                FourthChipLoader.GetFourthGenerationReceiverCard(
                    ModuleChipTypeHelpher.Parse(driverChipType));
            // Without a default card there are no default values to copy, so the registers stay
            // untouched and the failure is only logged.
            if (fourthGenerationReceiverCard == null)
            {
                Common.Log.LogHelper.WriteLog(new Common.Log.MsgInfo
                {
                    Caption = "SM16719芯片未拿到默认接收卡对象",
                    Content = $"Function = {nameof(this.OnBtnDefaultParamCmd)}"
                });
                return;
            }
            // Materialized with ToArray so the values are read now, before the copy loop below
            // replaces the register data; a deferred query would read the defaults instead.
            var registerValues = registerAddressModels.Select(item =>
            {
                // DclkDuty is kept on the green channel and every other listed register on red;
                // reading uses green for DclkDuty and Common for the rest.
                RGBType rgbType = item == RegisterAddressMap.DclkDuty ? RGBType.Green : RGBType.Red;
                RGBType type = rgbType == RGBType.Green ? RGBType.Green : RGBType.Common;
                return new
                {
                    Register = item,
                    RGBType = rgbType,
                    Value = RegisterAddressHelper.GetRegisterValue(registers, item, type)
                };
            }).ToArray();
            // 拿到对应接收卡的寄存器数据
            RegValueGroup[] defRegValueGroups =
                fourthGenerationReceiverCard.ConstData.ChipRegisterGroups;
            // Copies only as many registers as both sides have: with 30 defaults and 25 registers,
            // registers 0 to 24 are replaced and the extra defaults are ignored; extra registers
            // keep their old values.
            int minLength = Math.Min(defRegValueGroups.Length, registers.Count);
            for (int i = 0; i < minLength; ++i)
            {
                // All four channel values are replaced, including V, which takes the default
                // card's VRed value.
                registers[i].R = defRegValueGroups[i].Red;
                registers[i].G = defRegValueGroups[i].Green;
                registers[i].B = defRegValueGroups[i].Blue;
                registers[i].V = defRegValueGroups[i].VRed;
            }
            // Writes back the values captured before the copy, undoing the default for just these
            // registers.
            foreach (var item in registerValues)
            {
                RegisterAddressHelper.SaveRegisterValue(registers, item.Register, item.RGBType,
                    (uint)item.Value);
            }
            // SetUCPropertyValue reads from this.RegisterList, so this refresh shows the restored
            // values when the list passed in is that same list, as it is from BtnDefaultParamCmd.
            foreach (var item in registers)
            {
                SetUCPropertyValue(item);
            }
            Controls.MessageBox.NovaMessageBox.Show(
                            LangStrResource.ModeBase.GetLangStrEx("恢复默认值成功!", "Chip_RestoreDefaultSuccess"),
                            Controls.MessageBox.NovaMessageBoxImage.Tip);
        }

        #endregion

        public void UpdateDataFromRecvcard()
        {
            
        }

        /// <summary>
        /// Decodes one register into the properties that depend on it, chosen by the register's
        /// 1-based Index; indexes not listed in the switch are ignored. Setting properties here
        /// also sends register notifications through their setters, but the equality guards
        /// suppress them when the value is unchanged.
        /// </summary>
        public void SetUCPropertyValue(Register register)
        {
            // Index values below 1 have no slot in the switch, so null and such registers are
            // skipped.
            if (register == null || register.Index < 1)
                return;
            // Without a stored RegisterList the lookup uses just this register, so fields that
            // live in other registers cannot be found from it.
            var registerList = this.RegisterList ?? new List<Register>() { register };
            // The switch works on the zero-based position; for example Index 18 lands on case 17
            // and loads the red gain, its remainder and red repair.
            switch (register.Index - 1)
            {
                // 寄存器0
                case 0:
                    // Both sync flags are loaded before any gain values, so when the gain
                    // registers are decoded later the linkage already matches the hardware.
                    this.SynAdjustEnable = RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.SynAdjustEnable, RGBType.Green) == 1;
                    this.SynAdjustEnableErr = RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.SynAdjustEnableErr, RGBType.Green) == 1;
                    // Pushes the remainder-sync flag to each linked page; the loop runs zero times
                    // when ListTransfer is null.
                    for (int i = 0; this.ListTransfer?.Count > i; i++)
                    {
                        UserControl uc = ListTransfer[i].UC_Resister;
                        // Each linked control's DataContext must be this view model type,
                        // otherwise the cast throws InvalidCastException.
                        UC_SM16719_ExtendViewModel uc_SM16719_ExtendViewModel = (UC_SM16719_ExtendViewModel)uc.DataContext;

                            uc_SM16719_ExtendViewModel.SynAdjustEnableErr = this.SynAdjustEnableErr;
                    }
                    break;
                // 寄存器10
                case 10:
                    // The byte cast keeps only the low eight bits of the value read from the
                    // register.
                    this.EliminateLevelR = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.EliminateLevelR);
                    this.FailureLEDEliminationEn = RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.FailureLEDEliminationEn) == 1;
                    for (int i = 0; this.ListTransfer?.Count > i; i++)
                    {
                        UserControl uc = ListTransfer[i].UC_Resister;
                        UC_SM16719_ExtendViewModel uc_SM16719_ExtendViewModel = (UC_SM16719_ExtendViewModel)uc.DataContext;
                        uc_SM16719_ExtendViewModel.FailureLEDEliminationEn = this.FailureLEDEliminationEn;
                            uc_SM16719_ExtendViewModel.EliminateLevelR = this.EliminateLevelR;
                    }
                    break;
                // 寄存器9
                case 9:
                    this.LowGrayBlance = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.LowGrayBlance);
                    // True only when the enable field is 1 and the inverse field is 0; any other
                    // combination shows the feature as off.
                    IsAutoEnergyPattern = RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.AutoEnergyPatternEnable) == 1 && RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.AutoEnergyPatternInverse) == 0;      
                    break;
                // IC9RA3
                case 12:
                    // Adds back the one subtracted by the LowGrayOptimizationTime setter, and
                    // refreshes IsAutoEnergyPattern from the same pair of fields as index 10.
                    this.LowGrayOptimizationTime = (byte)(RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.LowGrayOptimizationTime) + 1);
                    IsAutoEnergyPattern = RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.AutoEnergyPatternEnable) == 1 && RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.AutoEnergyPatternInverse) == 0;
                    break;
                // IC9RA2
                case 13:
                    // Both port adjustments are decoded from the same register entry.
                    this.PortResponseAdjustment1 = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.PortResponseAdjustment1);
                    this.PortResponseAdjustment2 = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.PortResponseAdjustment2);
                    break;
                // IC9RA4
                case 14:
                    // Each of the three colour indexes loads that colour's low-gray grade and
                    // cross-board value.
                    this.LowGrayOptimizationGradeR = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.LowGrayOptimizationGradeR);
                    CrossBoardOptimizationR = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.CrossBoardOptimizationR);
                    break;
                // IC9RA5
                case 15:
                    this.LowGrayOptimizationGradeG = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.LowGrayOptimizationGradeG);
                    CrossBoardOptimizationG = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.CrossBoardOptimizationG);
                    break;
                // IC9RA5
                case 16:
                    this.LowGrayOptimizationGradeB = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.LowGrayOptimizationGradeB);
                    CrossBoardOptimizationB = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.CrossBoardOptimizationB);
                    break;
                // 寄存器1
                case 17:
                    // If SynAdjustEnable was loaded as on, this assignment also copies red into
                    // green and blue; decoding green and blue afterwards then overwrites them with
                    // their own register values.
                    this.RCurrentGain = (ushort)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.RCurrentGain);
                    this.RCurrentGainErr = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.RCurrentGainErr, RGBType.Green);
                    // Only the remainder is copied to the linked pages; the gain itself stays per
                    // page.
                    for (int i = 0; this.ListTransfer?.Count > i; i++)
                    {
                        UserControl uc = ListTransfer[i].UC_Resister;
                        UC_SM16719_ExtendViewModel uc_SM16719_ExtendViewModel = (UC_SM16719_ExtendViewModel)uc.DataContext;
                        uc_SM16719_ExtendViewModel.RCurrentGainErr = this.RCurrentGainErr;
                    }
                    RGrayRepair = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.RGrayRepair);
                    break;
                // 寄存器2
                case 18:
                    this.GCurrentGain = (ushort)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.GCurrentGain);
                    this.GCurrentGainErr = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.GCurrentGainErr, RGBType.Green);
                    for (int i = 0; this.ListTransfer?.Count > i; i++)
                    {
                        UserControl uc = ListTransfer[i].UC_Resister;
                        UC_SM16719_ExtendViewModel uc_SM16719_ExtendViewModel = (UC_SM16719_ExtendViewModel)uc.DataContext;
                        uc_SM16719_ExtendViewModel.GCurrentGainErr = this.GCurrentGainErr;
                    }
                    GGrayRepair = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.GGrayRepair);
                    break;
                case 19:
                    // 寄存器3
                    this.BCurrentGain = (ushort)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.BCurrentGain);
                    this.BCurrentGainErr = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.BCurrentGainErr, RGBType.Green);
                    for (int i = 0; this.ListTransfer?.Count > i; i++)
                    {
                        UserControl uc = ListTransfer[i].UC_Resister;
                        UC_SM16719_ExtendViewModel uc_SM16719_ExtendViewModel = (UC_SM16719_ExtendViewModel)uc.DataContext;

                            uc_SM16719_ExtendViewModel.BCurrentGainErr = this.BCurrentGainErr;
                    }
                    BGrayRepair = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.BGrayRepair);
                    break;
                // 寄存器4
                case 20:
                    // Both fields come from the same register entry.
                    this.Blank1Level = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.Blank1Level);
                    this.GhostOfErasedText = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.GhostOfErasedText);
                    break;
                // 寄存器5
                case 21:
                    // Indexes 22, 23 and 24 each hold one colour's grade, so each case reads just
                    // one property.
                    this.RFirstLineDarkCompensationGrade = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.RFirstLineDarkCompensationGrade);
                    break;
                case 22:
                    this.GFirstLineDarkCompensationGrade = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.GFirstLineDarkCompensationGrade);
                    break;
                case 23:
                    this.BFirstLineDarkCompensationGrade = (byte)RegisterAddressHelper.GetRegisterValue(registerList, RegisterAddressMap.BFirstLineDarkCompensationGrade);
                    break;
            }
        }

        /// <summary>
        /// 设置所有寄存器为普通模式
        /// </summary>
        public void SetAllRegisterToNormalMode(List<Register> registers)
        {
            // Stores the list first so that SetUCPropertyValue, which reads from RegisterList, can
            // find fields across all registers; an empty or null list leaves the previous list and
            // properties as they were.
            if (registers == null || registers.Count <= 0)
                return;
            this.RegisterList = registers;
            foreach (var item in registers)
            {
                SetUCPropertyValue(item);
            }
        }

        /// <summary>
        /// Sets the sync flag before the gains, so with sync on each gain assignment overwrites the
        /// others: for RGain 10, GGain 20 and BGain 30, R sets all to 10, G sets all to 20, and B
        /// sets all to 30.
        /// </summary>
        public void SetGainInfo(GainInfo gainInfo)
        {
            if (gainInfo == null)
                return;
            // Keeps the caller's object, so GetGainInfo later writes into that same instance.
            _gainInfo = gainInfo;
            this.SynAdjustEnable = _gainInfo.IsSynAdjust;
            RCurrentGain = (ushort)_gainInfo.RGain;
            GCurrentGain = (ushort)_gainInfo.GGain;
            BCurrentGain = (ushort)_gainInfo.BGain;
        }

        /// <summary>
        /// Shared by SetGainInfo and GetGainInfo; created on first Get when no Set has supplied
        /// one.
        /// </summary>
        GainInfo _gainInfo;
        /// <summary>
        /// Returns the same instance on every call, refreshed from the current properties, so
        /// callers holding an earlier result see it change.
        /// </summary>
        public GainInfo GetGainInfo()
        {
            if (_gainInfo == null)
            {
                _gainInfo = new GainInfo();
            }
            _gainInfo.IsSynAdjust = this.SynAdjustEnable;
            _gainInfo.RGain = this.RCurrentGain;
            _gainInfo.GGain = this.GCurrentGain;
            _gainInfo.BGain = this.BCurrentGain;
            return _gainInfo;
        }
        
        /// <summary>
        /// 伽马复检照片右侧的集合类型数据
        /// </summary>
        public List<RegisterModel> ListTransfer { get; set; }

        /// <summary>
        /// Sends in three stages: each module's register bytes to its own address, three blanking
        /// packets to one fixed address, and a one-byte lock packet. Only the blanking packets are
        /// checked for failure.
        /// </summary>
        private void OnSetConfig()
        {
            // With no accessor nothing is sent and no status is shown.
            if (ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor == null)
                return;

            //一个模组一个模组的发送
            var registers = ((ChipAbstract<Chip_SM16719_Capability>)CommonConstValue.Instance.ReceiverCardInstance.ChipList[CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex]).Register;
            // Addresses step by 0x2000 per module from the base, so module 0 goes to 0x37000400
            // and module 2 to 0x37004400. Send results in this loop are not checked.
            for (int i = 0; i < registers.Count; i++)
            {
                var registerList = registers[i].Registers;
                var data = ChipHelper.ChipRegValuesToBytes(registerList);
                ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3
                {
                    ScanboardAddr = (uint)(0x37000400 + i * 0x2000),
                    DataThree = data
                });
            }

            //精准消隐
            byte[][] zkDatas =
            {
               new byte[]{0x00,0x50,0x00,0x1B,0xF7,0x00},
               new byte[]{0x02,0x50,0x00,0x1B,0xF7,0x00},
               new byte[]{0x04,0x50,0x00,0x1B,0xF7,0x00}
                 };
            // The packets go out in order and the method stops at the first one that fails, so the
            // later blanking packets and the final lock packet are not sent.
            foreach (var dataTemp in zkDatas)
            {
                // Only the last byte depends on FailureLEDEliminationEn, set to 0x80 when it is on
                // and 0x00 when off; the array is rebuilt on each call, so earlier calls leave no
                // trace.
                dataTemp[5] = (byte)(this.FailureLEDEliminationEn ? 0x80 : 0x00);
                var result = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3
                {
                    ScanboardAddr = 0x10000B5,
                    DataThree = dataTemp
                });
                // On failure a wait window shows the send-failed status for about one second
                // before closing.
                if (result != ProtocalLibComomon.PackageResult.Success)
                {
                    Nova.Base.SplashToWPF.Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("发送失败，请检查设备连接状态！", "Device_SendFialPleaseLink");
                    Nova.Base.SplashToWPF.Splasher.Show(typeof(Nova.Base.SplashToWPF.WaitWindow), false);
                    // Blocks the calling thread for the whole second while the status window is
                    // open.
                    System.Threading.Thread.Sleep(1000);
                    Nova.Base.SplashToWPF.Splasher.Close();
                    return;
                }
            }

            // Reached only when all three blanking packets succeeded; the byte sent follows the
            // same FailureLEDEliminationEn flag.
            ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3
            {
                ScanboardAddr = 0x20001A9,// 特俗协议地址 特殊命令 锁定接收卡
                DataThree = new byte[] { (byte)(this.FailureLEDEliminationEn ? 0x55 : 0x54) }//0x55解锁 0x54锁定
            });
        }

        /// <summary>
        /// 创建一个自定义的当前增益映射表
        /// </summary>
        /// <returns></returns>
        public CurrentGainStepInfo CreateDefineCurrentGainStepInfo()
        {
            // Builds 64 entries keyed 0 to 63, where each key equals its register value and the
            // gain is (i + 1) / 32: key 0 gives 0.03125, key 31 gives 1.0 and key 63 gives 2.0.
            CurrentGainStepInfo currentGainStepInfo = new CurrentGainStepInfo();
            currentGainStepInfo.TotalStep = 64;
            for (int i = 0; i < currentGainStepInfo.TotalStep; i++)
            {
                RegistorGainMapping registorGainMapping = new RegistorGainMapping()
                {
                    RegistorValue = i,
                    CurrentGain = (i+1) * 0.03125f // 可调电流调节范围是0.03125~2
                };
                // Keys are unique by construction, so each step is added once.
                currentGainStepInfo.GainStepMapping.Add(i, registorGainMapping);
            }
            return currentGainStepInfo;
        }

        /// <summary>
        /// Returns the table built in the constructor, or whatever was later assigned to
        /// GainStepInfo.
        /// </summary>
        public CurrentGainStepInfo GetGainStepInfo() => _currentGainStepInfo;

        /// <summary>
        /// Builds a new DefaultGain on each call, so callers may change the result without
        /// affecting later calls.
        /// </summary>
        public DefaultGain GetDefaultGain() => new DefaultGain()
        {
            // 根据需求将默认电流值从500左右改为400左右。 XR/516 改为47  绿 XH/802 改为31  蓝 XW/528 改为23
            RLevel = 47,
            GLevel = 31,
            BLevel = 23,
        };
    }
}
