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
        public DirverChipVersion DriverChipVersion { get; set; }

        public uint[] ICVLED { get; set; }

        public Nova.DMLayer.Object.ModuleFlash.ModuleFlashInfo ModuleFlashInfo { get; set; } = new Nova.DMLayer.Object.ModuleFlash.ModuleFlashInfo();

        public P615Info P615Info { get; set; } = new P615Info();

        public CabinetConstructionInfo CabinetConstructionInfo { get; set; } = new CabinetConstructionInfo();

        public FactoryInfo FactoryInfo { get; set; } = new FactoryInfo();

        public CapabilityParam CapabilityParam { get; set; } = new CapabilityParam();

        public RegValueGroup[] ChipRegisterGroups { get; set; }

        /// <summary>
        /// The register groups of the bad-point, power-on (latched) and point-detect blocks.
        /// </summary>
        public RegValueGroup[] ChipRegisterBadPoint { get; set; }

        public RegValueGroup[] ChipRegisterLatPower { get; set; }

        public RegValueGroup[] ChipRegisterPointDetect { get; set; }

        public DecodeParamCBB DecodeParamCBB { get; set; } = new DecodeParamCBB();

        /// <summary>
        /// The chip's latch-RAM tables of the display, bad-point and power-on streams.
        /// </summary>
        public byte[] LatRamDisplay { get; set; }

        public byte[] LatRamBadPoint { get; set; }

        public byte[] LatRamPowerOn { get; set; }
    }

    /// <summary>
    /// The decode parameters of a CBB scan: the blank time (ns).
    /// </summary>
    [Serializable]
    public class DecodeParamCBB
    {
        public uint BlankTime { get; set; }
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
        public uint GrayDepth { get; set; }

        public bool IsHighValid { get; set; }

        public uint MaxGamma { get; set; }

        public uint RefNumPerVs { get; set; }

        public int SubFields { get; set; }

        public uint ShiftUnitCount { get; set; }

        public uint DclkUnitCycle { get; set; }

        public uint GclkUnitCycle { get; set; }

        public uint TotalGclkUintCountPerScan { get; set; }

        public uint GclkCountPerScan { get; set; }

        public uint TotalUnitCount { get; set; }

        public uint BlankOptPreSet { get; set; }

        public float BrightEfficiency { get; set; }

        public float TargetGclk { get; set; }

        public byte AddrExtend { get; set; }

        public byte GclkFreqP { get; set; }

        public byte GclkFreqM { get; set; }

        public ushort OeScanExternTime { get; set; }

        public ushort OeRefExternTime { get; set; }

        /// <summary>
        /// The DCLK phase (unit cycles the data is shifted against the clock).
        /// </summary>
        public uint DclkPhase { get; set; }

        /// <summary>
        /// The high share of the DCLK (the duty the chip's register holds).
        /// </summary>
        public uint DclkHighRatio { get; set; }

        /// <summary>
        /// The high time of the DCLK (unit cycles).
        /// </summary>
        public uint DclkHigh { get; set; }

        /// <summary>
        /// The longest DCLK period (ns per 8 DCLK) the highest frame rate allows (3.x chips).
        /// </summary>
        public uint TDclkFreMin { get; set; }

        /// <summary>
        /// The LED points one driver chip drives.
        /// </summary>
        public uint PointCountPerDriver { get; set; }
    }
}
