using System.Linq;
using Common.ImageQuality.CommonData;

namespace Common.ImageQuality.Helper
{
    /// <summary>
    /// Checks of collected image-quality values before they leave the program (export).
    /// </summary>
    public static class ImageQualityValueHelper
    {
        /// <summary>
        /// True when every luminance collected (the brightness results and the luminance of each
        /// measured gamut point) is a finite number, not negative; false when one is not.
        /// </summary>
        public static bool ImageLuminanceIllegal(ImageEngineCollectInfo info)
        {
            var bright = info?.LEDBrightInfo;
            var gamut = info?.ColorGamutInfo?.LEDColorGamnut;
            var values = new[] { bright?.BeforeCorrectBrightness, bright?.AfterCorrectBrightness, bright?.PeakBrightness, bright?.MaxBrightness,
                gamut?.RedPoint?.Lum, gamut?.GreenPoint?.Lum, gamut?.BluePoint?.Lum, gamut?.WhitePoint?.Lum };
            return values.All(x => x == null || (double.IsFinite(x.Value) && x.Value >= 0));
        }
    }
}
