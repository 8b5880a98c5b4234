/*
 * Builds scan-board parameter packages for a receiver card and works out the wait and timeout
 * times that go with writing them. Set18BitV2GammaTable makes a gamma table from the card's
 * capability data. It writes a gray-depth byte to 0x02000025 and then the same table to three
 * regions. SendGrayDepth reads depth bytes through GetGrayDepth and decides which byte to write to
 * that same address. The timing helpers scale the card's width times height by fixed factors, and
 * most clamp the result. The readonly fields hold the fixed times used when no card is given.
 */
using ChipCommon.Model;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Helper;
using Common.Log;
using Common.Params;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ModuleFlash;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Common;
using Nova.SampleFrameWork.Utilities;
using Nova.SILayer.HardwareWrapper;
using ProgramInfo;
using ProtocalLibComomon;
using ScanBoardAccessor.Opration;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerNetworkLayer;
using System;
using System.Collections.Generic;
using ThirdGenProtocolLib;

namespace ScanBoardAccessor
{
    public partial class ProtocolLibV3Command : ProtocalLibComomon.IParamCommand
    {
        /// <summary>
        /// Captured once from the singleton when the object is created; SendGrayDepth sends through
        /// it, while GetGrayDepth reads through the singleton's accessor on every call.
        /// </summary>
        public IDataAccessor dataAccessor = SendScanBoardParameters.Instance.Accessor;
        public List<ThirdGenProtocolLib.PackageRequestV3> binPackAge = new List<ThirdGenProtocolLib.PackageRequestV3>();
        public bool isSaveFile = false;

        public byte[] RGBdata = new byte[4];

        private static readonly int conveyingGammaDataTime = 200;

        //获取工厂区过热时时间
        public int GetFactoryAreaOverTime(ReceiverCard card)
        {
            // Without a card there is no size to scale, so the fixed FactoryAreaOverTime (11452)
            // is returned.
            if (card == null)
            {
                return FactoryAreaOverTime;
            }
            else
            {
                float baseTime = 2300;//施工环境超时时间
                // The whole integer expression is divided before the float cast, so it truncates:
                // 128x128 gives (49152+65535)*2000/65536 = 3499.
                float gammaSolidTime = (float)(((card.VarData.Width * card.VarData.Height * 3 + 65535) * 2000) / 65536);//Gamma固化时间
                // For 128x128 this is 49152/256 = 192, times 1.5 = 288, so with the 2300 base the
                // total is 6087.
                float factoryAreaSolidTime = (float)(((card.VarData.Width * card.VarData.Height * 3) / 256) * 1.5);//工厂区固化时间
                int overTime = (int)(baseTime + gammaSolidTime + factoryAreaSolidTime);
                if (overTime < 1000)
                {
                    overTime = 1000;
                }
                // Results above 100000 are replaced by 10000.
                if (overTime > 100000)
                {
                    overTime = 10000;
                }

                return overTime;
            }
        }
        /// <summary>
        /// Fixed times in the same units as the computed ones; FactoryAreaOverTime is the null-card
        /// result of GetFactoryAreaOverTime.
        /// </summary>
        public readonly int SolidTime = 2672;//gamma固化时间
        public readonly int CalibrationSolidTime = 2412;//模组校正固化时间
        public readonly int CalibrationSolidOverTime = 13072;//校正超时时间
        public readonly int FactoryAreaTheoryTime = 4200;//工厂区理论固化时间
        public readonly int FactoryAreaOverTime = 11452;//施工过热时间

