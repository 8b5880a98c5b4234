/*
 * View model behind a chip register editing panel: it splits each per-colour register word into
 * small bit fields, shows every field as a bindable R/G/B property, and reports each edit as a
 * UCPropertyNotifyModel naming the register group, colour and bit range.
 * SetAllRegisterToNormalMode stores the register list and feeds each register through
 * SetUCPropertyValue, whose property setters both refresh the bindings and echo the values back
 * through the UCPropertyNotify delegate. Combo-box item lists are built at construction and
 * rebuilt on a language switch, when UpdateLanguage re-applies the saved selections. The remaining
 * members send bad-point removal settings to scan boards through SendScanBoardParameters, exchange
 * current gain with a GainInfo object, and restore registers from a default receiver card.
 */
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Public.Models;
using Chip_CFD635_ND_Pro.SupportFrequency;
using Common.Log;
using Common.Params;
using Controls.MessageBox;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LangStrResource;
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
using ProtocalLibComomon;
using ScanBoardAccessor;
using Singleton;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls; 
using ThirdGenProtocolLib;

namespace Chip_CFD635_ND_Pro.ExtendProperties
{
    /// <summary>
    /// 灰阶优化
    /// </summary>
    public class UC_CFD635_ND_ExtendViewModel : ViewModelBase, IUCPropertyNotify, IChipCurrentGain
    {
        public const int REG_DATALENGTH = 8;
        /// <summary>
        /// When true, the setters of the combo-box-backed fields skip their equality check, so
        /// assigning an unchanged value still raises PropertyChanged and UCPropertyNotify. Only
        /// UpdateLanguage sets it, and it puts it back to false once it has restored all its
        /// values.
        /// </summary>
        private bool isEnableLanguage = false;

        /// <summary>
        /// Backing stores for the combo-box item lists. Each one is replaced as a whole by its Init
        /// method rather than edited in place, so bound controls learn of the new list through the
        /// RaisePropertyChanged call in the wrapper property.
        /// </summary>
        private ObservableCollection<KeyAndValue> _currentRange_ItemSourse;
        private ObservableCollection<KeyAndValue> _constantCurrentInflectionPoint_ItemSourse;
        private ObservableCollection<KeyAndValue> _blankRange_ItemSourse;
        private ObservableCollection<KeyAndValue> _couplingEliminationMode_ItemSourse;
        private ObservableCollection<KeyAndValue> _rowChangeEliminationMode_ItemSourse;

         
        /// <summary>
        /// 画面上控制的芯片寄存器个数
        /// </summary>
        public List<RegisterModel> ListTransfer { get; set; }

        /// <summary>
        /// 芯片配置的对象
        /// </summary>
        public List<Register> RegisterList { get; set; }

        /// <summary>
        /// 当前档位下拉列表
        /// </summary>
        public ObservableCollection<KeyAndValue> CurrentRange_ItemSourse
        {
            get { return _currentRange_ItemSourse; }
            set
            {
                _currentRange_ItemSourse = value;
                // MvvmLight raises the change by this literal name, so it has to match the
                // property name exactly; renaming the property without changing the string leaves
                // bindings showing the old list.
                RaisePropertyChanged("CurrentRange_ItemSourse");
            }
        }

        /// <summary>
        /// 恒流拐点电压列表
        /// </summary>
        public ObservableCollection<KeyAndValue> ConstantCurrentInflectionPoint_ItemSourse
        {
            get { return _constantCurrentInflectionPoint_ItemSourse; }
            set
            {
                _constantCurrentInflectionPoint_ItemSourse = value;
                RaisePropertyChanged("ConstantCurrentInflectionPoint_ItemSourse");
            }
        }

        /// <summary>
        /// 消隐范围
        /// </summary>
        public ObservableCollection<KeyAndValue> BlankRange_ItemSourse
        {
            get { return _blankRange_ItemSourse; }
            set
            {
                _blankRange_ItemSourse = value;
                RaisePropertyChanged("BlankRange_ItemSourse");
            }
         }

        /// <summary>
        /// 耦合消除模式
        /// </summary>
        public ObservableCollection<KeyAndValue> CouplingEliminationMode_ItemSourse
        {
            get { return _couplingEliminationMode_ItemSourse; }
            set
            {
                _couplingEliminationMode_ItemSourse = value;
                RaisePropertyChanged("CouplingEliminationMode_ItemSourse");
            }
        }

        /// <summary>
        /// 消隔模式
        /// </summary>
        public ObservableCollection<KeyAndValue> RowChangeEliminationMode_ItemSourse
        {
            get { return _rowChangeEliminationMode_ItemSourse; }
            set
            {
                _rowChangeEliminationMode_ItemSourse = value;
                RaisePropertyChanged("RowChangeEliminationMode_ItemSourse");
             }
        }

        /// <summary>
        /// Public auto-property that serves as the storage of LowGrayCompsentionTime_ItemSourse.
        /// Assigning it directly skips the wrapper's RaisePropertyChanged, so replacing the list
        /// through the wrapper below is what keeps bindings current.
        /// </summary>
        public ObservableCollection<KeyAndValue> _lowGrayCompsentionTime_ItemSourse{ get; set; }
         /// <summary>
        /// 低灰动态补偿时间
        /// </summary>
        public ObservableCollection<KeyAndValue> LowGrayCompsentionTime_ItemSourse
        {
            get { return _lowGrayCompsentionTime_ItemSourse; }
            set
            {
                _lowGrayCompsentionTime_ItemSourse = value;
                RaisePropertyChanged("LowGrayCompsentionTime_ItemSourse");
            }
        }

        /// <summary>
        /// Storage of OpenCircuitDetectionVoltage_ItemSourse, exposed like the one above; only
        /// writes through the wrapper raise a change notice.
        /// </summary>
        public ObservableCollection<KeyAndValue> _openCircuitDetectionVoltage_ItemSourse{ get; set; }
         /// <summary>
        /// 开路检测电压
        /// </summary>
        public ObservableCollection<KeyAndValue> OpenCircuitDetectionVoltage_ItemSourse
        {
            get { return _openCircuitDetectionVoltage_ItemSourse; }
            set
            {
                _openCircuitDetectionVoltage_ItemSourse = value;
                RaisePropertyChanged("OpenCircuitDetectionVoltage_ItemSourse");
            }
        }

        //帧切换等待时间
        private byte _frameSwitchingWaitingTimeR;
        private byte _frameSwitchingWaitingTimeG;
        private byte _frameSwitchingWaitingTimeB;


        #region 帧切换等待时间

        /// <summary>
        /// Frame switching wait time for red, held in bits 3..0 of register group 11, a four-bit
        /// field with values 0 to 15. SetUCPropertyValue case 11 reads the same range, so the group
        /// index and bits here have to stay in step with that case.
        /// </summary>
        public byte FrameSwitchingWaitingTimeR
        {
            get { return _frameSwitchingWaitingTimeR; }
            set
            {
                // Returning on an equal value keeps SetUCPropertyValue from re-sending unchanged
                // fields each time a register is re-applied. Unlike the combo-box fields, this
                // guard is not lifted by isEnableLanguage.
                if (_frameSwitchingWaitingTimeR == value)
                {
                    return;
                }
                _frameSwitchingWaitingTimeR = value;
                // One notify model per edit: Index is the zero-based register group, the same
                // number as register.Index - 1 in SetUCPropertyValue; StartBitIndex is the field's
                // high bit and EndBitIndex its low bit; Value carries the new field value.
                var noty = new UCPropertyNotifyModel { Index = 11, RGBType = RGBType.Red, StartBitIndex = 3, EndBitIndex = 0, Value = (int)value };
                // The handler is optional. With no subscriber, or after ClearReferences has nulled
                // it, an edit only updates the binding.
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("FrameSwitchingWaitingTimeR"); 
            }
        }

        public byte FrameSwitchingWaitingTimeG
        {
            get { return _frameSwitchingWaitingTimeG; }
            set
            {
                if (_frameSwitchingWaitingTimeG == value)
                {
                    return;
                }
                _frameSwitchingWaitingTimeG = value;
                // Green uses the same group and bits as red; only RGBType differs, so the receiver
                // tells the three channels apart by that field alone.
                var noty = new UCPropertyNotifyModel { Index = 11, RGBType = RGBType.Green, StartBitIndex = 3, EndBitIndex = 0, Value = (int)value };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("FrameSwitchingWaitingTimeG"); 
            }
        }

        public byte FrameSwitchingWaitingTimeB
        {
            get { return _frameSwitchingWaitingTimeB; }
            set
            {
                if (_frameSwitchingWaitingTimeB == value)
                {
                    return;
                }
                _frameSwitchingWaitingTimeB = value;
                var noty = new UCPropertyNotifyModel { Index = 11, RGBType = RGBType.Blue, StartBitIndex = 3, EndBitIndex = 0, Value = (int)value };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("FrameSwitchingWaitingTimeB"); 
            }
        }

        #endregion 


        //低灰均匀度增强
        private byte _lowAshEnhanceUniformityR;
        private byte _lowAshEnhanceUniformityG;
        private byte _lowAshEnhanceUniformityB;


        #region 低灰均匀度增强

