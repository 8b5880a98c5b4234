using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Public.Models;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using Nova.PDLayer.Plugins.ChipCommon.Helper;

namespace Nova.PDLayer.Plugins.ChipCommon.Abstracts
{
    /// <summary>
    /// The parameters of one frame rate of a DP chip: the 2.1 capability with the GCLK the PLL
    /// makes of the DCLK (GCLK = DCLK * PLLM / PLLN), the gray depth and the chip's DP
    /// coefficients.
    /// </summary>
    public class Chip_DP_CapabilityBase : Chip_CapabilityBaseV2_1
    {
        /// <summary>
        /// The DP coefficients of the card's chip.
        /// </summary>
        protected DPChipsSetting _chipSetting = CommonConstValue.Instance.DPChipsSetting ?? new DPChipsSetting();

        private int _grayDepth;

        private decimal _gclkClock;

        private int _pllm = 1;

        private int _plln = 1;

        private KeyAndValue _drivedDclkMode;

        public int GrayDepth
        {
            get { return _grayDepth; }
            set
            {
                _grayDepth = value;
                RaisePropertyChanged("GrayDepth");
            }
        }

        /// <summary>
        /// The GCLK (MHz).
        /// </summary>
        public decimal GclkClock
        {
            get { return _gclkClock; }
            set
            {
                _gclkClock = value;
                RaisePropertyChanged("GclkClock");
            }
        }

        public int PLLM
        {
            get { return _pllm; }
            set
            {
                _pllm = value;
                RaisePropertyChanged("PLLM");
            }
        }

        public int PLLN
        {
            get { return _plln; }
            set
            {
                _plln = value;
                RaisePropertyChanged("PLLN");
            }
        }

        public ObservableCollection<int> PLLM_ItemSourse { get; set; } = new ObservableCollection<int>();

        /// <summary>
        /// The DCLK mode of the drive (the card's DriverDclkMode is its Key).
        /// </summary>
        public KeyAndValue DrivedDclkMode
        {
            get { return _drivedDclkMode; }
            set
            {
                _drivedDclkMode = value;
                RaisePropertyChanged("DrivedDclkMode");
                if (_receiverCard != null && value != null)
                {
                    _receiverCard.Scanboard02Info.DriverDclkMode = (byte)value.Key;
                }
            }
        }

        /// <summary>
        /// The page's DCLK and PLL lists on the first call, then the card's DCLK and PLL selected.
        /// </summary>
        public override void Init(object chip, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true)
        {
            base.Init(chip, regs, frequencyModel, isFirst);
            if (isFirst)
            {
                InitDclkItemList();
                InitPLLMItemSourse();
            }
            UpdateReceiverCardToUIParam();
        }

        /// <summary>
        /// The PLL choices (the DP chip fills them).
        /// </summary>
        public virtual void InitPLLMItemSourse()
        {
        }

        /// <summary>
        /// Register 13 bits 7..6 (the DP chip sets them from its scan).
        /// </summary>
        public virtual void SetReg13Bit7To6()
        {
        }

        /// <summary>
        /// The limit of the GCLK pulses of a scan line (the DP chip sets it from its PWM mode).
        /// </summary>
        public virtual void SetGclkNumLinesMaxVal()
        {
        }

        /// <summary>
        /// The PLL multiplier and divider to the card (GclkFreqM, GclkFreqP).
        /// </summary>
        public void SetGclkClockToPLLjust()
        {
            if (_receiverCard == null)
            {
                return;
            }
            _receiverCard.ConstData.CapabilityParam.GclkFreqM = (byte)PLLM;
            _receiverCard.ConstData.CapabilityParam.GclkFreqP = (byte)PLLN;
        }

        /// <summary>
        /// The card's PLL and DCLK mode to the page, then the 2.1 parameters.
        /// </summary>
        public override void UpdateReceiverCardToUIParam()
        {
            var capability = _receiverCard?.ConstData.CapabilityParam;
            if (capability != null && capability.GclkFreqM > 0 && capability.GclkFreqP > 0)
            {
                PLLM = capability.GclkFreqM;
                PLLN = capability.GclkFreqP;
            }
            base.UpdateReceiverCardToUIParam();
        }

        /// <summary>
        /// The host page's "HighGray" field: at most the card's maximum gray.
        /// </summary>
        public void SetNUmerHighGrayMaxVal()
        {
            SetControlProperty("HighGray", FreqyencyGroupEnum.NumberFieldHorizon, "MaxValue", (decimal)(_receiverCard?.ConstData.CapabilityParam.MaxGamma ?? 0));
        }

        /// <summary>
        /// The host page's "HighGrayIndependentRefresh" field: at most the refreshes of a frame.
        /// </summary>
        public void SetNUmerHighGrayIndependentRefresh()
        {
            SetControlProperty("HighGrayIndependentRefresh", FreqyencyGroupEnum.NumberFieldHorizon, "MaxValue", (decimal)(_receiverCard?.ConstData.CapabilityParam.RefNumPerVs ?? 0));
        }

        /// <summary>
        /// Marks the brightness efficiency on the host page when no light is left (0 or less).
        /// </summary>
        public void CheckBrightEfficiency()
        {
            SetControlProperty("BrightEfficiency", FreqyencyGroupEnum.NumberFieldHorizon, "IsError", BrightEfficiency <= 0);
        }

        /// <summary>
        /// Whether the DCLK is too slow for the frame rate: a DP frame takes 48 head DCLK, the
        /// data shift of every scan line (16 per shift unit) and two per scan line more, in the
        /// frame time less the card's preset blanking; the DCLK period is its unit cycle times 8 ns.
        /// The host page's DCLK box is marked then.
        /// </summary>
        public bool CheckDclkRate(float filedRate)
        {
            var modules = _receiverCard?.ConstData.CabinetConstructionInfo?.ModuleInfos;
            if (DclkClock == null || modules == null || modules.Length == 0)
            {
                return false;
            }
            var shift = ChipCaculatorHelper.GetShiftUnitCount(_receiverCard);
            var scan = modules[0].ScanType ?? 0;
            var tDclkMax = (Math.Pow(10, 9) / (filedRate > 0 ? filedRate : 60) - _receiverCard.ConstData.CapabilityParam.BlankOptPreSet * 1000.0)
                / (48 + shift + 16 * scan * shift + scan * 2 + 2);
            var isError = DclkClock.Key * 8 > tDclkMax;
            SetControlProperty("DclkClock", FreqyencyGroupEnum.NumberFieldHorizon, "IsError", isError);
            return isError;
        }

        /// <summary>
        /// Bits high..low of register index, R, G and B, on the page and the card.
        /// </summary>
        public void SaveValueToReceiverAndRegisters(int index, int high, int low, byte value)
        {
            Registers.WriteRegister(RGBType.All, index, (byte)high, (byte)low, value);
            _receiverCard.WriteReceiverRegister(RGBType.All, index, (byte)high, (byte)low, value);
        }

        /// <summary>
        /// A property of a control of the host's frequency page, where the page has it.
        /// </summary>
        private static void SetControlProperty(string controlName, FreqyencyGroupEnum group, string property, object value)
        {
            var control = ExpandHelper.FindFrequencyControl(controlName, group);
            var info = control?.GetType().GetProperty(property);
            info?.SetValue(control, Convert.ChangeType(value, info.PropertyType));
        }
    }
}
