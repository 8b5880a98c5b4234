using System;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// A named gamut: the chromaticity and luminance of the three primaries and of white.
    /// </summary>
    [Serializable]
    public class ColorGamut
    {
        // The gamut file (.nicc) names it in lower case, as its importer reads it.
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        public OneColorPoint RedPoint { get; set; }

        public OneColorPoint GreenPoint { get; set; }

        public OneColorPoint BluePoint { get; set; }

        public OneColorPoint WhitePoint { get; set; }

        /// <summary>
        /// A copy whose points are copies too.
        /// </summary>
        public ColorGamut Clone()
        {
            return new ColorGamut { Name = Name, RedPoint = RedPoint?.Clone(), GreenPoint = GreenPoint?.Clone(), BluePoint = BluePoint?.Clone(), WhitePoint = WhitePoint?.Clone() };
        }
    }

    /// <summary>
    /// One colour as CIE 1931 x, y and luminance.
    /// </summary>
    [Serializable]
    public class OneColorPoint
    {
        // The gamut file (.nicc) names them in lower case, as its importer reads them.
        [Newtonsoft.Json.JsonProperty("x")]
        public double X { get; set; }

        [Newtonsoft.Json.JsonProperty("y")]
        public double Y { get; set; }

        [Newtonsoft.Json.JsonProperty("lum")]
        public double Lum { get; set; }

        public OneColorPoint Clone()
        {
            return new OneColorPoint { X = X, Y = Y, Lum = Lum };
        }
    }
}
