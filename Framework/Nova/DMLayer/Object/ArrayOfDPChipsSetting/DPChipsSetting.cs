namespace Nova.DMLayer.Object.ArrayOfDPChipsSetting
{
    /// <summary>
    /// The timing coefficients of a DP driver chip (the host's chip library holds one per DP chip).
    /// </summary>
    public class DPChipsSetting
    {
        /// <summary>
        /// Row-edge (scan-line change) handling: 0 off.
        /// </summary>
        public int K_ROW_EDGE { get; set; }

        /// <summary>
        /// Open-circuit detection: 0 off.
        /// </summary>
        public int K_OPEN_DET { get; set; }

        /// <summary>
        /// GCLK pulses per PWM count of a scan line.
        /// </summary>
        public int K_PWMWIDTH { get; set; }

        /// <summary>
        /// GCLK units per shadow-elimination step.
        /// </summary>
        public int K_DISSHD_STEP { get; set; }

        /// <summary>
        /// GCLK units per PWM step.
        /// </summary>
        public int K_PWM_STEP { get; set; }
    }
}
