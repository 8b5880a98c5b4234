/*
 * Measures the colour gamut of the first selected receiving card and uploads colour coefficients
 * derived from it. StartCollectAsync runs the whole job on a background task. PrepareData
 * snapshots the card's capability, software-space and correction-switch data, then drives the
 * screen into a measuring state. Collection shows red, green, blue and white and reads the light
 * gun for each colour, RestoreData writes the snapshot back, and UpLoadClolorGamut turns the
 * points in _colorGamutInfo into coefficients. CollectStatus is shared between the task and the
 * caller's thread: PauseCollect, ContinuedCollect and StopCollect set it, and the measuring and
 * uploading steps check it. Progress is reported as a value from 0 to _totalCollectTime, and the
 * outcome is left in CollectState.
 */
using CA410;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;
using Common.Log;
using Common.Params;
using ImageQuality;
using LangStrResource;
using Nova.DMLayer.Object;
using Nova.SampleFrameWork.Utilities;
using ProtocalLibComomon;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ImageQualityEngine.Collection
{
    /// <summary>
    /// 色域采集类
    /// </summary>
    public class ColorGamutCollect : ICollectable
    {

        #region member


        private const string Tag = nameof(ColorGamutCollect);

        /// <summary>
        /// 采集结果回调
        /// </summary>
        private Action<ICollectable, object, string> _collectResult;

        /// <summary>
        /// 采集状态
        /// </summary>
        public CollectStateEnum CollectState { get; set; } = CollectStateEnum.IdleState;

        //采集是否初始化
        public bool IsInit { get; set; } = false;

        /// <summary>
        /// 采集类型
        /// </summary>
        public CollectTypeEnum CollectTypeEnum { get; set; } = CollectTypeEnum.AsyncCollect;

        /// <summary>
        /// 采集进度状态
        /// </summary>
        public CollectStatus CollectStatus { get; set; } = CollectStatus.Stop;

        /// <summary>
        /// Snapshot of the card's 512-byte capability parameter block, read by PrepareData before
        /// any setting is changed. RestoreData rebuilds brightness and the temperature-switch byte
        /// from it. PrepareData also takes its gray depth and gamma inputs from it.
        /// </summary>
        private byte[] _backUpData = null;
        /// <summary>
        /// Software-space bytes of the card. This zero buffer is replaced by the read in
        /// PrepareData. Offsets 450 and 453 choose the correction-switch bits and the
        /// temperature-switch byte written during preparation.
        /// </summary>
        private byte[] _softwareData = new byte[512];
        /// <summary>
        /// Measured result shared by the steps and handed to the completion callback. Collection
        /// fills the LED gamut's red, green, blue and white points, and UpLoadClolorGamut replaces
        /// the target gamut with a copy of the LED gamut. The manual path uploads whatever this
        /// field already holds.
        /// </summary>
        public LEDColorGamutInfo _colorGamutInfo = new LEDColorGamutInfo();

        /// <summary>
        /// 采集总时长
        /// </summary>
        private int _totalCollectTime = 5;

        /// <summary>
        /// 当前的校正开关值
        /// </summary>
        private byte[] _correctionData = new byte[2];

        #endregion

        #region constructor

        public ColorGamutCollect()
        {
            Index = 3;
            ProcessTypeEnum = ProcessType.Colr;
        }

        #endregion

        #region property

        public object Result { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Progress sink. Each report's ProcessValue lies between 0 and _totalCollectTime (5), and
        /// the failure and stop paths report the full value so a listener sees the run end.
        /// </summary>
        public Action<ProcessDataModel> CollectProgress { get; set; }

        public int Index { get; set; }

        public ProcessType ProcessTypeEnum { get; set; }

        /// <summary>
        /// 采集下的相位
        /// </summary>
        public float CollectHz { get; set; }

        #endregion

        #region method

        /// <summary>
        /// 色域初始化
        /// </summary>
        /// <returns></returns>
        public Tuple<bool, int> InitCollect(ICollectable collectable, params object[] pars)
        {
            // Ignores both arguments and only marks the collector as initialised. The returned 5
            // is _totalCollectTime, the full-scale progress value that later reports are measured
            // against.
            IsInit = true;
            return new Tuple<bool, int>(true, _totalCollectTime);
        }

        /// <summary>
        /// 开始采集
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isAutoCollect"></param>
        /// <param name="pars"></param>
        public void StartCollectAsync(Action<ICollectable, object, string> action, bool isAutoCollect = true, params object[] pars)
        {
            // The task below is not awaited, so this method returns at once. The outcome arrives
            // later through the action callback and CollectState.
            _collectResult = action;
            bool res = false;
            //异步任务开始
            Task.Factory.StartNew(() =>
            {
                // Exceptions from the steps are caught below. The callback at the end then runs
                // anyway, on success and on failure alike, with this collector and
                // _colorGamutInfo, so callers must read CollectState to learn the outcome.
                try
                {

                    // The manual path skips measuring. It uploads whatever gamut is already in
                    // _colorGamutInfo, and a failed upload fails the job; the preparation
                    // settings are restored after it, as the auto path restores them.
                    if (isAutoCollect == false)
                    {
                        //采集前准备数据
                        if (!PrepareData())
                        {
                            LogHelper.WriteLog(new MsgInfo()
                            {
                                Content = $"StartCollectAsync >> 准备数据失败！",
                                FileNamePath = PathEnum.TransferStation,
                                ErrLevel = Common.Log.ErrLevel.Error,
                            });
                            // A manual run that fails preparation ends here. At this point
                            // PrepareData has either changed nothing on the card or has already
                            // restored it.
                            res = false;
                            CollectState = CollectStateEnum.MeasureError;
                        }
                        else
                        {
                            //单调的上传操作
                            bool isUploaded = UpLoadClolorGamut();
                            // Restoring comes after the upload, so the card goes back to its
                            // snapshot settings whether the upload succeeded or not. Only the
                            // upload result decides the final state.
                            RestoreData();
                            CollectState = isUploaded ? CollectStateEnum.MeasureComplete : CollectStateEnum.MeasureError;
                        }
                    }
                    else
                    {
                        //采集前准备数据
                        if (!PrepareData())
                        {
                            LogHelper.WriteLog(new MsgInfo()
                            {
                                Content = $"StartCollectAsync >> 准备数据失败！",
                                FileNamePath = PathEnum.TransferStation,
                                ErrLevel = Common.Log.ErrLevel.Error,
                            });
                            res = false;
                            CollectState = CollectStateEnum.MeasureError;
                        }
                        else
                        {
                            //采集操作
                            bool isColectOk = false;
                            try
                            {
                                // RestoreData runs in finally, so self-test mode, brightness and
                                // switches return to the snapshot even if Collection throws. In
                                // that case the exception then reaches the outer catch.
                                isColectOk = Collection();
                            }
                            finally
                            {
                                //恢复数据
                                RestoreData();
                            }

                            // The upload runs only after all four colours were measured and the
                            // card was restored, so the coefficients are sent with the card back
                            // in its earlier settings.
                            if (isColectOk)
                            {
                                //存储色域采集结果，并领存一份数据
                                if (!this.UpLoadClolorGamut())
                                {
                                    res = false;
                                    LogHelper.WriteLog(new MsgInfo()
                                    {
                                        Content = $"StartCollectAsync >> 色域系数上传失败！",
                                        FileNamePath = PathEnum.TransferStation,
                                        ErrLevel = Common.Log.ErrLevel.Error,
                                    });
                                    CollectState = CollectStateEnum.MeasureError;
                                }
                                else
                                {
                                    // This is the only branch that marks an automatic run as
                                    // complete, and its progress report carries the full value 5.
                                    res = true;
                                    CollectState = CollectStateEnum.MeasureComplete;
                                    CollectProgress?.Invoke(new ProcessDataModel()
                                    {
                                        ProcessValue = _totalCollectTime,
                                        ProcessMsg = ModeBase.GetLangStrEx("色彩管理数据上传完成！", "img_UploadColorDataComp"),
                                    });

                                }
                            }
                            else
                            {
                                res = false;
                                //采集失败，通知UI,也发送50数据，避免界面指令10s超时
                                CollectProgress?.Invoke(new ProcessDataModel()
                                {
                                    ProcessValue = _totalCollectTime,
                                    ProcessMsg = ModeBase.GetLangStrEx("色域采集失败！", "img_GamautCollectFailed"),
                                });
                                LogHelper.WriteLog(new MsgInfo()
                                {
                                    Content = $"StartCollectAsync >> 色域采集失败！",
                                    FileNamePath = PathEnum.TransferStation,
                                    ErrLevel = Common.Log.ErrLevel.Error,
                                });
                                CollectState = CollectStateEnum.MeasureError;
                            }

                            //状态手动的关闭
                            if (CollectStatus == CollectStatus.Stop)
                            {
                                // A Stop that arrives at any point during the run overrides the
                                // outcome. Settings are restored once more, and the state becomes
                                // MeasureError even if the upload had already completed.
                                RestoreData();
                                CollectState = CollectStateEnum.MeasureError;
                                CollectProgress?.Invoke(new ProcessDataModel()
                                {
                                    ProcessValue = _totalCollectTime,
                                });
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Reports full progress so the listener stops waiting, marks the run as failed
                    // and logs the stack trace. This handler does not itself restore the card.
                    CollectProgress?.Invoke(new ProcessDataModel()
                    {
                        ProcessValue = _totalCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("采集过程中发生异常，中断采集", "img_CollectingError"),
                    });
                    CollectState = CollectStateEnum.MeasureError;
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Content = $"采集出现异常被捕获：{exception.StackTrace}",
                        FileNamePath = PathEnum.TransferStation
                    });
                }
                //采集结果回调
                action?.Invoke(this, _colorGamutInfo, "采集");
            });

        }

        /// <summary>
        /// 采集继续
        /// </summary>
        public bool ContinuedCollect()
        {
            // Only changes the shared status. A task waiting in CheckCollectStatus sees the change
            // at its next poll and carries on.
            CollectStatus = CollectStatus.Continue;
            return true;
        }

        /// <summary>
        /// 采集暂时
        /// </summary>
        public bool PauseCollect()
        {
            // Only sets Pause. The running task blocks at its next CheckCollectStatus call, which
            // each step makes after its Stop check; a card command already under way finishes
            // first.
            CollectStatus = CollectStatus.Pause;
            return true;
        }

        /// <summary>
        /// 采集结束
        /// </summary>
        public bool StopCollect()
        {
            // Unlike pausing, stopping restores the card at once on the caller's thread. The
            // background task sees Stop at its next check, may restore again, and ends with
            // MeasureError.
            CollectStatus = CollectStatus.Stop;
            RestoreData();
            return true;
        }

        /// <summary>
        /// 采集前的准备工作
        /// </summary>
        /// <returns></returns>
        private bool PrepareData()
        {
            // Fails without a progress report when the light-gun command implements ILingtGunable
            // and reports it is disconnected. A command of any other type passes this check.
            if (LightGunCommon.Instance.LightGunCommand is ILingtGunable && !((ILingtGunable)LightGunCommon.Instance.LightGunCommand).IsConnected)
            {
                return false;
            }

            // CollectStatus starts as Stop, so a run only gets past this check if the status was
            // changed first, for example by ContinuedCollect. A stopped run reports full progress
            // and fails without touching the card.
            if (CollectStatus == CollectStatus.Stop)
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,

                });
                return false;
            }

            //如果暂停则一直阻塞
            CheckCollectStatus();

            // A null or empty selection fails before any read. Every card read and the coefficient
            // read in this class use the first selected card.
            if (SelectedEquipmentManager.Instance.SelectedEquipmentList is null ||
                SelectedEquipmentManager.Instance.SelectedEquipmentList.Count <= 0)
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("选中的接收卡为空！", "img_card_is_empty"),
                });
                return false;
            }

            //获取接收卡性能参数
            var rtn1 = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardCapabilityParamData(SelectedEquipmentManager.Instance.SelectedEquipmentList[0], 512);
            // All three reads come before any write, so RestoreData has values to return to. A
            // failure here returns without changing anything on the card.
            if (rtn1 is null || !rtn1.Item1)
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("获取接收卡性能参数失败！", "img_Failed_obtain_performance_param"),

                });
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"PrepareData >> 获取接收卡性能参数失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                return false;
            }

            _backUpData = rtn1.Item2;

            //获取接收卡软件空间数据
            var rtn12 = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanSoftWareSpace(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);
            if (rtn12 is null || !rtn12.Item1)
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("获取接收卡软件空间数据失败！", "img_Failed_obtain_spatial_data"),

                });
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"PrepareData >> 获取接收卡软件空间数据失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                return false;
            }
            _softwareData = rtn12.Item2;
            //获取校正开关状态
            var rtn13 = ImageQualityCommon.Instance.ImageQualityCommand.GetCorrectionSwitch(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);
            // Unlike the other read failures, this one only logs and sends no progress message.
            if (rtn13 is null || !rtn13.Item1)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"PrepareData >> 获取接收卡校正开关状态参数失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                return false;
            }
            _correctionData = rtn13.Item2;

            //设置全局亮度
            var rtn2 = ImageQualityCommon.Instance.ImageQualityCommand.SetGlobalBrightness(4095, null, false);
            // 4095 is the largest value RestoreData can rebuild: snapshot bytes 0xFF and 0xF0 give
            // 0xFFF0 >> 4 = 4095. From this write on, each checked failure calls RestoreData
            // before returning, so the card does not stay in the measuring state.
            if (rtn2 != Common.Net.RtnCode.Correct)
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("设置全局亮度为最大值失败！", "img_SetMaxBrightFailed"),

                });
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"PrepareData >> 设置全局亮度失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                RestoreData();
                return false;
            }

            //设置rgb亮度
            var rtn3 = ImageQualityCommon.Instance.ImageQualityCommand.SetRGBBrightness(new Tuple<uint, uint, uint>(4095, 4095, 4095), null, false);
            if (rtn3 != Common.Net.RtnCode.Correct)
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("设置RGB亮度为最大值失败！", "img_SetMaxRGBBrightFailed"),

                });
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"PrepareData >> 设置RGB亮度失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                RestoreData();
                return false;
            }

            //关闭色彩管理
            var rtn4 = ImageQualityCommon.Instance.ImageQualityCommand.SetColorAdjustEnable(0, null, false);
            if (rtn4 != Common.Net.RtnCode.Correct)
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("设置色彩管理开关失败！", "img_SetColorSwitchFailed"),
                });
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"PrepareData >> 设置色彩管理开关失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                RestoreData();
                return false;
            }

            //奇偶校正、低灰校正、PWM、行显示比例
            var bytes = new byte[] { 0x01 };
            // Correction byte for protocols other than V4. It starts at 0x01 and ORs in a pattern
            // chosen by software byte 450, but only when the software data is at least 512 bytes.
            // For example, 140 (or a forced adjust) gives 0x51, 5 gives 0x11, and 0, 1 or 9 to 129
            // leave 0x01.
            if (this._softwareData != null && this._softwareData.Length >= 512)
            {
                byte b = 0x00;
                if (ConstValue.Instance.IsForceAdjust || this._softwareData[450] >= 130)
                {
                    b = 0x50;
                }
                else if (this._softwareData[450] >= 2 && this._softwareData[450] <= 8)
                {
                    b = 0x10;
                }
                bytes[0] = (byte)(bytes[0] | b);
            }
            // With the V4 protocol, the one-byte value above is discarded. The switch becomes a
            // copy of the two snapshot bytes (zeros if the snapshot is not exactly two bytes). Bit
            // 0x20 is added to the first byte when a forced adjust is set or byte 450 is 3 to 8.
            // Example: snapshot 0x01 0x00 with byte 450 equal to 4 gives 0x21 0x00.
            if (ScanBoardAccessor.SendScanBoardParameters.Instance.Param is ScanBoardAccessor.ProtocolLibV4Command)
            {
                bytes = new byte[2];
                if (this._correctionData != null && this._correctionData.Length == 2)
                {
                    Array.Copy(this._correctionData, bytes, 2);
                }
                bytes[0] = (byte)(bytes[0] | ((ConstValue.Instance.IsForceAdjust || this._softwareData[450] == 3 || this._softwareData[450] == 4
                    || this._softwareData[450] == 5 || this._softwareData[450] == 6 || this._softwareData[450] == 7 || this._softwareData[450] == 8) ? 0x20 : 0x00));
            }


            //关闭XBit     
            if (ON_OFF_State.Instance.IsXbitEN)
            {
                // With XBit enabled, the gray depth is 18 unless the new gamma image link is
                // active. In that case it is the low seven bits of snapshot byte 472, so 0x92
                // there gives 18.
                int grayLevel = 18;
                if (ConstFunctionList.Instance.GetIsNewGammaImageLink())
                {
                    grayLevel = _backUpData[472] & 0x7F;
                }
                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayDepth((byte)grayLevel, null, false);
                int gammaOutlineCorrectValue = 107;
                float gammaValue = 2.8f;
                // The gamma inputs default to 107 and 2.8. They are read from the snapshot only
                // when it is at least 512 bytes; a byte 0 of 22 gives a gamma of 2.2.
                if (this._backUpData != null && this._backUpData.Length >= 512)
                {
                    // If byte 12 is below 0xFF, it is the value itself. At 0xFF, the little-endian
                    // 16-bit value at bytes 503–504 is added, so 0xFF with bytes 0x10 and 0x00
                    // gives 255 + 16 = 271.
                    if (this._backUpData[12] < 0xFF)
                    {
                        gammaOutlineCorrectValue = this._backUpData[12];
                    }
                    else
                    {
                        gammaOutlineCorrectValue = this._backUpData[12] + (this._backUpData[504] << 8 | this._backUpData[503]);
                    }
                    gammaValue = this._backUpData[0] / 10.0f;
                }
                // The first argument is true when bit 7 of snapshot byte 473 is clear. The second
                // is the little-endian 16-bit value at bytes 93–94, so 0x34 and 0x12 give 0x1234.
                uint[] gamma22BitValue = Helper.Instance.Get22BitGammaTable(((this._backUpData[473] & 0x80) == 0x80 ? false : true)
                    , (uint)(this._backUpData[94] << 8 | this._backUpData[93]), grayLevel, gammaValue
                    , gammaOutlineCorrectValue, 1);
                // When the helper returns null, no table is written and preparation continues.
                if (gamma22BitValue != null)
                {
                    // Each table entry is split into two 16-bit halves stored low byte first. The
                    // low half goes to numArray and the high half to numArray2, so 0x00031234
                    // becomes 0x34 0x12 and 0x03 0x00. The same pair of arrays is sent for all
                    // three channels.
                    byte[] numArray = new byte[gamma22BitValue.Length * 2];
                    byte[] numArray2 = new byte[gamma22BitValue.Length * 2];
                    for (int i = 0; i < gamma22BitValue.Length; i++)
                    {
                        numArray[i * 2] = (byte)gamma22BitValue[i];
                        numArray[i * 2 + 1] = (byte)(gamma22BitValue[i] >> 8);
                        numArray2[i * 2] = (byte)(gamma22BitValue[i] >> 16);
                        numArray2[i * 2 + 1] = (byte)(gamma22BitValue[i] >> 24);
                    }
                    ImageQualityCommon.Instance.ImageQualityCommand.Set18BitGammaTable(new Tuple<byte[], byte[], byte[], byte[], byte[], byte[]>(numArray, numArray, numArray, numArray2, numArray2, numArray2), null, false);
                }
            }
            else
            {
                // Without XBit, the gray depth is set from the low seven bits of snapshot byte 473
                // and no gamma table is written.
                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayDepth((byte)(this._backUpData[473] & 0x7F), null, false);
            }
            // The XBit flag is written in both branches, after the gray depth. The wait of
            // InstructThreadTime follows before the next command. The return codes of these writes
            // and of the gray-coefficient write do not affect the result.
            ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN(ON_OFF_State.Instance.IsXbitEN, null, false);
            Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
            //设置灰度系数开关
            ImageQualityCommon.Instance.ImageQualityCommand.SetGrayCoefficientEN((byte)(ON_OFF_State.Instance.IsGrayCoefficientEN ? 3 : 0), null, false);

            //设置校正开关
            var rtn6 = ImageQualityCommon.Instance.ImageQualityCommand.SetCorrectionSwitch(bytes, null, false);
            // The switch bytes built above are written last among the checked writes, and a
            // failure restores the snapshot.
            if (rtn6 != Common.Net.RtnCode.Correct)
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("设置校正开关失败！", "img_SetCorrSwitchFailed"),
                });
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"PrepareData >> 设置校正开关失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                RestoreData();
                return false;
            }

            //关闭温度补点开关
            if ((CommonConstValue.Instance.ReceiverCardInstance != null) &&
                            (SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.Esam || SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.FourthGen))
            {
                // This runs only for a known receiver card in Esam or FourthGen mode. The byte
                // written depends on software byte 453 being 5 and on whether temperature
                // calibration succeeded: both give 0x55, calibration alone gives 0x51, byte 453
                // alone gives 0x04, and neither sends nothing. RestoreData writes snapshot byte
                // 505 back to the same address.
                if (this._softwareData[453] == 5 && CommonConstValue.Instance.ReceiverCardInstance.TemperatureCalibrationInfoNew.CalcSuccess)
                {
                    var rtn1_1 = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
                    {
                        ScanboardAddr = 0x20001F9,
                        DataThree = new byte[1] { (byte)0x55 }
                    }, true, null, false, 30000, false);
                }
                else if (CommonConstValue.Instance.ReceiverCardInstance.TemperatureCalibrationInfoNew.CalcSuccess)
                {
                    var rtn1_2 = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
                    {
                        ScanboardAddr = 0x20001F9,
                        DataThree = new byte[1] { (byte)0x51 }
                    }, true, null, false, 30000, false);
                }
                else if (this._softwareData[453] == 5)
                {
                    var rtn1_3 = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
                    {
                        ScanboardAddr = 0x20001F9,
                        DataThree = new byte[1] { (byte)0x04 }
                    }, true, null, false, 30000, false);
                }
            }
            // Preparation ends at progress 1, which is (int)(5 * 0.2).
            CollectProgress?.Invoke(new ProcessDataModel()
            {
                ProcessValue = (int)(_totalCollectTime * 0.2),
                ProcessMsg = ModeBase.GetLangStrEx("准备数据完成！", "img_PrepareDataComp"),
            });

            return true;
        }

        /// <summary>
        /// 色域采集
        /// </summary>
        /// <returns></returns>
        private bool Collection()
        {
            // Same connection and Stop checks as PrepareData, but a stop here restores the card
            // first, since preparation has already changed it.
            if (LightGunCommon.Instance.LightGunCommand is ILingtGunable && !((ILingtGunable)LightGunCommon.Instance.LightGunCommand).IsConnected)
            {
                return false;
            }

            if (CollectStatus == CollectStatus.Stop)
            {
                this.RestoreData();
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                });
                return false;
            }
            //如果暂停则一直阻塞
            CheckCollectStatus();
            // Self-test mode 0x0B is entered before the colour frames, and the thread then waits
            // ColorGamutCollectThreadTime. RestoreData sets the mode back to 0x00.
            ImageQualityCommon.Instance.ImageQualityCommand.SetSelfTestMode(0x0B, null, false);
            Thread.Sleep(ImageQualityConstConfigValue.Instance.ColorGamutCollectThreadTime);
            // Colours are measured in the order red, green, blue, white, and the first failure
            // ends the step. Points measured before that failure stay in _colorGamutInfo, so a
            // failed run can leave a gamut that mixes new points with earlier ones.
            Tuple<double, double, double> rValue = null, gValue = null, bValue = null, wValue = null;
            //发送切换红色画面

            if (CollectSelectColor(LEDColorType.R_LED_Color, out rValue))
            {
                // The light-gun tuple maps to X, Y and luminance, in that order, for all four
                // points.
                this._colorGamutInfo.LEDColorGamnut.RedPoint = new OneColorPoint()
                {
                    X = rValue.Item1,
                    Y = rValue.Item2,
                    Lum = rValue.Item3
                };
            }
            else
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("打红色底图失败！", "img_SetRedImgFailed"),
                });
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"Collection >> 打红色底图失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                return false;
            }

            if (CollectSelectColor(LEDColorType.G_LED_Color, out gValue))
            {
                this._colorGamutInfo.LEDColorGamnut.GreenPoint = new OneColorPoint()
                {
                    X = gValue.Item1,
                    Y = gValue.Item2,
                    Lum = gValue.Item3
                };
            }
            else
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("打绿色底图失败！", "img_SetGreenImgFailed"),
                });
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"Collection >> 打绿色底图失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                return false;
            }

            if (CollectSelectColor(LEDColorType.B_LED_Color, out bValue))
            {
                this._colorGamutInfo.LEDColorGamnut.BluePoint = new OneColorPoint()
                {
                    X = bValue.Item1,
                    Y = bValue.Item2,
                    Lum = bValue.Item3
                };
            }
            else
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("打蓝色底图失败！", "img_SetBlueImgFailed"),
                });
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"Collection >> 打蓝色底图失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                return false;
            }

            if (CollectSelectColor(LEDColorType.W_LED_Color, out wValue))
            {
                this._colorGamutInfo.LEDColorGamnut.WhitePoint = new OneColorPoint()
                {
                    X = wValue.Item1,
                    Y = wValue.Item2,
                    Lum = wValue.Item3
                };
            }
            else
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("打白色底图失败！", "img_SetWhiteImgFailed"),
                });
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"Collection >> 打白色底图失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                return false;
            }
            // Collection ends at progress 2, which is (int)(5 * 0.4).
            CollectProgress?.Invoke(new ProcessDataModel()
            {
                ProcessValue = (int)(_totalCollectTime * 0.4),
                ProcessMsg = ModeBase.GetLangStrEx("采集数据完成！", "img_CatchDataComp"),
            });
            return true;
        }

        /// <summary>
        /// 色域采集退出时的恢复
        /// </summary>
        /// <returns></returns>
        private bool RestoreData()
        {
            // The self-test mode is reset before the snapshot check, so this happens even without
            // a snapshot. This failure, and each later write failure in this method, is only
            // logged, and the method goes on.
            var rtn51 = ImageQualityCommon.Instance.ImageQualityCommand.SetSelfTestMode(0x00, null, false);
            if (rtn51 != Common.Net.RtnCode.Correct)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"RestoreData >> 退出自测试画面失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
            }
            // Without a full 512-byte snapshot, for example when PrepareData failed at its first
            // read, nothing else is rebuilt. Full progress is reported and false is returned.
            if (_backUpData == null || _backUpData.Length < 512)
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                });
                return false;
            }
            //恢复全局亮度
            var rtn5 = ImageQualityCommon.Instance.ImageQualityCommand.SetGlobalBrightness((uint)(((_backUpData[1] << 8 | _backUpData[486]) >> 4) & 0xFFFF), null, false);
            // The value just sent uses snapshot byte 1 as the high byte and byte 486 as the low
            // byte, then drops the low four bits. For example, bytes 0x80 and 0x00 give 0x8000 >>
            // 4 = 2048.
            if (rtn5 != Common.Net.RtnCode.Correct)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"RestoreData >> 恢复全局亮度失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });

            }
            //恢复RGB亮度
            Tuple<uint, uint, uint> color_value = new Tuple<uint, uint, uint>(
                    (uint)(((_backUpData[2] << 8 | _backUpData[483]) >> 4) & 0xFFFF), (uint)(((_backUpData[3] << 8 | _backUpData[484]) >> 4) & 0xFFFF)
                        , (uint)(((_backUpData[4] << 8 | _backUpData[485]) >> 4) & 0xFFFF));
            // Red, green and blue follow the same rule, with high bytes 2, 3, 4 and low bytes 483,
            // 484, 485.
            var rtn6 = ImageQualityCommon.Instance.ImageQualityCommand.SetRGBBrightness(color_value, null, false);
            if (rtn6 != Common.Net.RtnCode.Correct)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"RestoreData >> 恢复RGB亮度失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
            }
            //校正开关恢复   
            var rtn9 = ImageQualityCommon.Instance.ImageQualityCommand.SetCorrectionSwitch(this._correctionData, null, false);
            // The correction-switch bytes read during preparation are written back. Until a
            // correction read succeeds, these are the two zero bytes the field starts with.
            if (rtn9 != Common.Net.RtnCode.Correct)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"RestoreData >> 恢复校正开关状态失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
            }
            //温度补点开关恢复
            if (CommonConstValue.Instance.ReceiverCardInstance != null &&
                            (SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.Esam ||
                            SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.FourthGen))
            {
                //如果接收卡返回了温补开关，则不用读取接收卡当前开关状态值
                var rtn17 = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
                {
                    ScanboardAddr = 0x20001F9,
                    DataThree = new byte[1] { (byte)this._backUpData[505] }
                }, true, null, false, 30000, false);
            }
            // Restoring reports progress 3, which is (int)(5 * 0.6).
            CollectProgress?.Invoke(new ProcessDataModel()
            {
                ProcessValue = (int)(_totalCollectTime * 0.6),
                ProcessMsg = ModeBase.GetLangStrEx("恢复数据完成！", "img_RecoverSuccess"),
            });
            return true;
        }

        /// <summary>
        /// 上传色域
        /// </summary>
        /// <returns></returns>
        private bool UpLoadClolorGamut()
        {
            // Same guards as the other steps, and a stop here also restores the card.
            if (LightGunCommon.Instance.LightGunCommand is ILingtGunable && !((ILingtGunable)LightGunCommon.Instance.LightGunCommand).IsConnected)
            {
                return false;
            }

            if (CollectStatus == CollectStatus.Stop)
            {
                this.RestoreData();
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                });
                return false;
            }
            //如果暂停则一直阻塞
            CheckCollectStatus();
            // The target is not checked: it is replaced from the LED gamut below.
            if (this._colorGamutInfo == null || this._colorGamutInfo.LEDColorGamnut == null)
            {
                return false;
            }

            // Waits InstructThreadTime, then reads the card's current gamut coefficient block.
            // Bytes 1 and 2 of that block being 5 set two of the helper's flags, and a ColorIndex
            // of 10 or more sets the last one.
            Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
            var rtn1 = ImageQualityCommon.Instance.ImageQualityCommand.ReadColorGamutCoefficient(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);
            // When that read fails or returns nothing, the software-space coefficients are neither
            // computed nor uploaded, and the method goes straight on to the matrix step.
            if ((rtn1 != null) && (rtn1.Item1 && (rtn1.Item2 != null) && ((rtn1.Item2.Length) > 0)))
            {
                // The target gamut is overwritten with a copy of the measured LED gamut, with an
                // empty name. Both gamut arguments to the helper therefore describe the same
                // measured points.
                this._colorGamutInfo.TargetColorGamnut = this._colorGamutInfo.LEDColorGamnut.Clone();
                if (this._colorGamutInfo.TargetColorGamnut != null)
                {
                    this._colorGamutInfo.TargetColorGamnut.Name = "";
                }
                var data = Helper.Instance.GetColorGamutCoefficient(this._colorGamutInfo.LEDColorGamnut, this._colorGamutInfo.TargetColorGamnut, true, (rtn1.Item2[0x01] == 5), ((rtn1.Item2[0x2] == 5)), ON_OFF_State.Instance.ColorIndex >= 10);
                // A null or empty coefficient array fails the method before anything is written to
                // the card.
                if (data == null || data.Length == 0)
                {
                    CollectProgress?.Invoke(new ProcessDataModel()
                    {
                        ProcessValue = _totalCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("获取软件空间色彩管理数据失败!", "img_GetSpaceColorDataFailed"),
                    });
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Content = $"UpLoadClolorGamut >> 获取的色域系数为空！",
                        FileNamePath = PathEnum.TransferStation,
                        ErrLevel = Common.Log.ErrLevel.Error,
                    });
                    return false;
                }
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"UpLoadClolorGamut >> 获取的色域系数:{string.Join(", ", data)}",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                // A failed write ends the method before the matrix step.
                var rtn2 = ImageQualityCommon.Instance.ImageQualityCommand.UpLoadColorGamutCoefficient(data, null, false);
                if (rtn2 != Common.Net.RtnCode.Correct)
                {
                    CollectProgress?.Invoke(new ProcessDataModel()
                    {
                        ProcessValue = _totalCollectTime,
                        ProcessMsg = ModeBase.GetLangStrEx("上传软件空间色域系数失败!", "img_uploadSpaceColorDataFailed"),
                    });
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Content = $"UpLoadClolorGamut >> 上传软件空间色域系数失败！",
                        FileNamePath = PathEnum.TransferStation,
                        ErrLevel = Common.Log.ErrLevel.Error,
                    });
                    return false;
                }
            }

            //调用上传矩阵系数，白场亮度系数接口
            Tuple<short[], double> rtn3 = Common.ImageQuality.CommonData.ColorManagerCoefConvert.GetICCMatrixCoef(this._colorGamutInfo);
            // GetICCMatrixCoef works on the whole gamut info, target included, and a missing
            // matrix fails the method. The matrix and the white-point factor are then written to
            // the log.
            if (rtn3 == null || rtn3.Item1 == null)
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("获取色彩管理矩阵系数失败!", "img_ObtColorDataFailed"),
                });
                return false;
            }
            LogHelper.WriteLog(new MsgInfo()
            {
                Content = $"UpLoadClolorGamut >> 色彩管理转换矩阵系数:{string.Join(", ", rtn3.Item1)}",
                FileNamePath = PathEnum.TransferStation,
                ErrLevel = Common.Log.ErrLevel.Error,
            });
            LogHelper.WriteLog(new MsgInfo()
            {
                Content = $"UpLoadClolorGamut >> 色彩管理白点亮度衰减系数:{string.Join(", ", rtn3.Item2)}",
                FileNamePath = PathEnum.TransferStation,
                ErrLevel = Common.Log.ErrLevel.Error,
            });

            // This upload sends the flag false with a nine-element zero array, and a failure ends
            // the method.
            var rtn4 = ImageQualityCommon.Instance.ImageQualityCommand.UpLoadColorAdjustCoefficient(false, new short[9], null, false);
            if (rtn4 != Common.Net.RtnCode.Correct)
            {
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = _totalCollectTime,
                    ProcessMsg = ModeBase.GetLangStrEx("上传色彩管理矩阵系数失败！", "img_uploadcolorDataFailed"),
                });
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"UpLoadClolorGamut >> 上传色彩调整数据失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                return false;
            }
            // Gamut index 0 is sent last, and its return code does not change the result. Reaching
            // this point reports full progress and returns true.
            ImageQualityCommon.Instance.ImageQualityCommand.SendColorGamutIndex(0, null, false);
            CollectProgress?.Invoke(new ProcessDataModel()
            {
                ProcessValue = _totalCollectTime,
                ProcessMsg = ModeBase.GetLangStrEx("上传色彩管理矩阵系数完成！", "img_UpClrDataSuccess"),
            });
            return true;

        }

        /// <summary>
        /// 选择颜色
        /// </summary>
        /// <param name="colorType">颜色类型</param>
        /// <returns></returns>
        private bool CollectSelectColor(LEDColorType colorType, out Tuple<double, double, double> result)
        {
            // The result is set to zeros first, so every early return leaves it defined.
            result = new Tuple<double, double, double>(0, 0, 0);

            if (LightGunCommon.Instance.LightGunCommand is ILingtGunable && !((ILingtGunable)LightGunCommon.Instance.LightGunCommand).IsConnected)
            {
                return false;
            }

            // A stop restores the card and reports 5 as the full progress value.
            if (CollectStatus == CollectStatus.Stop)
            {
                this.RestoreData();
                CollectProgress?.Invoke(new ProcessDataModel()
                {
                    ProcessValue = 5,
                });
                return false;
            }
            //如果暂停则一直阻塞
            CheckCollectStatus();
            // Up to three attempts are made. Each one shows the colour frame, reads back the
            // 512-byte capability block, and stops once the colour's bytes read 0xFF: 371 for red,
            // 372 for green, 373 for blue, and all three for white. Example: red reads 0x00 at
            // byte 371, then 0xFF on the second attempt, so the loop breaks after one wait.
            bool isOk = false;
            int idx = 0;
            do
            {
                // A failed frame command fails the colour at once, without a retry.
                var rtn1 = ImageQualityCommon.Instance.ImageQualityCommand.SetSpecifyColorFrame(colorType, null, false);
                if (rtn1 != Common.Net.RtnCode.Correct)
                {
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Content = $"CollectSelectColor >> 给接收卡打图失败！",
                        FileNamePath = PathEnum.TransferStation,
                        ErrLevel = Common.Log.ErrLevel.Error,
                    });
                    return false;
                }
                var rtn2 = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardCapabilityParamData(SelectedEquipmentManager.Instance.SelectedEquipmentList[0], 512);
                // A failed read counts as an attempt, the same as a read whose bytes don't match.
                if (rtn2.Item1)
                {
                    if (colorType == LEDColorType.R_LED_Color && rtn2.Item2[371] == 0xFF)
                    {
                        break;
                    }
                    else if (colorType == LEDColorType.G_LED_Color && rtn2.Item2[372] == 0xFF)
                    {
                        break;
                    }
                    else if (colorType == LEDColorType.B_LED_Color && rtn2.Item2[373] == 0xFF)
                    {
                        break;
                    }
                    else if (colorType == LEDColorType.W_LED_Color && rtn2.Item2[371] == 0xFF && rtn2.Item2[372] == 0xFF && rtn2.Item2[373] == 0xFF)
                    {
                        break;
                    }
                }
                idx++;
                // isOk is never set, so the loop ends only by break or by return. That return
                // happens after three reads, failed or not matching.
                if (!isOk && idx >= 3)
                {
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Content = $"超过3次获取{colorType}色域值异常，获取值：{rtn2.Item2?[371]},{rtn2.Item2?[372]},{rtn2.Item2?[373]}",
                        FileNamePath = PathEnum.TransferStation,
                    });
                    return false;
                }
                // The wait happens only between attempts, so three failed attempts take two waits.
                Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
            } while (!isOk);

            //色彩管理下光枪复位后加了延时，为了复位完成和仪器复位完成，复位前没5s
            Thread.Sleep(ImageQualityConstConfigValue.Instance.LightGunThreadTime);
            // After the frame is confirmed, the thread waits LightGunThreadTime before reading.
            // The reading counts only when the gun read succeeds and CollectHelper.IsValidNum
            // accepts the tuple.
            if (LightGunCommon.Instance.LightGunCommand.Read(out result) && CollectHelper.IsValidNum(result))
            {
                return true;
            }
            else
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = $"CollectSelectColor >> 读取光枪数据失败！",
                    FileNamePath = PathEnum.TransferStation,
                    ErrLevel = Common.Log.ErrLevel.Error,
                });
                return false;
            }
        }

        /// <summary>
        /// 暂时和结束需要恢复数据
        /// </summary>
        private void CheckCollectStatus()
        {
            // Blocks the calling thread while the status is anything other than Stop, Continue or
            // Finished, such as Pause, polling through ThreadUtils.Delay between checks. Stop also
            // releases it.
            while (true)
            {
                if (this.CollectStatus == CollectStatus.Stop || this.CollectStatus == CollectStatus.Continue || CollectStatus == CollectStatus.Finished)
                {
                    break;
                }
                ThreadUtils.Delay(200, 50);
            }
        }

        #endregion
    }
}
