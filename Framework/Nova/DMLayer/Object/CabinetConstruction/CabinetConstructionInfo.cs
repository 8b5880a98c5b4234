using System;

namespace Nova.DMLayer.Object.CabinetConstruction
{
    /// <summary>
    /// How a cabinet is built: the modules in it.
    /// </summary>
    [Serializable]
    public class CabinetConstructionInfo
    {
        public ModuleInfo[] ModuleInfos { get; set; }
    }

    /// <summary>
    /// One module of a cabinet. SerialRGBCode gives, for serial-RGB chips, the colour carried
    /// by each of the four serial positions (2 bits each).
    /// </summary>
    [Serializable]
    public class ModuleInfo
    {
        public byte[] SerialRGBCode { get; set; }
    }
}
