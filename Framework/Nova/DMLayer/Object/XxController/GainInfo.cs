namespace Nova.DMLayer.Object.XxController
{
    /// <summary>
    /// The current gains (register levels) of red, green and blue, and whether they move together.
    /// </summary>
    public class GainInfo
    {
        public bool IsSynAdjust { get; set; }

        public int RGain { get; set; }

        public int GGain { get; set; }

        public int BGain { get; set; }

        /// <summary>
        /// The range of the gains the chip takes.
        /// </summary>
        public int MaxGain { get; set; }

        public int MinGain { get; set; }
    }

    /// <summary>
    /// A chip's default current-gain levels.
    /// </summary>
    public class DefaultGain
    {
        public int RLevel { get; set; }

        public int GLevel { get; set; }

        public int BLevel { get; set; }
    }
}
