/*
 * Holds a cabinet's correction thresholds and its monitoring and function settings as plain
 * settable values, with no checks. FourthCorrectParameter creates its own
 * CabinetCorrectionThreshold, and CabinetPropertySet creates a FourthCorrectParameter and a
 * FunctionFlagPropertySet, so a fresh cabinet property set can be read down to these values
 * without null checks. All values start at false or zero until set.
 */
namespace Nova.DMLayer.Object
{
    public class CabinetCorrectionThreshold
    {
        /// <summary>
        /// With no checks, the thresholds below are stored as given, whatever this flag says.
        /// </summary>
        public bool Enable { get; set; }

        public int YRHigh { get; set; }

        public int YGHigh { get; set; }

        public int YBHigh { get; set; }

        public int YVHigh { get; set; }

        public int TransitionR { get; set; }

        public int TransitionG { get; set; }

        public int TransitionB { get; set; }
    }

    public class FourthCorrectParameter
    {
        public bool LowGrayCorrectEn { get; set; }

        /// <summary>
        /// Created with the object, so CorrectionThreshold.Enable reads false rather than throwing
        /// on a new instance. Assigning null replaces it.
        /// </summary>
        public CabinetCorrectionThreshold CorrectionThreshold { get; set; } = new CabinetCorrectionThreshold();
    }

    /// <summary>
    /// Each Min/Max pair is stored as given, and nothing here checks that a minimum lies below its
    /// maximum.
    /// </summary>
    public class FunctionFlagPropertySet
    {
        public bool IsXinYaSheng { get; set; }

        public int SwitchState { get; set; }

        public int SpeedLevel { get; set; }

        public float StartFan { get; set; }

        public float StopFan { get; set; }

        public int ShutterFitMode { get; set; }

        public bool SolidToFactory { get; set; }

        public bool CabinetLCDSupport { get; set; }

        public bool ModuleTemperatureEnabled { get; set; }

        public bool ModuleVoltageEnabled { get; set; }

        public bool ScanCountEnable { get; set; }

        public int ScanCountInfo { get; set; }

        public int QuantityOfCabinetFans { get; set; }

        public bool QuantityOfCabinetFansEnabled { get; set; }

        public bool CabinetFanSpeedEnabled { get; set; }

        public int CabinetFanAlarm { get; set; }

        public int CabinetFanError { get; set; }

        public int QuantityOfCabinetPower { get; set; }

        public bool PowerEnabled { get; set; }

        /// <summary>
        /// The voltage limits are doubles, while the temperature limits are ints.
        /// </summary>
        public double CabinetVolltageAlarmMin { get; set; }

        public double CabinetVolltageAlarmMax { get; set; }

        public bool IsSupportVolDetection { get; set; }

        public bool IsSupportCabinetTemperatureMonitoring { get; set; }

        public int CabinetTemperatureAlarmMin { get; set; }

        public int CabinetTemperatureAlarmMax { get; set; }

        public int CabinetTemperatureErrorMin { get; set; }

        public int CabinetTemperatureErrorMax { get; set; }

        public bool IsSupportCabinetHumidityMonitoring { get; set; }

        /// <summary>
        /// Humidity limits are bytes, so each holds 0 to 255.
        /// </summary>
        public byte CabinetHumidityAlarmMin { get; set; }

        public byte CabinetHumidityAlarmMax { get; set; }

        public int CabinetDoorMonitor { get; set; }

        public bool CabinetDoorEnabled { get; set; }

        public bool IsSupportCabinetSmokeMonitoring { get; set; }

        public bool IsRvCardTemperatureMonitor { get; set; }

        public int RvCardTemperatureAlarmMin { get; set; }

        public int RvCardTemperatureAlarmMax { get; set; }

        public int RvCardTemperatureErrorMin { get; set; }

        public int RvCardTemperatureErrorMax { get; set; }

        public bool IsRvCardPhyTemperatureMonitor { get; set; }

        public int RvCardPhyTemperatureAlarmMin { get; set; }

        public int RvCardPhyTemperatureAlarmMax { get; set; }

        public int RvCardPhyTemperatureErrorMin { get; set; }

        public int RvCardPhyTemperatureErrorMax { get; set; }

        public bool IsModuleCableMonitor { get; set; }

        public bool IsSupportModuleThreshold { get; set; }

        /// <summary>
        /// One flag per signal, from the data lines through the decode lines; each starts false.
        /// </summary>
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
    }
}
