/*
 * Measures a display's peak brightness with a light gun and writes the result back to the first
 * selected receiving card. InitCollect seeds the brightness values from its first parameter and
 * reports a five-unit duration. StartCollectAsync then works on a pool thread in a fixed order:
 * PrepareData backs up the card's capability data, software space and correction switch and sets
 * up output depth and gamma. CollectData reads the gun with correction off and then on,
 * RestoreData always puts the backed-up settings back, and UploadData stores the peak value and
 * marks the job End. Pause, Continue and Stop only change CollectStatus, which the worker polls at
 * fixed checkpoints through CheckCollectStatus.
 */
using System;
using System.Threading.Tasks;
using Common.ImageQuality.CommonData;
using Nova.SampleFrameWork.Utilities;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;
using System.Diagnostics;
using Common.ImageQuality;
using Common.Log;
using ImageQuality;
using LangStrResource;
using Nova.DMLayer.Object.Model;
using BRARARIO.ControllerMode.Equipment;
using Common.Params;

namespace ImageQualityEngine.Collection
{

    /// <summary>
    ///  峰值亮度采集
    /// </summary>
    public class BrightnessCollect : ICollectable
    {
        #region field


        /// <summary>
        /// 采集类型
        /// </summary>
        public Common.ImageQuality.Enum.CollectTypeEnum CollectTypeEnum { get; set; } = Common.ImageQuality.Enum.CollectTypeEnum.Other;

        public object Result { get; set; }

        /// <summary>
        /// Brightness figures handed to the completion callback; filled from InitCollect's
        /// parameter and overwritten by CollectData's gun readings, so a failed run returns the
        /// seeded or partly updated values.
        /// </summary>
        private LEDBrightInfo ledBrightInfo = new LEDBrightInfo();

        /// <summary>
        /// 备份模组性能参数数据
        /// </summary>
        private byte[] _backUpData = null;

        /// <summary>
        /// 标识符
        /// </summary>
        private const string Tag = "BrightnessCollect";
        /// <summary>
        /// 采集时长（单位：秒）
        /// </summary>
        private int _totalCollectTime = 5;

        /// <summary>
        /// Latest gun reading (X, Y, Lum); UploadData writes Lum to the card, so without a
        /// successful collection it still holds InitCollect's value or 0.
        /// </summary>
        private MeasureInfo _brightnessMeasure = new MeasureInfo();
        #endregion

        public BrightnessCollect()
        {
            Index = 4;
            this.ProcessTypeEnum = ProcessType.Adjust;
            
        }

