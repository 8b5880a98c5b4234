using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ChipCommon.Attributes;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Log;
using Common.Public.Models;
using Chip_ICND2169_ND_Pro.SupportFrequency2_1;
using Nova.DMLayer.Object;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;

namespace Chip_ICND2169_ND_Pro.SupportFrequency
{
    /// <summary>
    /// The parameters of one frame rate of the chip (the sibling ICND2167's capability over this
    /// chip's registers, the ones the extend page keeps on a reset, laid out as ICND1068_ND's):
    /// the GCLK PLL P (register 3 bits 4..0), M (register 2 bits 4..0) and N (register 4 bits
    /// 1..0, code 3 = 4); the parts a refresh (key in register 5 V bits 7..0, a custom count in
    /// register 5 V bits 15..8, the GCLKs of a part in bits 7..0 of registers 5 and 6).
    /// </summary>
    [ChipChild("Chip_ICND2169_ND_Pro.ViewModel.UC_ICND2169_ND_Extend")]
    public class Chip_ICND2169_ND_Capability : Chip_CapabilityBaseV2_1
    {
        /// <summary>
        /// Key of the custom entry of PartNumPerRef_ItemSourse.
        /// </summary>
        private const int CustomPartNum = 6;

        private readonly Chip_ICND2169_ND_Calculator _calculator = new Chip_ICND2169_ND_Calculator();

        private object Chip;

        private int _p;

        private int _m;

        private int _n;

        private KeyAndValue _partNumPerRef;

        private int _customRefreshRate;

        private string _gclkFreq;

        private int _grayDepth;

        public ObservableCollection<int> M_ItemSourse { get; } = new ObservableCollection<int> { 1, 2, 4, 8, 16 };

        public ObservableCollection<int> N_ItemSourse { get; } = new ObservableCollection<int> { 1, 2, 4 };

        public ObservableCollection<KeyAndValue> PartNumPerRef_ItemSourse { get; } = new ObservableCollection<KeyAndValue>
        {
            new KeyAndValue { Key = 1, Value = 2, DispalyName = "2" },
            new KeyAndValue { Key = 2, Value = 4, DispalyName = "4" },
            new KeyAndValue { Key = 3, Value = 8, DispalyName = "8" },
            new KeyAndValue { Key = 4, Value = 16, DispalyName = "16" },
            new KeyAndValue { Key = CustomPartNum, Value = 255, DispalyName = LangStrResource.ModeBase.GetLangStrEx("自定义", "chip_Custom") },
        };

