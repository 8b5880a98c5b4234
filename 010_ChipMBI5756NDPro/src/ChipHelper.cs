/*
 * Fills a chip-configuration byte buffer and builds register packets from receiver-card data, with
 * small conversion helpers. Two read-only maps turn gclk numbers into sub-field counts and back,
 * with fixed fallbacks. IReplacecbbData writes constants, card values and calculator results into
 * fixed offsets of a buffer the caller owns. GetBadPoint reads register groups from the shared
 * receiver-card instance and returns eight 8-byte packets in a fixed order.
 */
using Nova.DMLayer.Object.ScanBoard;
using System;
using System.Collections.Generic;

namespace Chip_MBI5756_ND_Pro
{
    internal static class ChipHelper
    {
        private const byte DEFAULT_SUBFIELD = 6;
        private const byte DEFAULT_GCLKNUM = 0;
        private const int MAX_GRAY_SCALE = 16;
        private const int CBB_USEFUL_DATA_LENGTH = 1016;

        /// <summary>
        /// Keys not in this map fall back to DEFAULT_SUBFIELD. SubFieldToGclkNumMap below falls
        /// back to DEFAULT_GCLKNUM.
        /// </summary>
        private static readonly Dictionary<byte, byte> GclkNumToSubFieldMap = new Dictionary<byte, byte>
        {
            {127, 1},
            {64, 2},
            {32, 3},
            {16, 4},
            {8, 5}
        };

        private static readonly Dictionary<byte, byte> SubFieldToGclkNumMap = new Dictionary<byte, byte>
        {
            {2, 127},
            {4, 64},
            {8, 32},
            {16, 16},
            {32, 8}
        };

        /// <summary>
        /// For example, 64 gives 2, and an unlisted value such as 100 gives 6.
        /// </summary>
        public static byte GetSubFieldByGclkNum(byte gclkNum)
        {
            byte subField;
            return GclkNumToSubFieldMap.TryGetValue(gclkNum, out subField) ? subField : DEFAULT_SUBFIELD;
        }

        /// <summary>
        /// For example, 16 gives 16, and an unlisted value such as 5 gives 0.
        /// </summary>
        public static byte GetGclkNumBySubField(byte subField)
        {
            byte gclkNum;
            return SubFieldToGclkNumMap.TryGetValue(subField, out gclkNum) ? gclkNum : DEFAULT_GCLKNUM;
        }

        #region Analysis Methods

        /// <summary>
        /// Register value 3 maps to 4. Any other value passes through unchanged, so 2 gives 2.
        /// </summary>
        public static byte RegValueToGclkFreqN(byte regVal)
        {
            if (regVal == 3)  return 4;
            return regVal;
        }

        /// <summary>
        /// Only the two lowest bits are used: v = 2 gives v1 = 1 and v2 = 0, and v = 7 gives v1 = 1
        /// and v2 = 1.
        /// </summary>
        public static void Set1bitValueForReg(int v, out int v1, out int v2)
        {
            v1 = (v & 0x02) >> 1;
            v2 = v & 0x01;
        }

        /// <summary>
        /// No clamping is done: grayScale 10 gives 6, and 20 gives -4.
        /// </summary>
        public static int grayScaleToRegValue(int grayScale)
        {
            int regValue = MAX_GRAY_SCALE - grayScale;
            return regValue;
        }

        /// <summary>
        /// Only v2 is masked to one bit. v1 is shifted whole, so (1, 1) gives 3 and (2, 0) gives 4.
        /// </summary>
        public static uint Get1bitValueForReg(uint v1, uint v2)
        {
            return (uint)(((v1) << 1) | (v2 & 0x01));
        }

