/*
 * Maps six chip register groups, each with R, G and B words, onto bound per-channel properties,
 * and maps property changes back onto bit-field edits. SetAllRegisterToNormalMode stores the
 * register list and passes each register to SetUCPropertyValue, which slices fixed bit ranges into
 * the properties. Their setters report each change as a UCPropertyNotifyModel through
 * UCPropertyNotify and then raise PropertyChanged. The current-gain setters also patch group 0 of
 * the shared receiver data, and the combined coupled-optimization mode is split across group 2 bit
 * 5 and group 3 bit 8. Commands send bad-point removal settings to the scan board and restore
 * default registers while keeping several live bit fields.
 */
using ChipCommon;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Chip_CFD335B_ND_Pro.SupportFrequency;
using Common.Log;
using Common.Params;
using Common.Public;
using Controls.MessageBox;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LangStrResource;
using Nova.Base.SplashToWPF;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ChipCommonData;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.XxController;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipsLoader;
using Nova.SampleFrameWork.Common;
using ProtocalLibComomon;
using ScanBoardAccessor;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ThirdGenProtocolLib;

namespace Chip_CFD335B_ND_Pro.ExtendProperties
{
    /// <summary>
    /// CFD335B_ND扩展属性
    /// </summary>
    public class UC_CFD335B_ND_ExtendViewModel : ViewModelBase, IUCPropertyNotify, IChipCurrentGain
    {
        public const int REG_DATALENGTH = 8;

        /// <summary>
        /// Register models of other panels. Each one's UC_Resister user control has a view model of
        /// this type as its DataContext. When SetUCPropertyValue decodes register group 1, it
        /// copies the bad-point removal flag into each of them. Null is allowed and skips that
        /// copy.
        /// </summary>
        public List<RegisterModel> ListTransfer { get; set; }
        /// <summary>
        /// Register groups currently shown. SetAllRegisterToNormalMode sets this list and the
        /// restore-default command reads it. SetUCPropertyValue does nothing while it is null, so
        /// clearing it in ClearReferences also stops register decoding.
        /// </summary>
        public List<Register> RegisterList { get; set; }

        #region ItemSourse

        /// <summary>
        /// Public auto-property used as the backing store of EnergyMode_ItemSourse. Assigning it
        /// directly raises no change notification, so InitEnergyModeItemSourse fills it and then
        /// reassigns it through the notifying property.
        /// </summary>
        public ObservableCollection<ComboBoxDataSet> _energyMode_ItemSourse { get; set; }
        public ObservableCollection<ComboBoxDataSet> EnergyMode_ItemSourse
        {
            get
            {
                return _energyMode_ItemSourse;
            }
            set
            {
                _energyMode_ItemSourse = value; this.RaisePropertyChanged("EnergyMode_ItemSourse");
            }
        }

        public ObservableCollection<ComboBoxDataSet> _fourLevel_ItemSourse { get; set; }
        public ObservableCollection<ComboBoxDataSet> FourLevel_ItemSourse
        {
            get
            {
                return _fourLevel_ItemSourse;
            }
            set
            {
                _fourLevel_ItemSourse = value; this.RaisePropertyChanged("FourLevel_ItemSourse");
            }
        }

        public ObservableCollection<ComboBoxDataSet> _fourMode_ItemSourse { get; set; }
        public ObservableCollection<ComboBoxDataSet> FourMode_ItemSourse
        {
            get => _fourMode_ItemSourse;
            set
            {
                _fourMode_ItemSourse = value; this.RaisePropertyChanged("FourMode_ItemSourse");
            }
        }

        private ObservableCollection<ComboBoxDataSet> _twoMode_ItemSourse;
        public ObservableCollection<ComboBoxDataSet> TwoMode_ItemSourse
        {
            get
            {
                return _twoMode_ItemSourse;
            }
            set
            {
                _twoMode_ItemSourse = value; RaisePropertyChanged("TwoMode_ItemSourse");
            }
        }

        private ObservableCollection<ComboBoxDataSet> _openTestVoltage_ItemSourse;
        public ObservableCollection<ComboBoxDataSet> OpenTestVoltage_ItemSourse
        {
            get
            {
                return _openTestVoltage_ItemSourse;
            }
            set
            {
                _openTestVoltage_ItemSourse = value; RaisePropertyChanged("OpenTestVoltage_ItemSourse");
            }
        }

        private ObservableCollection<ComboBoxDataSet> _currenetLevel_ItemSourse;
        public ObservableCollection<ComboBoxDataSet> CurrenetLevel_ItemSourse
        {
            get
            {
                return _currenetLevel_ItemSourse;
            }
            set
            {
                _currenetLevel_ItemSourse = value; RaisePropertyChanged("CurrenetLevel_ItemSourse");
            }
        }

        private ObservableCollection<ComboBoxDataSet> _constantCurrentInflectionPoint_ItemSourse;
        public ObservableCollection<ComboBoxDataSet> ConstantCurrentInflectionPoint_ItemSourse
        {
            get
            {
                return _constantCurrentInflectionPoint_ItemSourse;
            }
            set
            {
                _constantCurrentInflectionPoint_ItemSourse = value; RaisePropertyChanged("ConstantCurrentInflectionPoint_ItemSourse");
            }
        }

        private ObservableCollection<ComboBoxDataSet> _coupOptimization_ItemSourse;
        public ObservableCollection<ComboBoxDataSet> CoupOptimization_ItemSourse
        {
            get
            {
                return _coupOptimization_ItemSourse;
            }
            set
            {
                _coupOptimization_ItemSourse = value; RaisePropertyChanged("CoupOptimization_ItemSourse");
            }
        }

        private ObservableCollection<ComboBoxDataSet> _lowAshColorCastCompensationFron1ItemSourse_ItemSourse;
        public ObservableCollection<ComboBoxDataSet> LowAshColorCastCompensationFron1ItemSourse_ItemSourse
        {
            get
            {
                return _lowAshColorCastCompensationFron1ItemSourse_ItemSourse;
            }
            set
            {
                _lowAshColorCastCompensationFron1ItemSourse_ItemSourse = value; RaisePropertyChanged("LowAshColorCastCompensationFron1ItemSourse_ItemSourse");
            }
        }

        /// <summary>
        /// 初始所有ComboBox数据
        /// </summary>
        private void InitComboBoxControl()
        {
            // Fills eight selector sources. Each Init method reuses its own collection, so the
            // order of these calls does not matter.
            InitFourModeItemSourse();
            InitTwoModeItemSourse();
            InitOpenTestVoltageItemSourse();
            InitCurrentLevelItemSourse();
            InitConCurrentPointItemSourse();
            InitCoupOptimizationItemSourse();
            InitFourLevelItemSourse();
            InitEnergyModeItemSourse();
        }

        /// <summary>
        /// 模式下拉
        /// </summary>
        public void InitEnergyModeItemSourse()
        {
            // Reuses the existing collection and clears it before refilling. Repeated calls, such
            // as those from UpdateLanguage, therefore replace the labels instead of adding a
            // second set, and a control holding this collection sees the refill.
            if (this._energyMode_ItemSourse == null)
            {
                this._energyMode_ItemSourse = new ObservableCollection<ComboBoxDataSet>();
            }
            this._energyMode_ItemSourse.Clear();

            // Item values 0, 1 and 2 are selector indexes, not register bits. The
            // SelectedEnergyMode setters translate 0 to 3, 1 to 1 and any other value to 0 before
            // writing bits 7..5 of group 3.
            this._energyMode_ItemSourse.Add(new ComboBoxDataSet(LangStrResource.ModeBase.GetLangStrEx("效果优先", "chip_EffectFirst"), 0));
            this._energyMode_ItemSourse.Add(new ComboBoxDataSet(LangStrResource.ModeBase.GetLangStrEx("性能优先", "chip_EffectFirst1"), 1));
            this._energyMode_ItemSourse.Add(new ComboBoxDataSet(LangStrResource.ModeBase.GetLangStrEx("节能优先", "chip_EffectFirst2"), 2));

            // Reassigning the same instance still raises PropertyChanged, because this setter has
            // no equality check. Bound controls then reread the relabelled items.
            EnergyMode_ItemSourse = this._energyMode_ItemSourse;
        }

        /// <summary>
        /// 编辑状态下拉赋值
        /// </summary>
        public void InitFourLevelItemSourse()
        {
            if (this._fourLevel_ItemSourse == null)
            {
                this._fourLevel_ItemSourse = new ObservableCollection<ComboBoxDataSet>();
            }
            this._fourLevel_ItemSourse.Clear();
            for (int i = 1; i <= 4; i++)
            {
                // Each item's value is the level number minus one. Level 1 carries 0 and level 4
                // carries 3, which fits a two-bit field.
                this._fourLevel_ItemSourse.Add(new ComboBoxDataSet(i.ToString() + " " + LangStrResource.ModeBase.GetLangStrEx("档", "chip_Level"), i - 1));
            }
            FourLevel_ItemSourse = this._fourLevel_ItemSourse;
        }

        /// <summary>
        /// 具有四种模式的模式项源(4种)
        /// </summary>
        public void InitFourModeItemSourse()
        {
            if (this._fourMode_ItemSourse == null)
            {
                this._fourMode_ItemSourse = new ObservableCollection<ComboBoxDataSet>();
            }
            this._fourMode_ItemSourse.Clear();

            for (int i = 1; i <= 4; i++)
            {
                // Same label-minus-one rule: the entry labelled mode 1 carries 0 and mode 4
                // carries 3. The label text is looked up again on every call, so a language switch
                // changes it.
                this._fourMode_ItemSourse.Add(new ComboBoxDataSet(
                    LangStrResource.ModeBase.GetLangStrEx("模式", "chip_Mode") + " " + i.ToString(), i - 1));
            }

            FourMode_ItemSourse = this._fourMode_ItemSourse;
        }

        /// <summary>
        /// 具有两种模式的模式项源(2种)
        /// </summary>
        public void InitTwoModeItemSourse()
        {
            if (this._twoMode_ItemSourse == null)
            {
                this._twoMode_ItemSourse = new ObservableCollection<ComboBoxDataSet>();
            }
            this._twoMode_ItemSourse.Clear();

            for (int i = 1; i <= 2; i++)
            {
                // Only two entries, with values 0 and 1. They use the same translated label as the
                // four-mode source.
                this._twoMode_ItemSourse.Add(new ComboBoxDataSet(
                    LangStrResource.ModeBase.GetLangStrEx("模式", "chip_Mode") + " " + i.ToString(), i - 1));
            }

            TwoMode_ItemSourse = this._twoMode_ItemSourse;
        }

        /// <summary>
        /// 开短路检测电压初始化
        /// </summary>
        public void InitOpenTestVoltageItemSourse()
        {
            if (this._openTestVoltage_ItemSourse == null)
            {
                this._openTestVoltage_ItemSourse = new ObservableCollection<ComboBoxDataSet>();
            }
            this._openTestVoltage_ItemSourse.Clear();

            // Values 0 to 3 match the two-bit open test voltage field at group 2 bits 9..8, which
            // the OpenTestVoltage properties write. These labels are fixed text and are not
            // translated.
            this._openTestVoltage_ItemSourse.Add(new ComboBoxDataSet("0.2V", 0));
            this._openTestVoltage_ItemSourse.Add(new ComboBoxDataSet("0.6V", 1));
            this._openTestVoltage_ItemSourse.Add(new ComboBoxDataSet("1.0V", 2));
            this._openTestVoltage_ItemSourse.Add(new ComboBoxDataSet("1.6V", 3));
            OpenTestVoltage_ItemSourse = this._openTestVoltage_ItemSourse;
        }

        /// <summary>
        /// 恒流档调节初始化
        /// </summary>
        public void InitCurrentLevelItemSourse()
        {
            if (this._currenetLevel_ItemSourse == null)
            {
                this._currenetLevel_ItemSourse = new ObservableCollection<ComboBoxDataSet>();
            }
            this._currenetLevel_ItemSourse.Clear();

            for (int i = 1; i <= 4; i++)
            {
                // Labels 1 to 4 carry values 0 to 3. That is the range of the two-bit current gear
                // field at group 2 bits 15..14.
                this._currenetLevel_ItemSourse.Add(new ComboBoxDataSet(i.ToString(), i - 1));
            }
            CurrenetLevel_ItemSourse = this._currenetLevel_ItemSourse;
        }

        /// <summary>
        /// 相位优化初始化
        /// </summary>
        public void InitCoupOptimizationItemSourse()
        {
            if (this._coupOptimization_ItemSourse == null)
            {
                this._coupOptimization_ItemSourse = new ObservableCollection<ComboBoxDataSet>();
            }
            this._coupOptimization_ItemSourse.Clear();

            for (int i = 1; i <= 4; i++)
            {
                // Values 0 to 3, the range of the two-bit CoupOptimization field at group 3 bits
                // 1..0.
                this._coupOptimization_ItemSourse.Add(new ComboBoxDataSet(i.ToString(), i - 1));
            }
            CoupOptimization_ItemSourse = this._coupOptimization_ItemSourse;
        }

