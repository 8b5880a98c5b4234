/*
 * Turns calibration packages and stored receiver-card data into PreciseGrayscaleCoef objects and
 * the 256-byte color-management block those objects carry. It also checks whether a calibration's
 * image link fits the bound program and the card. LoadImageQualityFile picks the .nrf or .vglcx
 * loader. Both loaders unpack the archive into one shared temporary folder, pass the .gray JSON to
 * UploadGrayCoef and pass the .nicc JSON to GetColorManageCoef, which calls GetDataByCoord. Static
 * flags set during a load feed the validity bytes that GetDataByCoord writes, so gray data must be
 * parsed before gamut data. GetColorGamutCoefficient and GetColorGamutFromCoefficient write and
 * read the same byte layout.
 */
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Helper;
using Common.Log;
using Common.Params;
using Common.Public;
using Common.Public.Models;
using Commom.Helper;
using ICSharpCode.SharpZipLib.Zip;
using LangStrResource;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Controls.MessageBox;
using ProtocalLibComomon;

namespace Nova.PDLayer.Plugins.ChipCommon.Helper
{
    public static class ImageQualityHelper
    {
        /// <summary>
        /// Assigned as the ColorGamutName of the LED (source) gamut that GetColorManageCoef builds
        /// from a .nicc file.
        /// </summary>
        private static readonly string _originalName = "Original";   //原始色域
        /// <summary>
        /// GetDataByCoord copies this name into bytes 48 to 63 of the block, but only when it is
        /// non-empty.
        /// </summary>
        private static readonly string _curOriginalName = "";
        /// <summary>
        /// Name given to the placeholder target gamut that GetDataByCoord creates when it is handed
        /// no target at all.
        /// </summary>
        private static readonly string _targetName = "Target";   //目標色域
        /// <summary>
        /// Static flags are reset at the start of each package load and set as parts parse.
        /// GetDataByCoord turns them into validity bytes 0 to 2, so they reflect the most recent
        /// load in the process, not any particular coefficient object.
        /// </summary>
        private static bool _haveColorGamut = false;
        /// <summary>
        /// Set only after a successful .gray parse. Both loaders run that parse before the gamut
        /// step, and this order is what lets byte 1 of the color block report the gray data.
        /// </summary>
        private static bool _haveGary = false;
        private static bool _haveMG = false;
        /// <summary>
        /// Holds the IsOpen value of the last .nicc file parsed. The loaders copy it into
        /// IsOpenColorGamut right after GetColorManageCoef returns.
        /// </summary>
        private static bool _isOpenColorGamut = false;   //色域开关

