using ProtocalLibComomon;

namespace FourthGenProtocolLib
{
    /// <summary>
    /// A fourth-generation write: DataFour goes to the area named by TagAddr, at Offset in it
    /// (-1: the area as a whole).
    /// </summary>
    public class PackageRequestV4 : IPackage
    {
        public byte[] DataFour { get; set; }

        public uint TagAddr { get; set; }

        public int Offset { get; set; }

        public int SleepTime { get; set; }

        /// <summary>
        /// How long (ms) the write may take, and the wait after it.
        /// </summary>
        public int Timeout { get; set; }

        public int AfterTimeout { get; set; }
    }
}
