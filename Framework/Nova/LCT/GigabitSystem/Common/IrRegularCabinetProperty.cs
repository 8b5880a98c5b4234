using System.Collections.Generic;

namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>
    /// A cabinet as its modules, row by row (a regular cabinet is a grid of them).
    /// </summary>
    public class IrRegularCabinetProperty
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public List<ModuleInCabinet> ModuleListInCabinet { get; set; } = new List<ModuleInCabinet>();
    }

    /// <summary>
    /// One module of the cabinet.
    /// </summary>
    public class ModuleInCabinet
    {
        public LEDModuleProperty ModuleProperty { get; set; }
    }

    /// <summary>
    /// A module's size, scan, chips and the cabinet data groups that feed it.
    /// </summary>
    public class LEDModuleProperty
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int ScanCount { get; set; }
        public int DriverChipType { get; set; }
        public byte DriverTypePro { get; set; }
        public DecodeType DecType { get; set; }
        public byte DecodeTypePro { get; set; }
        public List<int> DataGroups { get; set; } = new List<int>();
    }

    /// <summary>
    /// The decode chips, by code, as ModuleDecodeType names them.
    /// </summary>
    public enum DecodeType
    {
        None = 0,
    }
}
