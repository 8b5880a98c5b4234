/*
 * Builds the byte payloads for the CFD656A Pro chip. One method patches fixed offsets of a large
 * scan-configuration buffer with constants and with timing values taken from the receiver card's
 * capability data and register fields. The other methods turn register lists into packed bytes.
 * The register path runs from a list through ToRegValueGroup, then through the group-array
 * overload of ConvertRegistersByRgbCode, which remaps 17 input groups into 6 using the first
 * module's SerialRGBCode, then through RegValueGroupToBytes. That remapping reads the receiver
 * card from the shared CommonConstValue singleton, not from a parameter. Any failed precondition
 * yields null, and each caller passes that null on instead of producing bytes.
 */
using System;
using System.Collections.Generic;
using Common.Log;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Helper;

#pragma warning disable 1591

namespace Chip_CFD656A_Pro.Utils
{
    /// <summary>
    /// 协议包生成器
    /// </summary>
    internal static class PackageBuilder
    {
        /// <summary>
        /// Writes straight into the caller's buffer and returns nothing. Each 16-bit value goes in
        /// low byte first, so 0x01E4 becomes 0xE4 then 0x01. Offsets not written here keep whatever
        /// the caller already put there.
        /// </summary>
        public static void IReplacecbbData(byte[] data, ReceiverCard receiverCard)
        {
            // A null buffer, or one shorter than 1016 bytes, is left untouched and the method
            // returns silently, so callers get no signal that nothing was written.
            if (data == null || data.Length < 1016)
                return;

            // A fresh calculator per call, used here only for GetShiftUnitPerScan.
            SupportFrequency2_1.Chip_CFD656A_Caculator caculator = new SupportFrequency2_1.Chip_CFD656A_Caculator();

            // Fixed constants. Offsets 16, 24, 32 and 40 each start a six-byte run whose first
            // five bytes are the same and whose last byte differs.
            data[8] = 0xff;
            data[9] = 0xff;
            data[10] = 0xff;
            data[11] = 0xff;
            data[12] = 0x55;
            data[13] = 0xa6;
            data[16] = 0xf6;
            data[17] = 0x75;
            data[18] = 0xff;
            data[19] = 0x07;
            data[20] = 0x00;
            data[21] = 0x0f;
            data[24] = 0xf6;
            data[25] = 0x75;
            data[26] = 0xff;
            data[27] = 0x07;
            data[28] = 0x00;
            data[29] = 0x06;
            data[32] = 0xf6;
            data[33] = 0x75;
            data[34] = 0xff;
            data[35] = 0x07;
            data[36] = 0x00;
            data[37] = 0x08;
            data[40] = 0xf6;
            data[41] = 0x75;
            data[42] = 0xff;
            data[43] = 0x07;
            data[44] = 0x00;
            data[45] = 0xff;
            data[56] = 0x06;
            data[57] = 0x00;
            // The shift-unit count per scan is written as a 16-bit value at offsets 62-63 and
            // again at 76-77. The byte casts drop anything above 0xFFFF.
            data[62] = (byte)caculator.GetShiftUnitPerScan(receiverCard);
            data[63] = (byte)(caculator.GetShiftUnitPerScan(receiverCard) >> 8);
            data[76] = (byte)caculator.GetShiftUnitPerScan(receiverCard);
            data[77] = (byte)(caculator.GetShiftUnitPerScan(receiverCard) >> 8);
            // TotalGclkUintCountPerScan goes to offsets 91-92, also cut to its low 16 bits.
            data[91] = (byte)receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan;
            data[92] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);
            // Turns the blank time into whole DCLK units, rounding up so the wait is never shorter
            // than the blank time. For example, BlankTime 100 with DclkUnitCycle 30 gives 3.33,
            // which is stored as 4. The same value is reused at offsets 105-106.
            int changeRowWaitTime = (int)Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            data[93] = (byte)changeRowWaitTime;
            data[94] = (byte)(changeRowWaitTime >> 8);

