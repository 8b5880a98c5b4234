using System.Collections.Generic;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;

namespace ChipCommon.Helper
{
    public static class WriteRegisterHelper
    {
        /// <summary>
        /// A deep copy of the register groups (the first count of them when count is given); null
        /// for null.
        /// </summary>
        public static RegValueGroup[] CopyRegValueGroup(this RegValueGroup[] groups, int count = -1)
        {
            if (groups == null)
            {
                return null;
            }
            var copy = new RegValueGroup[count < 0 || count > groups.Length ? groups.Length : count];
            for (var i = 0; i < copy.Length; i++)
            {
                copy[i] = groups[i] == null ? null : new RegValueGroup { Red = groups[i].Red, Green = groups[i].Green, Blue = groups[i].Blue, VRed = groups[i].VRed };
            }
            return copy;
        }

        /// <summary>
        /// Bits high..low of the values rgbType names in register index of a register page.
        /// </summary>
        public static void WriteRegister(this List<Register> registers, RGBType rgbType, int index, byte high, byte low, long value)
        {
            if (registers == null || index < 0 || index >= registers.Count)
            {
                return;
            }
            var reg = registers[index];
            uint r = reg.R, g = reg.G, b = reg.B, v = reg.V;
            SetBits(rgbType, ref r, ref g, ref b, ref v, high, low, (uint)value);
            reg.R = r;
            reg.G = g;
            reg.B = b;
            reg.V = v;
        }

        /// <summary>
        /// Bits high..low of the values rgbType names in register group index of the card.
        /// </summary>
        public static void WriteReceiverRegister(this ReceiverCard card, RGBType rgbType, int index, byte high, byte low, long value)
        {
            var groups = card?.ConstData?.ChipRegisterGroups;
            if (groups == null || index < 0 || index >= groups.Length || groups[index] == null)
            {
                return;
            }
            var group = groups[index];
            uint r = group.Red, g = group.Green, b = group.Blue, v = group.VRed;
            SetBits(rgbType, ref r, ref g, ref b, ref v, high, low, (uint)value);
            group.Red = r;
            group.Green = g;
            group.Blue = b;
            group.VRed = v;
        }

        /// <summary>
        /// Register patterns (8 bytes each: red, green, blue and V, little-endian) into the groups,
        /// one pattern a group.
        /// </summary>
        public static void ConvertByteArraysToRegValueGroups(RegValueGroup[] groups, List<byte[]> patterns)
        {
            for (int i = 0; groups != null && patterns != null && i < groups.Length && i < patterns.Count; i++)
            {
                var bytes = patterns[i];
                groups[i] = new RegValueGroup
                {
                    Red = (uint)(bytes[0] | bytes[1] << 8),
                    Green = (uint)(bytes[2] | bytes[3] << 8),
                    Blue = (uint)(bytes[4] | bytes[5] << 8),
                    VRed = (uint)(bytes[6] | bytes[7] << 8),
                };
            }
        }

        private static void SetBits(RGBType rgbType, ref uint r, ref uint g, ref uint b, ref uint v, byte high, byte low, uint value)
        {
            if (rgbType == RGBType.Red || rgbType == RGBType.All)
            {
                r = r.SetBitsValue(high, low, value);
            }
            if (rgbType == RGBType.Green || rgbType == RGBType.All)
            {
                g = g.SetBitsValue(high, low, value);
            }
            if (rgbType == RGBType.Blue || rgbType == RGBType.All)
            {
                b = b.SetBitsValue(high, low, value);
            }
            if (rgbType == RGBType.V)
            {
                v = v.SetBitsValue(high, low, value);
            }
        }
    }
}
