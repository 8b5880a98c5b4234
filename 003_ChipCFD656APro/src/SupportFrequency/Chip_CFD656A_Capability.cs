/*
 * Exposes this chip's frequency and drive settings as bindable properties backed by receiver-card
 * registers, and recalculates the derived capability figures whenever one of them changes. Init
 * stores the register list, chip object and frequency model, builds the selection lists on the
 * first call, loads each register into its property, and then runs UpdateCapability. Most setters
 * write their register back and recalculate. UpdateCapability chooses a field frequency, runs the
 * calculator on the card, fills refresh rate, efficiency, GCLK, blank time, gray depth and
 * subfields, and finally marks out-of-range read-outs. Most counts are stored as value minus one,
 * so the UI shows the register value plus one.
 */
#region using

using System.Linq;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Public.Models;
using Chip_CFD656A_Pro.SupportFrequency2_1;
using Chip_CFD656A_Pro.Utils;
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using LangStrResource;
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

#endregion

namespace Chip_CFD656A_Pro.SupportFrequency
{
    [ChipChild("Chip_CFD656A_Pro.ExtendUI.UC_CFD656ADrive")]
    public class Chip_CFD656A_Capability : Chip_CapabilityBaseV2_1
    {
        /// <summary>
        /// Drops the chip and frequency model and unsubscribes from the language-switch event, so
        /// that event no longer holds a reference to this instance.
        /// </summary>
        public void ClearReferences()
        {
            _chip = null;
            FrequencyModel = null;
            ConstValue.SwitchLanguage -= UpdateLanguage;
        }

        public Chip_CFD656A_Capability()
        {
            _chip = null;
            _caculator = new Chip_CFD656A_Caculator();
            _receiverConstData = CommonConstValue.Instance.ReceiverCardInstance.ConstData;

            // The defaults M = 1 and RowDisplayPeriod = 32 stay in effect until Init reads the
            // real register values.
            _m = 1;
            _rowDisplayPeriod = 32;
            // Removing the handler before adding it keeps this instance subscribed at most once.
            ConstValue.SwitchLanguage -= UpdateLanguage;
            ConstValue.SwitchLanguage += UpdateLanguage;

        }

        private readonly Chip_CFD656A_Caculator _caculator;
        private readonly ReceiverCardConstData _receiverConstData;

        private object _chip;

        private int _grayDepth;

        private float _blackFieldTime;

        private KeyAndValue drivedDclkMode;

        private string _gclkFreq;

        private int _n;

        private int _m;

        private int _rowDisplayPeriod;

        private int _lowGrayRefreshOpt;

        private bool _enableGrayEnhance;

        private ObservableCollection<int> _m_ItemSourse;

        private ObservableCollection<int> _n_ItemSourse;

        private ObservableCollection<KeyAndValue> _drivedDclkMode_ItemSourse;

        /// <summary>
        /// Rebuilding the list creates new KeyAndValue objects, so the current mode is picked again
        /// by its Key. This re-translates its display name. Assigning the property goes through the
        /// DrivedDclkMode setter and its save, recalculate and change-complete action. If no entry
        /// has that Key, the mode becomes null.
        /// </summary>
        public override void UpdateLanguage()
        {
            if (DrivedDclkMode != null)
            {
                var tmp = DrivedDclkMode.Key;
                InitDrivedDclkModeList();
                DrivedDclkMode = DrivedDclkMode_ItemSourse.FirstOrDefault(x => x.Key == tmp);
            }
        }

        public int GrayDepth
        {
            get => _grayDepth;
            set => SetProperty(ref _grayDepth, value);
        }

        public float BlackFieldTime
        {
            get => _blackFieldTime;
            set => SetProperty(ref _blackFieldTime, value);
        }

        public override int Line1Col4Empty { get; set; }

