/*
 * Runs a white colour temperature calibration on the selected receiving equipment. It drives the
 * screen through a list of white gray levels, reads each level with the light gun, and feeds the
 * readings to a compensation calculation whose fine gray coefficients are then uploaded.
 * StartCollectAsync runs the steps on a worker task in this order: optional slave collection,
 * PrepareData, Collection (one or more iterations, each ending in ColorTempCompsentionCali),
 * UpLoadData, RestoreData, UpdateParamAfterUpload. CollectStatus is shared between the worker and
 * the pause, continue and stop methods, and CheckCollectStatus holds the worker while paused.
 * BackUpData must hold the device settings from before collection.
 */
using System;
using System.Collections.Generic;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using System.IO;
using Common.ImageQuality.Interface;
using Nova.SampleFrameWork.Utilities;
using System.Configuration;
using Nova.DMLayer.Object.Model;
using Nova.DMLayer.Object;
using System.Threading;
using System.Threading.Tasks;
using BRARARIO.ControllerMode.Equipment;
using Common.Log;
using ProtocalLibComomon;
using CA410;
using Nova.DMLayer.Common;
using ImageQuality;
using Common.Params;
using LangStrResource;

namespace ImageQualityEngine.Collection
{
    /// <summary>
    /// Implements ICollectable for the white colour temperature step. Every progress value it
    /// reports is an offset from _grayCollectTime, and this step spends up to _totalCollectTime
    /// units, 180 per iteration.
    /// </summary>
    public class ColorTempretureCollect : ICollectable
    {
        /// <summary>
        /// Refreshed in PrepareData on every run. True selects the extended path: gamma table built
        /// from BackUpData, white levels from Lute_white, ForceToScreen. False selects the file
        /// path: nGray_White.txt levels, ColorTemptureCollectionHitScreen, and the extra self-test
        /// and brightness restores in RestoreData.
        /// </summary>
        public bool IsSupportExtendBit;
        /// <summary>
        /// Read from ConstFunctionList in PrepareData, then passed to the coefficient calculation
        /// and to the coefficient and magnitude uploads.
        /// </summary>
        public ImageLink CollectLink;
        /// <summary>
        /// Both link values are loaded from the ImageLink20bit and ImageLink22bit settings in
        /// InitConfit and otherwise stay 0.
        /// </summary>
        public int ConfigCollect20Bit = 0;
        public int ConfigCollect22Bit = 0;
        protected const string Tag = "ColorTempretureCollect";
        /// <summary>
        /// Set from pars[3] in StartCollectAsync. On low-effective chips Collection caps the hit
        /// gamma list at _maxGammaValue - 1, and UpdateParamAfterUpload passes it to
        /// Get22BitGammaTable.
        /// </summary>
        protected ushort _maxGammaValue;
        /// <summary>
        /// Set from pars in InitCollect or StartCollectAsync. It chooses the hit gamma file, turns
        /// on the cap filter in Collection, and is passed to the coefficient calculation and the
        /// final gamma table.
        /// </summary>
        protected bool _isLowEffective;
        /// <summary>
        /// Gamma levels used for the hit pictures: the array read from file, or its filtered copy
        /// on low-effective chips. The field persists between runs and feeds both the coefficient
        /// calculation and the config dump.
        /// </summary>
        private int[] _hitPictureGammaArray;
        /// <summary>
        /// The caller's fine gray info from pars. The compensation object receives a clone, while
        /// this instance is still the source of Quantilize_Model for the PWM LUT upload.
        /// </summary>
        private LEDFineGrayInfo _fineGrayInfo;

        /// <summary>
        /// Set in InitCollect only when a non-null collectable is given. StartCollectAsync waits on
        /// it only when it is a ColorTempOverwriteCollection.
        /// </summary>
        private ICollectable _slaveCollect;
        /// <summary>
        /// Filled by the slave's callback. When it is true and data is present, the data's X and Y
        /// replace the default target coordinate in ColorTempCompsentionCali.
        /// </summary>
        protected bool _isOverWriteWhite;
        protected MeasureInfo _WhiteOverData;
        /// <summary>
        /// Read once from the IsSaveMeasureDataToFile setting in the constructor. Both file dumps
        /// write nothing while it is false.
        /// </summary>
        private bool _isSaveMeasureDataToFile;
        /// <summary>
        /// Progress offset taken from pars[4]. Every ProcessValue sent here adds it, so this step's
        /// progress continues after the earlier gray collection.
        /// </summary>
        protected int _grayCollectTime;
        /// <summary>
        /// Luminance read at the brightest white level at the start of each iteration.
        /// GetDrawLineValue divides by its difference from the first sweep reading.
        /// </summary>
        protected double _lastGrayWLum = 0;
        public object Result { get; set; }

        public string Message { get; set; }

        public Action<ProcessDataModel> CollectProgress { get; set; }

        public int Index { get; set; }

        public CollectStateEnum CollectState { get; set; } = CollectStateEnum.Idle;

        /// <summary>
        /// Indexes read from this array: 0 (gamma), 1 to 4 with 483 to 486 (brightness and RGB gain
        /// pairs), 12, 503 and 504 (max gamma), 37, 93 and 94, 304, and 473 (bit 7 and low 7 bits).
        /// Keep it at least 512 bytes, because PrepareData and UpdateParamAfterUpload read index
        /// 473 without a length check.
        /// </summary>
        public byte[] BackUpData { get; set; } = new byte[512];// 对图像工作模式采集参数的备份

        /// <summary>
        /// Handed unchanged to SetCorrectionSwitch by RestoreData, and only on the file path.
        /// </summary>
        public byte[] CorrectionData { get; set; } = new byte[2];// 校正开关备份

        /// <summary>
        /// Used only to pick the hit gamma file in Collection and in the config dump. The device
        /// itself is always sent gray depth 18.
        /// </summary>
        protected byte _grayDepth = 12;// 灰度级数

        //18BitGamma表高低两位byte，因为不能用Utils和Bytes大小端转换的机制
        private byte[] _18BitRedGammaTableLow = new byte[512];
        /// <summary>
        /// All six tables are replaced by the ones PrepareData reads from the first selected
        /// device, and RestoreData writes them back. Until that read succeeds they hold the arrays
        /// created here.
        /// </summary>
        private byte[] _18BitGreenGammaTableLow = new byte[512];
        private byte[] _18BitBlueGammaTableLow = new byte[512];
        private byte[] _18BitRedGammaTableHigh = new byte[512];
        private byte[] _18BitGreenGammaTableHigh = new byte[512];
        private byte[] _18BitBlueGammaTableHigh = new byte[512];

        public CollectTypeEnum CollectTypeEnum { get; set; } = CollectTypeEnum.GrayColorTempCollect;


        /// <summary>
        ///     采集器初始化状态
        /// </summary>
        public bool IsInit { get; set; } = false;

        /// <summary>
        ///     采集处理状态
        /// </summary>
        public CollectStatus CollectStatus { get; set; } = CollectStatus.Canceled;
        public ProcessType ProcessTypeEnum { get; set; }

        /// <summary>
        /// Shared result object. StartCollectAsync gives its FineGrayInfo a clone, and each
        /// iteration fills its inputs and passes it by ref to the coefficient calculation. The
        /// callback receives it at the end, whether or not collection succeeded.
        /// </summary>
        protected ColorTemptureCompsention _colorTemptureCompsention = new ColorTemptureCompsention();
        public int ColorTempCollectTime { get { return _totalCollectTime; } }
        /// <summary>
        /// The constructor replaces this with _caliMaxNum * 180. For example, ColorTemptureCaliNum
        /// 3 gives 540, three iterations of 180 progress units.
        /// </summary>
        protected int _totalCollectTime = 660;   // 采集总时间 白色660次       
        /// <summary>
        /// Cleared at the start of each iteration and filled with one x, y and luminance reading
        /// per white level. It becomes WhiteData for the calculation and is written out by
        /// SaveMeasureDataToFile.
        /// </summary>
        protected List<MeasureInfo> _whiteMeasureList = new List<MeasureInfo>();         //计算LUTW时候存储的数据
        public float CollectHz { get; set; }

        /// <summary>
        /// Holds the luminance part of the same readings. It gains exactly one entry per loop step,
        /// so entry colorType is the reading just taken when GetDrawLineValue runs.
        /// </summary>
        protected List<double> wLum = new List<double>();

