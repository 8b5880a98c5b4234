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
                copy[i] = groups[i]?.Clone();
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
            (reg.R, reg.G, reg.B, reg.V) = SetBits(rgbType, (reg.R, reg.G, reg.B, reg.V), high, low, (uint)value);
        }

        /// <summary>
        /// Bits high..low of the values rgbType names in register index of the page and of the
        /// card.
        /// </summary>
        public static void SaveRegister(ReceiverCard card, List<Register> registers, RGBType rgbType, int index, int high, int low, long value)
        {
            registers.WriteRegister(rgbType, index, (byte)high, (byte)low, value);
            card.WriteReceiverRegister(rgbType, index, (byte)high, (byte)low, value);
        }

        /// <summary>
        /// Bits high..low of the values rgbType names in register group index of the card.
        /// </summary>
        public static void WriteReceiverRegister(this ReceiverCard card, RGBType rgbType, int index, byte high, byte low, long value)
        {
            card?.ConstData?.ChipRegisterGroups.SetSync(rgbType, index, high, low, value);
        }

        /// <summary>
        /// Bits high..low of the values rgbType names in register group index of a group table
        /// (the card's bad-point or power-on groups).
        /// </summary>
        public static void SetSync(this RegValueGroup[] groups, RGBType rgbType, int index, int high, int low, long value)
        {
            if (groups == null || index < 0 || index >= groups.Length || groups[index] == null)
            {
                return;
            }
            var group = groups[index];
            (group.Red, group.Green, group.Blue, group.VRed) = SetBits(rgbType, (group.Red, group.Green, group.Blue, group.VRed), (byte)high, (byte)low, (uint)value);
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

        /// <summary>
        /// Red, green, blue and V with bits high..low set in those rgbType names (All: red, green
        /// and blue; RGB_Dot: those and V; RGB_G: red and green).
        /// </summary>
        private static (uint, uint, uint, uint) SetBits(RGBType rgbType, (uint R, uint G, uint B, uint V) values, byte high, byte low, uint value)
        {
            bool all = rgbType == RGBType.All || rgbType == RGBType.RGB_Dot;
            return (all || rgbType == RGBType.Red || rgbType == RGBType.RGB_G ? values.R.SetBitsValue(high, low, value) : values.R,
                all || rgbType == RGBType.Green || rgbType == RGBType.RGB_G ? values.G.SetBitsValue(high, low, value) : values.G,
                all || rgbType == RGBType.Blue ? values.B.SetBitsValue(high, low, value) : values.B,
                rgbType == RGBType.V || rgbType == RGBType.RGB_Dot ? values.V.SetBitsValue(high, low, value) : values.V);
        }
    }
}