        #region ICollectable imp
        /// <summary>
        /// The first parameter is converted once per field, seeding all three brightness values and
        /// Lum, e.g. "350" gives 350 everywhere; a conversion failure is only logged, and IsInit is
        /// set and (true, 5) returned either way.
        /// </summary>
        public Tuple<bool, int> InitCollect(ICollectable collectable, params object[] pars)
        {
            try
            {
                if (pars != null && pars.Length > 0)
                {
                    ledBrightInfo.PeakBrightness = Convert.ToDouble(pars[0]);
                    ledBrightInfo.BeforeCorrectBrightness = Convert.ToDouble(pars[0]);
                    ledBrightInfo.AfterCorrectBrightness = Convert.ToDouble(pars[0]);
                    _brightnessMeasure.Lum = Convert.ToDouble(pars[0]);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                LogHelper.WriteLog($"{nameof(BrightnessCollect)}.{nameof(InitCollect)}", ex);
            }

            this.IsInit = true;
            // The returned duration is also the progress scale: 5 means finished, preparation
            // reports 2 (5 * 0.4) and restore reports 4 (5 * 0.8).
            return new Tuple<bool, int>(true, _totalCollectTime);
        }

        public bool StopCollect()
        {
            // Stop is one of the states that ends the loop in CheckCollectStatus, so setting it
            // first also releases a worker waiting at a checkpoint.
            CollectStatus = CollectStatus.Stop;
            // Stopping restores the card settings right away, once a backup has been read.
            RestoreData();
            return true;
        }

        public bool ContinuedCollect()
        {
            // Continue is one of the states CheckCollectStatus waits for, so this resumes a paused
            // worker at its next checkpoint.
            CollectStatus = CollectStatus.Continue;
            return true;
        }

        public bool PauseCollect()
        {
            // A pause only takes effect when the worker reaches CheckCollectStatus; commands
            // already sent to the card are not held back.
            CollectStatus = CollectStatus.Pause;
            return true;
        }

        /// <summary>
        /// Returns at once; all work runs on a pool thread, and the callback is always invoked at
        /// the end, even after an error, with ledBrightInfo as the result object.
        /// </summary>
        public void StartCollectAsync(Action<ICollectable, object, string> action, bool isAutoCollect = true, params object[] pars)
        {
            Task.Run(() =>
            {
                try
                {
                    if(!isAutoCollect)
                    {
                        // Manual mode skips measuring and uploads the current Lum; _softwareData
                        // is only read by PrepareData, so on a first run the software-space write
                        // is skipped and only the ABL value is sent.
                        this.UploadData();
                    }
                    else
                    {
                    if (this.PrepareData() == true)
                    {
                        bool flag = false;
                        try
                        {
                            // The finally block restores the card settings even if CollectData
                            // throws, before the exception reaches the outer catch; a false result
                            // skips the upload and the job ends as Error.
                            flag = this.CollectData();
                        }
                        finally
                        {
                            this.RestoreData();
                        }
                        if (flag)
                        {
                            this.UploadData();
                        }
                    }
                    }
                    

                    // UploadData ends the job (End) when the peak was stored; any other way it
                    // failed.
                    if (CollectState != CollectStateEnum.End)
                        CollectState = CollectStateEnum.Error;
                }
                catch (Exception e)
                {

                    // Any exception jumps the progress to its full value with an error message and
                    // marks the job Error; the callback below still runs.
                    CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime, ProcessMsg = $"采集过程中发生异常，中断采集".GetLangStrEx(("img_CollectingError"))});
                    CollectState = CollectStateEnum.Error;
                    LogHelper.WriteLog(new MsgInfo() { Content = "采集出现异常被捕获：" + e.StackTrace, FileNamePath = PathEnum.Collect });
                }

                action?.Invoke(this, ledBrightInfo, "亮度采集结束!".GetLangStrEx("img_BrightComp"));
            });
        }
        #endregion