        /// <summary>
        /// These defaults remain when a setting is missing or InitConfit stops early: one
        /// iteration, step 0.8, and range and length 1021.
        /// </summary>
        private int _caliMaxNum = 1;
        private double _CaliStep = 0.8;
        private int _CustomCaliRangeSet = 1021;
        /// <summary>
        /// Number of white levels in the first file-path iteration. Later iterations use the
        /// CaliLength the calculation leaves on the compensation.
        /// </summary>
        protected int _CaliLength = 1021;
        private bool _FullGrayColorTempSwitch = true;
        private bool _CustomCaliRangeSwitch = false;
        /// <summary>
        /// By the code, grayLum1 holds each white reading minus the first, and grayLum2 the running
        /// sum of luminance rise per gray step. Both are cleared each iteration and get a 0 at
        /// index 0, so their positions match the loop index.
        /// </summary>
        protected List<double> grayLum1 = new List<double>(); //记录红色亮度
        protected List<double> grayLum2 = new List<double>(); //记录红色亮度

        /// <summary>
        /// Does not check InitConfit's result. A missing IsSaveMeasureDataToFile key throws here,
        /// because ToString is called on the null AppSettings lookup.
        /// </summary>
        public ColorTempretureCollect()
        {
            Index = 5;
            ProcessTypeEnum = ProcessType.AUTO;
            InitConfit();
            _isSaveMeasureDataToFile = ConfigurationManager.AppSettings["IsSaveMeasureDataToFile"].ToString().ToLower().Equals("true");
            // Recomputed after InitConfit so the progress budget follows the configured iteration
            // count.
            _totalCollectTime = _caliMaxNum * 180;
        }
        /// <summary>
        /// Parses the settings in order. The first missing or malformed key throws, is logged, and
        /// makes the method return false, leaving that field and all later ones at their defaults.
        /// For example, a bad CaliStep leaves 0.8, while _caliMaxNum and the two link values are
        /// already set. IsSupportExtendBit is still false when the constructor calls this, so
        /// CaliLength is always read.
        /// </summary>
        private bool InitConfit()
        {
            try
            {
                _caliMaxNum = int.Parse(ConfigurationManager.AppSettings["ColorTemptureCaliNum"].ToString());
                ConfigCollect20Bit = int.Parse(ConfigurationManager.AppSettings["ImageLink20bit"].ToString());
                ConfigCollect22Bit = int.Parse(ConfigurationManager.AppSettings["ImageLink22bit"].ToString());
                _CaliStep = double.Parse(ConfigurationManager.AppSettings["CaliStep"].ToString());
                _CustomCaliRangeSet = int.Parse(ConfigurationManager.AppSettings["CustomCaliRangeSet"].ToString());
                _FullGrayColorTempSwitch = bool.Parse(ConfigurationManager.AppSettings["FullGrayColorTempSwitch"].ToString());
                _CustomCaliRangeSwitch = bool.Parse(ConfigurationManager.AppSettings["CustomCaliRangeSwitch"].ToString());
                if (!IsSupportExtendBit)
                {
                    _CaliLength = int.Parse(ConfigurationManager.AppSettings["CaliLength"].ToString());
                }
            }
            catch (Exception)
            {
                LogHelper.WriteLog(new MsgInfo { Content = "初始化色温迭代参数失败", FileNamePath = Common.Log.PathEnum.WinApp });
                return false;
            }
            return true;
        }
        #region 暂停与继续
        /// <summary>
        /// This is also how a run starts: CollectStatus begins as Canceled, and PrepareData will
        /// not run while it is Canceled.
        /// </summary>
        public bool ContinuedCollect()
        {
            CollectStatus = CollectStatus.Collecting;
            return true;
        }

        /// <summary>
        /// The worker does not stop at once. At its next CheckCollectStatus it waits until the
        /// status becomes Collecting, Collected or Canceled.
        /// </summary>
        public bool PauseCollect()
        {
            CollectStatus = CollectStatus.Pause;
            return true;
        }

        /// <summary>
        /// Restores the device settings right away on the calling thread. The worker then sees
        /// Canceled at its next check, returns false, and restores again in its finally block.
        /// </summary>
        public bool StopCollect()
        {
            CollectStatus = CollectStatus.Canceled;
            RestoreData();
            return true;
        }
        #endregion


        /// <summary>
        /// Takes gray depth, the low-effective flag and fine gray info only when at least three
        /// pars are given. A null collectable keeps any earlier slave. Always reports success
        /// together with _totalCollectTime.
        /// </summary>
        public Tuple<bool, int> InitCollect(ICollectable collectable, params object[] pars)
        {
            if (pars != null && pars.Length >= 3)
            {
                _grayDepth = Convert.ToByte(pars[0]);
                _isLowEffective = Convert.ToBoolean(pars[1]);
                _fineGrayInfo = (LEDFineGrayInfo)pars[2];
            }
            if (collectable != null)
            {
                _slaveCollect = collectable;
            }
            IsInit = true;
            return new Tuple<bool, int>(true, _totalCollectTime);
        }

