using System;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.RegValue;

namespace Nova.DMLayer.Object.ScanBoard
{
    /// <summary>
    /// The parameters of a receiver card that belong to its cabinet: how it is built, who made
    /// it, what it can do and the driver-chip register groups.
    /// </summary>
    [Serializable]
    public class ReceiverCardConstData
    {
        public CabinetConstructionInfo CabinetConstructionInfo { get; set; } = new CabinetConstructionInfo();

        public FactoryInfo FactoryInfo { get; set; } = new FactoryInfo();

        public CapabilityParam CapabilityParam { get; set; } = new CapabilityParam();

        public RegValueGroup[] ChipRegisterGroups { get; set; }
    }

    [Serializable]
    public class FactoryInfo
    {
        public string Manufacture { get; set; }
    }

    /// <summary>
    /// What the driver chips can do with the cabinet's settings.
    /// </summary>
    [Serializable]
    public class CapabilityParam
    {
        public int GrayDepth { get; set; }
    }
}
