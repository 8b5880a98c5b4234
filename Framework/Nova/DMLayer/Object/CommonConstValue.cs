using Nova.DMLayer.Object.ScanBoard;

namespace Nova.DMLayer.Object
{
    /// <summary>
    /// The program-wide state of the data layer: the receiver card being edited.
    /// </summary>
    public class CommonConstValue
    {
        /// <summary>
        /// The calibration data was read from the receiver card.
        /// </summary>
        public bool IsReadParamFromScan { get; set; }

        public static CommonConstValue Instance { get; } = new CommonConstValue();

        public ReceiverCard ReceiverCardInstance { get; set; }

        /// <summary>
        /// The timing coefficients of the card's DP chip (the host sets them with the card).
        /// </summary>
        public ArrayOfDPChipsSetting.DPChipsSetting DPChipsSetting { get; set; }

        /// <summary>
        /// Parameters are being sent to the cards (the chip pages leave their controls alone).
        /// </summary>
        public bool IsSending { get; set; }

        /// <summary>
        /// The chip parameters are being calculated (a register edit does not recalculate).
        /// </summary>
        public bool IsCaculateChipParam { get; set; }

        /// <summary>
        /// A chip register edit is sent to the cards at once.
        /// </summary>
        public bool IsDriverChipParamsSendRealTime { get; set; }

        /// <summary>
        /// The licence the program was started with; null until the licence loader sets it.
        /// </summary>
        public global::PDLayer.License.LicenseFile LicenseFile { get; set; }

        // Kept boxed (null: shown), so the state loads where WPF does not.
        private object _isShowBlueColunm;
        private object _isShowGreenColunm;

        /// <summary>
        /// Whether the host's pages show the blue and green columns (a chip of one colour hides them).
        /// </summary>
        public System.Windows.Visibility IsShowBlueColunm { get { return (System.Windows.Visibility)(_isShowBlueColunm ?? System.Windows.Visibility.Visible); } set { _isShowBlueColunm = value; } }

        public System.Windows.Visibility IsShowGreenColunm { get { return (System.Windows.Visibility)(_isShowGreenColunm ?? System.Windows.Visibility.Visible); } set { _isShowGreenColunm = value; } }
    }
}
