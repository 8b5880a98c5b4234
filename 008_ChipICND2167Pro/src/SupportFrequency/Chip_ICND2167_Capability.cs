/*
 * Binds the frequency parameters of one chip configuration to the UI and keeps them in step with
 * two copies of its register data: the Registers list held here and the receiver card's registers.
 * Most setters match the chosen item, write its bit field through
 * SaveValueToReceiverCardAndRegisters, and then call UpdateCapability. UpdateCapability reruns the
 * calculator, refreshes the derived values (refresh rate, GCLK frequency, gray depth, bright
 * efficiency) and then marks and enables the related controls. The Update*UI methods go the other
 * way: they decode register bit fields into the properties, and because they assign through the
 * setters they also write the decoded values back. Init must run first, since it stores the
 * registers, chip and frequency model, builds the item lists on its first call and then loads the
 * properties from the registers.
 */
using ChipCommon;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using Controls.MessageBox;
using GalaSoft.MvvmLight.Messaging;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Chip_ICND2167_Pro.SupportFrequency2_1;
using Common.Public.Models;
using Nova.SampleFrameWork.UI.Wpf.Controls;

namespace Chip_ICND2167_Pro.SupportFrequency
{
    /// <summary>
    /// Capability view model for this chip. The receiver card (_receiverCard), Registers, the DCLK
    /// item lists and the capability helpers it calls come from Chip_CapabilityBaseV2_1.
    /// </summary>
    [ChipChildAttribute("Chip_ICND2167_Pro.ViewModel.UC_ICND2167_Extend")]
    public class Chip_ICND2167_Capability : Chip_CapabilityBaseV2_1
    {
        /// <summary>
        /// The chip object passed to Init. UpdateCapability does nothing while it is null, and
        /// RegisterUpdateCapability compares its ModeName with the chip the receiver card has
        /// selected.
        /// </summary>
        private object Chip = null;
        /// <summary>
        /// Derives the capability values from the receiver card's data: GCLK frequency and count,
        /// units per scan, gray depth and minimum DCLK.
        /// </summary>
        private readonly Chip_ICND2167_Caculator _caculator = new Chip_ICND2167_Caculator();
        /// <summary>
        /// Constant data of the shared receiver card instance, captured once at construction.
        /// UpdateCapability only checks its BrightEfficiency to decide whether to refresh the
        /// displayed efficiency.
        /// </summary>
        private readonly ReceiverCardConstData _receiverConstData = CommonConstValue.Instance.ReceiverCardInstance.ConstData;
        /// <summary>
        /// Drops the chip and frequency model, so UpdateCapability returns at once afterwards. Also
        /// unsubscribes from the static language event, so it no longer holds this object.
        /// </summary>
        public void ClearReferences()
        {
            this.Chip = null;
            this.FrequencyModel = null;
            Common.Params.ConstValue.SwitchLanguage -= UpdateLanguage;
        }
        public Chip_ICND2167_Capability()
        {
            // P/M/R presets in which each R equals P divided by M, e.g. P=5, M=4 gives 1.25 and
            // P=7, M=1 gives 7. InitPMNList shows R as the choice, and GetSelectPMN turns the
            // chosen R back into P and M.
            this.PMNRStruct8Data = new PMNRStruct[19]
            {
                new PMNRStruct(){ R=1.00f,P=4 ,M=4},
                new PMNRStruct(){ R=1.25f,P=5 ,M=4},
                new PMNRStruct(){ R=1.50f,P=6 ,M=4},
                new PMNRStruct(){ R=1.75f,P=7 ,M=4},
                new PMNRStruct(){ R=2.00f,P=4 ,M=2},
                new PMNRStruct(){ R=2.50f,P=5 ,M=2},
                new PMNRStruct(){ R=3.00f,P=6 ,M=2},
                new PMNRStruct(){ R=3.50f,P=7 ,M=2},
                new PMNRStruct(){ R=4.00f,P=8 ,M=2},
                new PMNRStruct(){ R=4.50f,P=9 ,M=2},
                new PMNRStruct(){ R=5.00f,P=10 ,M=2},
                new PMNRStruct(){ R=5.50f,P=11,M=2},
                new PMNRStruct(){ R=6.00f,P=12 ,M=2},
                new PMNRStruct(){ R=7.00f,P=7 ,M=1},
                new PMNRStruct(){ R=8.00f,P=8 ,M=1},
                new PMNRStruct(){ R=9.00f,P=9 ,M=1},
                new PMNRStruct(){ R=10.00f,P=10 ,M=1},
                new PMNRStruct(){ R=11.00f,P=11,M=1},
                new PMNRStruct(){ R=12.00f,P=12 ,M=1},
            };

            // Created empty here so InitPMNList can Clear it. The other lists stay null until Init
            // builds them.
            this.pMN_ItemSourse = new ObservableCollection<KeyAndValue>();
            // Line count stays 32 until a register read or a PartNumPerRef choice sets it.
            this._gclkNumLines = 32;
            // Removing before adding keeps a single subscription, so UpdateLanguage runs once per
            // language switch.
            Common.Params.ConstValue.SwitchLanguage -= UpdateLanguage;
            Common.Params.ConstValue.SwitchLanguage += UpdateLanguage;
        }

