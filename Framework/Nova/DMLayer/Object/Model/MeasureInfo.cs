using System;

namespace Nova.DMLayer.Object.Model
{
    /// <summary>
    /// One colour-meter reading: CIE 1931 x, y and luminance.
    /// </summary>
    [Serializable]
    public class MeasureInfo
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Lum { get; set; }

        public MeasureInfo Clone()
        {
            return new MeasureInfo { X = X, Y = Y, Lum = Lum };
        }
    }
}
