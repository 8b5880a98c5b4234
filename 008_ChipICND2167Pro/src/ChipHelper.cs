using System;
using System.Collections.Generic;
using ChipCommon.Helper;
using Common.Params;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;

namespace Chip_ICND2167_Pro
{
    /// <summary>
    /// Fills the driver chip's part of the configuration block and builds the register data used
    /// for bad-pixel detection on a receiving card (the sibling ICND2169_ND's helper, with this
    /// chip's register layout).
    /// </summary>
    internal static class ChipHelper
    {
        /// <summary>
        /// GCLK count of a subfield count (the keys of the part-num-per-ref list: 2 gives 0x80, 16
        /// gives 0x10); 1 gives 0xff and any other value 0.
        /// </summary>
        public static byte GetGclkNumBySubField(byte subField)
        {
            switch (subField)
            {
                case 0x01: return 0xff;
                case 0x02: return 0x80;
                case 0x04: return 0x40;
                case 0x08: return 0x20;
                case 0x10: return 0x10;
                case 0x20: return 0x08;
                default: return 0;
            }
        }

        /// <summary>
        /// Writes the chip's CBB bytes; a null or short buffer, or a null card, is left untouched.
        /// </summary>
        public static void IReplacecbbData(byte[] data, ReceiverCard receiverCard)
        {
            if (data == null || data.Length < 1016 || receiverCard == null)
            {
                return;
            }
            var crd = receiverCard.ConstData.CapabilityParam;
            int lineOpUnitNum = new SupportFrequency2_1.Chip_ICND2167_Caculator().GetLineOpUnitNumPerScan(receiverCard);

            data[56] = 0;
            SetUshortValue(data, 62, (ushort)crd.ShiftUnitCount);
            SetUshortValue(data, 76, (ushort)crd.ShiftUnitCount);
            SetUshortValue(data, 91, (ushort)crd.TotalGclkUintCountPerScan);
            SetUshortValue(data, 111, (ushort)crd.TotalGclkUintCountPerScan);
            SetUshortValue(data, 93, (ushort)lineOpUnitNum);
            SetUshortValue(data, 105, (ushort)lineOpUnitNum);
            // 0x7b: normal display; bit 5 is the bad-point mode (0x21, see the bad-point block).
            data[123] = 0x01;
            data[134] = 1;
            data[140] = 7;
            data[159] = (byte)crd.DclkUnitCycle;
            data[161] = data[164] = data[166] = data[167] = data[168] = 0;
            data[169] = 1;

            if (ConstFunctionList.Instance.IsSupportScanP615)
            {
                SetUshortValue(data, 179, (ushort)(49 + 5 * crd.ShiftUnitCount + 32768));
            }
        }

        private static void SetUshortValue(byte[] data, int offset, ushort value)
        {
            data[offset] = (byte)value;
            data[offset + 1] = (byte)(value >> 8);
        }

        /// <summary>
        /// Fills the bad-point config registers and the card's first 16 bad-point groups; fewer
        /// than 16 groups leave the card untouched.
        /// </summary>
        public static void SetBadPointRegiser(ReceiverCard receiverCard)
        {
            if (receiverCard?.ConstData?.ChipRegisterBadPoint == null || receiverCard.ConstData.ChipRegisterBadPoint.Length < 16)
            {
                return;
            }
            receiverCard.Scanboard02Info.FirstConfigRegister = new short[] { 0xaa, 0xaa, 0xaa, 0x00 };
            receiverCard.Scanboard02Info.SecondConfigRegister = new short[] { 0x1aa, 0x1aa, 0x1aa, 0x00 };
            receiverCard.Scanboard02Info.FifthConfigRegister = new short[] { 0x55, 0x55, 0x55 };
            receiverCard.Scanboard02Info.SixthConfigRegister = new short[] { 0x155, 0x155, 0x155 };

            WriteRegisterHelper.ConvertByteArraysToRegValueGroups(receiverCard.ConstData.ChipRegisterBadPoint, GetBadPoint());
        }

        /// <summary>
        /// The 16 register patterns (8 bytes each) of bad-point detection, from the shared card:
        /// the error-gain groups 2, 3 and 4 (V) and the current-gain group 20 (R, G, B).
        /// </summary>
        public static List<byte[]> GetBadPoint()
        {
            var crd = Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ConstData;
            var errGain = new byte[] { LowByte(crd.ChipRegisterGroups[2].VRed), 0x1c, LowByte(crd.ChipRegisterGroups[3].VRed), 0x1c, LowByte(crd.ChipRegisterGroups[4].VRed), 0x1c, 0x00, 0x00 };
            var gain = new byte[] { LowByte(crd.ChipRegisterGroups[20].Red), 0x1c, LowByte(crd.ChipRegisterGroups[20].Green), 0x1c, LowByte(crd.ChipRegisterGroups[20].Blue), 0x1c, 0x00, 0x00 };
            return new List<byte[]>
            {
                new byte[] { 0xaa, 0x00, 0xaa, 0x00, 0xaa, 0x00, 0x00, 0x00 },
                new byte[] { 0xaa, 0x01, 0xaa, 0x01, 0xaa, 0x01, 0x00, 0x00 },
                errGain,
                new byte[] { 0x55, 0x00, 0x55, 0x00, 0x55, 0x00, 0x00, 0x00 },
                new byte[] { 0x55, 0x01, 0x55, 0x01, 0x55, 0x01, 0x00, 0x00 },

                new byte[] { 0xaa, 0x00, 0xaa, 0x00, 0xaa, 0x00, 0x00, 0x00 },
                new byte[] { 0xaa, 0x01, 0xaa, 0x01, 0xaa, 0x01, 0x00, 0x00 },
                new byte[] { 0x01, 0x16, 0x01, 0x16, 0x01, 0x16, 0x00, 0x00 },
                new byte[] { 0x55, 0x00, 0x55, 0x00, 0x55, 0x00, 0x00, 0x00 },
                new byte[] { 0x55, 0x01, 0x55, 0x01, 0x55, 0x01, 0x00, 0x00 },

                new byte[] { 0xaa, 0x00, 0xaa, 0x00, 0xaa, 0x00, 0x00, 0x00 },
                new byte[] { 0xaa, 0x01, 0xaa, 0x01, 0xaa, 0x01, 0x00, 0x00 },
                new byte[] { 0x02, 0x16, 0x02, 0x16, 0x02, 0x16, 0x00, 0x00 },
                gain,
                new byte[] { 0x55, 0x00, 0x55, 0x00, 0x55, 0x00, 0x00, 0x00 },
                new byte[] { 0x55, 0x01, 0x55, 0x01, 0x55, 0x01, 0x00, 0x00 },
            };
        }

        private static byte LowByte(uint value)
        {
            return (byte)UIntOperation.GetBitsValue(value, 7, 0);
        }
    }
}
