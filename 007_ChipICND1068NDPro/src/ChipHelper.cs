/*
 * Fills chip-specific register tables for a receiver card. It offers lookups between gclk counts
 * and subfield codes, a 1016-byte preset buffer filled in fixed, card-derived and optional P615
 * stages, a sixteen-entry bad-point table, and a point-detect buffer and register list.
 * IReplacecbbData runs its stages in order so the P615 stage can overwrite bytes the earlier
 * stages set. The bad-point table reads register values from the shared CommonConstValue receiver
 * card, while the other methods read the card they are given.
 */
using System;
using System.Collections.Generic;
using ChipCommon.Helper;
using Common.Params;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;


namespace Chip_ICND1068_ND_Pro
{
    static class ChipHelper
    {
        /// <summary>
        /// Forward lookup for GetSubFieldByGclkNum; for example, a gclk count of 32 gives subfield
        /// 3.
        /// </summary>
        private static readonly Dictionary<byte, byte> GclkNumToSubFieldMap = new Dictionary<byte, byte>
        {
            { 127, 1 },
            { 64, 2 },
            { 32, 3 },
            { 16, 4 },
            { 8, 5 },
        };

        /// <summary>
        /// Lookup for GetGclkNumBySubField, keyed by powers of two rather than by the forward map's
        /// values: subfield 2 gives 127, and subfield 32 gives 8.
        /// </summary>
        private static readonly Dictionary<byte, byte> SubFieldToGclkNumMap = new Dictionary<byte, byte>
        {
            { 2, 127 },
            { 4, 64 },
            { 8, 32 },
            { 16, 16 },
            { 32, 8 },
        };

        public static byte GetSubFieldByGclkNum(byte gclkNum)
        {
            // Any gclk count not in the map, such as 100, falls back to 6.
            return GclkNumToSubFieldMap.TryGetValue(gclkNum, out var subField) ? subField : (byte)6;
        }

        public static byte GetGclkNumBySubField(byte subField)
        {
            // An unlisted subfield, including 1 or 3, yields 0.
            return SubFieldToGclkNumMap.TryGetValue(subField, out var gclkNum) ? gclkNum : (byte)0;
        }

        public static byte RegValueToGclkFreqN(byte regVal)
        {
            // Register value 3 reads as 4; every other value, 0 included, passes through
            // unchanged.
            return regVal == 3 ? (byte)4 : regVal;
        }

        #region IReplacecbbData
        /// <summary>
        /// Minimum buffer length that both fill methods require; a null or shorter buffer, or a
        /// null card, makes them return without writing anything.
        /// </summary>
        internal const int IReplacecbbData_PreinstallsByteCount = 1016;

        public static void IReplacecbbData(byte[] data, ReceiverCard receiverCard)
        {
            if (data == null || data.Length < IReplacecbbData_PreinstallsByteCount || receiverCard == null)
            {
                return;
            }

            var calculator = new SupportFrequency2_1.Chip_ICND1068_ND_Caculator();
            // The mode is single-edge when bit 0 of register group 23's VRed is 0; this flag picks
            // several byte values in the later stages.
            bool isSingleEdge = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[23].VRed, 0, 0) == 0;
            ushort shiftUnitCount = (ushort)receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            int lineOpUnitNum = calculator.GetLineOpUnitNumPerScan(receiverCard);
            
            // Order matters: fixed blocks first, then card-derived bytes, then the P615 overrides,
            // which rewrite bytes 57, 64, 78, 82, 95, 123 and 134 set earlier.
            SetFixedDataBlocks(data);
            SetDynamicData(data, receiverCard, isSingleEdge, shiftUnitCount, lineOpUnitNum);

            if (ConstFunctionList.Instance.IsSupportScanP615)
            {
                SetP615SpecificData(data, isSingleEdge, shiftUnitCount, receiverCard);
            }

            // Byte 161 ends as 0 whichever branch ran.
            data[161] = 0;
        }

        private static void SetFixedDataBlocks(byte[] data)
        {
            data[8] = data[10] = data[12] = 170;
            data[9] = data[11] = data[13] = 0;

            data[16] = data[18] = data[20] = 170;
            data[17] = data[19] = data[21] = 1;

            data[40] = data[42] = data[44] = 85;
            data[41] = data[43] = data[45] = 0;

            data[48] = data[50] = data[52] = 85;
            data[49] = data[51] = data[53] = 1;

            data[56] = 0;
            data[57] = 34;

            data[64] = data[78] = data[82] = data[95] = 64;
            data[65] = data[79] = data[83] = data[96] = 0;

            data[123] = 34;
            data[140] = 7;

            data[161] = data[164] = data[166] = data[167] = 0;
            data[168] = 16;
            data[169] = 1;
        }