        /// <summary>
        /// Changing the driver DCLK edge mode writes the register, recalculates, and then reports a
        /// Frequency parameter change with the reboot window token. No other setter here does that
        /// last step.
        /// </summary>
        public KeyAndValue DrivedDclkMode
        {
            get => drivedDclkMode;
            set => SetProperty(ref drivedDclkMode, value, () =>
                                {
                                    SaveDrivedDclkMode();
                                    UpdateCapability();
                                    CapParamChangeComplete(ReceiverParamEnum.Frequency, MessengerToken.RebootWindowTitle);
                                }
                        );
        }

        public string GclkFreq
        {
            get => _gclkFreq;
            set => SetProperty(ref _gclkFreq, value);
        }

        public int M
        {
            get => _m;
            set
            {
                SetProperty(ref _m, value, () =>
                                            {
                                                SaveM();
                                                UpdateCapability();
                                            }
                        );
                // Raised even when SetProperty found no change, so bound controls always re-read
                // M.
                RaisePropertyChanged(nameof(M));
            }
        }

        public int N
        {
            get => _n;
            set => SetProperty(ref _n, value, () =>
                                            {
                                                SaveN();
                                                UpdateCapability();
                                            }
                    );
        }

        public int Line3Col4Empty { get; set; }

        public int RowDisplayPeriod
        {
            get => _rowDisplayPeriod;
            set => SetProperty(ref _rowDisplayPeriod, value, () =>
                                                            {
                                                                SaveRowDisplayPeriod();
                                                                UpdateCapability();
                                                            }
                    );
        }

        public int LowGrayRefreshOpt
        {
            get => _lowGrayRefreshOpt;
            set => SetProperty(ref _lowGrayRefreshOpt, value, () =>
                                                            {
                                                                SaveLowGrayRefreshOpt();
                                                                UpdateCapability();
                                                            }
                    );
        }

        /// <summary>
        /// Only writes the register. GrayDepth and the other derived figures are not recalculated
        /// until the next UpdateCapability.
        /// </summary>
        public bool EnableGrayEnhance
        {
            get => _enableGrayEnhance;
            set => SetProperty(ref _enableGrayEnhance, value, SaveGrayScaleEnhance
                    );
        }
        public int Line4Col4Empty { get; set; }

        public ObservableCollection<int> M_ItemSourse
        {
            get => _m_ItemSourse;
            set => SetProperty(ref _m_ItemSourse, value);
        }

        public ObservableCollection<int> N_ItemSourse
        {
            get => _n_ItemSourse;
            set => SetProperty(ref _n_ItemSourse, value);
        }

        public ObservableCollection<KeyAndValue> DrivedDclkMode_ItemSourse
        {
            get => _drivedDclkMode_ItemSourse;
            set => SetProperty(ref _drivedDclkMode_ItemSourse, value);
        }

        /// <summary>
        /// Each assignment below goes through its property setter, so loading a register can run
        /// that setter's save-and-recalculate action. That action writes the value it just read
        /// back to the register.
        /// </summary>
        public override void UpdateReceiverCardToUIParam()
        {
            base.UpdateReceiverCardToUIParam();

            UpdateM();
            UpdateN();
            UpdateDrivedDclkMode();
            UpdateRowDisplayPeriod();
            UpdateLowGrayRefreshOpt();
            UpdateGrayScaleEnhance();
        }

        /// <summary>
        /// M is stored minus one. For example, register 0 shows M = 1, and M = 64 is stored as 63.
        /// The method returns without change until InitMItemList has run.
        /// </summary>
        private void UpdateM()
        {
            if (M_ItemSourse == null || Registers == null)
            {
                return;
            }
            M = RegisterAddressHelper.GetRegisterValue(Registers, RegisterMapper.M, RGBType.All) + 1;
        }

        private void UpdateN()
        {
            if (N_ItemSourse == null || Registers == null)
            {
                return;
            }
            N = RegisterAddressHelper.GetRegisterValue(Registers, RegisterMapper.N, RGBType.All) + 1;
        }

        /// <summary>
        /// The register value is matched against the list Keys (0 or 1). An unmatched value sets
        /// the mode to null, and SaveDrivedDclkMode then skips the write.
        /// </summary>
        private void UpdateDrivedDclkMode()
        {
            if (DrivedDclkMode_ItemSourse == null || Registers == null)
            {
                return;
            }
            var modeValue = RegisterAddressHelper.GetRegisterValue(Registers, RegisterMapper.DriverDclkMode, RGBType.All);
            DrivedDclkMode = DrivedDclkMode_ItemSourse.FirstOrDefault(x => x.Key == modeValue);
        }

