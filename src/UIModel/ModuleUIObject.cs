/*
 * Pairs an LED module object with the requested library action.
 */
namespace PDLayer.LibManage.UIModel
{
    using Nova.DMLayer.Object.Module;

    public class ModuleUIObject
    {
        public LEDModuleObject ModuleInfo { get; set; }
        public ActionEnum ActionInt { get; set; }
    }
}