        /// <summary>
        /// 低灰偏色补偿初始化
        /// </summary>
        public void InitLowAshColorCastCompensationFron1ItemSourse()
        {
            if (this._lowAshColorCastCompensationFron1ItemSourse_ItemSourse == null)
            {
                this._lowAshColorCastCompensationFron1ItemSourse_ItemSourse = new ObservableCollection<ComboBoxDataSet>();
            }
            this._lowAshColorCastCompensationFron1ItemSourse_ItemSourse.Clear();

            for (int i = 1; i <= 4; i++)
            {
                // Labels 1 to 4 carry values 0 to 3, using the same minus-one rule as the other
                // numbered sources.
                this._lowAshColorCastCompensationFron1ItemSourse_ItemSourse.Add(new ComboBoxDataSet(i.ToString(), i - 1));
            }
            LowAshColorCastCompensationFron1ItemSourse_ItemSourse = this._lowAshColorCastCompensationFron1ItemSourse_ItemSourse;
        }

        /// <summary>
        /// 恒流拐点电压初始化
        /// </summary>
        public void InitConCurrentPointItemSourse()
        {
            if (this._constantCurrentInflectionPoint_ItemSourse == null)
            {
                this._constantCurrentInflectionPoint_ItemSourse = new ObservableCollection<ComboBoxDataSet>();
            }
            this._constantCurrentInflectionPoint_ItemSourse.Clear();

            // Labels run downward while values run upward: value 0 is 0.5V and value 3 is 0.2V.
            // These values cover the two-bit field at group 2 bits 13..12 that the
            // ConstantCurrentInflectionPoint properties write.
            this._constantCurrentInflectionPoint_ItemSourse.Add(new ComboBoxDataSet("0.5V", 0));
            this._constantCurrentInflectionPoint_ItemSourse.Add(new ComboBoxDataSet("0.4V", 1));
            this._constantCurrentInflectionPoint_ItemSourse.Add(new ComboBoxDataSet("0.3V", 2));
            this._constantCurrentInflectionPoint_ItemSourse.Add(new ComboBoxDataSet("0.2V", 3));
            ConstantCurrentInflectionPoint_ItemSourse = this._constantCurrentInflectionPoint_ItemSourse;
        }

        #region 四代属性
        /// <summary>
        /// 当前接收卡（全局）
        /// </summary>
        private readonly ReceiverCardConstData _recieverConstData = CommonConstValue.Instance.ReceiverCardInstance.ConstData;

        /// <summary>
        /// Both this field and the constant data above are taken from the shared receiver card
        /// singleton once, when the instance is created, and later code works on those same
        /// objects. The current-gain setters patch group 0 of the constant data. The combined-mode
        /// recomputation reads groups 2 and 3 from it. The restore command writes its kept bits
        /// through the card object.
        /// </summary>
        private readonly ReceiverCard _receiverCard = CommonConstValue.Instance.ReceiverCardInstance;

        #endregion

        #endregion

        List<IPackage> listPackage = null;

        /// <summary>
        /// Builds the default gain table and every selector source before subscribing to language
        /// changes. The instance is therefore ready to be relabelled as soon as the handler is
        /// attached.
        /// </summary>
        public UC_CFD335B_ND_ExtendViewModel()
        {
            if (GainStepInfo == null)
            {
                // The backing field starts null, so a new instance always receives the 64-step
                // table from CreateDefineCurrentGainStepInfo here.
                GainStepInfo = CreateDefineCurrentGainStepInfo();
            }
            InitComboBoxControl();
            // Removing the handler before adding it leaves at most one subscription of this
            // handler on the static event, even if the same handler had been attached before.
            Common.Params.ConstValue.SwitchLanguage -= UpdateLanguage;
            Common.Params.ConstValue.SwitchLanguage += UpdateLanguage;
        }
        /// <summary>
        /// Detaches the instance. With RegisterList gone, SetUCPropertyValue returns early. With
        /// UCPropertyNotify gone, later setter calls only change local fields and raise
        /// PropertyChanged. Removing the handler stops the static SwitchLanguage event from calling
        /// UpdateLanguage here.
        /// </summary>
        public void ClearReferences()
        {
            RegisterList = null;
            UCPropertyNotify = null;
            ListTransfer = null;
            Common.Params.ConstValue.SwitchLanguage -= UpdateLanguage;
        }

        public void UpdateLanguage()
        {
            #region 先保存问题
            // Captures 24 channel values before the selector sources are rebuilt. Clearing and
            // refilling a collection that a selector is bound to can push a different selected
            // value through the binding, and these setters would forward that value to the
            // registers.
            var p_RLowGrayCompsentionTime = RLowGrayCompsentionTime;
            var p_GLowGrayCompsentionTime = GLowGrayCompsentionTime;
            var p_BLowGrayCompsentionTime = BLowGrayCompsentionTime;
            var p_RBlankrange = RBlankrange;
            var p_GBlankrange = GBlankrange;
            var p_BBlankrange = BBlankrange;
            var p_RCoupOptimization = RCoupOptimization;
            var p_GCoupOptimization = GCoupOptimization;
            var p_BCoupOptimization = BCoupOptimization;

            var p_RCoupledOptimization2Mode = RCoupledOptimization2Mode;
            var p_GCoupledOptimization2Mode = GCoupledOptimization2Mode;
            var p_BCoupledOptimization2Mode = BCoupledOptimization2Mode;
            var p_ROpenTestVoltage = ROpenTestVoltage;
            var p_GOpenTestVoltage = GOpenTestVoltage;
            var p_BOpenTestVoltage = BOpenTestVoltage;

            var p_RCurrentGear = RCurrentGear;
            var p_GCurrentGear = GCurrentGear;
            var p_BCurrentGear = BCurrentGear;
            var p_RConstantCurrentInflectionPoint = RConstantCurrentInflectionPoint;
            var p_GConstantCurrentInflectionPoint = GConstantCurrentInflectionPoint;
            var p_BConstantCurrentInflectionPoint = BConstantCurrentInflectionPoint;
            var p_RSelectedEnergyMode = RSelectedEnergyMode;
            var p_GSelectedEnergyMode = GSelectedEnergyMode;
            var p_BSelectedEnergyMode = BSelectedEnergyMode;
            #endregion
            // Rebuilds the selector sources with labels in the new language, reusing the same
            // collection instances.
            InitComboBoxControl();

            #region 
            // Restoring goes through the normal setters. A value still stored is skipped by the
            // equality check, while one changed during the rebuild is set back and reported
            // through UCPropertyNotify again. If the combined coupled-optimization mode differs,
            // restoring it also runs its high-bit and low-bit setters.
            RSelectedEnergyMode = p_RSelectedEnergyMode;
            GSelectedEnergyMode = p_GSelectedEnergyMode;
            BSelectedEnergyMode = p_BSelectedEnergyMode;
            RLowGrayCompsentionTime = p_RLowGrayCompsentionTime;
            GLowGrayCompsentionTime = p_GLowGrayCompsentionTime;
            BLowGrayCompsentionTime = p_BLowGrayCompsentionTime;
            RBlankrange = p_RBlankrange;
            GBlankrange = p_GBlankrange;
            BBlankrange = p_BBlankrange;
            RCoupOptimization = p_RCoupOptimization;
            GCoupOptimization = p_GCoupOptimization;
            BCoupOptimization = p_BCoupOptimization;

            RCoupledOptimization2Mode = p_RCoupledOptimization2Mode;
            GCoupledOptimization2Mode = p_GCoupledOptimization2Mode;
            BCoupledOptimization2Mode = p_BCoupledOptimization2Mode;
            ROpenTestVoltage = p_ROpenTestVoltage;
            GOpenTestVoltage = p_GOpenTestVoltage;
            BOpenTestVoltage = p_BOpenTestVoltage;

            RCurrentGear = p_RCurrentGear;
            GCurrentGear = p_GCurrentGear;
            BCurrentGear = p_BCurrentGear;
            RConstantCurrentInflectionPoint = p_RConstantCurrentInflectionPoint;
            GConstantCurrentInflectionPoint = p_GConstantCurrentInflectionPoint;
            BConstantCurrentInflectionPoint = p_BConstantCurrentInflectionPoint;
            #endregion

            // Names the same 24 properties that were saved. Raising PropertyChanged for each makes
            // the view reselect the restored values, even where the setters returned early and
            // raised nothing.
            List<string> propertys = new List<string>() {
             "RLowGrayCompsentionTime", "GLowGrayCompsentionTime", "BLowGrayCompsentionTime", "RBlankrange", "GBlankrange"
            , "BBlankrange", "RCoupOptimization", "GCoupOptimization", "BCoupOptimization", "RCoupledOptimization2Mode"
            , "GCoupledOptimization2Mode", "BCoupledOptimization2Mode", "ROpenTestVoltage"
            , "GOpenTestVoltage", "BOpenTestVoltage", "RCurrentGear", "GCurrentGear", "BCurrentGear"
            , "RSelectedEnergyMode", "GSelectedEnergyMode", "BSelectedEnergyMode"
            , "RConstantCurrentInflectionPoint", "GConstantCurrentInflectionPoint", "BConstantCurrentInflectionPoint"};
            foreach (var propertyName in propertys)
            {
                RaisePropertyChanged(propertyName);
            }
        }


        #region INotify

        /// <summary>
        /// Receives the bit-field edits produced by the setters. Each model names a zero-based
        /// register group (Index), the channel word, the high and low bit of the field, and the
        /// value to place there. Null is allowed; edits then stay local to this view model.
        /// </summary>
        public Action<List<UCPropertyNotifyModel>> UCPropertyNotify { get; set; }

