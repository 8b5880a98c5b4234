/*
 * A view model for one driver-chip register panel. Each UI property setter passes a callback to
 * SetProperty that writes the value into its register field through
 * RegisterAddressHelper.SaveToRegister and the UCPropertyNotify callback. In the other direction,
 * SetUCPropertyValue decodes one Register, chosen by its Index, back into the properties.
 * SetAllRegisterToNormalMode stores the register list and loads every entry. ResetDefaultRegister
 * overwrites the list with a receiver card's defaults, keeps seven timing values, and reloads the
 * panel. Selected values are pushed to other instances listed in ListTransfer, and the static
 * SwitchLanguage event rebuilds the localised current-level list.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Chip_CFD656A_Pro.SupportFrequency;
using Chip_CFD656A_Pro.Utils;
using ChipCommon.Model;
using Common.Public.Models;
using GalaSoft.MvvmLight.Command;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ChipCommonData;
using Nova.DMLayer.Object.XxController;
using Nova.SampleFrameWork.UI.Wpf;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.PDLayer.Plugins.ChipsLoader;
using ScanBoardAccessor;
using BRARARIO.ControllerMode.Equipment;
using ThirdGenProtocolLib;
using Common.Log;
using Controls.MessageBox;
using LangStrResource;
using Common.Params;
using ChipCommon.Interfaces;

#endregion

namespace Chip_CFD656A_Pro.ExtendUI
{
    public class UC_CFD656A_ExtendViewModel : ChipViewModelBase,IUCPropertyNotify,IChipCurrentGain
    {
        #region 属性通知

        /// <summary>
        /// Callback handed to every SaveToRegister call, so each setter reports its register change
        /// through whatever the host assigns here. JsonIgnore keeps this delegate out of
        /// Newtonsoft.Json serialisation. ClearReferences sets it back to null.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Action<List<UCPropertyNotifyModel>> UCPropertyNotify { get; set; }
        /// <summary>
        /// Backing field for the 64-step gain table that the constructor builds with
        /// CreateDefineCurrentGainStepInfo. GetGainStepInfo returns this same instance.
        /// </summary>
        private CurrentGainStepInfo _currentGainStepInfo;
        public CurrentGainStepInfo GainStepInfo {
            get => _currentGainStepInfo;
            set => SetProperty(ref _currentGainStepInfo, value);
        }

        #endregion

        /// <summary>
        /// The register list the panel reads from and writes to. Its position matters:
        /// ResetDefaultRegister copies defaults by index into it. SetUCPropertyValue does nothing
        /// while this is null, so it must be assigned, as SetAllRegisterToNormalMode does, before
        /// registers are loaded.
        /// </summary>
        public List<Register> RegisterList { get; set; } = new List<Register>();
        /// <summary>
        /// The dropdown collections are filled once by InitData and then only cleared and refilled.
        /// Selections must therefore be found in these lists by Key, not by comparing a KeyAndValue
        /// from elsewhere.
        /// </summary>
        private ObservableCollection<KeyAndValue> _currentLevelList = new ObservableCollection<KeyAndValue>();
        private ObservableCollection<KeyAndValue> _constantCurrentInflectionPointList = new ObservableCollection<KeyAndValue>();
        private ObservableCollection<KeyAndValue> _globalCurrentGainList = new ObservableCollection<KeyAndValue>();
        /// <summary>
        /// The A, B and C open-circuit lists hold equal keys and names but separate KeyAndValue
        /// objects. A selection for one channel must come from that channel's own list.
        /// </summary>
        private ObservableCollection<KeyAndValue> _openCircuitDetectionVoltageListA = new ObservableCollection<KeyAndValue>();
        private ObservableCollection<KeyAndValue> _openCircuitDetectionVoltageListB = new ObservableCollection<KeyAndValue>();
        private ObservableCollection<KeyAndValue> _openCircuitDetectionVoltageListC = new ObservableCollection<KeyAndValue>();

        /// <summary>
        /// InitData runs first because InitCurrentLevel, called at its end, selects an item from
        /// the freshly filled CurrentLevelList. The gain step table does not depend on those lists.
        /// </summary>
        public UC_CFD656A_ExtendViewModel()
        {
            InitData();
            GainStepInfo = CreateDefineCurrentGainStepInfo();


            // Removing before adding leaves exactly one subscription for this instance, even if
            // this code runs again. The static event keeps a reference to this instance until the
            // handler is removed.
            ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
            ConstValue.SwitchLanguage += UpdateSwitchLanguage;
        }

        ~UC_CFD656A_ExtendViewModel()
        {
            RegisterList       = null;
            UCPropertyNotify   = null;
            ListTransfer       = null;
            ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
        }

        /// <summary>
        /// Call this when the panel is discarded. Removing the handler from the static
        /// SwitchLanguage event is what lets the instance become unreachable. A null RegisterList
        /// also turns later SetUCPropertyValue calls into no-ops.
        /// </summary>
        public void ClearReferences()
        {
            RegisterList       = null;
            UCPropertyNotify   = null;
            ListTransfer       = null;
            ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
        }

        #region UI属性

        private ushort _syncDelay;

        public ushort SyncDelay
        {
            get => _syncDelay;
            set => SetProperty(ref _syncDelay, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify, RegisterMapper.SyncDelay, RGBType.Red, value));
        }

        private byte _lowGrayBlance;

        public byte LowGrayBlance
        {
            get => _lowGrayBlance;
            set => SetProperty(ref _lowGrayBlance, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify, RegisterMapper.LowGrayBlance, RGBType.Red, value));
        }

        public bool _enableOddEvenScan;

        public bool EnableOddEvenScan
        {
            get => _enableOddEvenScan;
            set => SetProperty(ref _enableOddEvenScan, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify, RegisterMapper.OddEvenScan, RGBType.Red,
                    value ? 1 : 0));
        }


        /// <summary>
        /// Replacing the whole collection raises a change notification. The current selection is
        /// not re-resolved against the new collection.
        /// </summary>
        public ObservableCollection<KeyAndValue> CurrentLevelList
        {
            get => _currentLevelList;
            set => SetProperty(ref _currentLevelList, value);
        }

        private KeyAndValue _currentLevel;

        /// <summary>
        /// The register receives the selected item's Key, not its display text. A null selection,
        /// such as when no list item matches a loaded value, writes nothing.
        /// </summary>
        public KeyAndValue CurrentLevel
        {
            get => _currentLevel;
            set => SetProperty(ref _currentLevel, value,
                () =>
                {
                    if (_currentLevel != null)
                    {
                        RegisterAddressHelper.SaveToRegister(UCPropertyNotify, RegisterMapper.CurrentLevel, RGBType.Red,
                            _currentLevel.Key);
                    }
                });
        }

        public ObservableCollection<KeyAndValue> ConstantCurrentInflectionPointList
        {
            get => _constantCurrentInflectionPointList;
            set => SetProperty(ref _constantCurrentInflectionPointList, value);
        }

        private KeyAndValue _constantCurrentInflectionPointItem;

        public KeyAndValue ConstantCurrentInflectionPoint
        {
            get => _constantCurrentInflectionPointItem;
            set => SetProperty(ref _constantCurrentInflectionPointItem, value,
                () =>
                {
                    if (_constantCurrentInflectionPointItem != null)
                    {
                        RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                            RegisterMapper.ConstantCurrentInflectionPoint, RGBType.Red,
                            _constantCurrentInflectionPointItem.Key);
                    }
                });
        }

        public ObservableCollection<KeyAndValue> GlobalCurrentGainList
        {
            get => _globalCurrentGainList;
            set => SetProperty(ref _globalCurrentGainList, value);
        }

        private KeyAndValue _globalCurrentGain;

        public KeyAndValue GlobalCurrentGain
        {
            get => _globalCurrentGain;
            set => SetProperty(ref _globalCurrentGain, value,
                () =>
                {
                    if (_globalCurrentGain != null)
                    {
                        RegisterAddressHelper.SaveToRegister(UCPropertyNotify, RegisterMapper.GlobalCurrentGain, RGBType.Red,
                            _globalCurrentGain.Key);
                    }
                });
        }

        private bool _enableBlackScreenEnergySaving;

        public bool EnableBlackScreenEnergySaving
        {
            get => _enableBlackScreenEnergySaving;
            set => SetProperty(ref _enableBlackScreenEnergySaving, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify, RegisterMapper.BlackScreenEnergySaving, RGBType.Red,
                    value ? 1 : 0));
        }

        private bool _enableDynamicEnergySaving;

        public bool EnableDynamicEnergySaving
        {
            get => _enableDynamicEnergySaving;
            set => SetProperty(ref _enableDynamicEnergySaving, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify, RegisterMapper.DynamicEnergySaving, RGBType.Red,
                    value ? 1 : 0));
        }

        private byte _colorDeviationCompensationTime;

        public byte ColorDeviationCompensationTime
        {
            get => _colorDeviationCompensationTime;
            set => SetProperty(ref _colorDeviationCompensationTime, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.ColorDeviationCompensationTime, RGBType.Red, value));
        }


        private byte _rowChangeShadowEliminationLevelA;

        public byte RowChangeShadowEliminationLevelA
        {
            get => _rowChangeShadowEliminationLevelA;
            set => SetProperty(ref _rowChangeShadowEliminationLevelA, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.RowChangeShadowEliminationLevelA, RGBType.Red, value));
        }

        private byte _rowChangeShadowEliminationLevelB;

        public byte RowChangeShadowEliminationLevelB
        {
            get => _rowChangeShadowEliminationLevelB;
            set => SetProperty(ref _rowChangeShadowEliminationLevelB, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.RowChangeShadowEliminationLevelB, RGBType.Red, value));
        }

        private byte _rowChangeShadowEliminationLevelC;

        public byte RowChangeShadowEliminationLevelC
        {
            get => _rowChangeShadowEliminationLevelC;
            set => SetProperty(ref _rowChangeShadowEliminationLevelC, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.RowChangeShadowEliminationLevelC, RGBType.Red, value));
        }

        private byte _couplingShadowEliminationLevelA;

        public byte CouplingShadowEliminationLevelA
        {
            get => _couplingShadowEliminationLevelA;
            set => SetProperty(ref _couplingShadowEliminationLevelA, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.CouplingShadowEliminationLevelA, RGBType.Red, value));
        }

        private byte _couplingShadowEliminationLevelB;

        public byte CouplingShadowEliminationLevelB
        {
            get => _couplingShadowEliminationLevelB;
            set => SetProperty(ref _couplingShadowEliminationLevelB, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.CouplingShadowEliminationLevelB, RGBType.Red, value));
        }

        private byte _couplingShadowEliminationLevelC;

        public byte CouplingShadowEliminationLevelC
        {
            get => _couplingShadowEliminationLevelC;
            set => SetProperty(ref _couplingShadowEliminationLevelC, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.CouplingShadowEliminationLevelC, RGBType.Red, value));
        }

        private byte _couplingOptimizationStrengthA;

        public byte CouplingOptimizationStrengthA
        {
            get => _couplingOptimizationStrengthA;
            set => SetProperty(ref _couplingOptimizationStrengthA, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                RegisterMapper.CouplingOptimizationStrengthA, RGBType.Red, value));
        }

        private byte _couplingOptimizationStrengthB;

        public byte CouplingOptimizationStrengthB
        {
            get => _couplingOptimizationStrengthB;
            set => SetProperty(ref _couplingOptimizationStrengthB, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                RegisterMapper.CouplingOptimizationStrengthB, RGBType.Red, value));
        }

        private byte _couplingOptimizationStrengthC;

        public byte CouplingOptimizationStrengthC
        {
            get => _couplingOptimizationStrengthC;
            set => SetProperty(ref _couplingOptimizationStrengthC, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                RegisterMapper.CouplingOptimizationStrengthC, RGBType.Red, value));
        }

        private byte _lowGrayCompsentionGradeA;

        public byte LowGrayCompsentionGradeA
        {
            get => _lowGrayCompsentionGradeA;
            set => SetProperty(ref _lowGrayCompsentionGradeA, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.LowGrayCompsentionGradeA, RGBType.Red, value));
        }

        private byte _lowGrayCompsentionGradeB;

        public byte LowGrayCompsentionGradeB
        {
            get => _lowGrayCompsentionGradeB;
            set => SetProperty(ref _lowGrayCompsentionGradeB, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.LowGrayCompsentionGradeB, RGBType.Red, value));
        }

        private byte _lowGrayCompsentionGradeC;

        public byte LowGrayCompsentionGradeC
        {
            get => _lowGrayCompsentionGradeC;
            set => SetProperty(ref _lowGrayCompsentionGradeC, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.LowGrayCompsentionGradeC, RGBType.Red, value));
        }

        private byte _pwmStartPointA;

        public byte PWMStartPointA
        {
            get => _pwmStartPointA;
            set => SetProperty(ref _pwmStartPointA, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                RegisterMapper.PWMStartPointA, RGBType.Red, value));
        }

        private byte _pwmStartPointB;

        public byte PWMStartPointB
        {
            get => _pwmStartPointB;
            set => SetProperty(ref _pwmStartPointB, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                RegisterMapper.PWMStartPointB, RGBType.Red, value));
        }

        private byte _pwmStartPointC;

        public byte PWMStartPointC
        {
            get => _pwmStartPointC;
            set => SetProperty(ref _pwmStartPointC, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                RegisterMapper.PWMStartPointC, RGBType.Red, value));
        }

        private ushort _currentGainA;

        public ushort CurrentGainA
        {
            get => _currentGainA;
            set
            {
                bool changed = SetProperty(ref _currentGainA, value,
                    () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.CurrentGainA, RGBType.Red, value));

                // With synchronous adjustment on, setting one gain also sets the other two. The
                // recursion ends because a gain whose value is unchanged sets no sibling.
                if (changed && SynAdjustEnable)
                {
                    CurrentGainB = value;
                    CurrentGainC = value;
                }
            }
        }

        private ushort _currentGainB;

        public ushort CurrentGainB
        {
            get => _currentGainB;
            set
            {
                bool changed = SetProperty(ref _currentGainB, value,
                    () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.CurrentGainB, RGBType.Red, value));
                if (changed && SynAdjustEnable)
                {
                    CurrentGainA = value;
                    CurrentGainC = value;
                }
            }
        }

        private ushort _currentGainC;

        public ushort CurrentGainC
        {
            get => _currentGainC;
            set
            {
                bool changed = SetProperty(ref _currentGainC, value,
                    () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                    RegisterMapper.CurrentGainC, RGBType.Red, value));
                if (changed && SynAdjustEnable)
                {
                    CurrentGainA = value;
                    CurrentGainB = value;
                }
            }
        }

        private bool _synAdjustEnable;

        /// <summary>
        /// Unlike the other settings, this flag is stored in the V channel of its register, and
        /// SetUCPropertyValue reads it back from V. Its value decides whether CurrentGainA, B and C
        /// copy each other.
        /// </summary>
        public bool SynAdjustEnable
        {
            get => _synAdjustEnable;
            set => SetProperty(ref _synAdjustEnable, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify, RegisterMapper.SynAdjustEnable, RGBType.V,
                    value ? 1 : 0));
        }

        private bool _enableRemoveBadPoint;

        /// <summary>
        /// Besides the register write, this setter triggers PrepareRemoveBadPoint, which sends data
        /// to the scan board. Loading this value in SetUCPropertyValue or syncing it across frames
        /// goes through the same setter.
        /// </summary>
        public bool EnableRemoveBadPoint
        {
            get => _enableRemoveBadPoint;
            set => SetProperty(ref _enableRemoveBadPoint, value,
                () =>
                {
                    RegisterAddressHelper.SaveToRegister(UCPropertyNotify, RegisterMapper.EnableRemoveBadPoint, RGBType.Red,
                        value ? 1 : 0);

                    // The register write above comes first. PrepareRemoveBadPoint then sends the
                    // selected chip's current register groups followed by a mode byte chosen from
                    // EnableRemoveBadPoint.
                    PrepareRemoveBadPoint();
                });
        }

        private byte _detectCurrentSetting;

        public byte DetectCurrentSetting
        {
            get => _detectCurrentSetting;
            set => SetProperty(ref _detectCurrentSetting, value,
                () => RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                RegisterMapper.DetectCurrentSetting, RGBType.Red, value));
        }

        public ObservableCollection<KeyAndValue> OpenCircuitDetectionVoltageListA
        {
            get => _openCircuitDetectionVoltageListA;
            set => SetProperty(ref _openCircuitDetectionVoltageListA, value);
        }

        public ObservableCollection<KeyAndValue> OpenCircuitDetectionVoltageListB
        {
            get => _openCircuitDetectionVoltageListB;
            set => SetProperty(ref _openCircuitDetectionVoltageListB, value);
        }

        public ObservableCollection<KeyAndValue> OpenCircuitDetectionVoltageListC
        {
            get => _openCircuitDetectionVoltageListC;
            set => SetProperty(ref _openCircuitDetectionVoltageListC, value);
        }

        private KeyAndValue _openCircuitDetectionVoltageA;

        public KeyAndValue OpenCircuitDetectionVoltageA
        {
            get => _openCircuitDetectionVoltageA;
            set => SetProperty(ref _openCircuitDetectionVoltageA, value,
                () =>
                {
                    if (_openCircuitDetectionVoltageA != null)
                    {
                        RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                            RegisterMapper.OpenCircuitDetectionVoltageA, RGBType.Red,
                            _openCircuitDetectionVoltageA.Key);
                    }
                });
        }

        private KeyAndValue _openCircuitDetectionVoltageB;

        public KeyAndValue OpenCircuitDetectionVoltageB
        {
            get => _openCircuitDetectionVoltageB;
            set => SetProperty(ref _openCircuitDetectionVoltageB, value,
                () =>
                {
                    if (_openCircuitDetectionVoltageB != null)
                    {
                        RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                            RegisterMapper.OpenCircuitDetectionVoltageB, RGBType.Red,
                            _openCircuitDetectionVoltageB.Key);
                    }
                });
        }

        private KeyAndValue _openCircuitDetectionVoltageC;

        public KeyAndValue OpenCircuitDetectionVoltageC
        {
            get => _openCircuitDetectionVoltageC;
            set => SetProperty(ref _openCircuitDetectionVoltageC, value,
                () =>
                {
                    if (_openCircuitDetectionVoltageC != null)
                    {
                        RegisterAddressHelper.SaveToRegister(UCPropertyNotify,
                            RegisterMapper.OpenCircuitDetectionVoltageC, RGBType.Red,
                            _openCircuitDetectionVoltageC.Key);
                    }
                });
        }

        private RelayCommand _removeBadPointCmd;

        /// <summary>
        /// The command is created on first access and cached in the field, so bindings always get
        /// the same instance.
        /// </summary>
        public RelayCommand RemoveBadPointCmd =>
            _removeBadPointCmd ?? (_removeBadPointCmd = new RelayCommand(() => BadPointHelper.RemoveBadPoint()));

        private RelayCommand _resetDefaultRegisterCmd;

        public RelayCommand ResetDefaultRegisterCmd
        {
            get
            {
                return _resetDefaultRegisterCmd ?? (_resetDefaultRegisterCmd = new RelayCommand(() =>
                {
                    ResetDefaultRegister(RegisterList);
                }));
            }
        }

        //恢复默认值
        public void ResetDefaultRegister(List<Register> registers)
        {
            // A null or empty list is logged and the method returns without a message box, so the
            // panel keeps its current values.
            if (registers == null || registers.Count == 0)
            {
                //这里没有使用LangStrResource.ModeBase.GetLangStrEx("CFD656A芯片RegisterList为空", "Chip_Register_ResetDefaultsFailed")，是因为存在调用的线程不是界面线程，会抛异常错误，这个转换未处理
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "CFD656A芯片RegisterList为空",
                    Content = $"Function = OnBtnDefaultParamCmd",
                    ErrLevel = ErrLevel.Error
                });
                return;
            }
            // These seven registers are read from the current list before the defaults overwrite
            // it. They are written back afterwards, so they survive the reset. DclkDuty is read
            // from and written to the V channel. The others are read from Red and written to All;
            // for example, the current ScanCount value in Red is copied to every colour channel
            // after the reset.
            var registerValueSet = new[]
            {
                RegisterMapper.ScanCount,
                RegisterMapper.RowDisplayPeriod,
                RegisterMapper.LowGrayRefreshOpt,
                RegisterMapper.N,
                RegisterMapper.DclkDuty,
                RegisterMapper.M,
                RegisterMapper.GrayScaleEnhance
            }.Select(item =>
            {
                var color = item == RegisterMapper.DclkDuty ? RGBType.V : RGBType.All;
                var desColor = color == RGBType.V ? RGBType.V : RGBType.Red;

                return new
                {
                    Register = item,
                    RGBType = color,
                    Value = RegisterAddressHelper.GetRegisterValue(registers, item, desColor),
                };
            }).ToArray();
            // The default receiver card is chosen by the driver chip type of the first module.
            // ModuleInfos must therefore hold at least one entry, or indexing it throws.
            var chipType = CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType;
            var receiverCard = FourthChipLoader.GetFourthGenerationReceiverCard(ModuleChipTypeHelpher.Parse(chipType));
            if (receiverCard == null)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "CFD656A芯片未拿到默认接收卡对象",
                    Content = $"Function = OnBtnDefaultParamCmd",
                    ErrLevel = ErrLevel.Error
                });
                return;
            }

            var values = receiverCard.ConstData.ChipRegisterGroups;
            // Defaults are copied by position, up to the shorter of the two lengths. With 20
            // default groups and 17 registers, all 17 are overwritten. With 15 default groups and
            // 17 registers, the last two registers keep their values.
            var length = Math.Min(values.Length, registers.Count);
            for (int i = 0; i < length; i++)
            {
                registers[i].R = values[i].Red;
                registers[i].G = values[i].Green;
                registers[i].B = values[i].Blue;
                registers[i].V = values[i].VRed;
            }

            // Writing the saved values back after the bulk copy is what restores them. Swapping
            // these two loops would let the defaults win.
            foreach (var item in registerValueSet)
            {
                RegisterAddressHelper.SaveRegisterValue(registers, item.Register, item.RGBType, (uint) item.Value);
            }

            // Reloading each register pushes the new values into the bound properties. Their
            // setters then save each value again through UCPropertyNotify.
            foreach (var register in registers)
            {
                SetUCPropertyValue(register);
            }
            NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("恢复默认值成功!", "Chip_RestoreDefaultSuccess"));
        }

        public void UpdateDataFromRecvcard()
        {
        }

        /// <summary>
        /// Decodes one register into the properties it holds. A null register, an Index below 1, or
        /// a null RegisterList is ignored. Only this register is wrapped in temp, so
        /// GetRegisterValue sees just this entry. The switch value is Index minus 1: Index 1 maps
        /// to SyncDelay, and Index 5 maps to case 4 with five fields. Indexes 4 and 8, and any
        /// above 17, set nothing.
        /// </summary>
        public void SetUCPropertyValue(Register register)
        {
            if (register is not {Index: >= 1} || RegisterList == null)
            {
                return;
            }
            var temp = new List<Register>() {register};

            // 寄存器位置:显示UI界面位置
            switch (register.Index - 1)
            {
                case 0:
                    SyncDelay = (ushort) RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.SyncDelay,
                        RGBType.Red);
                    break;
                case 1:
                    LowGrayBlance = (byte) RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.LowGrayBlance,
                        RGBType.Red);
                    break;
                case 2:
                    EnableOddEvenScan =
                        RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.OddEvenScan, RGBType.Red) == 1;
                    break;
                case 4:
                    // Dropdown properties are found by matching the decoded value against Key. If
                    // no item matches, FirstOrDefault gives null and the setter writes nothing
                    // back.
                    CurrentLevel =
                        CurrentLevelList.FirstOrDefault(item => item.Key == (byte) RegisterAddressHelper.GetRegisterValue(
                            temp,
                            RegisterMapper.CurrentLevel, RGBType.Red));
                    ConstantCurrentInflectionPoint =
                        ConstantCurrentInflectionPointList.FirstOrDefault(item =>
                            item.Key == (byte) RegisterAddressHelper.GetRegisterValue(
                                temp, RegisterMapper.ConstantCurrentInflectionPoint, RGBType.Red));
                    GlobalCurrentGain =
                        GlobalCurrentGainList.FirstOrDefault(item => item.Key == (byte) RegisterAddressHelper.GetRegisterValue(
                            temp, RegisterMapper.GlobalCurrentGain, RGBType.Red));
                    DetectCurrentSetting =
                        (byte) RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.DetectCurrentSetting,
                            RGBType.Red);
                    EnableRemoveBadPoint =
                        RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.EnableRemoveBadPoint, RGBType.Red) == 1;
                    // 同步给轮廓列表中的其它实例
                    SyncPropertyToAllFrame(nameof(DetectCurrentSetting), DetectCurrentSetting);
                    SyncPropertyToAllFrame(nameof(EnableRemoveBadPoint), EnableRemoveBadPoint);
                    break;
                case 5:
                    EnableBlackScreenEnergySaving =
                        RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.BlackScreenEnergySaving, RGBType.Red) ==
                        1;
                    EnableDynamicEnergySaving =
                        RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.DynamicEnergySaving, RGBType.Red) == 1;
                    break;
                case 6:
                    ColorDeviationCompensationTime = (byte) RegisterAddressHelper.GetRegisterValue(temp,
                        RegisterMapper.ColorDeviationCompensationTime, RGBType.Red);
                    break;
                case 8:
                    // CurrentGainA is set before SynAdjustEnable is read. If synchronous
                    // adjustment is already on from an earlier load, this also sets B and C. The
                    // later Index 10 and 11 registers then set B and C again, and each of those
                    // changes spreads to the other gains in turn.
                    CurrentGainA = (ushort) RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.CurrentGainA,
                        RGBType.Red);
                    SynAdjustEnable =
                        RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.SynAdjustEnable, RGBType.V) ==
                        1;
                    break;
                case 9:
                    CurrentGainB = (ushort) RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.CurrentGainB,
                        RGBType.Red);
                    break;
                case 10:
                    CurrentGainC = (ushort) RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.CurrentGainC,
                        RGBType.Red);
                    break;
                case 11:
                    OpenCircuitDetectionVoltageA =
                        OpenCircuitDetectionVoltageListA.FirstOrDefault(item => item.Key == (byte) RegisterAddressHelper
                            .GetRegisterValue(
                                temp, RegisterMapper.OpenCircuitDetectionVoltageA, RGBType.Red));
                    RowChangeShadowEliminationLevelA =
                        (byte) RegisterAddressHelper.GetRegisterValue(temp,
                            RegisterMapper.RowChangeShadowEliminationLevelA,
                            RGBType.Red);
                    CouplingShadowEliminationLevelA = (byte) RegisterAddressHelper.GetRegisterValue(temp,
                        RegisterMapper.CouplingShadowEliminationLevelA,
                        RGBType.Red);
                    // Each open-circuit selection is sent to the other panels.
                    // SyncPropertyToAllFrame maps it to the matching item in each target's own
                    // list.
                    SyncPropertyToAllFrame(nameof(OpenCircuitDetectionVoltageA), OpenCircuitDetectionVoltageA);
                    break;
                case 12:
                    OpenCircuitDetectionVoltageB =
                        OpenCircuitDetectionVoltageListB.FirstOrDefault(item => item.Key == (byte) RegisterAddressHelper
                            .GetRegisterValue(
                                temp, RegisterMapper.OpenCircuitDetectionVoltageB, RGBType.Red));
                    RowChangeShadowEliminationLevelB = (byte) RegisterAddressHelper.GetRegisterValue(temp,
                        RegisterMapper.RowChangeShadowEliminationLevelB,
                        RGBType.Red);
                    CouplingShadowEliminationLevelB = (byte) RegisterAddressHelper.GetRegisterValue(temp,
                        RegisterMapper.CouplingShadowEliminationLevelB,
                        RGBType.Red);
                    SyncPropertyToAllFrame(nameof(OpenCircuitDetectionVoltageB), OpenCircuitDetectionVoltageB);
                    break;
                case 13:
                    OpenCircuitDetectionVoltageC =
                        OpenCircuitDetectionVoltageListC.FirstOrDefault(item => item.Key == (byte) RegisterAddressHelper
                            .GetRegisterValue(
                                temp, RegisterMapper.OpenCircuitDetectionVoltageC, RGBType.Red));
                    RowChangeShadowEliminationLevelC = (byte) RegisterAddressHelper.GetRegisterValue(temp,
                        RegisterMapper.RowChangeShadowEliminationLevelC,
                        RGBType.Red);
                    CouplingShadowEliminationLevelC = (byte) RegisterAddressHelper.GetRegisterValue(temp,
                        RegisterMapper.CouplingShadowEliminationLevelC,
                        RGBType.Red);
                    SyncPropertyToAllFrame(nameof(OpenCircuitDetectionVoltageC), OpenCircuitDetectionVoltageC);
                    break;
                case 14:
                    CouplingOptimizationStrengthA =
                        (byte) RegisterAddressHelper.GetRegisterValue(temp,
                            RegisterMapper.CouplingOptimizationStrengthA, RGBType.Red);
                    LowGrayCompsentionGradeA = (byte) RegisterAddressHelper.GetRegisterValue(temp,
                        RegisterMapper.LowGrayCompsentionGradeA,
                        RGBType.Red);
                    PWMStartPointA =
                        (byte) RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.PWMStartPointA, RGBType.Red);
                    break;
                case 15:
                    CouplingOptimizationStrengthB =
                        (byte) RegisterAddressHelper.GetRegisterValue(temp,
                            RegisterMapper.CouplingOptimizationStrengthB, RGBType.Red);
                    LowGrayCompsentionGradeB = (byte) RegisterAddressHelper.GetRegisterValue(temp,
                        RegisterMapper.LowGrayCompsentionGradeB,
                        RGBType.Red);
                    PWMStartPointB =
                        (byte) RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.PWMStartPointB, RGBType.Red);
                    break;
                case 16:
                    CouplingOptimizationStrengthC =
                        (byte) RegisterAddressHelper.GetRegisterValue(temp,
                            RegisterMapper.CouplingOptimizationStrengthC, RGBType.Red);
                    LowGrayCompsentionGradeC = (byte) RegisterAddressHelper.GetRegisterValue(temp,
                        RegisterMapper.LowGrayCompsentionGradeC,
                        RGBType.Red);
                    PWMStartPointC =
                        (byte) RegisterAddressHelper.GetRegisterValue(temp, RegisterMapper.PWMStartPointC, RGBType.Red);
                    break;
            }
        }

        /// <summary>
        /// Stores the list before the loop because SetUCPropertyValue returns at once while
        /// RegisterList is null. Registers are then decoded in list order. An empty or null list
        /// changes nothing, including RegisterList.
        /// </summary>
        public void SetAllRegisterToNormalMode(List<Register> registers)
        {
            if (registers == null || registers.Count <= 0)
            {
                return;
            }

            RegisterList = registers;
            foreach (var register in registers)
            {
                SetUCPropertyValue(register);
            }
        }

        private GainInfo _gainInfo;

        /// <summary>
        /// SynAdjustEnable is applied before the gains. With it on, each gain setter overwrites the
        /// other two, so the last value set wins. For example, with IsSynAdjust true and RGain 10,
        /// GGain 20, BGain 30, all three gains end at 30. A null argument leaves everything
        /// unchanged.
        /// </summary>
        public void SetGainInfo(GainInfo gainInfo)
        {
            if (gainInfo == null)
            {
                return;
            }

            _gainInfo = gainInfo;
            SynAdjustEnable = _gainInfo.IsSynAdjust;
            CurrentGainA = (ushort) _gainInfo.RGain;
            CurrentGainB = (ushort) _gainInfo.GGain;
            CurrentGainC = (ushort) _gainInfo.BGain;
        }

        /// <summary>
        /// Returns the same GainInfo object on every call, refreshed from the current properties. A
        /// new one is created only when none has been set or read before. Callers holding an
        /// earlier result see it change.
        /// </summary>
        public GainInfo GetGainInfo()
        {
            if (_gainInfo == null)
            {
                _gainInfo = new GainInfo();
            }

            _gainInfo.IsSynAdjust = SynAdjustEnable;
            _gainInfo.RGain = CurrentGainA;
            _gainInfo.GGain = CurrentGainB;
            _gainInfo.BGain = CurrentGainC;
            return _gainInfo;
        }

        #endregion

        #region 大小屏界面同步

        //大小屏界面同步
        public List<RegisterModel> ListTransfer { get; set; }

        #endregion

        /// <summary>
        /// Only the current-level names are localised, so only that list is rebuilt when the
        /// language changes.
        /// </summary>
        private void UpdateSwitchLanguage() =>
            //重新生成下拉列表
            InitCurrentLevel();

        /// <summary>
        /// Clear comes before each fill, so repeated calls do not duplicate items.
        /// GlobalCurrentGain keys 0 to 15 are shown one higher, so key 3 displays as 4.
        /// </summary>
        private void InitData()
        {
            GlobalCurrentGainList.Clear();
            for (int i = 0; i < 16; i++)
            {
                GlobalCurrentGainList.Add(new KeyAndValue
                {
                    Key = i,
                    Value = i.ToString(),
                    DispalyName = string.Format("{0}", i + 1)
                });
            }

            ConstantCurrentInflectionPointList.Clear();
            // Keys 0 to 3 are listed with decreasing voltage labels. The register value is the
            // key, so key 0 is shown as 0.5V and key 3 as 0.2V.
            ConstantCurrentInflectionPointList.Add(new KeyAndValue
            {
                Key = 0,
                Value = "0",
                DispalyName = "0.5V"
            });
            ConstantCurrentInflectionPointList.Add(new KeyAndValue
            {
                Key = 1,
                Value = "1",
                DispalyName = "0.4V"
            });
            ConstantCurrentInflectionPointList.Add(new KeyAndValue
            {
                Key = 2,
                Value = "2",
                DispalyName = "0.3V"
            });
            ConstantCurrentInflectionPointList.Add(new KeyAndValue
            {
                Key = 3,
                Value = "3",
                DispalyName = "0.2V"
            });
            var openCircuitDetectionVoltages = new[] { "0.2V", "0.6V", "1.0V", "1.6V" };
            OpenCircuitDetectionVoltageListA.Clear();
            OpenCircuitDetectionVoltageListB.Clear();
            OpenCircuitDetectionVoltageListC.Clear();
            // One loop fills all three channel lists with new objects for each key. Keys 0 to 3
            // follow the order of the label array.
            for (int i = 0; i < openCircuitDetectionVoltages.Length; i++)
            {
                OpenCircuitDetectionVoltageListA.Add(new KeyAndValue
                {
                    Key = i,
                    Value = i.ToString(),
                    DispalyName = openCircuitDetectionVoltages[i]
                });
                OpenCircuitDetectionVoltageListB.Add(new KeyAndValue
                {
                    Key = i,
                    Value = i.ToString(),
                    DispalyName = openCircuitDetectionVoltages[i]
                });
                OpenCircuitDetectionVoltageListC.Add(new KeyAndValue
                {
                    Key = i,
                    Value = i.ToString(),
                    DispalyName = openCircuitDetectionVoltages[i]
                });
            }
            // InitCurrentLevel comes last. It both fills and selects the current-level list, which
            // is the part that also has to run again on a language switch.
            InitCurrentLevel();
        }

        /// <summary>
        /// 所有界面当前等级统一刷新
        /// </summary>
        private void InitCurrentLevel()
        {
            // The selected key is saved before Clear empties the list. The replacement item with
            // the same key can then be selected. On the first call nothing is selected, so key 0
            // is chosen.
            int currentLevelKey = CurrentLevel == null ? 0 : CurrentLevel.Key;
            CurrentLevelList.Clear();
            CurrentLevelList.Add(new KeyAndValue
            {
                Key = 0,
                Value = "0",
                DispalyName = LangStrResource.ModeBase.GetLangStrEx("小", "chip_Small")
            });
            CurrentLevelList.Add(new KeyAndValue
            {
                Key = 1,
                Value = "1",
                DispalyName = LangStrResource.ModeBase.GetLangStrEx("大", "chip_Big")
            });
            //方向变化后重新更新下选中的Item,因为相同的对象不会更新
            CurrentLevel = CurrentLevelList.FirstOrDefault(item => item.Key == currentLevelKey);
        }

        #region 坏点屏蔽

        /// <summary>
        /// Returns quietly if no scan board accessor or chip list is available. Otherwise the chip
        /// at SelectChipModelIndex must be a ChipAbstract of Chip_CFD656A_Capability; any other
        /// type makes the cast throw.
        /// </summary>
        private void PrepareRemoveBadPoint()
        {
            if (SendScanBoardParameters.Instance.Accessor == null || CommonConstValue.Instance.ReceiverCardInstance.ChipList == null){
                return;
            }
            var currentRegisters = ((ChipAbstract<Chip_CFD656A_Capability>)CommonConstValue.Instance.ReceiverCardInstance.ChipList[CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex])
                .Register;

            // Each register group is sent to its own block, spaced 8192 bytes apart from the base
            // address. Group 2, for example, goes to 0x37000400 plus 16384, which is 0x37004400.
            // Groups are sent in list order before the mode byte.
            for (var i = 0; i < currentRegisters.Count; i++)
            {
                var registerBuffers = PackageBuilder.ConvertRegistersByRgbCode(currentRegisters[i].Registers);
                SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
                {
                    ScanboardAddr = 0x37000400 + (uint) i * 8192,
                    DataThree = registerBuffers
                });
            }

            // A single byte is sent after all register blocks: 90 when bad-point removal is on, 84
            // when it is off.
            SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3
            {
                ScanboardAddr = 0x20001A9,
                DataThree = new[] {(byte) (EnableRemoveBadPoint ? 90 : 84)}
            });
        }
        
        #endregion

        /// <summary>
        /// Builds a 64-step table in which key i maps to register value i plus 1 and a gain of (i
        /// plus 1) divided by 64. Key 31 gives register 32 and gain 0.5, and key 63 gives register
        /// 64 and gain 1.0. The 64f divisor makes the division floating point.
        /// </summary>
        public CurrentGainStepInfo CreateDefineCurrentGainStepInfo()
        {
            var stepInfo = new CurrentGainStepInfo();
            stepInfo.TotalStep = 64;
            for (int i = 0; i < 64; i++)
            {
                var mapping = new RegistorGainMapping
                {
                    RegistorValue = i + 1,
                    CurrentGain = (i + 1) / 64f
                };
                stepInfo.GainStepMapping.Add(i, mapping);
            }

            return stepInfo;
        }

        #region 大小屏界面同步

        /// <summary>
        /// 新加一个控件,如果需要大小屏同步就进行
        /// 1:私有属性添加支持修改刷新
        /// 2:新加一个类型转化操作（不是所有的属性都需要转化，只针对支持UI上需要用的）,写在UC_CFD656A_ExtendViewModel类中的ResolveKeyAndValueFromVm函数
        /// 3:运用于界面同步
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        private void SyncPropertyToAllFrame<T>(string propertyName, T value)
        {
            if (ListTransfer == null){
                return;
            }
            // The property is found by name on this type. An unknown name, or a null ListTransfer,
            // makes the call a silent no-op.
            var prop = typeof(UC_CFD656A_ExtendViewModel).GetProperty(propertyName);
            if (prop == null){
                return;
            }
            for (var i = 0; i < ListTransfer.Count; i++)
            {
                // Entries whose control is null, or whose DataContext is not this view model type,
                // are skipped.
                var uc = ListTransfer[i].UC_Resister;
                if (uc?.DataContext is UC_CFD656A_ExtendViewModel vm)
                {
                    object newValue = value;
                    // A KeyAndValue is swapped for the item with the same key in the target's own
                    // list. That keeps the target's selection pointing into its own collection.
                    // Other values are passed through unchanged.
                    if (value is KeyAndValue kv)
                    {
                        newValue = ResolveKeyAndValueFromVm(vm, propertyName, kv);
                    }
                    // SetValue goes through the target's setter. The target therefore also writes
                    // the value to its own register through its UCPropertyNotify.
                    prop.SetValue(vm, newValue, null);
                }
            }
        }

        /// <summary>
        /// Only the three open-circuit properties have a list to search. For any other name, or
        /// when no item has the same Key, the passed-in object is returned as it is. A null value
        /// returns null.
        /// </summary>
        private KeyAndValue ResolveKeyAndValueFromVm(UC_CFD656A_ExtendViewModel vm, string propertyName,
            KeyAndValue value)
        {
            if (value == null) return null;
            ObservableCollection<KeyAndValue> target = null;
            switch (propertyName)
            {
                case nameof(OpenCircuitDetectionVoltageA):
                    target = vm.OpenCircuitDetectionVoltageListA;
                    break;
                case nameof(OpenCircuitDetectionVoltageB):
                    target = vm.OpenCircuitDetectionVoltageListB;
                    break;
                case nameof(OpenCircuitDetectionVoltageC):
                    target = vm.OpenCircuitDetectionVoltageListC;
                    break;
            }
            return target?.FirstOrDefault(item => item.Key == value.Key) ?? value;
        }

        #endregion

        #region 电流增益相关控件

        /// <summary>
        /// Returns the table built in the constructor, or whatever was later assigned to
        /// GainStepInfo.
        /// </summary>
        public CurrentGainStepInfo GetGainStepInfo()
        {
            return _currentGainStepInfo;
        }

        /// <summary>
        /// Builds a new object on each call, with fixed levels of 29, 23 and 21 for R, G and B.
        /// </summary>
        public DefaultGain GetDefaultGain()
        {
          return new DefaultGain()
            {
                RLevel = 29,
                GLevel = 23,
                BLevel = 21
            };
        }

        #endregion
    }
}
