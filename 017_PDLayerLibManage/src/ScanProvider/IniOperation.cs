/*
 * Loads a receive-card .ini, parsed as JSON into ScanCardIni, and normalizes it. FunctionBytes
 * past the highest function address are cleared, the type CA50 is renamed, and the data version is
 * rewritten, falling back to the last dotted four-part number found in the file path.
 * GetMaxByteAndBit supplies the clearing limit from the functions list. GetVersion chooses a
 * decimal or hexadecimal rendering depending on the ini's own version field. GetNewProgramData
 * goes the other way: it serializes a ScanCardIni back to JSON and swaps it into a package's .ini
 * entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nova.SampleFrameWork.Utilities;
using PDLayer.License;
using Nova.DMLayer.Common;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using static Common.Params.ConstPathValue;
using Common.Params;
using Common.Log;

namespace PDLayer.LibManage.ScanProvider
{
    public class IniOperation
    {
        /// <summary>
        /// If parsing yields null, or data is null, the object is returned without normalization.
        /// An exception during normalization is logged, and the partly normalized object is still
        /// returned.
        /// </summary>
        public static ScanCardIni GetIniInfo(string path)
        {
            var iniInfo = FileConvert.ToObject<ScanCardIni>(JsonFileOperation.GetJsonFile(path));
            if (iniInfo != null && iniInfo.data != null)
            {
                try
                {
                    // 在读取ini文件的时候判断最大byte和bit，与functionBytes长度对比，去除长度高下标，防止下位机报错
                    int MaxByte = 0;
                    byte Maxbit = 0;

                    // A false result leaves FunctionBytes untouched. MaxByte and Maxbit are then
                    // the zero defaults.
                    bool isOk = GetMaxByteAndBit(iniInfo, out MaxByte, out Maxbit);                    

                    
                    // Clearing runs only when a limit was found and MaxByte lies inside the array.
                    // A MaxByte at or past the array length changes nothing.
                    if (iniInfo.FunctionBytes != null && Enumerable.Any(iniInfo.FunctionBytes) && isOk && MaxByte < iniInfo.FunctionBytes.Length)
                    {
                        // Example: MaxByte 3 and Maxbit 2 on a 6-byte array. Bytes 4 and 5 are set
                        // to 0, and byte 3 is ANDed with 0b111, which keeps bits 0 to 2.
                        for (int i = MaxByte + 1; i < iniInfo.FunctionBytes.Length; i++)
                        {
                            iniInfo.FunctionBytes[i] = 0;
                        }

                        // The mask keeps bits up to and including Maxbit.
                        // A Maxbit of 0 keeps only bit 0.
                        byte mask = (byte)((1 << (Maxbit + 1)) - 1);
                        iniInfo.FunctionBytes[MaxByte] = (byte)(iniInfo.FunctionBytes[MaxByte] & mask);
                    }

                    // Only the exact string CA50 is renamed. Other types keep their value.
                    if (iniInfo.basicInfo.type== "CA50")
                    {
                        iniInfo.basicInfo.type = "CA50E";
                    }
                    // A null dataVersion makes GetVersion throw. The catch below then logs it and
                    // skips the version fallback.
                    iniInfo.data.dataVersion = GetVersion(iniInfo);
                    if (!CheckVersion(iniInfo.data.dataVersion))
                    {
                        //There are likely cases from the ini file where the conversion is faulty
                        //It must be the correct version
                        //As a result, it is matched from the image name
                        string strPattern = @"\d+\.\d+\.\d+\.\d+";

                        var  result = System.Text.RegularExpressions.Regex.Matches(path, strPattern);
                        if (result != null && result.Count > 0)
                        {
                            iniInfo.data.dataVersion = result[result.Count - 1].Value;
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog(new MsgInfo() { Caption = "IniOperation.GetIniInfo", Content = e.ToString() });
                }
            }
            return iniInfo;
        }

        #region 根据IniOperation中的函数      

        /// <summary>
        /// 以“0.0.0.0”的格式判断ini文件的version是否可用
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        private static bool CheckVersion(string version)
        {
            try
            {
                string tmpVersion = string.Empty;
                if (!string.IsNullOrEmpty(version) && StringUtils.Split(version, ".").Length == 4)//以十进制解析
                {
                    String[] str2 = StringUtils.Split(version, ".");
                    for (int i = 0; i < str2.Length; i++)
                    {
                        tmpVersion += $"{int.Parse(str2[i]):D1}.";
                    }
                    tmpVersion = tmpVersion.Substring(0, tmpVersion.Length - 1);
                }
                return !string.IsNullOrEmpty(tmpVersion);
            }
            catch { return false; }
        }

        /// <summary>
        /// 版本号转换为字符串
        /// ver字段填写规则：
        ///	V2.08.10  前面16进制 ，后面10进制
        ///	V02.08.0A   16进制
        /// </summary>
        /// <param name="iniInfo"></param>
        /// <returns></returns>
        private static string GetVersion(ScanCardIni iniInfo)
        {
            // Every V and v is removed, not only a leading one. An empty ini version, or exactly
            // V1.0.0, routes to the decimal cleanup; any other value routes to hex rendering.
            string version = string.Empty;
            string strVersion = iniInfo.data.dataVersion.Replace("V", "").Replace("v", "");
            //兼容10进制
            if (StringUtils.IsNullOrWhiteSpace(iniInfo.version) || iniInfo.version == "V1.0.0")//存在全部版本为 V1.0.0 情况，还是要判断数据里面版本。 20210706 修改
            {
                version = ConverVersion(strVersion);
            }
            else
            {
                version = ConvertVersion(strVersion);
            }
            return version;
        }

        /// <summary>
        /// 去除第四段的后缀，并将第四段按十进制整理
        /// </summary>
        /// <param name="version">iniInfo.data.dataVersion(前面已经删除V)</param>
        /// <returns></returns>
        private static string ConverVersion(string version)
        {
            string[] splitVersion = version.Split('.');
            if (splitVersion?.Length > 3)//容错处理
            {
                string[] last4Num = splitVersion[3].Split('_');
                splitVersion[3] = Convert.ToInt32(last4Num[0]).ToString();
                return splitVersion[0] + "." + splitVersion[1] + "." + splitVersion[2] + "." + splitVersion[3];
            }
            return version;
        }

        /// <summary>
        /// 将四段十进制版本号转换为16进制表示
        /// </summary>
        /// <param name="verStr"></param>
        /// <returns></returns>
        private static string ConvertVersion(string verStr)
        {
            try
            {
                string tmpString = string.Empty;
                if (!string.IsNullOrEmpty(verStr) && verStr.Split('.').Length == 4)//以十进制解析
                {
                    String[] str2 = verStr.Split('.');
                    for (int i = 0; i < str2.Length; i++)
                    {
                        tmpString += string.Format("{0:x}", int.Parse(str2[i])) + @".";
                    }
                    tmpString = tmpString.Substring(0, tmpString.Length - 1);
                }
                return tmpString;
            }
            catch { return verStr; }
        }
        #endregion

        #region 图片转图
        /// <summary>
        /// 图片转图库之旧的处理流程
        /// </summary>
        /// <param name="cardIni"></param>
        /// <param name="programFilePath"></param>
        /// <param name="programNameWithExtension"></param>
        /// <param name="newZipBytes"></param>
        /// <param name="cardIniBytes"></param>
        public static void GetNewProgramData(ScanCardIni cardIni, string programFilePath, string programNameWithExtension, out byte[] newZipBytes, out byte[] cardIniBytes)
        {
            // Nothing is written back to disk. The caller receives the recompressed archive bytes
            // and the JSON bytes through the out parameters.
            var tempFolder = ConstPathValue.PragramIniTempFilePath;
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }
            var str = JsonUtils.ToJsonAndFormat(cardIni);
            cardIniBytes = System.Text.Encoding.UTF8.GetBytes(str);

            var includeZipFolder = Path.Combine(tempFolder, Path.GetFileNameWithoutExtension(programNameWithExtension));

            if (Directory.Exists(includeZipFolder))
                Directory.Delete(includeZipFolder, true);
            Directory.CreateDirectory(includeZipFolder);


            var bytes = File.ReadAllBytes(programFilePath);
            var origZippedData = ZipUtils.DecompressionData(bytes);

            var newZippedData = new System.Collections.Generic.Dictionary<string, byte[]>();

            foreach (var dKeyValuePair in origZippedData)
            {
                // The .ini match ignores case, and entry names are kept, so the archive layout
                // stays the same and only .ini contents change.
                if (dKeyValuePair.Key.EndsWith(".ini", StringComparison.OrdinalIgnoreCase))
                    newZippedData.Add(dKeyValuePair.Key, cardIniBytes);
                else
                    newZippedData.Add(dKeyValuePair.Key, dKeyValuePair.Value);
            }

            newZipBytes = ZipUtils.CompressionData(newZippedData, null, 0, System.Text.Encoding.UTF8);

            //清楚文件临时文件夹。

            Directory.Delete(includeZipFolder, true);
        }

        #endregion
        /// <summary>
        /// Finds the highest function address and the highest Bit stored at that address, then
        /// returns the address as an offset from baseAddress. Example: with "0x2000221" at bit 5
        /// and "0x2000223" at bits 1 and 2, maxKey is 0x2000223, so maxByte is 3 and maxBit is 2.
        /// </summary>
        public static bool GetMaxByteAndBit(ScanCardIni ini, out int maxByte, out byte maxBit)
        {
            maxByte = 0;
            maxBit = 0;
            const ulong baseAddress = 0x2000220;
            // 参数校验
            try
            {
                if (ini == null || ini.functions == null || ini.functions.Count == 0)
                {
                    LogHelper.WriteLog(new MsgInfo() { Caption = "获取最大Byte和Bit失败", Content = "functions列表为空或不存在", ErrLevel = ErrLevel.Warning });
                    return false;
                }

                // 选择Key最大的Function项其Byte和Bit
                var byteMaxBitMap = new Dictionary<ulong, byte>();
                ulong maxKey = 0;

                foreach (var function in ini.functions)
                {
                    // Empty Byte values are skipped. Values with or without a 0x prefix are parsed
                    // as hexadecimal.
                    if (string.IsNullOrEmpty(function.Byte))
                        continue;

                    // 如果Byte是以"0x"开头的话，再转换为Key（ulong）
                    var key = function.Byte.Trim();
                    if (key.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                    {
                        key = key.Substring(2);
                    }

                    // 解析Key（16进制字符串->ulong）
                    if (!ulong.TryParse(key, System.Globalization.NumberStyles.HexNumber, null, out ulong keyValue))
                    {
                        LogHelper.WriteLog(new MsgInfo() { Caption = "解析Byte值失败", Content = $"无法解析Byte值: {function.Byte}", ErrLevel = ErrLevel.Warning });
                        continue;
                    }

                    if (keyValue > maxKey)
                    {
                        maxKey = keyValue;
                    }

                    // 保存每个Key对应的最大Bit
                    if (!byteMaxBitMap.ContainsKey(keyValue) || function.Bit > byteMaxBitMap[keyValue])
                    {
                        // Each address keeps the largest Bit seen for it, whatever order the
                        // functions appear in.
                        byteMaxBitMap[keyValue] = function.Bit;
                    }
                }

                // 返回Key最大的Byte和该Key下最大的Bit
                if (maxKey > 0 && byteMaxBitMap.ContainsKey(maxKey))
                {
                    // maxKey starts at 0 and only rises for a larger key. If every parsed address
                    // is 0, or none parses, the method returns false.
                    maxByte = (int)(maxKey - baseAddress);
                    maxBit = byteMaxBitMap[maxKey];
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "获取最大Byte和Bit异常", Content = $"获取最大Byte和Bit时发生异常: {ex.Message}\n堆栈: {ex.StackTrace}", ErrLevel = ErrLevel.Error });
                return false;
            }
        }
    }
}
