/*
 * Fills a receiver card's parameter buffer from its capability parameters, decode parameters and
 * chip registers, and builds and sends the register set used for point correction. IReplacecbbData
 * writes little-endian fields at fixed offsets into a byte array of at least 1016 bytes. For point
 * correction, AddAddressesToRegisterGroupsBadPoint makes three copies of the chip register groups
 * and sets different bits of group 1 in each copy. Both SetBadPoint methods store that result in
 * receiverCard.ConstData.ChipRegisterBadPoint, replacing any earlier value.
 * SetBadPointRegiserAndSend then flattens the groups to 8 bytes each through GetBadPointICReg and
 * sends the joined buffer to one fixed scan board address.
 */
using Nova.PDLayer.Plugins.ChipCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using ScanBoardAccessor;
using ProtocalLibComomon;
using ThirdGenProtocolLib;
using Common.Public;

namespace Chip_CFD335B_ND_Pro
{
    /// <summary>
    /// Stateless helpers; every value read or written lives on the ReceiverCard or array passed in.
    /// </summary>
    internal static class ChipHelper
    {
        /// <summary>
        /// 参数替换
        /// </summary>
        /// <param name="data"></param>
        /// <param name="receiverCard"></param>
        public static void IReplacecbbData(byte[] data, ReceiverCard receiverCard)
        {
            // A null or short buffer is left untouched and nothing is reported; the highest index
            // written below is 231.
            if (data == null || data.Length < 1016)
                return;

            // 数据位宽
            data[62] = (byte)receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            // Two-byte fields are stored low byte first, then the value shifted right by 8. For
            // example, ShiftUnitCount 300 (0x012C) gives data[62]=0x2C and data[63]=0x01, and bits
            // above 16 are dropped.
            data[63] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);
            // The same shift unit count is written again at a second offset.
            data[76] = (byte)receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            data[77] = (byte)(receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);
            // 数据组
            data[91] = (byte)receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan;
            data[92] = (byte)(receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);
            // tb1
            data[93] = (byte)(Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime
                                 / receiverCard.ConstData.CapabilityParam.DclkUnitCycle));
            // BlankTime is divided by DclkUnitCycle in double and rounded up. For example, 100 /
            // 30 = 3.33 gives 4, so data[93]=4 and data[94]=0.
            data[94] = (byte)((int)Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime
                                 / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);

