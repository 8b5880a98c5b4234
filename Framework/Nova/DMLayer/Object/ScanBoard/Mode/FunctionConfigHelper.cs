/*
 * One process-wide control configuration, held in a static property any caller may read or
 * replace.
 */
namespace Nova.DMLayer.Object.ScanBoard.Mode
{
    public static class FunctionConfigHelper
    {
        public static ControlParamCfg ControlParam { get; set; } = new ControlParamCfg();
    }

    public class ControlParamCfg
    {
        public bool IsTransitionRangeEnable { get; set; }
    }
}