        private void UpdateRowDisplayPeriod()
        {
            if (Registers == null)
            {
                return;
            }
            RowDisplayPeriod = RegisterAddressHelper.GetRegisterValue(Registers, RegisterMapper.RowDisplayPeriod, RGBType.All) + 1;
        }

        private void UpdateLowGrayRefreshOpt()
        {
            if (Registers == null)
            {
                return;
            }
            // Stored minus one like M. A register value of 1 gives LowGrayRefreshOpt = 2, which
            // UpdateSubFields uses as the divisor.
            LowGrayRefreshOpt = RegisterAddressHelper.GetRegisterValue(Registers, RegisterMapper.LowGrayRefreshOpt, RGBType.All) + 1;
        }

        private void UpdateGrayScaleEnhance()
        {
            if (Registers == null)
            {
                return;
            }
            // Any non-zero register value counts as enabled.
            EnableGrayEnhance = RegisterAddressHelper.GetRegisterValue(Registers, RegisterMapper.GrayScaleEnhance, RGBType.All) != 0;
        }

        /// <summary>
        /// Lists DCLK choices as 125 MHz divided by a unit cycle from 64 down to 8. For example, 64
        /// gives "1.95", 10 gives "12.50", and the list ends at 125 / 8. When two cycles format to
        /// the same two-decimal string, only the first one (the larger cycle) is kept. The byte
        /// loop stops after 8, so it cannot wrap below zero.
        /// </summary>
        public override void InitDclkItemList()
        {
            DclkClock_ItemSourse.Clear();
            const byte unitCycleMin = 8;
            const byte unitCycleMax = 64;

            var lst = new List<KeyAndValue>();
            var strlst = new List<string>();
            for (var unitCycle = unitCycleMax; unitCycle >= unitCycleMin; unitCycle--)
            {
                var freq = 125f / unitCycle;
                var str = freq.ToString("f2");
                if (!strlst.Contains(str))
                {
                    lst.Add(new KeyAndValue { Key = unitCycle, Value = str, DispalyName = str + " MHz" });
                    strlst.Add(str);
                }
            }
            DclkClock_ItemSourse = new ObservableCollection<KeyAndValue>(lst);
        }

        /// <summary>
        /// Key and Value are both the register value written by SaveDrivedDclkMode. The display
        /// names are looked up by language key, so UpdateLanguage rebuilds this list.
        /// </summary>
        private void InitDrivedDclkModeList()
        {
            var lst = new ObservableCollection<KeyAndValue>
                {
                    new KeyAndValue{Key=0, Value=0, DispalyName=ModeBase.GetLangStrEx("单沿", "chip_SingleEdge")},
                    new KeyAndValue{Key=1, Value=1, DispalyName=ModeBase.GetLangStrEx("双沿", "chip_DoubleEdge")},
                };
            DrivedDclkMode_ItemSourse = new ObservableCollection<KeyAndValue>(lst);
        }

        /// <summary>
        /// N can be 1 to 4, stored as register values 0 to 3.
        /// </summary>
        private void InitNItemList()
        {
            N_ItemSourse = new ObservableCollection<int> { 1, 2, 3, 4 };
        }

        private void InitMItemList()
        {
            M_ItemSourse = new ObservableCollection<int>();
            for (var i = 1; i <= 64; i++)
            {
                M_ItemSourse.Add(i);
            }
        }

        /// <summary>
        /// The lists must exist before UpdateReceiverCardToUIParam runs, because UpdateM, UpdateN
        /// and UpdateDrivedDclkMode return early while their lists are null. When isFirst is false,
        /// the existing lists are reused and only the values are reloaded.
        /// </summary>
        public override void Init(object chipTemp, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true)
        {
            Registers = regs;
            _chip = chipTemp;
            FrequencyModel = frequencyModel;
            if (isFirst)
            {
                InitDclkItemList();
                InitDclkPhaseItemList();
                InitNItemList();
                InitMItemList();
                InitDrivedDclkModeList();
            }
            UpdateReceiverCardToUIParam();
            UpdateCapability();
        }