        /// <summary>
        /// Decodes one register group into the bound properties. register.Index is one-based, so
        /// Index 1 selects case 0. Every decoded value goes through a setter, so values that differ
        /// from the stored ones are also reported back through UCPropertyNotify.
        /// </summary>
        public void SetUCPropertyValue(Register register)
        {
            // Nothing is decoded until SetAllRegisterToNormalMode has stored a register list. A
            // null register, or an Index below 1 that would give a negative case, is also skipped.
            if (RegisterList == null || register == null || register.Index < 1)
            {
                return;
            }
            switch (register.Index - 1)
            {
                // Group 0 holds two fields: bits 15..14 are the uniformity field and bits 5..0 are
                // the current gain, 0 to 63. For example, an R word of 0xC02A gives uniformity 3
                // and gain 42.
                case 0:
                    //寄存器0 有低灰均匀度调节标识
                    RLowAshEnhanceUniformity = (byte)UIntOperation.GetBitsValue(register.R, 15, 14);
                    GLowAshEnhanceUniformity = (byte)UIntOperation.GetBitsValue(register.G, 15, 14);
                    BLowAshEnhanceUniformity = (byte)UIntOperation.GetBitsValue(register.B, 15, 14);

                    RCurrentGain = (byte)UIntOperation.GetBitsValue(register.R, 5, 0);
                    GCurrentGain = (byte)UIntOperation.GetBitsValue(register.G, 5, 0);
                    BCurrentGain = (byte)UIntOperation.GetBitsValue(register.B, 5, 0);
                    break;
                // Group 1 holds four fields: bits 15..12 are the wrap-blank grade (0 to 15), bits
                // 11..8 are coupled optimization 1, bits 7..6 are the blank range, and bit 4 is
                // the bad-point removal flag.
                case 1:
                    //寄存器1 有空白等级
                    RWrapBlankGrade = (byte)UIntOperation.GetBitsValue(register.R, 15, 12);
                    GWrapBlankGrade = (byte)UIntOperation.GetBitsValue(register.G, 15, 12);
                    BWrapBlankGrade = (byte)UIntOperation.GetBitsValue(register.B, 15, 12);

                    RCoupledOptimization1 = (byte)UIntOperation.GetBitsValue(register.R, 11, 8);
                    GCoupledOptimization1 = (byte)UIntOperation.GetBitsValue(register.G, 11, 8);
                    BCoupledOptimization1 = (byte)UIntOperation.GetBitsValue(register.B, 11, 8);

                    RBlankrange = (byte)UIntOperation.GetBitsValue(register.R, 7, 6);
                    GBlankrange = (byte)UIntOperation.GetBitsValue(register.G, 7, 6);
                    BBlankrange = (byte)UIntOperation.GetBitsValue(register.B, 7, 6);
                    // The removal flag is one setting for all channels, so only the R word is
                    // read. Its setter writes the bit back to all three words through RGBType.RGB.
                    RemoveBadPointEn = (UIntOperation.GetBitsValue(register.R, 4, 4)) == 1;

                    // Copies the flag into the other panels' view models so every panel shows the
                    // same checkbox state. Their setters report the change through their own
                    // callbacks, and the equality check makes the copy a no-op where the flag
                    // already matches.
                    if (ListTransfer != null)
                    {
                        for (int i = 0; i < ListTransfer.Count; i++)
                        {
                            var selected = ListTransfer[i].UC_Resister as UserControl;
                            // Each listed UC_Resister must be a UserControl whose DataContext is
                            // this view model type; otherwise this cast or the member access
                            // throws.
                            var uc_4th_FM6203_QC_ND = (UC_CFD335B_ND_ExtendViewModel)selected.DataContext;
                            uc_4th_FM6203_QC_ND.RemoveBadPointEn = RemoveBadPointEn;
                        }
                    }
                    break;
                // Group 2 holds five fields: bits 15..14 are the current gear, 13..12 the
                // constant-current inflection point, 9..8 the open test voltage, bit 5 the high
                // bit of the combined coupled-optimization mode, and 4..0 CoupOptimization2 (0 to
                // 31).
                case 2:
                    //寄存器2 有开短路检测电压
                    RCurrentGear = (byte)UIntOperation.GetBitsValue(register.R, 15, 14);
                    GCurrentGear = (byte)UIntOperation.GetBitsValue(register.G, 15, 14);
                    BCurrentGear = (byte)UIntOperation.GetBitsValue(register.B, 15, 14);

                    RConstantCurrentInflectionPoint = (byte)UIntOperation.GetBitsValue(register.R, 13, 12);
                    GConstantCurrentInflectionPoint = (byte)UIntOperation.GetBitsValue(register.G, 13, 12);
                    BConstantCurrentInflectionPoint = (byte)UIntOperation.GetBitsValue(register.B, 13, 12);

                    ROpenTestVoltage = (byte)UIntOperation.GetBitsValue(register.R, 9, 8);
                    GOpenTestVoltage = (byte)UIntOperation.GetBitsValue(register.G, 9, 8);
                    BOpenTestVoltage = (byte)UIntOperation.GetBitsValue(register.B, 9, 8);

                    // The high-bit setters have no equality check. They always report bit 5, then
                    // recompute the combined mode from the shared receiver data rather than from
                    // this register.
                    RCoupledOptimization2ModeHigh = (byte)UIntOperation.GetBitsValue(register.R, 5, 5);
                    GCoupledOptimization2ModeHigh = (byte)UIntOperation.GetBitsValue(register.G, 5, 5);
                    BCoupledOptimization2ModeHigh = (byte)UIntOperation.GetBitsValue(register.B, 5, 5);

                    RCoupOptimization2 = (byte)UIntOperation.GetBitsValue(register.R, 4, 0);
                    GCoupOptimization2 = (byte)UIntOperation.GetBitsValue(register.G, 4, 0);
                    BCoupOptimization2 = (byte)UIntOperation.GetBitsValue(register.B, 4, 0);
                    break;
                // Group 3 holds six fields: bits 15..14 are the low-gray compensation time, 13..9
                // the compensation strength (0 to 31), bit 8 the low bit of the combined mode,
                // 7..5 the energy mode code, bit 2 the scan mode, and 1..0 CoupOptimization.
                case 3:
                    //寄存器3 有灰阶补偿级别\节能模式\灰度时间补偿\补偿强度
                    RLowGrayCompsentionTime = (byte)UIntOperation.GetBitsValue(register.R, 15, 14);
                    GLowGrayCompsentionTime = (byte)UIntOperation.GetBitsValue(register.G, 15, 14);
                    BLowGrayCompsentionTime = (byte)UIntOperation.GetBitsValue(register.B, 15, 14);

                    RLowGrayCompsentionStrength = (byte)UIntOperation.GetBitsValue(register.R, 13, 9);
                    GLowGrayCompsentionStrength = (byte)UIntOperation.GetBitsValue(register.G, 13, 9);
                    BLowGrayCompsentionStrength = (byte)UIntOperation.GetBitsValue(register.B, 13, 9);

                    RCoupledOptimization2ModeLow = (byte)UIntOperation.GetBitsValue(register.R, 8, 8);
                    GCoupledOptimization2ModeLow = (byte)UIntOperation.GetBitsValue(register.G, 8, 8);
                    BCoupledOptimization2ModeLow = (byte)UIntOperation.GetBitsValue(register.B, 8, 8);

                    // The three-bit energy code is translated to a selector index rather than
                    // copied; UpdateEnergyMode holds the mapping.
                    UpdateEnergyMode(register);

                    RScanMode = (UIntOperation.GetBitsValue(register.R, 2, 2)) == 1;
                    GScanMode = (UIntOperation.GetBitsValue(register.G, 2, 2)) == 1;
                    BScanMode = (UIntOperation.GetBitsValue(register.B, 2, 2)) == 1;

                    RCoupOptimization = (byte)UIntOperation.GetBitsValue(register.R, 1, 0);
                    GCoupOptimization = (byte)UIntOperation.GetBitsValue(register.G, 1, 0);
                    BCoupOptimization = (byte)UIntOperation.GetBitsValue(register.B, 1, 0);
                    break;
                // Group 4's two-bit field at bits 15..14 is shown plus one, so raw 0 to 3 appears
                // as 1 to 4. Raw 2, for example, appears as 3, and the setters subtract the one
                // again when writing back.
                case 4:
                    //寄存器4 有低灰偏色补偿前1级
                    RLowAshColorCastCompensationFron1 = (byte)(UIntOperation.GetBitsValue(register.R, 15, 14) + 1);
                    GLowAshColorCastCompensationFron1 = (byte)(UIntOperation.GetBitsValue(register.G, 15, 14) + 1);
                    BLowAshColorCastCompensationFron1 = (byte)(UIntOperation.GetBitsValue(register.B, 15, 14) + 1);
                    break;
                // Group 5 holds two single-bit flags exposed as bools: bit 9 enables coupled
                // optimization 1 and bit 8 enables shadow enhancement.
                case 5:
                    //寄存器5  相位优化开启\暗纹增强
                    RCoupledOptimization1Ehanced = (UIntOperation.GetBitsValue(register.R, 9, 9)) == 1;
                    GCoupledOptimization1Ehanced = (UIntOperation.GetBitsValue(register.G, 9, 9)) == 1;
                    BCoupledOptimization1Ehanced = (UIntOperation.GetBitsValue(register.B, 9, 9)) == 1;

                    RShadowEhanced = (UIntOperation.GetBitsValue(register.R, 8, 8)) == 1;
                    GShadowEhanced = (UIntOperation.GetBitsValue(register.G, 8, 8)) == 1;
                    BShadowEhanced = (UIntOperation.GetBitsValue(register.B, 8, 8)) == 1;
                    break;
                // A register Index above 6 matches no case and is ignored.
                default: break;
            }
        }

        /// <summary>
        /// Maps the three-bit code in bits 7..5 of group 3 to a selector index for each channel:
        /// code 3 gives 0, code 1 gives 1, and code 0 gives 2. Codes 2 and 4 to 7 match no branch
        /// and leave that channel's selection as it was.
        /// </summary>
        private void UpdateEnergyMode(Register reg)
        {
            uint tempMode = UIntOperation.GetBitsValue(reg.R, 7, 5);
            if (tempMode == 3)
            {
                RSelectedEnergyMode = 0;
            }
            else if (tempMode == 1)
            {
                RSelectedEnergyMode = 1;
            }
            else if (tempMode == 0)
            {
                RSelectedEnergyMode = 2;
            }

            tempMode = UIntOperation.GetBitsValue(reg.G, 7, 5);
            if (tempMode == 3)
            {
                GSelectedEnergyMode = 0;
            }
            else if (tempMode == 1)
            {
                GSelectedEnergyMode = 1;
            }
            else if (tempMode == 0)
            {
                GSelectedEnergyMode = 2;
            }

            tempMode = UIntOperation.GetBitsValue(reg.B, 7, 5);
            if (tempMode == 3)
            {
                BSelectedEnergyMode = 0;
            }
            else if (tempMode == 1)
            {
                BSelectedEnergyMode = 1;
            }
            else if (tempMode == 0)
            {
                BSelectedEnergyMode = 2;
            }
        }

        /// <summary>
        /// Uses the same mapping as UpdateEnergyMode but takes group 3 from position 3 of a full
        /// list. The guard only rejects an empty list; SetAllRegisterToNormalMode calls it only
        /// after requiring at least six entries.
        /// </summary>
        private void UpdateSaveingEnergyMode(List<Register> regList)
        {
            if (regList == null || regList.Count <= 0)
            {
                return;
            }
            uint tempMode = UIntOperation.GetBitsValue(regList[3].R, 7, 5);
            if (tempMode == 3)
            {
                RSelectedEnergyMode = 0;
            }
            else if (tempMode == 1)
            {
                RSelectedEnergyMode = 1;
            }
            else if (tempMode == 0)
            {
                RSelectedEnergyMode = 2;
            }

            tempMode = UIntOperation.GetBitsValue(regList[3].G, 7, 5);
            if (tempMode == 3)
            {
                GSelectedEnergyMode = 0;
            }
            else if (tempMode == 1)
            {
                GSelectedEnergyMode = 1;
            }
            else if (tempMode == 0)
            {
                GSelectedEnergyMode = 2;
            }

            tempMode = UIntOperation.GetBitsValue(regList[3].B, 7, 5);
            if (tempMode == 3)
            {
                BSelectedEnergyMode = 0;
            }
            else if (tempMode == 1)
            {
                BSelectedEnergyMode = 1;
            }
            else if (tempMode == 0)
            {
                BSelectedEnergyMode = 2;
            }
        }

        /// <summary>
        /// Entry point for loading a complete register set. It stores the list, sets the energy
        /// selections from group 3, then decodes every register in list order through
        /// SetUCPropertyValue.
        /// </summary>
        public void SetAllRegisterToNormalMode(List<Register> registers)
        {
            // With fewer than six groups, the previous list and properties stay untouched, because
            // decoding expects groups 0 to 5.
            if (registers == null || registers.Count < 6)
            {
                return;
            }
            // Must come before the decode loop, because SetUCPropertyValue returns immediately
            // while RegisterList is null.
            RegisterList = registers;

            UpdateSaveingEnergyMode(registers);

            // Each register is routed by its own Index, not by its position in the list. Two
            // registers with the same Index are decoded in turn, and the later one wins.
            for (int i = 0; i < registers.Count; i++)
            {
                SetUCPropertyValue(registers[i]);
            }
        }

        public void UpdateDataFromRecvcard()
        {
        }
        #endregion

        #region 灰阶寄存器0

        /// <summary>
        /// 均匀度处理
        /// </summary>
        private byte _rLowAshEnhanceUniformity;
        /// <summary>
        /// R: 均匀度处理
        /// </summary>
        public byte RLowAshEnhanceUniformity
        {
            get
            {
                return this._rLowAshEnhanceUniformity;
            }
            set
            {
                // The equality check skips both the callback and PropertyChanged when a decoded or
                // restored value matches. This keeps register loads from producing redundant
                // edits.
                if (this._rLowAshEnhanceUniformity == value)
                {
                    return;
                }

                this._rLowAshEnhanceUniformity = value;

                // The edit targets register group 0, R word, bits 15..14, whose two bits hold 0 to
                // 3.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 0,
                    RGBType = RGBType.R,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = value
                };
                // The register edit is reported before PropertyChanged is raised. A null callback
                // is skipped, and the field still changes.
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("RLowAshEnhanceUniformity");
            }
        }

        /// <summary>
        /// 均匀度处理
        /// </summary>
        private byte _gLowAshEnhanceUniformity;
        /// <summary>
        /// G: 均匀度处理
        /// </summary>
        public byte GLowAshEnhanceUniformity
        {
            get
            {
                return this._gLowAshEnhanceUniformity;
            }
            set
            {
                if (this._gLowAshEnhanceUniformity == value)
                {
                    return;
                }

                this._gLowAshEnhanceUniformity = value;

                // Same field as the R property, group 0 bits 15..14, but in the G word; the R and
                // B words are left alone.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 0,
                    RGBType = RGBType.G,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("GLowAshEnhanceUniformity");
            }
        }

        /// <summary>
        /// 均匀度处理
        /// </summary>
        private byte _bLowAshEnhanceUniformity;
        /// <summary>
        /// B: 均匀度处理
        /// </summary>
        public byte BLowAshEnhanceUniformity
        {
            get
            {
                return this._bLowAshEnhanceUniformity;
            }
            set
            {
                if (this._bLowAshEnhanceUniformity == value)
                {
                    return;
                }

                this._bLowAshEnhanceUniformity = value;
                // Targets the B word at the same group 0 bits 15..14.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 0,
                    RGBType = RGBType.B,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("BLowAshEnhanceUniformity");
            }
        }

        #endregion

        #region 灰阶寄存器3
        /// <summary>
        /// 低灰度补偿时间
        /// </summary>
        private byte _rLowGrayCompsentionTime;
        /// <summary>
        /// R: 低灰度补偿时间
        /// </summary>
        public byte RLowGrayCompsentionTime
        {
            get
            {
                return this._rLowGrayCompsentionTime;
            }
            set
            {
                // Unchanged values return here, so restoring this property in UpdateLanguage is
                // silent unless the selector rebuild changed it.
                if (this._rLowGrayCompsentionTime == value)
                {
                    return;
                }

                this._rLowGrayCompsentionTime = value;

                // Group 3, bits 15..14 of the R word; two bits, 0 to 3.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.R,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("RLowGrayCompsentionTime");
            }
        }

        /// <summary>
        /// 低灰度补偿时间
        /// </summary>
        private byte _gLowGrayCompsentionTime;
        /// <summary>
        /// G: 低灰度补偿时间
        /// </summary>
        public byte GLowGrayCompsentionTime
        {
            get
            {
                return this._gLowGrayCompsentionTime;
            }
            set
            {
                if (this._gLowGrayCompsentionTime == value)
                {
                    return;
                }

                this._gLowGrayCompsentionTime = value;

                // The G copy targets the same bits 15..14 of group 3.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.G,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("GLowGrayCompsentionTime");
            }
        }

        /// <summary>
        /// 低灰度补偿时间
        /// </summary>
        private byte _bLowGrayCompsentionTime;
        /// <summary>
        /// B: 低灰度补偿时间
        /// </summary>
        public byte BLowGrayCompsentionTime
        {
            get
            {
                return this._bLowGrayCompsentionTime;
            }
            set
            {
                if (this._bLowGrayCompsentionTime == value)
                {
                    return;
                }

                this._bLowGrayCompsentionTime = value;
                // The B copy targets group 3 bits 15..14.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.B,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("BLowGrayCompsentionTime");
            }
        }