        /// <summary>
        /// 设置18BitV2灰阶表
        /// </summary>
        /// <param name="card"></param>
        /// <param name="isPublicDevice"></param>
        /// <param name="listEquipment"></param>
        /// <param name="isBroadcast"></param>
        /// <param name="clientTimeout"></param>
        /// <returns></returns>
        public ProtocalLibComomon.PackageResult Set18BitV2GammaTable(ReceiverCard card, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000)
        {

            bool IsHighValid = card.ConstData.CapabilityParam.IsHighValid;              //获取当前灰度是否高有效的标志位
            uint MaxGammaValue = card.ConstData.CapabilityParam.MaxGamma;               //向接收卡的18bit灰度表地址写入256个8bit值，最大满足多少der灰度

            int MaxGamma_Bit = (int)card.ConstData.CapabilityParam.GrayDepth;           //将灰度表的最大灰度转换位灰度深度值,11,12,13,14

            //判断传过来的最大灰度是否已经扩了4位了，若扩了就不移位
            int shiftbit = 16 - MaxGamma_Bit > 2 ? 2 : 16 - MaxGamma_Bit;//超过2位，取2位；没超过，则取16-MaxGamma_Bit
            MaxGamma_Bit = MaxGamma_Bit + 2 > 16 ? 16 : MaxGamma_Bit + 2;//存储到灰度表文件下灰阶深度的值:如果大于16，则设置为16；否则设置为MaxGamma_Bit+2

            MaxGammaValue = MaxGammaValue << shiftbit; //向左移动至正确的位置

            // The high-valid flag is passed inverted.
            var gammaCV2 = GammaOperate.Get18BitV2GammaTable(!IsHighValid, MaxGammaValue, MaxGamma_Bit, card.VarData.DisplayParam.GammaLumRatio);//生成256个8bit的灰度缩放比值表

            uint[] nGamma18V2Table = gammaCV2.GammaTable;//存放生成的灰度表
            byte[] data = new byte[nGamma18V2Table.Length * 2];
            if (nGamma18V2Table != null)
            {
                for (int i = 0; i < nGamma18V2Table.Length; i++)
                {
                    // Each table entry is packed as two bytes, low byte first.
                    data[i * 2] = (byte)(nGamma18V2Table[i] & 0xFF);
                    data[i * 2 + 1] = (byte)((nGamma18V2Table[i] >> 8) & 0xFF);
                }
            }

            // The depth byte goes first, to the same 0x02000025 address SendGrayDepth writes.
            PackageRequestV3 packageBrlv = GetPackage(new byte[] { (byte)(MaxGamma_Bit) }, 0x02000025, 0, 0, 0, 0);
            SendPackage(packageBrlv, true, listEquipment, isBroadcast, 2000);

            // The same byte buffer is sent to three regions 0x200 apart; a table of 256 entries
            // fills each 512-byte region exactly.
            PackageRequestV3 packageRed = GetPackage(data, 0x05000000 + 0x00000000, 0, 0, 0, 0);
            SendPackage(packageRed, true, listEquipment, isBroadcast, 2000);

            PackageRequestV3 packageGreen = GetPackage(data, 0x05000000 + 0x00000200, 0, 0, 0, 0);
            SendPackage(packageGreen, true, listEquipment, isBroadcast, 2000);

            PackageRequestV3 packageBlue = GetPackage(data, 0x05000000 + 0x00000400, 0, 0, 0, 0);
            SendPackage(packageBlue, true, listEquipment, isBroadcast, 2000);
            // No SendPackage result is checked, so success is reported once all four sends have
            // been issued.
            return ProtocalLibComomon.PackageResult.RETURN_SUCCESS;
        }

