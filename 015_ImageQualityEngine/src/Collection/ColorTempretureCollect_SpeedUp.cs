/*
 * Runs a faster fine-gray color temperature compensation. It takes the LED parameter block passed
 * as the sixth start parameter and keeps a working copy in an unmanaged buffer, which
 * FineGrayDLL_SpeedUp routines update between rounds of light-gun measurements. Collection asks
 * the native library for a list of gray indices, maps them through standerlutwhite to drive levels
 * and runs pre-training rounds; it then repairs the result against the full parameter block,
 * regenerates the list and runs the main rounds. Each round shows every drive level on screen,
 * reads x, y and luminance, passes the readings to a native compensation call, reads the buffer
 * back and uploads coefficients and magnitudes to the hardware. Intermediate data goes under
 * FineGraySpeedUpOutputFilePath, in folder W1 for pre-training, W2 after the repair and W3 for the
 * main rounds.
 */
using CA410;
using Commom.Helper;
using Common.ImageQuality;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;
using Common.Log;
using Common.Params;
using Controls.MessageBox;
using ImageQuality;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.Model;
using Nova.SampleFrameWork.Utilities;
using ProtocalLibComomon;
using IQLinkCommond = ProtocalLibComomon.PackageResult;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace ImageQualityEngine.Collection
{
    /// <summary>
    /// 色温补偿采集  加速版
    /// </summary>
    public class ColorTempretureCollect_SpeedUp : ColorTempretureCollect
    {
        #region 全局变量




        /// <summary>
        /// The parameter block exactly as the caller passed it; it is used only as the second
        /// structure given to ColTemComRepair.
        /// </summary>
        private LED_parameters Gray_lED_Parameters;

        /// <summary>
        /// Working block holding only the fields copied in StartCollectAsync. It is marshalled into
        /// intPtr once, then re-read from intPtr after the repair and after each compensation call,
        /// so the files and uploads use what the native library wrote back.
        /// </summary>
        private LED_parameters lED_Parameters;

        /// <summary>
        /// Unmanaged buffer the size of one LED_parameters, allocated when the object is created.
        /// Every native repair and compensation call in this class reads and writes the parameter
        /// block through it.
        /// </summary>
        private IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LED_parameters)));

        /// <summary>BindGray数组</summary>
        private int[] bind_gray;
        /// <summary> 梯度数组大小 </summary>
        private int bind_grarSize = 0;

        /// <summary>精细灰度DLL中梯度数组</summary>
        private int[] firstBindGray;

        /// <summary>精细灰度DLL中梯度数组大小</summary>
        private int firstBindGrayLength;



        /// <summary>bindGray索引对应采集到的亮度值</summary>
        private uint[] bindGrayCollect;

        /// <summary>精细灰度DLL中梯度数组2</summary>
        private int[] bind_gray2;

        /// <summary> 精细灰度DLL中梯度数组大小2 </summary>
        private int bind_graySize2 = 0;


        #endregion 全局变量

        #region 公共方法
        /// <summary>
        /// 开始色温补偿采集 异步调用
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isAutoCollect"></param>
        /// <param name="pars"></param>
        public override void StartCollectAsync(Action<ICollectable, object, string> action, bool isAutoCollect = true, params object[] pars)
        {
            /****************************一代色温参数【】*****************/
            if (pars == null || pars.Count() != 6)
            {
                // Without fine gray's parameter block there is nothing to adjust: the job ends
                // failed and says so, as the base does.
                CollectState = CollectStateEnum.Canceled;
                action?.Invoke(this, _colorTemptureCompsention, LangStrResource.ModeBase.GetLangStrEx("色温采集结束", "img_CollectClrDataComp"));
                return;
            }

            // Local default block, replaced only when the sixth element really is an
            // LED_parameters.
            LED_parameters ledPar = new LED_parameters();
            // For any other type of sixth element, neither parameter field is set here, and the
            // base collection still starts with the values they already held.
            if (pars[5] is LED_parameters)
            {
                ledPar = (LED_parameters)pars[5];


                // The full caller block is kept for the repair step in Collection.
                this.Gray_lED_Parameters = ledPar;

                // A fresh block that gets only the fields listed below; every other field keeps
                // its default until the native library writes it. UploadGrayCoef reads fields that
                // are not copied here, such as the extend targets and the 24-bit arrays, but it
                // only runs after a read-back from intPtr.
                this.lED_Parameters = new LED_parameters();

                lED_Parameters.ngrayLevel = ledPar.ngrayLevel;
                lED_Parameters.lowmidhigh = ledPar.lowmidhigh;                          //校正亮度
                lED_Parameters.lowngrayuniformity_r = ledPar.lowngrayuniformity_r;
                lED_Parameters.visualrefreshrate = ledPar.visualrefreshrate;            //刷新率
                lED_Parameters.fieldfrequency = ledPar.fieldfrequency;                  //场频
                lED_Parameters.gammaMax = ledPar.gammaMax;
                lED_Parameters.steplength = ledPar.steplength;                         //步长
                lED_Parameters.standerlut = ledPar.standerlut;
                lED_Parameters.standerlutsize = ledPar.standerlutsize;                  //标定RGB灰阶数量
                lED_Parameters.standerlutwhite = ledPar.standerlutwhite;                //白
                lED_Parameters.standerlutwhitesize = ledPar.standerlutwhitesize;
                lED_Parameters.reddata = ledPar.reddata;                                //红色数据
                lED_Parameters.greendata = ledPar.greendata;                            //绿色数据
                lED_Parameters.bluedata = ledPar.bluedata;                              //蓝色数据
                lED_Parameters.redlumtarget = ledPar.redlumtarget;                     //计算之后的红亮度
                lED_Parameters.greenlumtarget = ledPar.greenlumtarget;                 //计算之后的绿亮度
                lED_Parameters.bluelumtarget = ledPar.bluelumtarget;                   //计算之后的蓝亮度
                lED_Parameters.coefcalired22bit = ledPar.coefcalired22bit;              //计算之后的红系数
                lED_Parameters.coefcaligreen22bit = ledPar.coefcaligreen22bit;          //计算之后的绿系数
                lED_Parameters.coefcaliblue22bit = ledPar.coefcaliblue22bit;            //计算之后的蓝系数

                lED_Parameters.coefcalired = ledPar.coefcalired;                        //计算之后的红系数
                lED_Parameters.coefcaligreen = ledPar.coefcaligreen;                    //计算之后的绿系数
                lED_Parameters.coefcaliblue = ledPar.coefcaliblue;                      //计算之后的蓝系数
                lED_Parameters.CaliLUTSubSecMagBits = ledPar.CaliLUTSubSecMagBits;      //校正LUT表格mag
            }

            // The base class runs its shared start sequence with the same arguments.
            base.StartCollectAsync(action, isAutoCollect, pars);
        }
        #endregion



        #region 精细灰度色温补偿算法

        /// <summary>
        /// 精细灰度采集
        /// </summary>
        /// <returns>采集结果[true：成功；fale：失败]</returns>
        protected override unsafe bool Collection()
        {
            try
            {

                //获取数据Bind_Gray  
                bind_gray = new int[1021];
                // The size is passed by ref, so it is reset to 0 and the native call reports how
                // many of the 1021 slots it filled.
                bind_grarSize = 0;


                // fixed pins the array so the native call can write into it through a raw pointer.
                fixed (int* bind_Gray_Ptr = &bind_gray[0])
                {
                    // Fills bind_gray with indices into standerlutwhite, starting from the
                    // configured pre-train white start index, and sets bind_grarSize to the count.
                    FineGrayDLL_SpeedUp.ColTemComGetBindnGray(ImageQualityConstConfigValue.Instance.Tempreture_PreTrainWhiteStartIndex, bind_Gray_Ptr, ref bind_grarSize);
                }


                //备份DLL初始梯度数组
                firstBindGray = bind_gray.DeepCopy<int[]>();
                // Kept unchanged: every pre-training compensation call receives this initial list
                // next to the current one.
                firstBindGrayLength = bind_grarSize.DeepCopy<int>();

                // The working block is copied into the shared buffer once; from here on native
                // calls change it there and the managed copy is refreshed from it.
                Marshal.StructureToPtr(lED_Parameters, intPtr, false);

                // Pre-training rounds. A read failure, disconnected light gun or stop request
                // inside them ends the whole collection with false.
                if (!CollectColorTemp(ImageQualityConstConfigValue.Instance.Tempreture_PreTrainTimes, true))
                {
                    return false;
                }


                // Temporary buffer for the full caller block, used only by the repair call and
                // freed right after it.
                IntPtr ptr_lED_Parameters = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LED_parameters)));
                Marshal.StructureToPtr(Gray_lED_Parameters, ptr_lED_Parameters, false);

                #region 补偿矫正
                //补偿矫正
                //解决倒数第一个灰阶突变
                try
                {
                    // Changes the working block in intPtr with help from the full block. An
                    // exception is only logged, so the flow goes on with whatever the buffer then
                    // holds.
                    FineGrayDLL_SpeedUp.ColTemComRepair(intPtr, ptr_lED_Parameters, ImageQualityConstConfigValue.Instance.Tempreture_PreTrainWhiteStartIndex);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("ColorManagerDLL.ColTemComRepair", ex);
                }


                // Also reached when the repair threw, because that exception is caught above.
                Marshal.FreeHGlobal(ptr_lED_Parameters);

                //重新生成lED_Parameters
                lED_Parameters = (LED_parameters)Marshal.PtrToStructure(intPtr, typeof(LED_parameters));

                //上传灰阶数据
                UploadGrayCoef();
                #endregion

                // Null selects folder W2 and Data0, recording the parameters after the repair and
                // before the main rounds.
                SaveMeasureDataToFile(0, null);

                try
                {
                    fixed (int* bind_gray_Ptr = &bind_gray[0])
                    {
                        // Rewrites bind_gray for the range between the configured bottom and top
                        // and updates bind_grarSize by ref. The next GetBindGary maps this new
                        // list, so the main rounds may measure other levels than pre-training.
                        FineGrayDLL_SpeedUp.ColTemComGenerator(ImageQualityConstConfigValue.Instance.Tempreture_FirstCollectBot, ImageQualityConstConfigValue.Instance.Tempreture_FirstCollectTop,
                          bind_gray_Ptr, ref bind_grarSize);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is only logged; bind_gray and its size then keep their
                    // pre-training state.
                    LogHelper.WriteLog("ColorManagerDLL.ColTemComGenerator&ColTemComGetBindnGray", ex);
                }


                // Second index list, filled the same way as the first with a fresh 1021-slot
                // array. Only the main-round compensation call receives it.
                bind_gray2 = new int[1021];
                bind_graySize2 = 0;
                fixed (int* bind_Gray_Ptr = &bind_gray2[0])
                {
                    FineGrayDLL_SpeedUp.ColTemComGetBindnGray(ImageQualityConstConfigValue.Instance.Tempreture_PreTrainWhiteStartIndex, bind_Gray_Ptr, ref bind_graySize2);
                }



                // Main rounds, with isFirst false so that ColTemComColTemCom and folder W3 are
                // used.
                if (!CollectColorTemp(ImageQualityConstConfigValue.Instance.Tempreture_All_Times, false))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // intPtr is freed here only when an exception escapes, and the method then
                // returns false.
                Marshal.FreeHGlobal(intPtr);
                LogHelper.WriteLog("ColorTempretureCollect_SpeedUp.Collection", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds bindGrayCollect, the drive levels sent to the screen, from the current index
        /// list: entry i is standerlutwhite[bind_gray[i]] as uint. Example: bind_grarSize 3 and
        /// bind_gray starting {0, 4, 9} give {w[0], w[4], w[9]}. Each index must lie inside
        /// standerlutwhite. It runs again after each compensation call, because that call may
        /// change the list and its size.
        /// </summary>
        private void GetBindGary()
        {
            bindGrayCollect = new uint[bind_grarSize];
            // The whole white table is converted on each call, then only the listed indices are
            // picked.
            var gray_lilst = this.lED_Parameters.standerlutwhite.Select(x => (uint)x).ToArray();
            for (int i = 0; i < bind_grarSize; i++)
            {
                bindGrayCollect[i] = gray_lilst[bind_gray[i]];
            }

        }


        /// <summary>
        /// Runs collectNumbers measurement rounds. Each round reads luminance at the last drive
        /// level, shows black, measures every drive level in order, then hands all readings to
        /// ColorTempCompsentionCali2, which updates the parameters, the drive-level list and the
        /// hardware before the next round. Returns false on a read failure, disconnected light gun
        /// or stop request, and true after all rounds or once the list is empty.
        /// </summary>
        private bool CollectColorTemp(int collectNumbers, bool isFirst)
        {

            GetBindGary();
            for (int i = 0; i < collectNumbers; i++)
            {

                // An empty list ends the rounds early and counts as success; it also keeps
                // bindGrayCollect[bind_grarSize - 1] below from indexing at -1.
                if (bind_grarSize == 0)
                {
                    break;
                }
                // Cleared each round, so it ends with exactly one reading per drive level in list
                // order, which is what ColorTempCompsentionCali2 indexes by.
                _whiteMeasureList.Clear();

                Thread.Sleep(ImageQualityConstConfigValue.Instance.ColorGamutCollectThreadTime);
                Tuple<double, double, double> data = null;

                #region 获取最大亮度
                //亮度值即为该点RGB分量亮度叠加。白点正常应该不会变。第一次
                ImageQualityCommon.Instance.ImageQualityCommand.ColorTemptureCollectionHitScreen(bindGrayCollect[bind_grarSize - 1], null);

                // Settle time between changing the screen and reading the light gun.
                Thread.Sleep(ImageQualityConstConfigValue.Instance.LightGunThreadTime);
                if (CA410.LightGunCommon.Instance.LightGunCommand.Read(out data) && CollectHelper.IsValidNum(data))
                {
                    // Item3 is the luminance; Item1 and Item2 are stored as X and Y further down.
                    _lastGrayWLum = data.Item3;

                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Content = string.Format("CollectionColorTempture >> 第{0}次色温迭代，采集的最白色的最大亮度为：{1}", i, _lastGrayWLum),
                        FileNamePath = PathEnum.CalibrationCorePath,
                        ErrLevel = ErrLevel.INFO
                    });

                }
                else
                {
                    // A read failure reports the fixed progress value 295 with the failure
                    // message, logs it and ends the collection.
                    this.CollectProgress?.Invoke(new ProcessDataModel()
                    {
                        ProcessValue = 295,
                        ProcessMsg = LangStrResource.ModeBase.GetLangStrEx("读取光枪数据失败！", "img_Failed_obtain_light_gun_data")
                    }
                        );

                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Content = "CollectionColorTempture >> 读取光枪数据失败！",
                        FileNamePath = PathEnum.CalibrationCorePath,
                        ErrLevel = ErrLevel.INFO
                    });

                    return false;
                }
                #endregion

                // Per-round buffers from the base class; wLum gets one luminance per level and
                // feeds GetDrawLineValue.
                wLum.Clear();
                grayLum1.Clear();
                grayLum2.Clear();
                //获取该电视全黑时的亮度值
                ImageQualityCommon.Instance.ImageQualityCommand.ColorTemptureCollectionHitScreen(0, null);

                // No reading is taken on black; only the wait happens before the level loop.
                Thread.Sleep(ImageQualityConstConfigValue.Instance.LightGunThreadTime);

                for (int j = 0; j < bindGrayCollect.Length; j++)
                {
                    ILingtGunable loLingtGunable;
                    // The connection check runs only when the light gun command implements
                    // ILingtGunable; otherwise it is skipped.
                    if ((loLingtGunable = CA410.LightGunCommon.Instance.LightGunCommand as ILingtGunable) != null &&
                    !loLingtGunable.IsConnected)
                    {
                        return false;
                    }

                    //如果采集停止
                    if (this.CollectStatus == CollectStatus.CollectStopping)
                    {
                        // A stop request reports progress at _grayCollectTime + _totalCollectTime
                        // before quitting with false.
                        this.CollectProgress?.Invoke(new ProcessDataModel()
                        {
                            ProcessValue = _grayCollectTime + _totalCollectTime
                        }
                        );

                        LogHelper.WriteLog(new MsgInfo()
                        {
                            Content = string.Format("第{0}次采集，CollectionColorTempture >> 点击终止，停止采集！", i),
                            FileNamePath = PathEnum.CalibrationCorePath,
                            ErrLevel = ErrLevel.INFO
                        });

                        return false;
                    }

                    //如果暂停，执行暂停方法
                    CheckCollectStatus();

                    // Shows drive level j, the white table value mapped in GetBindGary.
                    ImageQualityCommon.Instance.ImageQualityCommand.ColorTemptureCollectionHitScreen(bindGrayCollect[j], null);

                    Thread.Sleep(ImageQualityConstConfigValue.Instance.LightGunThreadTime);
                    data = null;
                    if (CA410.LightGunCommon.Instance.LightGunCommand.Read(out data) && CollectHelper.IsValidNum(data))
                    {
                        // Added in list order, so entry j of _whiteMeasureList belongs to
                        // bindGrayCollect[j].
                        _whiteMeasureList.Add(new MeasureInfo() { X = data.Item1, Y = data.Item2, Lum = data.Item3 });
                        wLum.Add(data.Item3);
                    }
                    else
                    {
                        this.CollectProgress?.Invoke(new ProcessDataModel()
                        {
                            ProcessValue = 295,
                            ProcessMsg = LangStrResource.ModeBase.GetLangStrEx("读取光枪数据失败！", "img_Failed_obtain_light_gun_data")
                        }
                        );

                        LogHelper.WriteLog(new MsgInfo()
                        {
                            Content = string.Format("第{0}次采集，CollectionColorTempture >> 读取光枪数据失败！", j),
                            FileNamePath = PathEnum.CalibrationCorePath,
                            ErrLevel = ErrLevel.INFO
                        });

                        return false;
                    }

                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Content = string.Format(" 第{0}次色温迭代,最大亮度为{1},第{2}次采集，发送Gamma为{3}，光枪采集值{4}",
                            i, _lastGrayWLum, j, bindGrayCollect[j], Commom.Helper.JsonHelper.ToJson(data, false)),
                        FileNamePath = PathEnum.CalibrationCorePath,
                        ErrLevel = ErrLevel.INFO
                    });



                    // Plot value for this point, computed by the base class from the readings so
                    // far and the luminance read at the start of the round.
                    double WhiteY = GetDrawLineValue(wLum, _lastGrayWLum, bindGrayCollect, j);





                    // Only the white curve is drawn here, so the red, green and blue coordinates
                    // are sent as zero.
                    double RedX = 0;
                    double RedY = 0;
                    double GreenX = 0;
                    double GreenY = 0;
                    double BlueX = 0;
                    double BlueY = 0;



                    // WhiteX is the position in the list, not the gray level itself.
                    GrayLineDataModel drawabledata = new GrayLineDataModel()
                    {
                        RedX = RedX,
                        RedY = RedY,
                        GreenX = GreenX,
                        GreenY = GreenY,
                        BlueX = BlueX,
                        BlueY = BlueY,
                        WhiteX = j,
                        WhiteY = WhiteY,
                        ColorType = LEDColorType.White,
                        IsFirstPoint = j == 0 ? true : false,
                        GrayTotalCount = GrayCollect.BlueDrawedLinePoints.Count
                    };


                    if (isFirst)
                    {
                        // Pre-training progress: a 2-unit offset, 5 units per round and up to 5
                        // within a round. Example: _grayCollectTime 100, round 1, level 10 of 20
                        // gives 100 + 2 + 5 + 2.5 = 109.5, cast to 109.
                        CollectProgress?.Invoke(new ProcessDataModel()
                        {
                            ProcessValue = (int)(_grayCollectTime + 2 + (i * 5) + (j * 1f / bindGrayCollect.Length) * 5f),
                            Value = drawabledata
                        });
                    }
                    else
                    {
                        // Main-round progress: a 50-unit offset and 180 units per round. Example:
                        // round 0, level 5 of 20 gives _grayCollectTime + 50 + 0 + 45.
                        CollectProgress?.Invoke(new ProcessDataModel()
                        {
                            ProcessValue = (int)(_grayCollectTime + 50 + (i * 180) + (j * 1f / bindGrayCollect.Length) * 180f),
                            Value = drawabledata
                        });
                    }
                }

                // Updates intPtr, bind_gray, bind_grarSize, bindGrayCollect and the hardware
                // before the next round.
                ColorTempCompsentionCali2(_whiteMeasureList, i, isFirst);
                // Base overload taking an int folder code: 0 for pre-training and 1 for main
                // rounds, with the round numbered from 1.
                base.SaveMeasureDataToFile(i + 1, isFirst ? 0 : 1);

                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = string.Format("第{0}次色温迭代结束时间：{1}", i, DateTime.Now.ToString()),
                    FileNamePath = PathEnum.CalibrationCorePath,
                    ErrLevel = ErrLevel.INFO
                });
            }

            return true;
        }

        /// <summary>
        /// Feeds one round of readings into the native compensation. The white peak is the last
        /// reading, taken at the last drive level, not the luminance read at the start of the
        /// round. Pre-training calls ColTemComPreColTemCom with the initial index list; main rounds
        /// call ColTemComColTemCom with bind_gray2 and the configured thresholds. Both change the
        /// parameter block in intPtr and may rewrite bind_gray and its size by ref; afterwards the
        /// block is read back, the drive levels are remapped, files are saved and coefficients
        /// uploaded.
        /// </summary>
        private unsafe void ColorTempCompsentionCali2(List<MeasureInfo> whiteMeasureList, int caliNum, bool isFirst)
        {
            MeasureInfo whitePeakMature = whiteMeasureList.Last();
            double[] ptr_WhitePeak = { whitePeakMature.X, whitePeakMature.Y, whitePeakMature.Lum };

            // Default target white chromaticity as (x, y). It is replaced, and the flag for the
            // native call set to 1, only when overwriting is on and override data exists.
            double[] InWhitePoint = { 0.3127, 0.329 };

            int isOverWriteWhite = 0;

            if (_isOverWriteWhite)
            {

                if (_WhiteOverData != null)
                {
                    isOverWriteWhite = 1;
                    InWhitePoint = new double[] { _WhiteOverData.X, _WhiteOverData.Y };
                }
            }

            StringBuilder resultToFile = new StringBuilder();

            // One text line per drive level as "level x y lum". This needs at least as many
            // readings as levels, which CollectColorTemp's one-reading-per-level loop gives.
            for (int i = 0; i < bindGrayCollect.Length; i++)
            {
                resultToFile.AppendLine(string.Format("{0} {1} {2} {3}", bindGrayCollect[i], whiteMeasureList[i].X, whiteMeasureList[i].Y, whiteMeasureList[i].Lum));
            }

            // Readings are flattened as x, y, lum triples. Example: readings (0.31, 0.33, 50) and
            // (0.30, 0.32, 120) become {0.31, 0.33, 50, 0.30, 0.32, 120} with length 6.
            double[] collectResult = new double[whiteMeasureList.Count * 3];
            for (int i = 0; i < whiteMeasureList.Count; i++)
            {
                collectResult[i * 3] = whiteMeasureList[i].X;
                collectResult[i * 3 + 1] = whiteMeasureList[i].Y;
                collectResult[i * 3 + 2] = whiteMeasureList[i].Lum;
            }


            Dictionary<string, object> keyValuePairs = new Dictionary<string, object>
            {
                {"InComingScreen", intPtr },
                {"Ptr_WhitePeak", ptr_WhitePeak },
                {"Times", caliNum },
                {"Bind_Collect_Lut",bind_gray },
                {"Bind_Collect_LutSize",bind_grarSize },
                {"_firstBindGray",firstBindGray },
                {"firstBindGrayLength",firstBindGrayLength },
                {"Ptr_WhiteDataTemp",collectResult },
                {"WhiteDataTempSize",collectResult.Length },
            };

            Dictionary<string, object> keyValuePairs2 = new Dictionary<string, object>
            {
                { "intPtr",intPtr},
                { "bind_gray2",bind_gray2 },
                { "bind_graySize2", bind_graySize2},
                {"maxGaryResult",ptr_WhitePeak},
                {"caliNum",caliNum },
                { "bind_gray",bind_gray},
                {"bind_grarSize",bind_grarSize },
                {"collectResult",collectResult },


            };

            // Pins the peak and readings arrays so their pointers stay valid during the native
            // call.
            fixed (double* _ptr_WhitePeak = &ptr_WhitePeak[0], _collectResult = &collectResult[0])
            {
                // Pins the current and the initial index lists the same way.
                fixed (int* Bind_Collect_Lut_Ptr = &bind_gray[0], _firstBindGray_Ptr = &firstBindGray[0])
                {
                    if (isFirst)
                    {
                        try
                        {
                            // bind_grarSize goes by ref, so the native call may shrink or grow the
                            // current list; GetBindGary below picks up the new size.
                            FineGrayDLL_SpeedUp.ColTemComPreColTemCom(intPtr, isOverWriteWhite, InWhitePoint, _ptr_WhitePeak, caliNum, Bind_Collect_Lut_Ptr, ref bind_grarSize,
                                _firstBindGray_Ptr, firstBindGrayLength, 0, _collectResult, collectResult.Length, ImageQualityConstConfigValue.Instance.Tempreture_JudgeX, ImageQualityConstConfigValue.Instance.Tempreture_JudgeY, ImageQualityConstConfigValue.Instance.Tempreture_JudgeZ
                            );

                            // The interpolation {1} is the constant 1, so the folder is W1.
                            // Path.Combine gets a single string here and returns it unchanged.
                            FileHelper.WriteFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{1}\\Data{caliNum}\\Data{caliNum}.csv"), resultToFile.ToString());
                        }
                        catch (Exception ex)
                        {
                            // The exception is only logged; the read-back below still runs on
                            // whatever the buffer holds.
                            LogHelper.WriteLog("ColorManagerDLL.ColTemComPreColTemCom", ex);
                        }
                    }
                    else
                    {
                        try
                        {
                            fixed (int* bind_Gray_Ptr2 = &bind_gray2[0])
                            {
                                // bind_graySize2 is passed by value and bind_grarSize by ref, so
                                // only the current list can change size.
                                FineGrayDLL_SpeedUp.ColTemComColTemCom(intPtr,
                                                                       isOverWriteWhite,
                                                                       InWhitePoint,
                                                                       ImageQualityConstConfigValue.Instance.Tempreture_JudgeX, ImageQualityConstConfigValue.Instance.Tempreture_JudgeY, ImageQualityConstConfigValue.Instance.Tempreture_JudgeZ,
                                                                       ImageQualityConstConfigValue.Instance.Tempreture_FirstCollectBot, ImageQualityConstConfigValue.Instance.Tempreture_FirstCollectTop,
                                                                       ImageQualityConstConfigValue.Instance.Tempreture_WhiteLowGrayPassTime, ImageQualityConstConfigValue.Instance.Tempreture_WhiteLowGray_nGray,
                                                                       bind_Gray_Ptr2, bind_graySize2,
                                                                       _ptr_WhitePeak, caliNum,
                                                                       Bind_Collect_Lut_Ptr, ref bind_grarSize,
                                                                       _collectResult);

                                // Main-round readings go to folder W3 under the same Data{caliNum}
                                // name.
                                FileHelper.WriteFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{3}\\Data{caliNum}\\Data{caliNum}.csv"), resultToFile.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("ColorManagerDLL.ColTemComColTemCom", ex);
                        }
                    }
                }


            }

            // Refreshes the managed block with the native results, which the save and upload below
            // read.
            lED_Parameters = (LED_parameters)Marshal.PtrToStructure(intPtr, typeof(LED_parameters));

            // Remaps drive levels so the next round measures the list the native call left behind.
            GetBindGary();

            // Writes the parameter files into the same W1 or W3 Data{caliNum} folder as the
            // readings CSV.
            SaveMeasureDataToFile(caliNum, isFirst);

            // Sends this round's coefficients to the hardware before the next round measures.
            UploadGrayCoef();
        }


        #endregion
        /// <summary>
        /// 保存测量数据到本地
        /// </summary>
        private void SaveMeasureDataToFile(int i, bool? isFirst)
        {
            // Any error while writing is only logged, so saving never stops the collection.
            try
            {
                // Folder choice: null gives W2, true gives W1, false gives W3, matching the
                // folders used for the readings CSV.
                int folderIndex = 0;
                if (!isFirst.HasValue)
                {
                    folderIndex = 2;
                }
                else
                {
                    if (isFirst.Value)
                    {
                        folderIndex = 1;
                    }
                    if (!isFirst.Value)
                    {
                        folderIndex = 3;
                    }
                }

                List<MeasureInfo> RedBrightColorData = new List<MeasureInfo>();
                List<MeasureInfo> GreenBrightColorData = new List<MeasureInfo>();
                List<MeasureInfo> BlueBrightColorData = new List<MeasureInfo>();
                // reddata, greendata and bluedata hold standerlutsize triples; entry j is read at
                // 3j, 3j+1 and 3j+2, so j = 2 uses indices 6, 7 and 8.
                for (int j = 0; j < lED_Parameters.standerlutsize; j++)
                {
                    RedBrightColorData.Add(new MeasureInfo()
                    {
                        X = lED_Parameters.reddata[j * 3],
                        Y = lED_Parameters.reddata[j * 3 + 1],
                        Lum = lED_Parameters.reddata[j * 3 + 2]
                    });

                    GreenBrightColorData.Add(new MeasureInfo()
                    {
                        X = lED_Parameters.greendata[j * 3],
                        Y = lED_Parameters.greendata[j * 3 + 1],
                        Lum = lED_Parameters.greendata[j * 3 + 2]
                    });

                    BlueBrightColorData.Add(new MeasureInfo()
                    {
                        X = lED_Parameters.bluedata[j * 3],
                        Y = lED_Parameters.bluedata[j * 3 + 1],
                        Lum = lED_Parameters.bluedata[j * 3 + 2]
                    });
                }
                // Each color list is written twice: as text here and as CSV below.
                Helper.Instance.SaveMeasureValuesToFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\RedBrightColorData.txt"), RedBrightColorData);
                Helper.Instance.SaveMeasureValuesToFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\GreenBrightColorData.txt"), GreenBrightColorData);
                Helper.Instance.SaveMeasureValuesToFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\BlueBrightColorData.txt"), BlueBrightColorData);



                Helper.Instance.WriteMeasureValueToCSVFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\RedBrightColorData.csv"), RedBrightColorData);
                Helper.Instance.WriteMeasureValueToCSVFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\GreenBrightColorData.csv"), GreenBrightColorData);
                Helper.Instance.WriteMeasureValueToCSVFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\BlueBrightColorData.csv"), BlueBrightColorData);

                // Targets and 22-bit coefficients go through SaveResultValuesToFile; the plain
                // coefficients and magnitudes below are written as space-separated text.
                Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\Red_Lum_Targe.txt"), lED_Parameters.redlumtarget);
                Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\Green_Lum_Targe.txt"), lED_Parameters.greenlumtarget);
                Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\Blue_Lum_Targe.txt"), lED_Parameters.bluelumtarget);
                Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\Coef_Cali_Red22bit.txt"), lED_Parameters.coefcalired22bit);
                Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\Coef_Cali_Green22bit.txt"), lED_Parameters.coefcaligreen22bit);
                Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\Coef_Cali_Blue22bit.txt"), lED_Parameters.coefcaliblue22bit);
                FileHelper.WriteFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\Coef_Cali_Red.txt"), String.Join(" ", lED_Parameters.coefcalired.Select(x => x.ToString()).ToArray()));
                FileHelper.WriteFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\Coef_Cali_Green.txt"), String.Join(" ", lED_Parameters.coefcaligreen.Select(x => x.ToString()).ToArray()));
                FileHelper.WriteFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\Coef_Cali_Blue.txt"), String.Join(" ", lED_Parameters.coefcaliblue.Select(x => x.ToString()).ToArray()));
                FileHelper.WriteFile(Path.Combine(ApplicationConstants.FineGraySpeedUpOutputFilePath + $"\\W{folderIndex}\\Data{i}\\CaliLUTSubSecMagBits.txt"), String.Join(" ", lED_Parameters.CaliLUTSubSecMagBits.Select(x => x.ToString()).ToArray()));
            }
            catch (Exception ex)
            {
                // The log line holds the message and the stack trace; the caller goes on.
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = "日志记录错误" + ex.Message + ex.StackTrace,
                    FileNamePath = PathEnum.CalibrationCorePath
                }
                );
            }
        }


        /// <summary>
        /// Copies the current working block into _colorTemptureCompsention.FineGrayInfo, then sends
        /// coefficients, magnitudes and, on 24-bit links, PWM LUTs in that order, pausing 500 ms
        /// after each stage. A failed upload skips the remaining stages; since the method returns
        /// nothing, the failure shows only through CollectProgress or a message box and the
        /// collection flow continues.
        /// </summary>
        private void UploadGrayCoef()
        {
            //更改red系数类型为byte
            for (int i = 0; i < lED_Parameters.coefcalired.Length; i++)
            {
                // The loop bound comes from the red array, so the green and blue arrays and the
                // three destination arrays must be at least as long. Each value is cast to byte.
                _colorTemptureCompsention.FineGrayInfo.RGrayCoeffs[i] = (byte)lED_Parameters.coefcalired[i];
                _colorTemptureCompsention.FineGrayInfo.GGrayCoeffs[i] = (byte)lED_Parameters.coefcaligreen[i];
                _colorTemptureCompsention.FineGrayInfo.BGrayCoeffs[i] = (byte)lED_Parameters.coefcaliblue[i];
            }
            _colorTemptureCompsention.FineGrayInfo.Coef_Cali_Red22bit = lED_Parameters.coefcalired22bit;
            _colorTemptureCompsention.FineGrayInfo.Coef_Cali_Green22bit = lED_Parameters.coefcaligreen22bit;
            _colorTemptureCompsention.FineGrayInfo.Coef_Cali_Blue22bit = lED_Parameters.coefcaliblue22bit;
            _colorTemptureCompsention.FineGrayInfo.Red_Lum_Target = lED_Parameters.redlumtarget;
            _colorTemptureCompsention.FineGrayInfo.Green_Lum_Target = lED_Parameters.greenlumtarget;
            _colorTemptureCompsention.FineGrayInfo.Blue_Lum_Target = lED_Parameters.bluelumtarget;
            _colorTemptureCompsention.FineGrayInfo.Red_Lum_ExtendTarget = lED_Parameters.redlumExtendtarget;
            _colorTemptureCompsention.FineGrayInfo.Green_Lum_ExtendTarget = lED_Parameters.greenlumExtendtarget;
            _colorTemptureCompsention.FineGrayInfo.Blue_Lum_ExtendTarget = lED_Parameters.bluelumExtendtarget;
            _colorTemptureCompsention.FineGrayInfo.Magnitudes = lED_Parameters.CaliLUTSubSecMagBits.Select(x => (byte)x).ToArray();


            // On the new gamma image link the 24-bit coefficient arrays are sent; otherwise the
            // same arrays just stored in FineGrayInfo.
            var coef = ConstFunctionList.Instance.GetIsNewGammaImageLink() ? new Tuple<byte[], byte[], byte[]>(
                  lED_Parameters.coefcalired24Bit.Select(x => (byte)x).ToArray(),
                  lED_Parameters.coefcaligreen24Bit.Select(x => (byte)x).ToArray(),
                  lED_Parameters.coefcaliblue24Bit.Select(x => (byte)x).ToArray()) :
                  new Tuple<byte[], byte[], byte[]>(
                   lED_Parameters.coefcalired.Select(x => (byte)x).ToArray(),
                  lED_Parameters.coefcaligreen.Select(x => (byte)x).ToArray(),
                  lED_Parameters.coefcaliblue.Select(x => (byte)x).ToArray());

            // The CBB coefficient address is used only when this is not the cabinet tool and scan
            // CBB is supported; otherwise the upload starts at 0.
            uint addr = (uint)((!ConstValue.Instance.IsCabinetTool && ConstFunctionList.Instance.IsSupportScanCbb) ? ConstValue.Instance.GrayCoefficientCBBAddr : 0);//灰度系數起始地址
            IQLinkCommond linkCmdResult = ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayCoefficient(coef, CollectLink, null, addr: addr);
            // On failure the magnitudes and PWM LUTs are not sent.
            if (linkCmdResult != IQLinkCommond.Success)
            {
                this.CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = LangStrResource.ModeBase.GetLangStrEx("上传精细灰度系数失败！", "img_UpMagicGrayFailed")
                }
                );
                return;
            }
            // Pause between the coefficient and magnitude uploads.
            Thread.Sleep(500);


            // The magnitude source follows the same new-gamma-link choice as the coefficients.
            var mag = ConstFunctionList.Instance.GetIsNewGammaImageLink() ? lED_Parameters.CaliLUTSubSecMagBits24Bit.Select(x => (byte)x).ToArray() :
                lED_Parameters.CaliLUTSubSecMagBits.Select(x => (byte)x).ToArray();
            if (ConstFunctionList.Instance.IsSupportScanCbb)
            {
                // With scan CBB support the cabinet tool writes magnitudes at 0 and any other tool
                // at the CBB magnitude address.
                addr = (uint)(ConstValue.Instance.IsCabinetTool ? 0 : ConstValue.Instance.GrayMagnitudeCBBAddr);//灰度系數起始地址
                linkCmdResult = ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayMagnitudeCBB(mag, CollectLink, null, false, addr);
                if (linkCmdResult != IQLinkCommond.Success)
                {
                    this.CollectProgress?.Invoke(new ProcessDataModel()
                    {
                        ProcessValue = _totalCollectTime,
                        ProcessMsg = LangStrResource.ModeBase.GetLangStrEx("上传Magnitude系数失败！", "img_UpMgDataFailed")
    }
                    );
                    return;
                }
            }
            else
            {
                // Without scan CBB support the upload takes no address argument.
                linkCmdResult = ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayMagnitude(mag, CollectLink, null);
                if (linkCmdResult != IQLinkCommond.Success)
                {
                    this.CollectProgress?.Invoke(new ProcessDataModel()
                    {
                        ProcessValue = _totalCollectTime,
                        ProcessMsg = LangStrResource.ModeBase.GetLangStrEx("上传Magnitude系数失败！", "img_UpMgDataFailed")
        }
                    );
                    return;
                }
            }

            if (ConstFunctionList.Instance.IsSupport24BitLink)
            {
                // The PWM LUTs come from FineGrayInfo, which this method does not fill, not from
                // the working block.
                coef = new Tuple<byte[], byte[], byte[]>(_colorTemptureCompsention.FineGrayInfo.Pwm_LutR,
                    _colorTemptureCompsention.FineGrayInfo.Pwm_LutG, _colorTemptureCompsention.FineGrayInfo.Pwm_LutB);

                linkCmdResult = ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGray24BitPwmLut(coef, _colorTemptureCompsention.FineGrayInfo.Quantilize_Model, null);
                if (linkCmdResult != IQLinkCommond.Success)
                {
                    // This failure is shown in a message box, unlike the earlier ones reported
                    // through CollectProgress.
                    NovaMessageBox.ShowError("上传PWMLUT系数失败！");

                    return;
                }
            }

            // Final pause after the last upload before the next step reads the screen.
            Thread.Sleep(500);
        }
    }
}
