/*
 * View model for a gray-scale and brightness dialog. On OK it writes gray coefficients,
 * magnitudes, an optional PWM lookup table, skip-gray mode, bit width, bit depth and two flags to
 * the first selected device's scan board. The constructor copies display state from
 * ImageQualityRight_VM and ModelCommonParam and reads two link settings from app config.
 * ImageEngineCollectInfo and SelectIndex must be set before the command runs, because the send
 * needs the collected fine gray info and builds its per-index addresses from SelectIndex. A
 * successful run ends by executing two commands on ImageQualityRight_VM and passing the filled
 * gray info to ActionResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Windows;
using Common.ImageQuality;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.Log;
using Common.Params;
using Controls.MessageBox;
using ImageQuality;
using ImageQualityEngine.Collection;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.SampleFrameWork.Utilities;
using BRARARIO.ControllerMode.Equipment;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LangStrResource;
using ProtocalLibComomon;
using Singleton;
using ThirdGenProtocolLib;
using ChipManager = Nova.DMLayer.Object.ChipManager;

namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// 灰阶和亮度选择
    /// </summary>
    public class BitEffectSettingVM: ViewModelBase
    {
        #region 公开属性
        /// <summary>
        /// 带回来的采集数据
        /// </summary>
        public ImageEngineCollectInfo ImageEngineCollectInfo { get; set; }
        /// <summary>
        /// Written as a single hex digit into the string-built addresses 0x370?xxxx, so only 0 to 9
        /// keep those addresses in the intended layout.
        /// </summary>
        public int SelectIndex { get; set; }
        #endregion
        #region 参数
        /// <summary>
        /// Recomputed by GetImageLink on every send, and used as the link for the coefficient and
        /// magnitude uploads.
        /// </summary>
        public ImageLink CollectLink;//采集的时候使用的采集链路

        /// <summary>
        /// Set from app settings in the constructor and turned into a link by GetLinkByConfig: 1
        /// gives 20-bit, 2 gives 22-bit, 3 gives 24-bit, and anything else gives 18-bit. A missing
        /// key or a non-integer value makes the constructor throw.
        /// </summary>
        public int ConfigCollect20Bit;
        public int ConfigCollect22Bit;

        /// <summary>
        /// Called only at the end of a send that reaches the last step, with the gray info that
        /// GetFineGrayCoefNew filled in.
        /// </summary>
        public Action<LEDFineGrayInfo> ActionResult;
        #endregion
        #region 构造函数
        public BitEffectSettingVM(ImageQualityRight_VM imageQualityRight_VM, ModelCommonParam modelCommonParam)
        {
            // Offered low-gray compensation values from 0 up to 1, each step doubling the previous
            // one.
            this.LowgraySetItemSource = new ObservableCollection<double> { 0, 0.03125, 0.0625, 0.125, 0.25, 0.5, 1.0 };
            ImageQualityRight_VM = imageQualityRight_VM;
            ModelCommonParam = modelCommonParam;
            // This value and ConstFunction24BitFalse are always opposite, so the view shows
            // exactly one of two layouts.
            ConstFunction24Bit = imageQualityRight_VM.ConstFunction24Bit ? Visibility.Visible : Visibility.Collapsed;
            ConstFunction24BitFalse = imageQualityRight_VM.ConstFunction24Bit ? Visibility.Collapsed : Visibility.Visible;
            // Copied once here and not kept in sync with the source view model afterwards.
            ExtendGray = imageQualityRight_VM.ExtendGray;
            // Assigning through the setter writes the normalized key back into
            // ModelCommonParam.GrayCoefficient. ModelCommonParam must therefore be set first,
            // which the line above does, or the setter would hit a null reference.
            LowGraySet = ImageEngineConverter.ConvertLowGraySetKeyToDisplay(modelCommonParam.GrayCoefficient);

            this.ConfigCollect20Bit = int.Parse(ConfigurationManager.AppSettings["ImageLink20bit"].ToString());
            this.ConfigCollect22Bit = int.Parse(ConfigurationManager.AppSettings["ImageLink22bit"].ToString());

        }

        #endregion
        #region get or set

        /// <summary>
        /// 亮度优化VM
        /// </summary>
        private ImageQualityRight_VM imageQualityRight_VM;

        /// <summary>
        /// Supplies the bit depth, bit width and gray level choices that the send reads at the
        /// moment it runs.
        /// </summary>
        public ImageQualityRight_VM ImageQualityRight_VM
        {
            get { return imageQualityRight_VM; }
            set
            {
                imageQualityRight_VM = value;
                RaisePropertyChanged("ImageQualityRight_VM");
            }
        }



        private ModelCommonParam modelCommonParam;

        public ModelCommonParam ModelCommonParam
        {
            get { return modelCommonParam; }
            set
            {
                modelCommonParam = value;
                RaisePropertyChanged("ModelCommonParam");
            }
        }




        private ObservableCollection<double> _lowgraySetItemSource;
        public ObservableCollection<double> LowgraySetItemSource
        {
            get { return _lowgraySetItemSource; }
            set
            {
                _lowgraySetItemSource = value;
                RaisePropertyChanged("LowgraySetItemSource");
            }
        }
        private double _lowGraySet;
        /// <summary>
        /// 低灰阶补偿
        /// </summary>
        public double LowGraySet
        {
            get { return _lowGraySet; }
            set
            {
                // The value is normalized. The matching
                // key is then stored in ModelCommonParam, so every assignment changes the model.
                _lowGraySet = ImageEngineConverter.FixLowGraySetDisplay(value);
                var lowgraySetKey = ImageEngineConverter.ConvertLowGraySetDisplayToKey(_lowGraySet);
                ModelCommonParam.GrayCoefficient = lowgraySetKey;
                RaisePropertyChanged("LowGraySet");
            }
        }
        private RelayCommand btnOk;

        /// <summary>
        /// Created on first access and bound to SendDataToEquit with no can-execute check, so the
        /// button is always enabled.
        /// </summary>
        public RelayCommand BtnOk
        {
            get
            {
                if (btnOk == null)
                {
                    btnOk = new RelayCommand(SendDataToEquit);
                }
                return btnOk;
            }
        }


        /// <summary>
        /// 是否是24bit连扫卡方案
        /// </summary>
        private Visibility _constFunction24Bit;

        /// <summary>
        /// Visible when ImageQualityRight_VM reported the 24-bit continuous-scan scheme at
        /// construction time.
        /// </summary>
        public Visibility ConstFunction24Bit
        {
            get { return _constFunction24Bit; }
            set
            {
                _constFunction24Bit = value;
                RaisePropertyChanged("ConstFunction24Bit");
            }
        }

        /// <summary>
        /// 是否是24bit连扫卡方案
        /// </summary>
        private Visibility _constFunction24BitFalse;

        public Visibility ConstFunction24BitFalse
        {
            get { return _constFunction24BitFalse; }
            set
            {
                _constFunction24BitFalse = value;
                RaisePropertyChanged("ConstFunction24BitFalse");
            }
        }

        private int _extendGray;

        public int ExtendGray
        {
            get { return _extendGray; }
            set
            {
                _extendGray = value;
                RaisePropertyChanged("ExtendGray");
            }
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 获取图片采集链路
        /// </summary>
        private ImageLink GetImageLink()
        {
            // The priority is 24-bit, then 22-bit, then 20-bit, then 18-bit. Only the 22-bit and
            // 20-bit cases read the config, so a 20-bit-only board with ConfigCollect20Bit set to
            // 0 ends up on Tx18bit.
            if (ConstFunctionList.Instance.IsSupport24BitLink)
            {
                return ImageLink.Tx24bit;
            }
            else if (ConstFunctionList.Instance.IsSupport22BitLink)
            {
                return GetLinkByConfig(ConfigCollect22Bit);
            }
            else if (ConstFunctionList.Instance.IsSupport20BitLink)
            {


                return GetLinkByConfig(ConfigCollect20Bit);
            }
            else
            {
                return ImageLink.Tx18bit;
            }
        }

        private ImageLink GetLinkByConfig(int config)
        {
            switch (config)
            {
                case 1:
                    return ImageLink.Tx20bit;
                case 2:
                    return ImageLink.Tx22bit;
                case 3:
                    return ImageLink.Tx24bit;
                default:
                    return ImageLink.Tx18bit;
            }
        }
        /// <summary>
        /// 发送灰阶系数和选择的灰阶和亮度算法以及设置的低灰阶补偿系数下发
        /// </summary>
        private void SendDataToEquit()
        {
            // Only element [0] of the selected device list is used later, so several selections
            // still send to one device.
            if (SelectedEquipmentManager.Instance.SelectedEquipmentList.Count <= 0)
            {
                NovaMessageBox.ShowError(ModeBase.GetLangStrEx("发送失败，请检查设备连接状态！", "Device_SendFialPleaseLink"));
                return;
            }
            // This is null when no collect info was passed in, and it is rejected together with a
            // failed read just below.
            LEDFineGrayInfo fg = ImageEngineCollectInfo?.FineGrayInfo;

            // Reads 512 bytes of scan board capability data. Bytes 25, 93, 94, 472 and 473 are
            // used later, so the array must be at least 474 bytes long.
            Tuple<bool, byte[]> result = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardCapabilityParamData(SelectedEquipmentManager.Instance.SelectedEquipmentList[0], 512);
            if (!result.Item1 || fg == null)
            {
                NovaMessageBox.ShowError(ModeBase.GetLangStrEx("发送失败，请检查设备连接状态！", "Device_SendFialPleaseLink"));
                return;
            }

            byte[] grayValue = result.Item2;
            // Bit 7 of byte 473 flags extended gray, and the low 7 bits select the gamma file. For
            // example, 0x83 gives extended gray with file index 3.
            bool extendGray = (grayValue[473] & 0x80) != 0x80 ? false : true;
            byte gammaFileIndex = (byte)(grayValue[473] & 0x7f);
            //主控为13.5dB的soc时，大于13.5dB的系数（灰阶为2470及以上的高灰阶系数）发送默认值,
            //优化的14.4dB的灰阶系数也需要做同样的处理，否则会显示异常
            int[] gammaFileArray = Helper.Instance.GetGammaArrayFromFile(gammaFileIndex, extendGray);
            List<int> ignoreLastArray = new List<int>();
            // A little-endian 16-bit value, because << binds tighter than |. For example, byte 93
            // = 0x10 and byte 94 = 0x04 give 0x0410 = 1040.
            int gammaCompOrign = grayValue[93] | grayValue[94] << 8;
            if (gammaFileArray != null && gammaFileArray.Length > 0)
            {
                ignoreLastArray = gammaFileArray.ToList();
                // With extended gray, the list keeps only entries up to gammaCompOrign − 1 and
                // appends that value if it is absent. For example, {100, 500, 1200} with 1040
                // becomes {100, 500, 1039}. Without extended gray the whole file array is used,
                // and a null or empty file gives an empty list.
                if (extendGray)
                {
                    ignoreLastArray.Clear();
                    for (int i = 0; i < gammaFileArray.Length; i++)
                    {
                        if (gammaFileArray[i] <= gammaCompOrign - 1)
                        {
                            ignoreLastArray.Add(gammaFileArray[i]);
                        }
                    }
                    if (!ignoreLastArray.Contains(gammaCompOrign - 1))
                    {
                        ignoreLastArray.Add(gammaCompOrign - 1);
                    }
                }
            }
            CollectLink = GetImageLink();

            //下发灰阶系数
            if (FineGrayCoefManger.GetFineGrayCoefNew(ref fg, ignoreLastArray.ToArray(), ConstFunctionList.Instance.GetIsNewGammaImageLink(), grayValue[25], extendGray))
            {
                // The 24-bit coefficient arrays are chosen by the new-gamma-link flag, not by the
                // 24-bit link support flag.
                Tuple<byte[], byte[], byte[]> grayInfo = ConstFunctionList.Instance.GetIsNewGammaImageLink() ? new Tuple<byte[], byte[], byte[]>(fg.RGray24bitCoeffs, fg.GGray24bitCoeffs, fg.BGray24bitCoeffs) : new Tuple<byte[], byte[], byte[]>(fg.RGrayCoeffs, fg.GGrayCoeffs, fg.BGrayCoeffs);
                // The address is built as hex text with SelectIndex in one digit position. For
                // example, SelectIndex 2 gives "37020800", which is 0x37020800. The other
                // addresses below, but for the CBB magnitudes' (0x37000201 + 0x2000 per index),
                // follow this layout, so it holds only while SelectIndex is a single digit.
                var ret = ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayCoefficient(grayInfo, CollectLink, null, false, (uint)Convert.ToInt32($"370{SelectIndex}0800", 16));
                // Each upload returns non-zero on failure. The method then returns with no
                // message, which keeps the earlier writes and skips every later step, including
                // ActionResult.
                if (ret != 0)
                {
                    return;
                }

                //依赖前面是否有需确定先赋值一个默认的。
                byte[] magnitudes = ConstFunctionList.Instance.IsSupport24BitLink ? fg.Magnitudes24bit : fg.Magnitudes;

                if (ConstFunctionList.Instance.IsSupportScanCbb)
                {
                    //给CBB下发幅值

                    ret = ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayMagnitudeCBB(magnitudes, CollectLink, null, false, (uint)(0x37000201 + SelectIndex * 0x2000));
                    if (ret != 0)
                    {
                        return;
                    }
                }
                else
                {
                    ret = ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayMagnitude(magnitudes, CollectLink, null, false, UInt32.Parse($"370{SelectIndex}2000", System.Globalization.NumberStyles.AllowHexSpecifier));
                    if (ret != 0)
                    {
                        return;
                    }
                }

                if (ConstFunctionList.Instance.IsSupport24BitLink)
                {
                    grayInfo = new Tuple<byte[], byte[], byte[]>(fg.Pwm_LutR, fg.Pwm_LutG, fg.Pwm_LutB);
                    // The PWM lookup tables go out only on boards that support the 24-bit link,
                    // together with fg.Quantilize_Model.
                    ret = ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGray24BitPwmLut(grayInfo, fg.Quantilize_Model, null, false, UInt32.Parse($"370{SelectIndex}0000", System.Globalization.NumberStyles.AllowHexSpecifier));
                    if (ret != 0)
                    {
                        return;
                    }
                }

                //下发灰阶模式
                byte[] bGray = new byte[]
                {
                    (byte) (ImageQualityRight_VM.IsCheckStartGrayLevel ? 0x55 : 0),
                    (byte) (ImageQualityRight_VM.SelectGrayLevelR + (ImageQualityRight_VM.SelectGrayLevelG << 4)),
                    (byte) ImageQualityRight_VM.SelectGrayLevelB
                };
                // Byte 0 is 0x55 when a start gray level is checked. Byte 1 packs R into the low
                // nibble and G into the high nibble, so R = 3 and G = 5 give 0x53; R above 15
                // would carry into G's nibble. Byte 2 is B.
                ret = ImageQualityCommon.Instance.ImageQualityCommand.UploadSkipGray(bGray, UInt32.Parse($"370{SelectIndex}2012", System.Globalization.NumberStyles.AllowHexSpecifier));
                {
                    if (ret != 0)
                    {
                        return;
                    }
                }
            }
            else
            {
                // This is reached when the coefficient calculation fails, before any upload has
                // been made.
                NovaMessageBox.ShowError(ModeBase.GetLangStrEx("缺少必要参数，跳过灰阶错误，请联系开发人员。", "img_22bit1"));
                return;
            }

            // This updates shared static state in ChipManager, and it is reached only after every
            // upload above has succeeded.
            ChipManager.NewGammaParam.data_path_bit_depth = ImageQualityRight_VM.SelectBitDepth;
            ChipManager.NewGammaParam.gamma_comp = ModelCommonParam.GrayNumber;
            ChipManager.NewGammaParam.lowgray_set = ModelCommonParam.GrayCoefficient;

            // Each value is cast to byte, so only its low 8 bits are sent to the software-space
            // address.
            ImageQualityCommon.Instance.ImageQualityCommand.SendDataToScanSoftWareSpace(new byte[] { (byte)ChipManager.NewGammaParam.gamma_comp }, null, false, "060003d2");

            ImageQualityCommon.Instance.ImageQualityCommand.SendDataToScanSoftWareSpace(new byte[] { (byte)ChipManager.NewGammaParam.lowgray_set }, null, false, "060003d1");

            #region 下发亮度算法参数

            //解决pc8.1.1.2之前采集亮度和新界面设计的位深展示不一致的问题
            var rsult20 = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.ReadData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = 0x0200005C,
                Length = 1
            }, true, null, 30000);
            // This is a read-modify-write. Bits 0 to 2 of the current byte are kept, bit 3 is
            // cleared, and SelectBitWide goes into the high nibble. For example, 0x2D with width 2
            // gives 0x05 | 0x20 = 0x25.
            byte temp204_1 = (byte)((rsult20.Data[0] & 0x07) | (byte)(ImageQualityRight_VM.SelectBitWide << 4));
            // Writes the merged byte back. The next write stores the plain SelectBitWide at the
            // per-index address ending in 2010.
            ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = 0x0200005C,
                DataThree = new byte[] { temp204_1 }
            }, true, null, false, 30000, false);

            //直通成片之后读取是舍去掉的位的信息。
            ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = Convert.ToUInt32($"370{SelectIndex}2010", 16),
                DataThree = new byte[] { (byte)ImageQualityRight_VM.SelectBitWide }
            }, true, null, false, 30000, false);

            byte temp204_3 = 0;
            // On the older gamma link, bit 7 of capability byte 472 is kept and the selected bit
            // depth is OR-ed into the lower bits. For example, 0x8A with depth 4 gives 0x84. On
            // the new link, byte 472 is sent unchanged.
            if (!ConstFunctionList.Instance.GetIsNewGammaImageLink())
            {
                temp204_3 = (byte)((grayValue[472] & 0x80) | (byte)ImageQualityRight_VM.SelectBitDepth);
            }
            else
            {
                temp204_3 = grayValue[472];
            }

            // The same byte goes to this fixed address and then to the per-index address ending in
            // 2011.
            ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = 0x020000D8,
                DataThree = new byte[] { temp204_3 }
            }, true, null, false, 30000, false);

            //直通成片之后读取是舍去掉的位的信息。
            ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = Convert.ToUInt32($"370{SelectIndex}2011", 16),
                DataThree = new byte[] { temp204_3 }
            }, true, null, false, 30000, false);


            // Two flag bytes are written in one go, 0x55 for on and 0 for off: first the airspace
            // check, then phase jitter.
            ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3()
            {
                ScanboardAddr = 0x0200035B,
                DataThree = new byte[] { (byte)(ModelCommonParam.IsCheckAirspace ? 0x55 : 0), (byte)(ModelCommonParam.PhaseJitter ? 0x55 : 0x00) }
            }, true, null, false, 30000, false);

            #endregion
            // Runs only after all the scan board writes above, and both commands are executed with
            // true as the parameter.
            ImageQualityRight_VM.Send22bit.Execute(true); ImageQualityRight_VM.SendGrayscale.Execute(true);
            // Listeners receive fg after GetFineGrayCoefNew has filled it.
            ActionResult?.Invoke(fg);
        }


        #endregion
    }
}
