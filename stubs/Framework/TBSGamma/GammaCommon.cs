// Stand-in for the TBSGamma library (outside the tree), which computes the high-bit-depth gamma
// tables by gamma source. Its sources and table layout are not known here, so it offers no
// table; the callers then report NoSupport.
using System.Collections.Generic;

namespace TBSGamma
{
    public class GammaCommon
    {
        public static GammaCommon Instance => Singleton.NormalSingleton<GammaCommon>.Instance;

        public Dictionary<GammaSource, List<Dictionary<bool, int[]>>> GetGammaTable(double grayCoefficient, int grayNumber)
        {
            return null;
        }
    }

    public enum GammaSource
    {
    }
}
