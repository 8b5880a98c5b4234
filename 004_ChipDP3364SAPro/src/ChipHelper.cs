/*
 * Copies settings from a receiver card's constant data into two places. IReplacecbbData overwrites
 * fixed offsets of a caller-owned byte buffer in place. SetBadPointRegiser rewrites entries of the
 * card's ChipRegisterBadPoint array, mostly through WriteRegisterHelper.SetSync. Neither method
 * returns a value, so callers see results only in the mutated buffer or register array. Each
 * returns silently when its input fails a size check. The methods share no state and neither calls
 * the other.
 */
using System;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Common;
using Nova.PDLayer.Plugins.ChipCommon;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Chip_DP3364SA_Pro.SupportFrequency2_1;

namespace Chip_DP3364SA_Pro
{
    static class ChipHelper
    {
        /// <summary>
        /// Changes only the listed offsets and leaves every other byte of data as it was. Reads
        /// ChipRegisterGroups entries 1, 11 and 13, so that list needs at least 14 entries. A
        /// K_ROW_EDGE of zero clears bit 6 of byte 183, and any other value sets it.
        /// </summary>
        public static void IReplacecbbData(byte[] data, ReceiverCard receiverCard, int K_ROW_EDGE)
        {
            // A null buffer or one shorter than 1016 bytes is left untouched, with no error
            // raised.
            if (null == data || data.Length < 1016)
                return;

            // A new calculator is created on each call and then queried for the line-op unit count
            // that fills both byte pairs 93/94 and 105/106.
            Chip_DP3364SA_Caculator DP3364SA = new Chip_DP3364SA_Caculator();
            data[56] = 0x2A;//没有数据流的帧的间隔时间精度
            data[62] = (byte)receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            // Every two-byte field in this buffer stores the low byte at the lower offset and the
            // high byte at the next one.
            data[63] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);
            // The value written is the count of DclkUnitCycle units in BlankTime. For example, a
            // BlankTime of 1000 with a DclkUnitCycle of 8 gives 125, so byte 64 becomes 125 and
            // byte 65 becomes 0.
            data[64] = (byte)((receiverCard.ConstData.DecodeParamCBB.BlankTime / (long)receiverCard.ConstData.CapabilityParam.DclkUnitCycle));//黑场时间,当是没有数据流,接收卡产生黑场时间长度
            data[65] = (byte)((receiverCard.ConstData.DecodeParamCBB.BlankTime / (long)receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);
            data[76] = (byte)receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            data[77] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);
            // Only a zero in bits 15..14 of VRed selects 0x08. Each of the other three values
            // selects 0x04.
            data[84] = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[11].VRed, 15, 14) == 0 ? (byte)0x08 : (byte)0x04;//扫描行号偏移 3364：1/4扫选择0x08. 1/2 3364：0x04
            data[91] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan);
            data[92] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);
            data[93] = (byte)(DP3364SA.GetLineOpUnitNumPerScan(receiverCard));
            data[94] = (byte)((DP3364SA.GetLineOpUnitNumPerScan(receiverCard)) >> 8);
            data[105] = (byte)(DP3364SA.GetLineOpUnitNumPerScan(receiverCard));
            data[106] = (byte)((DP3364SA.GetLineOpUnitNumPerScan(receiverCard)) >> 8);

            //亚光控制
            data[111] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan);
            data[112] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);
            data[123] = 0x2A;//没有数据流的帧的间隔时间精度
            data[134] = 0x01;
            //灭灰
            data[138] = (byte)(receiverCard.ConstData.CapabilityParam.DclkUnitCycle - receiverCard.ConstData.CapabilityParam.DclkPhase);
            data[139] = (byte)((receiverCard.ConstData.CapabilityParam.DclkUnitCycle - receiverCard.ConstData.CapabilityParam.DclkPhase) >> 8);
            data[140] = 0x07;
            data[162] = 0;
            data[163] = 0;
            data[169] = 0;
            //扫描速度质量
            var tmp1 = (ushort)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[13].Red, 7, 7);
            var tmp2 = (ushort)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[1].Red, 6, 0);
            // Bit 7 of entry 13 supplies 128, bits 6..0 of entry 1 supply 0 to 127, and 1 is
            // added, so the result runs from 1 to 256. For example, a set bit with a low field of
            // 5 gives 134, which writes 134 and 0. The maximum of 256 writes 0 and 1.
            UInt16 qulaityParam = (ushort)((tmp1 * 128) + tmp2 + 1);
            data[181] = (byte)qulaityParam;
            data[182] = (byte)(qulaityParam >> 8);
            // Maps the two-bit field of VRed bits 15..14 onto code. Field 0 gives 0, field 2 gives
            // 2, and fields 1 and 3 give 1, so code always fits in bits 1..0.
            byte code = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[11].VRed, 15, 14) == 0 ? (byte)0x00 : (byte)0x01;
            code = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[11].VRed, 15, 14) == 0x02 ? (byte)0x02 : code;
            byte RData5_8_to_RData0_3 = 0x00;
            byte RClkEdgeSel = K_ROW_EDGE == 0 ? (byte)0x00 : (byte)0x01;
            byte AdjVSelectorMthd = 0x00;
            // Packs AdjVSelectorMthd into bit 7, RClkEdgeSel into bit 6, RData5_8_to_RData0_3 into
            // bits 5..4 and code into the low bits.
            data[183] = (byte)((AdjVSelectorMthd << 7) + (RClkEdgeSel << 6) + (RData5_8_to_RData0_3 << 4) + code);
            // Bit 3 is still clear after the packing, so adding 0x08 only sets that bit. For
            // example, a nonzero K_ROW_EDGE with code 2 gives 0x40 + 0x02 + 0x08 = 0x4A.
            data[183] += 0x08;
            data[218] = 20;
            data[219] = 4;
        }

        /**
         * @brief SetBadPointRegiser 配置坏点消隐响应值,应答值
         * @param receiverCard
         */
        public static void SetBadPointRegiser(ReceiverCard receiverCard)
        {
            // Requires at least 11 entries, because entries 0 through 10 are read or written
            // below.
            if (receiverCard == null || receiverCard.ConstData.ChipRegisterBadPoint == null || receiverCard.ConstData.ChipRegisterBadPoint.Length < 11)
                return;
            //配置坏点应答
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.RED, 0, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[0].Red, 7, 7, 1)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.GREEN, 0, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[0].Green, 7, 7, 1)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.BLUE, 0, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[0].Blue, 7, 7, 1)));

            //设置坏点模块屏体坏点消隐应答值
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.RED, 1, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Red, 7, 7, 0)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.GREEN, 1, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Green, 7, 7, 0)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.BLUE, 1, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Blue, 7, 7, 0)));

            // Reads bits 6..0 of entry 1 after the writes above and stores a value 2 lower in the
            // same bits. For example, 10 becomes 8.
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.RED, 1, 6, 0, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Red, 6, 0) - 2);
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.GREEN, 1, 6, 0, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Green, 6, 0) - 2);
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.BLUE, 1, 6, 0, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Blue, 6, 0) - 2);
            //配置坏点模块灭灰时间量
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.RED, 2, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[9].Red, 7, 5, 4)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.GREEN, 2, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[9].Green, 7, 5, 4)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.BLUE, 2, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[9].Blue, 7, 5, 4)));
            //配置坏点消隐色深阈值,灭灰起始阈值
            receiverCard.ConstData.ChipRegisterBadPoint[3].Red = (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[3].Red, 7, 0, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[6].Red, 7, 0) >> 2));
            receiverCard.ConstData.ChipRegisterBadPoint[3].Green = (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[3].Green, 7, 0, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[6].Green, 7, 0) >> 2));
            receiverCard.ConstData.ChipRegisterBadPoint[3].Blue = (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[3].Blue, 7, 0, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[6].Blue, 7, 0) >> 2));
            //配置消隐色深阈值
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.RED, 3, 15, 8, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[6].Red, 15, 8));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.GREEN, 3, 15, 8, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[6].Green, 15, 8));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.BLUE, 3, 15, 8, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[6].Blue, 15, 8));

            //设置灭灰使能比较有效
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.RED, 4, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[10].Red, 0, 0, 1)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.GREEN, 4, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[10].Green, 0, 0, 1)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.BLUE, 4, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[10].Blue, 0, 0, 1)));

            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.RED, 5, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[10].Red, 0, 0, 0)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.GREEN, 5, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[10].Green, 0, 0, 0)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.BLUE, 5, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[10].Blue, 0, 0, 0)));
            //配置屏体消灰始端截至
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.RED, 10, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[10].Red, 1, 1, 1)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.GREEN, 10, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[10].Green, 1, 1, 1)));
            WriteRegisterHelper.SetSync(receiverCard.ConstData.ChipRegisterBadPoint, RGBType.BLUE, 10, 15, 0, (UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[10].Blue, 1, 1, 1)));
        }
    }
}