        /// <summary>
        /// Preset table, filled once in the constructor and read by InitPMNList and GetSelectPMN.
        /// </summary>
        private readonly PMNRStruct[] PMNRStruct8Data;
        private ObservableCollection<KeyAndValue> pMN_ItemSourse;
        private ObservableCollection<int> _m_ItemSourse;
        private ObservableCollection<int> _q_ItemSourse;
        public ObservableCollection<KeyAndValue> PMN_ItemSourse
        {
            get { return pMN_ItemSourse; }
            set { pMN_ItemSourse = value; RaisePropertyChanged("PMN_ItemSourse"); }
        }
        public ObservableCollection<int> M_ItemSourse
        {
            get { return _m_ItemSourse; }
            set
            {
                if (_m_ItemSourse == value)
                {
                    return;
                }
                _m_ItemSourse = value;
                RaisePropertyChanged("M_ItemSourse");
            }
        }
        public ObservableCollection<int> Q_ItemSourse
        {
            get { return _q_ItemSourse; }
            set
            {
                if (_q_ItemSourse == value)
                {
                    return;
                }
                _q_ItemSourse = value;
                RaisePropertyChanged("Q_ItemSourse");
            }
        }
        private ObservableCollection<KeyAndValue> _partNumPerRef_ItemSourse;
        public ObservableCollection<KeyAndValue> PartNumPerRef_ItemSourse
        {
            get => _partNumPerRef_ItemSourse;
            set { _partNumPerRef_ItemSourse = value; RaisePropertyChanged("PartNumPerRef_ItemSourse"); }
        }
        private ObservableCollection<KeyAndValue> _photoOptimize_ItemSourse;
        public ObservableCollection<KeyAndValue> PhotoOptimize_ItemSourse
        {
            get => _photoOptimize_ItemSourse;
            set { _photoOptimize_ItemSourse = value; RaisePropertyChanged("PhotoOptimize_ItemSourse"); }
        }
        private ObservableCollection<KeyAndValue> _lowGrayHighRefMode_ItemSourse;
        public ObservableCollection<KeyAndValue> LowGrayHighRefMode_ItemSourse
        {
            get => _lowGrayHighRefMode_ItemSourse;
            set { _lowGrayHighRefMode_ItemSourse = value; RaisePropertyChanged("LowGrayHighRefMode_ItemSourse"); }
        }

        private int _grayDepth;
        public int GrayDepth
        {
            get { return _grayDepth; }
            set { _grayDepth = value; RaisePropertyChanged("GrayDepth"); }
        }

        private KeyAndValue _dclkClock;
        public override KeyAndValue DclkClock
        {
            get => _dclkClock;
            set
            {
                // Nothing changes when no item is given or the list has not been created yet.
                if (value == null || DclkClock_ItemSourse == null)
                {
                    return;
                }
                // A list that exists but is empty is filled first, so the key lookup below can
                // find the item.
                if (IsItemSourceNullOrEmpty(DclkClock_ItemSourse))
                {
                    InitDclkItemList();
                }
                // Stores the list's own instance with the same key, not the passed object, so the
                // selection matches the combo box items by reference. An unknown key stores null.
                _dclkClock = DclkClock_ItemSourse.FirstOrDefault(x => value.Key == x.Key);
                RaisePropertyChanged("DclkClock");
                // The clock is saved first. The PMN choice is then re-read from the registers, the
                // phase list rebuilt and capability recomputed, and only after that is the change
                // announced through CapParamChangeComplete.
                SaveDclkFreq();
                UpdateSelectedPMN();
                InitDclkPhaseItemList();
                UpdateCapability();
                CapParamChangeComplete(ReceiverParamEnum.ActiveParam, MessengerToken.UpdateAddFreqModel);
            }
        }

        public int Line2Col4Empty { get; set; }
        private string _gclkFreq;
        public string GclkFreq
        {
            get { return _gclkFreq; }
            set
            {
                // Every assignment, including the one made by UpdateCapability, pushes the parsed
                // value to TargetGclk through SaveGclk. Control enabling is skipped while
                // parameters are being sent.
                _gclkFreq = value;
                RaisePropertyChanged(nameof(GclkFreq));
                SaveGclk();
                if (!CommonConstValue.Instance.IsSending)
                {
                    SetControlEnable();
                }

            }
        }

        private KeyAndValue pMN;
        public KeyAndValue PMN
        {
            get => pMN;
            set
            {
                // Ignores null and a missing list. The stored item is the list's instance with the
                // same key.
                if (value == null || PMN_ItemSourse == null)
                {
                    return;
                }
                pMN = PMN_ItemSourse.FirstOrDefault(x => value.Key == x.Key);
                RaisePropertyChanged(nameof(PMN));
                // For a preset, SavePMN sets P and M from the table, and those setters each run
                // UpdateCapability as well.
                SavePMN();
                UpdateCapability();
            }
        }

        private int _p;
        public int P
        {
            get { return _p; }
            set
            {
                // The equality check stops repeated writes and recomputes when SavePMN or
                // UpdatePUI assign the value already held.
                if (_p == value)
                {
                    return;
                }
                _p = value;
                RaisePropertyChanged(nameof(P));
                SaveP();
                UpdateCapability();
            }
        }

        private int _m;
        public int M
        {
            get { return _m; }
            set
            {
                // M is one of 1, 2 or 4 (M_ItemSourse). SaveM stores it as a code rather than as
                // the value.
                if (_m == value)
                {
                    return;
                }
                _m = value;
                RaisePropertyChanged(nameof(M));
                SaveM();
                UpdateCapability();
            }
        }

        private KeyAndValue _partNumPerRef;
        public KeyAndValue PartNumPerRef
        {
            get => _partNumPerRef;
            set
            {
                if (value == null || PartNumPerRef_ItemSourse == null)
                {
                    return;
                }
                // Matched by key. Key 1 is the entry with value 255, whose line count is edited by
                // hand.
                _partNumPerRef = _partNumPerRef_ItemSourse.FirstOrDefault(x => x.Key == value.Key);
                RaisePropertyChanged(nameof(PartNumPerRef));
                // For a preset the GCLK line count is the key itself. For key 1 it is read from
                // bits 15..8 of register 1. Assigning GclkNumLines here runs SaveGclkNumLines
                // while register 1 bits 7..0 still hold the old choice, so SavePartNumPerRef below
                // writes the final values.
                if (Registers != null && Registers.Count > 1)
                {
                    GclkNumLines = (Int32)value.Key != 1 ? Convert.ToInt32(value.Key) :
                        (byte)UIntOperation.GetBitsValue(Registers[1].V, 15, 8);
                }
                SavePartNumPerRef();
                UpdateCapability();
            }
        }