        /// <summary>
        /// Writes 16-bit quantities little-endian, each into two places, and wider values keep only
        /// their low 16 bits. For example, a shiftUnitCount of 300 (0x012C) puts 0x2C in bytes 62
        /// and 76 and 0x01 in bytes 63 and 77.
        /// </summary>
        private static void SetDynamicData(byte[] data, ReceiverCard receiverCard, bool isSingleEdge, ushort shiftUnitCount, int lineOpUnitNum)
        {
            data[62] = data[76] = (byte)shiftUnitCount;
            data[63] = data[77] = (byte)(shiftUnitCount >> 8);

            // These three bytes depend only on the edge mode; byte 134 is rewritten again under
            // P615.
            data[84] = (byte)(isSingleEdge ? 18 : 42);
            data[134] = (byte)(isSingleEdge ? 1 : 3);
            data[230] = (byte)(isSingleEdge ? 38 : 35);

            var totalGclkUintCountPerScan = (ushort) receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan;
            data[91] = data[111] = (byte)totalGclkUintCountPerScan;
            data[92] = data[112] = (byte)(totalGclkUintCountPerScan >> 8);
            data[93] = data[105] = (byte)lineOpUnitNum;
            data[94] = data[106] = (byte)(lineOpUnitNum >> 8);

            // Only the low 16 bits of RefNumPerVs are stored; DclkUnitCycle below keeps just its
            // low byte.
            uint refNumPerSv = receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            data[141] = (byte)refNumPerSv;
            data[142] = (byte)(refNumPerSv >> 8);

            data[159] = (byte)receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
        }

        private static void SetP615SpecificData(byte[] data, bool isSingleEdge, ushort shiftUnitCount, ReceiverCard receiverCard)
        {
            // The 0x8000 addend sets the top bit of the stored 16-bit word. For example, a
            // shiftUnitCount of 16 gives 114 + 80 + 32768 = 32962 (0x80C2), so byte 179 gets 0xC2
            // and byte 180 gets 0x80.
            int gamaAddressCountForLuminanceCompensation =
                114 + shiftUnitCount * 5 + 0x8000;
            data[179] = (byte) gamaAddressCountForLuminanceCompensation;
            data[180] = (byte) (gamaAddressCountForLuminanceCompensation >> 8);

            data[57] = 0;
            data[64] = data[78] = data[95] = 72;
            data[82] = (byte)(isSingleEdge ? 23 : 47);
            data[123] = 47;
            data[134] = (byte)(isSingleEdge ? 1 : 4);
            // Only the low byte of each extern time is kept.
            data[162] = (byte)(receiverCard.ConstData.CapabilityParam.OeScanExternTime & 0xFF);
            data[163] = (byte)(receiverCard.ConstData.CapabilityParam.OeRefExternTime & 0xFF);
        }

        public static void SetBadPointRegiser(ReceiverCard receiverCard)
        {
            // Needs at least 16 destination entries, one for each array that GetBadPoint returns;
            // otherwise nothing is written.
            if (receiverCard == null || receiverCard.ConstData.ChipRegisterBadPoint == null || receiverCard.ConstData.ChipRegisterBadPoint.Length < 16)
            {
                return;
            }

            WriteRegisterHelper.ConvertByteArraysToRegValueGroups(receiverCard.ConstData.ChipRegisterBadPoint, GetBadPoint());
        }