            // The SyncDelay register field is read back from the card and reduced by 14 before
            // use, so a field value of 40 gives 26.
            int syncDelay = RegisterAddressHelper.GetReceiveCardValue(receiverCard, RegisterMapper.SyncDelay) - 14;
            int dclkMode = RegisterAddressHelper.GetReceiveCardValue(receiverCard, RegisterMapper.DriverDclkMode);

            // DCLK mode 0 keeps the delay unchanged and sets offset 134 to 1. Any other mode
            // halves the delay and sets offset 134 to 3, so the delay and this flag must stay in
            // step.
            if (dclkMode == 0)
            {               
                data[95] = (byte)syncDelay;
                data[96] = (byte)(syncDelay >> 8);
                data[134] = 1;
            }
            else
            {
                // Halving rounds up, so 26 becomes 13 and 27 becomes 14.
                syncDelay = (int)Math.Ceiling(syncDelay / 2.0);
                data[95] = (byte)syncDelay;
                data[96] = (byte)(syncDelay >> 8);
                data[134] = 3;
            }

            int n = RegisterAddressHelper.GetReceiveCardValue(receiverCard, RegisterMapper.N) + 1;
            int m = RegisterAddressHelper.GetReceiveCardValue(receiverCard, RegisterMapper.M) + 1;
            // Both multiplier fields are used plus one. N field 1 and M field 9 give n = 2 and m =
            // 10, so the line time is ceil(44 × 2 / 10) = ceil(8.8) = 9. The 44.0 literal makes
            // the division floating point; integer division would give 8 before any rounding.
            uint lineTime = (uint)Math.Ceiling(44.0 * n / m);
            data[97] = (byte)lineTime;
            data[98] = (byte)(lineTime >> 8);


            //Osc时延与ChangeRowWaitTime相等
            data[105] = (byte)changeRowWaitTime;
            data[106] = (byte)(changeRowWaitTime >> 8);
            //换行时间两倍的行时间
            data[123] = 0x06;
            //点亮周期与偶扫相同
            data[140] = 0x07;
            //二分频
            data[166] = 0x00;
            data[167] = 0x00;
            data[168] = 0x00;
            data[169] = 0x01;
            data[170] = 0x55;
            //case_on context.MAX_COL = 483=483+1 
            data[173] = 0x01;
            //mgl_on context.MAX_ROW = 483=483+1 
            data[174] = 0xe4;
            //mgl_on WriteReg(0x8140, 0x01)  ; enable GDP
            data[217] = 0x01;
            //mgl_on WriteReg(0x81F6, 0x01)  ; enable auto full bright
            data[231] = 0x01;
        }

        /// <summary>
        /// 将智能设置计算出来的寄存器列表转成协议层的扫描配置数据
        /// </summary>
        /// <param name="registers"></param>
        /// <returns></returns>
        public static RegValueGroup[] ToRegValueGroup(List<ChipCommon.Model.Register> registers)
        {
            // A null or empty list yields null, which the group-array overload then rejects with a
            // log entry.
            if (registers == null || registers.Count == 0)
            {
                return null;
            }

            // One output group per input register, in the same order, copying R, G, B and V
            // unchanged into Red, Green, Blue and VRed.
            RegValueGroup[] regGroups = new RegValueGroup[registers.Count];
            for (int i = 0; i < registers.Count; i++)
            {
                regGroups[i] = new RegValueGroup()
                {
                    Red = registers[i].R, Green = registers[i].G, Blue = registers[i].B, VRed = registers[i].V
                };
            }

            return regGroups;
        }