        /// <summary>
        /// 低灰补偿强度
        /// </summary>
        private byte _rLowGrayCompsentionStrength;
        /// <summary>
        /// R: 低灰补偿强度
        /// </summary>
        public byte RLowGrayCompsentionStrength
        {
            get
            {
                return this._rLowGrayCompsentionStrength;
            }
            set
            {
                if (this._rLowGrayCompsentionStrength == value)
                {
                    return;
                }

                this._rLowGrayCompsentionStrength = value;

                // Group 3 bits 13..9 form a five-bit field, so strengths 0 to 31 fit.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.R,
                    StartBitIndex = 13,
                    EndBitIndex = 9,
                    Value = value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("RLowGrayCompsentionStrength");
            }
        }

        /// <summary>
        /// 低灰补偿强度
        /// </summary>
        private byte _gLowGrayCompsentionStrength;
        /// <summary>
        /// G: 低灰补偿强度
        /// </summary>
        public byte GLowGrayCompsentionStrength
        {
            get
            {
                return this._gLowGrayCompsentionStrength;
            }
            set
            {
                if (this._gLowGrayCompsentionStrength == value)
                {
                    return;
                }

                this._gLowGrayCompsentionStrength = value;

                // G word, group 3 bits 13..9, range 0 to 31.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.G,
                    StartBitIndex = 13,
                    EndBitIndex = 9,
                    Value = value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("GLowGrayCompsentionStrength");
            }
        }

        /// <summary>
        /// 低灰补偿强度
        /// </summary>
        private byte _bLowGrayCompsentionStrength;
        /// <summary>
        /// B: 低灰补偿强度
        /// </summary>
        public byte BLowGrayCompsentionStrength
        {
            get
            {
                return this._bLowGrayCompsentionStrength;
            }
            set
            {
                if (this._bLowGrayCompsentionStrength == value)
                {
                    return;
                }

                this._bLowGrayCompsentionStrength = value;
                // B word, group 3 bits 13..9, range 0 to 31.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.B,
                    StartBitIndex = 13,
                    EndBitIndex = 9,
                    Value = value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("BLowGrayCompsentionStrength");
            }
        }
        #endregion

        #region 灰阶寄存器4

        /// <summary>
        /// 低灰偏色补偿前1级
        /// </summary>
        private byte _rLowAshColorCastCompensationFron1;
        /// <summary>
        /// R: 低灰偏色补偿前1级
        /// </summary>
        public byte RLowAshColorCastCompensationFron1
        {
            get
            {
                return this._rLowAshColorCastCompensationFron1;
            }
            set
            {
                // The stored and compared value is the shown value, which is one more than the raw
                // bit field.
                if (value == this._rLowAshColorCastCompensationFron1)
                {
                    return;
                }
                this._rLowAshColorCastCompensationFron1 = value;
                List<UCPropertyNotifyModel> ucModels = new List<UCPropertyNotifyModel>();
                // Subtracting one undoes the plus one applied when group 4 is decoded. For
                // example, choosing 3 writes raw 2 into bits 15..14.
                ucModels.Add(new UCPropertyNotifyModel()
                {
                    Index = 4,
                    RGBType = RGBType.R,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = value - 1
                });

                UCPropertyNotify?.Invoke(ucModels);
                this.RaisePropertyChanged("RLowAshColorCastCompensationFron1");
            }
        }

        /// <summary>
        /// 低灰偏色补偿前1级
        /// </summary>
        private byte _gLowAshColorCastCompensationFron1;
        /// <summary>
        /// G: 低灰偏色补偿前1级
        /// </summary>
        public byte GLowAshColorCastCompensationFron1
        {
            get
            {
                return this._gLowAshColorCastCompensationFron1;
            }
            set
            {
                if (value == this._gLowAshColorCastCompensationFron1)
                {
                    return;
                }

                this._gLowAshColorCastCompensationFron1 = value;

                List<UCPropertyNotifyModel> ucModels = new List<UCPropertyNotifyModel>();
                // G word of group 4, with the same minus-one conversion: shown 1 writes raw 0.
                ucModels.Add(new UCPropertyNotifyModel()
                {
                    Index = 4,
                    RGBType = RGBType.G,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = value - 1
                });

                UCPropertyNotify?.Invoke(ucModels);

                this.RaisePropertyChanged("GLowAshColorCastCompensationFron1");
            }
        }

        /// <summary>
        /// 低灰偏色补偿前1级
        /// </summary>
        private byte _bLowAshColorCastCompensationFron1;
        /// <summary>
        /// B: 低灰偏色补偿前1级
        /// </summary>
        public byte BLowAshColorCastCompensationFron1
        {
            get
            {
                return this._bLowAshColorCastCompensationFron1;
            }
            set
            {
                if (value == this._bLowAshColorCastCompensationFron1)
                {
                    return;
                }
                this._bLowAshColorCastCompensationFron1 = value;
                List<UCPropertyNotifyModel> ucModels = new List<UCPropertyNotifyModel>();
                // B word of group 4, with the same minus-one conversion: shown 4 writes raw 3.
                ucModels.Add(new UCPropertyNotifyModel()
                {
                    Index = 4,
                    RGBType = RGBType.B,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = value - 1
                });

                UCPropertyNotify?.Invoke(ucModels);

                this.RaisePropertyChanged("BLowAshColorCastCompensationFron1");
            }
        }
        #endregion

        #region 灰阶寄存器1

        /// <summary>
        /// 补空等级
        /// </summary>
        private byte _rWrapBlankGrade;
        /// <summary>
        /// R: 补空等级
        /// </summary>
        public byte RWrapBlankGrade
        {
            get
            {
                return this._rWrapBlankGrade;
            }
            set
            {
                if (this._rWrapBlankGrade == value)
                {
                    return;
                }

                this._rWrapBlankGrade = value;

                // Group 1 bits 15..12 form a four-bit field holding 0 to 15. Convert.ToInt32 only
                // widens the byte.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 1,
                    RGBType = RGBType.R,
                    StartBitIndex = 15,
                    EndBitIndex = 12,
                    Value = Convert.ToInt32(value)
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("RWrapBlankGrade");
            }
        }

        /// <summary>
        /// 补空等级
        /// </summary>
        private byte _gWrapBlankGrade;
        /// <summary>
        /// G: 补空等级
        /// </summary>
        public byte GWrapBlankGrade
        {
            get
            {
                return this._gWrapBlankGrade;
            }
            set
            {
                if (this._gWrapBlankGrade == value)
                {
                    return;
                }

                this._gWrapBlankGrade = value;

                // G word, group 1 bits 15..12.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 1,
                    RGBType = RGBType.G,
                    StartBitIndex = 15,
                    EndBitIndex = 12,
                    Value = Convert.ToInt32(value)
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("GWrapBlankGrade");
            }
        }

        /// <summary>
        /// 补空等级
        /// </summary>
        private byte _bWrapBlankGrade;
        /// <summary>
        /// B: 补空等级
        /// </summary>
        public byte BWrapBlankGrade
        {
            get
            {
                return this._bWrapBlankGrade;
            }
            set
            {
                if (this._bWrapBlankGrade == value)
                {
                    return;
                }

                this._bWrapBlankGrade = value;
                // B word, group 1 bits 15..12.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 1,
                    RGBType = RGBType.B,
                    StartBitIndex = 15,
                    EndBitIndex = 12,
                    Value = Convert.ToInt32(value)
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("BWrapBlankGrade");
            }
        }

        #endregion

        #region 灰阶寄存器5

        /// <summary>
        /// 暗纹增强开启
        /// </summary>
        private bool _rShadowEhanced;
        /// <summary>
        /// R: 暗纹增强开启
        /// </summary>
        public bool RShadowEhanced
        {
            get
            {
                return this._rShadowEhanced;
            }
            set
            {
                if (this._rShadowEhanced == value)
                {
                    return;
                }

                this._rShadowEhanced = value;

                // Group 5 bit 8, with true written as 1 and false as 0.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 5,
                    RGBType = RGBType.R,
                    StartBitIndex = 8,
                    EndBitIndex = 8,
                    Value = value ? 1 : 0
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("RShadowEhanced");
            }
        }

        /// <summary>
        /// 暗纹增强开启
        /// </summary>
        private bool _gShadowEhanced;
        /// <summary>
        /// G: 暗纹增强开启
        /// </summary>
        public bool GShadowEhanced
        {
            get
            {
                return this._gShadowEhanced;
            }
            set
            {
                if (this._gShadowEhanced == value)
                {
                    return;
                }

                this._gShadowEhanced = value;

                // G word of group 5, bit 8, as 1 or 0.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 5,
                    RGBType = RGBType.G,
                    StartBitIndex = 8,
                    EndBitIndex = 8,
                    Value = value ? 1 : 0
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("GShadowEhanced");
            }
        }

        /// <summary>
        /// 暗纹增强开启
        /// </summary>
        private bool _bShadowEhanced;
        /// <summary>
        /// B: 暗纹增强开启
        /// </summary>
        public bool BShadowEhanced
        {
            get
            {
                return this._bShadowEhanced;
            }
            set
            {
                if (this._bShadowEhanced == value)
                {
                    return;
                }

                this._bShadowEhanced = value;

                // B word of group 5, bit 8, as 1 or 0.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 5,
                    RGBType = RGBType.B,
                    StartBitIndex = 8,
                    EndBitIndex = 8,
                    Value = value ? 1 : 0
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("BShadowEhanced");
            }
        }
        #endregion

        #region 灰阶寄存器1

        /// <summary>
        /// 补空范围
        /// </summary>
        private byte _rBlankrange;
        /// <summary>
        /// R: 补空范围
        /// </summary>
        public byte RBlankrange
        {
            get
            {
                return this._rBlankrange;
            }
            set
            {
                if (this._rBlankrange == value)
                {
                    return;
                }

                this._rBlankrange = value;

                // Group 1 bits 7..6, a two-bit field holding 0 to 3.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 1,
                    RGBType = RGBType.R,
                    StartBitIndex = 7,
                    EndBitIndex = 6,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("RBlankrange");
            }
        }

        /// <summary>
        /// 补空范围
        /// </summary>
        private byte _gBlankrange;
        /// <summary>
        /// G: 补空范围
        /// </summary>
        public byte GBlankrange
        {
            get
            {
                return this._gBlankrange;
            }
            set
            {
                if (this._gBlankrange == value)
                {
                    return;
                }

                this._gBlankrange = value;

                // G word, group 1 bits 7..6.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 1,
                    RGBType = RGBType.G,
                    StartBitIndex = 7,
                    EndBitIndex = 6,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("GBlankrange");
            }
        }

        /// <summary>
        /// 补空范围
        /// </summary>
        private byte _bBlankrange;
        /// <summary>
        /// B: 补空范围
        /// </summary>
        public byte BBlankrange
        {
            get
            {
                return this._bBlankrange;
            }
            set
            {
                if (this._bBlankrange == value)
                {
                    return;
                }

                this._bBlankrange = value;
                // B word, group 1 bits 7..6.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 1,
                    RGBType = RGBType.B,
                    StartBitIndex = 7,
                    EndBitIndex = 6,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("BBlankrange");
            }
        }
        #endregion

        #region 灰阶寄存器3 

        /// <summary>
        /// 相位优化模式
        /// </summary>
        private byte _rCoupOptimization;
        /// <summary>
        /// R: 相位优化模式
        /// </summary>
        public byte RCoupOptimization
        {
            get
            {
                return this._rCoupOptimization;
            }
            set
            {
                if (this._rCoupOptimization == value)
                {
                    return;
                }

                this._rCoupOptimization = value;

                // Group 3 bits 1..0. The four-entry CoupOptimization source supplies 0 to 3, which
                // fits.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.R,
                    StartBitIndex = 1,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("RCoupOptimization");
            }
        }

        /// <summary>
        /// 相位优化模式
        /// </summary>
        private byte _gCoupOptimization;
        /// <summary>
        /// G: 相位优化模式
        /// </summary>
        public byte GCoupOptimization
        {
            get
            {
                return this._gCoupOptimization;
            }
            set
            {
                if (this._gCoupOptimization == value)
                {
                    return;
                }

                this._gCoupOptimization = value;

                // G word, group 3 bits 1..0.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.G,
                    StartBitIndex = 1,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("GCoupOptimization");
            }
        }

        /// <summary>
        /// 相位优化模式
        /// </summary>
        private byte _bCoupOptimization;
        /// <summary>
        /// B: 相位优化模式
        /// </summary>
        public byte BCoupOptimization
        {
            get
            {
                return this._bCoupOptimization;
            }
            set
            {
                if (this._bCoupOptimization == value)
                {
                    return;
                }

                this._bCoupOptimization = value;

                // B word, group 3 bits 1..0.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.B,
                    StartBitIndex = 1,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("BCoupOptimization");
            }
        }
        #endregion

        #region 灰阶寄存器1

        /// <summary>
        /// 相位优化模式1
        /// </summary>
        private byte _rCoupledOptimization1;
        /// <summary>
        /// R: 相位优化模式1
        /// </summary>
        public byte RCoupledOptimization1
        {
            get
            {
                return this._rCoupledOptimization1;
            }
            set
            {
                if (this._rCoupledOptimization1 == value)
                {
                    return;
                }

                this._rCoupledOptimization1 = value;

                // Group 1 bits 11..8, four bits, so 0 to 15.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 1,
                    RGBType = RGBType.R,
                    StartBitIndex = 11,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("RCoupledOptimization1");
            }
        }