        /// <summary>
        /// Returns sixteen 8-byte entries whose list position matters. The third and fourteenth
        /// entries are built at call time: for each of three registers, the low 8 bits followed by
        /// 28, then two zero bytes. The other entries are constant.
        /// </summary>
        public static List<byte[]> GetBadPoint()
        {
            var firstBadPoint = new byte[] { 0xaa, 0x00, 0xaa, 0x00, 0xaa, 0x00, 0x00, 0x00 };
            var secondBadPoint = new byte[] { 0xaa, 0x01, 0xaa, 0x01, 0xaa, 0x01, 0x00, 0x00 };
            // Read from the shared receiver card instance, not from the card passed to
            // SetBadPointRegiser.
            var eightBadControlCfg = Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ConstData;

            var eightBadPoint = new byte[]
            {
                (byte) (UIntOperation.GetBitsValue(eightBadControlCfg.ChipRegisterGroups[2].VRed, 7, 0)), 28,
                (byte) (UIntOperation.GetBitsValue(eightBadControlCfg.ChipRegisterGroups[3].VRed, 7, 0)), 28,
                (byte) (UIntOperation.GetBitsValue(eightBadControlCfg.ChipRegisterGroups[4].VRed, 7, 0)), 28, 0x00, 0x00
            };

            var thirBadPoint = new byte[] { 0x55, 0x00, 0x55, 0x00, 0x55, 0x00, 0x00, 0x00 };
            var fifBadPoint = new byte[] { 0x55, 0x01, 0x55, 0x01, 0x55, 0x01, 0x00, 0x00 };
            var theBadPoint = new byte[] { 0xaa, 0x00, 0xaa, 0x00, 0xaa, 0x00, 0x00, 0x00 };
            var thaBadPoint = new byte[] { 0xaa, 0x01, 0xaa, 0x01, 0xaa, 0x01, 0x00, 0x00 };
            var sixeenBadPoint = new byte[] { 0x01, 0x16, 0x01, 0x16, 0x01, 0x16, 0x00, 0x00 };
            var fiveBadPoint = new byte[] { 0x55, 0x00, 0x55, 0x00, 0x55, 0x00, 0x00, 0x00 };
            var sixBadPoint = new byte[] { 0x55, 0x01, 0x55, 0x01, 0x55, 0x01, 0x00, 0x00 };
            var sevBadPoint = new byte[] { 0xaa, 0x00, 0xaa, 0x00, 0xaa, 0x00, 0x00, 0x00 };
            var eigBadPoint = new byte[] { 0xaa, 0x01, 0xaa, 0x01, 0xaa, 0x01, 0x00, 0x00 };
            var sevenBadPoint = new byte[] { 0x02, 0x16, 0x02, 0x16, 0x02, 0x16, 0x00, 0x00 };

            var ninthBadPoint = new byte[]
            {
                (byte) (UIntOperation.GetBitsValue(eightBadControlCfg.ChipRegisterGroups[17].Red, 7, 0)), 28,
                (byte) (UIntOperation.GetBitsValue(eightBadControlCfg.ChipRegisterGroups[17].Green, 7, 0)), 28,
                (byte) (UIntOperation.GetBitsValue(eightBadControlCfg.ChipRegisterGroups[17].Blue, 7, 0)), 28, 0x00, 0x00
            };

            var twentyBadPoint = new byte[] { 0x55, 0x00, 0x55, 0x00, 0x55, 0x00, 0x00, 0x00 };
            var twenteBadPoint1 = new byte[] { 0x55, 0x01, 0x55, 0x01, 0x55, 0x01, 0x00, 0x00 };

            var BadPoint = new List<byte[]>
            {
                firstBadPoint,
                secondBadPoint,
                eightBadPoint,
                thirBadPoint,
                fifBadPoint,
                theBadPoint,
                thaBadPoint,
                sixeenBadPoint,
                fiveBadPoint,
                sixBadPoint,
                sevBadPoint,
                eigBadPoint,
                sevenBadPoint,
                ninthBadPoint,
                twentyBadPoint,
                twenteBadPoint1
            };

            return BadPoint;
        }

        /// <summary>
        /// Builds 128 groups with the same value in red, green and blue. Odd indexes hold 0x7362,
        /// and even index i holds 0x7280 + i/2, so i = 0 gives 0x7280 and i = 126 gives 0x72BF.
        /// </summary>
        public static RegValueGroup[] GetPointDetectRegValueGroup()
        {
            const int PutWhiteCount = 128;
            var regValueGroups = new RegValueGroup[128];
            uint value;
            for (int i = 0; i < PutWhiteCount; i++)
            {
                if (i % 2 != 0)
                {
                    value = 0x7362;
                }
                else
                {
                    value = 0x7280 + (uint)(i / 2);
                }

                regValueGroups[i] = new RegValueGroup();
                regValueGroups[i].Red = value;
                regValueGroups[i].Green = value;
                regValueGroups[i].Blue = value;
            }

            return regValueGroups;
        }

        public static void IReplacecbbPointDetect(byte[] data, ReceiverCard receiverCard)
        {
            if (data == null || data.Length < IReplacecbbData_PreinstallsByteCount || receiverCard == null)
            {
                return;
            }

            // Bytes 8 to 55 form six 8-byte blocks, each made of four repeats of one two-byte
            // pair; bytes 56 and 57 follow.
            for (int i = 8; i < 16; i += 2)
            {
                data[i] = 0xAA;
                data[i + 1] = 0x00;
            }

            for (int i = 16; i < 24; i += 2)
            {
                data[i] = 0xAA;
                data[i + 1] = 0x01;
            }

            for (int i = 24; i < 32; i += 2)
            {
                data[i] = 0x55;
                data[i + 1] = 0x00;
            }

            for (int i = 32; i < 40; i += 2)
            {
                data[i] = 0xF1;
                data[i + 1] = 0x00;
            }

            for (int i = 40; i < 48; i += 2)
            {
                data[i] = 0xF2;
                data[i + 1] = 0x00;
            }

            for (int i = 48; i < 56; i += 2)
            {
                data[i] = 0x55;
                data[i + 1] = 0x01;
            }

            data[56] = 0xFF;
            data[57] = 0x07;

            // The scan count is doubled and narrowed to a byte, so a 16-scan module stores 32 and
            // counts above 127 wrap.
            data[123] = (byte)(GetScanCount(receiverCard) * 2);
        }

        /// <summary>
        /// Returns the first module's ScanType narrowed to a byte, or 1 when there are no module
        /// infos. It does not check receiverCard for null; IReplacecbbPointDetect checks it before
        /// calling.
        /// </summary>
        public static int GetScanCount(ReceiverCard receiverCard)
        {
            int cubeDiv = 1;
            if (receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos != null && receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length > 0)
            {
                cubeDiv = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            }
            return cubeDiv;
        }
        #endregion
    }
}
