using System;
using Nova.DMLayer.Common;

namespace Nova.DMLayer.Object.Module
{
    /// <summary>
    /// An LED module (lamp board) as the module library keeps it.
    /// </summary>
    [Serializable]
    public class LEDModuleObject
    {
        public string Name { get; set; }

        public string FolderID { get; set; }

        public ModuleChipType DriverChipType { get; set; }

        public byte DriverTypePro { get; set; }
    }
}