        /// <summary>
        /// 相位优化模式1
        /// </summary>
        private byte _gCoupledOptimization1;
        /// <summary>
        /// G: 相位优化模式1
        /// </summary>
        public byte GCoupledOptimization1
        {
            get
            {
                return this._gCoupledOptimization1;
            }
            set
            {
                if (this._gCoupledOptimization1 == value)
                {
                    return;
                }

                this._gCoupledOptimization1 = value;

                // G word, group 1 bits 11..8.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 1,
                    RGBType = RGBType.G,
                    StartBitIndex = 11,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("GCoupledOptimization1");
            }
        }

        /// <summary>
        /// 相位优化模式1
        /// </summary>
        private byte _bCoupledOptimization1;
        /// <summary>
        /// B: 相位优化模式1
        /// </summary>
        public byte BCoupledOptimization1
        {
            get
            {
                return this._bCoupledOptimization1;
            }
            set
            {
                if (this._bCoupledOptimization1 == value)
                {
                    return;
                }

                this._bCoupledOptimization1 = value;
                // B word, group 1 bits 11..8.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 1,
                    RGBType = RGBType.B,
                    StartBitIndex = 11,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("BCoupledOptimization1");
            }
        }
        #endregion

        #region 灰阶寄存器5

        /// <summary>
        /// 相位优化开启
        /// </summary>
        private bool _rCoupledOptimization1Ehanced;
        /// <summary>
        /// R: 相位优化开启
        /// </summary>
        public bool RCoupledOptimization1Ehanced
        {
            get
            {
                return this._rCoupledOptimization1Ehanced;
            }
            set
            {
                if (this._rCoupledOptimization1Ehanced == value)
                {
                    return;
                }

                this._rCoupledOptimization1Ehanced = value;

                // Group 5 bit 9, with true written as 1 and false as 0.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 5,
                    RGBType = RGBType.R,
                    StartBitIndex = 9,
                    EndBitIndex = 9,
                    Value = value ? 1 : 0
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("RCoupledOptimization1Ehanced");
            }
        }

        /// <summary>
        /// 相位优化开启
        /// </summary>
        private bool _gCoupledOptimization1Ehanced;
        /// <summary>
        /// G: 相位优化开启
        /// </summary>
        public bool GCoupledOptimization1Ehanced
        {
            get
            {
                return this._gCoupledOptimization1Ehanced;
            }
            set
            {
                if (this._gCoupledOptimization1Ehanced == value)
                {
                    return;
                }

                this._gCoupledOptimization1Ehanced = value;

                // G word, group 5 bit 9.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 5,
                    RGBType = RGBType.G,
                    StartBitIndex = 9,
                    EndBitIndex = 9,
                    Value = value ? 1 : 0
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("GCoupledOptimization1Ehanced");
            }
        }

        /// <summary>
        /// 相位优化开启
        /// </summary>
        private bool _bCoupledOptimization1Ehanced;
        /// <summary>
        /// B: 相位优化开启
        /// </summary>
        public bool BCoupledOptimization1Ehanced
        {
            get
            {
                return this._bCoupledOptimization1Ehanced;
            }
            set
            {
                if (this._bCoupledOptimization1Ehanced == value)
                {
                    return;
                }

                this._bCoupledOptimization1Ehanced = value;
                // B word, group 5 bit 9.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 5,
                    RGBType = RGBType.B,
                    StartBitIndex = 9,
                    EndBitIndex = 9,
                    Value = value ? 1 : 0
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("BCoupledOptimization1Ehanced");
            }
        }
        #endregion

        #region 灰阶寄存器2
        /// <summary>
        /// 相位优化模式（2 高位）
        /// </summary>
        private byte _rCoupOptimization2;
        /// <summary>
        /// R: 相位优化模式（2 高位）
        /// </summary>
        public byte RCoupOptimization2
        {
            get
            {
                return this._rCoupOptimization2;
            }
            set
            {
                if (this._rCoupOptimization2 == value)
                {
                    return;
                }

                this._rCoupOptimization2 = value;

                // Group 2 bits 4..0, five bits, so 0 to 31.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.R,
                    StartBitIndex = 4,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("RCoupOptimization2");
            }
        }

        /// <summary>
        /// 相位优化模式（2 高位）
        /// </summary>
        private byte _gCoupOptimization2;
        /// <summary>
        /// G: 相位优化模式（2 高位）
        /// </summary>
        public byte GCoupOptimization2
        {
            get
            {
                return this._gCoupOptimization2;
            }
            set
            {
                if (this._gCoupOptimization2 == value)
                {
                    return;
                }

                this._gCoupOptimization2 = value;

                // G word, group 2 bits 4..0.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.G,
                    StartBitIndex = 4,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("GCoupOptimization2");
            }
        }

        /// <summary>
        /// 相位优化模式（2 高位）
        /// </summary>
        private byte _bCoupOptimization2;
        /// <summary>
        /// B: 相位优化模式（2 高位）
        /// </summary>
        public byte BCoupOptimization2
        {
            get
            {
                return this._bCoupOptimization2;
            }
            set
            {
                if (this._bCoupOptimization2 == value)
                {
                    return;
                }

                this._bCoupOptimization2 = value;

                // B word, group 2 bits 4..0.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.B,
                    StartBitIndex = 4,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("BCoupOptimization2");
            }
        }
        #endregion

        #region 灰阶寄存器3

        /// <summary>
        /// 模式低位
        /// </summary>
        private byte _rCoupledOptimization2ModeLow;
        /// <summary>
        /// 模式低位
        /// </summary>
        public byte RCoupledOptimization2ModeLow
        {
            get
            {
                return this._rCoupledOptimization2ModeLow;
            }
            set
            {
                // This setter has no equality check, so every assignment reports bit 8 of group 3,
                // even when the value is unchanged during a register load.
                this._rCoupledOptimization2ModeLow = value;

                // Edit for group 3 bit 8 of the R word, the low bit of the combined mode.
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    new UCPropertyNotifyModel ()
                    {
                        Index = 3,
                        RGBType = RGBType.R,
                        StartBitIndex = 8,
                        EndBitIndex = 8,
                        Value = (int)value
                    }
                });