        private int _gclkNumLines = 32;
        public int GclkNumLines
        {
            get { return _gclkNumLines; }
            set
            {
                // Unchanged values return early, with no register write or recompute.
                if (_gclkNumLines == value)
                {
                    return;
                }
                _gclkNumLines = value;
                RaisePropertyChanged("GclkNumLines");
                SaveGclkNumLines();
                UpdateCapability();
            }
        }

        private int _q;
        public int Q
        {
            get { return _q; }
            set
            {
                if (_q == value)
                {
                    return;
                }
                _q = value;
                // Q is 1, 2, 4 or 8, and SaveQ stores its base-2 logarithm.
                RaisePropertyChanged("Q");
                SaveQ();
                UpdateCapability();
            }
        }

        private bool _grayEnhance;
        public bool GrayEnhance
        {
            get { return _grayEnhance; }
            set
            {
                // The equality check keeps UpdateGrayEnhanceUI from rewriting both enable bits
                // when nothing changed.
                if (_grayEnhance == value)
                {
                    return;
                }
                _grayEnhance = value;
                RaisePropertyChanged(nameof(GrayEnhance));
                SaveGrayEnhance();
                UpdateCapability();
            }
        }

        private KeyAndValue photoOptimize;
        public KeyAndValue PhotoOptimize
        {
            get { return photoOptimize; }
            set
            {
                if (value == null || PhotoOptimize_ItemSourse == null)
                {
                    return;
                }
                // Matched by key. The group number is saved again here because it depends on Key.
                photoOptimize = _photoOptimize_ItemSourse.FirstOrDefault(x => x.Key == value.Key);
                RaisePropertyChanged(nameof(PhotoOptimize));
                SavePhotoOptimize();
                SaveGroupNumber();
                UpdateCapability();
            }
        }

        private KeyAndValue _lowGrayHighRefMode;
        public KeyAndValue LowGrayHighRefMode
        {
            get { return _lowGrayHighRefMode; }
            set
            {
                // Reference check: reassigning the same list item does nothing, which is the case
                // when UpdateLowGrayHighRefModeUI decodes an unchanged register pair.
                if (_lowGrayHighRefMode == value || LowGrayHighRefMode_ItemSourse == null || value == null)
                {
                    return;
                }
                _lowGrayHighRefMode = LowGrayHighRefMode_ItemSourse.FirstOrDefault(x => value.Key == x.Key);
                RaisePropertyChanged("LowGrayHighRefMode");
                SaveLowGrayHighRefMode();
                UpdateCapability();
            }
        }
        public int Line5Col3Empty { get; set; }
        public int Line5Col4Empty { get; set; }

        /// <summary>
        /// M choices. UpdateMUI only accepts values found here.
        /// </summary>
        void InitMItemList()
        {
            M_ItemSourse = new ObservableCollection<int>()
            {
                 1,2,4,
            };
        }
        /// <summary>
        /// Rebuilt from PMNRStruct8Data with keys 0..18 in table order, each showing its R. A final
        /// entry with key 20 and value 255 marks P and M as set by hand. While no DCLK clock is
        /// selected the list stays empty, so PMN lookups find nothing.
        /// </summary>
        void InitPMNList()
        {
            this.PMN_ItemSourse.Clear();
            if (DclkClock == null)
            {
                return;
            }
            for (int i = 0; i < PMNRStruct8Data.Length; i++)
            {
                PMN_ItemSourse.Add(new KeyAndValue() { Key = i, Value = PMNRStruct8Data[i].R, DispalyName = PMNRStruct8Data[i].R.ToString() });
            }
            PMN_ItemSourse.Add(new KeyAndValue() { Key = 20, Value = 255, DispalyName = LangStrResource.ModeBase.GetLangStrEx("自定义", "chip_Custom") });
        }
        void InitPartNumPerRefList()
        {
            // For each preset, key times value is 256 (128×2, 64×4, 32×8, 16×16). The key is
            // written to register 1 bits 7..0 and the value becomes SubFields. Key 1 with value
            // 255 lets GclkNumLines be edited directly.
            PartNumPerRef_ItemSourse = new ObservableCollection<KeyAndValue>()
            {
                new KeyAndValue(){ Key=128, Value=2, DispalyName="2" },
                new KeyAndValue(){ Key=64, Value=4, DispalyName="4" },
                new KeyAndValue(){  Key=32, Value=8, DispalyName="8" },
                new KeyAndValue(){ Key=16, Value=16, DispalyName="16"},
                new KeyAndValue(){ Key=1, Value=255, DispalyName=LangStrResource.ModeBase.GetLangStrEx("自定义", "chip_Custom")},
            };
        }
        void InitPhotoOptimizeList()
        {
            // Keys 0 to 3 match the 2-bit field in register 6 bits 7..6. SaveGroupNumber divides
            // by Key + 1.
            PhotoOptimize_ItemSourse = new ObservableCollection<KeyAndValue>()
            {
                new KeyAndValue() { Key = 0, Value = 0, DispalyName = LangStrResource.ModeBase.GetLangStrEx("正常模式", "chipF_InsertFrameModeNormal") },
                new KeyAndValue() { Key = 1, Value = 1, DispalyName = LangStrResource.ModeBase.GetLangStrEx("二倍插帧", "chipF_InsertFrameModeDouble") },
                new KeyAndValue() { Key = 2, Value = 2, DispalyName = LangStrResource.ModeBase.GetLangStrEx("三倍插帧", "chipF_InsertFrameModeTriple") },
                new KeyAndValue() { Key = 3, Value = 3, DispalyName = LangStrResource.ModeBase.GetLangStrEx("四倍插帧", "chipF_InsertFrameModeQuadruple") }
            };
        }
        void InitQItemList()
        {
            // Q choices are powers of two, so SaveQ can store the exponent in the 2-bit field of
            // register 5.
            Q_ItemSourse = new ObservableCollection<int>()
            {
                1,2,4,8
            };
        }
        void InitLowGrayHighRefModeList()
        {
            // Keys 0..2 map to register pairs in SaveLowGrayHighRefMode and back in
            // UpdateLowGrayHighRefModeUI.
            LowGrayHighRefMode_ItemSourse = new ObservableCollection<KeyAndValue>()
            {
                new KeyAndValue() { Key = 0, Value = 0, DispalyName = LangStrResource.ModeBase.GetLangStrEx("关闭", "Module_close") },
                 new KeyAndValue() { Key = 1, Value = 1, DispalyName = LangStrResource.ModeBase.GetLangStrEx("模式1", "chip_Module1") },
                  new KeyAndValue() { Key = 2, Value = 2, DispalyName = LangStrResource.ModeBase.GetLangStrEx("模式2", "chip_Module2") },
            };
        }