        /// <summary>
        /// Returns at once; the work runs on a pool task. pars must be, in order: LEDFineGrayInfo,
        /// gray depth, low-effective flag, max gamma value, gray progress offset. With fewer than
        /// five entries the earlier values stay. A pars[0] that is not LEDFineGrayInfo makes the
        /// Clone call throw, ending in the catch below. The action callback runs last in every
        /// case.
        /// </summary>
        public virtual void StartCollectAsync(Action<ICollectable, object, string> action, bool isAutoCollect = true, params object[] pars)
        {
            Task.Run(() =>
            {
                try
                {
                    if (pars != null && pars.Length >= 5)
                    {
                        _fineGrayInfo = pars[0] as LEDFineGrayInfo;
                        _colorTemptureCompsention.FineGrayInfo = _fineGrayInfo.Clone();
                        _grayDepth = Convert.ToByte(pars[1]);
                        _isLowEffective = Convert.ToBoolean(pars[2]);
                        _maxGammaValue = (ushort)Convert.ToInt32(pars[3]);
                        _grayCollectTime = Convert.ToInt32(pars[4]);
                    }
                    // The slave is started with a callback, and this task polls until the callback
                    // reports a null sender or a Finished state. The loop has no time limit. A
                    // MeasureInfo result turns the white overwrite on; anything else turns it off.
                    if (_slaveCollect != null && _slaveCollect is ColorTempOverwriteCollection)
                    {
                        bool isAllow = false;
                        Action<ICollectable, object, string> asyncAction = (ICollectable arg1, object arg2, string arg3) =>
                        {
                            if (arg1 == null || arg1.CollectState == CollectStateEnum.Finished)
                            {
                                if (arg2 != null && arg2 is MeasureInfo)
                                {
                                    _isOverWriteWhite = true;
                                    _WhiteOverData = arg2 as MeasureInfo;
                                }
                                else
                                {
                                    _isOverWriteWhite = false;
                                }
                                isAllow = true;
                            }
                        };
                        _slaveCollect.StartCollectAsync(asyncAction, isAutoCollect, null);
                        while (!isAllow)
                        {
                            ThreadUtils.Delay(100, 50);
                        }
                    }
                    // RestoreData sits in finally, so settings are restored even when Collection
                    // throws; the exception then reaches the outer catch and skips
                    // UpdateParamAfterUpload. Without an exception, UpdateParamAfterUpload runs
                    // even after a failed Collection and returns early only on Canceled.
                    if (PrepareData())
                    {
                        bool isCollected = false;
                        try
                        {
                            isCollected = Collection();
                            if (isCollected)
                            {
                                UpLoadData();
                            }
                        }
                        finally
                        {
                            RestoreData();
                        }
                        UpdateParamAfterUpload();
                        // Finished is set only when every iteration completed. A false Collection,
                        // including a cancel, leaves the state Canceled.
                        CollectState = isCollected ? CollectStateEnum.Finished : CollectStateEnum.Canceled;
                    }
                    else
                    {
                        CollectState = CollectStateEnum.Canceled;
                        // A failed preparation reports the end value _grayCollectTime +
                        // _totalCollectTime. PrepareData's own returns may already have reported a
                        // message.
                        CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _grayCollectTime + _totalCollectTime });
                    }
                }
                catch (Exception ex)
                {
                    // The exception path reports _totalCollectTime without the _grayCollectTime
                    // offset and logs only the stack trace.
                    CollectProgress?.Invoke(new ProcessDataModel
                    {
                        ProcessValue = _totalCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("采集过程中发生异常，中断采集", "img_CollectingError")
                    });
                    CollectState = CollectStateEnum.Canceled;
                    LogHelper.WriteLog(new MsgInfo { Content = "采集出现异常被捕获：" + ex.StackTrace, FileNamePath = PathEnum.WinApp });
                }

                action?.Invoke(this, _colorTemptureCompsention, ModeBase.GetLangStrEx("色温采集结束", "img_CollectClrDataComp"));
            });
        }

        /// <summary>
        /// Returns false before changing the device when the light gun is disconnected, the run is
        /// Canceled, or no equipment is selected; a disconnected gun gives no progress report.
        /// Otherwise it waits out a pause, switches the device into collection mode, saves the
        /// current 18-bit gamma tables and, on the extended path, sends a rebuilt table.
        /// </summary>
        protected virtual bool PrepareData()
        {
            ILingtGunable icaCommand = LightGunCommon.Instance.LightGunCommand as ILingtGunable;
            if (icaCommand != null && !icaCommand.IsConnected)
            {
                return false;
            }
            if (CollectStatus == CollectStatus.Canceled)
            {
                CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _grayCollectTime + _totalCollectTime });
                return false;
            }
            CheckCollectStatus();
            if (SelectedEquipmentManager.Instance.SelectedEquipmentList == null || SelectedEquipmentManager.Instance.SelectedEquipmentList.Count <= 0)
            {
                CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _grayCollectTime + _totalCollectTime, ProcessMsg = ModeBase.GetLangStrEx("选中的接收卡为空！", "img_card_is_empty") }); return false;
            }
            // Both values are read afresh here, and every later step in the run, including
            // RestoreData, depends on them.
            CollectLink = (ImageLink)ConstFunctionList.Instance.SelectBitLink;     //判断选择链路
            IsSupportExtendBit = ConstFunctionList.Instance.GetIsNewGammaImageLink();  // 是否支持扩展链路
            #region 初始化参数

            #region 精细灰阶采集
            // The switches below are turned on before the gamma tables are read. If that read
            // fails, this method returns false with them on, and StartCollectAsync calls
            // RestoreData only after a true result.
            ImageQualityCommon.Instance.ImageQualityCommand.SetFineGrayHitScreenSwitch(true, IsSupportExtendBit, false); //开启精细灰度打屏开关
            #endregion
            ImageQualityCommon.Instance.ImageQualityCommand.SetGrayCoefficientEN(3); //开启精细灰度系数
            byte grayDepth = 18;
            // The value is 18, plus 128 when bit 7 of BackUpData[473] is set. For example, 0x85
            // gives 146 and 0x05 gives 18.
            byte ExtendBit = (byte)(18 + ((this.BackUpData[473] & 0x80) == 0x80 ? 128 : 0));
            ////设置输入initial Gray Depth =原始数据灰度值
            ImageQualityCommon.Instance.ImageQualityCommand.SetGrayDepth(grayDepth); //设置灰度级数
            ////设置扫描板X位宽输出
            ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN(true);  //将扫描板X位宽置为9.25
            if (IsSupportExtendBit)
            {
                ////设置扫描板18Bit Gamma输出打开
                ImageQualityCommon.Instance.ImageQualityCommand.SetScanner24BitEN(true, IsSupportExtendBit, true, ExtendBit);//置为ON
            }
            // Gives the device the configured instruction wait before the table read.
            Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
            #endregion
            #region 上位机采集过程中仍将GammaTable下发到接收卡中
            // Reads only from the first selected device. On success the six arrays replace the
            // fields that RestoreData writes back.
            Tuple<bool, byte[], byte[], byte[], byte[], byte[], byte[]> read18BitGammaTableTuple = ImageQualityCommon.Instance.ImageQualityCommand.Read18BitGammaTable(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);
            if (read18BitGammaTableTuple != null && read18BitGammaTableTuple.Item1)
            {
                _18BitRedGammaTableLow = read18BitGammaTableTuple.Item2; _18BitGreenGammaTableLow = read18BitGammaTableTuple.Item3; _18BitBlueGammaTableLow = read18BitGammaTableTuple.Item4; _18BitRedGammaTableHigh = read18BitGammaTableTuple.Item5; _18BitGreenGammaTableHigh = read18BitGammaTableTuple.Item6; _18BitBlueGammaTableHigh = read18BitGammaTableTuple.Item7;
            }
            else
            {
                CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _totalCollectTime, ProcessMsg = ModeBase.GetLangStrEx(" 获取18BitGamma表失败!", "img_Get18bitGammaFailed") });
                LogHelper.WriteLog(new MsgInfo { Content = "PrepareData >> 获取18BitGamma表失败!", FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal }); return false;
            }
            #endregion
            if (IsSupportExtendBit)
            {
                // The defaults 107 and 2.8 are used only when BackUpData is shorter than 512
                // bytes.
                int maxGamma = 107;
                float gamma = (float)2.8;
                if (BackUpData != null && BackUpData.Length >= 512)
                {
                    if (BackUpData[12] < 0xFF)
                    {
                        maxGamma = BackUpData[12];
                    }
                    else
                    {
                        // When byte 12 is 0xFF, a little-endian 16-bit value from bytes 503 and
                        // 504 is added. For example, 503 = 0x10 and 504 = 0x02 give 255 + 0x0210 =
                        // 783.
                        maxGamma = BackUpData[12] + ((BackUpData[504] << 8) | BackUpData[503]);
                    }
                    // The gamma byte is divided by 10 as it stands, so 28 gives 2.8.
                    // UpdateParamAfterUpload decodes the same byte with bit masks.
                    gamma = (float)BackUpData[0] / 10;
                }
                Nova.DMLayer.Object.ChipManager.NewGammaParam.is24bitGamma = true;
                // The first argument is true when bit 7 of byte 473 is clear. The second is the
                // little-endian 16-bit value from bytes 93 and 94, for example 0x34 and 0x12 give
                // 0x1234.
                uint[] newGamma = Helper.Instance.Get22BitGammaTable((this.BackUpData[473] & 0x80) == 0x80 ? false : true,((((uint)BackUpData[94]) << 8 | BackUpData[93])), grayDepth, gamma, maxGamma);
                if (newGamma != null)
                {
                    // Each 32-bit entry is split little-endian into two 16-bit halves. For
                    // example, 0x00012345 gives low bytes 0x45, 0x23 and high bytes 0x01, 0x00.
                    // The same low and high arrays are sent for red, green and blue, and a null
                    // table skips the upload.
                    byte[] lowGammaBytes = new byte[newGamma.Length * 2];
                    byte[] highGammaBytes = new byte[newGamma.Length * 2];
                    for (int i = 0; i < newGamma.Length; i++)
                    {
                        lowGammaBytes[i * 2] = (byte)(newGamma[i]);
                        lowGammaBytes[(i * 2) + 1] = (byte)((newGamma[i]) >> 8);
                        highGammaBytes[i * 2] = (byte)((newGamma[i]) >> 16);
                        highGammaBytes[(i * 2) + 1] = (byte)((newGamma[i]) >> 24);
                    }
                    ImageQualityCommon.Instance.ImageQualityCommand.Set18BitGammaTable(new Tuple<byte[], byte[], byte[], byte[], byte[], byte[]>(lowGammaBytes, lowGammaBytes, lowGammaBytes, highGammaBytes, highGammaBytes, highGammaBytes)); //设置扫描板18Bitgamma表  采集前需要打开下发18bit的开关
                }

            }
            CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _grayCollectTime + 2, ProcessMsg = ModeBase.GetLangStrEx("色温采集参数准备完成!", "img_ColorTempPrepComp") });
            return true;
        }

        /// <summary>
        /// Loads the hit gamma list, then runs _caliMaxNum iterations. Each iteration measures the
        /// brightest white level once, sweeps the white levels with a light gun reading and a plot
        /// point per level, and ends with ColorTempCompsentionCali and the optional file dump. A
        /// disconnected gun, a cancel, or a failed reading returns false immediately, even in the
        /// middle of an iteration.
        /// </summary>
        protected virtual bool Collection()
        {
            int[] hitPictureGammaArray = Helper.Instance.GetGammaArrayFromFile(_grayDepth, _isLowEffective);    //根据灰度级数和芯片高低有效性获取Gamma表
            uint[] whiteGrayArray;
            if (hitPictureGammaArray != null && hitPictureGammaArray.Length > 0)     //根据灰度级数和芯片高低有效性获取Gamma表
            {
                // If the file read fails, the field keeps the array from an earlier run, and the
                // check below passes when that array is non-empty.
                _hitPictureGammaArray = hitPictureGammaArray; // 兼容2.0.X C#.曝光会用到
                #region  高低有效性筛选，这个只用于校正黑点时候判断，判断精细的时候还是用原先的
                // Example with _maxGammaValue 1024: [0, 512, 1023, 2000] becomes [0, 512, 1023],
                // and [0, 512, 2000] also becomes [0, 512, 1023] through the append below.
                if (_isLowEffective)
                {
                    List<int> hitPictureGammaList = new List<int>();
                    for (int i = 0; i < hitPictureGammaArray.Length; i++)
                    {
                        if (hitPictureGammaArray[i] <= (_maxGammaValue - 1))
                        {
                            hitPictureGammaList.Add(hitPictureGammaArray[i]);
                        }
                    }
                    //根据低有效方案相关：必须加上结尾图，否则Gamma之间的差异过大，导致翻转的时候出现错误
                    if (!hitPictureGammaList.Contains(_maxGammaValue - 1))
                    {
                        hitPictureGammaList.Add(_maxGammaValue - 1);
                    }
                    _hitPictureGammaArray = hitPictureGammaList.ToArray();
                }
                #endregion
            }
            if (_hitPictureGammaArray == null || _hitPictureGammaArray.Length == 0)
            {
                LogHelper.WriteLog(new MsgInfo { Content = "Collection >> 根据灰度级数和芯片高低有效性获取Gamma表失败！", FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });
                CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = (int)(_grayCollectTime + _totalCollectTime * 0.95f), ProcessMsg = ModeBase.GetLangStrEx("根据灰度级数和芯片高低有效性获取Gamma表失败！", "img_GetGammaByGrayDepthFailed") });
                return false;
            }
            SaveColorTemptureCollectionConfigToFile();
            // whiteGrayArray starts empty. The extended path refills it inside each iteration; the
            // file path fills it only here.
            whiteGrayArray = new uint[0];//白色图片灰阶
            if (!IsSupportExtendBit)
            {
                //白色图片灰阶
                whiteGrayArray = Helper.Instance.GetWhiteGrayFromFile(Path.Combine(ApplicationConstants.GrayGammaFilePath, "nGray_White.txt"));
            }
            CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _grayCollectTime + 2, ProcessMsg = ModeBase.GetLangStrEx("正在采集色温...", "img_GetClrTemping") });

            for (int caliIndex = 0; caliIndex < _caliMaxNum; caliIndex++)
            {

                LogHelper.WriteLog(new MsgInfo { Content = string.Format("第{0}次色温迭代开始时间：{1}", caliIndex, DateTime.Now.ToString()), FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });
                _whiteMeasureList.Clear();//每次循环开始需要清空数据，防止异常造成的数据叠加
                int CurrentCaliLength = 1;//当前迭代次数对应采集次数

                Tuple<double, double, double> tLum1 = new Tuple<double, double, double>(0, 0, 0);  //白色亮度数据 x,y,Luminance
                if (IsSupportExtendBit)
                {
                    // Rebuilt every iteration from the compensation's current Lute_white, cut to
                    // LutWhiteLength[0] entries. Later iterations therefore sweep whatever levels
                    // the previous calculation left there.
                    whiteGrayArray = new uint[_colorTemptureCompsention.FineGrayInfo.LutWhiteLength[0]];
                    for (int i = 0; i < _colorTemptureCompsention.FineGrayInfo.LutWhiteLength[0]; i++)
                    {
                        whiteGrayArray[i] = (uint)_colorTemptureCompsention.FineGrayInfo.Lute_white[i];
                    }
                    //18bit下发GAMMA需要一定时间，等待起来
                    CurrentCaliLength = _colorTemptureCompsention.FineGrayInfo.LutWhiteLength[0];
                    Thread.Sleep(ImageQualityConstConfigValue.Instance.ColorGamutCollectThreadTime);
                    // Starts from the last level and takes the largest value, so the peak reading
                    // uses the highest level even when the list is not ascending.
                    int MaximumValue = (int)whiteGrayArray[CurrentCaliLength - 1];
                    foreach (var item in whiteGrayArray)
                    {
                        int temp = (int)item;
                        if (temp > MaximumValue)
                        {
                            MaximumValue = temp;
                        }
                    }
                    ImageQualityCommon.Instance.ImageQualityCommand.ForceToScreen(LEDColorType.WHITE, MaximumValue);
                }

                else
                {

                    // Later iterations take the length from the compensation, because
                    // ColorTempCompsentionCali seeds it on iteration 1 and the calculation may
                    // change it.
                    CurrentCaliLength = _CaliLength;
                    if (caliIndex > 0 && _colorTemptureCompsention != null)
                    {
                        CurrentCaliLength = _colorTemptureCompsention.CaliLength;
                    }
                    Thread.Sleep(ImageQualityConstConfigValue.Instance.ColorGamutCollectThreadTime);
                    // The index is capped at the array end. For example, CaliLength 1021 with 800
                    // levels in the file shows the level at index 799.
                    ImageQualityCommon.Instance.ImageQualityCommand.ColorTemptureCollectionHitScreen(whiteGrayArray[Math.Min(CurrentCaliLength, whiteGrayArray.Length) - 1]);  //发最白屏
                }
                Thread.Sleep(ImageQualityConstConfigValue.Instance.LightGunThreadTime);
                // The peak reading must succeed before the sweep starts. Its luminance becomes
                // _lastGrayWLum, the top of this iteration's normalization.
                if (LightGunCommon.Instance.LightGunCommand.Read(out tLum1) && CollectHelper.IsValidNum(tLum1))     //读取亮度值并且存储
                {
                    _lastGrayWLum = tLum1.Item3;
                    LogHelper.WriteLog(new MsgInfo { Content = string.Format("CollectionColorTempture >> 第{0}次色温迭代，采集的最白色的最大亮度为：{1}", caliIndex, _lastGrayWLum), FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });

                }
                else
                {
                    CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = 660 - 365, ProcessMsg = ModeBase.GetLangStrEx("读取光枪数据失败！", "img_Failed_obtain_light_gun_data") });
                    LogHelper.WriteLog(new MsgInfo { Content = "CollectionColorTempture >> 读取光枪数据失败！", FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });
                    return false;
                }
                // All three lists are cleared together, so wLum, grayLum1 and grayLum2 stay
                // aligned with colorType from 0.
                wLum.Clear();
                grayLum1.Clear();
                grayLum2.Clear();
                for (int colorType = 0; colorType < CurrentCaliLength; colorType++)
                {
                    // Each level re-checks the gun connection and the cancel state and waits while
                    // paused, so Stop or Pause takes effect between readings.
                    ILingtGunable icaCommand = LightGunCommon.Instance.LightGunCommand as ILingtGunable;
                    if (icaCommand != null && !icaCommand.IsConnected)
                    {
                        return false;
                    }
                    if (CollectStatus == CollectStatus.Canceled)
                    {
                        CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _grayCollectTime + _totalCollectTime });
                        LogHelper.WriteLog(new MsgInfo
                        {
                            Content = string.Format("第{0}次采集，CollectionColorTempture >> 点击终止，停止采集！" , colorType),
                            FileNamePath = PathEnum.WinApp,
                            ErrLevel = ErrLevel.Fatal
                        });
                        return false;
                    }
                    CheckCollectStatus();
                    // The file path can ask for more levels than the file holds. The sweep then
                    // ends early without an error and goes on to the calculation.
                    if (colorType > whiteGrayArray.Length - 1)
                    {
                        break;
                    }

                    if (IsSupportExtendBit)
                    {
                        // The extended path sends each level through ForceToScreen, and the file
                        // path through the collection hit-screen command.
                        ImageQualityCommon.Instance.ImageQualityCommand.ForceToScreen(LEDColorType.WHITE, (int)whiteGrayArray[colorType]);
                    }
                    else
                    {
                        ImageQualityCommon.Instance.ImageQualityCommand.ColorTemptureCollectionHitScreen(whiteGrayArray[colorType]);
                    }
                    Thread.Sleep(ImageQualityConstConfigValue.Instance.LightGunThreadTime);
                    tLum1 = new Tuple<double, double, double>(0, 0, 0);
                    // A failed or invalid reading ends the whole collection with false, and this
                    // iteration's earlier readings never reach the calculation.
                    if (LightGunCommon.Instance.LightGunCommand.Read(out tLum1) && CollectHelper.IsValidNum(tLum1))     //读取亮度值并且存储
                    {
                        _whiteMeasureList.Add(new MeasureInfo() { X = tLum1.Item1, Y = tLum1.Item2, Lum = tLum1.Item3 });
                        wLum.Add(tLum1.Item3);
                    }
                    else
                    {
                        CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = 660 - 365, ProcessMsg = ModeBase.GetLangStrEx("读取光枪数据失败！", "img_Failed_obtain_light_gun_data") });
                        LogHelper.WriteLog(new MsgInfo { Content = string.Format("第{0}次采集，CollectionColorTempture >> 读取光枪数据失败！", colorType), FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });
                        return false;
                    }


                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content = string.Format(" 第{0}次色温迭代,最大亮度为{1},第{2}次采集，发送Gamma为{3}，光枪采集值{4}"
                        , caliIndex, _lastGrayWLum, colorType, whiteGrayArray[colorType], Commom.Helper.JsonHelper.ToJson(tLum1, false)),
                        FileNamePath = PathEnum.WinApp,
                        ErrLevel = ErrLevel.Fatal
                    });
                    // redY holds the normalized white value for this level, computed from the
                    // readings so far, and is sent as WhiteY.
                    double redY = GetDrawLineValue(wLum, _lastGrayWLum, whiteGrayArray, colorType);
                    double Redx = 0;
                    double Redy = 0;
                    double Greenx = 0;
                    double Greeny = 0;
                    double Bluex = 0;
                    double Bluey = 0;

                    // The red, green and blue points come from GrayCollect's static point lists at
                    // the same index, and stay 0 when those lists are shorter.
                    if (GrayCollect.RedDrawedLinePoints.Count > colorType)
                    {
                        Redx = GrayCollect.RedDrawedLinePoints[colorType].Item1;
                        Redy = GrayCollect.RedDrawedLinePoints[colorType].Item2;
                    }
                    if (GrayCollect.GreenDrawedLinePoints.Count > colorType)
                    {
                        Greenx = GrayCollect.GreenDrawedLinePoints[colorType].Item1;
                        Greeny = GrayCollect.GreenDrawedLinePoints[colorType].Item2;
                    }
                    if (GrayCollect.BlueDrawedLinePoints.Count > colorType)
                    {
                        Bluex = GrayCollect.BlueDrawedLinePoints[colorType].Item1;
                        Bluey = GrayCollect.BlueDrawedLinePoints[colorType].Item2;
                    }

                    // WhiteX is the level index. IsFirstPoint marks index 0, and GrayTotalCount is
                    // taken from the blue list's count.
                    var dataModel = new GrayLineDataModel()
                    {
                        RedX = Redx,
                        RedY = Redy,
                        GreenX = Greenx,
                        GreenY = Greeny,
                        BlueX = Bluex,
                        BlueY = Bluey,
                        WhiteX = colorType,
                        WhiteY = redY,
                        ColorType = LEDColorType.WHITE,
                        IsFirstPoint = colorType == 0 ? true : false,
                        GrayTotalCount = GrayCollect.BlueDrawedLinePoints.Count
                    };
                    // Example: _grayCollectTime 300, caliIndex 1, colorType 510, CurrentCaliLength
                    // 1021 gives 300 + 2 + 180 + 89.9, reported as 571.
                    CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = (int)(_grayCollectTime + 2 + caliIndex * 180 + (((float)colorType / (float)CurrentCaliLength) * 180.0f)), Value = dataModel });
                }
                // The calculation gets a 1-based iteration number and the file dump a 0-based one,
                // so iteration 0 runs as Cali_Num 1 but writes files numbered 0.
                ColorTempCompsentionCali(_whiteMeasureList, caliIndex + 1); //计算当前迭代的数据
                               SaveMeasureDataToFile(caliIndex,0);
                LogHelper.WriteLog(new MsgInfo { Content = string.Format("第{0}次色温迭代结束时间：{1}", caliIndex, DateTime.Now.ToString()), FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });


            }
            return true;
        }

        /// <summary>
        /// Builds a normalized cumulative curve. grayLum1 gets the reading minus the first,
        /// grayLum2 adds the rise per gray step, and the result scales grayLum2 by the last gray
        /// level over (peak minus first reading). Example: readings [1, 3, 7], levels [0, 10, 20,
        /// …, 100], peak 21. Index 1 gives 0.2 and 0.2 / 20 * 100 = 1.0; index 2 gives 0.6, which
        /// scales to 3.0. Call it once per index, starting at 0.
        /// </summary>
        protected double GetDrawLineValue(List<double> alreadyCollectLum, double lastGrayLum, uint[] grayArray, int grayIndex)
        {

            // Index 0 seeds both lists with 0, so grayLum2[grayIndex - 1] exists on every later
            // call.
            if (grayIndex == 0)
            {
                grayLum1.Add(0);
                grayLum2.Add(0);
                return 0;
            }
            if (alreadyCollectLum == null || alreadyCollectLum.Count <= 0 || grayIndex > (alreadyCollectLum.Count - 1))
            {
                return 0;
            }
            double temp = 0;
            try
            {
                grayLum1.Add(alreadyCollectLum[grayIndex] - alreadyCollectLum[0]);
                // When two neighbouring levels are equal, the previous sum is repeated instead of
                // dividing by a zero gray step.
                if (grayArray[grayIndex] == grayArray[grayIndex - 1])
                {
                    grayLum2.Add(grayLum2[grayLum2.Count - 1]);
                }
                else
                {
                    grayLum2.Add(grayLum2[grayIndex - 1] + ((grayLum1[grayIndex] - grayLum1[grayIndex - 1]) / (grayArray[grayIndex] - grayArray[grayIndex - 1])));
                }
                // The last gray level sets the scale, so a reading equal to the peak maps to the
                // top of the array.
                temp = (grayLum2[grayIndex]) / (lastGrayLum - (alreadyCollectLum[0])) * grayArray[grayArray.Length - 1];
                return temp;

            }
            catch (Exception ex)
            {
                // An index error is logged and gives 0 for this plot point.
                LogHelper.WriteLog(new MsgInfo { Content = "GetDrawLineValue >> 采集的数据归一化时候出现异常！" + ex.Message, FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });
                return 0;
            }
        }

        /// <summary>
        /// Computes a per-gray slope curve over all readings and returns the scaled value of the
        /// last distinct level. Trace with readings [1, 3, 7] and levels [0, 10, 20]: level 10 gets
        /// 0 + 2 / 10 = 0.2, and level 20 gets 2 + 4 / 10 = 2.4, the largest, at gray 20. Scaling
        /// by 20 / 2.4 gives 0, 1.67 and 20, and 20 is returned.
        /// </summary>
        protected double GetDrawLineValueNew(List<double> alreadyCollectLum, uint[] grayArray)
        {
            var tempDataDict = new System.Collections.Generic.Dictionary<int, double>();
            if (alreadyCollectLum == null || alreadyCollectLum.Count <= 0)
            {
                return 0;
            }

            var Gray = (int)grayArray[0];
            double LastLnorm = 0;
            double MaxPerSlope = 0, MaxGray = 0;

            tempDataDict.Add(Gray, 0);
            for (int i = 1; i < alreadyCollectLum.Count; i++)       //计算每灰度对应的归一化亮度并放到i字典中
            {
                var Lnorm = alreadyCollectLum[i] - alreadyCollectLum[0];
                var Dn = (int)grayArray[i];
                // Adjacent repeated levels are skipped, so the dictionary can hold fewer entries
                // than readings. The return then indexes grayArray by that entry count minus one.
                if (Dn == Gray)
                {
                    continue;
                }
                var PerSlope = LastLnorm + (Lnorm - LastLnorm) / (Dn - Gray);
                tempDataDict.Add(Dn, PerSlope);
                if (MaxPerSlope < PerSlope)
                {
                    MaxPerSlope = PerSlope;
                    MaxGray = Dn;
                }                
                
                Gray = Dn;
                LastLnorm = Lnorm;
            }
            // A non-positive largest slope is replaced by 0.00001 so the scaling below stays
            // finite.
            if (MaxPerSlope <= 0)
            {
                MaxPerSlope = 0.00001;
            }
            var FLnorm = new Dictionary<int, double>();
            foreach(var Dn in tempDataDict.Keys)
            {
                FLnorm.Add(Dn, tempDataDict[Dn] * MaxGray / MaxPerSlope);
            }
            return FLnorm[(int)grayArray[FLnorm.Count - 1]];
        }

        /// <summary>
        /// Fills the compensation's inputs for this iteration and runs the extend-bit coefficient
        /// calculation. On success it uploads coefficients, then magnitudes, then PWM LUTs on
        /// 24-bit links. An upload failure is reported by a progress message and a return;
        /// Collection is not told and moves on to its next iteration.
        /// </summary>
        protected virtual void ColorTempCompsentionCali(List<MeasureInfo> whiteMeasureList, int caliNum)
        {
            _colorTemptureCompsention.Cali_Num = caliNum;
            // The step is _CaliStep raised to caliNum - 1. With 0.8, iterations 1, 2 and 3 use 1,
            // 0.8 and 0.64.
            _colorTemptureCompsention.CaliStep = Math.Pow(_CaliStep, (caliNum - 1));
            _colorTemptureCompsention.CustomCaliRangeSet = _CustomCaliRangeSet;
            _colorTemptureCompsention.WhiteData = whiteMeasureList;
            _colorTemptureCompsention.ColorCoordinateSet = new double[] { 0.3127, 0.3290 };
            _colorTemptureCompsention.CustomColorCoordinate = false;
            // The slave's measured x and y replace the default coordinate, and
            // CustomColorCoordinate tells the calculation that they do.
            if (_isOverWriteWhite && _WhiteOverData != null)
            {
                _colorTemptureCompsention.CustomColorCoordinate = true;
                _colorTemptureCompsention.ColorCoordinateSet = new double[] { _WhiteOverData.X, _WhiteOverData.Y };
            }
            _colorTemptureCompsention.FullGrayColorTempSwitch = _FullGrayColorTempSwitch;
            _colorTemptureCompsention.CustomCaliRangeSwitch = _CustomCaliRangeSwitch;
            // Only the first iteration seeds CaliLength from LutWhiteLength[0]. Later iterations
            // keep what the calculation set, and the file path uses that as its next sweep length.
            if (caliNum == 1)
            {
                _colorTemptureCompsention.CaliLength = _colorTemptureCompsention.FineGrayInfo.LutWhiteLength[0];
            }
            // For example, a byte 473 of 0x85 gives 5.
            int outputBitLow7Bits = BackUpData[473] & 0x7F; //这里不是irma表的精度_fineGrayInfo.Quantilize_Model，而是输出精度的低七位，因为要计算上界
            if (FineGrayCoefManger.ColorTemptureCompsentionExtendBit(ref _colorTemptureCompsention, _hitPictureGammaArray, CollectLink, outputBitLow7Bits, _isLowEffective))    //计算精细灰度系数
            {
                // The coefficient set follows IsSupportExtendBit, while the magnitude set below
                // follows IsSupport24BitLink; the two flags are checked separately.
                Tuple<byte[], byte[], byte[]> tuple_rgbCoeffs = IsSupportExtendBit ? new Tuple<byte[], byte[], byte[]>(_colorTemptureCompsention.FineGrayInfo.RGray24bitCoeffs, _colorTemptureCompsention.FineGrayInfo.GGray24bitCoeffs, _colorTemptureCompsention.FineGrayInfo.BGray24bitCoeffs)
                                                                                 : new Tuple<byte[], byte[], byte[]>(_colorTemptureCompsention.FineGrayInfo.RGrayCoeffs, _colorTemptureCompsention.FineGrayInfo.GGrayCoeffs, _colorTemptureCompsention.FineGrayInfo.BGrayCoeffs);
                // Address 0 is used for the cabinet tool or when scan CBB is not supported;
                // otherwise it is GrayCoefficientCBBAddr.
                uint cbbAddress = (uint)((ConstValue.Instance.IsCabinetTool || !ConstFunctionList.Instance.IsSupportScanCbb) ? 0 : ConstValue.Instance.GrayCoefficientCBBAddr);
                // A failed coefficient upload skips the magnitude and PWM uploads.
                if (ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayCoefficient(tuple_rgbCoeffs, CollectLink, null, false, cbbAddress) != 0)
                {
                    CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _totalCollectTime, ProcessMsg = ModeBase.GetLangStrEx("上传精细灰度系数失败！", "img_UpMagicGrayFailed") });
                }
                else
                {
                    // Half-second waits follow the coefficient upload and end the step.
                    System.Threading.Thread.Sleep(500);
                    byte[] magnitude = ConstFunctionList.Instance.IsSupport24BitLink ? _colorTemptureCompsention.FineGrayInfo.Magnitudes24bit : _colorTemptureCompsention.FineGrayInfo.Magnitudes;
                    if (ConstFunctionList.Instance.IsSupportScanCbb)
                    {
                        // On CBB-capable devices the magnitudes go to GrayMagnitudeCBBAddr, or to
                        // 0 for the cabinet tool; other devices use the plain upload at 0.
                        cbbAddress = ConstValue.Instance.IsCabinetTool ? 0 : (uint)ConstValue.Instance.GrayMagnitudeCBBAddr;
                        if (ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayMagnitudeCBB(magnitude, CollectLink, null, false, cbbAddress) != 0)
                        {
                            CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _totalCollectTime, ProcessMsg = ModeBase.GetLangStrEx("上传Magnitude系数失败！", "img_UpMgDataFailed") });
                            return;
                        }
                    }
                    else
                    {
                        if (ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayMagnitude(magnitude, CollectLink, null, false, 0) != 0)
                        {
                            CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _totalCollectTime, ProcessMsg = ModeBase.GetLangStrEx("上传Magnitude系数失败！", "img_UpMgDataFailed") });
                            return;
                        }
                    }
                    if (ConstFunctionList.Instance.IsSupport24BitLink)
                    {
                        Tuple<byte[], byte[], byte[]> magnitude24bit = new Tuple<byte[], byte[], byte[]>(_colorTemptureCompsention.FineGrayInfo.Pwm_LutR, _colorTemptureCompsention.FineGrayInfo.Pwm_LutG, _colorTemptureCompsention.FineGrayInfo.Pwm_LutB);
                        // Quantilize_Model is taken from the caller's fine gray info, not from the
                        // compensation's clone.
                        if (ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGray24BitPwmLut(magnitude24bit, _fineGrayInfo.Quantilize_Model, null, false, 0) != 0)
                        {
                            CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _totalCollectTime, ProcessMsg = "上传PWMLUT系数失败！" });
                            return;
                        }
                    }
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// 上传数据
        /// </summary>
        protected virtual void UpLoadData()
        {
            // Reads the colour gamut coefficients from the first selected device, sets byte 1 to 5
            // and writes them back. A failed, null or empty read uploads nothing.
            var colorGamut = ImageQualityCommon.Instance.ImageQualityCommand.ReadColorGamutCoefficient(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);
            if (colorGamut != null && colorGamut.Item1 && colorGamut.Item2 != null && colorGamut.Item2.Length > 0)
            {
                colorGamut.Item2[1] = 5;
                ImageQualityCommon.Instance.ImageQualityCommand.UpLoadColorGamutCoefficient(colorGamut.Item2);
            }
        }

        /// <summary>
        /// 恢复采集前的数据
        /// </summary>
        protected virtual void RestoreData()
        {
            // Waits out a pause, turns the fine gray hit screen off and writes back the saved
            // 18-bit tables; failures are only logged. The file path also leaves self-test mode
            // and restores brightness, RGB gain, correction switches and colour adjust. On
            // Canceled it also turns off coefficients and the X-bit output.
            CheckCollectStatus();
            //关闭精细灰度打屏
            ImageQualityCommon.Instance.ImageQualityCommand.SetFineGrayHitScreenSwitch(false, IsSupportExtendBit, false);
            //恢复扫描板18Bit Gamma表
            PackageResult ret = ImageQualityCommon.Instance.ImageQualityCommand.Set18BitGammaTable(new Tuple<byte[], byte[], byte[], byte[], byte[], byte[]>(_18BitRedGammaTableLow, _18BitGreenGammaTableLow, _18BitBlueGammaTableLow, _18BitRedGammaTableHigh, _18BitGreenGammaTableHigh, _18BitBlueGammaTableHigh)); //设置扫描板18Bitgamma表
            if (ret != 0)
            {
                LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 恢复18BitGamma表失败！", FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });
            }
            if (!IsSupportExtendBit)
            {
                //恢复自测试输出画面   
                if (ImageQualityCommon.Instance.ImageQualityCommand.SetSelfTestMode(0) != 0)
                {
                    LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 退出自测试画面失败！", FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });
                }//参数恢复
                // A short backup returns here, which also skips the progress report and the
                // cancel-time switch-offs below.
                if (BackUpData == null || BackUpData.Length < 512)
                {
                    return;
                }

                // Brightness uses byte 1 as the high byte and byte 486 as the low byte, shifted
                // right by 4. For example, 0xFF and 0xF0 give 0xFFF0 >> 4 = 4095.
                if (ImageQualityCommon.Instance.ImageQualityCommand.SetGlobalBrightness((uint)(BackUpData[1] << 8 | BackUpData[486]) >> 4) != 0)
                {
                    LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 恢复全局亮度失败！", FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });
                }
                // Each gain pairs a high byte with a low byte in the same way: 2 with 483, 3 with
                // 484, 4 with 485.
                Tuple<uint, uint, uint> rgbGain = new Tuple<uint, uint, uint>((uint)(BackUpData[2] << 8 | BackUpData[483]) >> 4, (uint)(BackUpData[3] << 8 | BackUpData[484]) >> 4, (uint)(BackUpData[4] << 8 | BackUpData[485]) >> 4);
                if (ImageQualityCommon.Instance.ImageQualityCommand.SetRGBBrightness(rgbGain) != 0)
                {
                    LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 恢复RGB亮度失败！", FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });
                }
                if (ImageQualityCommon.Instance.ImageQualityCommand.SetCorrectionSwitch(CorrectionData) != 0)
                {
                    LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 恢复校正开关状态失败！", FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });
                }
                if (ImageQualityCommon.Instance.ImageQualityCommand.SetColorAdjustEnable(BackUpData[304]) != 0)
                {
                    LogHelper.WriteLog(new MsgInfo { Content = "RestoreData >> 恢复色彩管理关状态失败！", FileNamePath = PathEnum.WinApp, ErrLevel = ErrLevel.Fatal });
                }
            }
            CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _grayCollectTime + _totalCollectTime - 1, ProcessMsg = ModeBase.GetLangStrEx("恢复参数完成!", "img_RecoverSuccess") });
            // Only a cancelled run turns these off. After a normal run, UpdateParamAfterUpload
            // turns them on again.
            if (CollectStatus == CollectStatus.Canceled)
            {
                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayCoefficientEN(0);//关闭精细灰度系数
                ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN(false);//置为OFF
                if (IsSupportExtendBit)
                {
                    // Byte 37, plus 128 when bit 7 of byte 473 is set. For example, 18 becomes
                    // 146.
                    byte ExtendBit = this.BackUpData[37];
                    ExtendBit += (byte)((this.BackUpData[473] & 0x80) == 0x80 ? 128 : 0);
                    ImageQualityCommon.Instance.ImageQualityCommand.SetScanner24BitEN(false, IsSupportExtendBit, true, ExtendBit);//置为OFF
                }
            }
        }

        /// <summary>
        /// 上传之后更新接收卡参数
        /// </summary>
        protected void UpdateParamAfterUpload()
        {
            // Re-applies the collection switches and an 18-bit gamma table after restore, then
            // records the X-bit and coefficient states in ON_OFF_State. StartCollectAsync calls it
            // even after a failed Collection; only a Canceled status skips it.
            if (CollectStatus == CollectStatus.Canceled)
            {
                CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _grayCollectTime + _totalCollectTime });
                return;
            }
            CheckCollectStatus();
            ImageQualityCommon.Instance.ImageQualityCommand.SetGrayCoefficientEN(3); //开启精细灰度系数
            byte grayDepth = 18;
            byte ExtendBit = (byte)(18 + ((this.BackUpData[473] & 0x80) == 0x80 ? 128 : 0));
            ////设置输入initial Gray Depth =原始数据灰度值
            ImageQualityCommon.Instance.ImageQualityCommand.SetGrayDepth(grayDepth); //设置灰度级数
            ////设置扫描板18Bit Gamma输出打开
            if (IsSupportExtendBit)
            {
                ImageQualityCommon.Instance.ImageQualityCommand.SetScanner24BitEN(true, IsSupportExtendBit, true, ExtendBit);//置为ON
            }
            int maxGamma = 107;
            float gamma;
            if (BackUpData[0] == 0xFE || BackUpData[0] == 0xFF)//v5.0.1.2,芯片出厂时如果为0xff，应当设置默认值
            {
                gamma = 2.8f;
            }
            else
            {
                // The low 6 bits are tenths, and bit 6 adds 0.05. For example, 0x5C gives 2.8 +
                // 0.05 = 2.85, while 0x2D gives 4.5, which is above 4 and falls back to 2.8.
                gamma = (float)(BackUpData[0] & 0x3F) / 10 + ((BackUpData[0] & 0x40) == 0x40 ? 0.05f : 0);
                if (gamma > 4)
                {
                    gamma = 2.8f;
                }
            }
            // With a full 512-byte backup, maxGamma comes from bytes 12, 503 and 504.
            if (BackUpData != null && BackUpData.Length >= 512)
            {
                // Below 0xFF the byte alone is the maximum, so 0x6B gives 107.
                if (BackUpData[12] < 0xFF)
                {
                    maxGamma = BackUpData[12];
                }
                else
                {
                    maxGamma = BackUpData[12] + ((BackUpData[504] << 8) | BackUpData[503]);
                }
            }
            
            // Unlike PrepareData, this table is built from _isLowEffective and _maxGammaValue
            // rather than from bytes 473, 93 and 94; the byte packing below is the same.
            uint[] newGamma = Helper.Instance.Get22BitGammaTable(_isLowEffective, _maxGammaValue, grayDepth, gamma , maxGamma);
            if (newGamma != null)
            {
                byte[] lowGammaBytes = new byte[newGamma.Length * 2];
                byte[] highGammaBytes = new byte[newGamma.Length * 2];
                for (int i = 0; i < newGamma.Length; i++)
                {
                    lowGammaBytes[i * 2] = (byte)(newGamma[i] );
                    lowGammaBytes[(i * 2) + 1] = (byte)((newGamma[i]) >> 8);
                    highGammaBytes[i * 2] = (byte)((newGamma[i] ) >> 16);
                    highGammaBytes[(i * 2) + 1] = (byte)((newGamma[i] ) >> 24);
                }
                ImageQualityCommon.Instance.ImageQualityCommand.Set18BitGammaTable(new Tuple<byte[], byte[], byte[], byte[], byte[], byte[]>(lowGammaBytes, lowGammaBytes, lowGammaBytes, highGammaBytes, highGammaBytes, highGammaBytes)); //设置扫描板18Bitgamma表  采集前需要打开下发18bit的开关
            }
            // The X-bit output is turned back on here because a cancelled RestoreData would have
            // turned it off.
            ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN(true);
            ON_OFF_State.Instance.IsXbitEN = true;
            ON_OFF_State.Instance.IsGrayCoefficientEN = true;
            CollectProgress?.Invoke(new ProcessDataModel { ProcessValue = _grayCollectTime + _totalCollectTime, ProcessMsg = ModeBase.GetLangStrEx("上传之后，更新接收卡参数完成!", "img_UploadedUpdateComp") });
        }

        /// <summary>
        /// Holds the calling thread while the status is anything other than Canceled, Collecting or
        /// Collected, polling through ThreadUtils.Delay. A Pause therefore parks the worker until
        /// ContinuedCollect or StopCollect changes the status.
        /// </summary>
        protected void CheckCollectStatus()
        {
            while (true)
            {
                if (CollectStatus != CollectStatus.Canceled && CollectStatus != CollectStatus.Collecting)
                {
                    if (CollectStatus == CollectStatus.Collected)
                    {
                        break;
                    }
                    ThreadUtils.Delay(200, 50);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Writes nothing unless the setting is on. With logNum 0 and caliNum 0, readings go to
        /// WhiteData0/WhiteBrightColorData0.txt and results to Output0/Output_0/ under
        /// FineGrayOutputFilePath, one file per FineGrayInfo array.
        /// </summary>
        protected void SaveMeasureDataToFile(int caliNum,int logNum)
        {
            if (_isSaveMeasureDataToFile)
            {
                string whiteMeasureValuePath = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "WhiteData"+logNum, "WhiteBrightColorData" + caliNum + ".txt");          //白左上光枪采集值存储路径
                Helper.Instance.SaveMeasureValuesToFile(whiteMeasureValuePath, _whiteMeasureList);     //保存光枪采集值到文件

                // The result files need FineGrayInfo; without it only the readings are saved.
                if (_colorTemptureCompsention != null && _colorTemptureCompsention.FineGrayInfo != null)
                {
                    //计算出来的Lighttarget 红色目标亮度
                    string redlighttarget = Path.Combine(ApplicationConstants.FineGrayOutputFilePath,"Output" + logNum, "Output_" + caliNum, "Red_Lum_Target.txt");
                    Helper.Instance.SaveResultValuesToFile(redlighttarget, _colorTemptureCompsention.FineGrayInfo.Red_Lum_Target);
                    string greenlighttarget = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Green_Lum_Target.txt");
                    Helper.Instance.SaveResultValuesToFile(greenlighttarget, _colorTemptureCompsention.FineGrayInfo.Green_Lum_Target);
                    string bluelighttarget = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Blue_Lum_Target.txt");
                    Helper.Instance.SaveResultValuesToFile(bluelighttarget, _colorTemptureCompsention.FineGrayInfo.Blue_Lum_Target);

                    string redExlighttarget = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Red_Lum_ExtendTarget.txt");
                    Helper.Instance.SaveResultValuesToFile(redExlighttarget, _colorTemptureCompsention.FineGrayInfo.Red_Lum_ExtendTarget);
                    string greenExlighttarget = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Green_Lum_ExtendTarget.txt");
                    Helper.Instance.SaveResultValuesToFile(greenExlighttarget, _colorTemptureCompsention.FineGrayInfo.Green_Lum_ExtendTarget);
                    string blueExlighttarget = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Blue_Lum_ExtendTarget.txt");
                    Helper.Instance.SaveResultValuesToFile(blueExlighttarget, _colorTemptureCompsention.FineGrayInfo.Blue_Lum_ExtendTarget);

                    //计算出来的校正系数，Coefxx系列都是用于8 Bit的，
                    string Coefcalired22bit = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Coef_Cali_Red22bit.txt");
                    Helper.Instance.SaveResultValuesToFile(Coefcalired22bit, _colorTemptureCompsention.FineGrayInfo.Coef_Cali_Red22bit);
                    string Coefcaligreen22bit = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Coef_Cali_Green22bit.txt");
                    Helper.Instance.SaveResultValuesToFile(Coefcaligreen22bit, _colorTemptureCompsention.FineGrayInfo.Coef_Cali_Green22bit);
                    string Coefcaliblue22bit = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Coef_Cali_Blue22bit.txt");
                    Helper.Instance.SaveResultValuesToFile(Coefcaliblue22bit, _colorTemptureCompsention.FineGrayInfo.Coef_Cali_Blue22bit);
                    string Coefcalired = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Coef_Cali_Red.txt");
                    Helper.Instance.SaveResultValuesToFile(Coefcalired, _colorTemptureCompsention.FineGrayInfo.RGrayCoeffs);
                    string Coefcaligreen = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Coef_Cali_Green.txt");
                    Helper.Instance.SaveResultValuesToFile(Coefcaligreen, _colorTemptureCompsention.FineGrayInfo.GGrayCoeffs);
                    string Coefcaliblue = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Coef_Cali_Blue.txt");
                    Helper.Instance.SaveResultValuesToFile(Coefcaliblue, _colorTemptureCompsention.FineGrayInfo.BGrayCoeffs);

                    string orgmagbits = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "OrgMagbits.txt");
                    Helper.Instance.SaveResultValuesToFile(orgmagbits, _colorTemptureCompsention.FineGrayInfo.OrgMagbits);

                    string caliLUTSubSecMagBits = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "CaliLUTSubSecMagBits.txt");
                    Helper.Instance.SaveResultValuesToFile(caliLUTSubSecMagBits, _colorTemptureCompsention.FineGrayInfo.Magnitudes);

                    string RGray24bitCoeff = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "RGray24bitCoeffs.txt");
                    Helper.Instance.SaveResultValuesToFile(RGray24bitCoeff, _colorTemptureCompsention.FineGrayInfo.RGray24bitCoeffs);

                    string GGray24bitCoeff = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "GGray24bitCoeffs.txt");
                    Helper.Instance.SaveResultValuesToFile(GGray24bitCoeff, _colorTemptureCompsention.FineGrayInfo.GGray24bitCoeffs);

                    string BGray24bitCoeff = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "BGray24bitCoeffs.txt");
                    Helper.Instance.SaveResultValuesToFile(BGray24bitCoeff, _colorTemptureCompsention.FineGrayInfo.BGray24bitCoeffs);
                    string Magnitudes24bit = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Magnitudes24bit.txt");
                    Helper.Instance.SaveResultValuesToFile(Magnitudes24bit, _colorTemptureCompsention.FineGrayInfo.Magnitudes24bit);

                    string Pwm_LutR = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Pwm_LutR.txt");
                    Helper.Instance.SaveResultValuesToFile(Pwm_LutR, _colorTemptureCompsention.FineGrayInfo.Pwm_LutR);
                    string Pwm_LutG = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Pwm_LutG.txt");
                    Helper.Instance.SaveResultValuesToFile(Pwm_LutG, _colorTemptureCompsention.FineGrayInfo.Pwm_LutG);
                    string Pwm_LutB = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Pwm_LutB.txt");
                    Helper.Instance.SaveResultValuesToFile(Pwm_LutB, _colorTemptureCompsention.FineGrayInfo.Pwm_LutB);
                    string Quantilize_Model = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Quantilize_Model.txt");
                    Helper.Instance.SaveResultValuesToFile(Quantilize_Model, _colorTemptureCompsention.FineGrayInfo.Quantilize_Model);
                    string Lute_white = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Lute_white.txt");
                    Helper.Instance.SaveResultValuesToFile(Lute_white, _colorTemptureCompsention.FineGrayInfo.Lute_white);
                    string Lute_white_index = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "Lute_white_index.txt");
                    Helper.Instance.SaveResultValuesToFile(Lute_white_index, _colorTemptureCompsention.FineGrayInfo.Lute_white_index);
                    string LutWhiteLength = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "LutWhiteLength.txt");
                    Helper.Instance.SaveResultValuesToFile(LutWhiteLength, _colorTemptureCompsention.FineGrayInfo.LutWhiteLength);
                    string GammaBitMax = Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "Output" + logNum, "Output_" + caliNum, "GammaBitMax.txt");
                    Helper.Instance.SaveResultValuesToFile(GammaBitMax, _colorTemptureCompsention.FineGrayInfo.GammaBitMax);

                }
            }
        }

        /// <summary>
        /// Writes the low-effective flag, gray depth, max gamma value, level count and hit gamma
        /// list as separate records. Any exception is logged under Tag and does not stop
        /// collection.
        /// </summary>
        protected void SaveColorTemptureCollectionConfigToFile()
        {
            try
            {
                if (_isSaveMeasureDataToFile)
                {
                    // Each level is followed by CR LF, so the list prints one level per line
                    // inside its record.
                    string gammaStr = "";
                    if (_hitPictureGammaArray != null && _hitPictureGammaArray.Length > 0)
                    {
                        for (int i = 0; i < _hitPictureGammaArray.Length; i++)
                        {
                            gammaStr += _hitPictureGammaArray[i].ToString() + "\r\n";
                        }
                    }
                    string[] RecordStr = new string[]
                    {
                         string.Format("芯片高低有效性_isLowEffective为：{0}", _isLowEffective),
                         string.Format("灰度级数为：{0}", _grayDepth),
                         string.Format("GammaMax为：{0}", _maxGammaValue),
                         string.Format("采集的灰阶次数为：{0}", _hitPictureGammaArray.Length),
                         string.Format("红绿蓝灰度采集的Gamma表为：{0}", gammaStr)
                    };
                    // Collection calls this once per run, before the first iteration, after the
                    // hit gamma list is final.
                    Helper.Instance.SaveResultValuesToFile(Path.Combine(ApplicationConstants.FineGrayOutputFilePath, "ColorTempture_Collect_Config.txt"), RecordStr);
                }
            }
            catch (Exception ex)
            {
                Common.Log.LogHelper.WriteLog(Tag + "." + nameof(SaveColorTemptureCollectionConfigToFile), ex);
            }
        }
    }
}