        public int P
        {
            get { return _p; }
            set
            {
                if (_p == value)
                {
                    return;
                }
                _p = value;
                RaisePropertyChanged(nameof(P));
                SaveRegister(RGBType.All, 3, 4, 0, (uint)_p);
                UpdateCapability();
            }
        }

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
                RaisePropertyChanged(nameof(M));
                SaveRegister(RGBType.All, 2, 4, 0, (uint)_m);
                UpdateCapability();
            }
        }

        /// <summary>
        /// 1, 2 or 4; 4 is code 3 in the register.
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
                RaisePropertyChanged(nameof(N));
                SaveRegister(RGBType.All, 4, 1, 0, (uint)(_n == 4 ? 3 : _n));
                UpdateCapability();
            }
        }

        /// <summary>
        /// The parts a refresh: a preset gives the GCLKs of a part by its part count, custom takes
        /// CustomRefreshRate.
        /// </summary>
        public KeyAndValue PartNumPerRef
        {
            get { return _partNumPerRef; }
            set
            {
                if (value == null)
                {
                    return;
                }
                _partNumPerRef = PartNumPerRef_ItemSourse.FirstOrDefault(x => x.Key == value.Key);
                RaisePropertyChanged(nameof(PartNumPerRef));
                SavePartNumPerRef();
                UpdateCapability();
            }
        }

        /// <summary>
        /// The GCLKs of a part when PartNumPerRef is custom.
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
                RaisePropertyChanged(nameof(CustomRefreshRate));
                SavePartNumPerRef();
                UpdateCapability();
            }
        }

        public string GclkFreq
        {
            get { return _gclkFreq; }
            set
            {
                _gclkFreq = value;
                RaisePropertyChanged(nameof(GclkFreq));
            }
        }

        public int GrayDepth
        {
            get { return _grayDepth; }
            set
            {
                _grayDepth = value;
                RaisePropertyChanged(nameof(GrayDepth));
            }
        }

        public override void Init(object chipTemp, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true)
        {
            Chip = chipTemp;
            base.Init(chipTemp, regs, frequencyModel, isFirst);
            UpdateReceiverCardToUIParam();
            UpdateCapability();
        }

        private bool HasRegisters => _receiverCard != null && Registers != null && Registers.Count > 6;

        private void SaveRegister(RGBType rgbType, int index, int high, int low, uint value)
        {
            if (HasRegisters)
            {
                WriteRegisterHelper.SaveRegister(_receiverCard, Registers, rgbType, index, high, low, value);
            }
        }

        private void SavePartNumPerRef()
        {
            if (PartNumPerRef == null)
            {
                return;
            }
            bool isCustom = PartNumPerRef.Key == CustomPartNum;
            SaveRegister(RGBType.V, 5, 7, 0, (uint)PartNumPerRef.Key);
            SaveRegister(RGBType.V, 5, 15, 8, (uint)(byte)CustomRefreshRate);
            uint gclkNum = isCustom ? (byte)CustomRefreshRate : ChipHelper.GetGclkNumBySubField(Convert.ToByte(PartNumPerRef.Value));
            SaveRegister(RGBType.All, 5, 7, 0, gclkNum);
            SaveRegister(RGBType.All, 6, 7, 0, gclkNum);
            if (!isCustom && _receiverCard != null)
            {
                _receiverCard.ConstData.CapabilityParam.SubFields = Convert.ToByte(PartNumPerRef.Value);
            }
        }

        public override void SaveUIParamToReceiverCard()
        {
            if (!HasRegisters)
            {
                return;
            }
            base.SaveUIParamToReceiverCard();
            SaveRegister(RGBType.All, 3, 4, 0, (uint)P);
            SaveRegister(RGBType.All, 2, 4, 0, (uint)M);
            SaveRegister(RGBType.All, 4, 1, 0, (uint)(N == 4 ? 3 : N));
            SavePartNumPerRef();
        }

        /// <summary>
        /// P, M, N and the parts a refresh from the register page; an unknown part key shows as
        /// custom.
        /// </summary>
        public override void UpdateReceiverCardToUIParam()
        {
            if (HasRegisters)
            {
                P = (int)UIntOperation.GetBitsValue(Registers[3].R, 4, 0);
                M = (int)UIntOperation.GetBitsValue(Registers[2].R, 4, 0);
                N = ChipHelper.RegValueToGclkFreqN((byte)UIntOperation.GetBitsValue(Registers[4].R, 1, 0));
                CustomRefreshRate = (int)UIntOperation.GetBitsValue(Registers[5].V, 15, 8);
                var key = (int)UIntOperation.GetBitsValue(Registers[5].V, 7, 0);
                PartNumPerRef = PartNumPerRef_ItemSourse.FirstOrDefault(x => x.Key == key) ?? PartNumPerRef_ItemSourse.Last();
            }
            base.UpdateReceiverCardToUIParam();
        }

        /// <summary>
        /// Recalculates at vsfreq (the frame rate's own when -1, 60 without one) and writes the
        /// least refreshes a field - 1 to register 1 blue bits 6..0.
        /// </summary>
        public override void UpdateCapability(float vsfreq = -1)
        {
            if (Chip == null || !HasRegisters)
            {
                return;
            }
            float fixVal = vsfreq != -1 ? vsfreq : FrequencyModel?.FixedValue ?? 60;
            _calculator.UpdateCapability<Nova.DMLayer.Common.ModuleChipType>(_receiverCard, fixVal, false);
            var capability = _receiverCard.ConstData.CapabilityParam;
            RefreshRate = (int)(capability.RefNumPerVs * fixVal);
            SaveRegister(RGBType.Blue, 1, 6, 0, (uint)Math.Max(_calculator.LittleRefNumPerVs, 0));
            if (capability.DclkUnitCycle > 0)
            {
                GclkFreq = (125f / capability.DclkUnitCycle * Chip_ICND2169_ND_Calculator.GetPMN(_receiverCard)).ToString("f2") + "MHz";
            }
            GrayDepth = (int)capability.GrayDepth;
            if (capability.BrightEfficiency > 0 && !float.IsInfinity(capability.BrightEfficiency))
            {
                BrightEfficiency = decimal.Parse((capability.BrightEfficiency * 100).ToString("f2"));
            }
        }

        /// <summary>
        /// A register change recalculates only the current fixed frame rate of the selected chip,
        /// while nothing is sent or calculated.
        /// </summary>
        public override void RegisterUpdateCapability(float vsfreq = -1)
        {
            if (_receiverCard?.ConstData.CabinetConstructionInfo?.ModuleInfos == null ||
                FrequencyModel == null || vsfreq != FrequencyModel.FixedValue ||
                CommonConstValue.Instance.IsSending || CommonConstValue.Instance.IsCaculateChipParam)
            {
                return;
            }
            var receiverCardChip = _receiverCard.ChipList?.ElementAtOrDefault(_receiverCard.SelectChipModelIndex) as IChipCommon;
            if (receiverCardChip == null || !(Chip is IChipCommon chip) || receiverCardChip.ModeName != chip.ModeName)
            {
                return;
            }
            SyncRegisterData();
            UpdateCapability();
        }

        /// <summary>
        /// The frame rate of this capability in the selected chip; null for another chip or none.
        /// </summary>
        public override AddFrequencyModel GetFrequencyModel()
        {
            if (ChipCommon.ConstValue.NowSelectChipCommon is Chip_ICND2169_ND chip)
            {
                var index = chip.CardParam.IndexOf(this);
                return index >= 0 && index < chip.FrequencyDefaults.Count ? chip.FrequencyDefaults[index] : null;
            }
            return null;
        }
    }
}