                // Rebuilds the combined mode from the shared receiver data: bit 5 of group 2 Red
                // is the high bit and bit 8 of group 3 Red is the low bit. For example, bits 1 and
                // 0 give 2. The result depends on that shared data at this moment, not on the
                // value argument.
                _rCoupledOptimization2Mode = (byte)(((UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[2].Red, 5, 5) << 1) |
                UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[3].Red, 8, 8)));

                // Only the combined property is announced. No PropertyChanged is raised under this
                // low-bit property's own name.
                this.RaisePropertyChanged("RCoupledOptimization2Mode");
            }
        }

        /// <summary>
        /// 模式低位
        /// </summary>
        private byte _gCoupledOptimization2ModeLow;
        /// <summary>
        /// 模式低位
        /// </summary>
        public byte GCoupledOptimization2ModeLow
        {
            get
            {
                return this._gCoupledOptimization2ModeLow;
            }
            set
            {
                this._gCoupledOptimization2ModeLow = value;


                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    new UCPropertyNotifyModel ()
                    {
                        Index = 3,
                        RGBType = RGBType.G,
                        StartBitIndex = 8,
                        EndBitIndex = 8,
                        Value = (int)value
                    }
                });

                // Green version of the same rebuild, from group 2 Green bit 5 and group 3 Green
                // bit 8.
                _gCoupledOptimization2Mode = (byte)(((UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[2].Green, 5, 5) << 1) |
                UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[3].Green, 8, 8)));

                this.RaisePropertyChanged("GCoupledOptimization2Mode");
            }
        }

        /// <summary>
        /// 模式低位
        /// </summary>
        private byte _bCoupledOptimization2ModeLow;
        /// <summary>
        /// 模式低位
        /// </summary>
        public byte BCoupledOptimization2ModeLow
        {
            get
            {
                return this._bCoupledOptimization2ModeLow;
            }
            set
            {
                this._bCoupledOptimization2ModeLow = value;


                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    new UCPropertyNotifyModel ()
                    {
                        Index = 3,
                        RGBType = RGBType.B,
                        StartBitIndex = 8,
                        EndBitIndex = 8,
                        Value = (int)value
                    }
                });

                // Blue version of the rebuild, from group 2 Blue bit 5 and group 3 Blue bit 8.
                _bCoupledOptimization2Mode = (byte)(((UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[2].Blue, 5, 5) << 1) |
                UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[3].Blue, 8, 8)));

                this.RaisePropertyChanged("BCoupledOptimization2Mode");
            }
        }
        #endregion

        #region 灰阶寄存器2

        /// <summary>
        /// R: 模式高位
        /// </summary>
        private byte _RCoupledOptimization2ModeHigh;
        /// <summary>
        /// R: 模式高位
        /// </summary>
        public byte RCoupledOptimization2ModeHigh
        {
            get
            {
                return this._RCoupledOptimization2ModeHigh;
            }
            set
            {
                // No equality check here either, so decoding group 2 always reports bit 5 for each
                // channel.
                this._RCoupledOptimization2ModeHigh = value;

                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    new UCPropertyNotifyModel ()
                    {
                        Index = 2,
                        RGBType = RGBType.R,
                        StartBitIndex = 5,
                        EndBitIndex = 5,
                        Value = (int)value
                    }
                });

                // Same recomputation as in the low-bit setter, so after either half is set the
                // combined field reflects both shared bits.
                _rCoupledOptimization2Mode = (byte)(((UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[2].Red, 5, 5) << 1) |
                UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[3].Red, 8, 8)));

                this.RaisePropertyChanged("RCoupledOptimization2Mode");
            }
        }
        /// <summary>
        /// G: 模式高位
        /// </summary>
        private byte _GCoupledOptimization2ModeHigh;
        /// <summary>
        /// G: 模式高位
        /// </summary>
        public byte GCoupledOptimization2ModeHigh
        {
            get
            {
                return this._GCoupledOptimization2ModeHigh;
            }
            set
            {
                this._GCoupledOptimization2ModeHigh = value;

                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    new UCPropertyNotifyModel ()
                    {
                        Index = 2,
                        RGBType = RGBType.G,
                        StartBitIndex = 5,
                        EndBitIndex = 5,
                        Value = (int)value
                    }
                });

                // Green recomputation, high bit from group 2 and low bit from group 3.
                _gCoupledOptimization2Mode = (byte)(((UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[2].Green, 5, 5) << 1) |
                UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[3].Green, 8, 8)));

                this.RaisePropertyChanged("GCoupledOptimization2Mode");
            }
        }
        /// <summary>
        /// B: 模式高位
        /// </summary>
        private byte _BCoupledOptimization2ModeHigh;
        /// <summary>
        /// B: 模式高位
        /// </summary>
        public byte BCoupledOptimization2ModeHigh
        {
            get
            {
                return this._BCoupledOptimization2ModeHigh;
            }
            set
            {
                this._BCoupledOptimization2ModeHigh = value;

                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                {
                    new UCPropertyNotifyModel ()
                    {
                        Index = 2,
                        RGBType = RGBType.B,
                        StartBitIndex = 5,
                        EndBitIndex = 5,
                        Value = (int)value
                    }
                });

                // Blue recomputation, high bit from group 2 and low bit from group 3.
                _bCoupledOptimization2Mode = (byte)(((UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[2].Blue, 5, 5) << 1) |
                UIntOperation.GetBitsValue(_recieverConstData.ChipRegisterGroups[3].Blue, 8, 8)));

                this.RaisePropertyChanged("BCoupledOptimization2Mode");
            }
        }

        /// <summary>
        /// 模式（综合）
        /// </summary>
        private byte _rCoupledOptimization2Mode;
        /// <summary>
        /// 模式（综合）
        /// </summary>
        public byte RCoupledOptimization2Mode
        {
            get
            {
                return this._rCoupledOptimization2Mode;
            }
            set
            {
                // The guard compares against the combined field, which the two bit setters also
                // rewrite from the shared receiver data.
                if (this._rCoupledOptimization2Mode == value)
                {
                    return;
                }
                this._rCoupledOptimization2Mode = value;
                // Splits a combined mode of 0 to 3 into two bits: 2 gives high 1 and low 0, and 3
                // gives 1 and 1. The high bit is assigned first. Each bit setter reports its bit,
                // then recomputes this field from the shared receiver data.
                RCoupledOptimization2ModeHigh = (byte)((value >> 1) & 0x01);
                RCoupledOptimization2ModeLow = (byte)(value & 0x01);

                this.RaisePropertyChanged("RCoupledOptimization2Mode");
            }
        }

        /// <summary>
        /// 模式（综合）
        /// </summary>
        private byte _gCoupledOptimization2Mode;
        /// <summary>
        /// 模式（综合）
        /// </summary>
        public byte GCoupledOptimization2Mode
        {
            get
            {
                return this._gCoupledOptimization2Mode;
            }
            set
            {
                if (this._gCoupledOptimization2Mode == value)
                {
                    return;
                }
                this._gCoupledOptimization2Mode = value;
                // Green split: for a mode of 1, high becomes 0 and low becomes 1.
                GCoupledOptimization2ModeHigh = (byte)((value >> 1) & 0x01);
                GCoupledOptimization2ModeLow = (byte)(value & 0x01);

                this.RaisePropertyChanged("GCoupledOptimization2Mode");
            }
        }

        /// <summary>
        /// 模式（综合）
        /// </summary>
        private byte _bCoupledOptimization2Mode;
        /// <summary>
        /// 模式（综合）
        /// </summary>
        public byte BCoupledOptimization2Mode
        {
            get
            {
                return this._bCoupledOptimization2Mode;
            }
            set
            {
                if (this._bCoupledOptimization2Mode == value)
                {
                    return;
                }
                this._bCoupledOptimization2Mode = value;
                // Blue split, with the high bit taken from value bit 1 and the low bit from value
                // bit 0.
                BCoupledOptimization2ModeHigh = (byte)((value >> 1) & 0x01);
                BCoupledOptimization2ModeLow = (byte)(value & 0x01);

                this.RaisePropertyChanged("BCoupledOptimization2Mode");
            }
        }
        #endregion

        #region 寄存器2

        /// <summary>
        /// 当前档位
        /// </summary>
        private byte _rCurrentGear;
        /// <summary>
        /// R: 当前档位
        /// </summary>
        public byte RCurrentGear
        {
            get
            {
                return this._rCurrentGear;
            }
            set
            {
                if (this._rCurrentGear == value)
                {
                    return;
                }

                this._rCurrentGear = value;

                // Group 2 bits 15..14, matching the four-entry current level source.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.R,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("RCurrentGear");
            }
        }

        /// <summary>
        /// 当前档位
        /// </summary>
        private byte _gCurrentGear;
        /// <summary>
        /// G: 当前档位
        /// </summary>
        public byte GCurrentGear
        {
            get
            {
                return this._gCurrentGear;
            }
            set
            {
                if (this._gCurrentGear == value)
                {
                    return;
                }

                this._gCurrentGear = value;

                // G word, group 2 bits 15..14.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.G,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("GCurrentGear");
            }
        }

        /// <summary>
        /// 当前档位
        /// </summary>
        private byte _bCurrentGear;
        /// <summary>
        /// B: 当前档位
        /// </summary>
        public byte BCurrentGear
        {
            get
            {
                return this._bCurrentGear;
            }
            set
            {
                if (this._bCurrentGear == value)
                {
                    return;
                }

                this._bCurrentGear = value;

                // B word, group 2 bits 15..14.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.B,
                    StartBitIndex = 15,
                    EndBitIndex = 14,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("BCurrentGear");
            }
        }

        /// <summary>
        /// 恒流拐点电压
        /// </summary>
        private byte _rConstantCurrentInflectionPoint;
        /// <summary>
        /// R: 恒流拐点电压
        /// </summary>
        public byte RConstantCurrentInflectionPoint
        {
            get
            {
                return this._rConstantCurrentInflectionPoint;
            }
            set
            {
                if (this._rConstantCurrentInflectionPoint == value)
                {
                    return;
                }

                this._rConstantCurrentInflectionPoint = value;

                // Group 2 bits 13..12. Selector value 0 is 0.5V and value 3 is 0.2V.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.R,
                    StartBitIndex = 13,
                    EndBitIndex = 12,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("RConstantCurrentInflectionPoint");
            }
        }

        /// <summary>
        /// 恒流拐点电压
        /// </summary>
        private byte _gConstantCurrentInflectionPoint;
        /// <summary>
        /// G: 恒流拐点电压
        /// </summary>
        public byte GConstantCurrentInflectionPoint
        {
            get
            {
                return this._gConstantCurrentInflectionPoint;
            }
            set
            {
                if (this._gConstantCurrentInflectionPoint == value)
                {
                    return;
                }

                this._gConstantCurrentInflectionPoint = value;

                // G word, group 2 bits 13..12.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.G,
                    StartBitIndex = 13,
                    EndBitIndex = 12,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("GConstantCurrentInflectionPoint");
            }
        }

        /// <summary>
        /// 恒流拐点电压
        /// </summary>
        private byte _bConstantCurrentInflectionPoint;
        /// <summary>
        /// B: 恒流拐点电压
        /// </summary>
        public byte BConstantCurrentInflectionPoint
        {
            get
            {
                return this._bConstantCurrentInflectionPoint;
            }
            set
            {
                if (this._bConstantCurrentInflectionPoint == value)
                {
                    return;
                }

                this._bConstantCurrentInflectionPoint = value;
                // B word, group 2 bits 13..12.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.B,
                    StartBitIndex = 13,
                    EndBitIndex = 12,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("BConstantCurrentInflectionPoint");
            }
        }
        #endregion

        #region 灰阶寄存器3 节能模式

        /// <summary>
        /// 节能模式
        /// </summary>
        private byte _rSelectedEnergyMode;
        /// <summary>
        /// R: 节能模式
        /// </summary>
        public byte RSelectedEnergyMode
        {
            get
            {
                return this._rSelectedEnergyMode;
            }
            set
            {
                if (this._rSelectedEnergyMode == value)
                {
                    return;
                }

                this._rSelectedEnergyMode = value;

                // Translates the selector index into the register code, the reverse of
                // UpdateEnergyMode: 0 writes 3, 1 writes 1, and any other value writes 0 into bits
                // 7..5 of group 3.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.R,
                    StartBitIndex = 7,
                    EndBitIndex = 5,
                    Value = value == 0 ? 3 : (value == 1 ? 1 : 0)
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("RSelectedEnergyMode");
            }
        }

        /// <summary>
        /// 节能模式
        /// </summary>
        private byte _gSelectedEnergyMode;
        /// <summary>
        /// G: 节能模式
        /// </summary>
        public byte GSelectedEnergyMode
        {
            get
            {
                return this._gSelectedEnergyMode;
            }
            set
            {
                if (this._gSelectedEnergyMode == value)
                {
                    return;
                }

                this._gSelectedEnergyMode = value;

                // G word, with the same index-to-code translation into group 3 bits 7..5.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.G,
                    StartBitIndex = 7,
                    EndBitIndex = 5,
                    Value = value == 0 ? 3 : (value == 1 ? 1 : 0)
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("GSelectedEnergyMode");
            }
        }

        /// <summary>
        /// 节能模式
        /// </summary>
        private byte _bSelectedEnergyMode;
        /// <summary>
        /// B: 节能模式
        /// </summary>
        public byte BSelectedEnergyMode
        {
            get
            {
                return this._bSelectedEnergyMode;
            }
            set
            {
                if (this._bSelectedEnergyMode == value)
                {
                    return;
                }

                this._bSelectedEnergyMode = value;

                // B word, with the same index-to-code translation into group 3 bits 7..5.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.B,
                    StartBitIndex = 7,
                    EndBitIndex = 5,
                    Value = value == 0 ? 3 : (value == 1 ? 1 : 0)
                };

                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("BSelectedEnergyMode");
            }
        }

        #endregion

        #region 灰阶寄存器3 
        /// <summary>
        /// 扫描模式
        /// </summary>
        private bool _rScanMode;
        /// <summary>
        /// R: 扫描模式
        /// </summary>
        public bool RScanMode
        {
            get
            {
                return this._rScanMode;
            }
            set
            {
                if (this._rScanMode == value)
                {
                    return;
                }

                this._rScanMode = value;

                // Group 3 bit 2, with true written as 1 and false as 0.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.R,
                    StartBitIndex = 2,
                    EndBitIndex = 2,
                    Value = value ? 1 : 0
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("RScanMode");
            }
        }

        /// <summary>
        /// 扫描模式
        /// </summary>
        private bool _gScanMode;
        /// <summary>
        /// G: 扫描模式
        /// </summary>
        public bool GScanMode
        {
            get
            {
                return this._gScanMode;
            }
            set
            {
                if (this._gScanMode == value)
                {
                    return;
                }

                this._gScanMode = value;

                // G word, group 3 bit 2.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.G,
                    StartBitIndex = 2,
                    EndBitIndex = 2,
                    Value = value ? 1 : 0
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("GScanMode");
            }
        }

        /// <summary>
        /// 扫描模式
        /// </summary>
        private bool _bScanMode;
        /// <summary>
        /// B: 扫描模式
        /// </summary>
        public bool BScanMode
        {
            get
            {
                return this._bScanMode;
            }
            set
            {
                if (this._bScanMode == value)
                {
                    return;
                }

                this._bScanMode = value;
                // B word, group 3 bit 2.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 3,
                    RGBType = RGBType.B,
                    StartBitIndex = 2,
                    EndBitIndex = 2,
                    Value = value ? 1 : 0
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                this.RaisePropertyChanged("BScanMode");
            }
        }
        #endregion

        #region 灰阶寄存器2

        /// <summary>
        /// 开短路检测电压
        /// </summary>
        private byte _rOpenTestVoltage;
        /// <summary>
        /// R: 开短路检测电压
        /// </summary>
        public byte ROpenTestVoltage
        {
            get
            {
                return this._rOpenTestVoltage;
            }
            set
            {
                if (this._rOpenTestVoltage == value)
                {
                    return;
                }

                this._rOpenTestVoltage = value;

                // Group 2 bits 9..8, covering the four voltages of the open test voltage source.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.R,
                    StartBitIndex = 9,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("ROpenTestVoltage");
            }
        }

        /// <summary>
        /// 开短路检测电压
        /// </summary>
        private byte _gOpenTestVoltage;
        /// <summary>
        /// G: 开短路检测电压
        /// </summary>
        public byte GOpenTestVoltage
        {
            get
            {
                return this._gOpenTestVoltage;
            }
            set
            {
                if (this._gOpenTestVoltage == value)
                {
                    return;
                }

                this._gOpenTestVoltage = value;

                // G word, group 2 bits 9..8.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.G,
                    StartBitIndex = 9,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("GOpenTestVoltage");
            }
        }

        /// <summary>
        /// 开短路检测电压
        /// </summary>
        private byte _bOpenTestVoltage;
        /// <summary>
        /// B: 开短路检测电压
        /// </summary>
        public byte BOpenTestVoltage
        {
            get
            {
                return this._bOpenTestVoltage;
            }
            set
            {
                if (this._bOpenTestVoltage == value)
                {
                    return;
                }

                this._bOpenTestVoltage = value;

                // B word, group 2 bits 9..8.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 2,
                    RGBType = RGBType.B,
                    StartBitIndex = 9,
                    EndBitIndex = 8,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });
                this.RaisePropertyChanged("BOpenTestVoltage");
            }
        }
        #endregion

        /// <summary>
        /// A single flag for all channels. SetUCPropertyValue sets it from the R word of group 1,
        /// and the bad-point send paths read it to choose the bytes they send.
        /// </summary>
        private bool _removeBadPointEn;
        public bool RemoveBadPointEn
        {
            get
            {
                return this._removeBadPointEn;
            }
            set
            {
                if (this._removeBadPointEn == value)
                {
                    return;
                }

                this._removeBadPointEn = value;

                // RGBType.RGB applies bit 4 of group 1 to all three channel words in one edit.
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
                    {
                        new UCPropertyNotifyModel()
                        {
                            Index=1,
                            RGBType = RGBType.RGB,
                            StartBitIndex = 4,
                            EndBitIndex = 4,
                            Value = value ? 1 : 0
                        }
                    });

                this.RaisePropertyChanged("RemoveBadPointEn");
            }
        }
        #region 当前增益
        /// <summary>
        /// R: 当前增益
        /// </summary>
        private ushort _rCurrentGain;
        /// <summary>
        /// R: 当前增益
        /// </summary>
        public ushort RCurrentGain
        {
            get
            {
                return this._rCurrentGain;
            }
            set
            {
                // This equality check is what ends the synchronised-adjust chain below.
                if (this._rCurrentGain == value)
                {
                    return;
                }

                this._rCurrentGain = value;

                // Group 0 bits 5..0 form a six-bit field, so 0 to 63. That is the same range as
                // the 64-step gain table.
                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 0,
                    RGBType = RGBType.R,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                //当前增益要滞后使用（GalaSoft的更新寄存器会拿_recieverConstData存储的最新寄存器覆盖界面的寄存器）
                _recieverConstData.ChipRegisterGroups[0].Red = UIntOperation.SetBitsValue(
                    _recieverConstData.ChipRegisterGroups[0].Red, 5, 0, value);

                this.RaisePropertyChanged("RCurrentGain");

                //同步调节的实现
                if (SynAdjustEnable)
                {
                    // With synchronised adjust on, setting R to 30 while G and B are 10 first sets
                    // G to 30. G's setter sets R, already 30, and B to 30; B's setter finds both
                    // equal and returns. The B assignment here then returns as well.
                    GCurrentGain = value; BCurrentGain = value;
                }
            }
        }

        /// <summary>
        /// G: 当前增益
        /// </summary>
        private ushort _gCurrentGain;
        /// <summary>
        /// G: 当前增益
        /// </summary>
        public ushort GCurrentGain
        {
            get
            {
                return this._gCurrentGain;
            }
            set
            {
                if (this._gCurrentGain == value)
                {
                    return;
                }

                this._gCurrentGain = value;

                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 0,
                    RGBType = RGBType.G,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                //当前增益要滞后使用（GalaSoft的更新寄存器会拿_recieverConstData存储的最新寄存器覆盖界面的寄存器）
                _recieverConstData.ChipRegisterGroups[0].Green = UIntOperation.SetBitsValue(
                    _recieverConstData.ChipRegisterGroups[0].Green, 5, 0, value);

                this.RaisePropertyChanged("GCurrentGain");

                //同步调节的实现
                if (SynAdjustEnable)
                {
                    // Mirror of the R case: the other two channels follow G, and the equality
                    // checks stop the chain after one pass.
                    RCurrentGain = value; BCurrentGain = value;
                }
            }
        }

        /// <summary>
        /// B: 当前增益
        /// </summary>
        private ushort _bCurrentGain;
        /// <summary>
        /// B: 当前增益
        /// </summary>
        public ushort BCurrentGain
        {
            get
            {
                return this._bCurrentGain;
            }
            set
            {
                if (this._bCurrentGain == value)
                {
                    return;
                }

                this._bCurrentGain = value;

                UCPropertyNotifyModel ucModel = new UCPropertyNotifyModel()
                {
                    Index = 0,
                    RGBType = RGBType.B,
                    StartBitIndex = 5,
                    EndBitIndex = 0,
                    Value = (int)value
                };
                UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>() { ucModel });

                //当前增益要滞后使用（GalaSoft的更新寄存器会拿_recieverConstData存储的最新寄存器覆盖界面的寄存器）
                _recieverConstData.ChipRegisterGroups[0].Blue = UIntOperation.SetBitsValue(
                    _recieverConstData.ChipRegisterGroups[0].Blue, 5, 0, value);

                this.RaisePropertyChanged("BCurrentGain");

                //同步调节的实现
                if (SynAdjustEnable)
                {
                    // The other two channels follow B; the values already match afterwards, so the
                    // nested setters return immediately.
                    RCurrentGain = value; GCurrentGain = value;
                }
            }
        }

        /// <summary>
        /// 是否同步调节
        /// </summary>
        private bool _synAdjustEnable = false;
        /// <summary>
        /// 是否同步调节
        /// </summary>
        private bool SynAdjustEnable
        {
            // Private, so no binding can change it. SetGainInfo is the only code here that assigns
            // it, and it starts false.
            get
            {
                return this._synAdjustEnable;
            }
            set
            {
                if (this._synAdjustEnable == value)
                {
                    return;
                }
                this._synAdjustEnable = value;
                this.RaisePropertyChanged("SynAdjustEnable");
            }
        }
        #endregion

        #region 坏点去除

        /// <summary>
        /// 坏点去除命令
        /// </summary>
        private RelayCommand _chkBoxBadPointRemoveEnCommond = null;
        /// <summary>
        /// 坏点去除命令
        /// </summary>
        public RelayCommand ChkBoxBadPointRemoveEnCommond
        {
            get
            {
                if (_chkBoxBadPointRemoveEnCommond == null)
                {
                    // Created on first read and cached, so every reader gets the same command
                    // instance.
                    _chkBoxBadPointRemoveEnCommond = new RelayCommand(() =>
                    {
                        CheckBox_Click();
                    });
                }
                return _chkBoxBadPointRemoveEnCommond;
            }
        }

        /// <summary>
        /// 坏点去除checkbox点击
        /// </summary>
        private void CheckBox_Click()
        {
            //判断当前连接方式
            var equipmentMode = Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode;

            // Connection modes whose numeric value is above 3 send nothing.
            if ((int)equipmentMode > 3)
            {
                return;
            }

            SendRemoveCheckBadPointsDataV3();
        }

        /// <summary>
        /// 发送删除标志数据
        /// </summary>
        private void SendRemoveCheckBadPointsDataV3()
        {
            // Without a scan board accessor, nothing is sent.
            if (SendScanBoardParameters.Instance.Accessor == null)
            {
                return;
            }
            // Chip registers and the six bad-point frames go out before the flag byte below.
            SendBadPointICparam();

            // A one-byte flag chosen by RemoveBadPointEn, sent to the same address as in the other
            // bad-point paths.
            var resultRemBadflag = SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3()
            {
                ScanboardAddr = 0x020001A9,
                DataThree = new byte[] { (byte)(RemoveBadPointEn ? 0x5A : 0x54) }
            }, true, null, isBroadcast: false, clientTimeout: 30000);
        }
        /// <summary>
        /// 发送坏点去除IC参数
        /// </summary>
        private void SendBadPointICparam()
        {
            if (listPackage == null)
            {
                // Created on the first call and kept for the lifetime of the instance.
                listPackage = new List<IPackage>();
            }

            //发送芯片寄存器
            var chipReigsterModels = ((ChipAbstract<Chip_CFD335B_ND_Capability>)CommonConstValue.Instance.ReceiverCardInstance.ChipList[CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex]).Register;
            // Takes the register models of the chip currently selected on the receiver card. The
            // cast throws InvalidCastException if that chip is not the CFD335B ND capability type.
            for (int j = 0; j < chipReigsterModels.Count; j++)
            {
                var reg = chipReigsterModels[j].Registers;
                //6个
                var dataThree = ChipRegisterHelper.GetSpecialGroupBytes(reg);
                // Each register model gets its own address: the base plus 0x2000 per position.
                // Model 0 goes to the base, model 1 to base + 8192, and model 2 to base + 16384.
                ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
                {
                    ScanboardAddr = (uint)(922747904 + 0x2000 * j),
                    DataThree = dataThree
                }, true, null, isBroadcast: false, clientTimeout: 30000);
            }

            #region Model:Addr=0x32 3.  7x=F是RGB
            // Three six-byte frames go to the same address and differ only in their first byte.
            // The last byte is set to 0x10 when removal is enabled and 0x00 otherwise.
            var regs1 = new byte[6] { 0x08, 0x00, 0x00, 0x1B, 0xEF, 0x00 };
            regs1[5] = (byte)(RemoveBadPointEn ? 0x10 : 0x00);

            var reg1 = SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = 0x010000B5,
                DataThree = regs1
            }, true, null, isBroadcast: false, clientTimeout: 30000);
            #endregion

            #region Model:Addr =0x32 3.  7x==F是RGB
            var regs2 = new byte[6] { 0x0A, 0x00, 0x00, 0x1B, 0xEF, 0x00 };
            regs2[5] = (byte)(RemoveBadPointEn ? 0x10 : 0x00);

            var reg2 = SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = 0x010000B5,
                DataThree = regs2
            }, true, null, isBroadcast: false, clientTimeout: 30000);
            #endregion

            #region 4 Model:Addr=0x32 3.  7x==F是RGB
            var regs3 = new byte[6] { 0x0C, 0x00, 0x00, 0x1B, 0xEF, 0x00 };
            regs3[5] = (byte)(RemoveBadPointEn ? 0x10 : 0x00);

            var reg3 = SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = 0x010000B5,
                DataThree = regs3
            }, true, null, isBroadcast: false, clientTimeout: 30000);
            #endregion

            #region 1）第一组，通过6’h88[5]切换，为了尽快响应，该切换操作尽量集中在一定时间段内按照自上而下的顺序写入到接收卡，但每个设置值之间尽量控制时间在10us以内  Model:7x32  Addr:0x37  3. 7x==F是RGB
            // A second series of three frames uses the same last-byte rule. They are kept
            // consecutive and in this order, as the region text requires.
            var regs = new byte[6] { 0x88, 0x0E, 0x20, 0x37, 0xEF, 0x00 };
            regs[5] = (byte)(RemoveBadPointEn ? 0x10 : 0x00);
            var result1 = SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = 0x010000B5,
                DataThree = regs
            }, true, null, isBroadcast: false, clientTimeout: 30000);
            #endregion

            #region 1）第一组，通过6’h88[5]切换，为了尽快响应，该切换操作尽量集中在一定时间段内按照自上而下的顺序写入到接收卡，但每个设置值之间尽量控制时间在10us以内  Model:7x32  Addr:0x37  3. 7x==F是RGB
            var regs5 = new byte[6] { 0x8A, 0x0E, 0x20, 0x37, 0xEF, 0x00 };
            regs5[5] = (byte)(RemoveBadPointEn ? 0x10 : 0x00);
            var result5 = SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = 0x010000B5,
                DataThree = regs5
            }, true, null, isBroadcast: false, clientTimeout: 30000);
            #endregion

            #region 1）第一组，通过6’h88[5]切换，为了尽快响应，该切换操作尽量集中在一定时间段内按照自上而下的顺序写入到接收卡，但每个设置值之间尽量控制时间在10us以内  Model:7x32  Addr:0x37  3. 7x==F是RGB
            var regs6 = new byte[6] { 0x8C, 0x0E, 0x20, 0x37, 0xEF, 0x00 };
            regs6[5] = (byte)(RemoveBadPointEn ? 0x10 : 0x00);
            var result6 = SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = 0x010000B5,
                DataThree = regs6
            }, true, null, isBroadcast: false, clientTimeout: 30000);
            #endregion
            // Any nonzero result from the six frames shows a failure status window for one second.
            // Thread.Sleep blocks the calling thread for that second, and the flag below is still
            // sent afterwards.
            if (reg1 != 0 || reg2 != 0 || reg3 != 0 || result1 != 0 || result5 != 0 || result6 != 0)
            {
                Nova.Base.SplashToWPF.Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("发送失败，请检查设备连接状态！", "Device_SendFialPleaseLink");
                Nova.Base.SplashToWPF.Splasher.Show(typeof(Nova.Base.SplashToWPF.WaitWindow));
                System.Threading.Thread.Sleep(1000);
                Nova.Base.SplashToWPF.Splasher.Close();
            }

            // The last write of this method is the same one-byte flag, chosen by RemoveBadPointEn.
            var resultRemBadflag = SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3()
            {
                ScanboardAddr = 0x020001A9,
                DataThree = new byte[] { (byte)(RemoveBadPointEn ? 0x5A : 0x54) }
            }, true, null, isBroadcast: false, clientTimeout: 30000);
        }
        /// <summary>
        /// 坏点去除
        /// </summary>
        private RelayCommand _btnBadPointRemoveCommond = null;
        /// <summary>
        /// 坏点去除
        /// </summary>
        public RelayCommand BtnBadPointRemoveCommond
        {
            get
            {
                if (_btnBadPointRemoveCommond == null)
                {
                    // Created lazily and cached, like the checkbox command.
                    _btnBadPointRemoveCommond = new RelayCommand(() =>
                    {
                        RemoveBadPointsSend();
                    });
                }
                return _btnBadPointRemoveCommond;
            }
        }

        /// <summary>
        /// 删除屏体坏点(Send)
        /// </summary>
        private void RemoveBadPointsSend()
        {
            // Everything runs inside one try, so no exception escapes the command. A failed lookup
            // or send ends in the failure message and a logged stack trace.
            try
            {
                // Needs both the scan board accessor and a selected chip; otherwise it returns
                // without showing any message.
                if (ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor == null || ChipCommon.ConstValue.NowSelectChipCommon == null)
                    return;
                var chip = ChipCommon.ConstValue.NowSelectChipCommon;
                var currentFrame = Common.Params.ConstValue.Instance.CurrentFrame;
                // Reads the selected frequency entry by SelectIndex. An out-of-range index throws
                // inside the try and ends as the failure message.
                var minFrame = chip.FrequencyDefaults[chip.SelectIndex].RangeValueMin;
                var maxFrame = chip.FrequencyDefaults[chip.SelectIndex].RangeValueMax;
                var disableFrame = chip.FrequencyDefaults[chip.SelectIndex].FixedValue;

                //4code特殊处理设置坏点，当帧频不能被整除时，拆分成接近3840的小帧频   并下发去除坏点命令
                var resultBadPoints = ChipHelper.SetBadPointRegiserAndSend(_receiverCard);

                #region 发送坏点标志位1 5AH:启用   54H：关闭
                // Flag byte chosen by RemoveBadPointEn. It is sent after the chip helper's
                // register work and before the scan board data.
                var resultSetBadFlag = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3()
                {
                    ScanboardAddr = 0x020001A9,
                    DataThree = new byte[] { (byte)(RemoveBadPointEn ? 0x5A : 0x54) }
                }, true, null, isBroadcast: false, clientTimeout: 30000);
                #endregion

                byte[] sendDatas;
                PackageResult result1;

                #region 1）第一组，通过6’h88[5]切换，为了尽快响应，该切换操作尽量集中在一定时间段内按照自上而下的顺序写入到接收卡，但每个设置值之间尽量控制时间在10us以内  Model:7x32  Addr:0x37  3. 7x==F是RGB
                // Scan board data with two bytes replaced, as built by
                // GetRemoveBad3720_5000RegsBytes, sent to its own address.
                sendDatas = GetRemoveBad3720_5000RegsBytes();
                result1 = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3()
                {
                    ScanboardAddr = 0x37205000,
                    DataThree = sendDatas
                }, true, null, isBroadcast: false, clientTimeout: 30000);
                #endregion

                #region 6）最后一组，发生坏点去除命令
                // The single byte 2 at this address is the last send, after the flag and the scan
                // board data.
                var result6i = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new PackageRequestV3()
                {
                    ScanboardAddr = 0x0100009E,
                    DataThree = new byte[] { 2 }
                }, true, null, isBroadcast: false, clientTimeout: 30000);
                #endregion
                // Success requires both the helper result and this final command's result to be
                // zero.
                if (result6i != 0 || resultBadPoints != 0)
                {
                    Controls.MessageBox.NovaMessageBox.ShowError(LangStrResource.ModeBase.GetLangStrEx("去除坏点失败", "Chip_RemoveFail"));
                }
                else
                {
                    Controls.MessageBox.NovaMessageBox.ShowSuccess(LangStrResource.ModeBase.GetLangStrEx("去除坏点成功", "Chip_RemoveSuccess"));
                }
            }
            catch (Exception ex)
            {
                // Logs only the stack trace, then shows the same failure message as a nonzero
                // result would.
                LogHelper.WriteLog(new MsgInfo { Content = "去除坏点失败-" + ex.StackTrace });
                Controls.MessageBox.NovaMessageBox.ShowError(LangStrResource.ModeBase.GetLangStrEx("去除坏点失败", "Chip_RemoveFail"));
            }
        }

        /// <summary>
        /// 获取3720快窗标识
        /// </summary>
        /// <returns></returns>
        private static byte[] GetRemoveBad3720_5000RegsBytes()
        {
            var receivercard = CommonConstValue.Instance.ReceiverCardInstance;
            // Builds the scan board data for the current receiver card. The returned array must
            // hold at least 232 bytes for the two writes below, or indexing throws;
            // RemoveBadPointsSend catches that.
            var regs = Nova.SampleFrameWork.Common.NormalSingleton<ScanBoardAccessor.ReceiverCardOperate>.Instance.ScanboardCbbData(CommonConstValue.Instance.ReceiverCardInstance, false);

            // Overwrites offsets 123 and 231 with fixed bytes; every other byte keeps the built
            // value.
            regs[123] = 0x12;
            regs[231] = 0x92;

            return regs;
        }

        #endregion

        /// <summary>
        /// Applies a stored gain set; null is ignored. The sync flag is set before the three gains,
        /// so with sync on each assignment pulls the other channels along. For example, RGain 10,
        /// GGain 12 and BGain 14 all end as 14. With sync off, each channel keeps its own value.
        /// </summary>
        public void SetGainInfo(GainInfo gainInfo)
        {
            if (gainInfo == null)
            {
                return;
            }
            _gainInfo = gainInfo;

            SynAdjustEnable = _gainInfo.IsSynAdjust;
            // The gains are cast to ushort before assignment; they are expected within the six-bit
            // range 0 to 63 that the gain field holds.
            RCurrentGain = (ushort)_gainInfo.RGain;
            GCurrentGain = (ushort)_gainInfo.GGain;
            BCurrentGain = (ushort)_gainInfo.BGain;
        }

        /// <summary>
        /// Refreshes and returns the same GainInfo object every time, creating it only on first
        /// use. A caller keeping an earlier result therefore also sees later values.
        /// </summary>
        public GainInfo GetGainInfo()
        {
            if (_gainInfo == null)
            {
                _gainInfo = new GainInfo();
            }
            _gainInfo.IsSynAdjust = SynAdjustEnable;
            _gainInfo.RGain = RCurrentGain;
            _gainInfo.GGain = GCurrentGain;
            _gainInfo.BGain = BCurrentGain;
            return _gainInfo;
        }

        /// <summary>
        /// Shared between SetGainInfo and GetGainInfo, so a set followed by a get returns the same
        /// object, refreshed from the current properties.
        /// </summary>
        GainInfo _gainInfo = null;
        CurrentGainStepInfo _gainStepInfo = null;

        /// <summary>
        /// Starts with the table built in the constructor. Assigning a new table raises
        /// PropertyChanged without an equality check.
        /// </summary>
        public CurrentGainStepInfo GainStepInfo
        {
            get
            {
                return _gainStepInfo;
            }
            set
            {
                _gainStepInfo = value;
                this.RaisePropertyChanged("GainStepInfo");
            }
        }

        /// <summary>
        /// Builds 64 steps, matching the six-bit gain field. Each step maps register value i to
        /// gain (i + 17) / 80.
        /// </summary>
        public CurrentGainStepInfo CreateDefineCurrentGainStepInfo()
        {
            CurrentGainStepInfo gainStepInfo = new CurrentGainStepInfo();
            gainStepInfo.TotalStep = 64;

            for (int i = 0; i < gainStepInfo.TotalStep; i++)
            {
                var mapping = new RegistorGainMapping();
                mapping.RegistorValue = (byte)i;
                // Step 0 gives 17/80 = 0.2125, step 3 gives 0.25, and step 63 gives 80/80 = 1.0,
                // so gains rise by 0.0125 per step.
                mapping.CurrentGain = (i + 17f) / 80;
                gainStepInfo.GainStepMapping.Add(i, mapping);
            }

            return gainStepInfo;
        }

        public CurrentGainStepInfo GetGainStepInfo()
        {
            return GainStepInfo;
        }

        public DefaultGain GetDefaultGain()
        {
            // The same fixed level for all three channels, independent of the current registers.
            return new DefaultGain
            {
                RLevel = 0x7C,
                GLevel = 0x7C,
                BLevel = 0x7C
            };
        }

        #region  恢复默认

        /// <summary>
        /// 恢复默认
        /// </summary>
        private RelayCommand _btnSettingDefault = null;
        /// <summary>
        /// 恢复默认
        /// </summary>
        public RelayCommand BtnSettingDefault
        {
            get
            {
                if (_btnSettingDefault == null)
                {
                    _btnSettingDefault = new RelayCommand(() =>
                    {
                        // RegisterList is read when the command runs, not when it is created, so
                        // the command uses the list loaded most recently.
                        SetRegisterDefaultValue(RegisterList);
                    });
                }

                return _btnSettingDefault;
            }
        }

        /// <summary>
        /// 设置当前帧频的默认寄存器值
        /// </summary>
        /// <param name="registers">寄存器组</param>
        private void SetRegisterDefaultValue(List<ChipCommon.Model.Register> registers)
        {
            //判断当前是否为全局
            if (NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("提示", "CabinetStr_Tip"),
                LangStrResource.ModeBase.GetLangStrEx("确认将当前帧频寄存器参数恢复至默认吗？", "Cabinet_SendanryConfirm"),
                MessageBoxButton.OKCancel) != true)
            {
                // Cancelling the confirmation leaves everything unchanged.
                return;
            }

            if (registers == null || registers.Count == 0)
            {
                // A missing or empty register list is logged, and nothing is restored.
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "CFD335B 芯片RegisterList为空",
                    Content = "Function = OnRestoreDefault",
                    ErrLevel = ErrLevel.Error
                });
                return;
            }

            // Default values come from a receiver card chosen by the driver chip type of the first
            // module. Only the first module is consulted.
            int colorType = CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType;
            //获取四代480帧颜色值
            var recelverCard = FourthChipLoader.GetFourthGenerationReceiverCard(ModuleChipTypeHelpher.Parse(colorType));

            if (recelverCard == null)
            {
                // When no default card exists for that chip type, the failure is logged and the
                // restore stops before any register changes.
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "CFD335B 芯片未拿到默认接收卡对象",
                    Content = "Function = SetRegisterDefaultValue",
                    ErrLevel = ErrLevel.Error
                });
                return;
            }

            // These fields are read from the current receiver data before the registers are
            // overwritten with defaults, so they survive the restore. ScanType is stored minus
            // one, for example 16 becomes 15, written to bits 11..6 of group 0.
            var index = (int)this._recieverConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType - 1;
            // Fields kept from the R words across the restore: group 0 bits 13..12, group 1 bits
            // 1..0, group 4 bits 7..6 and 5..0, and group 5 bit 2.
            var high1 = (int)UIntOperation.GetBitsValue(this._recieverConstData.ChipRegisterGroups[0].Red, 13, 12);
            var low4 = (int)UIntOperation.GetBitsValue(this._recieverConstData.ChipRegisterGroups[1].Red, 1, 0);
            var high3 = (int)UIntOperation.GetBitsValue(this._recieverConstData.ChipRegisterGroups[4].Red, 7, 6);
            var low3 = (int)UIntOperation.GetBitsValue(this._recieverConstData.ChipRegisterGroups[4].Red, 5, 0);
            var bits2 = (int)UIntOperation.GetBitsValue(this._recieverConstData.ChipRegisterGroups[5].Red, 2, 2);
            // Three more kept fields come from the VRed words: group 0 bit 9, group 0 bits 8..2,
            // and group 1 bits 4..0.
            var high1v = (int)UIntOperation.GetBitsValue(this._recieverConstData.ChipRegisterGroups[0].VRed, 9, 9);
            var low4v = (int)UIntOperation.GetBitsValue(this._recieverConstData.ChipRegisterGroups[0].VRed, 8, 2);
            var low3v = (int)UIntOperation.GetBitsValue(this._recieverConstData.ChipRegisterGroups[1].VRed, 4, 0);

            // Copies the default Red, Green, Blue and VRed words over the shown registers in
            // place, so the list's own objects change.
            var tempRegisterGroups = recelverCard.ConstData.ChipRegisterGroups;
            // Copies only as many groups as both sides have, and extra shown registers keep their
            // old words. For example, 6 shown and 8 default groups copies 6.
            var useLen = Math.Min(registers.Count, tempRegisterGroups.Length);
            for (var i = 0; i < useLen; i++)
            {
                registers[i].R = tempRegisterGroups[i].Red;
                registers[i].G = tempRegisterGroups[i].Green;
                registers[i].B = tempRegisterGroups[i].Blue;
                registers[i].V = tempRegisterGroups[i].VRed;
            }

            // Reapplies the kept fields to the shown registers after the default copy, so those
            // bits end with their values from before the restore. RGBType.RGB edits all three
            // colour words, and RGBType.RV targets the fields read from VRed.
            this.UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>()
            {
                new UCPropertyNotifyModel()
                {
                    Index=0 ,
                    RGBType=RGBType.RGB ,
                    StartBitIndex=11 ,
                    EndBitIndex=6 ,
                    Value=index
                },
                new UCPropertyNotifyModel()
                {
                    Index=0 ,
                    RGBType=RGBType.RGB ,
                    StartBitIndex=13 ,
                    EndBitIndex=12,
                    Value=high1
                },
                new UCPropertyNotifyModel()
                {
                    Index=1 ,
                    RGBType=RGBType.RGB ,
                    StartBitIndex=1,
                    EndBitIndex=0 ,
                    Value=low4
                },
                new UCPropertyNotifyModel()
                {
                    Index=4 ,
                    RGBType=RGBType.RGB ,
                    StartBitIndex=7 ,
                    EndBitIndex=6,
                    Value=high3
                },
                new UCPropertyNotifyModel()
                {
                    Index=4,
                    RGBType=RGBType.RGB ,
                    StartBitIndex=5 ,
                    EndBitIndex=0,
                    Value=low3
                },
                new UCPropertyNotifyModel()
                {
                    Index=5 ,
                    RGBType=RGBType.RGB ,
                    StartBitIndex=2 ,
                    EndBitIndex=2 ,
                    Value=bits2
                },
                new UCPropertyNotifyModel()
                {
                    Index=0 ,
                    RGBType=RGBType.RV ,
                    StartBitIndex=9 ,
                    EndBitIndex=9,
                    Value=high1v
                },
                new UCPropertyNotifyModel()
                {
                    Index=0 ,
                    RGBType=RGBType.RV ,
                    StartBitIndex=8 ,
                    EndBitIndex=2,
                    Value=low4v
                },
                new UCPropertyNotifyModel()
                {
                    Index=1 ,
                    RGBType=RGBType.RV ,
                    StartBitIndex=4 ,
                    EndBitIndex=0 ,
                    Value=low3v
                }
            });

            //灰阶寄存器1
            WriteRegisterHelper.WriteReceiverRegister(this._receiverCard, RGBType.RGB, index: 0,
                high: 11, low: 6, value: (uint)index);

            //灰阶寄存器1
            WriteRegisterHelper.WriteReceiverRegister(this._receiverCard, RGBType.RGB, index: 0,
                high: 13, low: 12, value: (uint)high1);

            //灰阶寄存器2 bits0-1
            WriteRegisterHelper.WriteReceiverRegister(this._receiverCard, RGBType.RGB, index: 1,
                high: 1, low: 0, value: (uint)low4);

            //灰阶寄存器5  bits6-7
            WriteRegisterHelper.WriteReceiverRegister(this._receiverCard, RGBType.RGB, index: 4,
                high: 7, low: 6, value: (uint)high3);

            //灰阶寄存器5  bits0-5
            WriteRegisterHelper.WriteReceiverRegister(this._receiverCard, RGBType.RGB, index: 4,
                high: 5, low: 0, value: (uint)low3);

            //灰阶寄存器6 bits2-2
            WriteRegisterHelper.WriteReceiverRegister(this._receiverCard, RGBType.RGB, index: 5,
                high: 2, low: 2, value: (uint)bits2);

            // The same kept VRed fields, written into the shared receiver card. The RGB writes
            // above cover the fields taken from the R words.
            WriteRegisterHelper.WriteReceiverRegister(this._receiverCard, RGBType.RV, index: 0,
                high: 9, low: 9, value: (uint)high1v);

            WriteRegisterHelper.WriteReceiverRegister(this._receiverCard, RGBType.RV, index: 0,
                high: 8, low: 2, value: (uint)low4v);

            WriteRegisterHelper.WriteReceiverRegister(this._receiverCard, RGBType.RV, index: 1,
                high: 4, low: 0, value: (uint)low3v);

            // Refreshes the bound properties from the restored words. SetUCPropertyValue reads
            // none of the kept fields, so the properties show defaults and no property displays
            // the kept bits.
            foreach (var item in registers)
            {
                SetUCPropertyValue(item);
            }

            // Reached only after every step above has run; no check of the write results comes
            // before this success message.
            NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("恢复默认值成功!", "Chip_RestoreDefaultSuccess"));
        }

        #endregion
    }
}
