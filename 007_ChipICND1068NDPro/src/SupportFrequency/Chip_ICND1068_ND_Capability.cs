/*
 * Backs a frequency settings panel for one LED driver chip with bindable selections: DCLK, the PMN
 * ratio with its P, M and N, part number per refresh, custom refresh count, DCLK drive mode,
 * double frequency and the low gray high refresh mode. Each setter writes its bit field into both
 * the Registers list and the inherited _receiverCard through WriteRegisterHelper, then calls
 * UpdateCapability. UpdateCapability runs the calculator and refreshes the derived values and the
 * error and enable state of the controls. Init must run before the rest: it stores the registers,
 * chip and frequency model, builds the lists on the first call, and then reads the register values
 * back into the properties. A language switch rebuilds the localized lists and reselects the
 * current items by key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using ChipCommon.Attributes;
using ChipCommon.Model;
using ChipCommon.Helper;
using Chip_ICND1068_ND_Pro.SupportFrequency2_1;
using Chip_ICND1068_ND_Pro.ViewModel;
using Common.Controls;
using Common.Log;
using GalaSoft.MvvmLight;
using LangStrResource;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.SampleFrameWork.UI.Wpf.Controls;
using ChipCommon.Enums;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using ChipCommon.Interfaces;
using Common.Public.Models;
using Common.Public.Enums;
using Nova.SampleFrameWork.UI.Wpf;

namespace Chip_ICND1068_ND_Pro.SupportFrequency
{
    /// <summary>
    /// Registers are indexed by register address, so Registers[23] is register 0x17 and
    /// Registers[25] is register 0x19. Reads take bits from the R or V channel of an entry, and
    /// writes go to the same address, bits and channel on both the local list and the receiver
    /// card.
    /// </summary>
    [ChipChildAttribute("Chip_ICND1068_ND_Pro.ViewModel.UC_ICND1068_ND_Extend")]
    public class Chip_ICND1068_ND_Capability : Chip_CapabilityBaseV2_1
    {
        /// <summary>
        /// Shift unit 最小值
        /// </summary>
        public const byte SHIFT_UNIT_MIN = 4;
        /// <summary>
        /// Shift unit 最大值
        /// </summary>
        public const byte SHIFT_UNIT_MAX = 64;
        #region 数据
        /// <summary>
        /// Holds the chip object passed to Init. UpdateCapability does nothing while it is null,
        /// and RegisterUpdateCapability compares its ModeName with the chip selected on the card.
        /// </summary>
        private object Chip;

        /// <summary>
        /// The calculator fills the capability values that UpdateCapability and SetControlRed read
        /// back: LittleRefNumPerVs, GCLK frequency and the DCLK minimum.
        /// </summary>
        private readonly Chip_ICND1068_ND_Caculator _caculator;

        /// <summary>
        /// Taken from the shared receiver card singleton. It is used as a null guard in
        /// UpdateLowGrayHighRefMode and as the gate for the bright efficiency update.
        /// </summary>
        private readonly ReceiverCardConstData _receiverConstData;

        /// <summary>
        /// 数值为8的PMNRStruct数组
        /// </summary>
        private readonly PMNRStruct[] pMNRStruct8Data;

        /// <summary>
        /// 数值为16的PMNRStruct数组
        /// </summary>
        private readonly PMNRStruct[] pMNRStruct16Data;

        /// <summary>
        /// N options are limited to 1, 2 and 4 because the N register field stores log2(N)+1 in two
        /// bits.
        /// </summary>
        private ObservableCollection<int> _n_ItemSourse;

        private ObservableCollection<KeyAndValue> _partNumPerRef_ItemSourse;

        private ObservableCollection<KeyAndValue> pMN_ItemSourse;

        private int _grayDepth;

        private KeyAndValue _dclkClock;

        private string _gclkFreq;

        /// <summary>
        /// The selected PMN item is always an instance from PMN_ItemSourse, because the setter
        /// looks up the incoming item by key.
        /// </summary>
        private KeyAndValue pMN;

        private bool doubleFreqEnable;

        private int _p;

        private int _m;

        private int _n;

        /// <summary>
        /// Per-refresh count used when PartNumPerRef is the custom entry. It is stored in bits
        /// 15..8 of register 5 V.
        /// </summary>
        private int _customRefreshRate;

        private KeyAndValue _partNumPerRef;

        private ObservableCollection<KeyAndValue> drivedDclkMode_ItemSourse;

        private KeyAndValue drivedDclkMode;

        private bool lowGridHighRefEnable;

        /// <summary>
        /// CustomRefreshRate的Key
        /// </summary>
        private const int CUSTOM_REFRESH_RATE_KEY = 6;
        #endregion

        #region 注册表数据

        /// <summary>
        /// 数值为8的PMNRStruct数组
        /// </summary>
        public PMNRStruct[] PMNRStruct8Data { get; set; }

        /// <summary>
        /// 数值为16的PMNRStruct数组
        /// </summary>
        public PMNRStruct[] PMNRStruct16Data { get; set; }
        #endregion
        #region 构造函数
        /// <summary>
        /// Builds the two PMN ratio tables and subscribes to language switches. Registers and the
        /// card are not available until Init.
        /// </summary>
        public Chip_ICND1068_ND_Capability()
        {
            Chip = null;
            _caculator = new Chip_ICND1068_ND_Caculator();
            _receiverConstData = (Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ConstData) as ReceiverCardConstData;
            // Ratio table used when DCLK is below 8 MHz. In each row R equals P/(M·N), for example
            // 7/(4·1) = 1.75 and 10/(1·1) = 10.
            pMNRStruct8Data = new PMNRStruct[]
                {
                    new PMNRStruct(){ R = 1.75f,P=7, M=4,N=1},
                    new PMNRStruct(){ R = 2f,P=4, M=2,N=1},

                    new PMNRStruct(){ R = 2.5f,P=5, M=2,N=1},
                    new PMNRStruct(){ R = 3f,P=6, M=2,N=1},
                    new PMNRStruct(){ R = 3.5f,P=7, M=2,N=1},
                    new PMNRStruct(){ R = 4f,P=8, M=2,N=1},
                    new PMNRStruct(){ R = 4.5f,P=9, M=2,N=1},
                    new PMNRStruct(){ R = 5f,P=10, M=2,N=1},
                    new PMNRStruct(){ R = 5.5f,P=11, M=2,N=1},
                    new PMNRStruct(){ R = 6f,P=12, M=2,N=1},
                    new PMNRStruct(){ R = 7f,P=7, M=1,N=1},
                    new PMNRStruct(){ R = 8f,P=8, M=1,N=1},
                    new PMNRStruct(){ R = 9f,P=9, M=1,N=1},
                    new PMNRStruct(){ R = 10f,P=10, M=1,N=1},
                };
            // Ratio table used when DCLK is 8 MHz or more. It covers smaller ratios through a
            // larger M, for example 7/(8·1) = 0.875 and 4/(4·1) = 1, and it ends at 5.5.
            pMNRStruct16Data = new PMNRStruct[]
                {
                    new PMNRStruct(){ R = 0.875f,P=7, M=8,N=1},
                    new PMNRStruct(){ R = 1f,P=4, M=4,N=1},

                    new PMNRStruct(){ R = 1.25f,P=5, M=4,N=1},
                    new PMNRStruct(){ R = 1.5f,P=6, M=4,N=1},
                    new PMNRStruct(){ R = 1.75f,P=7, M=4,N=1},
                    new PMNRStruct(){ R = 2f,P=4, M=2,N=1},

                    new PMNRStruct(){ R = 2.5f,P=5, M=2,N=1},
                    new PMNRStruct(){ R = 3f,P=6, M=2,N=1},
                    new PMNRStruct(){ R = 3.5f,P=7, M=2,N=1},
                    new PMNRStruct(){ R = 4f,P=8, M=2,N=1},
                    new PMNRStruct(){ R = 4.5f,P=9, M=2,N=1},
                    new PMNRStruct(){ R = 5f,P=10, M=2,N=1},
                    new PMNRStruct(){ R = 5.5f,P=11, M=2,N=1},
                };

            pMN_ItemSourse=new ObservableCollection<KeyAndValue>();

            // Unsubscribing before subscribing keeps this instance subscribed once, so repeated
            // construction logic cannot make UpdateLanguage run twice per switch.
            Common.Params.ConstValue.SwitchLanguage -= UpdateLanguage;
            Common.Params.ConstValue.SwitchLanguage += UpdateLanguage;
        }

        /// <summary>
        /// Guard shared by the register readers and writers: it needs a receiver card and at least
        /// one register. Callers still index fixed positions such as Registers[5] without a count
        /// check.
        /// </summary>
        private bool ValidateBasicData()
        {
            return _receiverCard != null && Registers != null && Registers.Count > 0;
        }
        /// <summary>
        /// 清除属性持有的对象引用以协助垃圾回收
        /// </summary>
        public void ClearReferences()
        {
            // Drops the chip and frequency model, so UpdateCapability returns early until Init
            // runs again.
            Chip = null;
            FrequencyModel = null;

            // Unsubscribing here ends language-driven list rebuilding for this instance.
            Common.Params.ConstValue.SwitchLanguage -= UpdateLanguage;
        }
        #endregion
        #region public properties
        /// <summary>
        /// PMN可选项集合
        /// </summary>
        public ObservableCollection<KeyAndValue> PMN_ItemSourse
        {
            get { return pMN_ItemSourse; }
            set
            {
                pMN_ItemSourse = value;
                RaisePropertyChanged("PMN_ItemSourse");
            }
        }

        /// <summary>
        /// N可选项集合
        /// </summary>
        public ObservableCollection<int> N_ItemSourse
        {
            get
            {
                return _n_ItemSourse;
            }
            set
            {
                // Replacing the collection with the same reference does not raise a change notice.
                if (_n_ItemSourse == value)
                    return;
                _n_ItemSourse = value;
                RaisePropertyChanged("N_ItemSourse");
            }
        }

        /// <summary>
        /// GclkFreqGroupMultiple可选项集合
        /// </summary>
        public ObservableCollection<KeyAndValue> PartNumPerRef_ItemSourse
        {
            get => _partNumPerRef_ItemSourse;
            set
            {
                _partNumPerRef_ItemSourse = value;
                RaisePropertyChanged("PartNumPerRef_ItemSourse");
            }
        }

        /// <summary>
        /// 灰级深度
        /// </summary>
        public int GrayDepth
        {
            get
            {
                return _grayDepth;
            }
            set
            {
                _grayDepth = value;
                RaisePropertyChanged("GrayDepth");
            }
        }

        /// <summary>
        /// DCLK时钟频率（设置）
        /// </summary>
        public override KeyAndValue DclkClock
        {
            get { return _dclkClock; }
            set
            {
                // A null value or a missing option list is ignored, so the current selection stays
                // as it is.
                if (value == null || DclkClock_ItemSourse == null) return;

                // An empty option list is rebuilt first, so the key lookup below has items to
                // match.
                if (IsItemSourceNullOrEmpty(DclkClock_ItemSourse))
                {
                    InitDclkItemList();
                }
                // The incoming item is mapped by key to the list's own instance. An unknown key
                // leaves _dclkClock null.
                _dclkClock = DclkClock_ItemSourse.FirstOrDefault(x => value.Key == x.Key);
                RaisePropertyChanged("DclkClock");
                // The order matters: the DCLK cycle is saved first, then PMN is rebuilt for the
                // new frequency band (the 8 MHz split), then the phase list, then the capability
                // recalculation. Each later step reads what the earlier step stored.
                SaveDclkFreq();
                UpdatePMN();
                InitDclkPhaseItemList();
                UpdateCapability();
                CapParamChangeComplete(ReceiverParamEnum.DclkClock, MessengerToken.CapParam_ValueChange);
            }
        }

        /// <summary>
        /// GCLK时钟频率（显示）
        /// </summary>
        public string GclkFreq
        {
            get
            {
                return _gclkFreq;
            }
            set
            {
                // Setting the text also stores TargetGclk and GclkUnitCycle on the card through
                // SaveGclk. Control enable states are refreshed only when no send is in progress.
                _gclkFreq = value;
                RaisePropertyChanged("GclkFreq");
                SaveGclk();
                if (!CommonConstValue.Instance.IsSending) SetControlEnable();
            }
        }

        /// <summary>
        /// PMN下拉值
        /// </summary>
        public KeyAndValue PMN
        {
            get { return pMN; }
            set
            {
                if (value == null || PMN_ItemSourse == null) return;
                // Resolves by key to the list's instance. SavePMN then writes the custom flag and,
                // for a table ratio, drives P, M and N through their setters.
                pMN = PMN_ItemSourse.FirstOrDefault(x => value.Key == x.Key);
                RaisePropertyChanged("PMN");
                SavePMN();
                UpdateCapability();
            }
        }

        /// <summary>
        /// 选择频率双倍
        /// </summary>
        public bool DoubleFreqEnable
        {
            get { return doubleFreqEnable; }
            set
            {
                // Setting the same value is skipped, so reading the register back in
                // UpdateDoubleFreq causes no write when nothing has changed.
                if (doubleFreqEnable == value)
                    return;
                doubleFreqEnable = value;
                SaveDoubleFreqEnable();
                // The PMN list is rebuilt after the flag is saved, and the current ratio is kept
                // when the new list has it.
                UpdatePMN();
                RaisePropertyChanged("DoubleFreqEnable");
                UpdateCapability();
            }
        }

        /// <summary>
        /// P
        /// </summary>
        public int P
        {
            get
            {
                return _p;
            }
            set
            {
                // The equality guard stops a write and a recalculation when UpdatePUI reads back
                // the value already held.
                if (_p == value)
                {
                    return;
                }
                _p = value;
                RaisePropertyChanged("P");
                // Writes P to bits 4..0 of register 3 in the Red channel.
                SaveP();
                UpdateCapability();
            }
        }

        /// <summary>
        /// M
        /// </summary>
        public int M
        {
            get { return _m; }
            set
            {
                if (_m == value)
                {
                    return;
                }
                _m = value;
                RaisePropertyChanged("M");
                // Writes M to bits 4..0 of register 2 in the Red channel.
                SaveM();
                UpdateCapability();
            }
        }

        /// <summary>
        /// N
        /// </summary>
        public int N
        {
            get { return _n; }
            set
            {
                if (_n == value)
                {
                    return;
                }
                _n = value;
                RaisePropertyChanged("N");
                // Writes N to bits 1..0 of register 4 in the Red channel, encoded as log2(N)+1.
                SaveN();
                UpdateCapability();
            }
        }


        /// <summary>
        /// 2行4点空行
        /// </summary>
        public int Line2Col4Empty { get; set; }

        /// <summary>
        /// 3行4点空行
        /// </summary>
        public int Line3Col4Empty { get; set; }

        /// <summary>
        /// 4行4点空行
        /// </summary>
        public int Line4Col4Empty { get; set; }

        /// <summary>
        /// 自定义亮灭周期
        /// </summary>
        public int CustomRefreshRate
        {
            get { return _customRefreshRate; }
            set
            {
                if (_customRefreshRate == value)
                {
                    return;
                }
                _customRefreshRate = value;
                RaisePropertyChanged("CustomRefreshRate");
                // Writes to bits 15..8 of register 5 V. When the custom entry is selected, it also
                // writes to bits 6..0 of the Red channel.
                SaveCustomRefreshRate();
                UpdateCapability();
            }
        }

        /// <summary>
        /// Part Num Per Ref
        /// </summary>
        public KeyAndValue PartNumPerRef
        {
            get
            {
                return _partNumPerRef;
            }
            set
            {
                // The null check is on the property, but the lookup reads the backing field. Both
                // refer to the same list.
                if (value == null || PartNumPerRef_ItemSourse == null)
                {
                    return;
                }
                _partNumPerRef = _partNumPerRef_ItemSourse.FirstOrDefault(x => x.Key == value.Key);
                RaisePropertyChanged("PartNumPerRef");
                // SavePartNumPerRef also overwrites CustomRefreshRate with the count derived from
                // the chosen entry, unless the entry is the custom one.
                SavePartNumPerRef();
                UpdateCapability();
            }
        }

        /// <summary>
        /// DRVD_DCLK_MODE下拉集合
        /// </summary>
        public ObservableCollection<KeyAndValue> DrivedDclkMode_ItemSourse
        {
            get
            {
                return drivedDclkMode_ItemSourse;
            }
            set
            {
                drivedDclkMode_ItemSourse = value;
                RaisePropertyChanged("DrivedDclkMode_ItemSourse");
            }
        }

        /// <summary>
        /// DRVD_DCLK_MODE下拉选择项
        /// </summary>
        public KeyAndValue DrivedDclkMode
        {
            get
            {
                return drivedDclkMode;
            }
            set
            {
                // Reselecting the same key returns early, so no register write, DCLK list rebuild
                // or message happens.
                if (value == null || DrivedDclkMode_ItemSourse == null || (drivedDclkMode != null && drivedDclkMode.Key == value.Key)) return;
                drivedDclkMode = DrivedDclkMode_ItemSourse.FirstOrDefault(x => x.Key == value.Key);
                // Writes the mode and rebuilds the DCLK list before the change is announced.
                // Listeners then see the DCLK selection that belongs to the new mode.
                UpdateDriveDclkMode();
                RaisePropertyChanged("DrivedDclkMode");
                UpdateCapability();
                // Sends two notices: a general capability change with the default parameter, and a
                // screen module message that names DrivedDclkMode.
                CapParamChangeComplete(default(ReceiverParamEnum), MessengerToken.CapParam_ValueChange);
                CapParamChangeComplete(ReceiverParamEnum.DrivedDclkMode, MessengerToken.ScreenModuleMsg);

            }
        }

        /// <summary>
        /// DRVD_DCLK_MODE是不是单选
        /// </summary>
        private bool isDirvedDclkSingle
        {
            get
            {
                // With no mode selected, the drive is treated as single edge, and that is what the
                // calculator receives.
                if (DrivedDclkMode == null)
                {
                    return true;
                }
                // Value 0 (single edge) gives true and value 1 (double edge) gives false.
                return int.Parse(DrivedDclkMode.Value.ToString()) == 0;
            }
        }

        /// <summary>
        /// 高刷模式
        /// </summary>
        public bool LowGridHighRefEnable
        {
            get
            {
                return lowGridHighRefEnable;
            }
            set
            {
                // The equality guard keeps the register read-back in UpdateLowGrayHighRefMode from
                // writing the same bit again.
                if (lowGridHighRefEnable == value) return;
                lowGridHighRefEnable = value;
                // Writes bit 1 of register 0x19 in the Red channel, the same bit that
                // UpdateLowGrayHighRefMode reads.
                SaveLowGrayHighRefMode();
                RaisePropertyChanged("LowGridHighRefEnable");
                UpdateCapability();
            }
        }

        #endregion
        #region 私有方法

        /// <summary>
        /// 初始化PartNumPerRef下拉集合
        /// </summary>
        private void InitPartNumPerRefList()
        {
            // Keys 1 to 4 are stored in the register, and their Values are the sub-field counts 2,
            // 4, 8 and 16. The custom entry uses key 6 and Value 255, and the 255 is never written
            // as a count.
            PartNumPerRef_ItemSourse = new ObservableCollection<KeyAndValue>
            {
                new KeyAndValue{Key = 1, Value = 2, DispalyName = "2"},
                new KeyAndValue{Key = 2, Value = 4, DispalyName = "4"},
                new KeyAndValue{Key = 3, Value = 8, DispalyName = "8"},
                new KeyAndValue{Key = 4, Value = 16, DispalyName = "16"},
                new KeyAndValue{Key = CUSTOM_REFRESH_RATE_KEY, Value = 255,
                    DispalyName = ModeBase.GetLangStrEx("自定义", "chip_Custom")},
            };
        }
        /// <summary>
        /// 初始化Dclk下拉集合
        /// </summary>
        public override void InitDclkItemList()
        {
            if (_receiverCard == null)
            {
                return;
            }

            // The existing collection is cleared, then the property is replaced with a new
            // collection at the end. Views bound to the old instance see it empty.
            DclkClock_ItemSourse.Clear();
            byte minDclkCount = SHIFT_UNIT_MIN;
            byte maxDclkCount = SHIFT_UNIT_MAX;
            float dclkFreq;
            string key;
            List<KeyAndValue> list = new List<KeyAndValue>();
            List<string> FreqCollect = new List<string>();
            // If bit 2 of the V/Red word of chip register group 6 is nonzero, the smallest allowed
            // cycle count rises from 4 to 8. That removes the fastest DCLK options, which are
            // those above 15.63 MHz.
            if (0 != UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[6].VRed, 2, 2))
            {
                minDclkCount = 8;
            }
            // Counting down from 64 lists frequencies from lowest to highest: 125/64 gives "1.95",
            // and 125/4 gives "31.25". The item key is the cycle count, and the value is the
            // two-decimal frequency text.
            for (int i = maxDclkCount; i >= minDclkCount; i--)
            {
                dclkFreq = 125f / i;
                key = dclkFreq.ToString("f2");
                // A cycle count whose rounded frequency text is already listed is skipped, so each
                // displayed frequency appears once and keeps the larger cycle count.
                if (!FreqCollect.Contains(key))
                {
                    list.Add(new KeyAndValue { Key = i, Value = key, DispalyName = $"{key} MHz" });
                    FreqCollect.Add(key);
                }
            }
            DclkClock_ItemSourse = new ObservableCollection<KeyAndValue>(list);
        }

        /// <summary>
        /// 初始化N下拉集合
        /// </summary>
        private void InitNItemList()
        {
            N_ItemSourse = new ObservableCollection<int>
            {
                1,
                2,
                4
            };
        }

        /// <summary>
        /// 初始化PMN下拉集合
        /// </summary>
        private void InitPMNList()
        {
            // Without a DCLK selection the PMN list is not rebuilt, so it keeps its previous
            // contents.
            if (DclkClock == null) return;

            // Value is the two-decimal frequency text. A nonpositive result falls back to 12.5,
            // which selects the table for 8 MHz and above.
            float ret = float.Parse(DclkClock.Value.ToString());
            if (ret <= 0)
            {
                ret = 12.5f;
            }
            PMN_ItemSourse.Clear();
            // Chooses the same 8 MHz split that SavePMN uses. For example, "7.81" (cycle count 16)
            // uses the small-DCLK table, and "12.50" (cycle count 10) uses the other one.
            if (ret < 8)
            {
                for (int index = 0; index < pMNRStruct8Data.Length; index++)
                {
                    // Keys are table positions, so the same key means a different ratio in the two
                    // tables. UpdatePMN therefore matches by value, not by key.
                    PMN_ItemSourse.Add(new KeyAndValue
                    {
                        Key = index,
                        Value = pMNRStruct8Data[index].R,
                        DispalyName = pMNRStruct8Data[index].R.ToString()
                    });
                }
            }
            else
            {
                for (int index = 0; index < pMNRStruct16Data.Length; index++)
                {
                    PMN_ItemSourse.Add(new KeyAndValue
                    {
                        Key = index,
                        Value = pMNRStruct16Data[index].R,
                        DispalyName = pMNRStruct16Data[index].R.ToString()
                    });
                }
            }

            // The custom entry has key 20 and Value 255 in both tables. SavePMN sets the custom
            // bit for key 20, and SetControlEnable unlocks P, M and N for Value 255.
            PMN_ItemSourse.Add(new KeyAndValue()
            {
                Key = 20,
                Value = 255,
                DispalyName = ModeBase.GetLangStrEx("自定义", "chip_Custom")
            });
        }

        /// <summary>
        /// 初始化DRVD_DCLK_MODE下拉集合
        /// </summary>
        private void InitDrivedDclkModeList()
        {
            ObservableCollection<KeyAndValue> list = new ObservableCollection<KeyAndValue>
            {
                new KeyAndValue { Key = 0, Value = 0, DispalyName = ModeBase.GetLangStrEx("单沿", "chip_SingleEdge")},
                new KeyAndValue { Key = 1, Value = 1, DispalyName = ModeBase.GetLangStrEx("双沿", "chip_DoubleEdge")},
            };
            // The localized single-edge and double-edge names are built here and again in
            // UpdateLanguage. Keys and Values 0 and 1 match the bit written to register 0x17.
            DrivedDclkMode_ItemSourse = new ObservableCollection<KeyAndValue>(list);
        }
        /// <summary>
        /// 更新PartNumPerRef选中项
        /// </summary>
        private void UpdatePartNumPerRef()
        {
            // Sets the backing fields directly, so reading back from the registers does not write
            // them again or trigger a recalculation.
            if (!ValidateBasicData() || IsItemSourceNullOrEmpty(PartNumPerRef_ItemSourse)) return;
            byte tmp = (byte)UIntOperation.GetBitsValue(Registers[5].V, 7, 0);
            // The key comes from bits 7..0 of register 5 V. A byte with no matching entry leaves
            // the selection null.
            _partNumPerRef = PartNumPerRef_ItemSourse.FirstOrDefault(x => x.Key == tmp);
            RaisePropertyChanged("PartNumPerRef");
            //CustomRefreshRate
            _customRefreshRate = (byte)UIntOperation.GetBitsValue(Registers[5].V, 15, 8);
            RaisePropertyChanged("CustomRefreshRate");
        }

        /// <summary>
        /// 更新gclk的倍数
        /// </summary>
        private void UpdateSelectedPMN()
        {
            if (!ValidateBasicData() ||PMN_ItemSourse==null)
            {
                return;
            }

            // Bit 0 of register 6 V is the custom flag written by SavePMN. When it is set, the
            // last list item, the custom entry, is chosen.
            if (1 == UIntOperation.GetBitsValue(Registers[6].V, 0, 0))
            {
                PMN = PMN_ItemSourse.LastOrDefault();
            }
            else
            {
                // The ratio is rebuilt from the fields that SaveP, SaveM and SaveN write: register
                // 3 bits 4..0, register 2 bits 4..0 and register 4 bits 1..0, with the last one
                // passed through ChipHelper.RegValueToGclkFreqN.
                byte GclkNFactor_N = (byte)UIntOperation.GetBitsValue(Registers[3].R, 4, 0);

                byte GclkFreqGroupMultiple = (byte)UIntOperation.GetBitsValue(Registers[2].R, 4, 0);
                byte PartNum = (byte)UIntOperation.GetBitsValue(Registers[4].R, 1, 0);
                byte multiple = ChipHelper.RegValueToGclkFreqN(PartNum);

                // Rounded to three decimals for matching. For example, P=5 and M=2 with a helper
                // result of 1 give 2.5, which matches the 2.5 table entry.
                var coef = (float)Math.Round(GclkNFactor_N / (GclkFreqGroupMultiple * multiple * 1.0), 3);

                // A ratio that matches no entry within 0.001 falls back to the custom entry.
                // Assigning through PMN runs SavePMN, which can rewrite P, M and N from the table.
                PMN = PMN_ItemSourse.FirstOrDefault(item => Math.Abs(float.Parse(item.Value.ToString()) - coef) < 0.001f) ??
                      PMN_ItemSourse.LastOrDefault();
            }
        }

        /// <summary>
        /// 更新PMN
        /// </summary>
        private void UpdatePMN()
        {
            if (_receiverCard == null || PMN_ItemSourse == null)
            {
                return;
            }
            // On the first pass there is no ratio to keep, so the list is built and the selection
            // is taken from the registers.
            if (PMN == null)
            {
                InitPMNList();
                UpdateSelectedPMN();
                return;
            }
            // The current ratio is read before InitPMNList replaces the items, because the keys
            // can point at different ratios after the rebuild.
            float currentR = float.Parse(PMN.Value.ToString());
            InitPMNList();
            KeyAndValue keyAndValue =
                PMN_ItemSourse.FirstOrDefault(x => System.Convert.ToSingle(x.Value) == currentR);
            // Keeps the ratio when the new table contains it; custom (255) is in both tables.
            // Otherwise it falls back to the first entry. For example, 0.875 in the 8
            // MHz-and-above table has no match in the small-DCLK table and becomes 1.75.
            if (keyAndValue != null)
            {
                PMN = keyAndValue;
            }
            else
            {
                PMN = PMN_ItemSourse[0];
            }
        }

        /// <summary>
        /// 更新P
        /// </summary>
        private void UpdatePUI()
        {
            if (!ValidateBasicData())
            {
                return;
            }
            // A zero field is shown as 1.
            P = (int)Math.Max(UIntOperation.GetBitsValue(Registers[3].R, 4, 0), 1);
        }

        /// <summary>
        /// 更新M
        /// </summary>
        private void UpdateMUI()
        {
            if (!ValidateBasicData())
            {
                return;
            }
            // A zero field is shown as 1, which keeps SetControlRed's divisions by M finite.
            M = (int)Math.Max(UIntOperation.GetBitsValue(Registers[2].R, 4, 0), 1);
        }

        /// <summary>
        /// 更新N
        /// </summary>
        private void UpdateNUI()
        {
            if (!ValidateBasicData() || N_ItemSourse == null)
            {
                return;
            }
            // Reverses SaveN's log2(N)+1 encoding: codes 1, 2 and 3 give N = 1, 2 and 4. Code 0 is
            // clamped to exponent 0, which gives N = 1.
            var temp = Math.Max((int)UIntOperation.GetBitsValue(Registers[4].R, 1, 0) - 1, 0);
            N = N_ItemSourse.FirstOrDefault(x => x == (int)Math.Pow(2, temp));
        }


        /// <summary>
        /// 更新DRVD_DCLK_MODE
        /// </summary>
        private void UpdateDriveDclkMode()
        {
            // The mode is also copied into the card's scan board info, alongside bit 0 of register
            // 0x17 V.
            _receiverCard.Scanboard02Info.DriverDclkMode = byte.Parse(DrivedDclkMode.Value.ToString());
            if (Registers != null && Registers.Count > 0)
            {
                WriteRegisterHelper.WriteRegister(Registers, RGBType.V, 0x17, 0, 0,
                    byte.Parse(DrivedDclkMode.Value.ToString()));
            }

            if (_receiverCard != null)
            {
                WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.V, 0x17, 0, 0,
                    byte.Parse(DrivedDclkMode.Value.ToString()));
            }

            // The DCLK list is rebuilt and the card's current cycle count is reselected when it is
            // still listed. Otherwise key 10 (12.50 MHz) is used. Assigning DclkClock runs its
            // full save-and-recalculate chain.
            InitDclkItemList();
            if (DclkClock_ItemSourse.FirstOrDefault(x => ((x.Key == (long)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle))) == null)
            {
                DclkClock = DclkClock_ItemSourse.FirstOrDefault(x => ((x.Key == 10)));
            }
            else
            {
                DclkClock = DclkClock_ItemSourse.FirstOrDefault(x => ((x.Key == (long)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle)));
            }
        }

        /// <summary>
        /// 更新高刷模式
        /// </summary>
        private void UpdateLowGrayHighRefMode()
        {
            if ((_receiverCard == null) || (_receiverConstData == null)) return;

            // Bit 1 of register 0x19 R. Assigning through the property writes back only when the
            // value has changed.
            LowGridHighRefEnable = UIntOperation.GetBitsValue(Registers[25].R, 1, 1) == 1;
        }

        /// <summary>
        /// 保存PartNumPerRef
        /// </summary>
        private void SavePartNumPerRef()
        {
            if (!ValidateBasicData() || PartNumPerRef == null)
            {
                return;
            }

            // The selected key is stored in bits 7..0 of register 5 V. The register holds the key
            // (1 to 4 or 6), not the count.
            WriteRegisterHelper.WriteRegister(Registers, RGBType.V, 5, 7, 0, (uint)PartNumPerRef.Key);
            WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.V, 5, 7, 0, (uint)PartNumPerRef.Key);

            // For a standard entry the count comes from ChipHelper.GetGclkNumBySubField applied to
            // the sub-field value. For the custom entry it is CustomRefreshRate, as entered.
            var tmpRefNumPerVs = PartNumPerRef.Key != CUSTOM_REFRESH_RATE_KEY ?
               ChipHelper.GetGclkNumBySubField(Convert.ToByte(PartNumPerRef.Value)) : (byte)CustomRefreshRate;

            // Only standard entries update the card's SubFields, so choosing the custom entry
            // leaves the last standard value in place.
            if (PartNumPerRef.Key != CUSTOM_REFRESH_RATE_KEY)
            {
                _receiverCard.ConstData.CapabilityParam.SubFields = Convert.ToByte(PartNumPerRef.Value);
            }

            // The field is assigned directly so the setter does not call back into
            // UpdateCapability. SaveCustomRefreshRate then stores it in bits 15..8 of register 5
            // V.
            _customRefreshRate = tmpRefNumPerVs;
            RaisePropertyChanged("CustomRefreshRate");
            SaveCustomRefreshRate();

            // The final count goes to bits 6..0 of register 5 in the Red channel. The cast to the
            // 7-bit field keeps at most 127.
            WriteRegisterHelper.WriteRegister(Registers, RGBType.Red, 5, 6, 0,
                tmpRefNumPerVs);
            WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.Red, 5, 6, 0,
                tmpRefNumPerVs);
        }

        /// <summary>
        /// 保存CustomRefreshRate
        /// </summary>
        private void SaveCustomRefreshRate()
        {
            if (!ValidateBasicData())
            {
                return;
            }
            WriteRegisterHelper.WriteRegister(Registers, RGBType.V, 5, 15, 8, (byte)CustomRefreshRate);
            WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.V, 5, 15, 8, (byte)CustomRefreshRate);

            //保存到BLUE通道
            if (CUSTOM_REFRESH_RATE_KEY == UIntOperation.GetBitsValue(Registers[5].V, 7, 0))
            {
                WriteRegisterHelper.WriteRegister(Registers, RGBType.Red, 5, 6, 0, (byte)CustomRefreshRate);
                WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.Red, 5, 6, 0, (byte)CustomRefreshRate);
            }
        }
        /// <summary>
        /// 保存PMN
        /// </summary>
        private void SavePMN()
        {
            if (_receiverCard == null || PMN == null || Registers == null || Registers.Count <= 0 || pMNRStruct8Data == null || pMNRStruct16Data == null)
            {
                return;
            }
            // Bit 0 of register 6 V is 1 only for the custom entry (key 20), and UpdateSelectedPMN
            // reads it back.
            WriteRegisterHelper.WriteRegister(Registers, RGBType.V, 6, 0, 0, (byte)(PMN.Key != 20 ? 0 : 1));
            WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.V, 6, 0, 0, (byte)(PMN.Key != 20 ? 0 : 1));

            // For custom (Value 255) the current P, M and N stay as the user set them, and nothing
            // is looked up in the tables.
            if (Convert.ToInt32(PMN.Value) == 255)
            {
                return;
            }
            byte p, m, n;
            // The table is chosen from the card's stored DCLK cycle count, not from the list text.
            // A count of 16 gives 7.8125 MHz and the small-DCLK table, and a count of 10 gives
            // 12.5 MHz and the other one.
            if (125f / _receiverCard.ConstData.CapabilityParam.DclkUnitCycle < 8)
            {
                GetSelectPMN(pMNRStruct8Data, out p, out m, out n);
            }
            else
            {
                GetSelectPMN(pMNRStruct16Data, out p, out m, out n);
            }

            // The card gets P and M directly. The property setters then write the P, M and N
            // fields and each one runs UpdateCapability.
            _receiverCard.ConstData.CapabilityParam.GclkFreqP = p;
            _receiverCard.ConstData.CapabilityParam.GclkFreqM = m;
            P = p;
            M = m;
            N = n;
        }

        /// <summary>
        /// 获取选择频率倍数
        /// </summary>
        /// <param name="PMNRs">数据集</param>
        /// <param name="p">频率参数P</param>
        /// <param name="m">频率参数M</param>
        /// <param name="n">频率参数N</param>
        private void GetSelectPMN(PMNRStruct[] PMNRs, out byte p, out byte m, out byte n)
        {
            // If no row matches, the defaults P=0, M=0 and N=1 are returned. UpdatePUI and
            // UpdateMUI would later show a zero P or M as 1.
            p = 0; m = 0; n = 1;
            if (PMN == null || PMN.Value == null)
            {
                return;
            }
            float ret = float.Parse(PMN.Value.ToString());
            foreach (PMNRStruct item in PMNRs)
            {
                // The first pass matches within 0.001. The second pass compares values truncated
                // to thousandths, so a parsed 2.4999 is not caught there.
                if (Math.Abs(item.R - ret) < 0.001f)
                {
                    p = item.P;
                    m = item.M;
                    n = item.N;
                    return;
                }
            }

            var temp = (int)(ret * 1000);
            foreach (PMNRStruct item in PMNRs)
            {
                if ((int)(item.R * 1000) == temp)
                {
                    p = item.P;
                    m = item.M;
                    n = item.N;
                    break;
                }
            }
        }

        /// <summary>
        /// 保存GclkFreq
        /// </summary>
        public void SaveGclk()
        {
            if (_receiverCard == null || DclkClock == null || _gclkFreq == null)
            {
                return;
            }
            // The DCLK key is the cycle count, stored here as GclkUnitCycle.
            _receiverCard.ConstData.CapabilityParam.GclkUnitCycle = (uint)DclkClock.Key;

            // Removes the unit before parsing, so text such as "12.5MHz" stores 12.5. Text that
            // cannot be parsed leaves TargetGclk as it was.
            string freq = _gclkFreq.Replace("MHz", "");
            if (float.TryParse(freq, out var result))
            {
                _receiverCard.ConstData.CapabilityParam.TargetGclk = result;
            }
        }

        /// <summary>
        /// 保存CLK_P
        /// </summary>
        private void SaveP()
        {
            if (_receiverCard == null || PMN == null || Registers == null || Registers.Count <= 0 || pMNRStruct8Data == null || pMNRStruct16Data == null)
            {
                return;
            }

            if (Registers != null)
            {
                WriteRegisterHelper.WriteRegister(Registers, RGBType.Red, 3, 4, 0, (uint)_p);
            }

            if (_receiverCard != null)
            {
                WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.Red, 3, 4, 0, (uint)_p);
            }
        }

        /// <summary>
        /// 保存CLK_M
        /// </summary>
        private void SaveM()
        {
            if (_receiverCard == null || PMN == null || Registers == null || Registers.Count <= 0 || pMNRStruct8Data == null || pMNRStruct16Data == null)
            {
                return;
            }
            if (Registers != null && Registers.Count > 0)
            {
                WriteRegisterHelper.WriteRegister(Registers, RGBType.Red, 2, 4, 0, (uint)_m);
            }

            if (_receiverCard != null)
            {
                WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.Red, 2, 4, 0, (uint)_m);
            }
        }

        /// <summary>
        /// 保存CLK_N
        /// </summary>
        private void SaveN()
        {
            if (_receiverCard == null || PMN == null || Registers == null || Registers.Count <= 0 || pMNRStruct8Data == null || pMNRStruct16Data == null)
            {
                return;
            }

            // Encodes N as log2(N)+1: 1 gives 1, 2 gives 2 and 4 gives 3. UpdateNUI reverses this.
            uint PartN = (uint)(Math.Log(N, 2) + 1);

            if (Registers != null)
            {
                WriteRegisterHelper.WriteRegister(Registers, RGBType.Red, 4, 1, 0, PartN);
            }

            if (_receiverCard != null)
            {
                WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.Red, 4, 1, 0, PartN);
            }
        }
        #region 保存到寄存器
        private void SaveDoubleFreqEnable()
        {
            // Bit 5 of register 0x17 in the Red channel, read back by UpdateDoubleFreq through
            // Registers[23].R.
            ushort DataToWrite = (ushort)(DoubleFreqEnable ? 1 : 0);
            if (Registers != null)
            {
                WriteRegisterHelper.WriteRegister(Registers, RGBType.Red, 0x17, 5, 5, DataToWrite);
            }
            if (_receiverCard != null)
            {
                WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.Red, 0x17, 5, 5, DataToWrite);
            }
        }
        private void SaveLowGrayHighRefMode()
        {
            ushort DataToWrite = (ushort)(LowGridHighRefEnable ? 1 : 0);
            if (Registers != null)
            {
                WriteRegisterHelper.WriteRegister(Registers, RGBType.Red, 0x19, 1, 1, DataToWrite);
            }
            if (_receiverCard != null)
            {
                WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.Red, 0x19, 1, 1, DataToWrite);
            }
        }
        #endregion
        #endregion 私有方法
        #region 方法
        /// <summary>
        /// 初始化GCLK频率组数
        /// </summary>
        /// <param name="chipTemp">芯片对象</param>
        /// <param name="regs">寄存器集合</param>
        /// <param name="frequencyModel">扫描频率</param>
        /// <param name="isFirst">是否第一次执行</param>
        public override void Init(object chipTemp, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true)
        {
            Registers = regs;
            Chip = chipTemp;
            FrequencyModel = frequencyModel;
            // Lists are built only on the first call. Later calls reuse them and only reload
            // values from the registers.
            if (isFirst)
            {
                // DCLK comes first because InitPMNList reads the DCLK selection to pick its table.
                InitDclkItemList();
                InitDclkPhaseItemList();
                InitNItemList();
                InitPMNList();
                InitPartNumPerRefList();
                InitDrivedDclkModeList();
            }
            // Reading values back can write registers through the property setters, for example
            // when PMN selection runs SavePMN. UpdateCapability then recalculates from the final
            // state.
            UpdateReceiverCardToUIParam();
            UpdateCapability();
        }

        /// <summary>
        /// 设置扫描频率到寄存器
        /// </summary>
        /// <param name="registers">寄存器集合</param>
        /// <param name="index">数组脚标(无用)</param>
        /// <param name="startBit">默认从0开始</param>
        /// <param name="endBit">包含此位(无用)</param>
        public override void SetScanCountToRegister(List<Register> registers, UInt16 index = 0, Byte startBit = 6, Byte endBit = 0)
        {
            // Whatever arguments are passed, the base method receives index 0 and bits 6..0.
            base.SetScanCountToRegister(registers, 0, 6, 0);
        }

        /// <summary>
        /// 手动设置寄存器时计算
        /// </summary>
        public override void RegisterUpdateCapability(float vsfreq = -1)
        {
            // Runs only when the card has module construction info, the given frequency equals the
            // model's fixed value, and no send or chip-parameter calculation is in progress. The
            // default of -1 passes only if the fixed value is also -1.
            if ((null != _receiverCard.ConstData.CabinetConstructionInfo) && (null != _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos) && vsfreq == FrequencyModel.FixedValue && !CommonConstValue.Instance.IsSending && !CommonConstValue.Instance.IsCaculateChipParam)
            {
                var ChipTemp = _receiverCard.ChipList?[_receiverCard.SelectChipModelIndex] as IChipCommon;
                var ChipTemp2 = Chip as IChipCommon;

                // Stops when the card's selected chip is missing or has a different mode name. A
                // panel for another chip then cannot recalculate this card.
                if (ChipTemp == null || ChipTemp2 == null || ChipTemp.ModeName != ChipTemp2.ModeName)
                {
                    return;
                }

                this.SyncRegisterData();
                UpdateCapability();
 
            }
        }

        /// <summary>
        /// 获取Frequency默认
        /// </summary>
        public override AddFrequencyModel GetFrequencyModel()
        {
            // The position in CardParam selects the matching FrequencyDefaults entry.
            if (ChipCommon.ConstValue.NowSelectChipCommon is Chip_ICND1068_ND chip)
            {
                int index = chip.CardParam.IndexOf(this);
                // A panel that is not in CardParam, or whose position has no default entry, gets
                // null.
                if (index < 0 || index >= chip.FrequencyDefaults.Count)
                {
                    return null;
                }
                return chip.FrequencyDefaults[index];
            }

            // Having no chip selected is not logged. A selected chip of another type is logged
            // before null is returned.
            if (ChipCommon.ConstValue.NowSelectChipCommon == null)
            {
                return null;
            }

            LogHelper.WriteLog(new MsgInfo()
            {
                Content = "GetFrequencyModel: Unknown chip common type " + ChipCommon.ConstValue.NowSelectChipCommon?.GetType().Name,
                Caption = "ICND1068_ND_Capability"
            });

            return null;
        }

        /// <summary>
        /// 将UI参数保存到接收卡
        /// </summary>
        public override void SaveUIParamToReceiverCard()
        {
            if (_receiverCard == null)
            {
                return;
            }
            // The base state is saved first. SavePMN then loads P, M and N from the ratio table
            // unless the entry is custom, and SaveP, SaveM and SaveN write those values to the
            // registers.
            base.SaveUIParamToReceiverCard();

            SavePMN();
            SaveP();
            SaveM();
            SaveN();
            SaveGclk();

            // The part-num-per-refresh save recomputes the custom count, so SaveCustomRefreshRate
            // stores the value it produced.
            SavePartNumPerRef();
            SaveCustomRefreshRate();
        }

        /// <summary>
        /// 将接收卡参数DTO更新到UI显示
        /// </summary>
        public override void UpdateReceiverCardToUIParam()
        {
            // PartNumPerRef is read first. PMN selection follows, and its save can rewrite P, M
            // and N, which UpdatePUI, UpdateMUI and UpdateNUI then read back from the registers.
            UpdatePartNumPerRef();
            UpdateSelectedPMN();
            UpdatePUI();
            UpdateMUI();
            UpdateNUI();
            UpdateDoubleFreq();
            UpdateLowGrayHighRefMode();
            UpdateDrivedDclkMode();
            base.UpdateReceiverCardToUIParam();
        }

        /// <summary>
        /// 更新线上的DRVD_DCLK_MODE
        /// </summary>
        private void UpdateDrivedDclkMode()
        {
            if (_receiverCard == null || Registers == null ||
                Registers.Count <= 0 || IsItemSourceNullOrEmpty(DrivedDclkMode_ItemSourse))
            {
                return;
            }

            // Bit 0 of register 0x17 V. The field is set directly, so reading it does not rerun
            // the DCLK rebuild in the setter.
            var tmp = UIntOperation.GetBitsValue(Registers[23].V, 0, 0);
            drivedDclkMode = DrivedDclkMode_ItemSourse.FirstOrDefault(x => x.Key == tmp);
            RaisePropertyChanged("DrivedDclkMode");
        }

        /// <summary>
        /// 更新双倍频率
        /// </summary>
        private void UpdateDoubleFreq()
        {
            if (_receiverCard == null) return;
            // Bit 5 of register 0x17 R, assigned through the setter. A changed value is saved and
            // rebuilds the PMN list.
            DoubleFreqEnable = UIntOperation.GetBitsValue(Registers[23].R, 5, 5) != 0;
        }

        /// <summary>
        /// 计算寄存器值和IC能力值
        /// </summary>
        /// <param name="vsfreq">targetVsFreq，输出指定的VS频率值（-1代表没有输出指定的VS频率值）</param>
        public override void UpdateCapability(float vsfreq = -1)
        {
            // The scan frequency defaults to 60. The model's fixed value replaces it, and an
            // explicit vsfreq other than -1 replaces both.
            float GetScanFreq = 60;
            if (Chip == null || _receiverCard == null || Registers == null)
            {
                return;
            }
            if (FrequencyModel != null)
            {
                GetScanFreq = FrequencyModel.FixedValue;
            }
            if (vsfreq != -1)
            {
                GetScanFreq = vsfreq;
            }
            

            // The calculator receives the card, the scan frequency and whether the DCLK drive is
            // single edge. Its LittleRefNumPerVs is then written to bits 6..0 of register 1 in the
            // Red channel.
            _caculator.UpdateCapability<ModuleChipType>(_receiverCard, GetScanFreq,false,isDirvedDclkSingle);
            
            WriteRegisterHelper.WriteRegister(Registers, RGBType.Red, 1, 6, 0,
                _caculator.LittleRefNumPerVs);
            WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.Red, 1, 6, 0,
                _caculator.LittleRefNumPerVs);


            try
            {
                // The refresh rate is the per-frame refresh count times the scan frequency. For
                // example, 16 × 60 gives 960.
                RefreshRate = (int)(_receiverCard.ConstData.CapabilityParam.RefNumPerVs * GetScanFreq);
                if (DclkClock != null && DclkClock.Value != null && _receiverCard != null)
                {
                    // Assigning GclkFreq runs SaveGclk, so the card's TargetGclk follows each
                    // recalculation.
                    GclkFreq = _caculator.GetGclkFreq(_receiverCard, 125f / _receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
                }
                GrayDepth = (int)_receiverCard.ConstData.CapabilityParam.GrayDepth;
                // Stored as a percentage with two decimals. For example, 0.8532 gives 85.32.
                if (_receiverConstData.CapabilityParam.BrightEfficiency > 0)
                {
                    BrightEfficiency = decimal.Parse((_receiverCard.ConstData.CapabilityParam.BrightEfficiency * 100).ToString("f2"));
                }
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "计算参数错误", Content = "Function = UpdateCapability, Exception=" + ex.StackTrace });
            }
            // Control states are refreshed even when a division by zero was logged.
            SetControlStatus();
        }
        /// <summary>
        /// 设置控件状态
        /// </summary>
        public override void SetControlStatus()
        {
            // While a send is in progress, the error and enable states are left unchanged.
            if (!Nova.DMLayer.Object.CommonConstValue.Instance.IsSending)
            {
                SetControlRed();
                SetControlEnable();
            }
        }
        /// <summary>
        /// 设置GCLK和ReqNum为全局变量，根据GCLK判断其是否为Error
        /// </summary>
        public override void SetControlRed()
        {
            if (_receiverCard == null)
            {
                return;
            }

            NovaComboBox control = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("DclkClock", FreqyencyGroupEnum.Add) as NovaComboBox;
            NovaComboBox control1 = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("PartNumPerRef", FreqyencyGroupEnum.Add) as NovaComboBox;
            NovaNumberField control2 = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("CustomRefreshRate", FreqyencyGroupEnum.Add) as NovaNumberField;
            // Without the part-num-per-refresh and custom count controls, no error state is set,
            // including the P, M and DCLK checks below.
            if (control1 == null || control2 == null)
            {
                return;
            }

            // Both refresh controls are flagged when the GCLK units per scan plus the rounded-up
            // blank time in DCLK cycles fall below 12. For example, 8 + ceil(30/10) = 11 is
            // flagged.
            uint dclk = _receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan;
            int Line_StartTimeMin = (int)Math.Ceiling(_receiverCard.ConstData.DecodeParamCBB.BlankTime / (float)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            control2.IsError = dclk + Line_StartTimeMin < 12;
            control1.IsError = dclk + Line_StartTimeMin < 12;
            var brightEfficiency = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("BrightEfficiency", FreqyencyGroupEnum.Add) as NovaTextBlock;
            if (brightEfficiency != null)
            {
                brightEfficiency.IsError = BrightEfficiency > 100;
            }

            float dclkFreq = 125f / _receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            var pControl = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("P", FreqyencyGroupEnum.Add) as NovaNumberField;
            var mControl = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("M", FreqyencyGroupEnum.Add) as NovaNumberField;
            if (pControl != null && mControl != null)
            {
                // P is flagged when DCLK·P/M is outside 25..100. M is also flagged when DCLK/M is
                // outside 4..10. With 12.5 MHz, P=4 and M=2, the values are 6.25 and 25, so
                // neither is flagged.
                pControl.IsError = (dclkFreq * P) / M > 100 || (dclkFreq * P) / M < 25;
                mControl.IsError = (dclkFreq / M) > 10 || (dclkFreq / M) < 4 || ((dclkFreq * P) / M) > 100 || (dclkFreq * P) / M < 25;
            }

            // Raising P and M again lets bound views reevaluate after their error flags change.
            RaisePropertyChanged("P");
            RaisePropertyChanged("M");

            if (control != null && DclkClock != null && FrequencyModel != null)
            {
                double dMin = _caculator.GetDclkFreMin(_receiverCard, FrequencyModel.FixedValue);
                // The DCLK box is flagged when the selected frequency, 125 divided by the cycle
                // count, is below the calculator's minimum for the model's fixed scan frequency.
                control.IsError =  (125f / DclkClock.Key) < dMin;
            }
        }
        /// <summary>
        /// 控制属性控件使能状态
        /// </summary>
        public override void SetControlEnable()
        {
            if (_receiverCard == null || PMN == null)
                return;

            NovaNumberField lineStartTimer = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("LineStartTime", FreqyencyGroupEnum.Add) as NovaNumberField;
            // The line start time field's maximum is set to the blank time in DCLK cycles, rounded
            // up.
            var lineStartTimeMin = (int)Math.Ceiling(_receiverCard.ConstData.DecodeParamCBB.BlankTime / (float)(int)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            if (lineStartTimer != null)
            {
                lineStartTimer.SetControlMaxValue(lineStartTimeMin);
            }

            NovaNumberField customRefreshRate = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("CustomRefreshRate", FreqyencyGroupEnum.Add) as NovaNumberField;
            if (customRefreshRate == null || PartNumPerRef == null) return;
            bool cr = PartNumPerRef.Key == CUSTOM_REFRESH_RATE_KEY;
            // The custom count field is editable only while the custom part-num-per-refresh entry
            // is selected.
            customRefreshRate.SetControlEnableValue(cr);

            var pControl = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("P", FreqyencyGroupEnum.Add) as NovaNumberField;
            if (pControl == null)
            {
                return;
            }
            var mControl = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("M", FreqyencyGroupEnum.Add) as NovaNumberField;
            if (mControl == null)
            {
                return;
            }
            var nControl = Nova.PDLayer.Plugins.ChipCommon.Helper.ExpandHelper.FindFrequencyControl("N", FreqyencyGroupEnum.Add) as NovaComboBox;
            if (nControl == null)
            {
                return;
            }
            // P, M and N are editable only for the custom PMN entry (Value 255). A table ratio
            // sets them through SavePMN instead.
            bool b = Convert.ToInt32(PMN.Value) == 255;
            pControl.SetControlEnableValue(b);
            mControl.SetControlEnableValue(b);
            nControl.SetControlEnableValue(b);
        }

        /// <summary>
        /// 更新语言
        /// </summary>
        public override void UpdateLanguage()
        {
            // The lists are rebuilt only after the selections exist. Before Init selects them, the
            // language switch is ignored.
            if (_partNumPerRef == null || pMN == null || PartNumPerRef_ItemSourse == null || PMN_ItemSourse == null)
            {
                return;
            }

            // Rebuilding replaces the item instances, so each selection is looked up again by key.
            // The fields are assigned directly to avoid the save and recalculate chain in the
            // setters.
            InitPartNumPerRefList();
            _partNumPerRef = PartNumPerRef_ItemSourse.FirstOrDefault(x => x.Key == _partNumPerRef.Key);
            RaisePropertyChanged("PartNumPerRef");

            // The PMN list is rebuilt for the current DCLK band, so the same key maps to the same
            // ratio as before.
            InitPMNList();
            pMN = PMN_ItemSourse.FirstOrDefault(x => x.Key == pMN.Key);
            RaisePropertyChanged("PMN");

            //DRVD_DCLK_MODE下拉
            KeyAndValue temp = DrivedDclkMode;
            ObservableCollection<KeyAndValue> list = new ObservableCollection<KeyAndValue>
            {
                new KeyAndValue { Key = 0, Value = 0, DispalyName = ModeBase.GetLangStrEx("单沿", "chip_SingleEdge")},
                new KeyAndValue { Key = 1, Value = 1, DispalyName = ModeBase.GetLangStrEx("双沿", "chip_DoubleEdge")},
            };
            DrivedDclkMode_ItemSourse = new ObservableCollection<KeyAndValue>(list);
            // The drive mode is reselected by its saved key without going through the setter, so
            // the DCLK list is not rebuilt and no messages are sent.
            drivedDclkMode = DrivedDclkMode_ItemSourse.FirstOrDefault(x => x.Key == temp.Key);
            RaisePropertyChanged("DrivedDclkMode");
        }

        #endregion

    }
}
