using System.Collections.Generic;
using ProtocalLibComomon;
using ScanBoardAccessor.Opration;

namespace ThirdGenProtocolLib.Common
{
    public static class PackageRequestV3Extensions
    {
        /// <summary>
        /// The packages as one bin page, sent with IDataAccessor.SendBinData.
        /// </summary>
        public static IPackage ToBinPackage(this List<PackageRequestV3> packages)
        {
            return new PackageRequestV3 { DataThree = new BinOperate().GetBinPage(packages), ScanboardAddr = 0 };
        }
    }
}