        /// <summary>
        /// Low-grey uniformity enhancement for red, a three-bit field in bits 15..13 of group 0, so
        /// values 0 to 7 fit. SetUCPropertyValue case 0 fills it from register.R and the green and
        /// blue versions from register.G and register.B.
        /// </summary>
        public byte LowAshEnhanceUniformityR
        {
            get { return _lowAshEnhanceUniformityR; }
            set
            {
                if (_lowAshEnhanceUniformityR == value)
                {
                    return;
                }
                _lowAshEnhanceUniformityR = value;

                #region 更新UI还有给父窗口传更新的属性
                // The notify model sent here mirrors exactly the range case 0 reads, so a value
                // loaded from a register is echoed back unchanged to the parent.
                var noty = new UCPropertyNotifyModel
                {
                    Index = 0,
                    RGBType = RGBType.Red,
                    StartBitIndex = 15,
                    EndBitIndex = 13,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("LowAshEnhanceUniformityR");
                #endregion
            }
        }

        /// <summary>
        /// Same field for the green word of group 0.
        /// </summary>
        public byte LowAshEnhanceUniformityG
        {
            get { return _lowAshEnhanceUniformityG; }
            set
            {
                if (_lowAshEnhanceUniformityG == value)
                {
                    return;
                }
                _lowAshEnhanceUniformityG = value;

                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 0,
                    RGBType = RGBType.Green,
                    StartBitIndex = 15,
                    EndBitIndex = 13,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("LowAshEnhanceUniformityG");
                #endregion
            }
        }

        /// <summary>
        /// Same field for the blue word of group 0.
        /// </summary>
        public byte LowAshEnhanceUniformityB
        {
            get { return _lowAshEnhanceUniformityB; }
            set
            {
                if (_lowAshEnhanceUniformityB == value)
                {
                    return;
                }
                _lowAshEnhanceUniformityB = value;

                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 0,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 15,
                    EndBitIndex = 13,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("LowAshEnhanceUniformityB");
                #endregion
            }
        }

        #endregion 

        //SCAN_MODE
        private bool _scanMode;

        #region SCAN_MODE

        /// <summary>
        /// One bit, bit 7 of group 0, shared by all channels: it is sent with RGBType.Fixed and
        /// read back only from register.R. true is sent as 1 and false as 0.
        /// </summary>
        public bool ScanMode
        {
            get { return _scanMode; }
            set
            {
                if (_scanMode == value)
                {
                    return;
                }
                _scanMode = value;
                var noty = new UCPropertyNotifyModel { Index = 0, RGBType = RGBType.Fixed, StartBitIndex = 7, EndBitIndex = 7, Value = value ? 1 : 0 };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("ScanMode");
            }
        }

        #endregion



        //当前档位
        private byte _currentRangeR;
        private byte _currentRangeG;
        private byte _currentRangeB;

        #region 当前档位

        /// <summary>
        /// Current range for red, bits 11..10 of group 3, values 0 to 3, matching the four keys
        /// built by InitCurrentLevelItemSourse. Group 3 also holds ConstantCurrentInflectionPoint
        /// in bits 9..8 and the current gain in bits 6..0, so these fields share one register word
        /// per colour.
        /// </summary>
        public byte CurrentRangeR
        {
            get { return _currentRangeR; }
            set
            {
                // The extra !isEnableLanguage test lets UpdateLanguage assign the same value again
                // and still push it out after the item list has been replaced; outside a language
                // switch an equal value returns here.
                if (_currentRangeR == value && !isEnableLanguage)
                {
                    return;
                }
                _currentRangeR = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 3,
                    RGBType = RGBType.Red,
                    StartBitIndex = 11,
                    EndBitIndex = 10,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CurrentRangeR");
                #endregion
            }
        }

        /// <summary>
        /// Green counterpart of the current range, same group 3 and bits 11..10.
        /// </summary>
        public byte CurrentRangeG
        {
            get { return _currentRangeG; }
            set
            {
                if (_currentRangeG == value && !isEnableLanguage)
                {
                    return;
                }
                _currentRangeG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 3,
                    RGBType = RGBType.Green,
                    StartBitIndex = 11,
                    EndBitIndex = 10,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CurrentRangeG");
                #endregion
            }
        }

        /// <summary>
        /// Blue counterpart of the current range, same group 3 and bits 11..10.
        /// </summary>
        public byte CurrentRangeB
        {
            get { return _currentRangeB; }
            set
            {
                if (_currentRangeB == value && !isEnableLanguage)
                {
                    return;
                }
                _currentRangeB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 3,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 11,
                    EndBitIndex = 10,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CurrentRangeB");
                #endregion
            }
        }

        #endregion

        //恒流拐点电压
        private byte _constantCurrentInflectionPointR;
        private byte _constantCurrentInflectionPointG;
        private byte _constantCurrentInflectionPointB;

        #region 恒流拐点电压

        /// <summary>
        /// Constant-current knee voltage for red, bits 9..8 of group 3. Keys 0 to 3 of
        /// InitConCurrentPointItemSourse label these values 0.50V down to 0.20V.
        /// </summary>
        public byte ConstantCurrentInflectionPointR
        {
            get { return _constantCurrentInflectionPointR; }
            set
            {
                // Also honours isEnableLanguage, because this field is shown through a combo box
                // whose list UpdateLanguage rebuilds.
                if (_constantCurrentInflectionPointR == value && !isEnableLanguage)
                {
                    return;
                }
                _constantCurrentInflectionPointR = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 3,
                    RGBType = RGBType.Red,
                    StartBitIndex = 9,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("ConstantCurrentInflectionPointR");
                #endregion
            }
        }

        public byte ConstantCurrentInflectionPointG
        {
            get { return _constantCurrentInflectionPointG; }
            set
            {
                if (_constantCurrentInflectionPointG == value && !isEnableLanguage)
                {
                    return;
                }
                _constantCurrentInflectionPointG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 3,
                    RGBType = RGBType.Green,
                    StartBitIndex = 9,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("ConstantCurrentInflectionPointG");
                #endregion
            }
        }

        public byte ConstantCurrentInflectionPointB
        {
            get { return _constantCurrentInflectionPointB; }
            set
            {
                if (_constantCurrentInflectionPointB == value && !isEnableLanguage)
                {
                    return;
                }
                _constantCurrentInflectionPointB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 3,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 9,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("ConstantCurrentInflectionPointB");
                #endregion
            }
        }

        #endregion

        //耦合换行消隐等级
        private byte _coupBlankGradeR;
        private byte _coupBlankGradeG;
        private byte _coupBlankGradeB;
        #region 耦合换行消隐等级

        /// <summary>
        /// Coupling line-change blanking grade for red, a five-bit field at bits 8..4 of group 4,
        /// so 0 to 31 fit. WrapBlankGrade occupies bits 3..0 of the same word.
        /// </summary>
        public byte CoupBlankGradeR
        {
            get { return _coupBlankGradeR; }
            set
            {
                // No isEnableLanguage bypass here: this field has no item list, so a language
                // switch never re-sends it.
                if (_coupBlankGradeR == value)
                {
                    return;
                }
                _coupBlankGradeR = value;

                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 4,
                    RGBType = RGBType.Red,
                    StartBitIndex = 8,
                    EndBitIndex = 4,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CoupBlankGradeR");
                #endregion
            }
        }

        public byte CoupBlankGradeG
        {
            get { return _coupBlankGradeG; }
            set
            {
                if (_coupBlankGradeG == value)
                {
                    return;
                }
                _coupBlankGradeG = value;

                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 4,
                    RGBType = RGBType.Green,
                    StartBitIndex = 8,
                    EndBitIndex = 4,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CoupBlankGradeG");
                #endregion
            }
        }

        public byte CoupBlankGradeB
        {
            get { return _coupBlankGradeB; }
            set
            {
                if (_coupBlankGradeB == value)
                {
                    return;
                }
                _coupBlankGradeB = value;

                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 4,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 8,
                    EndBitIndex = 4,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CoupBlankGradeB");
                #endregion
            }
        }
        #endregion

        //换行消隐等级
        private byte _wrapBlankGradeR;
        private byte _wrapBlankGradeG;
        private byte _wrapBlankGradeB;

        #region 换行消隐等级

        /// <summary>
        /// Line-change blanking grade for red, bits 3..0 of group 4, a four-bit field with values 0
        /// to 15.
        /// </summary>
        public byte WrapBlankGradeR
        {
            get { return _wrapBlankGradeR; }
            set
            {
                if (_wrapBlankGradeR == value)
                {
                    return;
                }
                _wrapBlankGradeR = value;
                #region 更新UI还有给父窗口传更新的属性
                // The Convert.ToInt32 used for Value gives the same number for a byte as the (int)
                // cast used by the other setters.
                var noty = new UCPropertyNotifyModel
                {
                    Index = 4,
                    RGBType = RGBType.Red,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = Convert.ToInt32(value)
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("WrapBlankGradeR");
                #endregion
            }
        }

        public byte WrapBlankGradeG
        {
            get { return _wrapBlankGradeG; }
            set
            {
                if (_wrapBlankGradeG == value)
                {
                    return;
                }
                _wrapBlankGradeG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 4,
                    RGBType = RGBType.Green,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = Convert.ToInt32(value)
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("WrapBlankGradeG");
                #endregion
            }
        }

        public byte WrapBlankGradeB
        {
            get { return _wrapBlankGradeB; }
            set
            {
                if (_wrapBlankGradeB == value)
                {
                    return;
                }
                _wrapBlankGradeB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 4,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 3,
                    EndBitIndex = 0,
                    Value = Convert.ToInt32(value)
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("WrapBlankGradeB");
                #endregion
            }
        }

        #endregion 

        //消隐范围
        private byte _blankRangeR;
        private byte _blankRangeG;
        private byte _blankRangeB;


        #region 消隐范围

        /// <summary>
        /// Blanking range for red, bits 3..2 of group 5, whose four values line up with the four
        /// mode entries of InitBlankRangeItemSourse. Group 5 also carries CouplingEliminationMode
        /// at bit 1 and RowChangeEliminationMode at bit 0.
        /// </summary>
        public byte BlankRangeR
        {
            get { return _blankRangeR; }
            set
            {
                if (_blankRangeR == value && !isEnableLanguage)
                {
                    return;
                }
                _blankRangeR = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Red,
                    StartBitIndex = 3,
                    EndBitIndex = 2,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("BlankRangeR");
                #endregion
            }
        }

        public byte BlankRangeG
        {
            get { return _blankRangeG; }
            set
            {
                if (_blankRangeG == value && !isEnableLanguage)
                {
                    return;
                }
                _blankRangeG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Green,
                    StartBitIndex = 3,
                    EndBitIndex = 2,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("BlankRangeG");
                #endregion
            }
        }

        public byte BlankRangeB
        {
            get { return _blankRangeB; }
            set
            {
                if (_blankRangeB == value && !isEnableLanguage)
                {
                    return;
                }
                _blankRangeB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 3,
                    EndBitIndex = 2,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("BlankRangeB");
                #endregion
            }
        }

        #endregion

        //耦合消除模式：
        private byte _couplingEliminationModeR;
        private byte _couplingEliminationModeG;
        private byte _couplingEliminationModeB;

        #region 耦合消除模式

        /// <summary>
        /// Single-bit field at bit 1 of group 5, so only 0 and 1 are meaningful, matching the two
        /// entries of its item list; start and end bit are both 1.
        /// </summary>
        public byte CouplingEliminationModeR
        {
            get { return _couplingEliminationModeR; }
            set
            {
                if (_couplingEliminationModeR == value && !isEnableLanguage)
                {
                    return;
                }
                _couplingEliminationModeR = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Red,
                    StartBitIndex = 1,
                    EndBitIndex = 1,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CouplingEliminationModeR");
                #endregion
            }
        }

        public byte CouplingEliminationModeG
        {
            get { return _couplingEliminationModeG; }
            set
            {
                if (_couplingEliminationModeG == value && !isEnableLanguage)
                {
                    return;
                }
                _couplingEliminationModeG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Green,
                    StartBitIndex = 1,
                    EndBitIndex = 1,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CouplingEliminationModeG");
                #endregion
            }
        }

        public byte CouplingEliminationModeB
        {
            get { return _couplingEliminationModeB; }
            set
            {
                if (_couplingEliminationModeB == value && !isEnableLanguage)
                {
                    return;
                }
                _couplingEliminationModeB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 1,
                    EndBitIndex = 1,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CouplingEliminationModeB");
                #endregion
            }
        }

        #endregion

        //消隔模式
        private byte _rowChangeEliminationModeR;
        private byte _rowChangeEliminationModeG;
        private byte _rowChangeEliminationModeB;

        #region 消隔模式

        /// <summary>
        /// Single-bit field at bit 0 of group 5; like the coupling mode it has a two-entry item
        /// list and follows the isEnableLanguage bypass.
        /// </summary>
        public byte RowChangeEliminationModeR
        {
            get { return _rowChangeEliminationModeR; }
            set
            {
                if (_rowChangeEliminationModeR == value && !isEnableLanguage)
                {
                    return;
                }
                _rowChangeEliminationModeR = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Red,
                    StartBitIndex = 0,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("RowChangeEliminationModeR");
                #endregion
            }
        }

        public byte RowChangeEliminationModeG
        {
            get { return _rowChangeEliminationModeG; }
            set
            {
                if (_rowChangeEliminationModeG == value && !isEnableLanguage)
                {
                    return;
                }
                _rowChangeEliminationModeG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Green,
                    StartBitIndex = 0,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("RowChangeEliminationModeG");
                #endregion
            }
        }

        public byte RowChangeEliminationModeB
        {
            get { return _rowChangeEliminationModeB; }
            set
            {
                if (_rowChangeEliminationModeB == value && !isEnableLanguage)
                {
                    return;
                }
                _rowChangeEliminationModeB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 5,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 0,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("RowChangeEliminationModeB");
                #endregion
            }
        }

        #endregion

        //低灰补偿强度
        private byte _lowGrayCompsentionStrengthR;
        private byte _lowGrayCompsentionStrengthG;
        private byte _lowGrayCompsentionStrengthB;

        #region 低灰补偿强度

        /// <summary>
        /// Low-grey compensation strength for red, a five-bit field at bits 9..5 of group 8 (0 to
        /// 31). CoupOptimizationStrength shares the same word at bits 4..0.
        /// </summary>
        public byte LowGrayCompsentionStrengthR
        {
            get { return _lowGrayCompsentionStrengthR; }
            set
            {
                if (_lowGrayCompsentionStrengthR == value)
                {
                    return;
                }
                _lowGrayCompsentionStrengthR = value;

                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 8,
                    RGBType = RGBType.Red,
                    StartBitIndex = 9,
                    EndBitIndex = 5,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("LowGrayCompsentionStrengthR");
                #endregion
            }
        }

        public byte LowGrayCompsentionStrengthG
        {
            get { return _lowGrayCompsentionStrengthG; }
            set
            {
                if (_lowGrayCompsentionStrengthG == value)
                {
                    return;
                }
                _lowGrayCompsentionStrengthG = value;

                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 8,
                    RGBType = RGBType.Green,
                    StartBitIndex = 9,
                    EndBitIndex = 5,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("LowGrayCompsentionStrengthG");
                #endregion
            }
        }

        public byte LowGrayCompsentionStrengthB
        {
            get { return _lowGrayCompsentionStrengthB; }
            set
            {
                if (_lowGrayCompsentionStrengthB == value)
                {
                    return;
                }
                _lowGrayCompsentionStrengthB = value;

                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 8,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 9,
                    EndBitIndex = 5,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("LowGrayCompsentionStrengthB");
                #endregion
            }
        }

        #endregion

        //耦合优化强度
        private byte _coupOptimizationStrengthR;
        private byte _coupOptimizationStrengthG;
        private byte _coupOptimizationStrengthB;

        #region 耦合优化强度

        /// <summary>
        /// Coupling optimisation strength for red, bits 4..0 of group 8, five bits wide, read from
        /// the same register word as the low-grey strength.
        /// </summary>
        public byte CoupOptimizationStrengthR
        {
            get { return _coupOptimizationStrengthR; }
            set
            {
                if (_coupOptimizationStrengthR == value)
                {
                    return;
                }
                _coupOptimizationStrengthR = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 8,
                    RGBType = RGBType.Red,
                    StartBitIndex = 4,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CoupOptimizationStrengthR");
                #endregion
            }
        }

        public byte CoupOptimizationStrengthG
        {
            get { return _coupOptimizationStrengthG; }
            set
            {
                if (_coupOptimizationStrengthG == value)
                {
                    return;
                }
                _coupOptimizationStrengthG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 8,
                    RGBType = RGBType.Green,
                    StartBitIndex = 4,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CoupOptimizationStrengthG");
                #endregion
            }
        }

        public byte CoupOptimizationStrengthB
        {
            get { return _coupOptimizationStrengthB; }
            set
            {
                if (_coupOptimizationStrengthB == value)
                {
                    return;
                }
                _coupOptimizationStrengthB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 8,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 4,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CoupOptimizationStrengthB");
                #endregion
            }
        }

        #endregion

        //低灰动态补偿时间
        private byte _lowGrayCompsentionTimeR;
        private byte _lowGrayCompsentionTimeG;
        private byte _lowGrayCompsentionTimeB;

        #region 低灰动态补偿时间

        /// <summary>
        /// Low-grey dynamic compensation time for red, a five-bit field at bits 11..7 of group 9,
        /// read by SetUCPropertyValue case 9.
        /// </summary>
        public byte LowGrayCompsentionTimeR
        {
            get { return _lowGrayCompsentionTimeR; }
            set
            {
                if (_lowGrayCompsentionTimeR == value)
                {
                    return;
                }
                _lowGrayCompsentionTimeR = value;

                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 9,
                    RGBType = RGBType.Red,
                    StartBitIndex = 11,
                    EndBitIndex = 7,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("LowGrayCompsentionTimeR");
                #endregion
            }
        }

        public byte LowGrayCompsentionTimeG
        {
            get { return _lowGrayCompsentionTimeG; }
            set
            {
                if (_lowGrayCompsentionTimeG == value)
                {
                    return;
                }
                _lowGrayCompsentionTimeG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 9,
                    RGBType = RGBType.Green,
                    StartBitIndex = 11,
                    EndBitIndex = 7,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("LowGrayCompsentionTimeG");
                #endregion
            }
        }

        public byte LowGrayCompsentionTimeB
        {
            get { return _lowGrayCompsentionTimeB; }
            set
            {
                if (_lowGrayCompsentionTimeB == value)
                {
                    return;
                }
                _lowGrayCompsentionTimeB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 9,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 11,
                    EndBitIndex = 7,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("LowGrayCompsentionTimeB");
                #endregion
            }
        }

        #endregion

        //动态节能
        private bool _dynamicEnergySavingEnR;
        private bool _dynamicEnergySavingEnG;
        private bool _dynamicEnergySavingEnB;

        #region 动态节能

        /// <summary>
        /// This bit is active-low: true is sent as 0 and false as 1 at bit 11 of group 11, and
        /// SetUCPropertyValue maps a 0 bit back to true, so a load followed by an echo keeps the
        /// bit as it was.
        /// </summary>
        public bool DynamicEnergySavingEnR
        {
            get { return _dynamicEnergySavingEnR; }
            set
            {
                if (_dynamicEnergySavingEnR == value)
                {
                    return;
                }
                _dynamicEnergySavingEnR = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 11,
                    RGBType = RGBType.Red,
                    StartBitIndex = 11,
                    EndBitIndex = 11,
                    Value = value ? 0 : 1
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("DynamicEnergySavingEnR");
                #endregion
            }
        }

        public bool DynamicEnergySavingEnG
        {
            get { return _dynamicEnergySavingEnG; }
            set
            {
                if (_dynamicEnergySavingEnG == value)
                {
                    return;
                }
                _dynamicEnergySavingEnG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 11,
                    RGBType = RGBType.Green,
                    StartBitIndex = 11,
                    EndBitIndex = 11,
                    Value = value ? 0 : 1
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("DynamicEnergySavingEnG");
                #endregion
            }
        }

        public bool DynamicEnergySavingEnB
        {
            get { return _dynamicEnergySavingEnB; }
            set
            {
                if (_dynamicEnergySavingEnB == value)
                {
                    return;
                }
                _dynamicEnergySavingEnB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 11,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 11,
                    EndBitIndex = 11,
                    Value = value ? 0 : 1
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("DynamicEnergySavingEnB");
                #endregion
            }
        }

        #endregion

        //耦合优化强度
        private byte _couplingOptimizationR;
        private byte _couplingOptimizationG;
        private byte _couplingOptimizationB;

        #region 耦合优化强度

        /// <summary>
        /// Coupling optimisation for red, a six-bit field at bits 5..0 of group 12, so values 0 to
        /// 63 fit.
        /// </summary>
        public byte CouplingOptimizationR
        {
            get { return _couplingOptimizationR; }
            set
            {
                if (_couplingOptimizationR == value)
                {
                    return;
                }
                _couplingOptimizationR = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 12,
                    RGBType = RGBType.Red,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CouplingOptimizationR");
                #endregion
            }
        }

        public byte CouplingOptimizationG
        {
            get { return _couplingOptimizationG; }
            set
            {
                if (_couplingOptimizationG == value)
                {
                    return;
                }
                _couplingOptimizationG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 12,
                    RGBType = RGBType.Green,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CouplingOptimizationG");
                #endregion
            }
        }

        public byte CouplingOptimizationB
        {
            get { return _couplingOptimizationB; }
            set
            {
                if (_couplingOptimizationB == value)
                {
                    return;
                }
                _couplingOptimizationB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 12,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("CouplingOptimizationB");
                #endregion
            }
        }

        #endregion

        //开路检测电压
        private byte _openCircuitDetectionVoltageR;
        private byte _openCircuitDetectionVoltageG;
        private byte _openCircuitDetectionVoltageB;

        #region 开路检测电压

        /// <summary>
        /// Open-circuit detection voltage for red, bits 9..8 of group 13; it is one of the
        /// combo-box fields UpdateLanguage restores, hence the isEnableLanguage bypass.
        /// </summary>
        public byte OpenCircuitDetectionVoltageR
        {
            get { return _openCircuitDetectionVoltageR; }
            set
            {
                if (_openCircuitDetectionVoltageR == value && !isEnableLanguage)
                {
                    return;
                }
                _openCircuitDetectionVoltageR = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Red,
                    StartBitIndex = 9,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("OpenCircuitDetectionVoltageR");
                #endregion
            }
        }

        public byte OpenCircuitDetectionVoltageG
        {
            get { return _openCircuitDetectionVoltageG; }
            set
            {
                if (_openCircuitDetectionVoltageG == value && !isEnableLanguage)
                {
                    return;
                }
                _openCircuitDetectionVoltageG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Green,
                    StartBitIndex = 9,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("OpenCircuitDetectionVoltageG");
                #endregion
            }
        }

        public byte OpenCircuitDetectionVoltageB
        {
            get { return _openCircuitDetectionVoltageB; }
            set
            {
                if (_openCircuitDetectionVoltageB == value && !isEnableLanguage)
                {
                    return;
                }
                _openCircuitDetectionVoltageB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 9,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("OpenCircuitDetectionVoltageB");
                #endregion
            }
        }

        #endregion

        //坏点检测电流
        private byte _badPixelDetectionCurrentR;
        private byte _badPixelDetectionCurrentG;
        private byte _badPixelDetectionCurrentB;

        #region 坏点检测电流

        /// <summary>
        /// Bad-pixel detection current for red, bits 7..6 of group 13, sharing that word with the
        /// open-circuit voltage above it.
        /// </summary>
        public byte BadPixelDetectionCurrentR
        {
            get { return _badPixelDetectionCurrentR; }
            set
            {
                if (_badPixelDetectionCurrentR == value)
                {
                    return;
                }
                _badPixelDetectionCurrentR = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Red,
                    StartBitIndex = 7,
                    EndBitIndex = 6,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("BadPixelDetectionCurrentR");
                #endregion
            }
        }

        public byte BadPixelDetectionCurrentG
        {
            get { return _badPixelDetectionCurrentG; }
            set
            {
                if (_badPixelDetectionCurrentG == value)
                {
                    return;
                }
                _badPixelDetectionCurrentG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Green,
                    StartBitIndex = 7,
                    EndBitIndex = 6,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("BadPixelDetectionCurrentG");
                #endregion
            }
        }

        public byte BadPixelDetectionCurrentB
        {
            get { return _badPixelDetectionCurrentB; }
            set
            {
                if (_badPixelDetectionCurrentB == value)
                {
                    return;
                }
                _badPixelDetectionCurrentB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 13,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 7,
                    EndBitIndex = 6,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("BadPixelDetectionCurrentB");
                #endregion
            }
        }

        #endregion

        //短路检测电压
        private byte _shortCircuitDetectionVoltageR;
        private byte _shortCircuitDetectionVoltageG;
        private byte _shortCircuitDetectionVoltageB;

        #region 短路检测电压

        /// <summary>
        /// Short-circuit detection voltage for red, a three-bit field at bits 9..7 of group 16, so
        /// values 0 to 7 fit; case 16 of SetUCPropertyValue reads it.
        /// </summary>
        public byte ShortCircuitDetectionVoltageR
        {
            get { return _shortCircuitDetectionVoltageR; }
            set
            {
                if (_shortCircuitDetectionVoltageR == value)
                {
                    return;
                }
                _shortCircuitDetectionVoltageR = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 16,
                    RGBType = RGBType.Red,
                    StartBitIndex = 9,
                    EndBitIndex = 7,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("ShortCircuitDetectionVoltageR");
                #endregion
            }
        }

        public byte ShortCircuitDetectionVoltageG
        {
            get { return _shortCircuitDetectionVoltageG; }
            set
            {
                if (_shortCircuitDetectionVoltageG == value)
                {
                    return;
                }
                _shortCircuitDetectionVoltageG = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 16,
                    RGBType = RGBType.Green,
                    StartBitIndex = 9,
                    EndBitIndex = 7,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("ShortCircuitDetectionVoltageG");
                #endregion
            }
        }

        public byte ShortCircuitDetectionVoltageB
        {
            get { return _shortCircuitDetectionVoltageB; }
            set
            {
                if (_shortCircuitDetectionVoltageB == value)
                {
                    return;
                }
                _shortCircuitDetectionVoltageB = value;
                #region 更新UI还有给父窗口传更新的属性
                var noty = new UCPropertyNotifyModel
                {
                    Index = 16,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 9,
                    EndBitIndex = 7,
                    Value = (int)value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                RaisePropertyChanged("ShortCircuitDetectionVoltageB");
                #endregion
            }
        }

        #endregion

        //勾选[去坏点使能]
        private bool _removeBadPointEn;

        /// <summary>
        /// Bad-point removal enable, bit 15 of group 2 and shared by all channels (RGBType.Fixed).
        /// Setting it only notifies; the hardware is written by OnUnSetConfig through
        /// ChkBoxBadPointRemoveEnCommond, which reads this value.
        /// </summary>
        public bool RemoveBadPointEn
        {
            get { return _removeBadPointEn; }
            set
            {
                if (_removeBadPointEn == value) return;
                _removeBadPointEn = value;
                // The null-conditional Invoke has the same effect as the explicit null checks used
                // by the other setters.
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>
                        { new UCPropertyNotifyModel { Index = 2, RGBType = RGBType.Fixed, StartBitIndex = 15, EndBitIndex = 15, Value = value ? 1 : 0 } });
                RaisePropertyChanged("RemoveBadPointEn");
            }
        }
 
        /// <summary>
        /// 设置芯片电流增益
        /// </summary>
        private ushort _currentGainR;
        private ushort _currentGainG;
        private ushort _currentGainB;

        /// <summary>
        /// 芯片电流增益
        /// </summary>
        public ushort CurrentGainR
        {
            get { return _currentGainR; }
            set
            {
                // The equality guard is what ends the cross-setting when SynAdjustEnable is on:
                // setting R to 50 sets G to 50, whose setter sets R to 50 again and returns here
                // at once, then sets B; each setter therefore runs its body once per new value.
                if (value == _currentGainR) return;
                _currentGainR = value;
                #region 发送数据
                // The gain is a seven-bit field, bits 6..0 of group 3, so values 0 to 127 fit, the
                // same range as the 128-step mapping of CreateDefineCurrentGainStepInfo. The
                // ushort is widened to int for Value.
                var noty = new UCPropertyNotifyModel
                {
                    Index = 3,
                    RGBType = RGBType.Red,
                    StartBitIndex = 6,
                    EndBitIndex = 0,
                    Value = value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                // Besides notifying, the gain is written into bits 6..0 of group 3's Red word of
                // the shared ReceiverCardConstData captured at construction, so that constant data
                // follows the gain even when no UCPropertyNotify handler is set.
                _recieverConstData.ChipRegisterGroups[3].Red = UIntOperation.SetBitsValue(
                     _recieverConstData.ChipRegisterGroups[3].Red, 6, 0, value);
                RaisePropertyChanged("CurrentGainR");
                //芯片电流增益1:1配置功能
                if (SynAdjustEnable)
                {
                    // With 1:1 adjustment on, the other two channels are forced to the same value;
                    // their nested setters notify and write their own colour in turn.
                    CurrentGainG = value;
                    CurrentGainB = value;
                }
                #endregion
            }
        }

        /// <summary>
        /// 芯片电流增益
        /// </summary>
        public ushort CurrentGainG
        {
            get { return _currentGainG; }
            set
            {
                if (value == _currentGainG) return;
                _currentGainG = value;
                #region 发送数据
                var noty = new UCPropertyNotifyModel
                {
                    Index = 3,
                    RGBType = RGBType.Green,
                    StartBitIndex = 6,
                    EndBitIndex = 0,
                    Value = value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                // Green writes its own word of the same group 3, leaving the red and blue words as
                // they are.
                _recieverConstData.ChipRegisterGroups[3].Green = UIntOperation.SetBitsValue(
                     _recieverConstData.ChipRegisterGroups[3].Green, 6, 0, value);
                RaisePropertyChanged("CurrentGainG");
                //芯片电流增益1:1配置功能
                if (SynAdjustEnable)
                {
                    // Same spreading as in CurrentGainR; the nested calls stop on equality as
                    // shown there.
                    CurrentGainR = value;
                    CurrentGainB = value;
                }
                #endregion
            }
        }

        /// <summary>
        /// 芯片电流增益
        /// </summary>
        public ushort CurrentGainB
        {
            get { return _currentGainB; }
            set
            {
                if (value == _currentGainB) return;
                _currentGainB = value;
                #region 发送数据
                var noty = new UCPropertyNotifyModel
                {
                    Index = 3,
                    RGBType = RGBType.Blue,
                    StartBitIndex = 6,
                    EndBitIndex = 0,
                    Value = value
                };
                if (UCPropertyNotify != null) UCPropertyNotify(new List<UCPropertyNotifyModel> { noty });
                // Blue writes its own word of group 3 in the shared constant data.
                _recieverConstData.ChipRegisterGroups[3].Blue = UIntOperation.SetBitsValue(
                     _recieverConstData.ChipRegisterGroups[3].Blue, 6, 0, value);
                RaisePropertyChanged("CurrentGainB");
                //芯片电流增益1:1配置功能
                if (SynAdjustEnable)
                {
                    // Same spreading as in CurrentGainR, so with SynAdjustEnable on the last gain
                    // assigned becomes the gain of all three colours.
                    CurrentGainR = value;
                    CurrentGainG = value;
                }
                #endregion
            }
        }

        private bool _synAdjustEnable;

        /// <summary>
        /// 1:1使能
        /// </summary>
        private bool SynAdjustEnable
        {
            // Private, so only SetGainInfo changes it; its value decides whether each CurrentGain
            // setter copies the new value to the other two channels.
            get { return _synAdjustEnable; }
            set
            {
                if (_synAdjustEnable == value) return;
                _synAdjustEnable = value;
                RaisePropertyChanged("SynAdjustEnable");
            }
        }

        /// <summary>
        /// Read from the CommonConstValue singleton when the view model is built; the CurrentGain
        /// setters write into ChipRegisterGroups[3] of this object, so its group array needs at
        /// least four entries.
        /// </summary>
        private readonly ReceiverCardConstData _recieverConstData = CommonConstValue.Instance.ReceiverCardInstance.ConstData;
        /// <summary>
        /// Helper that carries out the bad-point configuration run by BtnBadPointRemoveCommond.
        /// </summary>
        readonly GetBadPointHelper _getBadPointHelper = new GetBadPointHelper();
        /// <summary>
        /// Receiver card whose FreqVersion decides which frame-rate check RemoveBadPointsSend
        /// applies.
        /// </summary>
        private readonly ReceiverCard _receiverCard = CommonConstValue.Instance.ReceiverCardInstance;

        public UC_CFD635_ND_ExtendViewModel()
        {
            // _gainStepInfo has no initializer, so on a new instance this test always passes and
            // the 128-step gain mapping is built here.
            if (GainStepInfo == null)
            {
                GainStepInfo = CreateDefineCurrentGainStepInfo();
            }
            // Item lists are built before the language handler is attached, so UpdateLanguage
            // always finds them in place.
            InitComboBoxControl();
            // Removing before adding keeps this instance subscribed only once even if the pair
            // runs again; the static SwitchLanguage member keeps the instance reachable until
            // ClearReferences removes the handler.
            ConstValue.SwitchLanguage -= UpdateLanguage;
            ConstValue.SwitchLanguage += UpdateLanguage;
        }

        /// <summary>
        /// Call when the panel is discarded: dropping the notify delegate stops edits from reaching
        /// the parent, and removing the language handler releases this instance from the static
        /// SwitchLanguage member.
        /// </summary>
        public void ClearReferences()
        {
            ListTransfer = null;
            UCPropertyNotify = null;
            ConstValue.SwitchLanguage -= UpdateLanguage;
        }

        /// <summary>
        /// Rebuilds every item list with labels for the new language while keeping the selections.
        /// The values are copied before InitComboBoxControl replaces the lists and written back
        /// afterwards; with isEnableLanguage set, each write goes through even when the value is
        /// unchanged, so all eighteen of these properties raise PropertyChanged and, when a handler
        /// is set, send their notify model again.
        /// </summary>
        public void UpdateLanguage()
        {
            isEnableLanguage = true;
            //先把数值备份下
            byte range_R = this.CurrentRangeR;
            byte range_G = this.CurrentRangeG;
            byte range_B = this.CurrentRangeB;

            byte inflectionPoint_R = this.ConstantCurrentInflectionPointR;
            byte inflectionPoint_G = this.ConstantCurrentInflectionPointG;
            byte inflectionPoint_B = this.ConstantCurrentInflectionPointB;

            byte blankRange_R = this.BlankRangeR;
            byte blankRange_G = this.BlankRangeG;
            byte blankRange_B = this.BlankRangeB;

            byte couplingEliminationMode_R = this.CouplingEliminationModeR;
            byte couplingEliminationMode_G = this.CouplingEliminationModeG;
            byte couplingEliminationMode_B = this.CouplingEliminationModeB;

            byte rowChangeModeR = this.RowChangeEliminationModeR;
            byte rowChangeModeG = this.RowChangeEliminationModeG;
            byte rowChangeModeB = this.RowChangeEliminationModeB;

            byte openCircuitDetectionVoltage_R = this.OpenCircuitDetectionVoltageR;
            byte openCircuitDetectionVoltage_G = this.OpenCircuitDetectionVoltageG;
            byte openCircuitDetectionVoltage_B = this.OpenCircuitDetectionVoltageB;

            // Replaces each ItemSourse collection with a new one; each replacement raises its own
            // property change before the saved values are restored below.
            InitComboBoxControl();
            //从备份数据恢复
            this.CurrentRangeR = range_R;
            this.CurrentRangeG = range_G;
            this.CurrentRangeB = range_B;

            this.ConstantCurrentInflectionPointR = inflectionPoint_R;
            this.ConstantCurrentInflectionPointG = inflectionPoint_G;
            this.ConstantCurrentInflectionPointB = inflectionPoint_B;

            this.BlankRangeR = blankRange_R;
            this.BlankRangeG = blankRange_G;
            this.BlankRangeB = blankRange_B;

            this.CouplingEliminationModeR = couplingEliminationMode_R;
            this.CouplingEliminationModeG = couplingEliminationMode_G;
            this.CouplingEliminationModeB = couplingEliminationMode_B;

            this.RowChangeEliminationModeR = rowChangeModeR;
            this.RowChangeEliminationModeG = rowChangeModeG;
            this.RowChangeEliminationModeB = rowChangeModeB;

            this.OpenCircuitDetectionVoltageR = openCircuitDetectionVoltage_R;
            this.OpenCircuitDetectionVoltageG = openCircuitDetectionVoltage_G;
            this.OpenCircuitDetectionVoltageB = openCircuitDetectionVoltage_B;
            // Reset only after all eighteen writes. Fields without item lists, such as gains,
            // blank grades and strengths, are not touched by this method.
            isEnableLanguage = false;

        }

       

    #region Item资源
        /// <summary>
        /// 初始化当前档位列表下拉框
        /// </summary>
        /// <returns></returns>
        public void InitCurrentLevelItemSourse()
        {
            ObservableCollection<KeyAndValue> boardTypes = new ObservableCollection<KeyAndValue>();
            // Four entries with Key and Value 0 to 3, the range of the two-bit field at bits
            // 11..10. The label is the one-based number followed by the localized unit text, so
            // key 0 shows as 1 plus that text.
            for (int i = 0; i < 4; i++)
            {
                boardTypes.Add(new KeyAndValue
                {
                    Key = i,
                    Value = i,
                    DispalyName = (i + 1).ToString() + ModeBase.GetLangStrEx("档", "chip_Level")
                });
            }
            this.CurrentRange_ItemSourse = boardTypes;
        }
        /// <summary>
        /// 初始化恒流拐点电压
        /// </summary>
        /// <returns></returns>
        public void InitConCurrentPointItemSourse()
        {
            ObservableCollection<KeyAndValue> boardTypes = new ObservableCollection<KeyAndValue>();

            for (int i = 0; i < 4; i++)
            {
                boardTypes.Add(new KeyAndValue
                {
                    Key = i,
                    Value = i,
                    DispalyName = ((5.0f - i) / 10.0f).ToString("F2") + "V"
                });
            }
            this.ConstantCurrentInflectionPoint_ItemSourse = boardTypes;
        }
        /// <summary>
        /// 初始化消隐范围下拉列表
        /// </summary>
        /// <returns></returns>
        public void InitBlankRangeItemSourse()
        {
            ObservableCollection<KeyAndValue> boardTypes = new ObservableCollection<KeyAndValue>();
            // Four mode entries for the two-bit blanking range field, labelled from mode 1 for key
            // 0 to mode 4 for key 3.
            for (int i = 0; i < 4; i++)
            {
                boardTypes.Add(new KeyAndValue
                {
                    Key = i,
                    Value = i,
                    DispalyName = ModeBase.GetLangStrEx("模式", "chip_Mode") + (i + 1).ToString()
                });
            }
            this.BlankRange_ItemSourse = boardTypes;
        }

        /// <summary>
        /// 初始化 耦合消除模式列表
        /// </summary>
        public void InitCouplingEliminationModeItemSourse()
        {
            ObservableCollection<KeyAndValue> boardTypes = new ObservableCollection<KeyAndValue>();
            // Only two entries, matching the one-bit field at bit 1 of group 5.
            for (int i = 0; i < 2; i++)
            {
                boardTypes.Add(new KeyAndValue
                {
                    Key = i,
                    Value = i,
                    DispalyName = ModeBase.GetLangStrEx("模式", "chip_Mode") + (i + 1).ToString()
                });
            }
            this.CouplingEliminationMode_ItemSourse = boardTypes;
        }
        /// <summary>
        /// 初始化消隔模式列表
        /// </summary>
        public void InitRowChangeEliminationModeItemSourse()
        {
            ObservableCollection<KeyAndValue> boardTypes = new ObservableCollection<KeyAndValue>();
            // Two entries for the one-bit field at bit 0 of group 5, labelled the same way as the
            // coupling modes.
            for (int i = 0; i < 2; i++)
            {
                boardTypes.Add(new KeyAndValue
                {
                    Key = i,
                    Value = i,
                    DispalyName = ModeBase.GetLangStrEx("模式", "chip_Mode") + (i + 1).ToString()
                });
            }
            this.RowChangeEliminationMode_ItemSourse = boardTypes;
        }

        /// <summary>
        /// 初始化开路检测电压
        /// </summary>
        public void InitOpenCircuitDetectionVoltageItemSourse()
        {
            ObservableCollection<KeyAndValue> boardTypes = new ObservableCollection<KeyAndValue>();
            // Four entries for the two-bit field at bits 9..8 of group 13, labelled mode 1 to mode
            // 4 rather than by voltage.
            for (int i = 0; i < 4; i++)
            {
                boardTypes.Add(new KeyAndValue
                {
                    Key = i,
                    Value = i,
                    DispalyName = ModeBase.GetLangStrEx("模式", "chip_Mode") + (i + 1).ToString()
                });
            }
            this.OpenCircuitDetectionVoltage_ItemSourse = boardTypes;
        }

        /// <summary>
        /// 初始化 低灰动态补偿时间列表
        /// </summary>
        public void InitLowGrayCompsentionTimeItemSourse()
        { 
            ObservableCollection<KeyAndValue> boardTypes = new ObservableCollection<KeyAndValue>();
            // Four entries, keys 0 to 3, each labelled with the localized mode text and a
            // one-based number.
            for (int i = 0; i < 4; i++)
            {
                boardTypes.Add(new KeyAndValue
                {
                    Key = i,
                    Value = i,
                    DispalyName = ModeBase.GetLangStrEx("模式", "chip_Mode") + (i + 1).ToString()
                });
            }
            this.LowGrayCompsentionTime_ItemSourse = boardTypes;
        }
        /// <summary>
        /// Rebuilds all seven item lists; the constructor and UpdateLanguage call it, and each call
        /// creates new collections with freshly localized labels.
        /// </summary>
        private void InitComboBoxControl()
        {
            InitCurrentLevelItemSourse();
            InitConCurrentPointItemSourse();
            InitBlankRangeItemSourse();
            InitCouplingEliminationModeItemSourse();
            InitRowChangeEliminationModeItemSourse();
            InitOpenCircuitDetectionVoltageItemSourse();
            InitLowGrayCompsentionTimeItemSourse();
        }

        /// <summary>
        /// 发送传新画面上属性值的委托
        /// 1、修改属性值，自动调用
        /// 2、把修改的最后结果发送至调用者
        /// </summary>
        public System.Action<List<UCPropertyNotifyModel>> UCPropertyNotify
        {
            // Set by the owner of the panel. Every field setter passes a one-element list, so a
            // handler receives one field per call, including the calls made while
            // SetUCPropertyValue loads registers and while UpdateLanguage restores values.
            get;
            set;
        }

        /// <summary>
        /// 根据拿到的寄存器来设置该画面到正常工作状态
        /// </summary>
        public void SetUCPropertyValue(Register register)
        {
            //数据合法性检查
            if (RegisterList == null || register == null || register.Index < 1)
                return;

            // register.Index is one-based, so Index 1 selects case 0. The guard above drops Index
            // 0 and below, and it also returns while RegisterList is null, so
            // SetAllRegisterToNormalMode or a direct RegisterList assignment must happen first.
            int index = register.Index - 1;
            // Cases with an empty body leave those groups untouched, and indexes above 17 fall to
            // default and are ignored the same way.
            switch (index)
            {
                case 0: //低灰均匀度增强
                    // Each assignment reads the same bit range its setter reports, so a field that
                    // already holds this value sends nothing, while a changed one is echoed
                    // through UCPropertyNotify.
                    this.LowAshEnhanceUniformityR = (byte)UIntOperation.GetBitsValue(register.R, 15, 13);
                    this.LowAshEnhanceUniformityG = (byte)UIntOperation.GetBitsValue(register.G, 15, 13);
                    this.LowAshEnhanceUniformityB = (byte)UIntOperation.GetBitsValue(register.B, 15, 13);

                    // ScanMode is read from the red word only, matching the RGBType.Fixed notify
                    // its setter sends.
                    this.ScanMode = UIntOperation.GetBitsValue(register.R, 7, 7) == 1;
                    break;
                case 1:
                    break;
                case 2:
                    // Bit 15 of the red word decides the enable, and the result is then copied
                    // into the view model of every panel in ListTransfer. Each entry's UC_Resister
                    // needs a DataContext of this type, or the cast throws InvalidCastException;
                    // an entry that is this same instance returns at once on the equal value.
                    RemoveBadPointEn = UIntOperation.GetBitsValue(register.R, 15, 15) == 0x01;
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            UserControl uc = ListTransfer[i].UC_Resister;
                            UC_CFD635_ND_ExtendViewModel model = (UC_CFD635_ND_ExtendViewModel)uc.DataContext;
                            model.RemoveBadPointEn = RemoveBadPointEn;
                        }
                    }
                    break;
                case 3: //当前档位
                    // Group 3 holds three fields per colour, so one register updates the current
                    // range, the knee voltage and the gain together.
                    this.CurrentRangeR = (byte)UIntOperation.GetBitsValue(register.R, 11, 10);
                    this.CurrentRangeG = (byte)UIntOperation.GetBitsValue(register.G, 11, 10);
                    this.CurrentRangeB = (byte)UIntOperation.GetBitsValue(register.B, 11, 10);

                    this.ConstantCurrentInflectionPointR = (byte)UIntOperation.GetBitsValue(register.R, 9, 8);
                    this.ConstantCurrentInflectionPointG = (byte)UIntOperation.GetBitsValue(register.G, 9, 8);
                    this.ConstantCurrentInflectionPointB = (byte)UIntOperation.GetBitsValue(register.B, 9, 8);

                    //添加芯片增益
                    this.CurrentGainR = (ushort)UIntOperation.GetBitsValue(register.R, 6, 0);
                    this.CurrentGainG = (ushort)UIntOperation.GetBitsValue(register.G, 6, 0);
                    this.CurrentGainB = (ushort)UIntOperation.GetBitsValue(register.B, 6, 0);

                    break;
                case 4://耦合换行消隐等级
                    // Group 4 carries the five-bit coupling blanking grade and, below it, the
                    // four-bit line-change grade of the same word.
                    this.CoupBlankGradeR = (byte)UIntOperation.GetBitsValue(register.R, 8, 4);
                    this.CoupBlankGradeG = (byte)UIntOperation.GetBitsValue(register.G, 8, 4);
                    this.CoupBlankGradeB = (byte)UIntOperation.GetBitsValue(register.B, 8, 4);

                    this.WrapBlankGradeR = (byte)UIntOperation.GetBitsValue(register.R, 3, 0);
                    this.WrapBlankGradeG = (byte)UIntOperation.GetBitsValue(register.G, 3, 0);
                    this.WrapBlankGradeB = (byte)UIntOperation.GetBitsValue(register.B, 3, 0);
                    break;
                case 5://消隐范围
                    // Group 5 packs three fields per colour: blanking range at bits 3..2 and two
                    // single-bit modes at bits 1 and 0.
                    this.BlankRangeR = (byte)UIntOperation.GetBitsValue(register.R, 3, 2);
                    this.BlankRangeG = (byte)UIntOperation.GetBitsValue(register.G, 3, 2);
                    this.BlankRangeB = (byte)UIntOperation.GetBitsValue(register.B, 3, 2);

                    this.CouplingEliminationModeR = (byte)UIntOperation.GetBitsValue(register.R, 1, 1);
                    this.CouplingEliminationModeG = (byte)UIntOperation.GetBitsValue(register.G, 1, 1);
                    this.CouplingEliminationModeB = (byte)UIntOperation.GetBitsValue(register.B, 1, 1);

                    this.RowChangeEliminationModeR = (byte)UIntOperation.GetBitsValue(register.R, 0, 0);
                    this.RowChangeEliminationModeG = (byte)UIntOperation.GetBitsValue(register.G, 0, 0);
                    this.RowChangeEliminationModeB = (byte)UIntOperation.GetBitsValue(register.B, 0, 0);
                    break;
                case 6:// 逐点去坏点使能
                    break;
                case 7:// 逐点去坏点选点
                    break;
                case 8://低灰补偿
                    // Group 8 splits into two five-bit strengths, bits 9..5 and bits 4..0.
                    this.LowGrayCompsentionStrengthR = (byte)UIntOperation.GetBitsValue(register.R, 9, 5);
                    this.LowGrayCompsentionStrengthG = (byte)UIntOperation.GetBitsValue(register.G, 9, 5);
                    this.LowGrayCompsentionStrengthB = (byte)UIntOperation.GetBitsValue(register.B, 9, 5);

                    this.CoupOptimizationStrengthR = (byte)UIntOperation.GetBitsValue(register.R, 4, 0);
                    this.CoupOptimizationStrengthG = (byte)UIntOperation.GetBitsValue(register.G, 4, 0);
                    this.CoupOptimizationStrengthB = (byte)UIntOperation.GetBitsValue(register.B, 4, 0);
                    break;
                case 9://低灰动态补偿时间
                    // Only the compensation time, bits 11..7, is taken from group 9.
                    this.LowGrayCompsentionTimeR = (byte)UIntOperation.GetBitsValue(register.R, 11, 7);
                    this.LowGrayCompsentionTimeG = (byte)UIntOperation.GetBitsValue(register.G, 11, 7);
                    this.LowGrayCompsentionTimeB = (byte)UIntOperation.GetBitsValue(register.B, 11, 7);
                    break;
                case 10:
                    break;
                case 11://动态节能、帧切换等待时间
                    // A 0 bit means enabled, the inverse of the other flags, matching the setter
                    // that sends true as 0.
                    this.DynamicEnergySavingEnR = UIntOperation.GetBitsValue(register.R, 11, 11) == 0;
                    this.DynamicEnergySavingEnG = UIntOperation.GetBitsValue(register.G, 11, 11) == 0;
                    this.DynamicEnergySavingEnB = UIntOperation.GetBitsValue(register.B, 11, 11) == 0;

                    // The frame switching wait time shares group 11 with the energy-saving bit, at
                    // bits 3..0.
                    this.FrameSwitchingWaitingTimeR = (byte)UIntOperation.GetBitsValue(register.R, 3, 0);
                    this.FrameSwitchingWaitingTimeG = (byte)UIntOperation.GetBitsValue(register.G, 3, 0);
                    this.FrameSwitchingWaitingTimeB = (byte)UIntOperation.GetBitsValue(register.B, 3, 0);
                    break;
                case 12:
                    // Group 12 supplies the six-bit coupling optimisation for each colour.
                    this.CouplingOptimizationR = (byte)UIntOperation.GetBitsValue(register.R, 5, 0);
                    this.CouplingOptimizationG = (byte)UIntOperation.GetBitsValue(register.G, 5, 0);
                    this.CouplingOptimizationB = (byte)UIntOperation.GetBitsValue(register.B, 5, 0);
                    break;
                case 13:
                    // Group 13 holds the open-circuit voltage at bits 9..8 and the bad-pixel
                    // current at bits 7..6.
                    this.OpenCircuitDetectionVoltageR = (byte)UIntOperation.GetBitsValue(register.R, 9, 8);
                    this.OpenCircuitDetectionVoltageG = (byte)UIntOperation.GetBitsValue(register.G, 9, 8);
                    this.OpenCircuitDetectionVoltageB = (byte)UIntOperation.GetBitsValue(register.B, 9, 8);

                    this.BadPixelDetectionCurrentR = (byte)UIntOperation.GetBitsValue(register.R, 7, 6);
                    this.BadPixelDetectionCurrentG = (byte)UIntOperation.GetBitsValue(register.G, 7, 6);
                    this.BadPixelDetectionCurrentB = (byte)UIntOperation.GetBitsValue(register.B, 7, 6);
                    break;
                case 14:
                    break;
                case 15:
                    break;
                case 16:
                    // Group 16 supplies the three-bit short-circuit voltage at bits 9..7.
                    this.ShortCircuitDetectionVoltageR = (byte)UIntOperation.GetBitsValue(register.R, 9, 7);
                    this.ShortCircuitDetectionVoltageG = (byte)UIntOperation.GetBitsValue(register.G, 9, 7);
                    this.ShortCircuitDetectionVoltageB = (byte)UIntOperation.GetBitsValue(register.B, 9, 7);
                    break;
                case 17:
                    break;
                default: break;
            }
        }

        /// <summary>
        /// 对画面属性做对应更新
        /// </summary>
        public void SetAllRegisterToNormalMode(List<Register> registers)
        {
            // Fewer than six registers counts as an incomplete set: nothing is stored and no
            // property changes. Otherwise the list becomes RegisterList before the loop, which the
            // guard in SetUCPropertyValue requires; it is stored by reference, so the restore
            // command later edits these same Register objects.
            if (registers == null || registers.Count < 6)
                return;
            this.RegisterList = registers;
            foreach (Register register in registers)
            {
                // Registers are applied in list order, and each one raises notifications only for
                // the fields whose value changed.
                SetUCPropertyValue(register);
            }

        }
        /// <summary>
        /// 发送画面上的控制，来强制更新
        /// </summary>
        public void UpdateDataFromRecvcard()
        {
        }


        /// <summary>
        /// 去坏点使能 勾选事件
        /// </summary>
         private RelayCommand _chkBoxBadPointRemoveEnCommond;
        public RelayCommand ChkBoxBadPointRemoveEnCommond
        {
            get
            {
                if (_chkBoxBadPointRemoveEnCommond == null)
                {
                    // Created on first read and then reused, so every binding to the property gets
                    // the same command object.
                    _chkBoxBadPointRemoveEnCommond = new RelayCommand(() =>
                    {
                        OnUnSetConfig();
                    });
                }
                return _chkBoxBadPointRemoveEnCommond;
            }

        }
        /// <summary>
        /// 去除坏点使能 发送数据 
        /// </summary>
        private void OnUnSetConfig()
        {
            // Without an accessor nothing is sent; a warning is logged and the check box state
            // lives on only in RemoveBadPointEn.
            if (SendScanBoardParameters.Instance.Accessor == null)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "SendScanBoardParameters.Instance.Accessor为空",
                    Content = "Function = 勾选去坏点",
                    ErrLevel = ErrLevel.Warn
                });

                return;
            }

