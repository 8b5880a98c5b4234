using ProtocalLibComomon;

namespace ThirdGenProtocolLib
{
    /// <summary>
    /// A third-generation write: DataThree goes to ScanboardAddr on the receiver card.
    /// </summary>
    public class PackageRequestV3 : IPackage
    {
        /// <summary>
        /// How many bytes a read asks for.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// How long the card may take (ms), and how long to wait after that.
        /// </summary>
        public int Timeout { get; set; }

        public int AfterTimeout { get; set; }

        public int ScanBoardIndex { get; set; }

        /// <summary>
        /// How long the send took (ms), for the command log.
        /// </summary>
        public long SpendTime { get; set; }

        public byte[] DataThree { get; set; }

        public uint ScanboardAddr { get; set; }

        public int SleepTime { get; set; }
    }
}
