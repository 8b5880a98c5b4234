// Stand-in for the host's frequency page (Nova.PDLayer.Plugins.ChipCommonUI, outside the tree):
// the chip capabilities look their controls up on it by property name. The page is not here, so
// no control is found; every caller skips its control then.
using ChipCommon.Enums;

namespace Nova.PDLayer.Plugins.ChipCommon.Helper
{
    public static class ExpandHelper
    {
        public static object FindFrequencyControl(string propertyName, FreqyencyGroupEnum group)
        {
            return null;
        }
    }
}