            //首先下发到每颗芯片
            var regGroup = ((ChipAbstract<Chip_CFD635_ND_Capability>)CommonConstValue.Instance.ReceiverCardInstance.ChipList[CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex]).Register;
            // The selected chip model must be a ChipAbstract<Chip_CFD635_ND_Capability>, or the
            // cast above throws. Each register group i goes to its own block 0x2000 apart: group 0
            // to 0x37000000, group 1 to 0x37002000, group 2 to 0x37004000. The results of these
            // sends are not examined, so the packets below go out even if one of them fails.
            for (int i = 0; i < regGroup.Count; i++)
            {
                var registers = regGroup[i].Registers;
                // The group's registers are packed into one byte array by ChipRegisterHelper and
                // sent as the packet body.
                var bytes = ChipRegisterHelper.GetSpecialGroupBytes(registers);
                SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
                {
                    ScanboardAddr = 0x37000000 + ((uint)i) * 0x2000,
                    DataThree = bytes
                });
            }

            // 0x80 when the box is ticked and 0x00 when it is not; the same byte ends each of the
            // six packets below, which differ only in their first four bytes.
            byte enableValue = (byte)(RemoveBadPointEn ? 0x80 : 0x00);
            var datas = new List<byte[]>
            {
                new byte[] { 0x11, 0x00, 0x00, 0x1B, 0x7F, enableValue },
                new byte[] { 0x13, 0x00, 0x00, 0x1B, 0x7F, enableValue },
                new byte[] { 0x15, 0x00, 0x00, 0x1B, 0x7F, enableValue },
                new byte[] { 0x91, 0x0E, 0x20, 0x37, 0x7F, enableValue },
                new byte[] { 0x93, 0x0E, 0x20, 0x37, 0x7F, enableValue },
                new byte[] { 0x95, 0x0E, 0x20, 0x37, 0x7F, enableValue }
            };