        /// <summary>
        /// 打包各个晶片的寄存器
        /// </summary>
        /// <param name="regGroups"></param>
        /// <returns></returns>
        public static byte[] RegValueGroupToBytes(RegValueGroup[] regGroups)
        {
            // Each group takes 8 bytes: Red, Green, Blue and VRed, each as low byte then high
            // byte, with bits above 16 dropped. Red 0x1234 becomes 0x34, 0x12. regGroups must not
            // be null, and an empty array gives an empty result.
            byte[] data = new byte[regGroups.Length * 8];
            for (int i = 0; i < regGroups.Length; i++)
            {
                data[i * 8] = (byte)(regGroups[i].Red & 0XFF);
                data[i * 8 + 1] = (byte)((regGroups[i].Red & 0XFF00) >> 8);
                data[i * 8 + 2] = (byte)(regGroups[i].Green & 0XFF);
                data[i * 8 + 3] = (byte)((regGroups[i].Green & 0XFF00) >> 8);
                data[i * 8 + 4] = (byte)(regGroups[i].Blue & 0Xff);
                data[i * 8 + 5] = (byte)((regGroups[i].Blue & 0XFF00) >> 8);
                data[i * 8 + 6] = (byte)(regGroups[i].VRed & 0XFF);
                data[i * 8 + 7] = (byte)((regGroups[i].VRed & 0XFF00) >> 8);
            }

            return data;
        }

        /// <summary>
        /// 得到智能设置的非接收卡寄存器的数据
        /// </summary>
        /// <param name="registers"></param>
        /// <returns></returns>
        public static byte[] ConvertRegistersByRgbCode(List<ChipCommon.Model.Register> registers)
        {
            //将智能设置的对象转为我们生成协议的对象RegValueGroup
            RegValueGroup[] reg = ToRegValueGroup(registers);
            // A null from ToRegValueGroup is passed straight in, and the overload then logs and
            // returns null. So a null or empty list ends as null, while 17 registers with a valid
            // RGB code end as 6 groups, which is 48 bytes.
            RegValueGroup[] regGroups = ConvertRegistersByRgbCode(reg);
            //对协议里的regValueGroup转2进制并且返回
            return regGroups == null ? null : RegValueGroupToBytes(regGroups);
        }

        /// <summary>
        /// Same pipeline as the list overload, but starting from groups that are already built. It
        /// returns 48 bytes or null.
        /// </summary>
        public static byte[] ConvertToBytesByRgbCode(RegValueGroup[] regGroups)
        {
            RegValueGroup[] regValues = ConvertRegistersByRgbCode(regGroups);
            return regValues == null ? null : RegValueGroupToBytes(regValues);
        }

