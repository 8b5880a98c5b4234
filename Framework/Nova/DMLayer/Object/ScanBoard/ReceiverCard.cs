using System;
using System.Collections.Generic;

namespace Nova.DMLayer.Object.ScanBoard
{
    /// <summary>
    /// The parameters of one receiver card (scan board); a cabinet file (.rcfgx2) is its JSON.
    /// </summary>
    [Serializable]
    public class ReceiverCard
    {
        /// <summary>
        /// The cabinet file's id (a GUID's bytes).
        /// </summary>
        public byte[] CabinetConfigGuid { get; set; }

        public ReceiverCardConstData ConstData { get; set; } = new ReceiverCardConstData();

        public Program Program { get; set; } = new Program();

        public Scanboard02Info Scanboard02Info { get; set; } = new Scanboard02Info();

        public NcPSoftSpaceMode NcpSpace { get; set; } = new NcPSoftSpaceMode();

        public MutiModeCalibrationInfo MutiModeCalibrationInfo { get; set; } = new MutiModeCalibrationInfo();

        /// <summary>
        /// The driver-chip plug-in of the card (the chip object, or its JSON text when read from
        /// a file).
        /// </summary>
        public List<object> ChipList { get; set; } = new List<object>();

        /// <summary>
        /// The cabinet file's revisions, newest first.
        /// </summary>
        public List<RevisionInfo> RevisionInfos { get; set; } = new List<RevisionInfo>();

        /// <summary>
        /// The receiver-card parameter bin, and one per mode.
        /// </summary>
        public byte[] Bin { get; set; }

        public Dictionary<string, byte[]> dicModeBin { get; set; } = new Dictionary<string, byte[]>();

        /// <summary>
        /// Image-engine data per mode: keys are the mode (CollectModelParent or its JSON text),
        /// values its ImageEngineCollectInfo (object or JSON text).
        /// </summary>
        public Dictionary<object, object> ChipListImageQuality { get; set; }
    }

    /// <summary>
    /// Parameters of the 0x02 area that belong to the card rather than the cabinet.
    /// </summary>
    [Serializable]
    public class Scanboard02Info
    {
        /// <summary>
        /// True for an irregular (per-point) cabinet.
        /// </summary>
        public bool IsIrRegularNew { get; set; }
    }

    /// <summary>
    /// One revision of a cabinet file: published as beta (0) or release, and its number.
    /// </summary>
    [Serializable]
    public class RevisionInfo
    {
        public int pulishType { get; set; }

        public int revision { get; set; }
    }

    /// <summary>
    /// The receiver card's software space for NCP export.
    /// </summary>
    [Serializable]
    public class NcPSoftSpaceMode
    {
        public string DriverICName { get; set; } = string.Empty;

        public byte NcpModifiedVerSion { get; set; }
    }
}
