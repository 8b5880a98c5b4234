/*
 * Plain containers for named gamut data; each ColorItems entry holds one LED color's name,
 * luminance and x/y chromaticity, and both list properties start empty rather than null.
 */
using System.Collections.Generic;
// ReSharper disable once CheckNamespace
namespace Common.ImageQuality.CommonData
{ 
    public class ColorGamutInfo
    {
        public string Name { get; set; }
        public List<ColorItems> ColorItem { get; set; } = new List<ColorItems>();
    }

    public class ColorGamutName
    {

        public List<ColorItems> ColorItem { get; set; } = new List<ColorItems>();
    }


    public class ColorItems
    {
        public string LedColor { get; set; }
        public double LedLum { get; set; }
        public double LedCx { get; set; }
        public double LedCy { get; set; }
    }
}
