/*
 * Plain data holder: two float values, Y_Nit and X, and one string, ColorLiveChart.
 */
namespace Common.ImageQuality.CommonData
{
    public class MeauureModel
    {
        public float Y_Nit { get; set; }

        public float X { get; set; }

        public string ColorLiveChart { get; set; }
    }
}
