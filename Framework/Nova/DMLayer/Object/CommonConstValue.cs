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
        /// The licence the program was started with; null until the licence loader sets it.
        /// </summary>
        public global::PDLayer.License.LicenseFile LicenseFile { get; set; }
    }
}
