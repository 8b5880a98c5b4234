using System;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.RegValue;

namespace Nova.DMLayer.Object.ScanBoard
{
    /// <summary>
    /// The parameters of a receiver card that belong to its cabinet: how it is built and the
    /// driver-chip register groups.
    /// </summary>
    [Serializable]
    public class ReceiverCardConstData
    {
        public CabinetConstructionInfo CabinetConstructionInfo { get; set; } = new CabinetConstructionInfo();

        public RegValueGroup[] ChipRegisterGroups { get; set; }
    }
}
