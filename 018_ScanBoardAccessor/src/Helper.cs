/*
 * Static helpers for receiver card work: padding byte arrays to 16-byte multiples, building a
 * 22-bit gamma table through GammaOperate, and patching fixed offsets of a card parameter buffer
 * for XM driver chips. They also turn hex strings into word-swapped byte buffers, pick the image
 * quality entry closest to 60 Hz, and compare byte arrays through the C runtime memcmp. Others
 * derive a module's scan ABCD order from its point data and ask the device whether it supports
 * scan CBB. The only shared state is keyValuePairs, which GetImageQualityList rebuilds on each
 * call. GetModuleScanABCDCodeMinIndex builds on GetModuleScanABCDCode, which also writes its
 * result back into the ModuleInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.ChipManager;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Common;
using Nova.SampleFrameWork.Utilities;
using Common.Log;
using System.Runtime.InteropServices;
using ControllerLib;
using Nova.SILayer.InternalObject;
using ScanBoardAccessor.Opration;
using Common.ImageQuality.CommonData;
using Commom.Helper;

namespace ScanBoardAccessor
{
    /// <summary>
    /// 存放客观操作函数//
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Shared static dictionary that GetImageQualityList clears and refills, so it holds only
        /// the entries from the most recent call.
        /// </summary>
        public static Dictionary<CollectModelParent, ImageEngineCollectInfo> keyValuePairs = new Dictionary<CollectModelParent, ImageEngineCollectInfo>();
        /// <summary>
        /// P/Invoke to the C runtime memcmp, used by ByteArraysEqual for the byte-wise comparison.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int memcmp(byte[] b1, byte[] b2, long count);

        /// <summary>
        /// 16byte对齐
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] GetAppend16Data(byte[] data)
        {
            // Null or empty input gives a new empty array, never null.
            if (data == null || data.Length == 0)
            {
                return new byte[0];
            }

            int lastSize = data.Length % 16;

            // When the length is already a multiple of 16, the same array instance is returned.
            if (lastSize == 0)
            {
                return data;
            }
            else
            {
                // The pad count is the number of bytes missing to the next multiple of 16; for a
                // 20-byte input the remainder is 4, so 12 zero bytes are passed to
                // ArrayUtils.Append.
                lastSize = 16 - lastSize;
                return ArrayUtils.Append(data, new byte[lastSize]);
            }
        }

        /// <summary>
        /// 获取gamma表//
        /// </summary>
        /// <param name="isLowEffective"></param>
        /// <param name="maxGammaValue"></param>
        /// <param name="grayDepth"></param>
        /// <param name="gammaValue"></param>
        /// <param name="driverChipType"></param>
        /// <returns></returns>
        public static uint[] Get22BitGammaTable(bool isLowEffective, uint maxGammaValue, int grayDepth, float gammaValue = 2.8f, int driverChipType = 107)
        {
            try
            {
                // Gamma is compared in truncated tenths, and anything outside 1.0–4.0 falls back
                // to 2.8; for example, 4.05 becomes 40 and is kept, while 0.95 becomes 9 and is
                // replaced.
                if ((int)(gammaValue * 10) < 10 || (int)(gammaValue * 10) > 40)
                {
                    gammaValue = 2.8f;
                }
                // Bit depth (22), cell scale (16) and low gray set (0.0625) are fixed; only the
                // low-effect flag, max gamma value, gray depth and gamma come from the caller.
                GammaParameter gPara = new GammaParameter();
                gPara.Bit = SourceBitDepth.Bit22;
                gPara.IsXBit = true;
                gPara.LowEffect = isLowEffective;
                gPara.MaxGammaValue = maxGammaValue;
                gPara.GrayScale = grayDepth;
                gPara.CellScale = 16;
                gPara.LowGraySet = 0.0625;
                gPara.Gamma = gammaValue;
                var items = new List<RegValueGroup>();
                // Sixteen register groups with every channel set to 0 are passed as
                // ChipRegisterGroups.
                for (int i = 0; i < 16; i++)
                {
                    items.Add(new RegValueGroup { Blue = 0, Red = 0, Green = 0, VRed = 0 });
                }
                gPara.ChipRegisterGroups = items.ToArray();

                // The integer chip type is cast straight to ModuleChipType with no range check.
                uint[] gTable = GammaOperate.GetGammaTable((ModuleChipType)driverChipType, gPara);
                Console.WriteLine("获取Gamma表，Gamma值" +  string.Join(" ", gTable));
                LogHelper.WriteLog(new MsgInfo { Content = "获取Gamma表，Gamma值" + string.Join(" ", gTable), ErrLevel = ErrLevel.Info});
                return gTable;
            }
            catch (Exception ex)
            {
                // Any exception is logged at Info level and an empty array is returned, so callers
                // see failure as length zero.
                LogHelper.WriteLog(new MsgInfo { Content = ex.ToString(), ErrLevel=ErrLevel.Info });
                return new uint[0];
            }
        }


        /// <summary>
        /// Patches the caller's buffer in place only when ChipHelper reports the cabinet's module
        /// driver chip as an XM chip; otherwise the data is left untouched. The buffer must be at
        /// least 143 bytes long, and multi-byte values are written low byte first.
        /// </summary>
        public static void ToArray(ReceiverCard scan, ref byte[] data)
        {
            if (Commom.Helper.ChipHelper.IsXMDriverChip((ModuleChipType)scan.ConstData.CabinetConstructionInfo.ModuleDriverChipType))
            {

                // Collects the cabinet data group of each module's first group, so search can find
                // how many modules share one data group.
                var size = scan.ConstData.CabinetConstructionInfo.ModuleInfos.Length;
                int[] arr = new int[size];
                for (int a = 0; a < size; a++)
                {
                    arr[a] = scan.ConstData.CabinetConstructionInfo.ModuleInfos[a].ModuleGroupInfoArr[0].DataGroupInCabinet;
                }
                // The value for offsets 50–51 is the first module's columns × rows × 3, or
                // OneChipDriverPointNum × 3 when that is positive; for example, 64×32 gives 6144
                // (0x1800), stored as 0x00 then 0x18.
                var datap = scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].PixelCols * scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].PixelRows * 3;
                if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].OneChipDriverPointNum > 0)
                { 
                    datap = scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].OneChipDriverPointNum * 3;
                }
                data[50] = (byte)datap;
                data[51] = (byte)(datap >> 8);
                //最大电流
                data[93] = (byte)scan.ConstData.CapabilityParam.MaxGamma;
                // Only the low 16 bits of MaxGamma are kept, split over offsets 93 and 94.
                data[94] = (byte)(scan.ConstData.CapabilityParam.MaxGamma >> 8);
                //当前为分割设置具有更高的优先级
                data[130] = 0;
                data[142] = 0xFF;
                // Offset 60 gets the largest number of modules sharing one data group, cut to a
                // byte.
                data[60] = (byte)search(arr);
            }
        }

        /// <summary>
        /// Returns the highest number of times any single value occurs in arr; for example,
        /// [1,1,2,1,3] returns 3, and an empty array returns 0. The list makes sure each distinct
        /// value is counted only once.
        /// </summary>
        public static int search(int[] arr)
        {
            int count = arr.Length;
            int c = 0;
            List<int> list = new List<int>();

            for (int i = 0; i < count; i++)
            {
                if (list.Contains(arr[i])) continue;

                int s = 0;
                for (int a = 0; a < count; a++)
                {
                    if (arr[i] == arr[a]) s++;
                }

                if (s > c) c = s;
                list.Add(arr[i]);
            }
            return c;
        }

        public static byte[] GetBytesFromString(string IcRamString)
        {
            // The output is always 512 bytes, zero-padded. The input must have an even length of
            // at most 1024 hex characters, and its byte count must be a multiple of 4 for the swap
            // loop.
            byte[] buffer = new byte[512];
            byte[] tempBuffer = new byte[IcRamString.Length / 2];
            for (int i = 0; i < tempBuffer.Length; i++)
                tempBuffer[i] = Convert.ToByte(IcRamString.Substring(i * 2, 2), 16);
            // Reverses the byte order inside each 4-byte word; for example, hex 11223344 becomes
            // bytes 44 33 22 11.
            for (int i = 0; i < tempBuffer.Length; i += 4)
            {
                byte boyTemp = tempBuffer[i];
                tempBuffer[i] = tempBuffer[i + 3];
                tempBuffer[i + 3] = boyTemp;
                boyTemp = tempBuffer[i + 1];
                tempBuffer[i + 1] = tempBuffer[i + 2];
                tempBuffer[i + 2] = boyTemp;
            }
            for (int i = 0; i < IcRamString.Length / 2; i++)
            {
                buffer[i] = tempBuffer[i];
            }
            return buffer;
        }

        public static byte[] GetBytesFromStringLen100(string IcRamString)
        {
            // Same conversion as GetBytesFromString but into a 256-byte buffer; the copy stops at
            // index 256, so longer input is cut off.
            byte[] buffer = new byte[256];
            byte[] tempBuffer = new byte[IcRamString.Length / 2];
            for (int i = 0; i < tempBuffer.Length; i++)
                tempBuffer[i] = Convert.ToByte(IcRamString.Substring(i * 2, 2), 16);
            for (int i = 0; i < tempBuffer.Length; i += 4)
            {
                byte boyTemp = tempBuffer[i];
                tempBuffer[i] = tempBuffer[i + 3];
                tempBuffer[i + 3] = boyTemp;
                boyTemp = tempBuffer[i + 1];
                tempBuffer[i + 1] = tempBuffer[i + 2];
                tempBuffer[i + 2] = boyTemp;
            }
            for (int i = 0; i < IcRamString.Length / 2; i++)
            {
                if (i == 256)
                    break;
                buffer[i] = tempBuffer[i];
            }
            return buffer;
        }

        public static KeyValuePair<CollectModelParent, ImageEngineCollectInfo> GetImageQualityList(ReceiverCard card)
        {
            // Clearing first drops the entries left from any earlier call.
            keyValuePairs.Clear();
            // 遍历原始 Dictionary
            foreach (var kvp in card.ChipListImageQuality)
            {
                // 将原始的键和值转换为你的目标类型
                var key = JsonHelper.FromJson<CollectModelParent>(kvp.Key.ToString());
                // Keys are parsed from their JSON text, and only entries whose mode name matches
                // the card's selected mode and whose value is an ImageEngineCollectInfo are kept.
                if (key != null && key.ModeName == card.Modes[card.SelectChipModelIndex])
                {
                    var value = kvp.Value as ImageEngineCollectInfo;
                    if (value != null)
                    {
                        keyValuePairs.Add(key, value);
                    }
                }
            }
            if(keyValuePairs !=null && keyValuePairs.Count() >0)
            {
                // Prefers the capture rate closest to 60 Hz and breaks ties with the higher rate;
                // for example, 50, 70 and 120 give 70, since 50 and 70 are both 10 away.
                var keyValue = keyValuePairs.OrderBy(kv => Math.Abs(kv.Key.CollectHz - 60)).ThenByDescending(kv => kv.Key.CollectHz).FirstOrDefault();
                return keyValue;
            }
            // Reached only when nothing matched, so this returns a default pair with a null key
            // and value.
            return keyValuePairs.FirstOrDefault();
            
        }

        public static bool ByteArraysEqual(byte[] b1, byte[] b2)
        {
            if (b1 == null || b2 == null)
            {
                return false;
            }
            if (b1.Length != b2.Length)
            {
                return false;
            }
            // The same reference returns true without the native call; two empty arrays reach
            // memcmp with count 0, which returns 0.
            if (b1 == b2)
            {
                return true;
            }
            return (memcmp(b1, b2, b1.Length) == 0);
        }

        /// <summary>
        /// 获取模组扫描方向ABCD码
        /// </summary>
        /// <returns></returns>
        public static uint[] GetModuleScanABCDCode(ModuleInfo moduleInfo)
        {
            if (moduleInfo == null || moduleInfo.ModulePointInfos == null)
            {
                return null;
            }

            // Starts in identity order 0..ScanType-1, which stays in place for any slot not filled
            // from point data.
            var tempResult = new uint[(int)moduleInfo.ScanType];

            for (int i = 0; i < (int)moduleInfo.ScanType; i++)
            {
                tempResult[i] = (uint)i;
            }

            try
            {
                // Groups points by scan index, orders each group by position index, and takes the
                // first point with non-negative X and Y as that scan line's representative.
                Dictionary<int, List<ModulePointInfo>> resultTemp = moduleInfo.ModulePointInfos.GroupBy(item => item.ScanIndex)
                    .ToDictionary(x => x.Key,
                    x => x.OrderBy(y => y.PositionIndex).ToList());

                List<ModulePointInfo> tempDic = new List<ModulePointInfo>();
                foreach (var item in resultTemp.Keys)
                {
                    var scanFirstInfo = resultTemp[item].Find(point => point.X >= 0 && point.Y >= 0);

                    if (scanFirstInfo != null)
                    {
                        tempDic.Add(scanFirstInfo);
                    }
                }

                // For right-to-left data the scan lines are ordered by Y, otherwise by X, and
                // their scan indexes fill tempResult in that order.
                if (moduleInfo.DataDirectionType == ModuleDataDirectionType.RightToLeft)
                {
                    tempDic = tempDic.OrderBy(x => x.Y).ToList();
                }
                else
                {
                    tempDic = tempDic.OrderBy(x => x.X).ToList();
                }



                for (int i = 0; i < tempDic.Count; i++)
                {
                    tempResult[i] = (uint)tempDic[i].ScanIndex;
                }

                // The computed code is also stored on the module info before it is returned.
                moduleInfo.ScanABCDCode = tempResult;

                return tempResult;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "ScanBoardOperate => GetModuleScanABCDCode", Content = "ex = " + ex.Message, ErrLevel = ErrLevel.Warn });
                return null;
            }

        }


        /// <summary>
        /// 获取模组扫描A码最小数的码，例如：两扫，ABCD=[1,0,0,0],则返回1，四扫,abcd=[3,2,0,1]则返回2，默认返回0
        /// </summary>
        /// <param name="moduleInfo"></param>
        /// <returns></returns>
        public static int GetModuleScanABCDCodeMinIndex(ModuleInfo moduleInfo)
        {
            var scanCode = GetModuleScanABCDCode(moduleInfo);
            var result = 0;
            // A null or empty code gives index 0.
            if (scanCode == null || !scanCode.Any())
            {
                return result;
            }

            // Finds the position of the smallest code, keeping the first on ties; for example,
            // [3,2,0,1] returns 2.
            for (int i = 1; i < scanCode.Length; i++)
            {
                if (scanCode[i] < scanCode[result])
                {
                    result = i;
                }
            }

            return result;
        }

        /// <summary>
        /// 获取设备是否支持scanCbbFlash
        /// </summary>
        /// <returns></returns>
        public static bool GetSelectEquipIsScanCbb()
        {
            bool isScanCBB = false;


            // Reads the device's function list through the shared SendScanBoardParameters
            // instance; a failed read or a null payload leaves the answer false.
            System.Tuple<ProtocalLibComomon.PackageResult, byte[]> readFuntionResult = SendScanBoardParameters.Instance.ParamRead.ReadFunctionList();
            if(readFuntionResult.Item1 == ProtocalLibComomon.PackageResult.Success && readFuntionResult.Item2 != null)
            {
                isScanCBB = FunctionHelper.GetIsSupportScanCbbFunctionByByte(readFuntionResult.Item2);
            }

            return isScanCBB;
        }
    }
}