        /// <summary>
        /// 获取该模组对应的SerialRGBCode的参数配置并转换为ReceiveCardRegisterTable，用于替换需要替换的非接收卡参数信息
        /// </summary>
        /// <param name="groups"></param>
        /// <returns></returns>
        public static RegValueGroup[] ConvertRegistersByRgbCode(RegValueGroup[] groups)
        {
            // The receiver card comes from the shared singleton, not from the caller, so whatever
            // card it holds decides the mapping.
            ReceiverCard receiverCard = CommonConstValue.Instance.ReceiverCardInstance;
            // Exactly 17 groups are required. Null or any other count is logged as an error and
            // returns null.
            if (groups == null || groups.Length != 17)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "CFD656A 寄存器组参数异常",
                    Content = $"register groups: {groups}",
                    ErrLevel = ErrLevel.ERROR
                });
                return null;
            }

            // Null-conditional access lets a missing ConstData, CabinetConstructionInfo or module
            // list fall through to null. Only the first module's code is consulted.
            byte[] rgbCode =
                receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null ||
                receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0
                    ? null
                    : receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialRGBCode;

            // The code must have exactly 4 entries, one for each two-bit field packed below.
            if (rgbCode == null || rgbCode.Length != 4)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "CFD656A 寄存器组参数异常",
                    Content = $"rgbCode: {rgbCode}",
                    ErrLevel = ErrLevel.ERROR
                });
                return null;
            }

            // Only the Red value of each input is used. The 17 inputs are read in order as the
            // three-value sets aa, ab, ba, bb and ca, followed by the two-value set cb.
            uint cfd_aa_red = groups[0].Red, cfd_aa_green = groups[1].Red, cfd_aa_blue = groups[2].Red;
            uint cfd_ab_red = groups[3].Red, cfd_ab_green = groups[4].Red, cfd_ab_blue = groups[5].Red;
            uint cfd_ba_red = groups[6].Red, cfd_ba_green = groups[7].Red, cfd_ba_blue = groups[8].Red;
            uint cfd_bb_red = groups[9].Red, cfd_bb_green = groups[10].Red, cfd_bb_blue = groups[11].Red;
            uint cfd_ca_red = groups[12].Red, cfd_ca_green = groups[13].Red, cfd_ca_blue = groups[14].Red;
            uint cfd_cb_red = groups[15].Red, cfd_cb_green = groups[16].Red;

            // The global current comes from the first group's VRed and goes only into output group
            // 0; every other output VRed is 0.
            uint cfd_global_current_red = groups[0].VRed;

            // Default layout, kept when the packed code matches no case below. Each output group
            // holds one set's values in order, and group 5 has Blue 0 because cb has only two
            // values. The switch never changes groups 0 and 1.
            RegValueGroup[] standRegGroups = new RegValueGroup[6];
            standRegGroups[0] = new RegValueGroup()
            {
                Red = cfd_aa_red,
                Green = cfd_aa_green,
                Blue = cfd_aa_blue,
                VRed = cfd_global_current_red,
            };
            standRegGroups[1] = new RegValueGroup()
            {
                Red = cfd_ab_red,
                Green = cfd_ab_green,
                Blue = cfd_ab_blue,
                VRed = 0,
            };
            standRegGroups[2] = new RegValueGroup()
            {
                Red = cfd_ba_red,
                Green = cfd_ba_green,
                Blue = cfd_ba_blue,
                VRed = 0,
            };
            standRegGroups[3] = new RegValueGroup()
            {
                Red = cfd_bb_red,
                Green = cfd_bb_green,
                Blue = cfd_bb_blue,
                VRed = 0,
            };
            standRegGroups[4] = new RegValueGroup()
            {
                Red = cfd_ca_red,
                Green = cfd_ca_green,
                Blue = cfd_ca_blue,
                VRed = 0,
            };
            standRegGroups[5] = new RegValueGroup()
            {
                Red = cfd_cb_red,
                Green = cfd_cb_green,
                Blue = 0,
                VRed = 0,
            };
            //根据vRed DataBuffer和模组的rgbCode得出rgb最终的正确结果
            int rgbCodeToValue = (rgbCode[3] << 6) | (rgbCode[2] << 4) | (rgbCode[1] << 2) | (rgbCode[0] << 0);
            // Each code entry fills two bits, with the lowest index in the lowest bits. So {0, 2,
            // 1, 3} gives 0 | 8 | 16 | 192 = 216, and {1, 0, 2, 3} gives 1 | 0 | 32 | 192 = 225 =
            // 0xE1.
            switch (rgbCodeToValue)
            {
                // For 216, group 2 matches the default layout, and groups 3 to 5 swap Red and
                // Green within their own set.
                case (216):
                    standRegGroups[2] = new RegValueGroup()
                    {
                        Red = cfd_ba_red,
                        Green = cfd_ba_green,
                        Blue = cfd_ba_blue,
                        VRed = 0,
                    };
                    standRegGroups[3] = new RegValueGroup()
                    {
                        Red = cfd_bb_green,
                        Green = cfd_bb_red,
                        Blue = cfd_bb_blue,
                        VRed = 0,
                    };
                    standRegGroups[4] = new RegValueGroup()
                    {
                        Red = cfd_ca_green,
                        Green = cfd_ca_red,
                        Blue = cfd_ca_blue,
                        VRed = 0,
                    };
                    standRegGroups[5] = new RegValueGroup()
                    {
                        Red = cfd_cb_green,
                        Green = cfd_cb_red,
                        Blue = 0,
                        VRed = 0,
                    };
                    break;
                // 0xE1 spreads the ba to cb values across groups 2 to 5 by colour instead of set
                // by set. For example, group 3 takes ba blue, bb green and ca red.
                case 0xE1:
                    standRegGroups[2] = new RegValueGroup()
                    {
                        Red = cfd_ba_red,
                        Green = cfd_ba_green,
                        Blue = cfd_bb_red,
                        VRed = 0,
                    };
                    standRegGroups[3] = new RegValueGroup()
                    {
                        Red = cfd_ba_blue,
                        Green = cfd_bb_green,
                        Blue = cfd_ca_red,
                        VRed = 0,
                    };
                    standRegGroups[4] = new RegValueGroup()
                    {
                        Red = cfd_bb_blue,
                        Green = cfd_ca_green,
                        Blue = cfd_cb_red,
                        VRed = 0,
                    };
                    standRegGroups[5] = new RegValueGroup()
                    {
                        Red = cfd_ca_blue,
                        Green = cfd_cb_green,
                        Blue = 0,
                        VRed = 0,
                    };
                    break;
                // 0xC9 is 0xE1 with the first two slots of groups 3 to 5 swapped.
                case 0xC9:
                    standRegGroups[2] = new RegValueGroup()
                    {
                        Red = cfd_ba_red,
                        Green = cfd_ba_green,
                        Blue = cfd_bb_red,
                        VRed = 0,
                    };
                    standRegGroups[3] = new RegValueGroup()
                    {
                        Red = cfd_bb_green,
                        Green = cfd_ba_blue,
                        Blue = cfd_ca_red,
                        VRed = 0,
                    };
                    standRegGroups[4] = new RegValueGroup()
                    {
                        Red = cfd_ca_green,
                        Green = cfd_bb_blue,
                        Blue = cfd_cb_red,
                        VRed = 0,
                    };
                    standRegGroups[5] = new RegValueGroup()
                    {
                        Red = cfd_cb_green,
                        Green = cfd_ca_blue,
                        Blue = 0,
                        VRed = 0,
                    };
                    break;
                // 0xD2 follows 0xE1, but takes the green value of bb, ca and cb wherever 0xE1
                // takes red, and the red value wherever it takes green.
                case 0xD2:
                    standRegGroups[2] = new RegValueGroup()
                    {
                        Red = cfd_ba_red,
                        Green = cfd_ba_green,
                        Blue = cfd_bb_green,
                        VRed = 0,
                    };
                    standRegGroups[3] = new RegValueGroup()
                    {
                        Red = cfd_ba_blue,
                        Green = cfd_bb_red,
                        Blue = cfd_ca_green,
                        VRed = 0,
                    };
                    standRegGroups[4] = new RegValueGroup()
                    {
                        Red = cfd_bb_blue,
                        Green = cfd_ca_red,
                        Blue = cfd_cb_green,
                        VRed = 0,
                    };
                    standRegGroups[5] = new RegValueGroup()
                    {
                        Red = cfd_ca_blue,
                        Green = cfd_cb_red,
                        Blue = 0,
                        VRed = 0,
                    };
                    break;

                // 0xC6 relates to 0xD2 as 0xC9 does to 0xE1: the first two slots of groups 3 to 5
                // are swapped.
                case 0xC6:
                    standRegGroups[2] = new RegValueGroup()
                    {
                        Red = cfd_ba_red,
                        Green = cfd_ba_green,
                        Blue = cfd_bb_green,
                        VRed = 0,
                    };
                    standRegGroups[3] = new RegValueGroup()
                    {
                        Red = cfd_bb_red,
                        Green = cfd_ba_blue,
                        Blue = cfd_ca_green,
                        VRed = 0,
                    };
                    standRegGroups[4] = new RegValueGroup()
                    {
                        Red = cfd_ca_red,
                        Green = cfd_bb_blue,
                        Blue = cfd_cb_green,
                        VRed = 0,
                    };
                    standRegGroups[5] = new RegValueGroup()
                    {
                        Red = cfd_cb_red,
                        Green = cfd_ca_blue,
                        Blue = 0,
                        VRed = 0,
                    };
                    break;
            }

            // Always 6 groups, whether or not a case matched.
            return standRegGroups;
        }
    }
}
