namespace Common.Params
{
    /// <summary>
    /// Program-wide settings and state.
    /// </summary>
    public class ConstValue
    {
        public static bool IsFirstSendBigTable { get; set; }

        public static bool IsPointTableDataChange { get; set; }

        public static bool IsSendBigTable { get; set; }

        public static byte[] TempCalibrationData { get; set; }

        public int OneFrequencyDataLenghtOfV2 { get; set; }

        public int OneFrequencyDataLenghtOfV2_1 { get; set; }

        public int OneFrequencyDataLenghtOfV3 { get; set; }

        public int OneFrequencyDataLenghtOfV3_1 { get; set; }

        public int MaxFrequencyCountOfV2 { get; set; }

        public int MaxFrequencyCountOfV2_1 { get; set; }

        public int MaxFrequencyCountOfV3 { get; set; }

        public int MaxFrequencyCountOfV3_1 { get; set; }

        public static ConstValue Instance { get; } = new ConstValue();

        /// <summary>
        /// The most characters a number field takes.
        /// </summary>
        public static int MaxLengthControls { get; set; } = 10;

        /// <summary>
        /// True when the program runs as the cabinet tool rather than on a connected screen.
        /// </summary>
        public bool IsCabinetTool { get; set; }

        /// <summary>
        /// Correction is forced on when a collection restores the correction switch.
        /// </summary>
        public bool IsForceAdjust { get; set; }

        /// <summary>
        /// Where the scan-CBB gray coefficients and magnitudes go.
        /// </summary>
        public uint GrayCoefficientCBBAddr { get; set; }

        public uint GrayMagnitudeCBBAddr { get; set; }

        /// <summary>
        /// Where the window's Send puts the scan-CBB magnitudes (the aligned copy).
        /// </summary>
        public uint GrayMagnitudeCBBAlignAddr { get; set; }

        /// <summary>
        /// The device label of the main window (the selected device, or what it is doing).
        /// </summary>
        public string ControlName { get; set; }

        /// <summary>
        /// A device is selected.
        /// </summary>
        public bool IsSelectControl { get; set; }

        /// <summary>
        /// A value is being edited (a chip copies no parameter to its other frame rates then).
        /// </summary>
        public bool IsEditing { get; set; }

        /// <summary>
        /// The user switched the language.
        /// </summary>
        public static event System.Action SwitchLanguage;

        /// <summary>
        /// Tells the panels that the language table changed.
        /// </summary>
        public static void OnSwitchLanguage()
        {
            SwitchLanguage?.Invoke();
        }

        /// <summary>
        /// The host renamed a mode (old name, new name).
        /// </summary>
        public static event System.Action<string, string> MutiModeRenameEvent;

        /// <summary>
        /// The program's main window (owner of the wait windows).
        /// </summary>
        public static System.Windows.Window MainView { get; set; }

        /// <summary>
        /// The program's settings (a field: the start reads it as an out argument).
        /// </summary>
        public static ToolConfig ProgramConfig;

        /// <summary>
        /// The language the texts are shown in.
        /// </summary>
        public static string CurLang { get; set; }

        /// <summary>
        /// False while an image-quality collection is running (the run clears it and sets it back
        /// when it ends): true when none runs.
        /// </summary>
        public bool ImageQualityIsStart { get; set; } = true;

        /// <summary>
        /// The image-quality panel's controls are enabled (no collection running).
        /// </summary>
        public bool IsEnableQualityEnable { get; set; } = true;

        /// <summary>
        /// The frame rate the selected controller reports.
        /// </summary>
        public double CurrentFrame { get; set; }
    }
}