        //CBB数据替换，方案切换
        public static void IReplacecbbData(byte[] data, ReceiverCard receiverCard)
        {
            // The method returns without writing anything if the buffer is null, shorter than 1016
            // bytes, or the card is null.
            if (data == null || data.Length < CBB_USEFUL_DATA_LENGTH || receiverCard == null)
            {
                return;
            }
            SupportFrequency2_1.Chip_MBI5756_ND_Caculator chip_70014_14_Calculator = new SupportFrequency2_1.Chip_MBI5756_ND_Caculator();
            // The calculator is set up with the card and 60f before any of its values are read
            // below.
            chip_70014_14_Calculator.SetPreNumer(receiverCard, 60f);

            data[56] = 0x10;

            data[57] = 0x00;
            data[58] = 0xF4;
            data[59] = 0x01;

            // Each trailing number equals the index minus 54. For example, data[60] is marked 6.
            data[60] = 0xA0; //6
            data[61] = 0x0F; //7

            // 16-bit values are stored low byte first. A ShiftUnitCount of 300 (0x012C) writes
            // 0x2C here and 0x01 next.
            data[62] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount); //8
            data[63] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8); //9

            data[64] = (byte)receiverCard.ConstData.DecodeParamCBB.BlankTime;//10
            data[65] = (byte)(receiverCard.ConstData.DecodeParamCBB.BlankTime >> 8);//11

            data[66] = 0x40; //12
            data[67] = 0x00; //13

