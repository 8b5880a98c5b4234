/*
 * Builds DP6369S-Pro register data for a receiver card from the register groups in its ConstData.
 * SetBadPointRegiser clones six of those groups into ChipRegisterBadPoint and rewrites bit fields
 * in each colour channel. GetBadPoint calls it, then packs the six results into 8-byte arrays.
 * DealPowerOnICReg edits the power-on group list in place and returns a copy that leaves out index
 * 8. IReplacecbbData patches fixed offsets of a process_data buffer from the card's capability,
 * decode and register values, and no method keeps state beyond the arguments passed in.
 */
using System.Collections.Generic;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.DMLayer.Object.RegValue;
using Nova.SampleFrameWork.Utilities.PrimitiveTypeOperation;

namespace Chip_DP6369S_Pro
{
    public static class CBBParamHepler
    {
        /// <summary>
        /// 设置亮点寄放器值
        /// </summary>
        /// <param name="receiverCard">接收卡对象</param>
        public static void SetBadPointRegiser(ReceiverCard receiverCard)
        {
            // A null card or ConstData leaves ChipRegisterBadPoint as it was. Otherwise
            // ChipRegisterGroups must hold at least 11 entries, because indices up to 10 are read
            // below.
            if ((receiverCard == null) || (receiverCard.ConstData == null))
            {
                return;
            }

            // A new six-slot array replaces any earlier result on each call. Every slot is filled
            // from Clone() before any bit is edited, and slots 4 and 5 both start from group 10.
            receiverCard.ConstData.ChipRegisterBadPoint = new RegValueGroup[6];

            // 缓冲数据清零
            receiverCard.ConstData.ChipRegisterBadPoint[0] = receiverCard.ConstData.ChipRegisterGroups[0].Clone();

            // 设置亮度稳定前显示
            receiverCard.ConstData.ChipRegisterBadPoint[1] = receiverCard.ConstData.ChipRegisterGroups[1].Clone();

            // 关闭预补偿、亮点消除
            receiverCard.ConstData.ChipRegisterBadPoint[2] = receiverCard.ConstData.ChipRegisterGroups[9].Clone();

            // 点校灭点参考电流，需要设置成满电流的1/4
            receiverCard.ConstData.ChipRegisterBadPoint[3] = receiverCard.ConstData.ChipRegisterGroups[6].Clone();

            // 减亮点亮度
            receiverCard.ConstData.ChipRegisterBadPoint[4] = receiverCard.ConstData.ChipRegisterGroups[10].Clone();

            // 切换亮点处理模式
            receiverCard.ConstData.ChipRegisterBadPoint[5] = receiverCard.ConstData.ChipRegisterGroups[10].Clone();

            // 缓冲数据清零
            receiverCard.ConstData.ChipRegisterBadPoint[0].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[0].Red, 7, 7, 1);
            // Bit 7 of each channel is set to 1 and bits 6–0 keep their cloned value, so 0x12
            // becomes 0x92.
            receiverCard.ConstData.ChipRegisterBadPoint[0].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[0].Green, 7, 7, 1);
            receiverCard.ConstData.ChipRegisterBadPoint[0].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[0].Blue, 7, 7, 1);

            // 设置亮度稳定前显示
            uint red2 = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Red, 6, 0);
            // red2 and these two capture bits 6–0 before bit 7 is cleared. That field is then
            // written back lowered by 2, so 0x8A gives field 10, bit 7 cleared and a result of
            // 0x08.
            uint green2 = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Green, 6, 0);
            uint blue2 = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Blue, 6, 0);
            receiverCard.ConstData.ChipRegisterBadPoint[1].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Red, 7, 7, 0);
            receiverCard.ConstData.ChipRegisterBadPoint[1].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Green, 7, 7, 0);
            receiverCard.ConstData.ChipRegisterBadPoint[1].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Blue, 7, 7, 0);
            receiverCard.ConstData.ChipRegisterBadPoint[1].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Red, 6, 0, red2 - 2);
            receiverCard.ConstData.ChipRegisterBadPoint[1].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Green, 6, 0, green2 - 2);
            receiverCard.ConstData.ChipRegisterBadPoint[1].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[1].Blue, 6, 0, blue2 - 2);

            // 关闭预补偿、亮点消除
            receiverCard.ConstData.ChipRegisterBadPoint[2].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[2].Red, 7, 5, 4);
            // Writing 4 into the three-bit field 7–5 sets bit 7 and clears bits 6 and 5, so 0x7F
            // becomes 0x9F.
            receiverCard.ConstData.ChipRegisterBadPoint[2].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[2].Green, 7, 5, 4);
            receiverCard.ConstData.ChipRegisterBadPoint[2].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[2].Blue, 7, 5, 4);

            // 点校灭点参考电流，需要设置成满电流的1/4
            receiverCard.ConstData.ChipRegisterBadPoint[3].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[3].Red, 7, 0, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[6].Red, 7, 0) / 4);
            // The source byte is read from ChipRegisterGroups[6], not from the edited clone.
            // Integer division replaces bits 7–0 with a quarter of that byte, so 0x83 (131) gives
            // 32 (0x20).
            receiverCard.ConstData.ChipRegisterBadPoint[3].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[3].Green, 7, 0, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[6].Green, 7, 0) / 4);
            receiverCard.ConstData.ChipRegisterBadPoint[3].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[3].Blue, 7, 0, UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[6].Blue, 7, 0) / 4);

            // 减亮点亮度
            receiverCard.ConstData.ChipRegisterBadPoint[4].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[4].Red, 0, 0, 1);
            // Slots 4 and 5 start from the same group and differ only in bit 0, which this block
            // sets to 1 and the next block clears to 0.
            receiverCard.ConstData.ChipRegisterBadPoint[4].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[4].Green, 0, 0, 1);
            receiverCard.ConstData.ChipRegisterBadPoint[4].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[4].Blue, 0, 0, 1);

            // 切换亮点处理模式
            receiverCard.ConstData.ChipRegisterBadPoint[5].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[5].Red, 0, 0, 0);
            receiverCard.ConstData.ChipRegisterBadPoint[5].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[5].Green, 0, 0, 0);
            receiverCard.ConstData.ChipRegisterBadPoint[5].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterBadPoint[5].Blue, 0, 0, 0);
        }

        /// <summary>
        /// 获取亮点数据
        /// </summary>
        /// <param name="receiverCard">接收卡对象</param>
        /// <returns>亮点数据</returns>
        public static List<byte[]> GetBadPoint(ReceiverCard receiverCard)
        {
            // The bad-point groups are rebuilt first, so the packed output follows the current
            // ChipRegisterGroups rather than an earlier call.
            CBBParamHepler.SetBadPointRegiser(receiverCard);

            var regValueBadPointGroups = new List<byte[]>();
            foreach (var regValueGroup in receiverCard.ConstData.ChipRegisterBadPoint)
            {
                // Each group becomes 8 bytes: Red, Green and Blue as 16-bit values with the low
                // byte first, then two zero bytes. Bits above 15 are dropped by the byte casts, so
                // Red 0x0192 packs as 0x92, 0x01.
                regValueBadPointGroups.Add(new byte[]
                {
                    (byte)regValueGroup.Red, (byte)(regValueGroup.Red >> 8),
                    (byte)regValueGroup.Green, (byte)(regValueGroup.Green >> 8),
                    (byte)regValueGroup.Blue, (byte)(regValueGroup.Blue >> 8),
                    0,
                    0
                });
            }

            return regValueBadPointGroups;
        }

        /// <summary>
        /// 处理上电初始化寄存器
        /// </summary>
        /// <param name="regValueGroups">寄存器组</param>
        /// <returns>寄存器组</returns>
        public static RegValueGroup[] DealPowerOnICReg(RegValueGroup[] regValueGroups)
        {
            // DP6369S DP6369S_Pro：0xFA寄存器是模拟功能寄存器
            if (regValueGroups == null)
            {
                // A null input returns an empty array rather than null.
                return new RegValueGroup[0];
            }
            else
            {
                // Group 10 is changed in place on the caller's array before copying, so the change
                // reaches both that array and the returned clones. Bits 5–4 get the value 1, so
                // 0x30 becomes 0x10, and inputs of 10 groups or fewer skip this step.
                if (regValueGroups.Length > 10)
                {
                    // 0xFA寄存器加载后会自动恢复为初始值，为了保证软件与寄存器一致，设置不开关SD，不然无法打开模组
                    regValueGroups[10].Red = UIntOperation.SetBitsValue(regValueGroups[10].Red, 5, 4, 1);
                    regValueGroups[10].Green = UIntOperation.SetBitsValue(regValueGroups[10].Green, 5, 4, 1);
                    regValueGroups[10].Blue = UIntOperation.SetBitsValue(regValueGroups[10].Blue, 5, 4, 1);
                }

                // 跳过0xFB寄存器，0xFB寄存器是配置相关寄存器，加载后会自动写入默认配置，避免软件与寄存器配置不一致
                var regGroupsTem = new RegValueGroup[regValueGroups.Length];
                // i walks the source and index walks the output, so every entry after position 8
                // moves down one slot. With 12 input groups, sources 0–7 and 9–11 fill slots 0–10
                // and slot 11 stays null. Inputs of 8 or fewer groups are copied whole.
                for (int i = 0, index = 0; i < regValueGroups.Length; i++)
                {
                    if (i == 8)
                    {
                        continue;
                    }

                    if (index < regGroupsTem.Length)
                    {
                        regGroupsTem[index] = regValueGroups[i].Clone();
                        index++;
                    }
                }

                return regGroupsTem;
            }
        }

        /// <summary>
        /// 替换process_data数据里的指定参数
        /// </summary>
        /// <param name="data">process_data数据</param>
        /// <param name="receiverCard">接收卡对象</param>
        /// <param name="kRowEdge">是否行补偿，1为行线补偿，0为500HZ补偿</param>
        public static void IReplacecbbData(byte[] data, ReceiverCard receiverCard, int kRowEdge)
        {
            // 处理器畸变补偿使能
            data[56] = 0x1d;

            // 非水平消隐区长度单位个数
            data[62] = (byte)receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            // Every write goes to a fixed offset, so data must hold at least 220 bytes. 16-bit
            // values go low byte first, so ShiftUnitCount 300 (0x012C) gives 0x2C, 0x01.
            data[63] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);

            // 每一行图像的显示等待达林顿管截止时间
            data[64] = (byte)(receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            // The integer quotient truncates: BlankTime 1000 with DclkUnitCycle 6 gives 166,
            // stored as 0xA6, 0x00. The same quotient is also written at offsets 93–94 and
            // 105–106.
            data[65] = (byte)((receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);

            // 上一行图像的显示等待水平消隐区的截止时间
            data[76] = (byte)receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            data[77] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);

            // 根据预充电电压，配置上一行结束到下一行开始预充的时间，减少不必要的浪费
            data[84] = (UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[11].VRed, 15, 14) == 0) ? (byte)0x08 : (byte)0x04;

            // 一行时间单位个数 low
            data[91] = (byte)receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan;
            data[92] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);

            // 扫描等待达林顿管截止时间
            data[93] = (byte)(receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            data[94] = (byte)((receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);

            // 行开始消隐达林顿管截止时间
            data[105] = (byte)(receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            data[106] = (byte)((receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);

            // GCLK有效单位个数 low值
            data[111] = (byte)receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan;
            data[112] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);

            // 连续点亮显示模式的单个格子的点亮宽度
            data[123] = 0x1e;

            // 扫描结束等待达林顿管截止时间
            data[138] = (byte)(receiverCard.ConstData.CapabilityParam.DclkUnitCycle - receiverCard.ConstData.CapabilityParam.DclkPhase);
            data[139] = (byte)((receiverCard.ConstData.CapabilityParam.DclkUnitCycle - receiverCard.ConstData.CapabilityParam.DclkPhase) >> 8);

            // V list 一格写入的数据
            data[140] = 0x07;

            // 5D:DCLK宽度 低八位
            data[162] = 0;

            // 5D:DCLK宽度 高八位
            data[163] = 0;

            // GF:提前下发用于消隐达林顿管的数据使能
            data[169] = 1;

            // V-list次数 : 16126-31806=273
            data[178] = data[177];

            // 水平显示有效行数 = 8X + Y + 1
            byte x = (byte)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[13].Red, 7, 7);
            // x is bit 7 of group 13 Red (0 or 1) and y is bits 6–0 of group 1 Red (0–127), so
            // x*128 + y + 1 ranges from 1 to 256. For example, x 1 and y 5 give 134, stored as
            // 134, 0, and 256 is stored as 0x00, 0x01.
            byte y = (byte)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[1].Red, 6, 0);
            ushort horizontalEffectiveLine = (ushort)((x * 128) + y + 1);
            data[181] = (byte)horizontalEffectiveLine;
            data[182] = (byte)(horizontalEffectiveLine >> 8);

            byte modeCfg7E = 0;
            // Bits 15–14 of group 11 VRed also chose data[84]: 0 there gave 0x08 and any other
            // value 0x04. Here only the value 1 sets mode bits 1–0 to 1.
            if (UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[11].VRed, 15, 14) == 1)
            {
                modeCfg7E = ByteOperation.SetBitsValue(modeCfg7E, 1, 0, 1);
            }
            else
            {
                modeCfg7E = ByteOperation.SetBitsValue(modeCfg7E, 1, 0, 0);
            }

            // Bit 3 is always set, and bit 6 is set for any non-zero kRowEdge. Field 1 with
            // kRowEdge 1 gives 0x49, and field 0 with kRowEdge 0 gives 0x08.
            modeCfg7E = ByteOperation.SetBitsValue(modeCfg7E, 3, 3, 1);
            modeCfg7E = ByteOperation.SetBitsValue(modeCfg7E, 6, 6, kRowEdge == 0 ? (byte)0 : (byte)1);

            data[183] = modeCfg7E; // lb准备消隐时间

            // 齐强时间
            data[218] = (byte)20;

            // Software forced standby interval time10us
            data[219] = (byte)0X04;
        }
    }
}
