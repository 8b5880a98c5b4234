/*
 * Formats a driver-chip version as dotted text and packs register value groups into a flat byte
 * array, eight bytes per group, for code that handles raw register data.
 */
using System;
using Nova.DMLayer.Object;
using System.Windows.Controls;

namespace ChipCommon.Helper
{
    public static class ChipVersionHelper
    {
        /// <summary>
        /// A driver-chip version as a module keeps it: "main.sub.revision".
        /// </summary>
        public static string ConverToModuleChipVersion(Nova.DMLayer.Object.ScanBoard.DirverChipVersion version)
        {
            // A null version gives null rather than a string; MainVer 1, SubVer 2, Revision 3 give
            // "1.2.3".
            return version == null ? null : string.Format("{0}.{1}.{2}", version.MainVer, version.SubVer, version.Revision);
        }

        /// <summary>
        /// The main version of a driver chip: the series variant of its code (the code names the
        /// chip, the variant its version).
        /// </summary>
        public static int GetCurrentChipMainVersionByCodeAndPro(int chipCode, byte typePro)
        {
            return typePro;
        }
    }

    public class Converters
    {
        public static byte[] RegValueGroupsToBytes(Nova.DMLayer.Object.RegValue.RegValueGroup[] chipRegGroupList)
        {
            // Null and empty input both give null, never an empty array.
            if (chipRegGroupList == null || chipRegGroupList.Length <= 0) { return null; }

            // Group i fills bytes 8*i through 8*i+7, so two groups give 16 bytes.
            byte[] brightPotList = new byte[chipRegGroupList.Length * 8];
            for (int i = 0; i < chipRegGroupList.Length; i++)
            {
                // Each value is written low byte first and only its low 16 bits are kept: Red
                // 0x1234 gives 0x34 then 0x12.
                brightPotList[8 * i + 0] = (byte)((chipRegGroupList[i].Red) & 0xFF);
                brightPotList[8 * i + 1] = (byte)((chipRegGroupList[i].Red >> 8) & 0xFF);
                brightPotList[8 * i + 2] = (byte)((chipRegGroupList[i].Green) & 0xFF);
                brightPotList[8 * i + 3] = (byte)((chipRegGroupList[i].Green >> 8) & 0xFF);
                brightPotList[8 * i + 4] = (byte)((chipRegGroupList[i].Blue) & 0xFF);
                brightPotList[8 * i + 5] = (byte)((chipRegGroupList[i].Blue >> 8) & 0xFF);
                // The fixed order is Red, Green, Blue, then VRed last.
                brightPotList[8 * i + 6] = (byte)((chipRegGroupList[i].VRed) & 0xFF);
                brightPotList[8 * i + 7] = (byte)((chipRegGroupList[i].VRed >> 8) & 0xFF);
            }

            return brightPotList;
        }

    }
}