        public override void SaveUIParamToReceiverCard()
        {
            base.SaveUIParamToReceiverCard();

            SaveM();
            SaveN();
            SaveGrayScaleEnhance();
            SaveLowGrayRefreshOpt();
            SaveRowDisplayPeriod();
            SaveDrivedDclkMode();
        }

        /// <summary>
        /// With no mode selected, nothing is written.
        /// </summary>
        private void SaveDrivedDclkMode()
        {
            if (DrivedDclkMode == null) return;
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterMapper.DriverDclkMode, RGBType.All, (uint)DrivedDclkMode.Key);
        }

        /// <summary>
        /// Writes M - 1 to the register and to the card. For example, M = 4 is stored as 3.
        /// </summary>
        private void SaveM()
        {
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterMapper.M, RGBType.All, (uint)(M - 1));
        }

        private void SaveN()
        {
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterMapper.N, RGBType.All, (uint)(N - 1));
        }

        private void SaveGrayScaleEnhance()
        {
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterMapper.GrayScaleEnhance, RGBType.All, (uint)(EnableGrayEnhance ? 1 : 0));
        }

        private void SaveLowGrayRefreshOpt()
        {
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterMapper.LowGrayRefreshOpt, RGBType.All, (uint)(LowGrayRefreshOpt - 1));
        }

        private void SaveRowDisplayPeriod()
        {
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterMapper.RowDisplayPeriod, RGBType.All, (uint)(RowDisplayPeriod - 1));
        }

        /// <summary>
        /// Does nothing unless the cabinet's module information exists, vsfreq equals the frequency
        /// model's fixed value, and the chip currently selected on the card has the same ModeName
        /// as this instance's chip. If FrequencyModel is null, the comparison is always unequal, so
        /// the method returns. UpdateCapability is then called without vsfreq, which uses that same
        /// fixed value.
        /// </summary>
        public override void RegisterUpdateCapability(float vsfreq = -1)
        {
            if (_receiverCard.ConstData.CabinetConstructionInfo == null || _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos == null || vsfreq != FrequencyModel?.FixedValue)
            {
                return;
            }
            var tempChip = _receiverCard.ChipList?[_receiverCard.SelectChipModelIndex] as IChipCommon;
            var nowChip = _chip as IChipCommon;
            if (tempChip == null || nowChip == null || tempChip.ModeName != nowChip.ModeName)
            {
                return;
            }
            SyncRegisterData();
            UpdateCapability();
        }

        /// <summary>
        /// The parameters are not used. The card's module scan type minus one is written to the
        /// ScanCount register in this instance's own Registers. For example, scan type 32 is stored
        /// as 31. In uint arithmetic, a scan type of 0 would wrap to 4294967295.
        /// </summary>
        public override void SetScanCountToRegister(List<Register> registers, ushort index = 0, byte startBit = 5, byte endBit = 0)
        {
            var value = (byte)_receiverCard.ConstData.CabinetConstructionInfo.ModuleScanType;
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterMapper.ScanCount, RGBType.All, value - 1u);
        }

        /// <summary>
        /// The position of this instance in the selected chip's CardParam list picks the matching
        /// entry in FrequencyDefaults. If this instance is not in that list, or the index is past
        /// the end, the result is null. The direct cast throws if the selected chip is a different
        /// type.
        /// </summary>
        public override AddFrequencyModel GetFrequencyModel()
        {
            var tmp = (Chip_CFD656A)ChipCommon.ConstValue.NowSelectChipCommon;
            var index = tmp.CardParam.IndexOf(this);
            if (index < 0 || index >= tmp.FrequencyDefaults.Count)
            {
                return null;
            }
            return tmp.FrequencyDefaults[index];
        }

        /// <summary>
        /// The field frequency starts at 60, is replaced by FrequencyModel.FixedValue when a model
        /// is set, and is replaced by vsfreq whenever vsfreq is not -1. The calculator has to
        /// update the card's CapabilityParam first, because every figure below reads from it.
        /// </summary>
        public override void UpdateCapability(float vsfreq = -1)
        {
            var freq = (float)60;
            if (_chip == null || _receiverCard == null || Registers == null)
            {
                return;
            }
            if (FrequencyModel != null)
            {
                freq = FrequencyModel.FixedValue;
            }
            if (vsfreq != -1f)
            {
                freq = vsfreq;
            }
            _caculator.UpdateCapability<ModuleChipType>(_receiverCard, freq, false);
            try
            {
                // Refresh rate is refreshes per field times the field frequency, truncated. For
                // example, 16 × 60 = 960.
                RefreshRate = (int)(_receiverCard.ConstData.CapabilityParam.RefNumPerVs * freq);
                if (_receiverConstData.CapabilityParam.BrightEfficiency > 0)
                {
                    // The efficiency is turned into a percentage rounded to two decimals by a
                    // string round-trip. For example, 0.8765 becomes 87.65.
                    BrightEfficiency = decimal.Parse((_receiverCard.ConstData.CapabilityParam.BrightEfficiency * 100).ToString("f2"));
                }
                // GCLK = 125 / DclkUnitCycle × M / N. For example, unit cycle 10, M = 2 and N = 1
                // give 25, shown as "25.00MHz". SetControlRed parses this string back by removing
                // "MHz".
                var gclk = 125f / _receiverCard.ConstData.CapabilityParam.DclkUnitCycle * M / N;
                GclkFreq = gclk.ToString("f2") + "MHz";
                BlackFieldTime = _caculator.GetBlankTime();
                SetGrayDepth();
                UpdateSubFields();
                RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterMapper.ChangeRowWaitTime, RGBType.All, _caculator.GetChangeRowWaitTime(_receiverCard));

            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = "计算参数错误",
                        Content = $"Function = UpdateCapability, Exception={ex.StackTrace}",
                        ErrLevel = ErrLevel.Error
                    });
            }
            // This runs even after a logged DivideByZeroException, so the error marks reflect
            // whatever values were set before the failure.
            SetControlStatus();
        }

        /// <summary>
        /// Subfields = refreshes per field / LowGrayRefreshOpt, capped at 127. For example, 32 / 2
        /// = 16, and 512 / 2 = 256 becomes 127. A divisor of 0 skips the write.
        /// </summary>
        private void UpdateSubFields()
        {
            if (_receiverCard == null || Registers == null || LowGrayRefreshOpt == 0) return;
            var subFields = (long)_receiverCard.ConstData.CapabilityParam.RefNumPerVs / LowGrayRefreshOpt;
            subFields = subFields > 127 ? 127 : subFields;
            RegisterAddressHelper.SaveRegisterAndRecValue(_receiverCard, Registers, RegisterMapper.Subfields, RGBType.All, (uint)subFields);
        }

        /// <summary>
        /// Below 16 bits the enhance checkbox is enabled, and above that it is disabled. While
        /// sending, the checkbox is left as it is. When enhance is on, the card's gray depth rises
        /// by one and MaxGamma doubles up to 65535. For example, 14 bits and 16383 become 15 bits
        /// and 32766, and a MaxGamma of 40000 becomes 65535. These changes are made to the card's
        /// stored values in place, so each call adds to whatever is there. UpdateCapability calls
        /// this right after the calculator step.
        /// </summary>
        public void SetGrayDepth()
        {
            if (_receiverCard == null || Registers == null)
            {
                return;
            }
            if (_receiverCard.ConstData.CapabilityParam.GrayDepth < 16)//小于16
            {
                if (!CommonConstValue.Instance.IsSending) SetGrayEnhanceEnabled(true);
                if (EnableGrayEnhance)
                {
                    _receiverCard.ConstData.CapabilityParam.GrayDepth += 1;
                    _receiverCard.ConstData.CapabilityParam.MaxGamma = _receiverCard.ConstData.CapabilityParam.MaxGamma * 2 > 65535
                                                                        ? 65535
                                                                        : _receiverCard.ConstData.CapabilityParam.MaxGamma * 2;
                }
            }
            else if (!CommonConstValue.Instance.IsSending)
            {
                SetGrayEnhanceEnabled(false);
            }
            GrayDepth = (int)_receiverCard.ConstData.CapabilityParam.GrayDepth;
        }

        /// <summary>
        /// The page's gray-enhance box (a WPF control: none is touched while sending).
        /// </summary>
        private void SetGrayEnhanceEnabled(bool isEnabled)
        {
            // The control is looked up by property name in the FreqV3_1 group. If it is missing or
            // not a NovaCheckBox, nothing happens.
            var enableGrayEnhance = ExpandHelper.FindFrequencyControl(nameof(EnableGrayEnhance), FreqyencyGroupEnum.FreqV3_1) as NovaCheckBox;
            if (enableGrayEnhance != null)
            {
                enableGrayEnhance.IsEnabled = isEnabled;
            }
        }

        public override void SetControlStatus()
        {
            if (!CommonConstValue.Instance.IsSending)
            {
                SetControlRed();
            }
        }

        /// <summary>
        /// Marks the read-outs as errors when brightness efficiency is above 100, GrayDepth is
        /// above 16, or RefreshRate is negative. GCLK is marked when the total GCLK units per scan
        /// are fewer than the GCLK count needed per scan, or when the parsed frequency is outside 1
        /// to 200 MHz. If any of the four controls is missing, or GclkFreq is null, nothing is
        /// marked.
        /// </summary>
        public override void SetControlRed()
        {
            var control = ExpandHelper.FindFrequencyControl(nameof(GclkFreq), FreqyencyGroupEnum.FreqV3_1) as NovaTextBlock;
            var brightEfficiencyControl = ExpandHelper.FindFrequencyControl(nameof(BrightEfficiency), FreqyencyGroupEnum.FreqV3_1) as NovaTextBlock;
            var grayDepthControl = ExpandHelper.FindFrequencyControl(nameof(GrayDepth), FreqyencyGroupEnum.FreqV3_1) as NovaTextBlock;
            var refreshRateControl = ExpandHelper.FindFrequencyControl(nameof(RefreshRate), FreqyencyGroupEnum.FreqV3_1) as NovaTextBlock;

            if (control == null || brightEfficiencyControl == null || grayDepthControl == null || GclkFreq == null || refreshRateControl == null)
            {
                return;
            }

            brightEfficiencyControl.IsError = BrightEfficiency > 100;

            double g;
            var parseSuccess = double.TryParse(GclkFreq.Replace("MHz", ""), out g);
            // An unparsable GclkFreq cannot trigger the range check, because that check needs
            // parseSuccess.
            control.IsError = _receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan < _receiverCard.ConstData.CapabilityParam.GclkCountPerScan ||
                                parseSuccess && (g > 200 || g < 1);

            grayDepthControl.IsError = GrayDepth > 16;

            refreshRateControl.IsError = RefreshRate < 0;
        }

        /// <summary>
        /// Runs the same steps as the DrivedDclkMode setter action.
        /// </summary>
        private void DrivedDclkModeAction()
        {
            SaveDrivedDclkMode();
            UpdateCapability();
            CapParamChangeComplete(ReceiverParamEnum.Frequency, MessengerToken.RebootWindowTitle);
        }

        private void MAction()
        {
            SaveM();
            UpdateCapability();
        }

        private void NAction()
        {
            SaveN();
            UpdateCapability();
        }

        private void RowDisplayPeriodAction()
        {
            SaveRowDisplayPeriod();
            UpdateCapability();
        }

        private void LowGrayRefreshOptAction()
        {
            SaveLowGrayRefreshOpt();
            UpdateCapability();
        }

        /// <summary>
        /// Matches the EnableGrayEnhance setter, which only writes the register and does not
        /// recalculate.
        /// </summary>
        private void EnableGrayEnhanceAction()
        {
            SaveGrayScaleEnhance();
        }
    }
}
