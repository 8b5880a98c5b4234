using ProtocalLibComomon;

namespace ThirdGenProtocolLib
{
    /// <summary>
    /// A third-generation write: DataThree goes to ScanboardAddr on the receiver card.
    /// </summary>
    public class PackageRequestV3 : IPackage
    {
        public byte[] DataThree { get; set; }

        public uint ScanboardAddr { get; set; }

        public int SleepTime { get; set; }
    }
}
