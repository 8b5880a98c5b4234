using System;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// The measured LED gamut and the target gamut it is mapped to; IsOpen tells whether the
    /// mapping is switched on.
    /// </summary>
    [Serializable]
    public class LEDColorGamutInfo
    {
        public ColorGamut LEDColorGamnut { get; set; } = new ColorGamut();

        public ColorGamut TargetColorGamnut { get; set; }

        public bool IsOpen { get; set; }

        /// <summary>
        /// When the gamut was collected.
        /// </summary>
        public string Time { get; set; }
    }
}
