using Common.ImageQuality.Enum;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// One point of the gray-level chart: the chromaticity measured for each colour at a gray
    /// level, the colour it belongs to, and where it stands in its run.
    /// </summary>
    public class GrayLineDataModel
    {
        public double RedX { get; set; }

        public double RedY { get; set; }

        public double GreenX { get; set; }

        public double GreenY { get; set; }

        public double BlueX { get; set; }

        public double BlueY { get; set; }

        public double WhiteX { get; set; }

        public double WhiteY { get; set; }

        public LEDColorType ColorType { get; set; }

        public bool IsFirstPoint { get; set; }

        public int GrayTotalCount { get; set; }
    }
}
