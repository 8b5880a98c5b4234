using System;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// The user's choices for one mode's image-quality collection.
    /// </summary>
    [Serializable]
    public class ImageQualityConfig
    {
        public int Colorindex { get; set; }

        public bool IsColorTemperatureSpeedUp { get; set; }

        public bool Is18Bit { get; set; }

        /// <summary>
        /// Whether collection starts at the chosen gray level of each colour.
        /// </summary>
        public bool IsCheckStartGrayLevel { get; set; }

        public int SelectGrayLevelR { get; set; }

        public int SelectGrayLevelG { get; set; }

        public int SelectGrayLevelB { get; set; }

        public int SelectBitWide { get; set; }

        public int SelectBitDepth { get; set; }

        /// <summary>
        /// Switches of the engine's effects: gray coefficients, magic gray and 22-bit.
        /// </summary>
        public bool IsOGrayscale { get; set; }

        public bool IsOMagicGray { get; set; }

        public bool IsO22bit { get; set; }
    }
}