        /// <summary>
        /// Chooses the PMN item from the registers. When bit 0 of register 0 is set, P and M are
        /// hand-set, so the last (value 255) item is taken. Otherwise the P/M ratio in register 2
        /// is matched against the R values.
        /// </summary>
        void UpdateSelectedPMN()
        {
            if (_receiverCard == null || PMN_ItemSourse == null || base.Registers == null ||
                base.Registers.Count <= 0)
            {
                return;
            }
            if (UIntOperation.GetBitsValue(base.Registers[0].V, 0, 0) == 1)
            {
                PMN = PMN_ItemSourse.LastOrDefault();
            }
            else
            {
                var isChangable = false;
                // P is the 5-bit field in bits 6..2 of register 2.
                byte fieldP = (byte)UIntOperation.GetBitsValue(base.Registers[2].R, 6, 2);
                // M is stored as its code (SaveM), so the code is turned back into M as UpdateMUI does.
                byte fieldM = (byte)Math.Pow(2, Math.Max((Int32)UIntOperation.GetBitsValue(base.Registers[2].R, 1, 0) - 1, 0));
                // P/M is truncated to three decimals and compared in thousandths. P=5 and M=4 give
                // 1.25, which matches the 1.25 entry as 1250; P=7 and M=2 give 3.5, the 3.50
                // entry.
                float fieldPM = Convert.ToSingle((Int32)(fieldP * 1.0 / (fieldM * 1.0) * 1000) / 1000.0);
                foreach (var firstOrDefault in PMN_ItemSourse)
                {
                    // Value holds the float R (or 255 for the hand-set entry), so it is parsed
                    // from its string form before scaling.
                    if (((float.Parse(firstOrDefault.Value.ToString()) * 1000).Equals((Int32)(fieldPM * 1000))))
                    {
                        PMN = firstOrDefault;
                        isChangable = true;
                        break;
                    }
                }
                // A ratio not in the table, such as P=13 with M=4 giving 3.25, falls back to the
                // hand-set entry.
                if (!isChangable)
                {
                    PMN = PMN_ItemSourse.LastOrDefault();
                }
            }
        }
        void UpdatePUI()
        {
            if (_receiverCard == null || base.Registers == null ||
                base.Registers.Count <= 0)
            {
                return;
            }
            // A zero field is shown as 1.
            P = (Int32)Math.Max(UIntOperation.GetBitsValue(base.Registers[2].R, 6, 2), 1u);
        }
        void UpdateMUI()
        {
            if (_receiverCard == null || base.Registers == null || base.Registers.Count <= 0 ||
                 M_ItemSourse == null)
            {
                return;
            }
            // Reverses SaveM: codes 1, 2 and 3 give M 1, 2 and 4, and code 0 is clamped to give 1
            // as well.
            var temp = (Int32)UIntOperation.GetBitsValue(base.Registers[2].R, 1, 0) - 1;
            if (temp < 0)
            {
                temp = 0;
            }
            M = M_ItemSourse.FirstOrDefault(x => x == (Int32)Math.Pow(2, temp));
        }
        void UpdatePartNumPerRef()
        {
            if (_receiverCard == null || base.Registers == null || base.Registers.Count <= 0 ||
                IsItemSourceNullOrEmpty(PartNumPerRef_ItemSourse))
            {
                return;
            }
            // The PartNumPerRef key is the low byte of register 1.
            var tmp = (byte)UIntOperation.GetBitsValue(base.Registers[1].V, 7, 0);
            PartNumPerRef = PartNumPerRef_ItemSourse.FirstOrDefault(x => x.Key == tmp);
            // For a preset the line count is the entry's key (its GCLK count), as the setter sets
            // it, so key 64 gives 64 lines.
            GclkNumLines = (Int32)PartNumPerRef.Key != 1 ? Convert.ToInt32(PartNumPerRef.Key) :
                (byte)UIntOperation.GetBitsValue(base.Registers[1].V, 15, 8);
        }
        void UpdateQUI()
        {
            if (_receiverCard == null || base.Registers == null || base.Registers.Count <= 0 ||
                 Q_ItemSourse == null)
            {
                return;
            }
            // Bits 3..2 of register 5 hold log2 of Q, so the values 0..3 become 1, 2, 4 and 8.
            var temp = (Int32)UIntOperation.GetBitsValue(base.Registers[5].R, 3, 2);
            if (temp < 0)
            {
                temp = 0;
            }
            Q = Q_ItemSourse.FirstOrDefault(x => x == (Int32)(Math.Pow(2, temp)));
        }
        void UpdateGrayEnhanceUI()
        {
            if (_receiverCard == null || base.Registers == null ||
                base.Registers.Count <= 0)
            {
                return;
            }
            // Shown as on only when both enable bits, register 8 bit 7 and register 47 bit 0, are
            // 1. SaveGrayEnhance always writes them together.
            GrayEnhance = UIntOperation.GetBitsValue(base.Registers[8].R, 7, 7) == 1 && UIntOperation.GetBitsValue(base.Registers[47].R, 0, 0) == 1;
        }
        void UpdatePhotoOptimizeUI()
        {
            // The 2-bit field selects the item with the same key.
            Int32 key = (Int32)UIntOperation.GetBitsValue(base.Registers[6].R, 7, 6);
            PhotoOptimize = PhotoOptimize_ItemSourse.FirstOrDefault(x => x.Key == key);
        }
        void UpdateLowGrayHighRefModeUI()
        {
            if (_receiverCard == null || base.Registers == null ||
               base.Registers.Count <= 0)
            {
                return;
            }
            if (IsItemSourceNullOrEmpty(LowGrayHighRefMode_ItemSourse))
            {
                InitLowGrayHighRefModeList();
            }
            // Only three register combinations are recognized, and any other combination falls
            // through to key 0.
            Int32 temp = 0;
            // Register 12 bits 7..0 is compared with 107 and 100, and register 5 bit 0 tells the
            // two 107 cases apart. (107,0) gives key 0, (100,0) gives key 1 and (107,1) gives key
            // 2.
            Int32 c0Window0Position = (Int32)UIntOperation.GetBitsValue(base.Registers[12].R, 7, 0);
            var mode = (byte)UIntOperation.GetBitsValue(base.Registers[5].R, 0, 0);
            if (c0Window0Position == 107 && mode == 0)
            {
                temp = 0;
            }
            if (c0Window0Position == 100 && mode == 0)
            {
                temp = 1;
            }
            if (c0Window0Position == 107 && mode == 1)
            {
                temp = 2;
            }

            LowGrayHighRefMode = LowGrayHighRefMode_ItemSourse.FirstOrDefault(x => x.Key == temp);
        }
        /// <summary>
        /// Copies the DCLK clock key and the numeric part of GclkFreq to the card's capability
        /// params. "12.5MHz" stores 12.5, and text that does not parse leaves TargetGclk as it was.
        /// </summary>
        public void SaveGclk()
        {
            if (_receiverCard == null ||
                DclkClock == null || _gclkFreq == null)
            {
                return;
            }
            _receiverCard.ConstData.CapabilityParam.GclkUnitCycle = (uint)DclkClock.Key;
            var gclk = _gclkFreq.Replace("MHz", "");
            float fGclk;
            if (float.TryParse(gclk, out fGclk))
            {
                _receiverCard.ConstData.CapabilityParam.TargetGclk = fGclk;
            }
        }
        /// <summary>
        /// Register 0 bit 0 records whether P and M are hand-set (value 255 writes 1). For a
        /// preset, the table's P and M go to the card params and then through the P and M setters,
        /// which write register 2 and recompute.
        /// </summary>
        void SavePMN()
        {
            if (_receiverCard == null || PMN == null ||
                base.Registers == null || base.Registers.Count <= 0)
            {
                return;
            }
            SaveValueToReceiverCardAndRegisters(RGBType.RGB_Dot, 0, 0, 0, Convert.ToInt32(PMN.Value) == 255 ? 1U : 0U);
            if (Convert.ToInt32(PMN.Value) == 255)
            {
                return;
            }
            GetSelectPMN(PMNRStruct8Data, out var p, out var m);
            _receiverCard.ConstData.CapabilityParam.GclkFreqP = p;
            _receiverCard.ConstData.CapabilityParam.GclkFreqM = m;

            P = p;
            M = m;
        }

