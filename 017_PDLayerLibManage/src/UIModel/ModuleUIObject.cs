/*
 * Pairs a module object with the action to perform on it.
 */
using Nova.DMLayer.Object.Module;

namespace PDLayer.LibManage.UIModel
{
    public class ModuleUIObject
    {
        public LEDModuleObject ModuleInfo { get; set; }
        public ActionEnum ActionInt { get; set; }
    }
}