        /// <summary>
        /// Returns false and null on any failed read; on success it returns two bytes. With
        /// isSendScanCBBParam set, these are the byte at 0x02000A22 followed by the byte at
        /// 0x02000A00; otherwise they are the two bytes read from 0x020001D8.
        /// </summary>
        private Tuple<bool, byte[]> GetGrayDepth(bool isSendScanCBBParam)
        {
            if (isSendScanCBBParam)
            {
                var packageBrlvRead = new PackageRequestV3();
                packageBrlvRead.Length = 1;//读取1个字节
                packageBrlvRead.ScanboardAddr = 0x02000A22;
                var brlvResult = SendScanBoardParameters.Instance.Accessor.ReadData(packageBrlvRead, true, null, 30000);

                // A null Data makes Data?.Length null, which is unequal to the requested length,
                // so a missing payload fails the same way as a bad state.
                if (brlvResult.State != ProtocalLibComomon.PackageResult.RETURN_SUCCESS || brlvResult.Data?.Length != packageBrlvRead.Length)
                {
                    return new Tuple<bool, byte[]>(false, null);
                }

                var curBrlv = brlvResult.Data[0];

                // The same request object is reused for the second read, so its address must be
                // reset before the call.
                packageBrlvRead.Length = 1;//读取1个字节
                packageBrlvRead.ScanboardAddr = 0x02000A00;
                brlvResult = SendScanBoardParameters.Instance.Accessor.ReadData(packageBrlvRead, true, null, 30000);

                if (brlvResult.State != ProtocalLibComomon.PackageResult.RETURN_SUCCESS || brlvResult.Data?.Length != packageBrlvRead.Length)
                {
                    return new Tuple<bool, byte[]>(false, null);
                }

                var jumpType = brlvResult.Data[0];
                return new Tuple<bool, byte[]>(true, new byte[]{ curBrlv,jumpType});
            }
            else
            {
                // A single two-byte read here replaces the two one-byte reads of the other branch.
                var packageBrlvRead = new PackageRequestV3();
                packageBrlvRead.Length = 2;//读取2个字节
                packageBrlvRead.ScanboardAddr = 0x020001D8;
                var brlvResult = SendScanBoardParameters.Instance.Accessor.ReadData(packageBrlvRead, true, null, 30000);

                if (brlvResult.State != ProtocalLibComomon.PackageResult.RETURN_SUCCESS || brlvResult.Data?.Length != packageBrlvRead.Length)
                {
                    return new Tuple<bool, byte[]>(false, null);
                }
                return new Tuple<bool, byte[]>(true, brlvResult.Data);
            }
        }

