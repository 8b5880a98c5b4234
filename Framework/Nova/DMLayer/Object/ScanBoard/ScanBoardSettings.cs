/*
 * Plain property holders for receiver-card settings: module voltage and temperature fault limits,
 * the driver-chip version, point detection, per-mode brightness overdrive and P615 register bytes.
 * None has logic or an initializer, so every reference-typed property starts null.
 */
using System.Collections.Generic;

namespace Nova.DMLayer.Object.ScanBoard
{
    public class ModuleThreshodeParam
    {
        public double VoltageFaultMinVal { get; set; }

        public double VoltageFaultMaxVal { get; set; }

        public int TempFaultMinVal { get; set; }

        public int TempFaultMaxVal { get; set; }

        public int TempWarnMinVal { get; set; }

        public int TempWarnMaxVal { get; set; }
    }

    public class DirverChipVersion
    {
        public int MainVer { get; set; }

        public int SubVer { get; set; }

        public int Revision { get; set; }
    }

    public class ControlParam
    {
        /// <summary>
        /// Left null on a fresh ControlParam, even though ReceiverCard creates the ControlParam
        /// itself, so check it before reading limits.
        /// </summary>
        public ModuleThreshodeParam ModuleThreshodeConfig { get; set; }
    }

    public class DetectPointConfig
    {
        public bool IsOpenDetectPoint { get; set; }

        public Nova.DMLayer.Common.HWDetectPointType DetectPointType { get; set; }
    }

    public class MutiModeBrightnessOverDive
    {
        public List<BrightnessOverDiveItem> BrightnessOverDiveList { get; set; }
    }

    public class BrightnessOverDiveItem
    {
        public BrightnessOverDive BrightnessOverDive { get; set; }
    }

    public class BrightnessOverDive
    {
        /// <summary>
        /// The flag and BrightnessCur are independent; nothing here ties the current to the flag.
        /// </summary>
        public bool IsBrightnessOverDive { get; set; }

        public int BrightnessCur { get; set; }
    }

    public class P615Info
    {
        public byte[] P615Regs { get; set; }
    }
}
