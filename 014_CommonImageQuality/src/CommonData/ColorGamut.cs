using System;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// A named gamut: the chromaticity and luminance of the three primaries and of white.
    /// </summary>
    [Serializable]
    public class ColorGamut
    {
        public string Name { get; set; }

        public OneColorPoint RedPoint { get; set; }

        public OneColorPoint GreenPoint { get; set; }

        public OneColorPoint BluePoint { get; set; }

        public OneColorPoint WhitePoint { get; set; }
    }

    /// <summary>
    /// One colour as CIE 1931 x, y and luminance.
    /// </summary>
    [Serializable]
    public class OneColorPoint
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Lum { get; set; }
    }
}
