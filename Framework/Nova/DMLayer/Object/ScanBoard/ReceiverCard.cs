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
        public object Chip { get; set; }

        public Nova.DMLayer.Common.ChipMode ChipModlEnum { get; set; }

        public ControlParam ControlParam { get; set; } = new ControlParam();

        public DetectPointConfig DetectPointConfig { get; set; } = new DetectPointConfig();

        public global::Common.Public.Enums.FreVerionEnum? FreqVersion { get; set; }

        public List<string> Modes { get; set; } = new List<string>();

        public MutiModeBrightnessOverDive MutiModeBrightnessOverDive { get; set; }

        public int SelectChipModelIndex { get; set; }

        public Nova.DMLayer.Object.TemperatureCalibration.TempCalibrationInfo TempCalibrationInfo { get; set; } = new Nova.DMLayer.Object.TemperatureCalibration.TempCalibrationInfo();

        public Nova.DMLayer.Object.TemperatureCalibration.TemperatureCalibrationInfoNew TemperatureCalibrationInfoNew { get; set; } = new Nova.DMLayer.Object.TemperatureCalibration.TemperatureCalibrationInfoNew();

        public ReceiverCardVarData VarData { get; set; } = new ReceiverCardVarData();

        public int Version { get; set; }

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

        /// <summary>
        /// Hard parameters per mode: Tuple&lt;string, ModelCommonParam&gt; or its JSON text.
        /// </summary>
        public List<object> ModelCommonParams { get; set; }
    }

    /// <summary>
    /// Parameters of the 0x02 area that belong to the card rather than the cabinet.
    /// </summary>
    [Serializable]
    public class Scanboard02Info
    {
        public byte[] SendDataDisplay { get; set; }

        public byte[] SendDataBadPoint { get; set; }

        public byte[] SendDataPowerOn { get; set; }

        public byte[] SendDataPointDtect { get; set; }

        public byte DriverDclkMode { get; set; }

        public bool IsCommonStarSwipPoint { get; set; }

        /// <summary>
        /// The chip's configuration registers the card writes at start (R, G, B, V; the first,
        /// second, third, fifth and sixth of them).
        /// </summary>
        public short[] FirstConfigRegister { get; set; }

        public short[] SecondConfigRegister { get; set; }

        public short[] ThirdConfigRegister { get; set; }

        public short[] FifthConfigRegister { get; set; }

        public short[] SixthConfigRegister { get; set; }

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
        public byte NCPValidTag { get; set; }

        public bool NcpValid { get; set; }

        public byte NCPSoftSpaceVerision { get; set; }

        public byte NcpMajorVerSion { get; set; }

        public byte NcpMinorVerSion { get; set; }

        public byte NcpReviseVerSion { get; set; }

        public byte NCPStatus { get; set; }

        public byte NcpLastVersion { get; set; }

        public string ManufactureName { get; set; }

        public string CabinetName { get; set; }

        public ushort CabinetWeight { get; set; }

        public ushort CabinetSpacing { get; set; }

        public ushort CabinetWidth { get; set; }

        public ushort CabinetHigh { get; set; }

        public ushort CabinetPower { get; set; }

        public string ReceiveCardName { get; set; }

        public string DecodeICName { get; set; }

        public byte DisplayLatency { get; set; }

        public ushort VsFreMax { get; set; }

        public byte PowerApplyNum { get; set; }

        public byte CabinetFan { get; set; }

        public byte DotDetectMode { get; set; }

        public byte CabinetLCDSupport { get; set; }

        public byte SmartLedTemperatureSupport { get; set; }

        public byte SmartLedtVoltageSupport { get; set; }

        public byte TempCalibrationSupport { get; set; }

        public byte DetectPointSupport { get; set; }

        public byte VirtualMode { get; set; }

        public byte VirtualType { get; set; }

        public byte ScanCount { get; set; }

        public ushort ColorTmpSpeedEnable { get; set; }

        public byte NCPFreqPerSet { get; set; }

        public ushort ColorTemperature { get; set; }

        public byte ModeID { get; set; }

        public ushort PeakBrightness { get; set; }

        public ushort MaxBrightness { get; set; }

        public ushort Open22bitGrayCoefficient { get; set; }

        public ushort Open22bitGrayNumber { get; set; }

        public byte GammaLumRatio { get; set; }

        public bool GuidEnabled { get; set; }

        public bool ImageQuality21NewEnable { get; set; }

        public byte[] CabinetGUID { get; set; }

        public byte IsSupportModuleThreshold { get; set; }

        public float FanStartTemperature { get; set; }

        public float FanStopTemperature { get; set; }

        public bool CabinetFanSpeedEnabled { get; set; }

        public int CabinetFanAlarm { get; set; }

        public int CabinetFanError { get; set; }

        public byte IsSupportSmokeMonitor { get; set; }

        public byte CabinetDoorMonitor { get; set; }

        public double CabinetVolltageAlarmMin { get; set; }

        public double CabinetVolltageAlarmMax { get; set; }

        public byte CabinetTemperatureAlarmMin { get; set; }

        public byte CabinetTemperatureAlarmMax { get; set; }

        public byte CabinetTemperatureErrorMin { get; set; }

        public byte CabinetTemperatureErrorMax { get; set; }

        public byte CabinetHumidityAlarmMin { get; set; }

        public byte CabinetHumidityAlarmMax { get; set; }

        public byte RvCardTemperatureAlarmMin { get; set; }

        public byte RvCardTemperatureAlarmMax { get; set; }

        public byte RvCardTemperatureErrorMin { get; set; }

        public byte RvCardTemperatureErrorMax { get; set; }

        public byte IsSupportVolDetection { get; set; }

        public byte IsCabineTemperatureMonitor { get; set; }

        public byte IsCabineHumidityMonitor { get; set; }

        public byte IsRvCardTemperatureMonitor { get; set; }

        public byte IsModuleCableMonitor { get; set; }

        public byte IsRvCardPhyTemperatureMonitor { get; set; }

        public byte RvCardPhyTemperatureAlarmMin { get; set; }

        public byte RvCardPhyTemperatureAlarmMax { get; set; }

        public byte RvCardPhyTemperatureErrorMin { get; set; }

        public byte RvCardPhyTemperatureErrorMax { get; set; }

        public bool IsCheckDataR { get; set; }

        public bool IsCheckDataG { get; set; }

        public bool IsCheckDataB { get; set; }

        public bool IsCheckDecodeA { get; set; }

        public bool IsCheckDecodeB { get; set; }

        public bool IsCheckDecodeC { get; set; }

        public bool IsCheckDecodeD { get; set; }

        public bool IsCheckDecodeE { get; set; }

        public bool IsCheckDecodeLAT { get; set; }

        public bool IsCheckDecodeOE { get; set; }

        public bool IsCheckDecodeDclk { get; set; }

        public bool IsCheckDecodeCTRL { get; set; }

        public DirverChipVersion DriverChipVersion { get; set; }

        public string DriverICName { get; set; } = string.Empty;

        public byte NcpModifiedVerSion { get; set; }
    }
}