            // The packets go out in list order to the same address. The first failure shows the
            // localized failure text in the splash window, blocks the calling thread for 1000 ms,
            // closes the splash and returns, so the later packets and the final byte are skipped.
            foreach (var data in datas)
            {
                var pack = SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
                {
                    ScanboardAddr = 0x010000B5,
                    DataThree = data
                });
                if (pack != PackageResult.Success)
                {
                    Splasher.Status = ModeBase.GetLangStrEx("发送失败，请检查设备连接状态！", "Device_SendFialPleaseLink");
                    Splasher.Show(typeof(WaitWindow));
                    Thread.Sleep(1000);
                    Splasher.Close();
                    return;
                }
            }

            // Reached only when all six packets succeeded: one byte, 0x5A when enabled and 0x54
            // when not. The result of this send is not checked.
            SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
            {
                ScanboardAddr = 0x020001A9,
                DataThree = new byte[] { (byte)(RemoveBadPointEn ? 0x5A : 0x54) }
            });
        }

        /// <summary>
        /// 坏点检测配置
        /// </summary>
        private List<IPackage> listPackage = null;

        private RelayCommand _btnBadPointRemoveCommond;

        /// <summary>
        /// Lazily created like the check box command; running it hands the whole job to the shared
        /// GetBadPointHelper with the result of ChipHelper.GetBadPoint() and a null second
        /// argument.
        /// </summary>
        public RelayCommand BtnBadPointRemoveCommond
        {
            get
            {
                if (_btnBadPointRemoveCommond == null)
                {
                    _btnBadPointRemoveCommond = new RelayCommand(() =>
                        {
                            this._getBadPointHelper.OnButtonSetConfig(ChipHelper.GetBadPoint(), null);
                        });
                }
                return _btnBadPointRemoveCommond;
            }
        }


        /// <summary>
        /// Checks that the current frame rate fits the frequency entry selected on the current chip
        /// before sending a single mode packet. It needs both the accessor and
        /// ConstValue.NowSelectChipCommon; if either is null it returns without any message.
        /// </summary>
        private void RemoveBadPointsSend()
        {
            if (SendScanBoardParameters.Instance.Accessor == null || ChipCommon.ConstValue.NowSelectChipCommon == null)
                return;
            IChipCommon curpCommon = ChipCommon.ConstValue.NowSelectChipCommon;

            // 根据当前帧频值判断所选择的芯片参数
            // 用当前帧频和芯片的可设置帧频来判断；
            // 根据上面判断的结果来找到芯片的可设置帧频的参数。
            double curFrequecy = ConstValue.Instance.CurrentFrame;
            // SelectIndex must be a valid index into FrequencyDefaults, since min, max and fixed
            // value are all read from that entry.
            float curRangeMin = curpCommon.FrequencyDefaults[curpCommon.SelectIndex].RangeValueMin;
            float curRangeMax = curpCommon.FrequencyDefaults[curpCommon.SelectIndex].RangeValueMax;
            float curFixedValue = curpCommon.FrequencyDefaults[curpCommon.SelectIndex].FixedValue;
            // For a variable-frequency card the frame rate must lie within [min, max]: with a
            // range of 60 to 120, a rate of 50 or 121 is rejected and 60 is accepted. For a
            // fixed-frequency card it must equal FixedValue to within 0.000001 after conversion to
            // float. Any other FreqVersion passes the check.
            if ((_receiverCard.FreqVersion == Common.Public.Enums.FreVerionEnum.VerionVariable &&
                (curFrequecy < curRangeMin || curFrequecy > curRangeMax)) ||
            (_receiverCard.FreqVersion == Common.Public.Enums.FreVerionEnum.VerionFixed &&
                Math.Abs((float)curFrequecy - curFixedValue) > 0.000001))
            {
                NovaMessageBox.ShowError(ModeBase.GetLangStrEx("当前帧频与所选帧频不匹配，请重新选择帧频！", "Chip_RemoveFail2"));

                return;
            }

            //先切换到标准模式
            var pack = SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
            {
                   ScanboardAddr = 0x0100009E,
                DataThree = new byte[]{
                  0x02
              }
            });
            // The success or failure message reflects only this one packet to 0x0100009E.
            if (pack != PackageResult.Success)
            {
                NovaMessageBox.ShowError(ModeBase.GetLangStrEx("去除坏点失败", "Chip_RemoveFail"));

                return;
            }
            else
            {
                NovaMessageBox.ShowSuccess(ModeBase.GetLangStrEx("去除坏点成功", "Chip_RemoveSuccess"));

            }
        }

        /// <summary>
        /// 勾选去坏点触发事件
        /// </summary>
        private void CheckBox_Click()
        {
            // Reads the connection mode from the shared SelectedEquipmentManager: None, LINE, ISA
            // and WIFI take the V3 send path, while USB and any other mode send nothing.
            var cn = Singleton.NormalSingleton<BRARARIO.ControllerMode.Equipment.SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode;
            switch (cn)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.None:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.LINE:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.ISA:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.WIFI:
                    SendRemoveCheckBadPointsDataV3();
                    break;

                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                default: break;
            }
        }

        /// <summary>
        /// 去除坏点是否勾选 v3.协议 
        /// </summary>
        private void SendRemoveCheckBadPointsDataV3()
        {
            // Returns silently when the accessor is missing, without the log entry OnUnSetConfig
            // writes.
            if (SendScanBoardParameters.Instance.Accessor == null)
                return;
            //芯片去坏点IC参数设置
            SendBadPointICparam();

            // Sent after SendBadPointICparam whatever that step reported, since that method shows
            // its own message on failure and returns nothing; the result of this byte is not
            // inspected.
            var pack = SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
            {
                  ScanboardAddr = 0x020001A9,
                DataThree = new byte[] {
                   (byte)(RemoveBadPointEn ? 0x5A : 0x54)
                }
            });
        }

        /// <summary>
        /// 发送去坏点IC设置
        /// </summary>
        private void SendBadPointICparam()
        {
            // The list is created on the first call and kept on the instance for later calls.
            if (listPackage == null)
                listPackage = new List<IPackage>();

            //按照寄存器列表发送
            var regGroup = ((ChipAbstract<Chip_CFD635_ND_Capability>)CommonConstValue.Instance.ReceiverCardInstance.ChipList[CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex]).Register;
            // Same per-group addressing as in OnUnSetConfig: group i goes to 0x37000000 + i *
            // 0x2000, with results ignored.
            for (int i = 0; i < regGroup.Count; i++)
            {
                var registers = regGroup[i].Registers;
                var bytes = ChipRegisterHelper.GetSpecialGroupBytes(registers);
                SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
                {
                    ScanboardAddr = 0x37000000 + ((uint)i) * 0x2000,
                    DataThree = bytes
                });
            }

            //每颗芯片

            var pack = SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
            {
                        //device 1
                        ScanboardAddr = 0x010000B5,
                DataThree = new byte[]{
                      0x08, 0x00, 0x00, 0x1B, 0xEF, 0x10
                  }
            });
            //device2
            var pack1 = SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
            {
                        ScanboardAddr = 0x010000B5,
                DataThree = new byte[]{
                      0x0A, 0x00, 0x00, 0x1B, 0xEF, 0x10
                  }
            });
            //device3
            var pack2 = SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
            {
                        ScanboardAddr = 0x010000B5,
                DataThree = new byte[]{
                      0x0C,0x00,0x00,0x1B,0xEF,0x10
                  }
            });

            //device 4
            var pack3 = SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
            {
                        ScanboardAddr = 0x010000B5,
                DataThree = new byte[]{
                     0x88,0x0E,0x20,0x37,0xEF,0x10
                  }
            });

            //device 5
            var pack4 = SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
            {
                        ScanboardAddr = 0x010000B5,
                DataThree = new byte[]{
                      0x8A,0x0E,0x20,0x37,0xEF,0x10
                  }
            });

            //device 6
            var pack5 = SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
            {
                        ScanboardAddr = 0x010000B5,
                DataThree = new byte[]{
                      0x8C,0x0E,0x20,0x37,0xEF,0x10
                  }
            });

            // All six fixed packets are sent before any result is looked at, so one failure does
            // not stop the others; a single combined check then shows the failure splash for about
            // one second. These packets carry no enable value, so they are the same whether the
            // box is ticked or not.
            if (pack != PackageResult.Success || pack1 != PackageResult.Success || pack2 != PackageResult.Success
                || pack3 != PackageResult.Success || pack4 != PackageResult.Success || pack5 != PackageResult.Success
              )
            {
                Splasher.Status = ModeBase.GetLangStrEx("发送失败，请检查设备连接状态！", "Device_SendFialPleaseLink");//"发送失败，请检查设备连接状态";
                Splasher.Show(typeof(WaitWindow));
                Thread.Sleep(1000);
                Splasher.Close();
            }

        }
        #endregion

        private Nova.DMLayer.Object.XxController.GainInfo _gainInfo;
        private Nova.DMLayer.Object.ChipCommonData.CurrentGainStepInfo _gainStepInfo;

        /// <summary>
        /// 设置芯片增益
        /// </summary>
        /// <param name="gainInfo">芯片增益</param>
        public void SetGainInfo(Nova.DMLayer.Object.XxController.GainInfo gainInfo)
        {
            // A null argument leaves every gain and the stored GainInfo as they were.
            if (gainInfo == null)
                return;
            this._gainInfo = gainInfo;
            // SynAdjustEnable is set before the gains because the setters consult it: with it on,
            // each assignment spreads to all channels, so RGain 90, GGain 80 and BGain 70 leave
            // all three at 70; with it off each channel keeps its own value.
            SynAdjustEnable = _gainInfo.IsSynAdjust;
            // The casts to ushort narrow the incoming gains; the register keeps only seven bits, 0
            // to 127.
            CurrentGainR = (ushort)_gainInfo.RGain;
            CurrentGainG = (ushort)_gainInfo.GGain;
            CurrentGainB = (ushort)_gainInfo.BGain;

        }

        /// <summary>
        /// 获取芯片增益
        /// </summary>
        public Nova.DMLayer.Object.XxController.GainInfo GetGainInfo()
        {
            // Created on demand; otherwise the object passed to SetGainInfo is reused, so the
            // caller's GainInfo instance is updated in place and returned.
            if (_gainInfo == null)
                _gainInfo = new Nova.DMLayer.Object.XxController.GainInfo();

            _gainInfo.IsSynAdjust = SynAdjustEnable;
            _gainInfo.RGain = CurrentGainR;
            _gainInfo.GGain = CurrentGainG;
            _gainInfo.BGain = CurrentGainB;
            return _gainInfo;
        }

        public Nova.DMLayer.Object.ChipCommonData.CurrentGainStepInfo GainStepInfo
        {
            get { return _gainStepInfo; }
            set { _gainStepInfo = value; RaisePropertyChanged("GainStepInfo"); }
        }
        /// <summary>
        /// 创建驱动IC增益二值化映射
        /// </summary>
        /// <returns></returns>
        public Nova.DMLayer.Object.ChipCommonData.CurrentGainStepInfo CreateDefineCurrentGainStepInfo()
        {
            Nova.DMLayer.Object.ChipCommonData.CurrentGainStepInfo gainStepInfo = new Nova.DMLayer.Object.ChipCommonData.CurrentGainStepInfo();
            // 128 steps match the seven-bit gain field at bits 6..0 of group 3.
            gainStepInfo.TotalStep = 128;//芯片增益总设置步数
            //2、设置芯片电流增益参数那驱动IC增益映射,一些列的二值化增益所求所得
            for (int i = 0; i < gainStepInfo.TotalStep; i++)
            {
                Nova.DMLayer.Object.ChipCommonData.RegistorGainMapping gainMapping = new Nova.DMLayer.Object.ChipCommonData.RegistorGainMapping();
                gainMapping.RegistorValue = (byte)(i); //芯片寄存器的值                                    
                // Gain rises linearly by 1/160 per step: register 0 gives 33 / 160 = 0.20625,
                // register 95 gives 128 / 160 = 0.8 and register 127 gives 160 / 160 = 1.0.
                gainMapping.CurrentGain = (i + 33) / 160.0f;
                gainStepInfo.GainStepMapping.Add(i, gainMapping);
            }
            return gainStepInfo;
        }

        /// <summary>
        /// Returns the same instance the GainStepInfo property exposes, built in the constructor
        /// unless replaced through that property.
        /// </summary>
        public Nova.DMLayer.Object.ChipCommonData.CurrentGainStepInfo GetGainStepInfo()
        {
            return this._gainStepInfo;
        }

        /// <summary>
        /// 获取芯片默认增益
        /// </summary>
        public Nova.DMLayer.Object.XxController.DefaultGain GetDefaultGain()
        {
            // 95 for each colour; in the step mapping built by CreateDefineCurrentGainStepInfo,
            // register value 95 corresponds to a gain of 0.8.
            return new Nova.DMLayer.Object.XxController.DefaultGain()
            {
                RLevel = 95,
                GLevel = 95,
                BLevel = 95
            };
        }

        #region 恢复默认值

        private RelayCommand _btnDefaultParamCmd;

        public RelayCommand BtnDefaultParamCmd
        {
            get
            {
                if (this._btnDefaultParamCmd == null)
                {
                    // RegisterList is read when the command runs, not when it is created, so it
                    // restores whatever list SetAllRegisterToNormalMode stored last; a null list
                    // is only logged.
                    this._btnDefaultParamCmd = new RelayCommand(() => 
                    {
                        this.SetRegisterDefaultValue(this.RegisterList);
                    });
                }
                return this._btnDefaultParamCmd;
            }
        }

        /// <summary>
        /// 设置寄存器默认值
        /// </summary>
        /// <param name="registers">需要更新寄存器集合</param>
        public void SetRegisterDefaultValue(List<Register> registers)
        {
            // A null or empty list is logged and nothing changes.
            if (registers == null || registers.Count == 0)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "CFD635_ND芯片RegisterList为空",
                    Content = "Function = OnRestoreDefault",
                    ErrLevel = ErrLevel.Default
                });
                return;
            }

            // The default receiver card is chosen from the driver chip type of the first module,
            // so ModuleInfos needs at least one entry; a null result is logged and nothing
            // changes.
            int moduleChipType = CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType;
            var defultRecevCard = FourthChipLoader.GetFourthGenerationReceiverCard(ModuleChipTypeHelpher.Parse(moduleChipType));
            if (defultRecevCard == null)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "CFD635_ND芯片未拿到默认接收卡对象",
                    Content = "Function = SetRegisterDefaultValue",
                    ErrLevel = ErrLevel.Default
                });
                return;
            }
            //获取恢复默认值前是否为校时模式
            byte range = (byte)UIntOperation.GetBitsValue(registers[0].R, 11, 10);
            // These fields, with range just above, come from the red words of registers 0, 1 and 2
            // before the defaults overwrite them, so at least three registers are needed. They are
            // written back after the copy, keeping these settings across the restore.
            byte inflectionPoint = (byte)UIntOperation.GetBitsValue(registers[1].R, 14, 8);
            byte blankRange = (byte)UIntOperation.GetBitsValue(registers[1].R, 7, 0);
            byte couplingEliminationMode = (byte)UIntOperation.GetBitsValue(registers[2].R, 7, 6);
            byte rowChangeMode = (byte)UIntOperation.GetBitsValue(registers[2].R, 5, 0);
            RegValueGroup[] regGroups = defultRecevCard.ConstData.ChipRegisterGroups;
            // Only as many registers as both lists share are overwritten: with 18 registers and 20
            // default groups, 18 are copied, and any registers beyond the default groups keep
            // their values. V takes the default VRed value.
            var lenth = Math.Min(registers.Count, regGroups.Length);
            for (int i = 0; i < lenth; i++)
            {
                registers[i].R = regGroups[i].Red;
                registers[i].G = regGroups[i].Green;
                registers[i].B = regGroups[i].Blue;
                registers[i].V = regGroups[i].VRed;
            }
            //还原校正模式
            WriteRegisterHelper.WriteRegister(registers, RGBType.Fixed, 0, 11, 10, range);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Fixed, 1, 14, 8, inflectionPoint);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Fixed, 1, 7, 0, blankRange);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Fixed, 2, 7, 6, couplingEliminationMode);
            WriteRegisterHelper.WriteRegister(registers, RGBType.Fixed, 2, 5, 0, rowChangeMode);

            // Refreshes every bound property from the restored words. RegisterList is set whenever
            // this runs from BtnDefaultParamCmd, so the guard in SetUCPropertyValue lets each
            // register through, and each changed field is echoed through UCPropertyNotify.
            foreach (var item in registers)
            {
                SetUCPropertyValue(item);
            }
            // The success message is shown once every register has been copied and re-applied.
            NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("恢复默认值成功!", "Chip_RestoreDefaultSuccess"));
        }
        #endregion
    }
}