        /// <summary>
        /// Scans the whole table for the entry whose R equals the selected PMN value in
        /// thousandths. If there is no match, both outputs stay 0.
        /// </summary>
        private void GetSelectPMN(PMNRStruct[] PMNRs, out byte p, out byte m)
        {
            p = 0;
            m = 0;
            foreach (var item in PMNRs)
            {
                if ((Int32)(item.R * 1000) == (Int32)(float.Parse(PMN.Value.ToString()) * 1000))
                {
                    p = item.P;
                    m = item.M;
                }
            }
        }

        void SaveP()
        {
            // P goes into bits 6..2 of register 2, the field that UpdatePUI and UpdateSelectedPMN
            // read.
            SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 2, 6, 2, (uint)_p);
        }
        void SaveM()
        {
            // M is stored as a code using integer division: 1 gives 1, 2 gives 2 and 4 gives 3.
            // UpdateMUI turns it back with 2^(code−1).
            var temp = _m / 2 + 1;
            SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 2, 1, 0, (uint)temp);
        }
        /// <summary>
        /// Row length is the total GCLK units plus the line operation units per scan. It is split
        /// into rowLenN / 256 in register 0 bits 7..6 and the remainder in register 3, so 600 units
        /// give 2 and 88.
        /// </summary>
        public void SaveRowLenN()
        {
            if (_receiverCard == null || DclkClock == null ||
                _gclkFreq == null)
            {
                return;
            }
            UInt32 rowLenN = 0;
            Int32 backWidth = _caculator.GetLineOpUnitNumPerScan(_receiverCard);
            Int32 widthCount = _caculator.GetTotalGclkUnitNumPerScan();
            rowLenN = (UInt32)widthCount + (UInt32)backWidth;
            SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 0, 7, 6, rowLenN / 256);
            SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 3, 7, 0, rowLenN % 256);
        }
        /// <summary>
        /// Writes the key and the line count into the low and high bytes of register 1. A preset
        /// also sets SubFields to its value and sets register 4 to the GCLK number ChipHelper
        /// derives from it; key 1 puts the line count in register 4 instead.
        /// </summary>
        void SavePartNumPerRef()
        {
            if (_receiverCard == null || base.Registers == null ||
                 base.Registers.Count <= 0 || PartNumPerRef == null)
            {
                return;
            }
            SaveValueToReceiverCardAndRegisters(RGBType.RGB_Dot, 1, 7, 0, (UInt32)PartNumPerRef.Key);
            SaveValueToReceiverCardAndRegisters(RGBType.RGB_Dot, 1, 15, 8, (UInt32)GclkNumLines);
            if (PartNumPerRef.Key != 1)
            {
                byte subField = Convert.ToByte(PartNumPerRef.Value);
                _receiverCard.ConstData.CapabilityParam.SubFields = subField;
                SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 4, 7, 0, ChipHelper.GetGclkNumBySubField(subField));
            }
            else
            {
                SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 4, 7, 0, (byte)GclkNumLines);
            }
        }
        /// <summary>
        /// Keeps register 1 bits 15..8 in step with GclkNumLines. Register 4 follows it only while
        /// register 1's low byte is 1, because presets set register 4 from the subfield count.
        /// </summary>
        void SaveGclkNumLines()
        {
            if (_receiverCard == null || base.Registers == null || base.Registers.Count <= 0)
            {
                return;
            }
            SaveValueToReceiverCardAndRegisters(RGBType.RGB_Dot, 1, 15, 8, (byte)GclkNumLines);
            var partNumPerRef = (byte)UIntOperation.GetBitsValue(base.Registers[1].V, 7, 0);
            if (partNumPerRef == 1)
            {
                SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 4, 7, 0, (byte)GclkNumLines);
            }
        }
        void SaveQ()
        {
            // Stores log2 of Q, so Q=8 writes 3.
            SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 5, 3, 2, (UInt32)Math.Log(_q, 2));
        }
        void SaveGrayEnhance()
        {
            if (GrayEnhance)
            {
                SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 8, 7, 7, 1);
                SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 47, 0, 0, 1);
            }
            else
            {
                SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 8, 7, 7, 0);
                SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 47, 0, 0, 0);
            }
        }
        void SavePhotoOptimize()
        {
            SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 6, 7, 6, (byte)PhotoOptimize.Key);
        }
        /// <summary>
        /// Group number is RefNumPerVs divided by Key + 1, minus one, written to register 1 bits
        /// 7..0 of the SubField set. With RefNumPerVs 8 and key 1 it is 8 / 2 − 1 = 3.
        /// UpdateCapability calls it again after RefNumPerVs is recomputed.
        /// </summary>
        void SaveGroupNumber()
        {
            if (PhotoOptimize == null || _receiverCard == null)
            {
                return;
            }
            var refNumPerVs = _receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            var temp = PhotoOptimize.Key + 1;
            var result = refNumPerVs / temp - 1;
            SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 1, 7, 0, (byte)result);
        }
        void SaveLowGrayHighRefMode()
        {
            if (_receiverCard == null || LowGrayHighRefMode == null ||
                base.Registers == null || base.Registers.Count <= 0)
            {
                return;
            }
            // Inverse of UpdateLowGrayHighRefModeUI. Each mode writes both fields, so the pair
            // always decodes back to the same key.
            switch ((UInt32)LowGrayHighRefMode.Key)
            {
                case 0:
                    {
                        SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 12, 7, 0, 107);
                        SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 5, 0, 0, 0);
                        break;
                    }
                case 1:
                    {
                        SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 12, 7, 0, 100);
                        SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 5, 0, 0, 0);
                        break;
                    }
                case 2:
                    {
                        SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 12, 7, 0, 107);
                        SaveValueToReceiverCardAndRegisters(RGBType.RGB_SubField, 5, 0, 0, 1);
                        break;
                    }
            }
        }

        /// <summary>
        /// Lists are built only when isFirst is true, so later calls keep the existing lists while
        /// reloading the properties from the new registers. The lists must exist before
        /// UpdateReceiverCardToUIParam runs, because its lookups return early or find nothing
        /// without them.
        /// </summary>
        public override void Init(object chipTemp, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true)
        {
            this.Registers = regs;
            this.Chip = chipTemp;
            this.FrequencyModel = frequencyModel;
            if (isFirst)
            {
                InitDclkItemList();
                InitDclkPhaseItemList();
                InitMItemList();
                InitPMNList();
                InitPartNumPerRefList();
                InitPhotoOptimizeList();
                InitQItemList();
                InitLowGrayHighRefModeList();
            }
            UpdateReceiverCardToUIParam();
            UpdateCapability();
        }
        /// <summary>
        /// Ignores the given index and bit range and always writes the scan count to register 0
        /// bits 5..0.
        /// </summary>
        public override void SetScanCountToRegister(List<Register> registers, UInt16 index = 0, byte startBit = 5, byte endBit = 0)
        {
            base.SetScanCountToRegister(registers, 0, 5, 0);
        }
        /// <summary>
        /// Recomputes only for the frequency model's own fixed value, only when cabinet module info
        /// exists and no send or chip parameter calculation is running, and only when the card's
        /// selected chip has the same ModeName as Chip. With the default vsfreq of −1 it returns
        /// unless FixedValue is also −1.
        /// </summary>
        public override void RegisterUpdateCapability(float vsfreq = -1)
        {
            if (_receiverCard.ConstData.CabinetConstructionInfo == null ||
                _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos == null ||
                vsfreq != FrequencyModel.FixedValue ||
                CommonConstValue.Instance.IsSending ||
                CommonConstValue.Instance.IsCaculateChipParam)
            {
                return;
            }
            var receiverCardChip = _receiverCard.ChipList?[_receiverCard.SelectChipModelIndex] as IChipCommon;
            var chip = Chip as IChipCommon;
            if (receiverCardChip == null || chip == null ||
                receiverCardChip.ModeName != chip.ModeName)
            {
                return;
            }
            SyncRegisterData();
            UpdateCapability();
        }
        /// <summary>
        /// Returns the default frequency model at the same index in the selected chip's
        /// FrequencyDefaults as this object holds in its CardParam. It returns null when no chip is
        /// selected or the index is out of range, and throws for any other chip type.
        /// </summary>
        public override AddFrequencyModel GetFrequencyModel()
        {
            switch (ChipCommon.ConstValue.NowSelectChipCommon)
            {
                case Chip_ICND2167 chip:
                    {
                        var chipIndex = chip.CardParam.IndexOf(this);
                        if (chipIndex < 0 || chipIndex >= chip.FrequencyDefaults.Count)
                        {
                            return null;
                        }
                        return chip.FrequencyDefaults[chipIndex];
                    }
                case null:
                    return null;
                default:
                    throw new InvalidOperationException($"Unsupported chip type: {ChipCommon.ConstValue.NowSelectChipCommon.GetType()}");
            }
        }
        public override void SaveUIParamToReceiverCard()
        {
            if (_receiverCard == null)
            {
                return;
            }
            // Base parameters are saved first, then each field. SaveRowLenN runs last, after the
            // other fields have been written to the card.
            base.SaveUIParamToReceiverCard();
            SavePMN();
            SaveP();
            SaveM();
            SaveGclk();
            SavePartNumPerRef();
            SaveGclkNumLines();
            SaveQ();
            SaveRowLenN();
        }
        public override void UpdateReceiverCardToUIParam()
        {
            // UpdateSelectedPMN runs first, and when it picks a preset its setter rewrites P and M
            // from the table. UpdatePUI and UpdateMUI then read register 2 back.
            UpdateSelectedPMN();
            UpdatePUI();
            UpdateMUI();
            UpdatePartNumPerRef();
            UpdateQUI();
            UpdateLowGrayHighRefModeUI();
            UpdateGrayEnhanceUI();
            UpdatePhotoOptimizeUI();
            base.UpdateReceiverCardToUIParam();
        }
        public override void UpdateCapability(float vsfreq = -1)
        {
            // 60 is the fallback frequency when no frequency model is set, and an explicit vsfreq
            // overrides both.
            float fixVal = 60;
            if (Chip == null || _receiverCard == null || Registers == null)
            {
                return;
            }
            if (FrequencyModel != null)
            {
                fixVal = FrequencyModel.FixedValue;
            }
            if (vsfreq != -1)
            {
                fixVal = vsfreq;
            }
            // The calculator updates the card's capability params first, and everything below
            // reads those results.
            this._caculator.UpdateCapability<Nova.DMLayer.Common.ModuleChipType>(_receiverCard, fixVal, false);
            try
            {
                // Refresh rate is RefNumPerVs times the frame frequency, e.g. 8 × 60 = 480.
                this.RefreshRate = (int)(this._receiverCard.ConstData.CapabilityParam.RefNumPerVs * fixVal);
                SaveGroupNumber();
                if (this.DclkClock != null && this.DclkClock.Value != null)
                {
                    // 125 / DclkUnitCycle is passed as the GCLK base, so a cycle of 10 gives 12.5.
                    // Setting GclkFreq also saves TargetGclk.
                    GclkFreq = this._caculator.GetGclkFreq(this._receiverCard, ((125f / _receiverCard.ConstData.CapabilityParam.DclkUnitCycle)));
                }
                GrayDepth = (int)_receiverCard.ConstData.CapabilityParam.GrayDepth;
                if (_receiverConstData.CapabilityParam.BrightEfficiency > 0)
                {
                    // Shown as a percentage rounded to two places, so 0.8734 becomes 87.34.
                    base.BrightEfficiency = decimal.Parse((_receiverCard.ConstData.CapabilityParam.BrightEfficiency * 100).ToString("f2"));
                }
            }
            catch (DivideByZeroException ex)
            {
                // Only divide-by-zero is caught and logged. SetControlStatus still runs
                // afterwards.
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "计算参数错误",
                    Content = "Function = UpdateCapability, Exception=" + ex.StackTrace,
                    ErrLevel = ErrLevel.Information,
                });
            }

            SetControlStatus();
        }
        /// <summary>
        /// Error marks and enabling are skipped while parameters are being sent.
        /// </summary>
        public override void SetControlStatus()
        {
            if (!CommonConstValue.Instance.IsSending)
            {
                SetControlRed();
                SetControlEnable();
            }
        }

        public override void SetControlRed()
        {
            if (this._receiverCard == null)
            {
                return;
            }
            var dclkClockControl = ExpandHelper.FindFrequencyControl("DclkClock",
                FreqyencyGroupEnum.DCLK_Freq) as NovaComboBox;
            var pmn = ExpandHelper.FindFrequencyControl("PartNumPerRef",
                FreqyencyGroupEnum.DCLK_Freq) as NovaComboBox;
            if (pmn != null)
            {
                // Flags PartNumPerRef when twice the largest R, G or B byte of register 18 exceeds
                // four times register 4's byte. With register 4 at 16, up to 32 is allowed in
                // register 18.
                uint temp1 = UIntOperation.GetBitsValue(Registers[4].R, 7, 0) * 4;
                uint temp2 = Math.Max(Math.Max(UIntOperation.GetBitsValue(Registers[18].R, 7, 0),
                    UIntOperation.GetBitsValue(Registers[18].G, 7, 0)), UIntOperation.GetBitsValue(Registers[18].B, 7, 0)) * 2;
                pmn.IsError = temp2 > temp1;
            }
            // Same 125 / DclkUnitCycle base as in UpdateCapability.
            float gclkfre = 125f / _receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            if (dclkClockControl != null)
            {
                if (this.DclkClock != null && this.FrequencyModel != null)
                {
                    var clkMin = this._caculator.GetDclkFreMin(this._receiverCard, FrequencyModel.FixedValue);
                    // Marks an error when 125 divided by the chosen DCLK key is below the
                    // calculator's minimum for the fixed frequency, or when the GCLK base is under
                    // 4.
                    dclkClockControl.IsError = ((125f / DclkClock.Key) < clkMin || gclkfre < 4);
                }
            }
            var _brightEfficiencyControl = ExpandHelper.FindFrequencyControl("BrightEfficiency", FreqyencyGroupEnum.DCLK_Freq) as NovaTextBlock;
            if (_brightEfficiencyControl != null)
            {
                _brightEfficiencyControl.IsError = (BrightEfficiency > 100);
            }
            var pControl = ExpandHelper.FindFrequencyControl("P", FreqyencyGroupEnum.DCLK_Freq) as Common.Controls.NovaNumberField;
            var mControl = ExpandHelper.FindFrequencyControl("M", FreqyencyGroupEnum.DCLK_Freq) as NovaComboBox;
            if (pControl != null && mControl != null)
            {
                // P and M are both flagged when base × P / M falls outside 7..80. 12.5 × 8 / 2 =
                // 50 passes, while 12.5 × 12 / 1 = 150 fails.
                pControl.IsError = ((gclkfre * P / M) > 80 || (gclkfre * P / M) < 7);
                mControl.IsError = ((gclkfre * P / M) > 80 || (gclkfre * P / M) < 7);
            }

            RaisePropertyChanged("P");
            RaisePropertyChanged("M");
            var qControl = ExpandHelper.FindFrequencyControl("Q", FreqyencyGroupEnum.DCLK_Freq) as NovaComboBox;
            if (qControl != null)
            {
                // Q is flagged when the calculator's GCLK count reaches 640.
                qControl.IsError = (this._caculator.GetGclkFreqNum(this._receiverCard, 125f / _receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >= 640);
            }
            var _grayDepthControl = ExpandHelper.FindFrequencyControl("GrayDepth", FreqyencyGroupEnum.DCLK_Freq) as NovaTextBlock;
            if (_grayDepthControl != null)
            {
                // A gray depth over 16 is flagged.
                _grayDepthControl.IsError = (_caculator.GetGrayDepth(_receiverCard) > 16);
            }
        }

        /// <summary>
        /// Each missing control ends the method, so the controls after it keep their previous
        /// state.
        /// </summary>
        public override void SetControlEnable()
        {
            if (_receiverCard == null || PMN == null)
            {
                return;
            }
            var lineStartTimeControl = ExpandHelper.FindFrequencyControl("LineStartTime", FreqyencyGroupEnum.DCLK_Freq) as Common.Controls.NovaNumberField;
            // Line start time is capped at the blank time counted in DCLK cycles and rounded up,
            // so 100 with a cycle of 8 gives 13.
            Int32 maskTime = (Int32)Math.Ceiling((double)this._receiverCard.ConstData.DecodeParamCBB.BlankTime / (Int32)this._receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            if (lineStartTimeControl != null)
            {
                NovaNumFiledControlOperation.SetControlMaxValue(lineStartTimeControl, maskTime);
            }
            var _gclkNumLinesControl = ExpandHelper.FindFrequencyControl("GclkNumLines",
                FreqyencyGroupEnum.DCLK_Freq) as Common.Controls.NovaNumberField;
            if (_gclkNumLinesControl == null || PartNumPerRef == null)
            {
                return;
            }
            // The line count is editable only with PartNumPerRef key 1.
            var changeableVal = PartNumPerRef.Key == 1;
            NovaNumFiledControlOperation.SetControlEnableValue(_gclkNumLinesControl, changeableVal);
            var pControl = ExpandHelper.FindFrequencyControl("P",
                FreqyencyGroupEnum.DCLK_Freq) as Common.Controls.NovaNumberField;
            if (pControl == null)
            {
                return;
            }
            var mControl = ExpandHelper.FindFrequencyControl("M",
                      FreqyencyGroupEnum.DCLK_Freq) as NovaComboBox;
            if (mControl == null)
            {
                return;
            }
            // P and M are editable only with the hand-set PMN entry (value 255).
            var changeablePM = Convert.ToInt32(PMN.Value) == 255;
            NovaNumFiledControlOperation.SetControlEnableValue(pControl, changeablePM);
            ComboxControlOperation.SetControlEnableValue(mControl, changeablePM);
        }

        /// <summary>
        /// Rebuilds the lists so display names follow the new language, then points each selection
        /// field at the new item with the same key. The fields are assigned directly and only
        /// change notifications are raised, so no register is written and no recompute runs. Does
        /// nothing until the PartNumPerRef and PMN selections and lists exist.
        /// </summary>
        public override void UpdateLanguage()
        {
            if (PartNumPerRef == null || pMN == null || PartNumPerRef_ItemSourse == null ||
                PMN_ItemSourse == null)
            {
                return;
            }
            InitPartNumPerRefList();
            _partNumPerRef = PartNumPerRef_ItemSourse.FirstOrDefault(x => x.Key == _partNumPerRef.Key);
            RaisePropertyChanged(nameof(PartNumPerRef));
            InitPhotoOptimizeList();
            photoOptimize = PhotoOptimize_ItemSourse.FirstOrDefault(x => x.Key == photoOptimize.Key);
            RaisePropertyChanged(nameof(PhotoOptimize));
            InitPMNList();
            pMN = PMN_ItemSourse.FirstOrDefault(x => x.Key == pMN.Key);
            RaisePropertyChanged(nameof(PMN));
            InitLowGrayHighRefModeList();
            _lowGrayHighRefMode = LowGrayHighRefMode_ItemSourse.FirstOrDefault(x => x.Key == _lowGrayHighRefMode.Key);
            RaisePropertyChanged(nameof(LowGrayHighRefMode));
        }

        /// <summary>
        /// Writes one bit field, from bit index1 down to bit index2 of register index for rgbType,
        /// to both the local Registers and the receiver card so the two stay alike. For example,
        /// (2, 6, 2) is the P field. Nothing is written if either the card or Registers is missing.
        /// </summary>
        private void SaveValueToReceiverCardAndRegisters(RGBType rgbType, UInt16 index, byte index1, byte index2,
            UInt32 value)
        {
            if (_receiverCard == null || base.Registers == null)
            {
                return;
            }
            WriteRegisterHelper.WriteRegister(base.Registers, rgbType, index, index1, index2, value);
            WriteRegisterHelper.WriteReceiverRegister(_receiverCard, rgbType, index, index1, index2, value);
        }
    }
}
