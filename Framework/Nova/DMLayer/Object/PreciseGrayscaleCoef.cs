using System;
using System.Collections.ObjectModel;
using Common.Public.Models;
using Nova.DMLayer.Object.Model;

namespace Nova.DMLayer.Object
{
    /// <summary>
    /// How a frequency is given: one fixed rate or a range.
    /// </summary>
    public enum FrequencyTypeEnum
    {
        Fixed = 0,
        FixedCollect = 0,
        FixedValue = 0,
        Range = 1,
    }

    /// <summary>
    /// The image-engine calibration of one frequency as the receiver card keeps it: gray-level
    /// coefficients (14-bit and 20/22/24-bit links), their magnitudes and look-up tables, the
    /// colour-management block, and the collection settings they were made with. The brightness and
    /// low-gray MG data are kept as their JSON text.
    /// </summary>
    [Serializable]
    public class PreciseGrayscaleCoef
    {
        public FrequencyTypeEnum FrequencyType { get; set; }

        public float FixedValue { get; set; }

        public float RangeValueMin { get; set; }

        public float RangeValueMax { get; set; }

        public byte[] RGrayCoefData { get; set; }

        public byte[] GGrayCoefData { get; set; }

        public byte[] BGrayCoefData { get; set; }

        public byte[] Magnitude { get; set; }

        public byte[] RGray24bitCoefData { get; set; }

        public byte[] GGray24bitCoefData { get; set; }

        public byte[] BGray24bitCoefData { get; set; }

        public byte[] Magnitude24bit { get; set; }

        public byte[] Pwm_LutR { get; set; }

        public byte[] Pwm_LutG { get; set; }

        public byte[] Pwm_LutB { get; set; }

        public byte[] Quantilize_Model { get; set; }

        public int[] Lute_white { get; set; }

        public int[] Lute_white_index { get; set; }

        public int[] LutWhiteLength { get; set; }

        public int[] GammaBitMax { get; set; }

        public int CollectGrayDepth { get; set; }

        public bool Is24BitLink { get; set; }

        /// <summary>
        /// The link code of the calibration (ImageLink: 0 none, 1 18-bit ... 4 24-bit).
        /// </summary>
        public int ImageLink { get; set; }

        public MeasureInfo[] RMeasure { get; set; }

        public MeasureInfo[] GMeasure { get; set; }

        public MeasureInfo[] BMeasure { get; set; }

        public bool IsHavePreciseGray { get; set; }

        public bool IsHaveColorGamut { get; set; }

        public bool IsOpenColorGamut { get; set; }

        /// <summary>
        /// The 256-byte colour-management block.
        /// </summary>
        public byte[] ColorManageData { get; set; }

        public ColorGamutExtend LEDColorGamnut { get; set; }

        public ColorGamutExtend TargetColorGamnut { get; set; }

        public ObservableCollection<KeyAndValue> ColourGamut_ItemSource { get; set; } = new ObservableCollection<KeyAndValue>();

        public int GrayExtendBit { get; set; }

        public string LEDBrightInfo { get; set; }

        public string LowGrayMGInfo { get; set; }

        public bool IsCheckStartGrayLevel { get; set; }

        public int SelectGrayLevelR { get; set; }

        public int SelectGrayLevelG { get; set; }

        public int SelectGrayLevelB { get; set; }

        public int SelectBitWide { get; set; }

        public int SelectBitDepth { get; set; }
    }
}
