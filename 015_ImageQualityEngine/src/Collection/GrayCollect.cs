/*
 * Runs a gray-level calibration pass on the selected receiving cards. It changes the card settings
 * that would disturb measurement, drives each color through a table of gray levels while a light
 * gun reads luminance, turns the readings into fine-gray coefficients and uploads them.
 * StartCollectAsync runs PrepareData, Collection, RestoreData and UpLoadData in that order on a
 * background task, then can hand backups and parameters to a slave collector and wait for it.
 * PrepareData fills the card backups and gray table that every later step reads. CollectStatus,
 * changed from other threads, pauses or stops the loops, and CollectProgress receives progress
 * measured against _totalCollectTime.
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
using LangStrResource;
using Newtonsoft.Json;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ChipManager;
using Nova.DMLayer.Object.Model;
using Nova.SampleFrameWork.Common;
using Nova.SampleFrameWork.Utilities;
using ProtocalLibComomon;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ImageQualityEngine.Collection
{
    public class GrayCollect : ICollectable
    {
        #region 变量
        /// <summary>
        /// Plotted points for the red curve, one per gray index, stored as (index, normalized
        /// value). The list is static, so every instance shares it. Collection clears all three
        /// lists before the red pass, and the green and blue passes read red's point at the same
        /// index so each progress update carries every curve measured so far.
        /// </summary>
        public static List<Tuple<double, double>> RedDrawedLinePoints = new List<Tuple<double, double>>();
        /// <summary>
        /// Green curve points, filled during the green pass and read back by the blue pass at the
        /// matching index.
        /// </summary>
        public static List<Tuple<double, double>> GreenDrawedLinePoints = new List<Tuple<double, double>>();
        /// <summary>
        /// Blue curve points, filled during the blue pass; nothing in this class reads them back
        /// after they are added.
        /// </summary>
        public static List<Tuple<double, double>> BlueDrawedLinePoints = new List<Tuple<double, double>>();
        /// <summary>
        /// 是否支持24bit链路
        /// </summary>
        public bool IsSupportExtendBit;
        /// <summary>
        /// Bit link of the selected hardware, cast from ConstFunctionList.SelectBitLink in
        /// PrepareData. It picks which org_magbits indices CheckSpecifiedIndicesForZero tests, sets
        /// the array sizes in UpLoadData, and is passed to coefficient generation and to the
        /// coefficient and magnitude uploads.
        /// </summary>
        public ImageLink CollectLink;

        /// <summary>
        /// Capability block read from the first selected card in PrepareData. Byte 473 supplies the
        /// gray depth and the high/low flag, bytes 93-94 give GammaMax, and RestoreData rebuilds
        /// brightness and color-management state from it. StartCollectAsync also hands it to a
        /// slave collector.
        /// </summary>
        protected byte[] _backUpData = null;
        /// <summary>
        /// Follow-on collector set by InitCollect. StartCollectAsync starts it only after a
        /// successful upload, and RestoreData leaves brightness and switches alone while one is set
        /// and the run was not stopped.
        /// </summary>
        protected ICollectable _slaveCollect;

        /// <summary>
        /// 日志TAG
        /// </summary>
        protected const string Tag = "GrayCollection";
        /// <summary>
        /// Full light-gun readings (X, Y, luminance) for red, one per gray level in gray-table
        /// order. SaveGrayMeasure appends to it, and UpLoadData copies it into _fineGrayInfo.
        /// </summary>
        protected List<MeasureInfo> _rMeasureList = new List<MeasureInfo>();
        protected List<MeasureInfo> _gMeasureList = new List<MeasureInfo>();
        protected List<MeasureInfo> _bMeasureList = new List<MeasureInfo>();
        /// <summary>
        /// 初始化采集总时间
        /// </summary>
        protected int _totalCollectTime = 600;

        /// <summary>
        /// GammaMax from the card, read little-endian from backup bytes 93 (low) and 94 (high). For
        /// example, 0x00 and 0x10 give 4096. When the card is low-effective, gray levels above
        /// GammaMax - 1 are dropped from the driven table.
        /// </summary>
        protected ushort _maxGammaValue;
        /// <summary>
        /// True when bit 0x80 of backup byte 473 is clear. It selects the gray table file, triggers
        /// the GammaMax filtering and becomes lowmidhigh = 1 in LED_parameters.
        /// </summary>
        protected bool _isLowEffective;
        /// <summary>
        /// Low seven bits of backup byte 473; for example, 0x8E gives 14.
        /// </summary>
        protected byte _grayDepth;

        /// <summary>
        /// Added to _totalCollectTime in the failure progress reports; this class never changes it
        /// from 0.
        /// </summary>
        protected int _colorTempCollectTime = 0;
        /// <summary>
        /// Luminance-only copies of the readings, index-aligned with the gray table.
        /// GetDrawLineValue reads them to build the plotted curves.
        /// </summary>
        protected List<double> _rLum = new List<double>();
        protected List<double> _gLum = new List<double>();
        protected List<double> _bLum = new List<double>();

        /// <summary>
        /// The card's 16-bit gamma tables, read in PrepareData. RestoreData writes them back only
        /// when all three are non-empty.
        /// </summary>
        protected byte[] _16BitRedGammaBackUp;
        protected byte[] _16BitGreenGammaBackUp;
        protected byte[] _16BitBlueGammaBackUp;
        /// <summary>
        /// Correction switch state. It starts as a two-byte array, is replaced by the card's value
        /// on the non-extended path of PrepareData, is written back by RestoreData and is passed to
        /// a slave collector.
        /// </summary>
        protected byte[] _correctionData = new byte[2];
        /// <summary>
        /// Gray levels driven on screen for each color. They come from the gray table file and, for
        /// low-effective cards, are filtered against GammaMax. The last entry is the level used for
        /// the reference luminance.
        /// </summary>
        protected int[] _hitPictureGammaArray;
        /// <summary>
        /// Calibration result. UpLoadData creates and fills it, a slave collector's callback can
        /// replace it, and StartCollectAsync passes it to the completion callback.
        /// </summary>
        protected LEDFineGrayInfo _fineGrayInfo;

        /// <summary>
        /// Scratch series for GetDrawLineValue. grayLum1 holds each luminance above the first
        /// reading, and grayLum2 holds the running sum of slopes. CollectGrayMode clears both for
        /// each color. The index arithmetic assumes calls arrive for index 0, 1, 2 in order, with
        /// each call appending one entry.
        /// </summary>
        protected List<double> grayLum1 = new List<double>();
        protected List<double> grayLum2 = new List<double>();

        /// <summary>
        /// Set from the IsSaveMeasureDataToFile app setting; it gates both file writers.
        /// </summary>
        protected bool _isSaveMeasureDataToFile;
        /// <summary>
        /// Luminance of red, green and blue at the top gray level, measured by CollectRGBLastGray.
        /// It is the full-scale value for normalizing the curves and the ceiling used by the
        /// out-of-range log check.
        /// </summary>
        protected Tuple<double, double, double> _lastGrayLum;
        #endregion

        #region 属性
        public object Result { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Progress sink. ProcessValue runs on a scale whose full value is _totalCollectTime, plus
        /// the slave's time. Failure paths report the full value together with a message.
        /// </summary>
        public Action<ProcessDataModel> CollectProgress { get; set; }

        public int Index { get; set; }

        public ProcessType ProcessTypeEnum { get; set; }
        /// <summary>
        /// Outcome of a run (success or failure). It is separate from CollectStatus, which controls
        /// a run while it is in progress.
        /// </summary>
        public CollectStateEnum CollectState { get; set; } = CollectStateEnum.NotStart;

        public bool IsInit { get; set; } = false;

        public CollectTypeEnum CollectTypeEnum { get; set; } = CollectTypeEnum.Gray;

        /// <summary>
        /// 采集状态
        /// </summary>
        public CollectStatus CollectStatus { get; set; } = CollectStatus.Stop;

        public float CollectHz { get; set; }
        #endregion

        /// <summary>
        /// Reads the IsSaveMeasureDataToFile app setting. The key must exist, because calling
        /// ToString on the null returned for a missing key throws. Any value other than "true",
        /// compared case-insensitively, turns file output off.
        /// </summary>
        public GrayCollect()
        {
            Index = 1;
            ProcessTypeEnum = ProcessType.Normal;
            //判断是否输出测量数据文件
            _isSaveMeasureDataToFile =
                ConfigurationManager.AppSettings[@"IsSaveMeasureDataToFile"].ToString().ToLower().Equals(@"true");
        }

        /// <summary>
        /// Resumes a paused run: CheckCollectStatus stops waiting once the status is Continue.
        /// </summary>
        public bool ContinuedCollect()
        {
            CollectStatus = CollectStatus.Continue;
            return true;
        }

        /// <summary>
        /// Pauses the run. The worker blocks in CheckCollectStatus at its next call until the
        /// status becomes Continue, Start or Stop.
        /// </summary>
        public bool PauseCollect()
        {
            CollectStatus = CollectStatus.Suspend;
            return true;
        }

        /// <summary>
        /// Marks the run stopped and restores the cards at once on the caller's thread. The worker
        /// sees Stop at its next check and returns false, so a second restore follows on the
        /// worker.
        /// </summary>
        public bool StopCollect()
        {
            CollectStatus = CollectStatus.Stop;
            RestoreData();
            return true;
        }

        /// <summary>
        /// Records the slave collector and returns the expected total duration. This is
        /// _totalCollectTime plus the slave's ColorTempCollectTime when the slave is a
        /// ColorTempretureCollect, for example 600 + 120 = 720. A null argument leaves any slave
        /// from an earlier call in place, and pars is not read.
        /// </summary>
        public Tuple<bool, int> InitCollect(ICollectable collectable, params object[] pars)
        {
            IsInit = true;
            int lightValueTime = 0;
            if (collectable != null)
            {
                _slaveCollect = collectable;
                if (collectable is ColorTempretureCollect)
                {
                    lightValueTime = (collectable as ColorTempretureCollect).ColorTempCollectTime;
                }
            }

            return new Tuple<bool, int>(true,
                _totalCollectTime + lightValueTime);
        }

        /// <summary>
        /// Starts the whole run on a thread-pool task and returns at once. CollectStatus must
        /// already be Start or Continue, because its initial value is Stop and PrepareData returns
        /// false while it is Stop. The callback runs after the try/catch, on success and on caught
        /// failures alike, with this instance, _fineGrayInfo and a finished message.
        /// </summary>
        public virtual void StartCollectAsync(Action<ICollectable, object, string> action, bool isAutoCollect = true, params object[] pars)
        {
            this.action = action;
            var task = Task.Run(() =>
            {
                try
                {
                    // PrepareData backs up the card state and then changes it; measuring starts
                    // only when it returns true.
                    if (PrepareData())
                    {
                        var result = false;
                        // RestoreData sits in finally, so the card state comes back even if
                        // Collection throws. A false result also sets Stop, which triggers the
                        // final cleanup block below.
                        try
                        {
                            result = Collection();
                        }
                        finally
                        {
                            if (!result)
                                CollectStatus = CollectStatus.Stop;
                            RestoreData();
                        }
                        // UpLoadData runs after RestoreData. As a result, the gray depth, 18-bit
                        // gamma table and XBit enable it writes are not overwritten by this pass's
                        // restore.
                        if (result)
                        {
                            // An upload the cards refused fails the job.
                            if (!UpLoadData())
                            {
                                CollectState = CollectStateEnum.CollectFailure;
                            }
                            else if (_slaveCollect != null)
                            {
                                // The slave callback captures both flags and may run on another
                                // thread; this thread polls isAllow below.
                                bool isAllow = false;
                                bool isSuccess = false;//加辅助判断件
                                var slaveCallback = new Action<ICollectable, object, string>((collectable, data, message) =>
                                {
                                    // Success requires the slave to report CollectSuccess. A
                                    // callback with any other state still releases the wait but
                                    // fails the run.
                                    if (collectable != null && collectable.CollectState == CollectStateEnum.CollectSuccess)
                                    {
                                        isSuccess = true;
                                    }
                                    // When the slave returns a ColorTemptureCompsention, its
                                    // FineGrayInfo replaces _fineGrayInfo, so the completion
                                    // callback receives the slave's result.
                                    if (data != null && data is ColorTemptureCompsention)
                                    {
                                        _fineGrayInfo = (data as ColorTemptureCompsention).FineGrayInfo;
                                    }
                                    isAllow = true;
                                });
                                // Hands the card backups taken in PrepareData to the slave; the
                                // slave is treated as a ColorTempretureCollect here.
                                if (_backUpData != null && _backUpData.Length > 0)
                                {
                                    (_slaveCollect as ColorTempretureCollect).BackUpData = _backUpData;
                                }
                                if (_correctionData != null && _correctionData.Length > 0)
                                {
                                    (_slaveCollect as ColorTempretureCollect).CorrectionData = _correctionData;
                                }
                                // Start is set before the call, matching this class, whose
                                // PrepareData returns false while the status is Stop.
                                _slaveCollect.CollectStatus = CollectStatus.Start;
                                // lED_Parameters is assigned near the end of UpLoadData.
                                _slaveCollect.StartCollectAsync(slaveCallback, isAutoCollect, _fineGrayInfo, _grayDepth, _isLowEffective, _maxGammaValue, _totalCollectTime, lED_Parameters);
                                // Polls every 100 ms until the slave's callback runs. There is no
                                // time limit, so this task stays here for as long as the slave
                                // works.
                                while (!isAllow)
                                {
                                    ThreadUtils.Delay(100, 50);
                                }
                                if (isSuccess)
                                {
                                    CollectState = CollectStateEnum.CollectSuccess;
                                }
                                else
                                {
                                    //流程中，如果有色坐标和色温的采集，它们的结果将会保存在ColorTemptureCompsention对象中，回到这里传给外面
                                    LogHelper.WriteLog(new MsgInfo { Content = "灰度采集流程采集失败，返回false", FileNamePath = PathEnum.Sys });
                                    CollectState = CollectStateEnum.CollectFailure;
                                }
                            }
                            else
                            {
                                CollectState = CollectStateEnum.CollectSuccess;
                            }
                        }
                        else
                        {
                            // Collection returned false: the full progress value is reported with
                            // the failure message.
                            this.CollectProgress?.Invoke(new ProcessDataModel
                            {
                                ProcessValue = _totalCollectTime + _colorTempCollectTime,
                                ProcessMsg = ModeBase.GetLangStrEx("灰度采集出现异常！", "img_GrayCollectFailed") + ""
                            });
                            CollectState = CollectStateEnum.CollectFailure;
                        }
                    }
                    else
                    {
                        // Preparation failed: the full progress value is reported with the
                        // preparation failure message.
                        this.CollectProgress?.Invoke(new ProcessDataModel
                        {
                            ProcessValue = _totalCollectTime + _colorTempCollectTime,
                            ProcessMsg = ModeBase.GetLangStrEx("灰度采集之前准备数据失败！", "img_GrayCollectPreFailed") + ""
                        });
                        CollectState = CollectStateEnum.CollectFailure;
                    }

                    //重新判断一遍
                    if (CollectStatus == CollectStatus.Stop)
                    {
                        // Runs when the user stopped collection, the measurement failed or the
                        // preparation failed after changing the cards. The restore can therefore
                        // run twice in one pass.
                        RestoreData();
                        CollectState = CollectStateEnum.CollectFailure;
                        this.CollectProgress?.Invoke(new ProcessDataModel
                        {
                            ProcessValue = _totalCollectTime
                        });
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from any step, including the slave start and the wait, end here
                    // and mark the run failed; the stack trace goes to the system log.
                    this.CollectProgress?.Invoke(new ProcessDataModel
                    {
                        ProcessValue = _totalCollectTime + _colorTempCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("灰度采集出现异常！", "img_GrayCollectFailed") + ""
                    });
                    CollectState = CollectStateEnum.CollectFailure;
                    LogHelper.WriteLog(new MsgInfo { Content = "采集出现异常被捕获：" + e.StackTrace, FileNamePath = PathEnum.Sys });
                }
                action?.Invoke(this, _fineGrayInfo, ModeBase.GetLangStrEx("灰度采集结束!", "img_GrayCollectComp"));
            });
        }

        /// <summary>
        /// 关闭所有影响采集的开关设置，保存某些开关状态用于采集后还原
        /// 备份400-0E使用了二次确认机制
        /// </summary>
        protected virtual bool PrepareData()
        {
            // A light gun that reports itself disconnected fails preparation before any card is
            // touched. A gun command that is not ILingtGunable is not checked.
            if (LightGunCommon.Instance.LightGunCommand is ILingtGunable && !((ILingtGunable)LightGunCommon.Instance.LightGunCommand).IsConnected)
            {
                return false;
            }
            // Stopped before starting: only the full progress value is reported, with no message.
            if (CollectStatus == CollectStatus.Stop)
            {
                CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _totalCollectTime + _colorTempCollectTime });
                return false;
            }

            // Blocks here while the run is paused.
            CheckCollectStatus();

            // All reads below go to the first selected card only, while the setting commands are
            // sent without a card argument.
            if (SelectedEquipmentManager.Instance.SelectedEquipmentList == null || SelectedEquipmentManager.Instance.SelectedEquipmentList.Count <= 0)
            {
                CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _totalCollectTime + _colorTempCollectTime, ProcessMsg = ModeBase.GetLangStrEx("选中的接收卡为空！", "img_card_is_empty") + "" });
                return false;
            }

            // Link and extended-bit support are read fresh on each run. IsSupportExtendBit then
            // chooses between the two screen-driving commands and decides whether brightness and
            // switches are changed.
            CollectLink = (ImageLink)ConstFunctionList.Instance.SelectBitLink;
            IsSupportExtendBit = ConstFunctionList.Instance.GetIsNewGammaImageLink();

            // Writes value 0 to the gray coefficient enable before measuring; UpLoadData writes
            // value 3 after its upload.
            var result = ImageQualityCommon.Instance.ImageQualityCommand.SetGrayCoefficientEN(0);
            if (result != CmdErrCode.NONE)
            {
                CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _totalCollectTime, ProcessMsg = ModeBase.GetLangStrEx("关闭精细灰度开关失败！", "img_CloseMagicGrayFailed") + "" });
                LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 关闭精细灰度开关失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }


            // XBit is switched off here and switched back on at the end of UpLoadData.
            result = ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN(false);
            if (result != CmdErrCode.NONE)
            {
                CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _totalCollectTime, ProcessMsg = ModeBase.GetLangStrEx("关闭22Bit+开关失败！", "img_Colse22BitFailed") + "" });
                LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 关闭22Bit+开关失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }

            // Requests 512 bytes of capability data from the first selected card. Its bytes feed
            // _grayDepth, GammaMax, the high/low flag and the restore values, so every later step
            // depends on this read.
            var tuple = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardCapabilityParamData(SelectedEquipmentManager.Instance.SelectedEquipmentList[0], 512);
            if (tuple == null || !tuple.Item1)
            {
                CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _totalCollectTime, ProcessMsg = ModeBase.GetLangStrEx("获取接收卡参数失败!", "img_GetCardDataFailed") + "" });
                LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 获取接收卡参数失败!", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }
            // _backUpData is replaced on every run, so RestoreData works from the block of the
            // latest successful read.
            _backUpData = tuple.Item2;
            _grayDepth = (byte)(_backUpData[473] & 0x7F);
            if (IsSupportExtendBit)
            {
                byte grayDepth;
                // Puts the high bit back onto the depth: 0x8E is rebuilt as 0x8E, while 0x0E stays
                // 14.
                grayDepth = (_backUpData[473] & 0x80) == 0x80 ? (byte)(_grayDepth + 0x80) : _grayDepth;
                // Disables 24-bit mode before measuring. UpLoadData enables it again with gray
                // depth 18 plus the same high bit.
                result = ImageQualityCommon.Instance.ImageQualityCommand.SetScanner24BitEN(false, IsSupportExtendBit, true,
                    grayDepth);
                if (result != CmdErrCode.NONE)
                {
                    CollectProgress?.Invoke(new ProcessDataModel
                    {
                        ProcessValue = _totalCollectTime,
                        ProcessMsg = "关闭24Bit+开关失败！"
                    });
                    LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 关闭24Bit+开关失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    return false;
                }
            }

            // Little-endian from bytes 93 (low) and 94 (high); for example, 0x00 and 0x10 give
            // 4096.
            _maxGammaValue = (ushort)((_backUpData[94] << 8) | _backUpData[93]);

            // High bit set means not low-effective: 0x8E gives false and 0x0E gives true.
            _isLowEffective = (_backUpData[473] & 0x80) == 0x80 ? false : true;
            // The gray table is chosen by gray depth and the high/low flag. If the file yields
            // nothing, _hitPictureGammaArray keeps whatever it held before.
            var tempGammaArray = Helper.Instance.GetGammaArrayFromFile(_grayDepth, _isLowEffective);
            if (tempGammaArray != null && tempGammaArray.Length > 0)
            {
                _hitPictureGammaArray = tempGammaArray;
                // For low-effective cards, this keeps only levels up to GammaMax - 1 and appends
                // GammaMax - 1 at the end if it is missing. For example, with GammaMax 4096, [0,
                // 100, 4000, 5000] becomes [0, 100, 4000, 4095].
                if (_isLowEffective)
                {
                    List<int> tmpList = new List<int>();
                    for (int i = 0; i < tempGammaArray.Length; i++)
                    {
                        //排除gray的值大于gammamax，b版芯片真实有效灰阶不会超过gammamax
                        if (tempGammaArray[i] <= _maxGammaValue - 1)
                        {
                            tmpList.Add(tempGammaArray[i]);
                        }
                    }
                    if (!tmpList.Contains(_maxGammaValue - 1))
                    {
                        tmpList.Add(_maxGammaValue - 1);
                    }
                    _hitPictureGammaArray = tmpList.ToArray();
                }
            }

            // Writes the chosen depth, GammaMax, flag and table to a config file when file output
            // is enabled.
            SaveGrayCollectionConfigToFile();

            LogHelper.WriteLog(new MsgInfo { Content = $"PrepareData >> 灰度采集时的灰度级数为：{_grayDepth},GammaMax的值为：{_maxGammaValue},芯片高低有效性为：{_isLowEffective.ToString()}", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });

            // Only the non-extended path backs up the correction switch and forces brightness and
            // switches. Each brightness and switch write sets CollectStatus to Stop on failure, so
            // the final check in StartCollectAsync restores what was already changed.
            if (!IsSupportExtendBit)
            {

                // The correction switch state is saved before it is turned off below, because
                // RestoreData writes _correctionData back.
                tuple = ImageQualityCommon.Instance.ImageQualityCommand.GetCorrectionSwitch(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);
                if (tuple == null || !tuple.Item1)
                {
                    LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 获取接收卡校正开关状态参数失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    return false;
                }
                _correctionData = tuple.Item2;

                // Global brightness goes to 4095 for measurement; RestoreData rebuilds the old
                // value from backup bytes 1 and 486.
                result = ImageQualityCommon.Instance.ImageQualityCommand.SetGlobalBrightness(4095);
                if (result != CmdErrCode.NONE)
                {
                    CollectProgress?.Invoke(new ProcessDataModel
                    {
                        ProcessValue = _totalCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("设置全局亮度为最大值失败！", "img_SetMaxBrightFailed") + ""
                    });
                    LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 设置全局亮度失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    CollectStatus = CollectStatus.Stop;
                    return false;
                }

                // RGB brightness goes to 4095 for each color; RestoreData rebuilds each one from
                // its own pair of backup bytes.
                result = ImageQualityCommon.Instance.ImageQualityCommand.SetRGBBrightness(new Tuple<uint, uint, uint>(4095, 4095, 4095));
                if (result != CmdErrCode.NONE)
                {
                    CollectProgress?.Invoke(new ProcessDataModel
                    {
                        ProcessValue = _totalCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("设置RGB亮度为最大值失败！", "img_SetMaxRGBBrightFailed") + ""
                    });
                    LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 设置RGB亮度失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    CollectStatus = CollectStatus.Stop;
                    return false;
                }

                // Color management is switched off with value 0; RestoreData writes backup byte
                // 304 back.
                result = ImageQualityCommon.Instance.ImageQualityCommand.SetColorAdjustEnable(0);
                if (result != CmdErrCode.NONE)
                {
                    CollectProgress?.Invoke(new ProcessDataModel
                    {
                        ProcessValue = _totalCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("设置色彩管理开关失败！", "img_SetColorSwitchFailed") + ""
                    });
                    LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 设置色彩管理开关失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    CollectStatus = CollectStatus.Stop;
                    return false;
                }

                // Correction is switched off; RestoreData writes the saved _correctionData back.
                result = ImageQualityCommon.Instance.ImageQualityCommand.SetCorrectionSwitch(false);
                if (result != CmdErrCode.NONE)
                {
                    CollectProgress?.Invoke(new ProcessDataModel
                    {
                        ProcessValue = _totalCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("设置校正开关失败！", "img_SetCorrSwitchFailed") + ""
                    });
                    LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 设置校正开关失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    CollectStatus = CollectStatus.Stop;
                    return false;
                }
            }

            // Both paths back up the 16-bit gamma tables for all three colors, and a failed read
            // stops the run.
            var tuple2 = ImageQualityCommon.Instance.ImageQualityCommand.Read16BitGammaTable(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);
            if (tuple2 != null && tuple2.Item1)
            {
                _16BitRedGammaBackUp = tuple2.Item2;
                _16BitGreenGammaBackUp = tuple2.Item3;
                _16BitBlueGammaBackUp = tuple2.Item4;
            }
            else
            {
                CollectProgress?.Invoke(new ProcessDataModel
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("获取接收卡16Bit的Gamma表失败！", "img_Get16bitGammaFailed") + ""
                });
                LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 获取接收卡16Bit的Gamma表失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                CollectStatus = CollectStatus.Stop;
                return false;
            }

            //上传MagGamma开启打屏；
            ImageQualityCommon.Instance.ImageQualityCommand.SetFineGrayHitScreenSwitch(true, IsSupportExtendBit);
            // The configured instruction delay follows each command here. The fine-gray hit-screen
            // switch turned on just above is turned off again by RestoreData.
            Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);

            if (!IsSupportExtendBit)
            {
                // Non-extended cards enter self-test mode 11 with an RGB color frame; RestoreData
                // returns them to mode 0.
                ImageQualityCommon.Instance.ImageQualityCommand.SetSelfTestMode(11);
                Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
                ImageQualityCommon.Instance.ImageQualityCommand.SetSpecifyColorFrame(LEDColorType.RGB);
                Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
            }
            // Preparation ends at progress 3, and CollectGrayMode builds its progress on top of
            // that base.
            CollectProgress?.Invoke(new ProcessDataModel
            {
                ProcessValue = 0 * 60 + 3,
                ProcessMsg = ModeBase.GetLangStrEx("准备数据完成！", "img_PrepareDataComp") + ""
            });
            return true;
        }

        /// <summary>
        /// Measures the reference luminance at the top gray level, then walks the gray table for
        /// red, green and blue in that order. The order matters because green and blue progress
        /// updates copy red's and green's points at the same index. Any failure returns false at
        /// once and leaves the remaining colors unmeasured.
        /// </summary>
        protected virtual bool Collection()
        {
            if (LightGunCommon.Instance.LightGunCommand is ILingtGunable && !((ILingtGunable)LightGunCommon.Instance.LightGunCommand).IsConnected)
            {
                return false;
            }
            // Stopped before measuring: the full progress value is reported with the stop message.
            if (CollectStatus == CollectStatus.Stop)
            {
                CollectProgress?.Invoke(new ProcessDataModel
                {
                    ProcessValue = _totalCollectTime + _colorTempCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("终止采集!", "img_StopCollect") + ""
                });
                return false;
            }

            // Blocks here while the run is paused.
            CheckCollectStatus();

            // Clears the per-run readings so their indices line up with the gray table from 0.
            _rLum.Clear();
            _gLum.Clear();
            _bLum.Clear();
            _rMeasureList.Clear();
            _gMeasureList.Clear();
            _bMeasureList.Clear();

            // The gray table must be non-empty, because its last entry is taken as the full-scale
            // level for all three colors.
            _lastGrayLum = CollectRGBLastGray(_hitPictureGammaArray[_hitPictureGammaArray.Length - 1]);
            if (_lastGrayLum == null)
            {
                LogHelper.WriteLog(new MsgInfo { Content = "Collection >> 采集最大值失败!", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }
            LogHelper.WriteLog(new MsgInfo() { Content = $"最大值： 红_{_lastGrayLum.Item1}  绿_{_lastGrayLum.Item2} 蓝_{_lastGrayLum.Item3}", ErrLevel = ErrLevel.Normal, FileNamePath = PathEnum.Sys });
            // The static plot lists are reset only after the reference luminance succeeds.
            RedDrawedLinePoints.Clear();
            GreenDrawedLinePoints.Clear();
            BlueDrawedLinePoints.Clear();
            if (!CollectGrayMode(LEDColorType.Red, _hitPictureGammaArray))
            {
                LogHelper.WriteLog(new MsgInfo { Content = "Collection >> 采集红色分量失败!", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }

            if (!CollectGrayMode(LEDColorType.Green, _hitPictureGammaArray))
            {
                LogHelper.WriteLog(new MsgInfo { Content = "Collection >> 采集绿色分量失败!", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }

            if (!CollectGrayMode(LEDColorType.Blue, _hitPictureGammaArray))
            {
                LogHelper.WriteLog(new MsgInfo { Content = "Collection >> 采集蓝分量失败!", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks grayArray for one color. For each level it drives the level, waits for the light
        /// gun, reads and stores the measurement, logs when the reading exceeds the reference,
        /// computes a plotted point and reports progress. It returns false on an empty table, a
        /// disconnected gun, Stop, or a failed or invalid reading, and honors a pause at every
        /// level.
        /// </summary>
        protected virtual bool CollectGrayMode(LEDColorType lEDColor, int[] grayArray)
        {
            LogHelper.WriteLog(new MsgInfo() { Content = $"{lEDColor.ToString()}开始采集", ErrLevel = ErrLevel.Normal, FileNamePath = PathEnum.Sys });
            if (grayArray == null || grayArray.Length == 0)
            {
                CollectProgress?.Invoke(new ProcessDataModel
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("灰度采集表为空!", "img_GrayTableIsNull") + ""
                });
                LogHelper.WriteLog(new MsgInfo { Content = "Collection >> 根据灰度级数和芯片高低有效性获取的灰度采集表为空!！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }

            // Fresh scratch series for each color, because GetDrawLineValue indexes them by gray
            // index.
            grayLum1.Clear();
            grayLum2.Clear();
            Tuple<byte[], byte[], byte[]> grayGammaArray = new Tuple<byte[], byte[], byte[]>(new byte[2], new byte[2], new byte[2]);//RGB分量灰度阶值
                                                                                                                                  //打开打屏开关

            if (IsSupportExtendBit)
            {
                // Blanks the screen (no color, level 0) before the first level. Extended cards use
                // ForceToScreen and others use GrayCollectionHitScreen, and the same split applies
                // inside the loop.
                ImageQualityCommon.Instance.ImageQualityCommand.ForceToScreen(LEDColorType.None, 0);
            }
            else
            {
                ImageQualityCommon.Instance.ImageQualityCommand.GrayCollectionHitScreen(LEDColorType.None, 0);
            }
            for (int i = 0; i < grayArray.Length; i++)
            {
                // The gun connection is checked before every level, so unplugging it mid-run ends
                // the color with false.
                if (LightGunCommon.Instance.LightGunCommand is ILingtGunable && !((ILingtGunable)LightGunCommon.Instance.LightGunCommand).IsConnected)
                {
                    //采集中中途断开光枪连接
                    LogHelper.WriteLog(new MsgInfo() { Content = $"第{i}次采集，CollectSelectColor >> 光枪断开连接！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    return false;
                }
                // Stop is checked before each level; the measurement files are written through
                // SaveMeasureDataToFile before returning false.
                if (CollectStatus == CollectStatus.Stop)
                {
                    SaveMeasureDataToFile();
                    CollectProgress?.Invoke(new ProcessDataModel
                    {
                        ProcessValue = _totalCollectTime + _colorTempCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("终止采集!", "img_StopCollect") + ""
                    });
                    LogHelper.WriteLog(new MsgInfo() { Content = $"第{i}次采集，CollectSelectColor >> 点击终止，停止采集！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    return false;
                }
                // A pause holds here. A Stop that arrives during the pause releases the wait, and
                // the current level is still measured before the next Stop check.
                CheckCollectStatus();
                byte[] grayLowerBit = new byte[2];//灰称低8位
                grayLowerBit[0] = ((byte)grayArray[i]);
                grayLowerBit[1] = ((byte)(grayArray[i] >> 8));
                switch (lEDColor)
                {
                    case LEDColorType.Red:
                        grayGammaArray = new Tuple<byte[], byte[], byte[]>(grayLowerBit, new byte[2], new byte[2]);
                        break;
                    case LEDColorType.Green:
                        grayGammaArray = new Tuple<byte[], byte[], byte[]>(new byte[2], grayLowerBit, new byte[2]);
                        break;

                    case LEDColorType.Blue:
                        grayGammaArray = new Tuple<byte[], byte[], byte[]>(new byte[2], new byte[2], grayLowerBit);
                        break;
                    default:
                        break;
                }

                // Extended cards take the level through ForceToScreen and others through
                // GrayCollectionHitScreen, both with the color and the raw level.
                if (IsSupportExtendBit)
                {
                    //抛给卡屏
                    ImageQualityCommon.Instance.ImageQualityCommand.ForceToScreen(lEDColor, grayArray[i]);
                }
                else
                {
                    //抛给卡屏
                    ImageQualityCommon.Instance.ImageQualityCommand.GrayCollectionHitScreen(lEDColor, grayArray[i]);
                }
                //延时确保光枪尽量稳定
                Thread.Sleep(ImageQualityConstConfigValue.Instance.LightGunThreadTime);

                //采集
                Tuple<double, double, double> measureResult = new Tuple<double, double, double>(0, 0, 0);

                // Item1 and Item2 of the reading are stored as X and Y, and Item3 as luminance.
                // Only readings that the gun returns and CollectHelper accepts are kept; any other
                // reading ends the color.
                if (CA410.LightGunCommon.Instance.LightGunCommand.Read(out measureResult) && CollectHelper.IsValidNum(measureResult))
                {
                    SaveGrayMeasure(lEDColor, measureResult);
                }
                else
                {
                    CollectProgress?.Invoke(new ProcessDataModel
                    {
                        ProcessValue = _totalCollectTime + _colorTempCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("读取光枪数据失败！", "img_Failed_obtain_light_gun_data") + ""
                    });
                    LogHelper.WriteLog(new MsgInfo { Content = "CollectSelectColor >> 读取光枪数据失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    return false;
                }
                LogHelper.WriteLog(new MsgInfo() { Content = $"{lEDColor.ToString()}" + $"开始采集,SendGamma/force：{grayArray[i]},读取光枪数据为:{JsonHelper.ToJson(measureResult)}", ErrLevel = ErrLevel.Normal, FileNamePath = PathEnum.Sys });

                //获取灰度值，检查光枪读取值范围
                switch (lEDColor)
                {
                    case LEDColorType.Red:
                        // A reading brighter than this color's reference luminance is only logged,
                        // together with the value the card reports for index 1 (2 for green, 3 for
                        // blue); measuring continues.
                        if (_lastGrayLum.Item1 < measureResult.Item3)
                        {
                            var result = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardGrayGamma(SelectedEquipmentManager.Instance.SelectedEquipmentList[0], IsSupportExtendBit, 1);
                            var valueStr = (result.Item2 == null || result.Item2.Length == 0) ? "" : string.Join("_", result.Item2);

                            LogHelper.WriteLog(new MsgInfo
                            {
                                Content = $"光枪读取值超出范围，发送值为{grayArray[i]}，接收卡值为{valueStr}",
                                ErrLevel = ErrLevel.Normal,
                                FileNamePath = PathEnum.Sys
                            });
                        }
                        break;
                    case LEDColorType.Green:
                        if (_lastGrayLum.Item2 < measureResult.Item3)
                        {
                            var result = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardGrayGamma(SelectedEquipmentManager.Instance.SelectedEquipmentList[0], IsSupportExtendBit, 2);
                            var valueStr = (result.Item2 == null || result.Item2.Length == 0) ? "" : string.Join("_", result.Item2);

                            LogHelper.WriteLog(new MsgInfo
                            {
                                Content = $"光枪读取值超出范围，发送值为{grayArray[i]}，接收卡值为{valueStr}",
                                ErrLevel = ErrLevel.Normal,
                                FileNamePath = PathEnum.Sys
                            });
                        }
                        break;
                    case LEDColorType.Blue:
                        if (_lastGrayLum.Item3 < measureResult.Item3)
                        {
                            var result = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardGrayGamma(SelectedEquipmentManager.Instance.SelectedEquipmentList[0], IsSupportExtendBit, 3);
                            var valueStr = (result.Item2 == null || result.Item2.Length == 0) ? "" : string.Join("_", result.Item2);

                            LogHelper.WriteLog(new MsgInfo
                            {
                                Content = $"光枪读取值超出范围，发送值为{grayArray[i]}，接收卡值为{valueStr}",
                                ErrLevel = ErrLevel.Normal,
                                FileNamePath = PathEnum.Sys
                            });
                        }
                        break;
                    default:
                        break;
                }

                double rGrayLineYValue = 0;
                // grayLineData carries the points this level adds and is sent as Value in the
                // progress update after the switch. That update's ProcessValue is 3 + (((int)color
                // - 1) * 60 + (i + 1) / count * 60) * 3, truncated. For example, if (int)lEDColor
                // is 2 with 100 levels, i = 49 gives 3 + (60 + 30) * 3 = 273.
                GrayLineDataModel grayLineData = new GrayLineDataModel();

                double redCoordinatePointX = 0;
                double redCoordinatePointY = 0;
                double greenCoordinatePointX = 0;
                double greenCoordinatePointY = 0;
                // Marks the first point of each color for the plot consumer.
                bool isfirstPoint = i == 0 ? true : false;
                switch (lEDColor)
                {
                    case LEDColorType.Red:
                        // The plotted X is the table index i, not the gray level itself, and Y is
                        // the normalized value from GetDrawLineValue.
                        rGrayLineYValue = GetDrawLineValue(_rLum, _lastGrayLum.Item1, grayArray, i);
                        RedDrawedLinePoints.Add(new Tuple<double, double>(i, rGrayLineYValue));
                        grayLineData = new GrayLineDataModel
                        {
                            RedX = i,
                            RedY = rGrayLineYValue,
                            ColorType = lEDColor,
                            IsFirstPoint = isfirstPoint,
                            GrayTotalCount = grayArray.Length
                        };
                        LogHelper.WriteInfo($"红色采集灰度坐标，X坐标为{grayLineData.RedX}，Y坐标为{grayLineData.RedY}");
                        break;
                    case LEDColorType.Green:
                        rGrayLineYValue = GetDrawLineValue(_gLum, _lastGrayLum.Item2, grayArray, i);
                        GreenDrawedLinePoints.Add(new Tuple<double, double>(i, rGrayLineYValue));
                        // Red's point at the same index is included so each update carries every
                        // curve so far; if red has fewer points, zeros are sent in its place.
                        if (RedDrawedLinePoints.Count > i)
                        {
                            redCoordinatePointX = RedDrawedLinePoints[i].Item1;
                            redCoordinatePointY = RedDrawedLinePoints[i].Item2;
                        }

                        grayLineData = new GrayLineDataModel
                        {
                            RedX = redCoordinatePointX,
                            RedY = redCoordinatePointY,
                            GreenX = i,
                            GreenY = rGrayLineYValue,
                            ColorType = lEDColor,
                            IsFirstPoint = isfirstPoint,
                            GrayTotalCount = grayArray.Length
                        };
                        LogHelper.WriteInfo($"绿色采集灰度坐标，X坐标为{grayLineData.GreenX}，Y坐标为{grayLineData.GreenY}");
                        break;

                    case LEDColorType.Blue:
                        rGrayLineYValue = GetDrawLineValue(_bLum, _lastGrayLum.Item3, grayArray, i);
                        BlueDrawedLinePoints.Add(new Tuple<double, double>(i, rGrayLineYValue));
                        // The blue pass includes both red's and green's points at this index, with
                        // zeros for any color that has fewer points.
                        if (RedDrawedLinePoints.Count > i)
                        {
                            redCoordinatePointX = RedDrawedLinePoints[i].Item1;
                            redCoordinatePointY = RedDrawedLinePoints[i].Item2;
                        }
                        if (GreenDrawedLinePoints.Count > i)
                        {
                            greenCoordinatePointX = GreenDrawedLinePoints[i].Item1;
                            greenCoordinatePointY = GreenDrawedLinePoints[i].Item2;
                        }
                        grayLineData = new GrayLineDataModel
                        {
                            RedX = redCoordinatePointX,
                            RedY = redCoordinatePointY,
                            GreenX = greenCoordinatePointX,
                            GreenY = greenCoordinatePointY,
                            BlueX = i,
                            BlueY = rGrayLineYValue,
                            ColorType = lEDColor,
                            IsFirstPoint = isfirstPoint,
                            GrayTotalCount = grayArray.Length
                        };
                        LogHelper.WriteInfo($"蓝色采集灰度坐标，X坐标为{grayLineData.BlueX}，Y坐标为{grayLineData.BlueY}");
                        break;
                    default:
                        break;
                }
                //上传进度
                CollectProgress?.Invoke(new ProcessDataModel
                {
                    ProcessValue = (int)(3 + (((int)lEDColor - 1) * 60 + (i + 1) * 1.0f / grayArray.Length * 60) * 3),
                    ProcessMsg = string.Format(ModeBase.GetLangStrEx("正在采集{0}分量数据", "img_CollectingData"), lEDColor.Description()),
                    Value = grayLineData
                });
            }
            LogHelper.WriteLog(new MsgInfo() { Content = $"{lEDColor.ToString()}结束采集", ErrLevel = ErrLevel.Normal, FileNamePath = PathEnum.Sys });
            return true;
        }

        /// <summary>
        /// Turns the luminance readings into a curve value for grayIndex. grayLum1 holds each
        /// reading minus the first, and grayLum2 sums, level by level, the luminance step divided
        /// by the gray step. The sum is divided by the reference luminance above the first reading
        /// and scaled by the top gray level. Example: readings 1, 3, 7 at gray 0, 10, 20 with
        /// reference 11. Index 1 gives 2/10 = 0.2, then 0.2/10*20 = 0.4. Index 2 gives 0.2 + 4/10 =
        /// 0.6, then 1.2.
        /// </summary>
        protected double GetDrawLineValue(List<double> alreadyCollectLum, double lastGrayLum, int[] grayArray, int grayIndex)
        {
            // Index 0 seeds both scratch series with 0, so every curve starts at the origin.
            if (grayIndex == 0)
            {
                grayLum1.Add(0);
                grayLum2.Add(0);
                return 0;
            }
            // Returns 0 without appending when no reading exists yet for this index.
            if (alreadyCollectLum == null || alreadyCollectLum.Count <= 0 || grayIndex > alreadyCollectLum.Count - 1)
                return 0;
            try
            {
                grayLum1.Add(alreadyCollectLum[grayIndex] - alreadyCollectLum[0]);
                // Two equal consecutive levels repeat the previous sum instead of dividing by a
                // zero gray step.
                if (grayArray[grayIndex] == grayArray[grayIndex - 1])
                {
                    grayLum2.Add(grayLum2[grayLum2.Count - 1]);
                }
                else
                {
                    grayLum2.Add(grayLum2[grayIndex - 1] + (grayLum1[grayIndex] - grayLum1[grayIndex - 1]) /
                                 (grayArray[grayIndex] - grayArray[grayIndex - 1]));
                }

                return (grayLum2[grayIndex] / (lastGrayLum - alreadyCollectLum[0])) * grayArray[grayArray.Length - 1];
            }
            catch (Exception e)
            {
                // An exception, such as an index out of range in the scratch series, is logged and
                // yields 0, so the plot gets a zero point and collection goes on.
                LogHelper.WriteLog(new MsgInfo { Content = "GetDrawLineValue >> 采集的数据归一化时候出现异常！" + e.Message, FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return 0;
            }
        }

        protected double GetDrawLineValueNew(List<double> alreadyCollectLum, int[] grayArray)
        {
            //以灰度索引为自变量缓存QtoL值的字典
            Dictionary<int, double> qToLDict = new Dictionary<int, double>();
            if (alreadyCollectLum == null || alreadyCollectLum.Count <= 0)
                return 0;
            //灰度变量初值为当前灰度表的第1个值
            int grayCurrent = grayArray[0];
            //QtoL的初值为0
            double QToLCurrent = 0;
            //归一化计算时需要计算最大值的比值
            double QToLMax = 0;
            double QToLMaxGrayValue = 0;
            //添加QtoL第一个值为0
            qToLDict.Add(grayCurrent, 0);
            //按照灰度变量索引采集到的数据
            for (int i = 1; i < alreadyCollectLum.Count; i++)
            {
                //计算QtoL的值
                var luminanceCurrent = alreadyCollectLum[i] - alreadyCollectLum[0];
                var currentGray = grayArray[i];
                var QtoLValue = QToLCurrent + (luminanceCurrent - QToLCurrent)
                                / (currentGray - grayCurrent);
                /****插值过程参考数学表达式为****
                 * （G1 - G2）/(L1 - L2) = (Gray1 - Gray4)/(La - Lb)
                 */
                //将QtoL结果存入字典
                qToLDict.Add(currentGray, QtoLValue);
                //判断是否为QtoL的最大值
                if (QToLMax < QtoLValue)
                {
                    QToLMax = QtoLValue;
                    QToLMaxGrayValue = currentGray;
                }

                grayCurrent = currentGray;
                QToLCurrent = luminanceCurrent;
            }

            //计算出规一化的系数
            if (QToLMax <= 0)
            {
                QToLMax = 0.00001;
            }

            //归一步骤
            var qToLNormalizeDict = new Dictionary<int, double>();
            foreach (var key in qToLDict.Keys)
            {
                qToLNormalizeDict.Add(key, qToLDict[key] * QToLMaxGrayValue / QToLMax);
            }

            return qToLNormalizeDict[grayArray[qToLNormalizeDict.Count - 1]];

        }

        /// <summary>
        /// Measures full-scale luminance for red, green and blue at lastGray. Before reading red,
        /// it uses a card read-back on index 1 to confirm the card shows lastGray, allowing up to
        /// three attempts before returning null. Green and blue are driven after a blank frame and
        /// are not read back. Each item of the result is the Item3 luminance of the matching gun
        /// reading, and any failed or invalid reading returns null.
        /// </summary>
        protected virtual Tuple<double, double, double> CollectRGBLastGray(int lastGray)
        {
            Tuple<byte[], byte[], byte[]> grayGammaArray =
                new Tuple<byte[], byte[], byte[]>(new byte[] { (byte)lastGray, (byte)(lastGray >> 8) }, new byte[2], new byte[2]);
            //抛给卡屏
            if (IsSupportExtendBit)
            {
                ImageQualityCommon.Instance.ImageQualityCommand.ForceToScreen(LEDColorType.None, 0);
            }
            else
            {
                ImageQualityCommon.Instance.ImageQualityCommand.GrayCollectionHitScreen(LEDColorType.None, 0);
            }
            //延时 确保卡屏完成
            Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);

            bool result = false;

            int count = 0;
            int currentGrayValue = 0;

            // Each attempt drives red at lastGray, waits GrayCollectThreadTime and reads the level
            // back. A match breaks out; otherwise count grows, and the third miss returns null.
            // The loop is left only through that break or that return.
            do
            {
                //抛给卡屏
                if (IsSupportExtendBit)
                {
                    ImageQualityCommon.Instance.ImageQualityCommand.ForceToScreen(LEDColorType.Red, lastGray);
                }
                else
                {
                    ImageQualityCommon.Instance.ImageQualityCommand.GrayCollectionHitScreen(LEDColorType.Red, lastGray);
                }
                //延时 确保卡屏完成
                Thread.Sleep(ImageQualityConstConfigValue.Instance.GrayCollectThreadTime);

                var tuple = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardGrayGamma(SelectedEquipmentManager.Instance.SelectedEquipmentList[0], IsSupportExtendBit, 1);
                if (tuple.Item1)
                {
                    // Color-processor connections report a 32-bit value at four times the level
                    // sent, so 4095 must read back as 16380. Other connections report a 16-bit
                    // value equal to the level.
                    if (SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.ColorProcessor)
                    {
                        currentGrayValue = BitConverter.ToInt32(tuple.Item2, 0);
                        var needGrayValue = lastGray * 0x4;
                        if (needGrayValue == currentGrayValue)
                        {
                            //读取成功
                            break;
                        }
                        LogHelper.WriteLog(new MsgInfo { Content = $"第{count}次获取灰度值异常，下发值：{lastGray}，获取值{currentGrayValue}", FileNamePath = PathEnum.Sys });
                    }
                    else
                    {
                        currentGrayValue = BitConverter.ToUInt16(tuple.Item2, 0);
                        if (currentGrayValue == lastGray)
                        {
                            //读取成功
                            break;
                        }
                        LogHelper.WriteLog(new MsgInfo { Content = $"第{count}次获取灰度值异常，下发值：{lastGray}，获取值{currentGrayValue}", FileNamePath = PathEnum.Sys });
                    }
                }
                else
                {
                    // A failed read-back counts as an attempt, just like a mismatch.
                    LogHelper.WriteLog(new MsgInfo { Content = $"读取失败", FileNamePath = PathEnum.Sys });
                }

                count++;
                if (!result && count >= 3)
                {
                    LogHelper.WriteLog(new MsgInfo { Content = $"超过3次获取灰度值异常。", FileNamePath = PathEnum.Sys });
                    return null;
                }

                Thread.Sleep(ImageQualityConstConfigValue.Instance.GrayCollectThreadTime);
            } while (!result);

            LogHelper.WriteLog(new MsgInfo { Content = $"第{count}次获取灰度值正常，开始采集", FileNamePath = PathEnum.Sys });

            Tuple<double, double, double> luminance = new Tuple<double, double, double>(0, 0, 0);
            var rLum = 0.0;
            var gLum = 0.0;
            var bLum = 0.0;
            // Red is still on screen from the successful attempt, so the red reading is taken
            // without driving again.
            if (LightGunCommon.Instance.LightGunCommand.Read(out luminance) && CollectHelper.IsValidNum(luminance))
            {
                rLum = luminance.Item3;
            }
            else
            {
                LogHelper.WriteLog(new MsgInfo { Content = "CollectRGBLastGray >> 读取光枪数据失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return null;
            }

            grayGammaArray = new Tuple<byte[], byte[], byte[]>(new byte[2], new byte[] { (byte)lastGray, (byte)(lastGray >> 8) }, new byte[2]);
            //抛给卡屏
            if (IsSupportExtendBit)
            {
                // A blank frame and the instruction delay come before the next color is driven,
                // then GrayCollectThreadTime passes before the reading; blue follows the same
                // order.
                ImageQualityCommon.Instance.ImageQualityCommand.ForceToScreen(LEDColorType.None, 0);
                Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
                ImageQualityCommon.Instance.ImageQualityCommand.ForceToScreen(LEDColorType.Green, lastGray);
            }
            else
            {
                ImageQualityCommon.Instance.ImageQualityCommand.GrayCollectionHitScreen(LEDColorType.None, 0);
                Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
                ImageQualityCommon.Instance.ImageQualityCommand.GrayCollectionHitScreen(LEDColorType.Green, lastGray);
            }
            //延时 确保卡屏完成
            Thread.Sleep(ImageQualityConstConfigValue.Instance.GrayCollectThreadTime);
            if (LightGunCommon.Instance.LightGunCommand.Read(out luminance) && CollectHelper.IsValidNum(luminance))
            {
                gLum = luminance.Item3;
            }
            else
            {
                LogHelper.WriteLog(new MsgInfo { Content = "CollectRGBLastGray >> 读取光枪数据失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return null;
            }

            grayGammaArray = new Tuple<byte[], byte[], byte[]>(new byte[2], new byte[2], new byte[] { (byte)lastGray, (byte)(lastGray >> 8) });
            //抛给卡屏
            if (IsSupportExtendBit)
            {
                ImageQualityCommon.Instance.ImageQualityCommand.ForceToScreen(LEDColorType.None, 0);
                Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
                ImageQualityCommon.Instance.ImageQualityCommand.ForceToScreen(LEDColorType.Blue, lastGray);
            }
            else
            {
                ImageQualityCommon.Instance.ImageQualityCommand.GrayCollectionHitScreen(LEDColorType.None, 0);
                Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
                ImageQualityCommon.Instance.ImageQualityCommand.GrayCollectionHitScreen(LEDColorType.Blue, lastGray);
            }
            //延时 确保卡屏完成
            Thread.Sleep(ImageQualityConstConfigValue.Instance.GrayCollectThreadTime);
            if (LightGunCommon.Instance.LightGunCommand.Read(out luminance) && CollectHelper.IsValidNum(luminance))
            {
                bLum = luminance.Item3;
            }
            else
            {
                LogHelper.WriteLog(new MsgInfo { Content = "CollectRGBLastGray >> 读取光枪数据失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return null;
            }
            LogHelper.WriteLog(new MsgInfo
            {
                Content =
                    $"CollectRGBLastGray >> GrayCollect灰度采集时获取的红绿蓝和GammaMax最大值分别为:{rLum},{gLum},{bLum},{lastGray}",
                FileNamePath = PathEnum.Sys,
                ErrLevel = ErrLevel.Normal
            });

            return new Tuple<double, double, double>(rLum, gLum, bLum);
        }

        /// <summary>
        /// Appends one reading to the color's full list and to its luminance list, keeping both
        /// index-aligned with the gray table. A null measure is ignored, null lists are recreated,
        /// and any color other than red, green or blue adds nothing.
        /// </summary>
        protected void SaveGrayMeasure(LEDColorType lEDColor, Tuple<double, double, double> measure)
        {
            if (measure == null) return;
            if (_rMeasureList == null)
                _rMeasureList = new List<MeasureInfo>();
            if (_gMeasureList == null)
                _gMeasureList = new List<MeasureInfo>();
            if (_bMeasureList == null)
                _bMeasureList = new List<MeasureInfo>();

            switch (lEDColor)
            {
                case LEDColorType.Red:
                    _rMeasureList.Add(new MeasureInfo { X = measure.Item1, Y = measure.Item2, Lum = measure.Item3 });
                    _rLum.Add(measure.Item3);
                    break;

                case LEDColorType.Green:
                    _gMeasureList.Add(new MeasureInfo { X = measure.Item1, Y = measure.Item2, Lum = measure.Item3 });
                    _gLum.Add(measure.Item3);
                    break;

                case LEDColorType.Blue:
                    _bMeasureList.Add(new MeasureInfo { X = measure.Item1, Y = measure.Item2, Lum = measure.Item3 });
                    _bLum.Add(measure.Item3);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Computes fine-gray coefficients from the three measurement lists and writes them to the
        /// cards: coefficients, magnitudes, CBB magnitudes and PWM LUT where supported. It then
        /// builds lED_Parameters for the slave, enables gray coefficients, sets gray depth 18,
        /// 24-bit mode, an 18-bit gamma table and XBit. It returns false at the first failed
        /// computation, check or upload; the closing setting commands don't affect the result.
        /// </summary>
        protected virtual bool UpLoadData()
        {
            if (_fineGrayInfo == null)
            {
                _fineGrayInfo = new LEDFineGrayInfo();
            }
            // Each color needs at least one reading before anything is computed.
            if (_rMeasureList?.Count <= 0 || _gMeasureList?.Count <= 0 || _bMeasureList?.Count <= 0)
            {
                CollectProgress?.Invoke(new ProcessDataModel
                {
                    ProcessValue = _totalCollectTime + _colorTempCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("采集的数据为空！", "img_CollectDataIsNull") + ""
                });
                LogHelper.WriteLog(new MsgInfo { Content = "UpLoadData >> 采集的数据为空！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }

            _fineGrayInfo.RMeasure = _rMeasureList.ToArray();
            _fineGrayInfo.GMeasure = _gMeasureList.ToArray();
            _fineGrayInfo.BMeasure = _bMeasureList.ToArray();

            
            // Gray depth is read again from the low seven bits of backup byte 473.
            byte grayDepth = (byte)(_backUpData[473] & 0x7F);
            // GammaBitMax gets consecutive depths starting at the gray depth; a depth of 14 fills
            // 14, 15, 16 and so on for the array's length.
            for (int i = 0; i < _fineGrayInfo.GammaBitMax.Length; i++)
            {
                _fineGrayInfo.GammaBitMax[i] = (int)(grayDepth + i);
            }

            // Computes into _fineGrayInfo by reference from the readings and the driven gray
            // table. OrgMagbits, the coefficient sets, magnitudes, targets and PWM LUT are read
            // from it afterward.
            var isSuccess = FineGrayCoefManger.GetFineGrayCoefExtendBit(ref _fineGrayInfo, _hitPictureGammaArray, CollectLink, grayDepth, _isLowEffective);
            if (!isSuccess)
            {
                SaveMeasureDataToFile();
                CollectProgress?.Invoke(new ProcessDataModel
                {
                    ProcessValue = _totalCollectTime + _colorTempCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("生成精细灰度系数失败！", "img_GenerateMagicDataFailed") + ""
                });
                LogHelper.WriteLog(new MsgInfo { Content = "UpLoadData >> 生成精细灰度系数失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }

            // Exit check: the OrgMagbits entries chosen for the link must all be zero, or nothing
            // is uploaded.
            if (!CheckSpecifiedIndicesForZero(_fineGrayInfo.OrgMagbits))
            {
                CollectProgress?.Invoke(new ProcessDataModel
                {
                    ProcessValue = _totalCollectTime + _colorTempCollectTime,
                    ProcessMsg = "准出失败！"
                });
                LogHelper.WriteLog(new MsgInfo { Content = "UpLoadData >> 准出失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }

            //保存测量数据和生成的数据
            SaveMeasureDataToFile();

            //保存24bit系数
            uint addr = !ConstValue.Instance.IsCabinetTool && ConstFunctionList.Instance.IsSupportScanCbb ? ConstValue.Instance.GrayCoefficientCBBAddr : 0;
            // The address is the CBB address when scan CBB is supported and this is not the
            // cabinet tool, otherwise 0. Extended cards get the 24-bit coefficient set and others
            // the regular one.
            var tuple = IsSupportExtendBit ? new Tuple<byte[], byte[], byte[]>(_fineGrayInfo.RGray24bitCoeffs, _fineGrayInfo.GGray24bitCoeffs, _fineGrayInfo.BGray24bitCoeffs) : new Tuple<byte[], byte[], byte[]>(_fineGrayInfo.RGrayCoeffs, _fineGrayInfo.GGrayCoeffs, _fineGrayInfo.BGrayCoeffs);
            if (ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayCoefficient(tuple, CollectLink, null, false, addr)
                != CmdErrCode.NONE)
            {
                CollectProgress?.Invoke(new ProcessDataModel
                {
                    ProcessValue = _totalCollectTime + _colorTempCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("上传精细灰度系数失败！", "img_UpMagicGrayFailed") + ""
                });
                LogHelper.WriteLog(new MsgInfo { Content = "UpLoadData >> 上传精细灰度系数失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }

            //保存80bit的Magnitudes
            var magnitudes = ConstFunctionList.Instance.IsSupport24BitLink ? _fineGrayInfo.Magnitudes24bit : _fineGrayInfo.Magnitudes;
            // The magnitude choice follows IsSupport24BitLink, which is a different flag from the
            // IsSupportExtendBit used for the coefficients.
            if (ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayMagnitude(magnitudes, CollectLink, null, false, 0) != CmdErrCode.NONE)
            {
                CollectProgress?.Invoke(new ProcessDataModel
                {
                    ProcessValue = _totalCollectTime + _colorTempCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("上传Magnitude系数失败！", "img_UpMgDataFailed") + ""
                });
                LogHelper.WriteLog(new MsgInfo { Content = "UpLoadData >> 上传Magnitude系数失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                return false;
            }
            //保存80bit的cbb Magnitudes
            if (ConstFunctionList.Instance.IsSupportScanCbb)
            {
                // Scan CBB support is true inside this block, so the address is the CBB address
                // unless this is the cabinet tool.
                addr = !ConstValue.Instance.IsCabinetTool && ConstFunctionList.Instance.IsSupportScanCbb ? ConstValue.Instance.GrayCoefficientCBBAddr : 0;
                if (ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayMagnitudeCBB(magnitudes, CollectLink, null, false, addr) != CmdErrCode.NONE)
                {
                    CollectProgress?.Invoke(new ProcessDataModel
                    {
                        ProcessValue = _totalCollectTime + _colorTempCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("上传Magnitude系数失败！", "img_UpMgDataFailed") + ""
                    });
                    LogHelper.WriteLog(new MsgInfo { Content = "UpLoadData >> 上传Magnitude系数失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    return false;
                }
            }
            //保存pwmlut
            if (ConstFunctionList.Instance.IsSupport24BitLink)
            {
                // The PWM LUT is uploaded only on 24-bit links, together with the quantization
                // model. A failure shows an error box instead of a progress message.
                tuple = new Tuple<byte[], byte[], byte[]>(_fineGrayInfo.Pwm_LutR, _fineGrayInfo.Pwm_LutG, _fineGrayInfo.Pwm_LutB);
                if (ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGray24BitPwmLut(tuple, _fineGrayInfo.Quantilize_Model, null, false, 0) != CmdErrCode.NONE)
                {
                    NovaMessageBox.ShowError(@"上传PWMLUT系数失败！");
                    return false;
                }
            }

            // Parameters passed to the slave's StartCollectAsync. Every array is allocated at a
            // fixed size and filled from index 0, so each source must fit. That means a gray table
            // of at most 1500 entries, at most 1500 readings per color, a white table of up to
            // 1021 entries, and magnitudes of up to 9 and 21 entries.
            lED_Parameters = new LED_parameters
            {
                standerlutsize = _hitPictureGammaArray.Length,
                ngrayLevel = _grayDepth,
                lowmidhigh = _isLowEffective ? 1 : 0,
                standerlutwhitesize = 1021,
                gammaMax = _maxGammaValue
            };

            // White gray table read from nGray_White.txt in the gray gamma folder.
            var whiteGrayArray = Helper.Instance.GetWhiteGrayFromFile(Path.Combine(ApplicationConstants.GrayGammaFilePath, "nGray_White.txt"));

            // standerlut has 1500 slots; entries past the gray table stay 0, and standerlutsize
            // gives the real length.
            lED_Parameters.standerlut = new int[1500];
            for (int i = 0; i < _hitPictureGammaArray.Length; i++)
            {
                lED_Parameters.standerlut[i] = (_hitPictureGammaArray[i]);
            }

            lED_Parameters.standerlutwhite = new int[1021];
            for (int i = 0; i < whiteGrayArray.Length; i++)
            {
                lED_Parameters.standerlutwhite[i] = (int)whiteGrayArray[i];
            }

            // Nine slots for the regular magnitudes.
            lED_Parameters.CaliLUTSubSecMagBits = new int[9];
            for (int i = 0; i < _fineGrayInfo.Magnitudes.Length; i++)
            {
                lED_Parameters.CaliLUTSubSecMagBits[i] = _fineGrayInfo.Magnitudes[i];
            }

            // Target and coefficient lengths depend on the link. They are 1021 and 2048 by
            // default, 1117 and 4096 for 24-bit, 1245 and 4096 for 30-bit, and 1006 and 4096 for
            // 48-bit. The regular coefficient arrays and the extended targets stay at 2048 on
            // every link.
            var lutSize = 1021;
            var coeffSize = 2048;

            if (this.CollectLink == ImageLink.ByLink_24)
            {
                lutSize = 1117;
                coeffSize = 4096;
            }
            else if (this.CollectLink == ImageLink.ByLink_30)
            {
                lutSize = 1245;
                coeffSize = 4096;
            }
            else if (this.CollectLink == ImageLink.ByLink_48)
            {
                lutSize = 1006;
                coeffSize = 4096;
            }

            lED_Parameters.coefcalired22bit = new int[coeffSize];
            for (int i = 0; i < _fineGrayInfo.Coef_Cali_Red22bit.Length; i++)
            {
                lED_Parameters.coefcalired22bit[i] = _fineGrayInfo.Coef_Cali_Red22bit[i];
            }
            lED_Parameters.coefcaligreen22bit = new int[coeffSize];
            for (int i = 0; i < _fineGrayInfo.Coef_Cali_Green22bit.Length; i++)
            {
                lED_Parameters.coefcaligreen22bit[i] = _fineGrayInfo.Coef_Cali_Green22bit[i];
            }
            lED_Parameters.coefcaliblue22bit = new int[coeffSize];
            for (int i = 0; i < _fineGrayInfo.Coef_Cali_Blue22bit.Length; i++)
            {
                lED_Parameters.coefcaliblue22bit[i] = _fineGrayInfo.Coef_Cali_Blue22bit[i];
            }
            lED_Parameters.coefcalired = new int[2048];
            for (int i = 0; i < _fineGrayInfo.RGrayCoeffs.Length; i++)
            {
                lED_Parameters.coefcalired[i] = _fineGrayInfo.RGrayCoeffs[i];
            }
            lED_Parameters.coefcaligreen = new int[2048];
            for (int i = 0; i < _fineGrayInfo.GGrayCoeffs.Length; i++)
            {
                lED_Parameters.coefcaligreen[i] = _fineGrayInfo.GGrayCoeffs[i];
            }
            lED_Parameters.coefcaliblue = new int[2048];
            for (int i = 0; i < _fineGrayInfo.BGrayCoeffs.Length; i++)
            {
                lED_Parameters.coefcaliblue[i] = _fineGrayInfo.BGrayCoeffs[i];
            }
            // Readings are interleaved as X, Y, luminance, so reading i fills slots 3i to 3i+2 of
            // the 4500.
            lED_Parameters.reddata = new double[15 * 300];
            for (int i = 0; i < _fineGrayInfo.RMeasure.Length; i++)
            {
                lED_Parameters.reddata[i * 3] = _fineGrayInfo.RMeasure[i].X;
                lED_Parameters.reddata[i * 3 + 1] = _fineGrayInfo.RMeasure[i].Y;
                lED_Parameters.reddata[i * 3 + 2] = _fineGrayInfo.RMeasure[i].Lum;
            }
            lED_Parameters.greendata = new double[15 * 300];
            for (int i = 0; i < _fineGrayInfo.GMeasure.Length; i++)
            {
                lED_Parameters.greendata[i * 3] = _fineGrayInfo.GMeasure[i].X;
                lED_Parameters.greendata[i * 3 + 1] = _fineGrayInfo.GMeasure[i].Y;
                lED_Parameters.greendata[i * 3 + 2] = _fineGrayInfo.GMeasure[i].Lum;
            }
            lED_Parameters.bluedata = new double[15 * 300];
            for (int i = 0; i < _fineGrayInfo.BMeasure.Length; i++)
            {
                lED_Parameters.bluedata[i * 3] = _fineGrayInfo.BMeasure[i].X;
                lED_Parameters.bluedata[i * 3 + 1] = _fineGrayInfo.BMeasure[i].Y;
                lED_Parameters.bluedata[i * 3 + 2] = _fineGrayInfo.BMeasure[i].Lum;
            }
            lED_Parameters.redlumtarget = new double[lutSize];
            for (int i = 0; i < _fineGrayInfo.Red_Lum_Target.Length; i++)
            {
                lED_Parameters.redlumtarget[i] = _fineGrayInfo.Red_Lum_Target[i];
            }
            lED_Parameters.greenlumtarget = new double[lutSize];
            for (int i = 0; i < _fineGrayInfo.Green_Lum_Target.Length; i++)
            {
                lED_Parameters.greenlumtarget[i] = _fineGrayInfo.Green_Lum_Target[i];
            }
            lED_Parameters.bluelumtarget = new double[lutSize];
            for (int i = 0; i < _fineGrayInfo.Blue_Lum_Target.Length; i++)
            {
                lED_Parameters.bluelumtarget[i] = _fineGrayInfo.Blue_Lum_Target[i];
            }
            lED_Parameters.coefcalired24Bit = new int[coeffSize];
            for (int i = 0; i < _fineGrayInfo.RGray24bitCoeffs.Length; i++)
            {
                lED_Parameters.coefcalired24Bit[i] = _fineGrayInfo.RGray24bitCoeffs[i];
            }
            lED_Parameters.coefcaligreen24Bit = new int[coeffSize];
            for (int i = 0; i < _fineGrayInfo.GGray24bitCoeffs.Length; i++)
            {
                lED_Parameters.coefcaligreen24Bit[i] = _fineGrayInfo.GGray24bitCoeffs[i];
            }
            lED_Parameters.coefcaliblue24Bit = new int[coeffSize];
            for (int i = 0; i < _fineGrayInfo.BGray24bitCoeffs.Length; i++)
            {
                lED_Parameters.coefcaliblue24Bit[i] = _fineGrayInfo.BGray24bitCoeffs[i];
            }
            lED_Parameters.CaliLUTSubSecMagBits24Bit = new int[21];
            for (int i = 0; i < _fineGrayInfo.Magnitudes24bit.Length; i++)
            {
                lED_Parameters.CaliLUTSubSecMagBits24Bit[i] = _fineGrayInfo.Magnitudes24bit[i];
            }
            // 192 slots per PWM LUT color.
            lED_Parameters.Pwm_LutR = new int[192];
            for (int i = 0; i < _fineGrayInfo.Pwm_LutR.Length; i++)
            {
                lED_Parameters.Pwm_LutR[i] = _fineGrayInfo.Pwm_LutR[i];
            }
            lED_Parameters.Pwm_LutG = new int[192];
            for (int i = 0; i < _fineGrayInfo.Pwm_LutG.Length; i++)
            {
                lED_Parameters.Pwm_LutG[i] = _fineGrayInfo.Pwm_LutG[i];
            }
            lED_Parameters.Pwm_LutB = new int[192];
            for (int i = 0; i < _fineGrayInfo.Pwm_LutB.Length; i++)
            {
                lED_Parameters.Pwm_LutB[i] = _fineGrayInfo.Pwm_LutB[i];
            }
            lED_Parameters.redlumExtendtarget = new double[2048];
            for (int i = 0; i < _fineGrayInfo.Red_Lum_ExtendTarget.Length; i++)
            {
                lED_Parameters.redlumExtendtarget[i] = _fineGrayInfo.Red_Lum_ExtendTarget[i];
            }
            lED_Parameters.greenlumExtendtarget = new double[2048];
            for (int i = 0; i < _fineGrayInfo.Green_Lum_ExtendTarget.Length; i++)
            {
                lED_Parameters.greenlumExtendtarget[i] = _fineGrayInfo.Green_Lum_ExtendTarget[i];
            }
            lED_Parameters.bluelumExtendtarget = new double[2048];
            for (int i = 0; i < _fineGrayInfo.Blue_Lum_ExtendTarget.Length; i++)
            {
                lED_Parameters.bluelumExtendtarget[i] = _fineGrayInfo.Blue_Lum_ExtendTarget[i];
            }

            // Enables gray coefficients with value 3 after the upload, replacing the 0 written in
            // PrepareData.
            ImageQualityCommon.Instance.ImageQualityCommand.SetGrayCoefficientEN(3);

            // Gray depth 18 is written to the card. The 24-bit enable gets 18 plus the high bit of
            // byte 473, which is 146 (0x92) when that bit is set.
            byte bit = 18;
            var extendBit = (byte)(18 + ((_backUpData[473] & 0x80) == 0x80 ? 0x80 : 0));

            ImageQualityCommon.Instance.ImageQualityCommand.SetGrayDepth(bit);
            if (IsSupportExtendBit)
            {
                ImageQualityCommon.Instance.ImageQualityCommand.SetScanner24BitEN(true, IsSupportExtendBit, true, extendBit);
            }

            // Default used when backup byte 12 gives no value.
            var maxGreyValue = 107;
            float gamma24BitValue;
            // Gamma exponent from backup byte 0. The values 0xFE and 0xFF mean 2.8. Otherwise the
            // low six bits count tenths, plus 0.05 when bit 0x40 is set: 0x5C gives 2.8 + 0.05 =
            // 2.85 and 0x1A gives 2.6. Anything above 4 falls back to 2.8.
            if (_backUpData[0] == 0xFE || _backUpData[0] == 0xFF)
            {//427地址 0xFE和0xFF
                gamma24BitValue = 2.8f;
            }
            else
            {
                gamma24BitValue = (_backUpData[0] & 0x3F) / 10f + (((_backUpData[0] & 0x40) == 0x40) ? 0.05f : 0);
                if (gamma24BitValue > 4)
                {
                    gamma24BitValue = 2.8f;//如果超过4 则设置为2.8f
                }
            }
            #region 获取456的值在进行偏置系数计算
            // Max grey value is byte 12 when it is below 0xFF. At 0xFF it is 255 plus the
            // little-endian value in bytes 503-504; for example, 0x00 and 0x01 give 255 + 256 =
            // 511.
            if (_backUpData != null && _backUpData.Length >= 512)
            {
                if (_backUpData[12] < 0xFF)
                {
                    maxGreyValue = _backUpData[12];
                }
                else
                {
                    maxGreyValue = _backUpData[12] + ((_backUpData[504] << 8) | _backUpData[503]);
                }
            }
            #endregion
            // The static flag on NewGammaParam is set before the table is built.
            NewGammaParam.is24bitGamma = true;
            // The high/low flag and GammaMax are recomputed here from the same backup bytes that
            // PrepareData used.
            var gammaArray = Helper.Instance.Get22BitGammaTable(!((_backUpData[473] & 0x80) == 0x80), (uint)_backUpData[94] << 8 | (uint)_backUpData[93], bit, gamma24BitValue, maxGreyValue);
            if (gammaArray != null)
            {

                // Each 32-bit entry is split into two little-endian halves: bits 0-15 go to
                // upperBit and bits 16-31 to lowerBit. For example, 0x00012345 gives 45 23 in
                // upperBit and 01 00 in lowerBit. The same pair is sent for all three colors.
                byte[] upperBit = new byte[gammaArray.Length * 2];
                byte[] lowerBit = new byte[gammaArray.Length * 2];
                for (int i = 0; i < gammaArray.Length; i++)
                {
                    upperBit[i * 2] = (byte)gammaArray[i];
                    upperBit[i * 2 + 1] = (byte)(gammaArray[i] >> 8);

                    lowerBit[i * 2] = (byte)(gammaArray[i] >> 16);
                    lowerBit[i * 2 + 1] = (byte)(gammaArray[i] >> 24);
                }
                ImageQualityCommon.Instance.ImageQualityCommand.Set18BitGammaTable(new Tuple<byte[], byte[], byte[], byte[], byte[], byte[]>(upperBit, upperBit, upperBit, lowerBit, lowerBit, lowerBit));
            }
            // XBit is switched back on, and the shared on/off state records that XBit and gray
            // coefficients are now enabled.
            ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN(true);
            //上传完成 把开关设置成开
            ON_OFF_State.Instance.IsXbitEN = true;
            ON_OFF_State.Instance.IsGrayCoefficientEN = true;
            CollectProgress?.Invoke(new ProcessDataModel
            {
                ProcessValue = _totalCollectTime,
                ProcessMsg = ModeBase.GetLangStrEx("上传精细灰度系数成功！", "img_UpMagicGraySuccess") + ""
            });
            return true;
        }

        /// <summary>
        /// Stays null until an UpLoadData call gets past all of its uploads. The slave start
        /// follows only a successful UpLoadData, so the field is set by that point.
        /// </summary>
        private LED_parameters lED_Parameters;
        /// <summary>
        /// 还原接收卡数据
        /// 精细灰度不需要还原接收卡的gamma状态
        /// </summary>
        protected virtual void RestoreData()
        {
            //还原Gamma
            if (_16BitRedGammaBackUp != null &&
                 _16BitRedGammaBackUp.Length > 0 &&
                 _16BitGreenGammaBackUp != null &&
                _16BitGreenGammaBackUp.Length > 0 &&
                _16BitBlueGammaBackUp != null &&
                _16BitBlueGammaBackUp.Length > 0)
            {
                // Writes the 16-bit gamma backups back only when all three exist and are
                // non-empty, so a call before PrepareData has read them skips this step. A failed
                // write is logged and the remaining steps still run.
                if (ImageQualityCommon.Instance.ImageQualityCommand.Set16BitGammaTable(new Tuple<byte[], byte[], byte[]>(_16BitRedGammaBackUp, _16BitGreenGammaBackUp, _16BitBlueGammaBackUp))
                    != CmdErrCode.NONE)
                {
                    LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 恢复Gamma表失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                }
            }
            //精细灰度不需要上传预览数据

            //关闭打屏开关
            var result = ImageQualityCommon.Instance.ImageQualityCommand.SetFineGrayHitScreenSwitch(false, IsSupportExtendBit);
            // The hit-screen switch-off above runs on every call; a failure is reported but does
            // not end the restore.
            if (result != CmdErrCode.NONE)
            {
                CollectProgress?.Invoke(new ProcessDataModel
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("关闭精细灰度开关失败！", "img_CloseMagicGrayFailed") + ""
                });
                LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 关闭精细灰度开关失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
            }

            //非24bit的flex产品还原亮度、校正开关、色彩管理开关、自测试模式
            if (!IsSupportExtendBit)
            {
                // Self-test mode, brightness and switches are restored here only when there is no
                // slave or the run was stopped. When a slave follows a run that was not stopped,
                // these settings stay as PrepareData left them, and StartCollectAsync passes the
                // backup and correction data to the slave.
                if (_slaveCollect == null || CollectStatus == CollectStatus.Stop)
                {
                    //退出画面
                    if (ImageQualityCommon.Instance.ImageQualityCommand.SetSelfTestMode(0) != CmdErrCode.NONE)
                    {
                        LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 退出自测试画面失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    }
                    // Self-test exit happens even without a backup, but everything after it needs
                    // the full 512-byte block.
                    if (_backUpData == null || _backUpData.Length < 512)
                    {
                        return;
                    }

                    //还原亮度
                    if (ImageQualityCommon.Instance.ImageQualityCommand.SetGlobalBrightness(((uint)_backUpData[1] << 8 | _backUpData[486]) >> 4)
                        != CmdErrCode.NONE)
                    {
                        LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 恢复全局亮度失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    }
                    // Each brightness is rebuilt from a high byte and a low byte and shifted right
                    // by 4. As with the global value from bytes 1 and 486, red, green and blue use
                    // bytes 2/483, 3/484 and 4/485. For example, 0xFF and 0xF0 give 0xFFF0 >> 4 =
                    // 4095.
                    Tuple<uint, uint, uint> rgbBright = new Tuple<uint, uint, uint>(
                        ((uint)_backUpData[2] << 8 | _backUpData[483]) >> 4,
                        ((uint)_backUpData[3] << 8 | _backUpData[484]) >> 4,
                        ((uint)_backUpData[4] << 8 | _backUpData[485]) >> 4
                        );
                    if (ImageQualityCommon.Instance.ImageQualityCommand.SetRGBBrightness(rgbBright)
                        != CmdErrCode.NONE)
                    {
                        LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 恢复RGB亮度失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    }

                    //还原校正开关
                    if (ImageQualityCommon.Instance.ImageQualityCommand.SetCorrectionSwitch(_correctionData)
                        != CmdErrCode.NONE)
                    {
                        LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 恢复校正开关状态失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    }

                    // 还原色彩管理开关 SetColorAdjustEnable
                    if (ImageQualityCommon.Instance.ImageQualityCommand.SetColorAdjustEnable(_backUpData[304])
                        != CmdErrCode.NONE)
                    {
                        LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 恢复色彩管理开关状态失败！", FileNamePath = PathEnum.Sys, ErrLevel = ErrLevel.Normal });
                    }

                    // Progress is reported at full scale once the restore is done.
                    CollectProgress?.Invoke(new ProcessDataModel
                    {
                        ProcessValue = _totalCollectTime
                    });
                }
            }
        }

        /// <summary>
        /// 检查采集状态
        /// </summary>
        protected void CheckCollectStatus()
        {
            // Waits in 200 ms delays while the status is anything other than Stop, Continue or
            // Start. It returns nothing, so callers test for Stop themselves after it returns.
            while (true)
            {
                if (CollectStatus == CollectStatus.Stop ||
                    CollectStatus == CollectStatus.Continue ||
                    CollectStatus == CollectStatus.Start)
                    break;
                ThreadUtils.Delay(200, 50);
            }
        }

        /// <summary>
        /// 保存测量的数据进行回放
        /// 若出现异常，调用方不处理
        /// </summary>
        protected virtual void SaveMeasureDataToFile()
        {
            try
            {
                // Writes only when file output is on and a result exists. Readings go to both text
                // and CSV files in the RGBData folder under FineGrayOutputFilePath, and the 24-bit
                // group is written only when RGray24bitCoeffs is present.
                if (_isSaveMeasureDataToFile && _fineGrayInfo != null)
                {

                    Helper.Instance.SaveMeasureValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "RedBrightColorData.txt"), _fineGrayInfo.RMeasure.ToList());
                    Helper.Instance.SaveMeasureValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "GreenBrightColorData.txt"), _fineGrayInfo.GMeasure.ToList());
                    Helper.Instance.SaveMeasureValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "BlueBrightColorData.txt"), _fineGrayInfo.BMeasure.ToList());
                    Helper.Instance.WriteMeasureValueToCSVFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "RedBrightColorData.csv"), _fineGrayInfo.RMeasure.ToList());
                    Helper.Instance.WriteMeasureValueToCSVFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "GreenBrightColorData.csv"), _fineGrayInfo.GMeasure.ToList());
                    Helper.Instance.WriteMeasureValueToCSVFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "BlueBrightColorData.csv"), _fineGrayInfo.BMeasure.ToList());

                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Red_Lum_Targe.txt"), _fineGrayInfo.Red_Lum_Target);
                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Green_Lum_Targe.txt"), _fineGrayInfo.Green_Lum_Target);
                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Blue_Lum_Targe.txt"), _fineGrayInfo.Blue_Lum_Target);

                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Red_Lum_ExtendTarge.txt"), _fineGrayInfo.Red_Lum_ExtendTarget);
                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Green_Lum_ExtendTarge.txt"), _fineGrayInfo.Green_Lum_ExtendTarget);
                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Blue_Lum_ExtendTarge.txt"), _fineGrayInfo.Blue_Lum_ExtendTarget);

                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Coef_Cali_Red22bit.txt"), _fineGrayInfo.Coef_Cali_Red22bit);
                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Coef_Cali_Green22bit.txt"), _fineGrayInfo.Coef_Cali_Green22bit);
                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Coef_Cali_Blue22bit.txt"), _fineGrayInfo.Coef_Cali_Blue22bit);

                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Coef_Cali_Red.txt"), _fineGrayInfo.RGrayCoeffs);
                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Coef_Cali_Green.txt"), _fineGrayInfo.GGrayCoeffs);
                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Coef_Cali_Blue.txt"), _fineGrayInfo.BGrayCoeffs);

                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "OrgMagbits.txt"), _fineGrayInfo.OrgMagbits);
                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "CaliLUTSubSecMagBits.txt"), _fineGrayInfo.Magnitudes);
                    if (_fineGrayInfo.RGray24bitCoeffs != null)
                    {
                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "RGray24bitCoeffs.txt"), _fineGrayInfo.RGray24bitCoeffs);
                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "GGray24bitCoeffs.txt"), _fineGrayInfo.GGray24bitCoeffs);
                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "BGray24bitCoeffs.txt"), _fineGrayInfo.BGray24bitCoeffs);
                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Magnitudes24bit.txt"), _fineGrayInfo.Magnitudes24bit);

                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Pwm_LutR.txt"), _fineGrayInfo.Pwm_LutR);
                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Pwm_LutG.txt"), _fineGrayInfo.Pwm_LutG);
                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Pwm_LutB.txt"), _fineGrayInfo.Pwm_LutB);
                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Quantilize_Model.txt"), _fineGrayInfo.Quantilize_Model);

                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Lute_white.txt"), _fineGrayInfo.Lute_white);
                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "Lute_white_index.txt"), _fineGrayInfo.Lute_white_index);
                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "LutWhiteLength.txt"), _fineGrayInfo.LutWhiteLength);
                        Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "RGBData", "GammaBitMax.txt"), _fineGrayInfo.GammaBitMax);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(@"GrayCollect.SaveMeasureDataToFile", ex, ErrLevel.Error, PathEnum.Sys);
            }
        }
        /// <summary>
        /// Records the gray-table setup chosen in PrepareData as text lines when file output is
        /// enabled. The table levels are joined with CRLF inside the last line, and errors are
        /// logged rather than rethrown.
        /// </summary>
        protected void SaveGrayCollectionConfigToFile()
        {
            try
            {
                if (_isSaveMeasureDataToFile)
                {
                    string hitPictureGammaString = "";
                    if (_hitPictureGammaArray != null && _hitPictureGammaArray.Length > 0)
                    {
                        for (int i = 0; i < _hitPictureGammaArray.Length; i++)
                        {
                            hitPictureGammaString = hitPictureGammaString + _hitPictureGammaArray[i].ToString() + "\r\n";
                        }
                    }
                    string[] contentArray =
                    {
                        $"芯片高低有效性_isLowEffective为：{_isLowEffective}",
                        $"灰度级数为：{_grayDepth}",
                        $"GammaMax为：{_maxGammaValue}",
                        $"采集的灰阶次数为：{_hitPictureGammaArray?.Length}",
                        $"打屏的Gamma表为：{hitPictureGammaString}"
                    };
                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Gray_Collect_Config.txt"), contentArray);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(@"GrayCollect.SaveGrayCollectionConfigToFile", ex, ErrLevel.Error, PathEnum.Sys);
            }
        }

        private ImageLink GetLinkByConfig(int config)
        {
            switch (config)
            {
                case 1:
                    return ImageLink.ByLink_24;
                case 2:
                    return ImageLink.ByLink_30;
                case 3:
                    return ImageLink.ByLink_48;
                default:
                    return ImageLink.ByLink_22;
            }
        }

        /// <summary>
        /// 检查所有的index对应的org_magbits 值是否为0
        /// </summary>
        private bool CheckSpecifiedIndicesForZero(byte[] org_magbits)
        {
            // Indices checked per link: 0 alone by default (including 48-bit), 0-1, 8-9 and 16-17
            // for 24-bit, and 0-3, 10-13 and 20-23 for 30-bit. Indices beyond the array's end are
            // skipped, so a short array passes for them. On 24-bit, for example, org_magbits[8] =
            // 1 returns false.
            byte[] indicesToCheck = new byte[] { 0 };
            if (this.CollectLink == ImageLink.ByLink_30)
            {
                indicesToCheck = new byte[] { 0, 1, 2, 3, 10, 11, 12, 13, 20, 21, 22, 23 };
            }
            else if (this.CollectLink == ImageLink.ByLink_24)
            {
                indicesToCheck = new byte[] { 0, 1, 8, 9, 16, 17 };
            }
            foreach (byte index in indicesToCheck)
            {
                if (index >= 0 && index < org_magbits.Length && org_magbits[index] != 0)
                {
                    return false; // 如果任何指定位置的值不等于0，立即返回false
                }
            }
            return true; // 如果所有指定位置的值都为0，返回true
        }

        /// <summary>
        /// Completion callback stored by StartCollectAsync and invoked as the last step of its
        /// task.
        /// </summary>
        protected Action<ICollectable, object, string> action;
    }
}
