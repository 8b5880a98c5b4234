namespace Common.Params
{
    /// <summary>
    /// Program-wide settings and state.
    /// </summary>
    public class ConstValue
    {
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
        /// The frame rate the selected controller reports.
        /// </summary>
        public double CurrentFrame { get; set; }
    }
}
