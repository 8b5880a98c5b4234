/*
 * Packs the Red register value of each of the current receiver card's register groups 1 to 17 into
 * six 8-byte rows, low byte first, and passes them to GetBadPointHelper.OnButtonSetConfig with a
 * null second argument. Each row holds three groups and two zero bytes; the last row holds two
 * groups. In group 5's high byte, bit value 2 is also set.
 */
using System.Collections.Generic;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Helper;

namespace Chip_CFD656A_Pro.Utils
{
    public static class BadPointHelper
    {
        public static void RemoveBadPoint()
        {
            var tmp = new GetBadPointHelper();
            // Row order follows group order, so row k holds groups 3k-2 to 3k.
            List<byte[]> regValue = new List<byte[]>
            {
                new[] { RedLowBit(1), RedHightBit(1), RedLowBit(2), RedHightBit(2), RedLowBit(3),RedHightBit(3), (byte)0, (byte)0 },
                new[] { RedLowBit(4), RedHightBit(4), RedLowBit(5), (byte)(RedHightBit(5)|2), RedLowBit(6),RedHightBit(6), (byte)0, (byte)0 },
                new[] { RedLowBit(7), RedHightBit(7), RedLowBit(8), RedHightBit(8), RedLowBit(9),RedHightBit(9), (byte)0, (byte)0 },
                new[] { RedLowBit(10), RedHightBit(10), RedLowBit(11), RedHightBit(11), RedLowBit(12),RedHightBit(12), (byte)0, (byte)0 },
                new[] { RedLowBit(13), RedHightBit(13), RedLowBit(14), RedHightBit(14), RedLowBit(15),RedHightBit(15), (byte)0, (byte)0 },
                new[] { RedLowBit(16), RedHightBit(16), RedLowBit(17), RedHightBit(17), (byte)0, (byte)0, (byte)0, (byte)0 }
            };
            tmp.OnButtonSetConfig(regValue, null);
        }

        /// <summary>
        /// Bits 15 to 8 of the group's Red value. Group numbers count from 1, so group 1 reads
        /// ChipRegisterGroups[0].
        /// </summary>
        private static byte RedHightBit(int groupIndex)
        {
            ReceiverCard receiverCard = CommonConstValue.Instance.ReceiverCardInstance;
            return (byte)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[groupIndex - 1].Red, 15, 8);
        }

        private static byte RedLowBit(int groupIndex)
        {
            ReceiverCard receiverCard = CommonConstValue.Instance.ReceiverCardInstance;
            return (byte)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[groupIndex - 1].Red, 7, 0);
        }
    }
}