        /// <summary>
        /// 加载系数文件
        /// </summary>
        /// <param name="openFileName"></param>
        /// <param name="grayscaleCoef"></param>
        /// <returns></returns>
        public static bool LoadImageQualityFile(string openFileName, out PreciseGrayscaleCoef grayscaleCoef, out LEDFineGrayInfo lEDFineGrayInfo)
        {
            // Both out values are created first, so callers get non-null objects even when the
            // method returns false. A loader may then replace them with its own results.
            grayscaleCoef = new PreciseGrayscaleCoef();
            lEDFineGrayInfo = new LEDFineGrayInfo();
            // Extension matching uses ordinal string equality, so the test is case-sensitive: a
            // file named panel.NRF falls through to the final branch and returns false.
            if (String.IsNullOrEmpty(openFileName))
            {
                return false;
            }
            else if (Path.GetExtension(openFileName) == ".nrf")   //解析nrf文件
            {
                // The .nrf loader has no fine-gray output, so lEDFineGrayInfo stays the empty
                // object created above.
                return LoadNrfFile(openFileName, out grayscaleCoef);
            }
            else if (Path.GetExtension(openFileName) == ".vglcx")   //解析vglcx文件
            {
                return LoadVglcxFile(openFileName, out grayscaleCoef, out lEDFineGrayInfo);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取采集默认系数文件(14bit)包括色域系数
        /// </summary>
        /// <param name="preciseGrayscale"></param>
        /// <returns></returns>
        public static bool GetDefaulePreciseGrayCoef(ref PreciseGrayscaleCoef preciseGrayscale)
        {
            // The parameter is passed by ref, but its incoming value is discarded. On failure it
            // is set to null, so callers must test the return value before using it.
            preciseGrayscale = new PreciseGrayscaleCoef();
            // All four files must exist; if any one is missing, none is read. These defaults are
            // raw binary files, copied byte for byte by ReadBinFormFile.
            if (File.Exists(ApplicationConstants.RED_GRAYCOEF_FILENAME) && File.Exists(ApplicationConstants.GREEN_GRAYCOEF_FILENAME)
            && File.Exists(ApplicationConstants.BLUE_GRAYCOEF_FILENAME) && File.Exists(ApplicationConstants.MAGNITUDE_FILENAME))
            {
                preciseGrayscale.RGrayCoefData = ReadBinFormFile(ApplicationConstants.RED_GRAYCOEF_FILENAME);
                preciseGrayscale.GGrayCoefData = ReadBinFormFile(ApplicationConstants.GREEN_GRAYCOEF_FILENAME);
                preciseGrayscale.BGrayCoefData = ReadBinFormFile(ApplicationConstants.BLUE_GRAYCOEF_FILENAME);
                preciseGrayscale.Magnitude = ReadBinFormFile(ApplicationConstants.MAGNITUDE_FILENAME);
                return true;
            }
            else
            {
                preciseGrayscale = null;
                return false;
            }
        }
        /// <summary>
        /// 获取采集默认系数文件(20bit)不包括色域系数
        /// </summary>
        /// <param name="preciseGrayscale"></param>
        /// <returns></returns>
        public static bool Get20bitDefaulePreciseGrayCoef(out PreciseGrayscaleCoef preciseGrayscale)
        {
            preciseGrayscale = new PreciseGrayscaleCoef();
            if (File.Exists(ApplicationConstants.RED_20BIT_GRAYCOEF_FILENAME) && File.Exists(ApplicationConstants.GREEN_20BIT_GRAYCOEF_FILENAME)
            && File.Exists(ApplicationConstants.BLUE_20BIT_GRAYCOEF_FILENAME) && File.Exists(ApplicationConstants.MAGNITUDE20BIT_FILENAME))
            {
                // These are text files with one number per line. Each channel is read into exactly
                // 4096 bytes and the magnitude into 9; missing or unparsable lines are left as
                // zero by ReadFileToByte.
                preciseGrayscale.RGray24bitCoefData = ReadFileToByte(ApplicationConstants.RED_20BIT_GRAYCOEF_FILENAME, 4096);
                preciseGrayscale.GGray24bitCoefData = ReadFileToByte(ApplicationConstants.GREEN_20BIT_GRAYCOEF_FILENAME, 4096);
                preciseGrayscale.BGray24bitCoefData = ReadFileToByte(ApplicationConstants.BLUE_20BIT_GRAYCOEF_FILENAME, 4096);
                preciseGrayscale.Magnitude = ReadFileToByte(ApplicationConstants.MAGNITUDE20BIT_FILENAME, 9);
                preciseGrayscale.Is24BitLink = true;   //链路状态
                // ImageLink 2 here, 3 in the 22-bit loader and 4 in the 24-bit loader are the same
                // codes UploadGrayCoef infers from data, and the codes IsImageLinkCompatible
                // expects for Link20, Link22 and Link24.
                preciseGrayscale.ImageLink = 2;   //采集链路状态
                return true;
            }
            else
            {
                preciseGrayscale = null;
                return false;
            }
        }
        /// <summary>
        /// 获取采集默认系数文件(22bit)不包括色域系数
        /// </summary>
        /// <param name="preciseGrayscale"></param>
        /// <returns></returns>
        public static bool Get22bitDefaulePreciseGrayCoef(out PreciseGrayscaleCoef preciseGrayscale)
        {
            preciseGrayscale = new PreciseGrayscaleCoef();
            if (File.Exists(ApplicationConstants.RED_22BIT_GRAYCOEF_FILENAME) && File.Exists(ApplicationConstants.GREEN_22BIT_GRAYCOEF_FILENAME)
            && File.Exists(ApplicationConstants.BLUE_22BIT_GRAYCOEF_FILENAME) && File.Exists(ApplicationConstants.MAGNITUDE22BIT_FILENAME))
            {
                // Same file format and lengths as the 20-bit defaults. Only the source files and
                // the ImageLink code, 3 instead of 2, differ.
                preciseGrayscale.RGray24bitCoefData = ReadFileToByte(ApplicationConstants.RED_22BIT_GRAYCOEF_FILENAME, 4096);
                preciseGrayscale.GGray24bitCoefData = ReadFileToByte(ApplicationConstants.GREEN_22BIT_GRAYCOEF_FILENAME, 4096);
                preciseGrayscale.BGray24bitCoefData = ReadFileToByte(ApplicationConstants.BLUE_22BIT_GRAYCOEF_FILENAME, 4096);
                preciseGrayscale.Magnitude = ReadFileToByte(ApplicationConstants.MAGNITUDE22BIT_FILENAME, 9);
                preciseGrayscale.Is24BitLink = true;   //链路状态
                preciseGrayscale.ImageLink = 3;   //采集链路状态
                return true;
            }
            else
            {
                preciseGrayscale = null;
                return false;
            }
        }

        /// <summary>
        /// 获取采集默认系数文件(24bit)不包括色域系数
        /// </summary>
        /// <param name="preciseGrayscale"></param>
        /// <returns></returns>
        public static bool Get24BitDefaulePreciseGrayCoef(out PreciseGrayscaleCoef preciseGrayscale)
        {
            preciseGrayscale = new PreciseGrayscaleCoef();
            // Nine files must exist here: the three channel tables, the 24-bit magnitude, the
            // three PWM tables and the two white tables.
            if (File.Exists(ApplicationConstants.RED_24BIT_GRAYCOEF_FILENAME) && File.Exists(ApplicationConstants.GREEN_24BIT_GRAYCOEF_FILENAME)
            && File.Exists(ApplicationConstants.BLUE_24BIT_GRAYCOEF_FILENAME) && File.Exists(ApplicationConstants.MAGNITUDE24BIT_FILENAME) &&
            File.Exists(ApplicationConstants.PWM_LUTR_FILENAME) && File.Exists(ApplicationConstants.PWM_LUTG_FILENAME) &&
              File.Exists(ApplicationConstants.PWM_LUTB_FILENAME) && File.Exists(ApplicationConstants.LUTE_WHITE_FILENAME) &&
              File.Exists(ApplicationConstants.LUTE_WHITE_INDEX_FILENAME))
            {
                // Lengths are fixed: 2012 bytes per channel, 21 magnitude bytes, 192 bytes per PWM
                // table and 1006 ints per white table. The white length matches the LutWhiteLength
                // value set below.
                preciseGrayscale.RGray24bitCoefData = ReadFileToByte(ApplicationConstants.RED_24BIT_GRAYCOEF_FILENAME, 2012);
                preciseGrayscale.GGray24bitCoefData = ReadFileToByte(ApplicationConstants.GREEN_24BIT_GRAYCOEF_FILENAME, 2012);
                preciseGrayscale.BGray24bitCoefData = ReadFileToByte(ApplicationConstants.BLUE_24BIT_GRAYCOEF_FILENAME, 2012);
                preciseGrayscale.Magnitude24bit = ReadFileToByte(ApplicationConstants.MAGNITUDE24BIT_FILENAME, 21);
                preciseGrayscale.Pwm_LutR = ReadFileToByte(ApplicationConstants.PWM_LUTR_FILENAME, 192);
                preciseGrayscale.Pwm_LutG = ReadFileToByte(ApplicationConstants.PWM_LUTG_FILENAME, 192);
                preciseGrayscale.Pwm_LutB = ReadFileToByte(ApplicationConstants.PWM_LUTB_FILENAME, 192);
                // Quantilize_Model is a one-byte array built in code rather than read from a file.
                preciseGrayscale.Quantilize_Model = new byte[] { 0x07 }.ToArray();
                preciseGrayscale.Lute_white = ReadFileToInt(ApplicationConstants.LUTE_WHITE_FILENAME, 1006);
                preciseGrayscale.Lute_white_index = ReadFileToInt(ApplicationConstants.LUTE_WHITE_INDEX_FILENAME, 1006);
                preciseGrayscale.LutWhiteLength = new int[] { 1006 }.ToArray();
                preciseGrayscale.Is24BitLink = true;   //链路状态
                // The 14-bit Magnitude is also filled, from the raw binary default that
                // GetDefaulePreciseGrayCoef uses, alongside the 24-bit magnitude read above.
                preciseGrayscale.Magnitude = ReadBinFormFile(ApplicationConstants.MAGNITUDE_FILENAME);
                preciseGrayscale.ImageLink = 4;   //采集链路状态
                // The remaining fields are fixed defaults: gamma maximum bits 12 to 18, collect
                // depth 14, no start-gray check with all start levels 0, bit width 6 and bit depth
                // 18.
                preciseGrayscale.GammaBitMax = new int[] { 12, 13, 14, 15, 16, 17, 18 }.ToArray();
                preciseGrayscale.CollectGrayDepth = 14;
                preciseGrayscale.IsCheckStartGrayLevel = false;
                preciseGrayscale.SelectGrayLevelR = 0;
                preciseGrayscale.SelectGrayLevelG = 0;
                preciseGrayscale.SelectGrayLevelB = 0;
                preciseGrayscale.SelectBitWide = 6;
                preciseGrayscale.SelectBitDepth = 18;

                return true;
            }
            else
            {
                preciseGrayscale = null;
                return false;
            }
        }

        /// <summary>
        /// 读取24bit系数默认值文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private static byte[] ReadFileToByte(string filePath, int length)
        {
            try
            {
                // Returns null when the file is absent, or when reading throws (the exception is
                // logged as a warning). Callers therefore get either null or an array of exactly
                // length bytes.
                if (File.Exists(filePath))
                {
                    string[] lineList = File.ReadAllLines(filePath);
                    byte[] dataList = new byte[length];
                    byte tempByte;

                    // Line i fills byte i. Lines past length are ignored, missing lines give 0,
                    // and lines that byte.TryParse rejects also stay 0. For length 4 and lines
                    // "5", "x", "300", the result is 5, 0, 0, 0.
                    for (int i = 0; i < length; i++)
                    {
                        if (i < lineList.Length)
                        {
                            if (byte.TryParse(lineList[i], out tempByte))
                            {
                                dataList[i] = tempByte;
                            }
                        }
                        else
                        {
                            dataList[i] = 0;
                        }
                    }
                    return dataList?.Take(length)?.ToArray();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "ReadFile", Content = "读取24bit系数默认值文件异常" + ex.Message, ErrLevel = ErrLevel.Warn });
                return null;
            }

            return null;
        }

        /// <summary>
        /// 读取24bit int默认值文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private static int[] ReadFileToInt(string filePath, int length)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    string[] lineList = File.ReadAllLines(filePath);
                    // Unlike ReadFileToByte, this array is sized by the file, not by length. Extra
                    // lines are cut off by Take, but a short file yields a short array: 1000 lines
                    // with length 1006 give 1000 ints.
                    int[] dataList = new int[lineList.Length];
                    int tempInt;

                    for (int i = 0; i < lineList.Length; i++)
                    {
                        // Unparsable lines stay 0 in place, so positions keep matching line
                        // numbers.
                        if (int.TryParse(lineList[i], out tempInt))
                        {
                            dataList[i] = tempInt;
                        }
                    }
                    return dataList?.Take(length)?.ToArray();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "ReadFile", Content = "读取24bit系数默认值文件异常" + ex.Message, ErrLevel = ErrLevel.Warn });
                return null;
            }

            return null;
        }

        /// <summary>
        /// Unpacks an .nrf archive and reads at most one .gray file and one .nicc file from it.
        /// Unlike LoadVglcxFile, a gray file that fails to parse is skipped rather than failing the
        /// load.
        /// </summary>
        public static bool LoadNrfFile(string openFileName, out PreciseGrayscaleCoef grayscaleCoef)
        {
            grayscaleCoef = new PreciseGrayscaleCoef();
            // Resetting the static flags first keeps a previous load from leaking into the
            // validity bytes that GetDataByCoord writes for this one.
            _haveGary = false;
            _haveColorGamut = false;
            if (Path.GetExtension(openFileName) == ".nrf")
            {
                // The folder name is appended to TEMP_FOLDER without adding a separator, and
                // LoadVglcxFile uses the same tmpFile folder. The folder is deleted first so files
                // from an earlier package cannot be picked up; here a delete failure propagates to
                // the caller.
                string unZipDestination = ApplicationConstants.TEMP_FOLDER;
                //判断临时路径是否已经存在，否则就解压文件
                if (Directory.Exists(unZipDestination + "tmpFile"))
                {
                    //清理临时路径
                    Directory.Delete(unZipDestination + "tmpFile", true);
                }
                if (UnZipPackageFile(openFileName, unZipDestination + "tmpFile") == false)
                {
                    return false;
                }

                //获取文件名
                string[] filesName = Directory.GetFiles(unZipDestination + "tmpFile");
                string grayName = "";
                string cfgName = "";
                // Each extracted file is classified by extension. When several files share an
                // extension, the last one returned by Directory.GetFiles wins.
                foreach (string file in filesName)
                {
                    if (Path.GetExtension(file) == ".gray")
                    {
                        grayName = file;
                    }
                    else if (Path.GetExtension(file) == ".nicc")
                    {
                        cfgName = file;
                    }
                }

                //上传系数文件
                if (Path.GetExtension(grayName) == ".gray" && File.Exists(grayName))   //判断系数文件是否存在
                {
                    // On success the whole coefficient object is replaced by the parsed one, so
                    // anything set on grayscaleCoef must come after this step.
                    if (UploadGrayCoef(grayName, out var tmpGrayCoef, out var lEDFineGrayInfo))
                    {
                        _haveGary = true;
                        grayscaleCoef = tmpGrayCoef;
                        grayscaleCoef.IsHavePreciseGray = _haveGary;
                    }
                }
                else
                {
                    // A package without a .gray file is rejected only when running as the cabinet
                    // tool; otherwise loading continues with gamut data alone.
                    if (ConstValue.Instance.IsCabinetTool) return false;
                }

                //智能色域
                var tempCoefficient = new byte[] { };
                // The gamut step runs after the gray step because GetColorManageCoef encodes
                // _haveGary into byte 1 of ColorManageData. It is not wrapped in a try, so a
                // malformed .nicc file throws out of this method.
                if (Path.GetExtension(cfgName) == ".nicc"
                    && File.Exists(cfgName) && GetColorManageCoef(cfgName, out tempCoefficient, out var LEDColorGamnut, out var targetColorGamnut))
                {
                    // _haveColorGamut and _isOpenColorGamut were just set inside
                    // GetColorManageCoef, which is why they are read after the call and not before
                    // it.
                    grayscaleCoef.IsHaveColorGamut = _haveColorGamut;
                    grayscaleCoef.IsOpenColorGamut = _isOpenColorGamut;
                    grayscaleCoef.ColorManageData = tempCoefficient;
                    grayscaleCoef.LEDColorGamnut = LEDColorGamnut;
                    grayscaleCoef.TargetColorGamnut = targetColorGamnut;
                }
                // Returns true even when neither a gray file nor a gamut file was found, as long
                // as the cabinet-tool check did not reject the package.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 解析Vglcx文件
        /// </summary>
        /// <param name="openFileName"></param>
        /// <param name="grayscaleCoef"></param>
        /// <returns></returns>
        public static bool LoadVglcxFile(string openFileName, out PreciseGrayscaleCoef grayscaleCoef, out LEDFineGrayInfo lEDFineGrayInfo)
        {
            // Loads a .vglcx package, which can carry up to six parts told apart by extension:
            // gray coefficients, gamut JSON, a list of custom gamuts, brightness, low-gray
            // calibration text and a gray extend bit count. Every part is optional, but a .gray
            // file that is present and fails to parse ends the load with false.
            grayscaleCoef = new PreciseGrayscaleCoef();
            _haveGary = false;
            _haveColorGamut = false;
            lEDFineGrayInfo = new LEDFineGrayInfo();
            if (Path.GetExtension(openFileName) == ".vglcx")
            {
                string unZipDestination = ApplicationConstants.TEMP_FOLDER;
                //判断临时路径是否已经存在，否则就解压文件
                if (Directory.Exists(unZipDestination + "tmpFile"))
                {
                    // Unlike the .nrf path, a failed delete is only logged, so extraction proceeds
                    // into a folder that may still hold files from an earlier package.
                    try
                    {
                        //清理临时路径
                        Directory.Delete(unZipDestination + "tmpFile", true);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog(new Common.Log.MsgInfo()
                        {
                            Content = "删除文件异常：" + ex.Message + ex.StackTrace,
                        });
                    }
                }

                if (UnZipPackageFile(openFileName, unZipDestination + "tmpFile") == false)
                {
                    return false;
                }

                //获取文件名
                string[] filesName = Directory.GetFiles(unZipDestination + "tmpFile");
                string grayName = "";
                string colorName = "";
                string colorGamutName = "";
                string brightName = "";
                string lowGrayCalibrationName = "";
                string extendedBitName = "";
                // Matching is ordinal and case-sensitive, so the low-gray file must end in exactly
                // .LowGrayMG. With duplicate extensions, the last file listed wins.
                foreach (string file in filesName)
                {
                    if (Path.GetExtension(file) == ".gray")
                    {
                        grayName = file;
                    }
                    else if (Path.GetExtension(file) == ".nicc")
                    {
                        colorName = file;
                    }
                    else if (Path.GetExtension(file) == ".cfg")
                    {
                        colorGamutName = file;
                    }
                    else if (Path.GetExtension(file) == ".bright")
                    {
                        brightName = file;
                    }
                    else if (Path.GetExtension(file) == ".LowGrayMG")
                    {
                        lowGrayCalibrationName = file;
                    }
                    else if (Path.GetExtension(file) == ".extend")
                    {
                        extendedBitName = file;
                    }
                }

                // Each part has its own try. Failures in the gray, gamut, extend and brightness
                // parts are rethrown with a short stage prefix, which ends the whole load.
                try
                {
                    //上传系数文件
                    if (Path.GetExtension(grayName) == ".gray" && File.Exists(grayName))   //判断系数文件是否存在
                    {
                        // lEDFineGrayInfo is filled straight from the .gray JSON. The parsed
                        // coefficient object replaces grayscaleCoef, so every later part writes
                        // onto it.
                        if (UploadGrayCoef(grayName, out var tmpGrayCoef, out lEDFineGrayInfo))
                        {
                            _haveGary = true;
                            grayscaleCoef = tmpGrayCoef;
                            grayscaleCoef.IsHavePreciseGray = _haveGary;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("导入灰度错误。" + ex.Message);
                }

                try
                {
                    var tempCoefficient = new byte[] { };
                    // The custom gamut list in the .cfg file is read only inside this block, so it
                    // is ignored when the package has no .nicc file.
                    if (Path.GetExtension(colorName) == ".nicc" && File.Exists(colorName))   //判断智能色域系数文件是否存在
                    {
                        if (GetColorManageCoef(colorName, out tempCoefficient, out var LEDColorGamnut, out var targetColorGamnut))
                        {
                            grayscaleCoef.IsHaveColorGamut = _haveColorGamut;
                            grayscaleCoef.IsOpenColorGamut = _isOpenColorGamut;
                            grayscaleCoef.ColorManageData = tempCoefficient;
                            grayscaleCoef.LEDColorGamnut = LEDColorGamnut;
                            grayscaleCoef.TargetColorGamnut = targetColorGamnut;
                            // Key 0 holds the LED gamut from the .nicc file. Indexes 0 to 3 of
                            // ColorItemList are taken as red, green, blue and white. This holds
                            // only if the .nicc file lists the points in that order, because
                            // GetColorManageCoef adds them in file order. A list shorter than four
                            // throws and surfaces as the gamut import error.
                            grayscaleCoef.ColourGamut_ItemSource.Add(new KeyAndValue()
                            {
                                Key = 0,
                                Value = new ColorGamut()
                                {
                                    RedPoint = new OneColorPoint()
                                    {
                                        Lum = LEDColorGamnut.ColorItemList[0].LedLum,
                                        X = LEDColorGamnut.ColorItemList[0].LedCx,
                                        Y = LEDColorGamnut.ColorItemList[0].LedCy
                                    },
                                    GreenPoint = new OneColorPoint()
                                    {
                                        Lum = LEDColorGamnut.ColorItemList[1].LedLum,
                                        X = LEDColorGamnut.ColorItemList[1].LedCx,
                                        Y = LEDColorGamnut.ColorItemList[1].LedCy
                                    },
                                    BluePoint = new OneColorPoint()
                                    {
                                        Lum = LEDColorGamnut.ColorItemList[2].LedLum,
                                        X = LEDColorGamnut.ColorItemList[2].LedCx,
                                        Y = LEDColorGamnut.ColorItemList[2].LedCy
                                    },
                                    WhitePoint = new OneColorPoint()
                                    {
                                        Lum = LEDColorGamnut.ColorItemList[3].LedLum,
                                        X = LEDColorGamnut.ColorItemList[3].LedCx,
                                        Y = LEDColorGamnut.ColorItemList[3].LedCy
                                    },
                                    Name = "原始色域"
                                },
                                DispalyName = "原始色域"
                            });
                        }
                        if (Path.GetExtension(colorGamutName) == ".cfg" && File.Exists(colorGamutName))   //判断自定义系数文件是否存在
                        {
                            // The .cfg file is parsed as plain lines, not as XML. Blank lines are
                            // dropped. Then the first two lines are removed when the first is the
                            // XML declaration (otherwise only the first), and the last line is
                            // removed, leaving only gamut blocks.
                            var lines = File.ReadLines(colorGamutName).Where(line => !string.IsNullOrWhiteSpace(line)).ToList();
                            if (lines[0] == "<?xml version=\"1.0\" encoding=\"UTF-8\"?>")
                            {
                                lines.RemoveAt(0);
                                lines.RemoveAt(0);
                            }
                            else
                            {
                                lines.RemoveAt(0);
                            }
                            lines.RemoveAt(lines.Count - 1);
                            // Custom gamuts are numbered from 1 because key 0 is the LED gamut.
                            // Skipped entries do not take a number, so keys stay contiguous.
                            var index = 1;
                            // Each gamut is a fixed block of 26 non-blank lines. The name is at
                            // offset 0, red Lum, Cx and Cy at 3 to 5, green at 9 to 11, blue at 15
                            // to 17 and white at 21 to 23. The jumps below plus the loop increment
                            // advance j by exactly 26; a file with any other layout reads the
                            // wrong lines or runs past the end.
                            for (var j = 0; j < lines.Count; j++)   //构造集合
                            {
                                var nameVal = lines[j].Replace("\t", "");
                                var name = nameVal.Replace("<", "").Replace(">", "");
                                j += 3;
                                // Each value is taken by deleting tabs, angle brackets, the tag
                                // name and slashes. For example, "<LedLum>120.5</LedLum>" becomes
                                // "LedLum120.5/LedLum", then "120.5/", then "120.5".
                                var lumRVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedLum", "").Replace("/", ""));
                                j++;
                                var XRVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedCx", "").Replace("/", ""));
                                j++;
                                var YRVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedCy", "").Replace("/", ""));
                                j += 4;
                                var lumGVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedLum", "").Replace("/", ""));
                                j++;
                                var XGVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedCx", "").Replace("/", ""));
                                j++;
                                var YGVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedCy", "").Replace("/", ""));
                                j += 4;
                                var lumBVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedLum", "").Replace("/", ""));
                                j++;
                                var XBVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedCx", "").Replace("/", ""));
                                j++;
                                var YBVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedCy", "").Replace("/", ""));
                                j += 4;
                                var lumWVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedLum", "").Replace("/", ""));
                                j++;
                                var XWVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedCx", "").Replace("/", ""));
                                j++;
                                var YWVal = FloatHelper.ChangePointDotation(lines[j].Replace("\t", "").Replace("<", "").Replace(">", "").Replace("LedCy", "").Replace("/", ""));
                                // Together with the loop's own j++, this lands on the next block's
                                // name line.
                                j += 2;
                                // Entries named original (any case) or 原始色域 are skipped so the LED
                                // gamut at key 0 is not listed twice. The check comes after all
                                // the reads, so j has already moved past the block.
                                if (string.IsNullOrEmpty(name) || name.Equals("original", StringComparison.OrdinalIgnoreCase) || name == "原始色域")
                                {
                                    continue;
                                }
                                grayscaleCoef.ColourGamut_ItemSource.Add(new KeyAndValue()
                                {
                                    Key = index++,
                                    Value = new ColorGamut()
                                    {
                                        RedPoint = new OneColorPoint()
                                        {
                                            Lum = double.Parse(lumRVal),
                                            X = double.Parse(XRVal),
                                            Y = double.Parse(YRVal)
                                        },
                                        GreenPoint = new OneColorPoint()
                                        {
                                            Lum = double.Parse(lumGVal),
                                            X = double.Parse(XGVal),
                                            Y = double.Parse(YGVal)
                                        },
                                        BluePoint = new OneColorPoint()
                                        {
                                            Lum = double.Parse(lumBVal),
                                            X = double.Parse(XBVal),
                                            Y = double.Parse(YBVal)
                                        },
                                        WhitePoint = new OneColorPoint()
                                        {
                                            Lum = double.Parse(lumWVal),
                                            X = double.Parse(XWVal),
                                            Y = double.Parse(YWVal)
                                        },
                                        Name = name
                                    },
                                    DispalyName = name
                                });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("导入色域错误。" + ex.Message);
                }

                try
                {
                    // The .extend file holds a single integer. Text that int.TryParse rejects
                    // leaves GrayExtendBit at whatever the gray parse set.
                    if (Path.GetExtension(extendedBitName) == ".extend" && File.Exists(extendedBitName))
                    {
                        var extendedBitData = File.ReadAllText(extendedBitName);
                        if (int.TryParse(extendedBitData, out var extendedBitInt))
                        {
                            grayscaleCoef.GrayExtendBit = extendedBitInt;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("导入色域错误。" + ex.Message);
                }

                try
                {
                    if (Path.GetExtension(brightName) == ".bright" && File.Exists(brightName))   //判断亮度文件是否存在
                    {
                        var brightData = File.ReadAllText(brightName);
                        // The brightness text is stored as the raw JSON string, and only when it
                        // deserializes and PeakBrightness or MaxBrightness is positive. A file
                        // with both at 0 is ignored; malformed JSON throws and is rethrown as the
                        // brightness error.
                        var straat = !string.IsNullOrEmpty(brightData) ? Newtonsoft.Json.JsonConvert.DeserializeObject<LEDBrightInfo>(brightData) : null;
                        if (straat != null && (straat.PeakBrightness > 0 || straat.MaxBrightness > 0))
                        {
                            grayscaleCoef.LEDBrightInfo = brightData;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("导入亮度错误。" + ex.Message);
                }

                try
                {
                    // A missing low-gray file ends the load successfully at this point, so this
                    // check must stay the last part of the method.
                    if (Path.GetExtension(lowGrayCalibrationName) != ".LowGrayMG" || !File.Exists(lowGrayCalibrationName))
                    {
                        return true;
                    }
                    var lowGrayCalibrationData = File.ReadAllText(lowGrayCalibrationName);
                    if (!string.IsNullOrEmpty(lowGrayCalibrationData))
                    {
                        grayscaleCoef.LowGrayMGInfo = lowGrayCalibrationData;
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the parts above, a low-gray failure is only logged as a warning, and
                    // the load still returns true.
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Caption = "解析Vglcx文件中低灰MG标定数据",
                        Content = "异常信息为:" + ex.Message,
                        ErrLevel = ErrLevel.Warn
                    });
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="fileToUnZip"></param>
        /// <param name="unZipDestination"></param>
        /// <returns></returns>
        public static bool UnZipPackageFile(string fileToUnZip, string unZipDestination)
        {
            // Extracts every archive entry under unZipDestination, keeping each entry's folder
            // structure. ZipStrings.CodePage is a process-wide SharpZipLib setting, so switching
            // it to UTF-8 here also affects later zip work in the process.
            Stream fileStream = File.OpenRead(fileToUnZip);
            ZipStrings.CodePage = Encoding.UTF8.CodePage;
            using (ZipInputStream zipInputStream = new ZipInputStream(fileStream))
            {
                ZipEntry zipEntry;
                // DirName is the package file name without folder or extension, cut between the
                // last backslash and the last dot: for C:\pkg\panel.vglcx it is "panel". It is
                // used only for the fallback file name below.
                int ifrom = fileToUnZip.LastIndexOf("\\") + 1;
                int ito = fileToUnZip.LastIndexOf(".") - 1;
                string DirName = fileToUnZip.Substring(ifrom, ito - ifrom + 1);
                try
                {
                    // The root is normalized to a full path with a trailing separator so that
                    // IsInsideFolder can compare paths by prefix.
                    string destinationRoot = Path.GetFullPath(unZipDestination);
                    if (!destinationRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        destinationRoot += Path.DirectorySeparatorChar;
                    }
                    while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                    {
                        unZipDestination += "/";
                        string fileName = Path.GetFileName(zipEntry.Name);
                        string dirPath = Path.GetDirectoryName(unZipDestination + zipEntry.Name) + "/";
                        // Entries whose directory resolves outside the destination root, such as a
                        // name starting with ../, are skipped instead of written.
                        if (!IsInsideFolder(destinationRoot, dirPath))
                        {
                            continue;
                        }
                        Directory.CreateDirectory(dirPath);
                        // Entries with an empty file name are directory entries; only their folder
                        // is created.
                        if (fileName != String.Empty)
                        {
                            FileStream fileWriter = null;
                            try
                            {
                                fileWriter = File.Create(dirPath + fileName);
                            }
                            catch
                            {
                                // If the file cannot be created under its entry name, a second
                                // name is tried, made from DirName, a dot and the last three
                                // characters of the entry name. A second failure throws to the
                                // outer catch.
                                fileName = DirName + "." + fileName.Substring(fileName.Length - 3, 3);
                                fileWriter = File.Create(dirPath + fileName);
                            }

                            int size = 2048;
                            byte[] data = new byte[2048];
                            try
                            {
                                // The entry is copied in 2048-byte chunks until Read returns 0. A
                                // read or write failure returns false at once and leaves the
                                // remaining entries unextracted; finally still closes the current
                                // file.
                                while (true)
                                {
                                    size = zipInputStream.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        fileWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                                return false;
                            }
                            finally
                            {
                                fileWriter.Close();
                            }
                        }
                    }
                    // An archive with no entries also returns true, leaving the destination folder
                    // empty.
                    return true;
                }
                catch (System.Exception ex)
                {
                    LogHelper.WriteLog(new MsgInfo() { Content = ex.Message });
                    return false;
                }
            }
        }

        /// <summary>
        /// Both paths end with a separator before the prefix test, so C:\tmp\tmpFile2\ is not
        /// treated as inside C:\tmp\tmpFile\. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folderFullPath, string path)
        {
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullPath += Path.DirectorySeparatorChar;
            }
            return fullPath.StartsWith(folderFullPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 上传系数文件
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static bool UploadGrayCoef(string path, out PreciseGrayscaleCoef grayscaleCoef, out LEDFineGrayInfo lEDFineGrayInfo)
        {
            // Parses a .gray JSON file in two ways. It first reads field by field through a
            // JObject; if anything in that pass throws, it parses again as a typed LEDFineGrayInfo
            // through JsonHelper. Only a failure outside the inner try, such as an unreadable file
            // or invalid JSON, logs and returns false.
            grayscaleCoef = new PreciseGrayscaleCoef();
            lEDFineGrayInfo = new LEDFineGrayInfo();
            try
            {
                var jsonStr = File.ReadAllText(path);
                // The out info object comes from a separate JsonConvert pass over the same text
                // and does not depend on which branch fills grayscaleCoef.
                lEDFineGrayInfo = JsonConvert.DeserializeObject<LEDFineGrayInfo>(jsonStr);
                JObject jsonobj = (JObject)JsonConvert.DeserializeObject(jsonStr);
                // The four 14-bit arrays below are required. A missing key makes the indexer
                // return null, ToString then throws, and the typed fallback in the catch takes
                // over.
                try   //兼容鸿蒙系数文件存在单独24bit数据解析模式
                {
                    //14bit
                    var rGrayCoeff = FromStringToByte(jsonobj["rGrayCoeffs"].ToString());
                    var gGrayCoeff = FromStringToByte(jsonobj["gGrayCoeffs"].ToString());
                    var bGrayCoeff = FromStringToByte(jsonobj["bGrayCoeffs"].ToString());
                    var magnitude = FromStringToByte(jsonobj["magnitudes"].ToString());
                    grayscaleCoef.RGrayCoefData = rGrayCoeff;
                    grayscaleCoef.GGrayCoefData = gGrayCoeff;
                    grayscaleCoef.BGrayCoefData = bGrayCoeff;
                    grayscaleCoef.Magnitude = magnitude;
                    // ImageLink 0 is only a starting value. The checks after the 24-bit block
                    // replace it, unless the backward scan finds no nonzero pair.
                    grayscaleCoef.ImageLink = 0;

                    // The 24-bit block is read only when rGray24bitCoeffs is present. Once it is,
                    // every other 24-bit key must exist too, or the whole pass falls back to the
                    // typed parse.
                    if (jsonobj["rGray24bitCoeffs"] != null)
                    {
                        var rGray24bitCoeffs = FromStringToByte(jsonobj["rGray24bitCoeffs"].ToString());
                        grayscaleCoef.RGray24bitCoefData = rGray24bitCoeffs;
                        var gGray24bitCoeffs = FromStringToByte(jsonobj["gGray24bitCoeffs"].ToString());
                        var bGray24bitCoeffs = FromStringToByte(jsonobj["bGray24bitCoeffs"].ToString());
                        var magnitudes24bit = FromStringToByte(jsonobj["magnitudes24bit"].ToString());
                        var pwm_LutR = FromStringToByte(jsonobj["pwm_LutR"].ToString());
                        var pwm_LutG = FromStringToByte(jsonobj["pwm_LutG"].ToString());
                        var pwm_LutB = FromStringToByte(jsonobj["pwm_LutB"].ToString());
                        var quantilize_Model = FromStringToByte(jsonobj["quantilize_Model"].ToString());
                        var lute_white = FromStringToint(jsonobj["lute_white"].ToString());
                        var lute_white_index = FromStringToint(jsonobj["lute_white_index"].ToString());
                        var lutWhiteLength = FromStringToint(jsonobj["lutWhiteLength"].ToString());
                        var gammaBitMax = FromStringToint(jsonobj["gammaBitMax"].ToString());
                        var collectGrayDepth = FromStringToData(jsonobj["collectGrayDepth"].ToString());
                        // A value that bool.TryParse rejects leaves is24BitLink false.
                        bool.TryParse(jsonobj["is24BitLink"].ToString(), out var is24BitLink);
                        grayscaleCoef.GGray24bitCoefData = gGray24bitCoeffs;
                        grayscaleCoef.BGray24bitCoefData = bGray24bitCoeffs;
                        grayscaleCoef.Magnitude24bit = magnitudes24bit;
                        grayscaleCoef.Pwm_LutR = pwm_LutR;
                        grayscaleCoef.Pwm_LutG = pwm_LutG;
                        grayscaleCoef.Pwm_LutB = pwm_LutB;
                        grayscaleCoef.Quantilize_Model = quantilize_Model;
                        grayscaleCoef.Lute_white = lute_white;
                        grayscaleCoef.Lute_white_index = lute_white_index;
                        grayscaleCoef.LutWhiteLength = lutWhiteLength;
                        grayscaleCoef.Is24BitLink = is24BitLink;
                        grayscaleCoef.GammaBitMax = gammaBitMax;
                        grayscaleCoef.CollectGrayDepth = collectGrayDepth;
                    }
                    // The link code is inferred from the data. A missing or all-zero green 24-bit
                    // table gives 1; otherwise an all-zero 14-bit magnitude gives 4; otherwise the
                    // scan below chooses between 2 and 3.
                    if (grayscaleCoef.GGray24bitCoefData == null ||
                        (grayscaleCoef.GGray24bitCoefData != null && grayscaleCoef.GGray24bitCoefData.All(x => x == 0)))   //老系数
                    {
                        grayscaleCoef.ImageLink = 1;
                    }
                    else if (grayscaleCoef.Magnitude != null && grayscaleCoef.Magnitude.All(x => x == 0))
                    {
                        grayscaleCoef.ImageLink = 4;
                    }
                    else
                    {
                        //判断20bit或22bit
                        for (var i = 2047; i >= 0; i--)
                        {
                            // The scan walks 2048 two-byte pairs from the end and stops at the
                            // last pair whose first byte plus second byte shifted left by 4 is
                            // nonzero. A pair index above 1117 gives 3, otherwise 2: a table
                            // ending at pair 1500 gives 3, one ending at 1000 gives 2. A table
                            // shorter than 4096 bytes throws into the fallback, and if the first
                            // 4096 bytes are all zero, ImageLink stays 0.
                            if (grayscaleCoef.GGray24bitCoefData[i * 2] + (grayscaleCoef.GGray24bitCoefData[(i * 2) + 1] << 4) > 0)
                            {
                                grayscaleCoef.ImageLink = i > 1117 ? 3 : 2;
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // The fallback maps the typed object field by field and takes ImageLink
                    // straight from CollectLink instead of inferring it. An exception here reaches
                    // the outer catch and returns false.
                    var value = JsonHelper.FromJson<LEDFineGrayInfo>(jsonStr);
                    grayscaleCoef.RGrayCoefData = value.RGrayCoeffs;
                    grayscaleCoef.GGrayCoefData = value.GGrayCoeffs;
                    grayscaleCoef.BGrayCoefData = value.BGrayCoeffs;
                    grayscaleCoef.Magnitude = value.Magnitudes;
                    grayscaleCoef.RGray24bitCoefData = value.RGray24bitCoeffs;
                    grayscaleCoef.GGray24bitCoefData = value.GGray24bitCoeffs;
                    grayscaleCoef.BGray24bitCoefData = value.BGray24bitCoeffs;
                    grayscaleCoef.Magnitude24bit = value.Magnitudes24bit;
                    grayscaleCoef.Pwm_LutR = value.Pwm_LutR;
                    grayscaleCoef.Pwm_LutG = value.Pwm_LutG;
                    grayscaleCoef.Pwm_LutB = value.Pwm_LutB;
                    grayscaleCoef.Quantilize_Model = value.Quantilize_Model;
                    grayscaleCoef.Lute_white = value.Lute_white;
                    grayscaleCoef.Lute_white_index = value.Lute_white_index;
                    grayscaleCoef.LutWhiteLength = value.LutWhiteLength;
                    grayscaleCoef.GammaBitMax = value.GammaBitMax;
                    grayscaleCoef.CollectGrayDepth = value.CollectGrayDepth;
                    grayscaleCoef.Is24BitLink = value.Is24BitLink;
                    grayscaleCoef.ImageLink = (int)value.CollectLink;
                }

                return true;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = "画质引擎文件解析失败." + e.Message + e.StackTrace,
                    FileNamePath = PathEnum.AppPath
                });
                return false;
            }
        }

        /// <summary>
        /// string转byte
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static byte[] FromStringToByte(string val)
        {
            // Accepts the text of a JSON array such as "[1, 2, 300]". The brackets are trimmed,
            // entries are split on commas, and int.Parse tolerates the spaces and line breaks that
            // JToken.ToString inserts. Each value is cast to byte, which in an unchecked context
            // keeps the low eight bits, so 300 becomes 44. "[]" gives an empty array, and a
            // non-integer entry throws.
            var sub = val.Trim(new char[] { '[', ']' });
            var strArray = sub.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var bytes = new byte[strArray.Length];
            for (var i = 0; i < strArray.Length; i++)
            {
                bytes[i] = (byte)int.Parse(strArray[i]);
            }

            return bytes;
        }

        /// <summary>
        /// Uses the same bracket trimming and comma split as FromStringToByte but keeps full int
        /// values. A non-integer entry throws FormatException, which sends UploadGrayCoef to its
        /// fallback.
        /// </summary>
        private static int[] FromStringToint(string val)
        {
            var sub = val.Trim(new char[] { '[', ']' });
            var strArray = sub.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var int32S = new int[strArray.Length];
            for (var i = 0; i < strArray.Length; i++)
            {
                int32S[i] = int.Parse(strArray[i]);
            }

            return int32S;
        }

        /// <summary>
        /// Reads a single integer, with or without surrounding brackets: both "14" and "[14]" give
        /// 14. A multi-element array such as "[1,2]" throws.
        /// </summary>
        private static int FromStringToData(string val)
        {
            var sub = val.Trim(new char[] { '[', ']' });
            var value = int.Parse(sub);
            return value;
        }

        /// <summary>
        /// 读取源固件数据
        /// </summary>
        public static byte[] ReadBinFormFile(string filePath)
        {
            // Copies the file byte by byte into a MemoryStream and returns the bytes unchanged.
            // Nothing here catches errors, so a missing file makes the FileStream constructor
            // throw FileNotFoundException to the caller.
            FileStream file = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            BinaryReader reader = new BinaryReader(file);
            MemoryStream ms = new MemoryStream();
            for (long i = 0; i < file.Length; i++)
            {
                byte[] b = { reader.ReadByte() };
                ms.Write(b, 0, 1);
            }
            byte[] bytes = ms.ToArray();
            ms.Close();
            reader.Close();
            file.Close();
            return bytes;
        }

        /// <summary>
        /// 解析智能色域
        /// </summary>
        /// <param name="datastr"></param>
        /// <returns></returns>
        private static bool GetColorManageCoef(string datastr, out byte[] colorData, out ColorGamutExtend LEDColorGamnut, out ColorGamutExtend targetColorGamnut)
        {
            // Parses a .nicc JSON file into the LED (source) and target gamuts, plus the 256-byte
            // block that GetDataByCoord builds from them. It either returns true or throws:
            // missing keys such as IsOpen, LEDColorGamnut or a point's lum surface as exceptions
            // to the caller.
            colorData = new byte[0x100];
            var jsonStr = File.ReadAllText(datastr);
            JObject jsonobj = (JObject)JsonConvert.DeserializeObject(jsonStr);
            // JToken.ToString renders a JSON true as "True", so the lower-cased comparison accepts
            // it as well as the string "true". Any other value clears the flag.
            var isOpen = jsonobj["IsOpen"].ToString();
            if (isOpen.ToLower() == "true")
            {
                _isOpenColorGamut = true;   //色域开关
            }
            else
            {
                _isOpenColorGamut = false;
            }

            LEDColorGamnut = new ColorGamutExtend();
            LEDColorGamnut.ColorGamutName = _originalName;
            LEDColorGamnut.ColorItemList = new List<ColorItem>();   //初始化led颜色项集合
            //原始色域系数
            foreach (var item in jsonobj["LEDColorGamnut"].Children())
            {
                // Property names are compared in lower case, so RedPoint and redpoint both match.
                // Points are added in file order, which LoadVglcxFile relies on when it reads
                // indexes 0 to 3.
                var tmp = ((JProperty)item).Name.ToLower();
                if (tmp == "name") continue;

                // lum, x and y are parsed before the switch for every property except name, so an
                // unrecognized property without those fields still throws.
                var tempLedLum = (double)double.Parse(((JProperty)item).Value["lum"].ToString());
                var tempLedCx = (float)float.Parse(((JProperty)item).Value["x"].ToString());
                var tempLedCy = (float)float.Parse(((JProperty)item).Value["y"].ToString());
                switch (tmp)
                {
                    case "redpoint":   //R 
                        LEDColorGamnut.ColorItemList.Add(new ColorItem
                        {
                            ColLedType = LedType.RColor,
                            LedCx = tempLedCx,
                            LedCy = tempLedCy,
                            LedLum = tempLedLum
                        });
                        break;
                    case "greenpoint":   //G
                        LEDColorGamnut.ColorItemList.Add(new ColorItem
                        {
                            ColLedType = LedType.GColor,
                            LedCx = tempLedCx,
                            LedCy = tempLedCy,
                            LedLum = tempLedLum
                        });
                        break;
                    case "bluepoint":   //B 
                        LEDColorGamnut.ColorItemList.Add(new ColorItem
                        {
                            ColLedType = LedType.BColor,
                            LedCx = tempLedCx,
                            LedCy = tempLedCy,
                            LedLum = tempLedLum
                        });
                        break;
                    case "whitepoint":   //W
                        LEDColorGamnut.ColorItemList.Add(new ColorItem
                        {
                            ColLedType = LedType.WColor,
                            LedCx = tempLedCx,
                            LedCy = tempLedCy,
                            LedLum = tempLedLum
                        });
                        break;
                }
            }

            //目标色域系数
            targetColorGamnut = new ColorGamutExtend();
            targetColorGamnut.ColorItemList = new List<ColorItem>();
            foreach (var item in jsonobj["TargetColorGamnut"].Children())
            {
                // Unlike the LED loop, values are parsed inside each case, so unrecognized target
                // properties are ignored. The name property sets ColorGamutName.
                var tmp = ((JProperty)item).Name.ToLower();
                switch (tmp)
                {
                    case "redpoint":   //R 
                        targetColorGamnut.ColorItemList.Add(new ColorItem
                        {
                            ColLedType = LedType.RColor,
                            LedCx = float.Parse(((JProperty)item).Value["x"].ToString()),
                            LedCy = float.Parse(((JProperty)item).Value["y"].ToString()),
                            LedLum = double.Parse(((JProperty)item).Value["lum"].ToString())
                        });
                        break;
                    case "greenpoint":   //G
                        targetColorGamnut.ColorItemList.Add(new ColorItem
                        {
                            ColLedType = LedType.GColor,
                            LedCx = float.Parse(((JProperty)item).Value["x"].ToString()),
                            LedCy = float.Parse(((JProperty)item).Value["y"].ToString()),
                            LedLum = double.Parse(((JProperty)item).Value["lum"].ToString())
                        });
                        break;
                    case "bluepoint":   //B
                        targetColorGamnut.ColorItemList.Add(new ColorItem
                        {
                            ColLedType = LedType.BColor,
                            LedCx = float.Parse(((JProperty)item).Value["x"].ToString()),
                            LedCy = float.Parse(((JProperty)item).Value["y"].ToString()),
                            LedLum = double.Parse(((JProperty)item).Value["lum"].ToString())
                        });
                        break;
                    case "whitepoint":   //W
                        targetColorGamnut.ColorItemList.Add(new ColorItem
                        {
                            ColLedType = LedType.WColor,
                            LedCx = float.Parse(((JProperty)item).Value["x"].ToString()),
                            LedCy = float.Parse(((JProperty)item).Value["y"].ToString()),
                            LedLum = double.Parse(((JProperty)item).Value["lum"].ToString())
                        });
                        break;
                    case "name":
                        targetColorGamnut.ColorGamutName = jsonobj["TargetColorGamnut"]["name"].ToString();
                        break;
                }
            }
            // _haveColorGamut must be true before GetDataByCoord runs, so that byte 0 of the block
            // is written as 0x05.
            _haveColorGamut = true;
            colorData = GetDataByCoord(LEDColorGamnut, targetColorGamnut);

            return true;
        }

        /// <summary>
        /// 智能色域转换为颜色管理下发数据
        /// </summary>
        /// <param name="originalInfo"></param>
        /// <param name="targetNameInfo"></param>
        /// <returns></returns>
        private static byte[] GetDataByCoord(ColorGamutExtend originalInfo, ColorGamutExtend targetNameInfo)
        {
            // GetColorGamutCoefficient shares this 256-byte layout and
            // GetColorGamutFromCoefficient reads it back. Bytes 0 to 2 are validity flags from
            // static state, 16 to 47 hold the source gamut, 48 to 63 a name and 64 to 95 the
            // target gamut. Each point takes 8 bytes: x and y as 2-byte values from
            // CovertDoubleToBtye, the integer part of Lum low byte first, then the fractional part
            // in 2 bytes.
            var data = new byte[0x100];
            //数据有效位
            data[0] = _haveColorGamut ? (byte)0x05 : (byte)0x00;
            data[1] = _haveGary ? (byte)0x05 : (byte)0x00;
            data[2] = _haveMG ? (byte)0x05 : (byte)0x00;

            originalInfo.ColorItemList.ForEach((c) =>
            {
                if (c.ColLedType == LedType.RColor)
                {
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCx), 0, data, 16, 2);
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCy), 0, data, 18, 2);
                    // Lum is split into integer and fraction. For 523.75, temp is 523 (0x020B), so
                    // data[20] is 0x0B and data[21] is 0x02, and 0.75 goes through
                    // CovertDoubleToBtye into bytes 22 and 23. Only the low 16 bits of the integer
                    // part are kept.
                    var temp = (int)c.LedLum;
                    data[20] = (byte)temp;
                    data[21] = (byte)(temp >> 8);
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedLum - temp), 0, data, 22, 2);
                }
                else if (c.ColLedType == LedType.GColor)
                {
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCx), 0, data, 24, 2);
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCy), 0, data, 26, 2);
                    var temp = (int)c.LedLum;
                    data[28] = (byte)temp;
                    data[29] = (byte)(temp >> 8);
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedLum - temp), 0, data, 30, 2);
                }
                else if (c.ColLedType == LedType.BColor)
                {
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCx), 0, data, 32, 2);
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCy), 0, data, 34, 2);
                    var temp = (int)c.LedLum;
                    data[36] = (byte)temp;
                    data[37] = (byte)(temp >> 8);
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedLum - temp), 0, data, 38, 2);
                }
                else if (c.ColLedType == LedType.WColor)
                {
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCx), 0, data, 40, 2);
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCy), 0, data, 42, 2);
                    var temp = (int)c.LedLum;
                    data[44] = (byte)temp;
                    data[45] = (byte)(temp >> 8);
                    Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedLum - temp), 0, data, 46, 2);
                }
            });

            // A null target gets a named placeholder and no points are written for it, so bytes 64
            // to 95 stay zero.
            if (targetNameInfo == null)   //默认自动为原始色域
            {
                targetNameInfo = new ColorGamutExtend();
                targetNameInfo.ColorGamutName = _targetName;
            }

            // Errors while writing the target are swallowed, so any target bytes written before
            // the failure are kept.
            try
            {
                targetNameInfo.ColorItemList.ForEach((c) =>
                {
                    if (c.ColLedType == LedType.RColor)
                    {
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCx), 0, data, 64, 2);
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCy), 0, data, 66, 2);
                        var temp = (int)c.LedLum;
                        data[68] = (byte)temp;
                        data[69] = (byte)(temp >> 8);
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedLum - temp), 0, data, 70, 2);
                    }
                    else if (c.ColLedType == LedType.GColor)
                    {
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCx), 0, data, 72, 2);
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCy), 0, data, 74, 2);
                        var temp = (int)c.LedLum;
                        data[76] = (byte)temp;
                        data[77] = (byte)(temp >> 8);
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedLum - temp), 0, data, 78, 2);
                    }
                    else if (c.ColLedType == LedType.BColor)
                    {
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCx), 0, data, 80, 2);
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCy), 0, data, 82, 2);
                        var temp = (int)c.LedLum;
                        data[84] = (byte)temp;
                        data[85] = (byte)(temp >> 8);
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedLum - temp), 0, data, 86, 2);
                    }
                    else if (c.ColLedType == LedType.WColor)
                    {
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCx), 0, data, 88, 2);
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedCy), 0, data, 90, 2);
                        var temp = (int)c.LedLum;
                        data[92] = (byte)temp;
                        data[93] = (byte)(temp >> 8);
                        Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(c.LedLum - temp), 0, data, 94, 2);
                    }
                });
            }
            catch (Exception)
            {
            }

            //原始色域名字
            if (!string.IsNullOrEmpty(_curOriginalName))
            {
                // The name is UTF-8 encoded and resized to exactly 16 bytes, padded with zeros or
                // cut if longer, so it fits bytes 48 to 63.
                byte[] originName = Encoding.UTF8.GetBytes(_curOriginalName);
                Array.Resize<byte>(ref originName, 16);
                Array.Copy(originName, 0, data, 48, originName.Length);
            }

            return data;
        }

        /// <summary>
        /// 获取采集系数
        /// </summary>
        /// <param name="imageEngineCollectInfo"></param>
        /// <returns></returns>
        public static PreciseGrayscaleCoef GetPreciseGrayscaleCoef(ImageEngineCollectInfo imageEngineCollectInfo)
        {
            // Builds a coefficient object from stored collection info. Null input, or input
            // without FineGrayInfo, returns null.
            var fineGrayInfo = imageEngineCollectInfo?.FineGrayInfo;
            var colorGamutInfo = imageEngineCollectInfo?.ColorGamutInfo;
            var imageQualityConfig = imageEngineCollectInfo?.ImageQualityConfig;
            if (fineGrayInfo == null)
            {
                return null;
            }
            PreciseGrayscaleCoef preciseGrayscaleCoef = new PreciseGrayscaleCoef();
            preciseGrayscaleCoef.RGrayCoefData = fineGrayInfo.RGrayCoeffs;
            preciseGrayscaleCoef.GGrayCoefData = fineGrayInfo.GGrayCoeffs;
            preciseGrayscaleCoef.BGrayCoefData = fineGrayInfo.BGrayCoeffs;
            preciseGrayscaleCoef.Magnitude = fineGrayInfo.Magnitudes;
            preciseGrayscaleCoef.IsHavePreciseGray = true;
            preciseGrayscaleCoef.RMeasure = fineGrayInfo.RMeasure;
            preciseGrayscaleCoef.GMeasure = fineGrayInfo.GMeasure;
            preciseGrayscaleCoef.BMeasure = fineGrayInfo.BMeasure;
            preciseGrayscaleCoef.RGray24bitCoefData = fineGrayInfo.RGray24bitCoeffs;
            preciseGrayscaleCoef.GGray24bitCoefData = fineGrayInfo.GGray24bitCoeffs;
            preciseGrayscaleCoef.BGray24bitCoefData = fineGrayInfo.BGray24bitCoeffs;
            preciseGrayscaleCoef.Magnitude24bit = fineGrayInfo.Magnitudes24bit;
            preciseGrayscaleCoef.Pwm_LutR = fineGrayInfo.Pwm_LutR;
            preciseGrayscaleCoef.Pwm_LutG = fineGrayInfo.Pwm_LutG;
            preciseGrayscaleCoef.Pwm_LutB = fineGrayInfo.Pwm_LutB;
            preciseGrayscaleCoef.Quantilize_Model = fineGrayInfo.Quantilize_Model;
            preciseGrayscaleCoef.Lute_white = fineGrayInfo.Lute_white;
            preciseGrayscaleCoef.Lute_white_index = fineGrayInfo.Lute_white_index;
            preciseGrayscaleCoef.LutWhiteLength = fineGrayInfo.LutWhiteLength;
            preciseGrayscaleCoef.CollectGrayDepth = fineGrayInfo.CollectGrayDepth;
            preciseGrayscaleCoef.GammaBitMax = fineGrayInfo.GammaBitMax;
            // Every link other than Link18 counts as a 24-bit link, Normal included.
            preciseGrayscaleCoef.Is24BitLink = fineGrayInfo.CollectLink == ImageLink.Link18 ? false : true;
            preciseGrayscaleCoef.ImageLink = (int)fineGrayInfo.CollectLink;
            if (imageEngineCollectInfo != null)
            {
                preciseGrayscaleCoef.GrayExtendBit = imageEngineCollectInfo.GrayExtendBit;
            }
            if (imageQualityConfig != null)
            {
                preciseGrayscaleCoef.IsCheckStartGrayLevel = imageQualityConfig.IsCheckStartGrayLevel;
                preciseGrayscaleCoef.SelectGrayLevelR = imageQualityConfig.SelectGrayLevelR;
                preciseGrayscaleCoef.SelectGrayLevelG = imageQualityConfig.SelectGrayLevelG;
                preciseGrayscaleCoef.SelectGrayLevelB = imageQualityConfig.SelectGrayLevelB;
                preciseGrayscaleCoef.SelectBitWide = imageQualityConfig.SelectBitWide;
                preciseGrayscaleCoef.SelectBitDepth = imageQualityConfig.SelectBitDepth;
            }
            // Gamut data is encoded only when both gamuts are present. Gray is flagged valid and
            // MG is not, and the custom flag is set when ON_OFF_State.ColorIndex is 10 or more.
            // Both gamut switches are then turned on.
            if (colorGamutInfo?.LEDColorGamnut != null && colorGamutInfo?.TargetColorGamnut != null)
            {
                preciseGrayscaleCoef.ColorManageData = GetColorGamutCoefficient(colorGamutInfo.LEDColorGamnut, colorGamutInfo.TargetColorGamnut, true, true, false, ON_OFF_State.Instance.ColorIndex >= 10);
                preciseGrayscaleCoef.IsHaveColorGamut = true;
                preciseGrayscaleCoef.IsOpenColorGamut = true;
            }

            return preciseGrayscaleCoef;
        }

        /// <summary>
        /// 颜色管理坐标转换为字节数组
        /// </summary>
        /// <param name="originalInfo"></param>
        /// <param name="targetNameInfo"></param>
        /// <param name="haveColorGamut"></param>
        /// <returns></returns>
        public static byte[] GetColorGamutCoefficient(ColorGamut originalInfo, ColorGamut targetNameInfo, bool haveColorGamut, bool haveGary, bool haveMG, bool isCustom = false)
        {
            //命令头，数据有效位，预留长度
            var data = new byte[0x100]; // 256位
            //数据有效位
            data[0] = haveColorGamut ? (byte)0x05 : (byte)0x00;   //颜色管理
            // Encodes two ColorGamut objects into the layout that GetDataByCoord uses, but takes
            // the validity flags from the arguments instead of static state. It also writes the
            // target name at byte 48, a custom-gamut flag at 97 and a colour temperature at 98 and
            // 99.
            data[1] = haveGary ? (byte)0x05 : (byte)0x00;   //high精度灰度
            data[2] = haveMG ? (byte)0x05 : (byte)0x00;   //玻璃MG扫描数据

            // Any exception during the coordinate writes, including a null originalInfo or a null
            // point, is logged and the method carries on, so callers still get a block with the
            // later fields filled.
            try
            {
                //原始色域 
                //r 
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.RedPoint.X), 0, data, 16, 2);  //X坐标
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.RedPoint.Y), 0, data, 18, 2);//Y坐标
                var tempValue = (int)originalInfo.RedPoint.Lum;
                data[20] = (byte)tempValue;
                data[21] = (byte)(tempValue >> 8);
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.RedPoint.Lum - tempValue), 0, data, 22, 2);// 提升量
                                                                                                                               //g 
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.GreenPoint.X), 0, data, 24, 2);//X坐标
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.GreenPoint.Y), 0, data, 26, 2); //Y坐标
                tempValue = (int)originalInfo.GreenPoint.Lum;
                data[28] = (byte)tempValue;
                data[29] = (byte)(tempValue >> 8);
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.GreenPoint.Lum - tempValue), 0, data, 30, 2);// 提升量
                                                                                                                                //b 
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.BluePoint.X), 0, data, 32, 2);//X坐标
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.BluePoint.Y), 0, data, 34, 2);//Y坐标
                tempValue = (int)originalInfo.BluePoint.Lum;
                data[36] = (byte)tempValue;
                data[37] = (byte)(tempValue >> 8);
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.BluePoint.Lum - tempValue), 0, data, 38, 2);// 提升量

                //w 
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.WhitePoint.X), 0, data, 40, 2);//X坐标
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.WhitePoint.Y), 0, data, 42, 2);//Y坐标
                tempValue = (int)originalInfo.WhitePoint.Lum;
                data[44] = (byte)tempValue;
                data[45] = (byte)(tempValue >> 8);
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(originalInfo.WhitePoint.Lum - tempValue), 0, data, 46, 2);// 提升量

                // Replacing a null target here also means the name and custom-flag steps below see
                // a non-null target, provided this line was reached.
                if (targetNameInfo == null)   //默认自动为原始色域
                {
                    targetNameInfo = new ColorGamut();
                }
                //目标色域 
                //r 
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.RedPoint.X), 0, data, 64, 2);  //X坐标
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.RedPoint.Y), 0, data, 66, 2);//Y坐标
                tempValue = (int)targetNameInfo.RedPoint.Lum;
                data[68] = (byte)tempValue;
                data[69] = (byte)(tempValue >> 8);
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.RedPoint.Lum - tempValue), 0, data, 70, 2);// 提升量
                                                                                                                                 //g 
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.GreenPoint.X), 0, data, 72, 2);//X坐标
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.GreenPoint.Y), 0, data, 74, 2); //Y坐标
                tempValue = (int)targetNameInfo.GreenPoint.Lum;
                data[76] = (byte)tempValue;
                data[77] = (byte)(tempValue >> 8);
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.GreenPoint.Lum - tempValue), 0, data, 78, 2);// 提升量
                                                                                                                                  //b 
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.BluePoint.X), 0, data, 80, 2);//X坐标
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.BluePoint.Y), 0, data, 82, 2);//Y坐标
                tempValue = (int)targetNameInfo.BluePoint.Lum;
                data[84] = (byte)tempValue;
                data[85] = (byte)(tempValue >> 8);
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.BluePoint.Lum - tempValue), 0, data, 86, 2);// 提升量

                //w 
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.WhitePoint.X), 0, data, 88, 2);//X坐标
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.WhitePoint.Y), 0, data, 90, 2);//Y坐标
                tempValue = (int)targetNameInfo.WhitePoint.Lum;
                data[92] = (byte)tempValue;
                data[93] = (byte)(tempValue >> 8);
                Array.Copy(ColorManagerDataConvert.CovertDoubleToBtye(targetNameInfo.WhitePoint.Lum - tempValue), 0, data, 94, 2);// 提升量
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(new Common.Log.MsgInfo()
                {
                    Content = "下发软件空间失败." + e.Message + e.StackTrace,
                    FileNamePath = PathEnum.AppPath
                });
            }
            //色域名字索引号
            if (targetNameInfo != null && targetNameInfo.Name != null)
            {
                // A target named original maps to an empty name, so the 16 name bytes are all
                // zero. Any other name is UTF-8 encoded and padded or cut to 16 bytes.
                string tName = targetNameInfo.Name.DeepCopy();
                if (tName == "original") tName = "";
                if (tName == "DCI-P3")
                {
                    tName = "DCI-P3(D63)";//无法修改为D65，有硬编码
                }
                byte[] targetName = Encoding.UTF8.GetBytes(tName);
                Array.Resize<byte>(ref targetName, 16);
                Array.Copy(targetName, 0, data, 48, targetName.Length);
            }

            // Byte 97 is 0x05 only when isCustom is true and either gamut is null or both have
            // non-empty names. For example, isCustom with names Original and Rec709 gives 0x05,
            // while a target without a name gives 0.
            data[97] = (targetNameInfo == null || originalInfo == null ||
                (!string.IsNullOrEmpty(targetNameInfo.Name) && !string.IsNullOrEmpty(originalInfo.Name))) && isCustom
                ? (byte)0x05 : (byte)00;
            //色温
            if (originalInfo != null && originalInfo.WhitePoint != null)
            {
                // The temperature is derived from the source white point. The second item is
                // written as a 16-bit value, low byte at 98, only when a tuple is returned and its
                // first item is not negative.
                var wTemperature = ColorManagerCoefConvert.GetTemperatureFromXY(originalInfo.WhitePoint.X, originalInfo.WhitePoint.Y);
                if (wTemperature != null && wTemperature.Item1 >= 0)
                {
                    var wTemArr = new byte[2];
                    wTemArr[0] = (byte)wTemperature.Item2;
                    wTemArr[1] = (byte)((int)wTemperature.Item2 >> 8);
                    Array.Copy(wTemArr, 0, data, 98, 2);
                }
            }
            return data;
        }

        /// <summary>
        /// 解析系数文件
        /// </summary>
        /// <param name="data"></param>
        /// <param name="originalInfo"></param>
        /// <param name="targetNameInfo"></param>
        /// <returns></returns>
        public static bool GetColorGamutFromCoefficient(byte[] data, out ColorGamut originalInfo, out ColorGamut targetNameInfo)
        {
            // Both outputs are allocated with four empty points before any check, so callers
            // receive usable objects even when the method returns false.
            originalInfo = new ColorGamut() { RedPoint = new OneColorPoint(), GreenPoint = new OneColorPoint(), BluePoint = new OneColorPoint(), WhitePoint = new OneColorPoint() };
            targetNameInfo = new ColorGamut() { RedPoint = new OneColorPoint(), GreenPoint = new OneColorPoint(), BluePoint = new OneColorPoint(), WhitePoint = new OneColorPoint() };

            // The block must be at least 256 bytes long and carry 0x05 in byte 0; otherwise
            // nothing is decoded.
            if (data == null || data.Length < 256)
            {
                return false;
            }
            //数据有效位
            if (data[0] != (byte)0x05)//颜色管理
            {
                return false;
            }

            try
            {
                //原始色域 
                //r 
                originalInfo.RedPoint.X = ColorManagerDataConvert.CovertToDouble(data[17], data[16]);//X坐标
                originalInfo.RedPoint.Y = ColorManagerDataConvert.CovertToDouble(data[19], data[18]);//Y坐标
                originalInfo.RedPoint.Lum = (double)((data[21] << 8) | data[20]) + ColorManagerDataConvert.CovertToDouble(data[23], data[22]); // 提升量
                                                                                                                                                
                //g 
                originalInfo.GreenPoint.X = ColorManagerDataConvert.CovertToDouble(data[25], data[24]);//X坐标
                originalInfo.GreenPoint.Y = ColorManagerDataConvert.CovertToDouble(data[27], data[26]); //Y坐标
                originalInfo.GreenPoint.Lum = (double)((data[29] << 8) | data[28]) + ColorManagerDataConvert.CovertToDouble(data[31], data[30]); // 提升量
                //b 
                originalInfo.BluePoint.X = ColorManagerDataConvert.CovertToDouble(data[33], data[32]);//X坐标
                originalInfo.BluePoint.Y = ColorManagerDataConvert.CovertToDouble(data[35], data[34]);//Y坐标
                originalInfo.BluePoint.Lum = (double)((data[37] << 8) | data[36]) + ColorManagerDataConvert.CovertToDouble(data[39], data[38]);// 提升量

                //w 
                originalInfo.WhitePoint.X = ColorManagerDataConvert.CovertToDouble(data[41], data[40]);//X坐标
                originalInfo.WhitePoint.Y = ColorManagerDataConvert.CovertToDouble(data[43], data[42]);//Y坐标
                originalInfo.WhitePoint.Lum = (double)((data[45] << 8) | data[44]) + ColorManagerDataConvert.CovertToDouble(data[47], data[46]);
                //目标色域 
                //r 
                targetNameInfo.RedPoint.X = ColorManagerDataConvert.CovertToDouble(data[65], data[64]);  //X坐标
                targetNameInfo.RedPoint.Y = ColorManagerDataConvert.CovertToDouble(data[67], data[66]);//Y坐标
                targetNameInfo.RedPoint.Lum = (double)((data[69] << 8) | data[68]) + ColorManagerDataConvert.CovertToDouble(data[71], data[70]); // 提升量
                                                                                                                                             
                //g 
                targetNameInfo.GreenPoint.X = ColorManagerDataConvert.CovertToDouble(data[73], data[72]); //X坐标
                targetNameInfo.GreenPoint.Y = ColorManagerDataConvert.CovertToDouble(data[75], data[74]);//Y坐标
                targetNameInfo.GreenPoint.Lum = (double)((data[77] << 8) | data[76]) + ColorManagerDataConvert.CovertToDouble(data[79], data[78]);// 提升量

                //b 
                targetNameInfo.BluePoint.X = ColorManagerDataConvert.CovertToDouble(data[81], data[80]);   //X坐标
                targetNameInfo.BluePoint.Y = ColorManagerDataConvert.CovertToDouble(data[83], data[82]);//Y坐标
                targetNameInfo.BluePoint.Lum = (double)((data[85] << 8) | data[84]) + ColorManagerDataConvert.CovertToDouble(data[87], data[86]);// 提升量

                //w 
                targetNameInfo.WhitePoint.X = ColorManagerDataConvert.CovertToDouble(data[89], data[88]);//X坐标
                targetNameInfo.WhitePoint.Y = ColorManagerDataConvert.CovertToDouble(data[91], data[90]);//Y坐标
                targetNameInfo.WhitePoint.Lum = (double)((data[93] << 8) | data[92]) + ColorManagerDataConvert.CovertToDouble(data[95], data[94]);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查接收卡中图像引擎是否与标定数据对应，并处理图像引擎参数数据
        /// </summary>
        /// <param name="receiverCard">接收卡对象（单个）</param>
        public static void CheckImageEngineParam(ReceiverCard receiverCard)
        {
            // Rebuilds the card's ChipListImageQuality map from MutiModeCalibrationInfo unless an
            // existing entry already carries a completion flag. Keys and values are stored as JSON
            // strings of CollectModelParent and ImageEngineCollectInfo.
            if (receiverCard == null) return;

            try
            {
                // Entries parsed from the existing map are kept only so their ImageQualityConfig
                // can be looked up when the new entries are built.
                Dictionary<CollectModelParent, ImageEngineCollectInfo> chipListImageQuality = new Dictionary<CollectModelParent, ImageEngineCollectInfo>();
                //判断是否有映射关系
                if (receiverCard.ChipListImageQuality != null && receiverCard.ChipListImageQuality.Count > 0)
                {
                    // Any key with IsComplete set ends the method with no rebuild, so an existing
                    // mapping takes priority over the multi-mode list.
                    foreach (var item in receiverCard.ChipListImageQuality)
                    {
                        CollectModelParent collectModel = JsonHelper.FromJson<CollectModelParent>(item.Key.ToString());
                        ImageEngineCollectInfo imageEngineCollectInfo = JsonHelper.FromJson<ImageEngineCollectInfo>(item.Value.ToString());
                        if (collectModel != null && imageEngineCollectInfo != null)
                        {
                            chipListImageQuality.Add(collectModel, imageEngineCollectInfo);
                        }
                        if (collectModel != null && collectModel.IsComplete.HasValue)   //优先使用映射关系
                        {
                            return;
                        }
                    }
                }
                // Without multi-mode calibration data, the existing map is left as it is, even
                // when none of its keys was complete.
                if (receiverCard.MutiModeCalibrationInfo != null && receiverCard.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList != null && receiverCard.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Count > 0)
                {
                    Dictionary<object, object> dictionary = new Dictionary<object, object>();
                    foreach (var item in receiverCard.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList)
                    {
                        if (item.PreciseGrayscaleCoefsList == null || !(item.PreciseGrayscaleCoefsList.Count > 0)) continue;
                        foreach (var item1 in item.PreciseGrayscaleCoefsList)
                        {
                            CollectModelParent collectModel = new CollectModelParent();
                            // A fixed frequency uses FixedValue; any other frequency type uses the
                            // top of its range, RangeValueMax.
                            collectModel.CollectHz = item1.FrequencyType == FrequencyTypeEnum.Fixed ? item1.FixedValue : item1.RangeValueMax;
                            collectModel.ModeName = item.ModeName;

                            ImageEngineCollectInfo imageEngineCollectInfo = new ImageEngineCollectInfo();
                            imageEngineCollectInfo.FineGrayInfo = new LEDFineGrayInfo();
                            imageEngineCollectInfo.FineGrayInfo.RGrayCoeffs = item1.RGrayCoefData;
                            imageEngineCollectInfo.FineGrayInfo.GGrayCoeffs = item1.GGrayCoefData;
                            imageEngineCollectInfo.FineGrayInfo.BGrayCoeffs = item1.BGrayCoefData;
                            imageEngineCollectInfo.FineGrayInfo.Magnitudes = item1.Magnitude;
                            imageEngineCollectInfo.FineGrayInfo.RGray24bitCoeffs = item1.RGray24bitCoefData;
                            imageEngineCollectInfo.FineGrayInfo.GGray24bitCoeffs = item1.GGray24bitCoefData;
                            imageEngineCollectInfo.FineGrayInfo.BGray24bitCoeffs = item1.BGray24bitCoefData;
                            imageEngineCollectInfo.FineGrayInfo.Magnitudes24bit = item1.Magnitude24bit;
                            imageEngineCollectInfo.FineGrayInfo.Pwm_LutR = item1.Pwm_LutR;
                            imageEngineCollectInfo.FineGrayInfo.Pwm_LutG = item1.Pwm_LutG;
                            imageEngineCollectInfo.FineGrayInfo.Pwm_LutB = item1.Pwm_LutB;
                            imageEngineCollectInfo.FineGrayInfo.Quantilize_Model = item1.Quantilize_Model;
                            imageEngineCollectInfo.FineGrayInfo.Lute_white = item1.Lute_white;
                            imageEngineCollectInfo.FineGrayInfo.Lute_white_index = item1.Lute_white_index;
                            imageEngineCollectInfo.FineGrayInfo.LutWhiteLength = item1.LutWhiteLength;
                            imageEngineCollectInfo.FineGrayInfo.GammaBitMax = item1.GammaBitMax;
                            imageEngineCollectInfo.FineGrayInfo.CollectGrayDepth = item1.CollectGrayDepth;
                            imageEngineCollectInfo.GrayExtendBit = item1.GrayExtendBit;
                            imageEngineCollectInfo.FineGrayInfo.CollectLink = (ImageLink)item1.ImageLink;
                            // ImageLink codes above 1 count as 24-bit links, so codes 2, 3 and 4
                            // from the default loaders above all set Is24BitLink.
                            imageEngineCollectInfo.FineGrayInfo.Is24BitLink = item1.ImageLink > 1;
                            if (imageEngineCollectInfo.ImageQualityConfig != null)
                            {
                                imageEngineCollectInfo.ImageQualityConfig.IsCheckStartGrayLevel = item1.IsCheckStartGrayLevel;
                                imageEngineCollectInfo.ImageQualityConfig.SelectGrayLevelR = item1.SelectGrayLevelR;
                                imageEngineCollectInfo.ImageQualityConfig.SelectGrayLevelG = item1.SelectGrayLevelG;
                                imageEngineCollectInfo.ImageQualityConfig.SelectGrayLevelB = item1.SelectGrayLevelB;
                                imageEngineCollectInfo.ImageQualityConfig.SelectBitWide = item1.SelectBitWide;
                                imageEngineCollectInfo.ImageQualityConfig.SelectBitDepth = item1.SelectBitDepth;
                            }
                            // IsComplete records whether the stored ColorManageData decodes as a
                            // valid gamut block. A mode without gamut data is still added, but
                            // marked false.
                            ColorGamut origin, target;
                            //色域
                            if (GetColorGamutFromCoefficient(item1.ColorManageData, out origin, out target))
                            {
                                imageEngineCollectInfo.ColorGamutInfo = new LEDColorGamutInfo();
                                imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut = origin;
                                imageEngineCollectInfo.ColorGamutInfo.TargetColorGamnut = target;
                                collectModel.IsComplete = true;
                            }
                            else
                            {
                                collectModel.IsComplete = false;
                            }
                            if (chipListImageQuality != null && chipListImageQuality.Count > 0)
                            {
                                // The previous entry with the same frequency and mode name
                                // supplies ImageQualityConfig, replacing anything set above, so
                                // existing configuration survives the rebuild.
                                var collectModelParent = chipListImageQuality.Keys.ToList().Find(model => model.CollectHz == collectModel.CollectHz && model.ModeName == collectModel.ModeName);
                                if (collectModelParent != null)
                                {
                                    imageEngineCollectInfo.ImageQualityConfig = chipListImageQuality[collectModelParent].ImageQualityConfig;
                                }
                            }
                            // Two calibrations that serialize to the same key make Add throw. The
                            // catch below only writes a debug line, and the card's map stays
                            // unchanged.
                            dictionary.Add(JsonHelper.ToJson(collectModel, false), JsonHelper.ToJson(imageEngineCollectInfo, false));
                        }
                    }
                    // The map is assigned only after every entry has been built, so a failure
                    // partway through leaves the old map in place.
                    receiverCard.ChipListImageQuality = dictionary;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 根据intbit值获取图像采集链路的枚举值
        /// </summary>
        public static ImageLink GetImageLinkFromBit(int imageLink)
        {
            // Maps a bit count to its link enum: 18, 20, 22 and 24 match, and any other number,
            // such as 16, gives Normal.
            ImageLink imageLinkE = ImageLink.Normal;
            switch (imageLink)
            {
                case 18:
                    imageLinkE = ImageLink.Link18;
                    break;
                case 20:
                    imageLinkE = ImageLink.Link20;
                    break;
                case 22:
                    imageLinkE = ImageLink.Link22;
                    break;
                case 24:
                    imageLinkE = ImageLink.Link24;
                    break;
            }
            return imageLinkE;
        }

        /// <summary>
        /// 根据图像采集链路的枚举值获取链路bit位值
        /// </summary>
        public static int GetIntImageLinkBit(this ImageLink imageLink)
        {
            // Inverse of GetImageLinkFromBit for the four bit links. Normal and any other value
            // give 0, which the messages in CheckImage then show as 0bit.
            int imageLinkE = 0;
            switch (imageLink)
            {
                case ImageLink.Link24:
                    imageLinkE = 24;
                    break;
                case ImageLink.Link22:
                    imageLinkE = 22;
                    break;
                case ImageLink.Link20:
                    imageLinkE = 20;
                    break;
                case ImageLink.Link18:
                    imageLinkE = 18;
                    break;
            }
            return imageLinkE;
        }

        /// <summary>
        /// 检查传入的画质引擎链路（枚举）是否与下位机程序链路（枚举）兼容/能够通迅
        /// </summary>
        /// <param name="imageLink"></param>
        /// <param name="programImageLink"></param>
        /// <returns></returns>
        public static bool IsImageLinkCompatible(ImageLink imageLink, int programImageLink)
        {
            // Compares a link enum with a numeric link code. Normal accepts any code of 1 or more,
            // Link24 only 4, Link20 only 2, Link22 only 3, and Link18 any nonzero code below 4.
            // For example, Link18 with 3 is compatible and Link24 with 3 is not.
            if (imageLink == ImageLink.Normal)
            {
                return (programImageLink >= 1);
            }
            else if (imageLink == ImageLink.Link24)
            {
                return (programImageLink == 4);
            }
            else if (imageLink == ImageLink.Link18)
            {
                return (programImageLink < 4 && programImageLink != 0);
            }
            else if (imageLink == ImageLink.Link20)
            {
                return programImageLink == 2;
            }
            else if (imageLink == ImageLink.Link22)
            {
                return programImageLink == 3;
            }
            else
                return false;
        }

        /// <summary>
        /// 检查接收卡是否运行中的程序是否与画质引擎兼容
        /// </summary>
        /// <param name="deviceFunctionData">运行中的程序的功能位byte数组 (如果有值代表调用的接收卡是否有正在运行的程序)</param>
        /// <returns></returns>
        public static bool CheckImage(System.Tuple<PackageResult, byte[]> deviceFunctionData)
        {
            // Checks the current calibration's link against both the program bound to the receiver
            // card and the program running on the card, and asks before sending when either does
            // not match. It returns false only when the card cannot be read or the dialog returns
            // 1, since isSuccess is never cleared.
            var isSuccess = true;
            int programImageLink = 0;
            //获取当前绑定的程序
            if (CommonConstValue.Instance.ReceiverCardInstance.Program.IniInfo.FunctionBytes != null)
            {
                programImageLink = FunctionHelper.GetImageLinkFromFunctionData(CommonConstValue.Instance.ReceiverCardInstance.Program.IniInfo.FunctionBytes);
            }
            int nowImageLink = ImageEngineHelper.GetCurrentImageLinkFromCard(null);

            // With no current calibration link, or no known program link, there is nothing to
            // compare, so sending proceeds.
            if (nowImageLink == 0 || programImageLink < 1)   //此时无需检查
            {
                return isSuccess;
            }
            string tipStr = string.Empty;
            // The current link code is cast straight to the enum before the comparison.
            bool isCompatible = IsImageLinkCompatible((ImageLink)nowImageLink, programImageLink);

            // A failed or empty read of the card's function bytes stops the send with an error
            // box.
            int deviceLink = 0;
            //读取下位机功能值
            if (deviceFunctionData.Item1 == PackageResult.Success && deviceFunctionData.Item2 != null)
            {
                deviceLink = FunctionHelper.GetImageLinkFromFunctionData(deviceFunctionData.Item2);
            }
            else
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("接收卡处于未连接状态，请重新选择设备!", "CabinetStr_DeviceDisconnect"), NovaMessageBoxImage.Error);
                return false;
            }
            bool isDeviceCompatible = IsImageLinkCompatible((ImageLink)nowImageLink, deviceLink);
            int nowCollectLinkBit = GetIntImageLinkBit((ImageLink)nowImageLink);
            int programImageLinkBit = GetIntImageLinkBit((ImageLink)programImageLink);
            int deviceImageLinkBit = GetIntImageLinkBit((ImageLink)deviceLink);

            bool isBreak = false;

            // The message follows a fixed priority: both mismatched first, then a card mismatch
            // alone, then a bound-program mismatch alone.
            if (!isCompatible && !isDeviceCompatible)
            {
                tipStr = string.Format(ModeBase.GetLangStrEx("当前绑定的程序（{0}bit）与接收卡程序（{1}bit）不兼容，与标定数据（{2}bit）也不兼容，发送时会关闭画质引擎效果。 建议您升级接收卡程序。", "CabinetStr_SendImageDisMatchProgramAndDevice"), programImageLinkBit,deviceImageLinkBit,nowCollectLinkBit);
                isBreak = true;
            }
            else if (!isDeviceCompatible)
            {
                tipStr = string.Format(ModeBase.GetLangStrEx("当前标定数据（{0}bit）与接收卡程序（{1}bit）不兼容，发送时会关闭画质引擎效果。 建议您升级接收卡程序。", "CabinetStr_SendImageDisMatchDevice"), nowCollectLinkBit, deviceImageLinkBit);
                isBreak = true;
            }
            else if (!isCompatible)
            {
                tipStr = string.Format(ModeBase.GetLangStrEx("当前标定数据（{0}bit）与接收卡程序（{1}bit）不兼容，发送时会关闭画质引擎效果。 建议您重新标定。", "CabinetStr_SendImageDisMatchProgram"), nowCollectLinkBit, programImageLinkBit);
                isBreak = true;
            }
            if (isBreak)
            {
                int rtnValue = NovaMessageBox.ShowAndRidioSelect(ModeBase.GetLangStrEx("提示", "Window_TipTitle"), tipStr, ModeBase.GetLangStrEx("继续发送", "Cabinet_ContinueSend"), ModeBase.GetLangStrEx("取消", "Cabinet_Cancel"), "", NovaMessageBoxImage.Warning);
                // A dialog result of 1 abandons the send. Any other result continues with the
                // image-quality features turned off.
                if (rtnValue == 1)
                {
                    return false;
                }
                Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsXbitEN = false;
                Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsGrayCoefficientEN = false;

                // ToList takes a snapshot because values stored as JSON strings are replaced in
                // the dictionary during the loop. Values held as objects are changed in place and
                // need no write-back.
                foreach (var item in CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.ToList())
                {
                    ImageEngineCollectInfo imageEngineCollectInfo = null;
                    if (!(item.Value is ImageEngineCollectInfo))
                    {
                        imageEngineCollectInfo = JsonHelper.FromJson<ImageEngineCollectInfo>(item.Value.ToString());
                    }
                    else
                    {
                        imageEngineCollectInfo = (ImageEngineCollectInfo)item.Value;
                    }
                    // The three IsO flags are cleared only for entries that carry an
                    // ImageQualityConfig.
                    if (imageEngineCollectInfo.ImageQualityConfig != null)
                    {
                        imageEngineCollectInfo.ImageQualityConfig.IsOGrayscale = false;
                        imageEngineCollectInfo.ImageQualityConfig.IsOMagicGray = false;
                        imageEngineCollectInfo.ImageQualityConfig.IsO22bit = false;
                        if (!(item.Value is ImageEngineCollectInfo))
                        {
                            CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality[item.Key] = JsonHelper.ToJson(imageEngineCollectInfo, false);
                        }
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// 检查程序含义与下位机是否匹配
        /// </summary>
        /// <param name="programLink">视频发送平台程序内部记录值</param>
        /// <param name="deviceFunctionData">功能位byte数组（接收卡板卡读取功能）</param>
        /// <param name="deviceLink">返回：接收卡功能值枚举</param>
        /// <returns>是否匹配</returns>
        public static bool CheckProgramMatchDevice(int programLink, System.Tuple<PackageResult, byte[]> deviceFunctionData, out int deviceLink)
        {
            // Unlike IsImageLinkCompatible, this requires exact equality. A failed read leaves
            // deviceLink at 0, so it can only match a programLink of 0.
            deviceLink = 0;
            //读取下位机功能值
            if (deviceFunctionData.Item1 == PackageResult.Success && deviceFunctionData.Item2 != null)
            {
                deviceLink = FunctionHelper.GetImageLinkFromFunctionData(deviceFunctionData.Item2);
            }
            bool isCompatible = programLink == deviceLink;
            return isCompatible;
        }
    }
}
