using System;
using System.Collections.Generic;

namespace Nova.DMLayer.Object
{
    /// <summary>
    /// The colour of one LED in a gamut as the receiver card stores it.
    /// </summary>
    public enum LedType
    {
        ColLedType_R = 0,
        RColor = 0,
        ColLedType_G = 1,
        GColor = 1,
        ColLedType_B = 2,
        BColor = 2,
        WColor = 3,
    }

    /// <summary>
    /// A gamut as the receiver card stores it: a name and one item per LED colour.
    /// </summary>
    [Serializable]
    public class ColorGamutExtend
    {
        public string ColorGamutName { get; set; }

        public List<ColorItem> ColorItemList { get; set; } = new List<ColorItem>();
    }

    [Serializable]
    public class ColorItem
    {
        public LedType ColLedType { get; set; }

        public float LedCx { get; set; }

        public float LedCy { get; set; }

        public double LedLum { get; set; }
    }
}
