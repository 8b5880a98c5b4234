/*
 * Two static helpers for one chip model. The first rewrites fixed offsets of a parameter byte
 * array from the receiver card's constant data and scanboard info. Each 16-bit value is stored low
 * byte first, and any bits above 16 are dropped. The second reads register group 13 from the
 * shared CommonConstValue singleton. It returns three 8-byte colour buffers: two with bit 11 set,
 * then one with bit 11 cleared.
 */
using System;
using System.Collections.Generic;
using Chip_CFD635_ND_Pro.SupportFrequency2_1;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object;
using Nova.PDLayer.Plugins.ChipCommon;

namespace Chip_CFD635_ND_Pro
{
    static class ChipHelper
    {
        //替换参数
        public static void IReplacecbbData(byte[] data, ReceiverCard receiverCard)
        {
            //原始数据错误
            if (data == null || data.Length<1016)
            {

            }
            else
            {
                // The calculator is used only to get the frame switching waiting time further
                // down.
                Chip_CFD635_ND_Caculator chip_cfd = new Chip_CFD635_ND_Caculator();

                // Low byte goes first, so a TotalUnitCount of 300 (0x012C) is written as 0x2C at
                // 62 and 0x01 at 63.
                data[62] = (byte)receiverCard.ConstData.CapabilityParam.TotalUnitCount;
                data[63] = (byte)(receiverCard.ConstData.CapabilityParam.TotalUnitCount>>8);

                // Blank time is converted to whole DCLK unit cycles, rounded up. For example,
                // BlankTime 100 with DclkUnitCycle 8 gives 12.5, which rounds to 13 and is written
                // as 13, 0. The same value is written again at 93, 105, 111 and 117.
                data[64] = (byte)Math.Ceiling(1.0 * receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
                // The rounded double is cast to int first, because a double cannot be shifted.
                data[65] = (byte)((int)Math.Ceiling(1.0 * receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);

                data[66] = (byte)receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
                data[67] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);

                // ShiftUnitCount is written a second time, at offsets 76 and 77.
                data[76] = (byte)receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
                data[77] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);

                // Only a DriverDclkMode of exactly 3 counts as half. That choice selects 27 rather
                // than 25 for both bytes below, and 3 rather than 1 at offset 134.
                bool half = receiverCard.Scanboard02Info.DriverDclkMode == 3;
                byte gclkFcHalf = half ? (byte)27 : (byte)25;
                byte gclkHalf = half ? (byte)27 : (byte)25;

                data[82] = gclkFcHalf;
                data[83] = 0;
                data[84] = gclkHalf;
                data[85] = 0;

                data[91] = (byte)receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan;
                data[92] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);

                data[93] = (byte)Math.Ceiling(1.0 * receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
                data[94] = (byte)((int)Math.Ceiling(1.0 * receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);

                // The calculator computes this value from the same receiver card, and it is stored
                // low byte first.
                int frameSwitchingWaitingTime = chip_cfd.GetFrameSwitchingWaitingTime(receiverCard);
                data[95] = (byte)frameSwitchingWaitingTime;
                data[96] = (byte)(frameSwitchingWaitingTime >> 8);

                data[105] = (byte)Math.Ceiling(1.0 * receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
                data[106] = (byte)((int)Math.Ceiling(1.0 * receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);

                data[111] = (byte)Math.Ceiling(1.0 * receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
                data[112] = (byte)((int)Math.Ceiling(1.0 * receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);

                data[117] = (byte)Math.Ceiling(1.0 * receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
                data[118] = (byte)((int)Math.Ceiling(1.0 * receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);

                data[123] = 42;

                data[134] = (byte)(half ? 3 : 1);

                // The stored value is the cycle minus the phase. For example, a cycle of 8 and a
                // phase of 3 is written as 5, 0.
                data[138] = (byte)(receiverCard.ConstData.CapabilityParam.DclkUnitCycle - receiverCard.ConstData.CapabilityParam.DclkPhase);
                data[139] = (byte)((receiverCard.ConstData.CapabilityParam.DclkUnitCycle - receiverCard.ConstData.CapabilityParam.DclkPhase) >> 8);
                data[140] = 7;

                uint refNumPerVs = receiverCard.ConstData.CapabilityParam.RefNumPerVs;
                data[141] = (byte)refNumPerVs;
                data[142] = (byte)(refNumPerVs >> 8);

                // From here to the end, the bytes are fixed constants written whatever the card
                // settings are.
                data[164] = 0;
                data[165] = 0;

                data[217] = 3;
                data[218] = 0;
                data[219] = 0;
                data[220] = 0;

                data[229] = 0;
                data[230] = 36;
                data[231] = 131;
                data[232] = 192;
                data[233] = 17;
                data[234] = 0;
                data[235] = 0x80;
            }
        }


        /// <summary>
        /// The caller gets three buffers in order: set, set, cleared. Register group index 13 must
        /// exist in ChipRegisterGroups.
        /// </summary>
        public static List<byte[]> GetBadPoint()
        {
            List<byte[]> list = new List<byte[]>();

            ReceiverCardConstData chipConstData = CommonConstValue.Instance.ReceiverCardInstance.ConstData;
            RegValueGroup[] chipRegisterGroup = chipConstData.ChipRegisterGroups;
            // Reads the 15..0 field of each colour register in group 13.
            uint redColor = chipRegisterGroup[13].Red.GetBitsValue(15, 0);
            uint greenColor = chipRegisterGroup[13].Green.GetBitsValue(15, 0);
            uint blueColor = chipRegisterGroup[13].Blue.GetBitsValue(15, 0);
            // Bit 11 is forced to 1. For example, a red value of 0x0100 becomes 0x0900.
            uint value1 = redColor.SetBitsValue(11, 11, 1);
            uint value2 = greenColor.SetBitsValue(11, 11, 1);
            uint value3 = blueColor.SetBitsValue(11, 11, 1);

            // The layout is red, green and blue, each low byte first, then two zero bytes.
            byte[] bufUnit1 = new byte[]
            {
                    (byte)value1,(byte)(value1 >> 8),(byte)value2,(byte)(value2 >> 8),(byte)value3,(byte)(value3 >> 8),0,0
            };

            // The same array instance is added twice, so a change made through one entry shows in
            // both.
            list.Add(bufUnit1);
            list.Add(bufUnit1);

            // Bit 11 is cleared starting from the original register values, not from the values
            // set above.
            uint value11 = redColor.SetBitsValue(11, 11, 0);
            uint value12 = greenColor.SetBitsValue(11, 11, 0);
            uint value13 = blueColor.SetBitsValue(11, 11, 0);

            byte[] bufUnit2 = new byte[]
            {
                    (byte)value11,(byte)(value11 >> 8),(byte)value12,(byte)(value12 >> 8),(byte)value13,(byte)(value13 >> 8),0,0
            };
            list.Add(bufUnit2);

            return list;

        }
    }
}
