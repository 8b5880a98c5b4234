/*
 * Chip calculator that adds nothing to its base and only runs the base constructor.
 */
namespace Chip_DP3365SCBB_Pro.SupportFrequency2_1
{
    using Nova.PDLayer.Plugins.ChipCommon.Abstracts;

    internal class Chip_DP3365SCBB_Caculator : Chip_DP_CaculatorBase
    {
        public Chip_DP3365SCBB_Caculator()
            : base()
        {
        }
    }
}