        private void SendGrayDepth(bool isSendScanCBBParam, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // If reading fails, nothing is written.
            var result = GetGrayDepth(isSendScanCBBParam);
            if (!result.Item1)
            {
                return;
            }

            //是否支持ChipXBitMSData
            var chipXbitData = NormalSingleton<Nova.DMLayer.Object.ChipManager.ChipManager>.Instance.GetChipXBitData((Nova.DMLayer.Common.ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
            //原始采集还原点，原始16bit 默认走灰度跳转,则直接发送采集还原点
            byte br = (byte)(result.Item2[1] & 0x7F);
            // On the 18-bit V2 path the low 7 bits of the second byte are raised by 2 and capped
            // at 16, as in Set18BitV2GammaTable: 12 becomes 14 and 15 becomes 16.
            if (chipXbitData != null && ON_OFF_State.Instance.Bit18Switch && ConstFunctionList.Instance.IsSupport18BitV2)
            {
                dataAccessor.SendData(GetPackage(new byte[] { (byte)(br + 2 > 16 ? 16 : br + 2) }, 0x02000025, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000, false);
            }
            else  //不支持TMS，不需要考虑XbitEn
            {
                if (ON_OFF_State.Instance.IsXbitEN) //是否开启XBit硬件移位
                {
                    // With a 24-bit link the low 7 bits of the first byte are sent; otherwise a
                    // fixed 18 is sent.
                    bool isVideo24 = ImageEngineHelper.Is24bitLink(null);
                    //如果是采用24bit视频协议（调色板数据24bit）,发送原始采集还原点
                    //如果不是，发送&作色作片源无关18BIT还原点
                    dataAccessor.SendData(GetPackage(new byte[] { isVideo24 ? (byte)(result.Item2[0] & 0x7F) : (byte)18 }, 0x02000025, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000, false);
                }
                else   //单改BIT
                {
                    // Without hardware shifting, the masked second byte is sent unchanged.
                    dataAccessor.SendData(GetPackage(new byte[] { br }, 0x02000025, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000, false);
                }
            }
        }
        /// <summary>
        /// 获取动态写时间
        /// </summary>
        public int GetDynamicSolidTime(ReceiverCard card, int timeA = 4, int timeb = 256, double timeC = 1.5)
        {
            // The integer divisions happen before scaling, and a timeb of 0 throws. With the
            // defaults, 256x256 gives 262144/65535 = 4, times 380 = 1520, plus 1024 times 1.5 =
            // 1536, so 3056. 128x128 gives 764, which is raised to 1000.
            int t1 = (int)((card.VarData.Width * card.VarData.Height * timeA / 65535) * 380 + (card.VarData.Width * card.VarData.Height * timeA / timeb) * timeC);
            if (t1 < 1000)
            {
                t1 = 1000;
            }
            if (t1 > 100000)
            {
                t1 = 10000;
            }
            return t1;
        }

        //获取生成Gamma的时间（毫秒）
        public int GetCalibrationCorrectTime(ReceiverCard card)
        {
            try
            {
                // Without a card the fixed 10000 is returned.
                if (card == null)
                {
                    return 10000;
                }
                // Here the cast applies to the sum, so the scaling is done in floating point:
                // 256x256 gives 327679*380/65536, about 1899.99.
                float solidTime = (float)(card.VarData.Width * card.VarData.Height * 4 + 65535) * 380 / 65536;//固化时间
                // Unlike the line above, the division by 256 is integer division before the cast:
                // 256x256 gives 1024 times 0.5 = 512, and the total 2411.99 truncates to 2411.
                float overTime = (float)((card.VarData.Width * card.VarData.Height * 4) / 256) * 0.5f;//过热时间
                int sleepTime = (int)(solidTime + overTime);
                if (sleepTime < 1000)
                {
                    sleepTime = 1000;
                }
                // Results above 120000 are replaced by 10000.
                if (sleepTime > 120000)
                {
                    sleepTime = 10000;
                }
                return sleepTime;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the fixed 10000 is returned.
                LogHelper.WriteLog(new MsgInfo() { Content = "获取固化时间异常" + ex.Message });
                return 10000;
            }
        }

        public int GetCalibrationCorrectOverTime(ReceiverCard card)
        {
            if (card == null)
            {
                return 64000;
            }
            // Rounds up to whole 65536 blocks of width times height times 16, at 2000 each, with
            // no clamp: 100x100 gives 160000/65536 = 2.44, rounded up to 3, so 6000.
            return (int)Math.Ceiling((double)card.VarData.Width * card.VarData.Height * 16 / 65536) * 2000;
        }

        public int GetSleepOrPollingTime(ReceiverCard card, uint maxWidth, uint maxHeight, int mul1, int plus1, int ex1, double delay1, int mul2 = 0, int plus2 = 0, int ex2 = 1, double delay2 = 0)
        {
            try
            {
                uint width = 0;
                uint height = 0;
                // The max sizes are used only when there is no card and both are nonzero. A null
                // card with a zero max throws here, and the catch below returns 10000.
                if (card == null && maxWidth != 0 && maxHeight != 0)
                {
                    width = maxWidth;
                    height = maxHeight;
                }
                else
                {
                    width = card.VarData.Width;
                    height = card.VarData.Height;
                }
                // The integer sum is divided as a double. For 128x128 with mul1 4, plus1 65535,
                // ex1 65536 and delay1 380, this is 131071/65536*380, about 759.99, giving 759.
                // With the defaults, time2 is 0, and the result is not clamped.
                double time1 = (double)(width * height * mul1 + plus1) / ex1 * delay1;
                double time2 = (double)(width * height * mul2 + plus2) / ex2 * delay2;
                int usleepTime = (int)(time1 + time2);
                return usleepTime;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Content = "获取固化时间异常" + ex.Message });
                return 10000;
            }
        }

        /// <summary>
        /// Twelve keys, each mapped to an offset 0x2800 above the previous one in ascending order,
        /// from 24 at 0 to 240 at 0x1B800; no other key has an entry.
        /// </summary>
        protected Dictionary<int, uint> FrequencyAddressOffsetMapping = new Dictionary<int, uint>
        {
            {24,0},
            {25,0x2800},
            {30,0x5000},
            {48,0x7800},
            {50,0xA000},
            {60,0xC800},
            {72,0xF000},
            {75,0x11800},
            {100,0x14000},
            {120,0x16800},
            {144,0x19000},
            {240,0x1B800}
        };
    }
}
