using System;
using System.Linq;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.ScanBoard;

namespace Nova.PDLayer.Plugins.ChipCommon.Abstracts
{
    /// <summary>
    /// A plug-in of the 3.x frame-rate scheme: the frame rates share one DCLK range and
    /// brightness (DclkFreMin, DclkFreMax, BrightEfficiency), which the chip computes from the
    /// frame timing of the card (scan lines, shift units, preset blanking) for its highest rate.
    /// </summary>
    public abstract class ChipAbstract3<T> : ChipAbstract<T> where T : class, ICapabilityBase, new()
    {
        private double _dclkFreMin;

        private double _dclkFreMax;

        private decimal _brightEfficiency;

        /// <summary>
        /// The lowest DCLK (MHz) the highest frame rate allows.
        /// </summary>
        public double DclkFreMin
        {
            get { return _dclkFreMin; }
            set
            {
                _dclkFreMin = value;
                RaisePropertyChanged("DclkFreMin");
            }
        }

        /// <summary>
        /// The highest DCLK (MHz) of the frame rates (125 over the smallest DCLK unit cycle).
        /// </summary>
        public double DclkFreMax
        {
            get { return _dclkFreMax; }
            set
            {
                _dclkFreMax = value;
                RaisePropertyChanged("DclkFreMax");
            }
        }

        /// <summary>
        /// The lowest brightness efficiency (%) of the frame rates.
        /// </summary>
        public decimal BrightEfficiency
        {
            get { return _brightEfficiency; }
            set
            {
                _brightEfficiency = value;
                RaisePropertyChanged("BrightEfficiency");
            }
        }

        /// <summary>
        /// DCLK of the data shift of a scan line: the card's shift units.
        /// </summary>
        public int ShiftUnitPerScan => _receiverCard == null ? 0 : ChipCaculatorHelper.GetShiftUnitCount(_receiverCard);

        /// <summary>
        /// DCLK of the configuration shift of a frame (one shift of the chain).
        /// </summary>
        public int ConfgDcyc => ShiftUnitPerScan;

        /// <summary>
        /// DCLK of the data output of a scan line.
        /// </summary>
        public int DataOutDcyc => ShiftUnitPerScan;

        /// <summary>
        /// The card's preset blanking before a frame (µs).
        /// </summary>
        public double VsFrontporch => _receiverCard?.ConstData.CapabilityParam.BlankOptPreSet ?? 0;

        /// <summary>
        /// The card's preset blanking before a frame (ns).
        /// </summary>
        public double VsFrontporchNs => VsFrontporch * 1000;

        /// <summary>
        /// The highest frame rate of the chip (its fixed rates and range tops); 60 without any.
        /// </summary>
        public float GetMaxFrequency()
        {
            return FrequencyDefaults.Count > 0 ? FrequencyDefaults.Max(model => Math.Max(model.FixedValue, model.RangeValueMax)) : 60;
        }

        /// <summary>
        /// Runs the chip's calculator (param: the card, the frame rate, ...); a chip without one
        /// computes nothing.
        /// </summary>
        public virtual object UpdateCapability<T1>(params object[] param)
        {
            return null;
        }

        /// <summary>
        /// Takes a sampled clock setting into frame rate index; a chip without PLL keeps its own.
        /// </summary>
        public virtual void UpdatePMNToSelectFreq(SampleConfig sample, int index)
        {
        }

        /// <summary>
        /// Takes the chip's data back from a card read of the 3.x layout: the registers of the
        /// 0x02 area as in 2.1 (the layout of the per-rate blocks is not in the tree).
        /// </summary>
        public void AnalysisChipRelatedDataV3_1(CabinetConvertHelper.RecviverCardReadParam readParam, ref ReceiverCard card)
        {
            AnalysisChipRelatedDataV2_1(readParam, ref card);
        }

        /// <summary>
        /// The highest frame rate the DCLK range allows.
        /// </summary>
        public abstract double GetRefeshVsFreMax();

        /// <summary>
        /// The longest DCLK period (ns per 8) the frame rate allows; it also goes to the card
        /// (TDclkFreMin).
        /// </summary>
        public abstract double GetDclkTMin(float filedRate);

        /// <summary>
        /// The longest DCLK period the highest frame rate allows.
        /// </summary>
        public virtual double GetDclkTMin()
        {
            return GetDclkTMin(GetMaxFrequency());
        }

        /// <summary>
        /// The lowest DCLK (MHz) the frame rate allows: the inverse of its longest period.
        /// </summary>
        public virtual double GetDclkFreMin(float filedRate)
        {
            return Math.Round(1.0 / (GetDclkTMin(filedRate) * 8) * 1000, 2);
        }

        /// <summary>
        /// The lowest DCLK the highest frame rate allows.
        /// </summary>
        public virtual double GetDclkFreMin()
        {
            return GetDclkFreMin(GetMaxFrequency());
        }

        /// <summary>
        /// The lowest GCLK: a 31st of the lowest DCLK.
        /// </summary>
        public virtual double GetGclkFreMin()
        {
            return DclkFreMin / 31;
        }

        /// <summary>
        /// The highest GCLK: 31 times the highest DCLK.
        /// </summary>
        public virtual double GetGclkFreMax()
        {
            return 31 * DclkFreMax;
        }

        /// <summary>
        /// Takes a parameter shared by the frame rates (DCLK range, brightness) from them.
        /// </summary>
        public abstract void UpdateGlobalParam(ReceiverParamEnum paramEnum);
    }
}
