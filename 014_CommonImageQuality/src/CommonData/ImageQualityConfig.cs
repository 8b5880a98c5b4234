using System;
using System.Collections.ObjectModel;
using Common.ImageQuality.Enum;
using Common.Public.Models;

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

        /// <summary>
        /// The calibration mode the row was set to (auto, manual, advance).
        /// </summary>
        public CollectFunEnum CollectFun { get; set; }

        /// <summary>
        /// The frame rate the row was collected at (the stand-alone program restores only a match).
        /// </summary>
        public float CollectHz { get; set; }

        /// <summary>
        /// The target gamuts offered (custom ones included).
        /// </summary>
        public ObservableCollection<KeyAndValue> ColourGamut_ItemSource { get; set; }

        /// <summary>
        /// The gamut entered by hand (manual mode).
        /// </summary>
        public ColorGamut O_DefaultColorGamut { get; set; }

        /// <summary>
        /// The colour-temperature overwrite target, x and y.
        /// </summary>
        public double X { get; set; }

        public double Y { get; set; }

        public bool IsBrightnessSelect { get; set; }

        public bool IsColorTemperatureSelect { get; set; }

        public bool IsColorTemperatureOverwriteSelect { get; set; }

        public bool IsColourGamutSelect { get; set; }

        public bool IsGrayLevelSelect { get; set; }

        public bool IsOpenDyEngine { get; set; }

        public int StrengLevel { get; set; }

        public bool? IsColorTempreture2 { get; set; }

        /// <summary>
        /// When the gamut, the fine gray and the brightness were collected (shown as text).
        /// </summary>
        public string ColorGamutAddDate { get; set; }

        public string GrayAddDate { get; set; }

        public string IsBrightTime { get; set; }

        public bool IsRGBShakeAll { get; set; }
    }
}
