using System;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// Everything collected for one mode of the image-quality engine. The receiver card keeps one
    /// per mode in ChipListImageQuality, as this object or as its JSON text.
    /// </summary>
    [Serializable]
    public class ImageEngineCollectInfo
    {
        public LEDFineGrayInfo FineGrayInfo { get; set; }

        public LEDColorGamutInfo ColorGamutInfo { get; set; }

        public ImageQualityConfig ImageQualityConfig { get; set; }

        public int GrayExtendBit { get; set; }

        public ImageEngineOptimization ImageEngineOptimizationInfo { get; set; }

        public LEDBrightInfo LEDBrightInfo { get; set; }

        public LowGrayMGInfo LowGrayMGInfo { get; set; }

        public ModelCommonParam ModelCommonParam { get; set; }
    }
}