        /// <summary>
        /// 准备数据阶段
        /// </summary>
        /// <returns></returns>
        private bool PrepareData()
        {

            // Waits a configured delay before any hardware access.
            System.Threading.Thread.Sleep(ImageQualityConstConfigValue.Instance.BrightCollectThreadTime);

            //检查光枪连接
            ProtocalLibComomon.ILingtGunable lingtGun = CA410.LightGunCommon.Instance.LightGunCommand as ProtocalLibComomon.ILingtGunable;
            // Only an existing but disconnected gun stops here, and it does so without a progress
            // message; a null gun object lets preparation go on.
            if (lingtGun != null && !lingtGun.IsConnected)//光枪对象不为空，但没连接，认为是断连
            {
                return false;
            }

            // CollectStatus starts as Stop, so it must be set to Start or Continue before
            // StartCollectAsync, or preparation ends here with progress reported as complete.
            if (CollectStatus == CollectStatus.Stop)
            {
                CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime });//表示已经取消采集成功
                return false;
            }

            CheckCollectStatus();

            // Only the first selected card is read; its data drives every setting and measurement
            // below.
            if (SelectedEquipmentManager.Instance.SelectedEquipmentList == null || SelectedEquipmentManager.Instance.SelectedEquipmentList.Count <= 0)
            {
                CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime, ProcessMsg = "选中的接收卡为空！".GetLangStrEx("img_card_is_empty") });
                return false;
            }

            Tuple<bool, byte[]> back = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardCapabilityParamData(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);

            // The backup must report success and be non-empty; RestoreData and the gamma setup
            // further on also need it to be at least 512 bytes, or they use defaults and report a
            // restore failure.
            if (back != null && back.Item1 && back.Item2 != null && back.Item2.Length > 0)
            {
                _backUpData = back.Item2;
            }
            else
            {
                CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime, ProcessMsg = $"获取接收卡性能参数失败！".GetLangStrEx("img_Failed_obtain_performance_param") });
                return false;
            }

            // Only the success flag is checked here; later users of _softwareData test for a
            // 512-byte length before touching it.
            back = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanSoftWareSpace(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);
            if (back == null || back.Item1 == false)
            {
                CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime, ProcessMsg = $"获取接收卡软件空间数据失败！".GetLangStrEx("img_Failed_obtain_spatial_data") });
                LogHelper.WriteLog(new MsgInfo() { Content = "PrepareData >> 获取接收卡软件空间数据失败！", FileNamePath = PathEnum.Collect, ErrLevel = ErrLevel.Warn });
                return false;
            }
            _softwareData = back.Item2;

            // The switch state is saved so RestoreData can write it back; it replaces the default
            // two zero bytes.
            back = ImageQualityCommon.Instance.ImageQualityCommand.GetCorrectionSwitch(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);

            if(back == null || back.Item1 == false)
            {
                LogHelper.WriteLog(new MsgInfo() { Content = "PrepareData >> 获取接收卡校正开关状态参数失败！", FileNamePath = PathEnum.Collect, ErrLevel = ErrLevel.Warn });
                return false;
            }
            _correctionData = back.Item2;

            bool IsHasColor = false;

            Tuple<bool, byte[]> backbyte = ImageQualityCommon.Instance.ImageQualityCommand.ReadColorGamutCoefficient(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);

            // Byte 1 equal to 5 selects the colour path below; any other value skips it, but a
            // failed or empty read aborts preparation.
            if(backbyte!= null && backbyte.Item1 && backbyte.Item2 != null && backbyte.Item2.Length > 0)            {
                IsHasColor = backbyte.Item2[1] == 5;
            }
            else
            {
                LogHelper.WriteLog(new MsgInfo() { Content = "PrepareData >>获取接收卡软件空间色彩管理数据失败！", FileNamePath = PathEnum.Collect, ErrLevel = ErrLevel.Warn });
                CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime, ProcessMsg = $"获取接收卡软件空间色彩管理数据失败！".GetLangStrEx("img_Failed_obtain_spatial_color_data") });
                return false;
            }

            // Enables the gray coefficient and 18-bit output, adds 24-bit output when the new
            // gamma image link is on, then loads a gamma table built from the backup.
            if (IsHasColor)
            {
                //自研色彩
                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayCoefficientEN(3,null,false);
                ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN(true//18bit
                      , null, false);
                bool isHuidu = Common.Params.ConstFunctionList.Instance.GetIsNewGammaImageLink();
                if (isHuidu)
                {
                    ImageQualityCommon.Instance.ImageQualityCommand.SetScanner24BitEN(true
                            , isHuidu, false, 0, null, false);
                }

                // Default 107; a byte 12 below 255 is used as is, and 255 is extended by the
                // 16-bit value in bytes 504 (high) and 503 (low), e.g. 255, 0x01, 0x2C gives 255 +
                // 300 = 555.
                int scanBoardFreq = 107;
                if (_backUpData != null && _backUpData.Length >= 512)
                {

                    if (_backUpData[12] < 255)
                    {
                        scanBoardFreq = _backUpData[12];
                    }
                    else
                    {
                        scanBoardFreq = _backUpData[12] + ((_backUpData[504] << 8) | (_backUpData[503]));
                    }

                }
                // Gamma is byte 0 divided by ten when the backup has 512 bytes, e.g. 22 gives 2.2;
                // a shorter backup keeps 2.8.
                float gamma = 2.8f;
                if (_backUpData != null && _backUpData.Length >= 512)
                {
                    gamma = _backUpData[0] / 10.0f;
                }

                int outbit = 18;
                if (isHuidu)
                {
                    // The low seven bits of byte 472 give the output bit count, e.g. 0x96 gives
                    // 22; without the new link it stays 18.
                    outbit = _backUpData[472] & 0x7F;
                }

                // The flag is false when bit 7 of byte 473 is set and true when clear; the second
                // argument joins byte 94 (high) and byte 93 (low), e.g. 0x03, 0xE8 gives 1000.
                uint[] gamma18BitTable = Helper.Instance.Get22BitGammaTable(((_backUpData[473] & 0x80) == 0x80 ? 0 : 1) == 0 ? false : true, (((UInt32)_backUpData[94]) << 8) | (UInt32)_backUpData[93], outbit, gamma, scanBoardFreq);
                if (gamma18BitTable != null)
                {
                    // Each 32-bit entry is split little-endian: the lower 16 bits go to by and the
                    // upper 16 to low, e.g. 0x00031A2B gives by 2B 1A and low 03 00.
                    byte[] by = new byte[gamma18BitTable.Length * 2], low = new byte[gamma18BitTable.Length * 2];
                    for (int i = 0; i < gamma18BitTable.Length; i++)
                    {
                        by[i * 2] = (byte)gamma18BitTable[i];
                        by[i * 2 + 1] = (byte)(gamma18BitTable[i] >> 8);
                        low[i * 2] = (byte)(gamma18BitTable[i] >> 16);
                        low[i * 2 + 1] = (byte)(gamma18BitTable[i] >> 24);
                    }
                 
                    // The same halves go to all three colour channels: the first three tuple items
                    // are the lower halves and the last three the upper halves.
                    ImageQualityCommon.Instance.ImageQualityCommand.Set18BitGammaTable(new Tuple<byte[], byte[], byte[], byte[], byte[], byte[]>(by, by, by, low, low, low), null, false);
                   
                }
                // Gray depth matches the bit count used for the gamma table.
                int outBit = isHuidu ? outbit : 18;//卡本身输出的bit数目
                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayDepth((byte)outBit
                    , null, false);

            }

            //关闭色彩调节
            ImageQualityCommon.Instance.ImageQualityCommand.SetColorAdjustEnable(0, null, false);

            // Reports 2 of 5: preparation done.
            CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = (int)(_totalCollectTime * 0.4), ProcessMsg = "准备数据完成！".GetLangStrEx("img_PrepareDataComp") });


            return true;
        }

        /// <summary>
        /// 采集数据阶段
        /// </summary>
        /// <returns></returns>
        private bool CollectData()
        {
            //检查光枪连接
            ProtocalLibComomon.ILingtGunable lingtGun = CA410.LightGunCommon.Instance.LightGunCommand as ProtocalLibComomon.ILingtGunable;
            // Same connection check as in PrepareData, repeated because preparation may have
            // waited on a pause.
            if (lingtGun != null && !lingtGun.IsConnected)//光枪对象不为空，但没连接，认为是断连
            {
                return false;
            }

            if (CollectStatus == CollectStatus.Stop)
            {
                CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime });//表示已经取消采集成功
                return false;
            }

            CheckCollectStatus();

            //指示扫描板，采集亮度数据（11）
            ImageQualityCommon.Instance.ImageQualityCommand.SetSelfTestMode(11, null, false);

            // Gives the card time to switch to self-test mode 11 before polling.
            System.Threading.Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
            bool flag = false;

            // Shows white and reads the capability data until bytes 371 to 373 are all 0xFF; flag
            // is never set, so the loop ends only by that break or by the failure after three
            // attempts.
            int iRestTime = 0;
            do
            {
                //循环读采集到的亮度数据
                ImageQualityCommon.Instance.ImageQualityCommand.SetSpecifyColorFrame(LEDColorType.W, null, false);

                System.Threading.Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);

                Tuple<bool, byte[]> b = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardCapabilityParamData(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);
                // The short-circuit keeps Item2 from being indexed when the read failed.
                if (b.Item1 && b.Item2[371] == 0xFF && b.Item2[372] == 0xFF && b.Item2[373] == 0xFF)
                {
                    break;
                }
                iRestTime++;

                // After the third failed attempt the three bytes are logged (when the read itself
                // succeeded) and collection fails without a progress message.
                if (!flag && iRestTime >= 3)
                {
                    if (b.Item1)
                    {
                        LogHelper.WriteLog(new MsgInfo() { Content = $"超过3次获取亮度值异常，获取值：{b.Item2[371]},{b.Item2[372]},{b.Item2[373]}" , FileNamePath = PathEnum.Collect});
                    }
                    return false;
                }

                System.Threading.Thread.Sleep(ImageQualityConstConfigValue.Instance.InstructThreadTime);
            } while (!flag);
            Tuple<double, double, double> resultData = new Tuple<double, double, double>(0, 0, 0);
            //屏校正前 峰值亮度
            byte[] data = new byte[] { 0x08 };
            // The reading before correction writes one byte 0x08; with the V4 protocol it writes
            // the saved two switch bytes with mask 0xDC, which clears bits 0, 1 and 5, e.g. 0x23
            // becomes 0x00.
            if (ScanBoardAccessor.SendScanBoardParameters.Instance.Param is ScanBoardAccessor.ProtocolLibV4Command)
            {
                data = new byte[2];
                if (_correctionData?.Length == 2)
                {
                    Array.Copy(_correctionData, data, 2);
                }

                data[0] = (byte)(data[0] & 0xDC);
            }
            var b2 = ImageQualityCommon.Instance.ImageQualityCommand.SetCorrectionSwitch(data,null,false);
           // Both gun readings depend on this write succeeding; otherwise collection fails with no
           // message.
           if( b2== ProtocalLibComomon.PackageResult.Ok)
            {
                // Lets the display settle before the gun is read.
                System.Threading.Thread.Sleep(ImageQualityConstConfigValue.Instance.LightGunThreadTime);

                // The read must succeed and pass CollectHelper.IsValidNum; the rounded luminance
                // becomes the before-correction brightness.
                if (CA410.LightGunCommon.Instance.LightGunCommand.Read(out resultData) && CollectHelper.IsValidNum(resultData))
                {
                    _brightnessMeasure.X = resultData.Item1;
                    _brightnessMeasure.Y = resultData.Item2;
                    _brightnessMeasure.Lum = resultData.Item3;

                    this.ledBrightInfo.BeforeCorrectBrightness = Math.Round(resultData.Item3);
                }
                else
                {
                    LogHelper.WriteLog(new MsgInfo() { Content = "CollectSelectColor >> 读取光枪数据失败！", FileNamePath = PathEnum.Collect, ErrLevel = ErrLevel.Warn });
                    CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime, ProcessMsg = $"读取光枪数据失败!".GetLangStrEx("img_Failed_obtain_light_gun_data") });
                    return false;
                }
                //恢复
                data = new byte[] { 0x01 };
                // Base 0x01; with 512 bytes of software data, force-adjust or byte 450 of at least
                // 130 adds bits 6 and 4 (0x51), and 2 to 8 adds bit 4 (0x11).
                if (this._softwareData != null && this._softwareData.Length >= 512)
                {
                    byte flag1 = (byte)(0);
                    if (ConstValue.Instance.IsForceAdjust || this._softwareData[450] >= 130)
                    {
                        flag1 = (1 << 6) | (1 << 4);
                    }
                    else if (this._softwareData[450] >= 2 && this._softwareData[450] <= 8)
                    {
                        flag1 = 1 << 4;
                    }
                    data[0] = (byte)(data[0] | flag1);
                }

                // V4 replaces the value above: the saved bytes with bit 1 set, plus bit 5 when
                // force-adjust is on or byte 450 is 3 to 8, e.g. saved 0x00 with 5 gives 0x22 and
                // with 2 gives 0x02.
                if (ScanBoardAccessor.SendScanBoardParameters.Instance.Param is ScanBoardAccessor.ProtocolLibV4Command)
                {
                    data = new byte[2];
                    if (_correctionData?.Length == 2)
                    {
                        Array.Copy(_correctionData, data, 2);
                    }
                    data[0] = (byte)(data[0] | 1 << 1);
                    if (this._softwareData != null && this._softwareData.Length >= 512)
                    {
                        data[0] = (byte)(data[0] | (!ConstValue.Instance.IsForceAdjust && this._softwareData[450] != 3 && this._softwareData[450] != 4 && this._softwareData[450] != 5 && this._softwareData[450] != 6 && this._softwareData[450] != 7 && this._softwareData[450] != 8 ? 0 : 1 << 5));
                    }
                }
                // The result of this write is not checked; the second reading goes ahead anyway.
                ImageQualityCommon.Instance.ImageQualityCommand.SetCorrectionSwitch(data, null, false);


                System.Threading.Thread.Sleep(ImageQualityConstConfigValue.Instance.LightGunThreadTime);

                if (CA410.LightGunCommon.Instance.LightGunCommand.Read(out resultData) && CollectHelper.IsValidNum(resultData))
                {
                    _brightnessMeasure.X = resultData.Item1;
                    _brightnessMeasure.Y = resultData.Item2;
                    _brightnessMeasure.Lum = resultData.Item3;


                    // Peak equals the after-correction reading and Max is half of it rounded, e.g.
                    // 801.4 gives Peak 801 and Max 401 (from 400.7).
                    this.ledBrightInfo.AfterCorrectBrightness = Math.Round(resultData.Item3);
                    this.ledBrightInfo.PeakBrightness = Math.Round(resultData.Item3);
                    this.ledBrightInfo.MaxBrightness = Math.Round(resultData.Item3 / 2);
                    return true;
                }
                else
                {
                    LogHelper.WriteLog(new MsgInfo() { Content = "CollectSelectColor >> 读取光枪数据失败！", FileNamePath = PathEnum.Collect, ErrLevel = ErrLevel.Warn });
                    CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime, ProcessMsg = $"读取光枪数据失败!".GetLangStrEx("img_Failed_obtain_light_gun_data") });
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        ///  恢复数据阶段
        /// </summary>
        private void RestoreData()
        {
            // Without a 512-byte backup nothing is restored; only a failure message is sent, at
            // full progress.
            if (_backUpData == null || _backUpData.Length < 512)
            {
                CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime, ProcessMsg = $"恢复数据失败！".GetLangStrEx("img_ResetFailed") });
                return;
            }
            //恢复屏体正常显示

            ImageQualityCommon.Instance.ImageQualityCommand.SetSelfTestMode(0, null, false);


            // Writes back the switch state saved in PrepareData; if preparation stopped before
            // that, this is the default two zero bytes or a previous run's value.
            ImageQualityCommon.Instance.ImageQualityCommand.SetCorrectionSwitch(_correctionData
                , null, false);

            // The global X-bit flag, not the colour check in PrepareData, chooses how output depth
            // is restored.
            if (ON_OFF_State.Instance.IsXbitEN)
            {
                byte outBit = 18;
                //开启了新的内码链路，那么恢复屏体的输出bit位数+色彩管理系数 
                bool isHuidu1 = Common.Params.ConstFunctionList.Instance.GetIsNewGammaImageLink();
                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayCoefficientEN(3, null, false);
                ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN(true//18bit
                    , null, false );
                if (isHuidu1)
                {
                    // Restores the seven-bit output count from byte 472; 24-bit colour management
                    // is re-enabled when the upper nibble of byte 412 is 5, e.g. 0x5A >> 4 = 5.
                    outBit = (byte)(_backUpData[472] & 0x7F);
                    ImageQualityCommon.Instance.ImageQualityCommand.SetScanner24BitEN(_backUpData[412] >> 4 == 5//恢复原来色彩管理
                        , isHuidu1, false, outBit, null, false);
                }
                // Without the new link outBit stays 18.
                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayDepth(outBit//恢复原来屏体灰度
                    , null, false);

            }
            else
            {
                // Turns the gray coefficient and X-bit output off and restores the whole byte 473
                // as gray depth.
                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayCoefficientEN(0
                    , null, false);
                ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN(false
                    , null, false);
                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayDepth(this._backUpData[473]//恢复原来屏体灰度
                    , null, false);

            }

            // Reports 4 of 5: restore done.
            CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = (int)(_totalCollectTime * 0.8), ProcessMsg = $"恢复数据成功！".GetLangStrEx("img_RecoverSuccess") });
        }

        /// <summary>
        /// 上传数据阶段
        /// </summary>
        private void UploadData()
        {
            // A stop only reports progress here; CheckCollectStatus returns at once on Stop, so
            // the upload still proceeds.
            if (CollectStatus == CollectStatus.Stop)
            {
                CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime });//表示已经取消采集成功
            }
            CheckCollectStatus();

            //屏体峰值亮度 BYte 460 461

            if (this._softwareData != null && _softwareData.Length >= 512 && this._brightnessMeasure != null)
            {

                // The peak is stored as a 16-bit little-endian value in bytes 460 and 461; byte
                // 461 takes the integer part shifted by 8, e.g. 801 gives 3.
                this._softwareData[460] = (byte)(_brightnessMeasure.Lum);
                this._softwareData[461] = (byte)(((int)_brightnessMeasure.Lum) >> 8);

                // A failed upload returns before the ABL value and before End, so
                // StartCollectAsync marks the job Error.
                if (ImageQualityCommon.Instance.ImageQualityCommand.SendDataToScanSoftWareSpace(_softwareData, null, false) != ProtocalLibComomon.PackageResult.Ok)
                {
                    LogHelper.WriteLog(new MsgInfo() { Content = "上传采集的屏体峰值亮度至接收卡软件空间失败!", FileNamePath = PathEnum.Collect, ErrLevel = ErrLevel.Warn });
                    CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime, ProcessMsg = $"上传采集的屏体峰值亮度至接收卡软件空间失败!".GetLangStrEx("img_UploadFailed") });
                    return;
                }


                //开始设置ABL启用的亮度
            }

            // Sends the truncated luminance for ABL, even when no software data was written.
            ImageQualityCommon.Instance.ImageQualityCommand.SetABLMeasure((int)_brightnessMeasure.Lum );
 

            CollectProgress?.Invoke(new ProcessDataModel() { ProcessValue = _totalCollectTime, ProcessMsg = $"上传数据完成！".GetLangStrEx("img_UploadCompleted") });

            // End is the only success marker StartCollectAsync checks; every other path leaves the
            // state to be set to Error.
            CollectState = CollectStateEnum.End;
        }

        /// <summary>
        /// 循环检查采集状态
        /// </summary>
        private void CheckCollectStatus()
        {
            // Polls with ThreadUtils.Delay while the status is anything but Stop, Continue or
            // Start; there is no timeout, so a pause lasts until one of those states is set.
            while (this.CollectStatus != Common.ImageQuality.Enum.CollectStatus.Stop
                && this.CollectStatus != Common.ImageQuality.Enum.CollectStatus.Continue
                && CollectStatus != Common.ImageQuality.Enum.CollectStatus.Start)
            {
                ThreadUtils.Delay(200, 50);
            }
        }

        #region ICollectable imp
        /// <summary>
        /// Receives progress on the 0 to 5 scale; a value of 5 is sent both on success and on every
        /// failure or cancel.
        /// </summary>
        public Action<ProcessDataModel> CollectProgress { get; set; }
        public int Index { get; set; }
        public string Message { get; set; }
        public ProcessType ProcessTypeEnum { get; set; }
        public float CollectHz { get; set; }
        /// <summary>
        /// 采集状态
        /// </summary>
        public CollectStatus CollectStatus { get; set; } = CollectStatus.Stop;
        /// <summary>
        /// 是否已被初始化
        /// </summary>
        public bool IsInit { get; set; } = false;
        /// <summary>
        /// //采集状态
        /// </summary>
        public CollectStateEnum CollectState { get; set; } = CollectStateEnum.Normal;

        /// <summary>
        /// 备份模组灰度，数据，数据校正
        /// </summary>
        byte[] _softwareData = null;

        /// <summary>
        /// Default two zero bytes until PrepareData reads the switch; the V4 paths copy it only
        /// when it holds exactly two bytes.
        /// </summary>
        byte[] _correctionData = new byte[2];

        #endregion
    }
}