            // The same values are written a second time at other offsets: ShiftUnitCount here,
            // TotalGclkUintCountPerScan at 111, and the line-op count at 105.
            data[76] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount); //22
            data[77] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8); //23

            data[82] = 0x3F; //28
            data[83] = 0x00; //29
            data[84] = 0x3F; //30

            data[91] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan);//37
            data[92] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);//38

            // GetLineOpUnitNumPerScan is called once for each byte, so the low and high bytes come
            // from separate calls.
            data[93] = (byte)(chip_70014_14_Calculator.GetLineOpUnitNumPerScan(receiverCard)); //39
            data[94] = (byte)(chip_70014_14_Calculator.GetLineOpUnitNumPerScan(receiverCard) >> 8); //40

            data[95] = (byte)(chip_70014_14_Calculator.GetNwaitTime(null)); //41
            data[96] = (byte)(chip_70014_14_Calculator.GetNwaitTime(null) >> 8); //42

            data[105] = (byte)(chip_70014_14_Calculator.GetLineOpUnitNumPerScan(receiverCard)); //51
            data[106] = (byte)(chip_70014_14_Calculator.GetLineOpUnitNumPerScan(receiverCard) >> 8); //52

            data[111] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan); //57
            data[112] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8); //58

            data[123] = 0x10; //69

            data[134] = 0x03; //80

            data[140] = 0x07; //86
            data[141] = (byte)(receiverCard.ConstData.CapabilityParam.RefNumPerVs); //87
            data[142] = (byte)(receiverCard.ConstData.CapabilityParam.RefNumPerVs >> 8); //88

            data[161] = 0x00; //107
            data[164] = 0x01; //110
            data[165] = 0x00; //111

            //Gamma Port
            data[230] = 0x22;
            // The gamma-port bytes are written at 230 first, then at 229.
            data[229] = 0x08;
        }

        public static List<byte[]> GetBadPoint()
        {
            // The data comes from the shared global receiver card, not from a parameter.
            // ChipRegisterGroups needs at least seven entries, since indices 0 to 6 are read.
            Nova.DMLayer.Object.ScanBoard.ReceiverCardConstData receiverCardConstData = Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ConstData;
            List<byte[]> datas = new List<byte[]>();
            uint dataFactor1 = (receiverCardConstData.ChipRegisterGroups[1].Red | 1);
            uint dataFactor2 = (receiverCardConstData.ChipRegisterGroups[6].Red);
            uint data_R_BadPoint = (receiverCardConstData.ChipRegisterGroups[0].Red | 0x2000);
            // AND with 0x7FFF clears only the top bit of the 16-bit value. OR with 0x8000, used below, sets only the
            // top bit of the 16-bit value.
            uint data_gclk_leftoddline = (receiverCardConstData.ChipRegisterGroups[2].Red & 0x7fff);
            uint data_gclk_leftevenline = (receiverCardConstData.ChipRegisterGroups[3].Red & 0x7fff);
            uint data_gclk_leftoddline_allclose = (receiverCardConstData.ChipRegisterGroups[4].Red);
            // This uses the same groups 2 and 3 as the masked values above, with the top bit set
            // instead of cleared.
            uint data_gclk_rightevenline = (receiverCardConstData.ChipRegisterGroups[2].Red | 0x8000);
            uint data_gclk_rightoddline = (receiverCardConstData.ChipRegisterGroups[3].Red | 0x8000);

            // Each packet is the low 16 bits repeated three times, low byte first, then two zero
            // bytes. Red 0x1234, ORed with 1, gives 0x1235 and {0x35, 0x12, 0x35, 0x12, 0x35,
            // 0x12, 0x00, 0x00}.
            byte[] bDataFactor1 = { (byte)dataFactor1, (byte)(dataFactor1 >> 8), (byte)dataFactor1, (byte)(dataFactor1 >> 8), (byte)dataFactor1, (byte)(dataFactor1 >> 8), 0x00, 0x00 };
            byte[] bDataFactor2 = { (byte)dataFactor2, (byte)(dataFactor2 >> 8), (byte)dataFactor2, (byte)(dataFactor2 >> 8), (byte)dataFactor2, (byte)(dataFactor2 >> 8), 0x00, 0x00 };
            byte[] bData_R_BadPoint = { (byte)data_R_BadPoint, (byte)(data_R_BadPoint >> 8), (byte)data_R_BadPoint, (byte)(data_R_BadPoint >> 8), (byte)data_R_BadPoint, (byte)(data_R_BadPoint >> 8), 0x00, 0x00 };
            byte[] bData_gclk_leftoddline = { (byte)data_gclk_leftoddline, (byte)(data_gclk_leftoddline >> 8), (byte)data_gclk_leftoddline, (byte)(data_gclk_leftoddline >> 8), (byte)data_gclk_leftoddline, (byte)(data_gclk_leftoddline >> 8), 0x00, 0x00 };
            byte[] bData_gclk_leftevenline = { (byte)data_gclk_leftevenline, (byte)(data_gclk_leftevenline >> 8), (byte)data_gclk_leftevenline, (byte)(data_gclk_leftevenline >> 8), (byte)data_gclk_leftevenline, (byte)(data_gclk_leftevenline >> 8), 0x00, 0x00 };
            byte[] bData_gclk_leftoddline_allclose = { (byte)data_gclk_leftoddline_allclose, (byte)(data_gclk_leftoddline_allclose >> 8), (byte)data_gclk_leftoddline_allclose, (byte)(data_gclk_leftoddline_allclose >> 8), (byte)data_gclk_leftoddline_allclose, (byte)(data_gclk_leftoddline_allclose >> 8), 0x00, 0x00 };
            byte[] bData_gclk_rightevenline = { (byte)data_gclk_rightevenline, (byte)(data_gclk_rightevenline >> 8), (byte)data_gclk_rightevenline, (byte)(data_gclk_rightevenline >> 8), (byte)data_gclk_rightevenline, (byte)(data_gclk_rightevenline >> 8), 0x00, 0x00 };
            byte[] bData_gclk_rightoddline = { (byte)data_gclk_rightoddline, (byte)(data_gclk_rightoddline >> 8), (byte)data_gclk_rightoddline, (byte)(data_gclk_rightoddline >> 8), (byte)data_gclk_rightoddline, (byte)(data_gclk_rightoddline >> 8), 0x00, 0x00 };

            // The list order is fixed: the two factors, the red value, then the five gclk
            // variants.
            datas.Add(bDataFactor1);
            datas.Add(bDataFactor2);
            datas.Add(bData_R_BadPoint);
            datas.Add(bData_gclk_leftoddline);
            datas.Add(bData_gclk_leftevenline);
            datas.Add(bData_gclk_leftoddline_allclose);
            datas.Add(bData_gclk_rightevenline);
            datas.Add(bData_gclk_rightoddline);  

            return datas;
        }
        #endregion
    }
}