            // Reads the field at bits 11 and 10 of Red in register group 5, so ChipRegisterGroups
            // needs at least six entries; its value picks the tb6 branch below.
            byte IGBTWaveformMode = (byte)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[5].Red, 11, 10);
            // Both fields get 1 added, so the divisor on the next lines is at least 1.
            byte scandrivecurr_setg = Convert.ToByte(UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[4].Red, 7, 6) + 1);
            byte old_scandrivecurr_setg = Convert.ToByte(UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[4].Red, 5, 0) + 1);
            byte tb6;
            if (IGBTWaveformMode == 0)
            {
                // The ratio is scaled by 40 and rounded up. For example, setg 2 and old 4 give
                // 2/4*40 = 20.
                tb6 = (byte)Math.Ceiling((scandrivecurr_setg / (double)old_scandrivecurr_setg) * 40);//有线
            }
            else if (IGBTWaveformMode == 1)
            {
                // Ceiling of a whole constant leaves it unchanged, so this mode and the next use
                // fixed values.
                tb6 = (byte)Math.Ceiling(20d);//无线
            }
            else
            {
                tb6 = (byte)Math.Ceiling(10d);//无线:降功耗
            }
            data[95] = (byte)tb6;
            // tb6 is a byte, so shifting it right by 8 always yields 0 and the high byte is always
            // zero.
            data[96] = (byte)(tb6 >> 8);
            //扫描切换延时
            data[105] = (byte)(Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime
                                 / receiverCard.ConstData.CapabilityParam.DclkUnitCycle));
            // The same rounded-up BlankTime/DclkUnitCycle value as tb1 is repeated at offsets 105,
            // 111 and 117.
            data[106] = (byte)((int)Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime
                                 / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);
            // 刷新率改变
            data[111] = (byte)(Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime
                                 / receiverCard.ConstData.CapabilityParam.DclkUnitCycle));
            data[112] = (byte)((int)Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime
                                 / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);
            // 灰度改变
            data[117] = (byte)(Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime
                                 / receiverCard.ConstData.CapabilityParam.DclkUnitCycle));
            data[118] = (byte)((int)Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime
                                 / receiverCard.ConstData.CapabilityParam.DclkUnitCycle) >> 8);
            // 单位消影时间
            data[123] = 6;
            // 扫描切换模式
            data[134] = 1;
            // vsync距离dclk的距离
            data[138] = (byte)(receiverCard.ConstData.CapabilityParam.DclkUnitCycle - receiverCard.ConstData.CapabilityParam.DclkPhase);
            // Subtraction binds tighter than >>, so the whole difference is shifted. For example,
            // cycle 10 and phase 3 give data[138]=7 and data[139]=0.
            data[139] = (byte)(receiverCard.ConstData.CapabilityParam.DclkUnitCycle - receiverCard.ConstData.CapabilityParam.DclkPhase >> 8);
            // vsync和gclk之间的距离
            data[140] = 7;
            //虚拟分辨率         
            data[162] = 0;
            data[163] = 0;
            //消隐时间
            data[169] = 1;
            data[170] = 0x55;
            //点校正
            data[183] = 0;
            //屏参启动延时
            data[217] = 3;
            //扫描板电流
            data[231] = 0x92;
        }
        #region 点校正
        /// <summary>
        /// 获取IC寄存器组的字节数组，通过索引
        /// </summary>
        /// <param name="index"></param>
        /// <param name="RegisterList"></param>
        /// <returns></returns>
        private static byte[] GetICRegGroupBytes(int index, RegValueGroup[] RegisterList)
        {
            // Each group becomes 8 bytes: the low 16 bits of Red, Green, Blue and VRed, each low
            // byte first; higher bits are dropped.
            const byte lengthPerRegister = 8;
            byte[] result = new byte[lengthPerRegister];
            result[0] = (byte)RegisterList[index].Red;
            result[1] = (byte)(RegisterList[index].Red >> 8);
            result[2] = (byte)RegisterList[index].Green;
            result[3] = (byte)(RegisterList[index].Green >> 8);
            result[4] = (byte)RegisterList[index].Blue;
            result[5] = (byte)(RegisterList[index].Blue >> 8);
            result[6] = (byte)RegisterList[index].VRed;
            result[7] = (byte)(RegisterList[index].VRed >> 8);
            return result;
        }
        /// <summary>
        /// Produces one 8-byte array per group, in input order; an empty input gives an empty list.
        /// </summary>
        public static List<byte[]> GetBadPointICReg(RegValueGroup[] RegisterList)
        {
            List<byte[]> _RegisterDataPackagesResult = new List<byte[]>();
            for (int j = 0; j < RegisterList.Length; j++)
            {
                byte[] arrayRegisterValue = ChipHelper.GetICRegGroupBytes(j, RegisterList);
                // Each list entry is its own array holding the eight bytes of that group.
                byte[] temp = new byte[] { arrayRegisterValue[0], arrayRegisterValue[1], arrayRegisterValue[2], arrayRegisterValue[3],
                    arrayRegisterValue[4], arrayRegisterValue[5], arrayRegisterValue[6], arrayRegisterValue[7] };
                _RegisterDataPackagesResult.Add(temp);


            }
            return _RegisterDataPackagesResult;
        }


        /// <summary>
        /// 点校正用
        /// </summary>
        /// <param name="regValueGroups"></param>
        /// <returns></returns>
        public static RegValueGroup[] AddAddressesToRegisterGroupsBadPoint(RegValueGroup[] regValueGroups)
        {
            // The output is three blocks of the input's length. With n groups, block k holds
            // copies at indices k*n to k*n+n-1; for n=4, group 1 sits at 1, 5 and 9.
            RegValueGroup[] regValueGroupsNew = new RegValueGroup[regValueGroups.Length * 3];

            //在此处单独处理地址问题
            for (int i = 0; i < regValueGroups.Length; i++)
            {
                // All bit edits below go to these Clone() results, not to the entries of
                // regValueGroups.
                regValueGroupsNew[i] = regValueGroups[i].Clone();
                regValueGroupsNew[i + regValueGroups.Length] = regValueGroups[i].Clone();
                regValueGroupsNew[i + regValueGroups.Length * 2] = regValueGroups[i].Clone();
                //介于规范的严寒，当前几个值是底板型号，地址固定
                if (i == 1)
                {

                    // Only group index 1 is changed. In every block, bit 0x10 is set on Red, Green
                    // and Blue, while bit 0x08 is set on one colour and cleared on the other two:
                    // Red in block 0, Green in block 1, Blue in block 2. & binds tighter than |,
                    // and the 0xFFF7u mask also clears bits above 15. For example, Green 0x000F in
                    // block 0 becomes 0x17, and Red 0x0000 becomes 0x18. VRed is not touched, and
                    // with fewer than two groups the copies are unchanged.
                    regValueGroupsNew[i].Red = regValueGroupsNew[i].Red | 0x08 | 0x10;
                    regValueGroupsNew[i].Green = regValueGroupsNew[i].Green & 0xFFF7u | 0x10;
                    regValueGroupsNew[i].Blue = regValueGroupsNew[i].Blue & 0xFFF7u | 0x10;
                    regValueGroupsNew[i + regValueGroups.Length].Red = regValueGroupsNew[i + regValueGroups.Length].Red & 0xFFF7u | 0x10;
                    regValueGroupsNew[i + regValueGroups.Length].Green = regValueGroupsNew[i + regValueGroups.Length].Green | 0x08 | 0x10;
                    regValueGroupsNew[i + regValueGroups.Length].Blue = regValueGroupsNew[i + regValueGroups.Length].Blue & 0xFFF7u | 0x10;
                    regValueGroupsNew[i + regValueGroups.Length * 2].Red = regValueGroupsNew[i + regValueGroups.Length * 2].Red & 0xFFF7u | 0x10;
                    regValueGroupsNew[i + regValueGroups.Length * 2].Green = regValueGroupsNew[i + regValueGroups.Length * 2].Green & 0xFFF7u | 0x10;
                    regValueGroupsNew[i + regValueGroups.Length * 2].Blue = regValueGroupsNew[i + regValueGroups.Length * 2].Blue | 0x08 | 0x10;

                }
            }
            return regValueGroupsNew;
        }
        /// <summary>
        /// 仅点校正相加那里做地址
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static PackageResult SetBadPointRegiser(ReceiverCard receiverCard)
        {
            // result is never changed after this line, so the only failure is the null check.
            PackageResult result = PackageResult.Success;


            // On a null card or null register groups, Failed is returned and ChipRegisterBadPoint
            // keeps its old value.
            if (receiverCard == null || receiverCard.ConstData.ChipRegisterGroups == null)
            {
                return PackageResult.Failed;
            }
            // Overwrites any earlier point-correction set on the card.
            receiverCard.ConstData.ChipRegisterBadPoint = ChipHelper.AddAddressesToRegisterGroupsBadPoint(receiverCard.ConstData.ChipRegisterGroups);


            return result;
        }
        /// <summary>
        /// 发送寄存器
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static PackageResult SetBadPointRegiserAndSend(ReceiverCard receiverCard)
        {
            PackageResult result = PackageResult.Success;
            if (receiverCard == null || receiverCard.ConstData.ChipRegisterGroups == null)
            {
                return PackageResult.Failed;
            }
            // Same preparation as SetBadPointRegiser; the stored set is what gets flattened and
            // sent.
            receiverCard.ConstData.ChipRegisterBadPoint = ChipHelper.AddAddressesToRegisterGroupsBadPoint(receiverCard.ConstData.ChipRegisterGroups);


            List<byte[]> _RegisterDataPackagesResult = ChipHelper.GetBadPointICReg(receiverCard.ConstData.ChipRegisterBadPoint);
            // The total is 8 bytes × 3 × the number of chip register groups. For example, 10
            // groups give 240 bytes.
            int totalLength = _RegisterDataPackagesResult.Sum(arr => arr.Length);

            byte[] temp = new byte[totalLength];
            int offset = 0;
            foreach (var arr in _RegisterDataPackagesResult)
            {
                // Arrays are joined in list order, so the buffer follows the block order red,
                // green, blue.
                Buffer.BlockCopy(arr, 0, temp, offset, arr.Length);
                offset += arr.Length;
            }
            // The whole buffer goes in one request to a fixed scan board address, with the
            // public-device flag and a client timeout of 30000.
            PackageResult res = SendScanBoardParameters.Instance.Accessor.SendData(
                           new PackageRequestV3()
                           {
                               ScanboardAddr = 0x37204C00u,
                               DataThree = temp
                           },
                           isPublicDevice: true, clientTimeout: 30000);
            // Any result other than Success is returned to the caller, but ChipRegisterBadPoint
            // keeps the new set even when sending fails.
            if (res != PackageResult.Success)
            {
                result = res;
            }

            return result;
        }

        #endregion 点校正
    }
}
