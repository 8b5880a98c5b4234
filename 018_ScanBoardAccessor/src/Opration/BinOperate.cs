using System;
using System.Collections.Generic;
using System.IO;
using ThirdGenProtocolLib;

namespace ScanBoardAccessor.Opration
{
    /// <summary>
    /// Packs queued writes into one bin page that the card replays in order.
    /// </summary>
    public class BinOperate
    {
        /// <summary>
        /// Each write as its address, its length and the wait after it (little-endian uint32
        /// each), then its bytes.
        /// </summary>
        public byte[] GetBinPage(List<PackageRequestV3> packages)
        {
            using (var stream = new MemoryStream())
            {
                foreach (var package in packages)
                {
                    var data = package.DataThree ?? new byte[0];
                    stream.Write(BitConverter.GetBytes(package.ScanboardAddr), 0, 4);
                    stream.Write(BitConverter.GetBytes((uint)data.Length), 0, 4);
                    stream.Write(BitConverter.GetBytes((uint)package.SleepTime), 0, 4);
                    stream.Write(data, 0, data.Length);
                }
                return stream.ToArray();
            }
        }
    }
}
