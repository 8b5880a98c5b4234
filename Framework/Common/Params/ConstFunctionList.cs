namespace Common.Params
{
    public class ConstFunctionList
    {
        public static ConstFunctionList Instance => Singleton.NormalSingleton<ConstFunctionList>.Instance;

        public bool IsSupportScanCbb { get; set; }

        public bool IsSupportScanP615 { get; set; }

        public bool IsSupportLowGrayCard { get; set; }

        public bool IsSupportSoftThreshold { get; set; }

        public bool IsSupportHighBitDepth { get; set; }

        public bool RestoreFactorySetting { get; set; }

        public bool IsSupportNew22bit { get; set; }

        public bool IsSupport18BitV2 { get; set; }

        public bool IsSupport24BitLink { get; set; }

        public bool IsSupport22BitLink { get; set; }

        public bool IsSupport20BitLink { get; set; }

        /// <summary>
        /// Brightness super drive: the peak brightness is then not taken from the measured one.
        /// </summary>
        public bool IsBrightnessSuperDrive { get; set; }

        /// <summary>
        /// Colour management (gamut) and fine gray are supported, and the multi-mode high-bit
        /// gamma (which refuses the colour temperature) is not: no byte of the function list is
        /// known to say otherwise.
        /// </summary>
        public bool ColorControl2 { get; set; } = true;

        public bool FineGrayScale3 { get; set; } = true;

        public bool IsMultiModeHighBitGamma { get; set; }

        /// <summary>
        /// The image link chosen for a collection (an ImageLink value).
        /// </summary>
        public int SelectBitLink { get; set; }

        public bool IsMutiFreDecodeParam { get; set; }

        public bool IsBPDataGroupExtend { get; set; }

        public bool PhyTemperatureMoniter { get; set; }

        /// <summary>
        /// Whether the image engine takes the new gamma link (24-bit coefficients); the function
        /// list that would say so only gives the link width, so the old link is used.
        /// </summary>
        public bool GetIsNewGammaImageLink()
        {
            return false;
        }
    }
}
