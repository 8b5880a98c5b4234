/*
 * Pushes image-quality settings from this view model to the selected display equipment and holds
 * the bindable state those sends read: the 22bit/18bit gamma path, the dynamic booster, edge gain
 * and color temperature. Send22BBitStatus and the Send18Bit setter each read a capability buffer
 * from the first selected device into the shared _backUpData field. They take gamma, brightness
 * and gray depth from fixed offsets in it, build a gamma table and write it back along with a gray
 * depth. Every send checks the editing flag, and most also need SendCommand or a non-empty
 * equipment selection. ClearParams resets the cached state, and SetSwitches and ImportFineGrayInfo
 * write into imageEngineCollectInfo, which the 22bit path also reads.
 */
using Commom.Helper;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Helper;
using Common.Log;
using Common.Params;
using Common.Public;
using Common.Public.Models;
using Controls.MessageBox;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using ImageQuality;
using ImageQualityEngine.Collection;
using LangStrResource;
using Nova.Base.SplashToWPF;
using Nova.Codec.KeyCodec;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ChipManager;
using Nova.DMLayer.Object.DisplayParam;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Utilities;
using ScanBoardAccessor.Opration;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerNetworkLayer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// 色彩增强引擎右侧ViewModel
    /// </summary>
    public partial class ImageQualityRight_VM
    {
        /// <summary>
        /// 18 bit滤镜开关
        /// </summary>
        private void Send22BBitStatus(bool isXbitEnable)
        {
            // Nothing is sent without a selected device or while editing, because the capability
            // read below always targets the first selected device.
            if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList == null || Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count <= 0 || ConstValue.Instance.IsEditing)
                return;

            //先读取屏亮度，底亮度，gamma值，小屏总亮，读取手动设置的gamma值
            var cap = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardCapabilityParamData(Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0], 1280);
            // A failed or missing read stops the whole switch, so neither the link mode nor a
            // gamma table is written.
            if (cap == null || !cap.Item1)
                return;
            // _backUpData is a shared field, and the Send18Bit setter overwrites it too. Later
            // offsets in this method read it directly, so they assume the read returned at least
            // 474 bytes.
            _backUpData = cap.Item2;
            // 107 and 2.8 are the fallbacks used when the buffer is shorter than 512 bytes.
            int _bLumAve = 107;
            float fScrGamma = 2.8f;
            if (_backUpData != null && _backUpData.Length >= 512)
            {
                // Byte 12 is used as is below 255. At 255 it is extended by a little-endian 16-bit
                // value.
                if (_backUpData[12] < 255)
                {
                    _bLumAve = _backUpData[12];
                }
                else
                {
                    // Example: byte 12 = 255, byte 504 = 0x01 and byte 503 = 0x2C give 255 +
                    // 0x012C = 255 + 300 = 555.
                    _bLumAve = _backUpData[12] + ((_backUpData[504] << 8) | _backUpData[503]);
                }
                // The gamma is stored times ten, so a raw 28 becomes 2.8.
                fScrGamma = _backUpData[0] / 10.0f;
            }

            //读取软件空间中数据
            var readData = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanSoftWareSpace(Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0]);

            //22bit链路状态
            int xbitEn = Common.Params.ConstFunctionList.Instance.IsSupportNew22bit ? SelectBitWide : 6;

            // The low bits hold 5 for enable or 4 for disable, and the width goes in the high
            // nibble. Enabling with width 6 gives 5 | 0x60 = 0x65.
            ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN((byte)((isXbitEnable ? 5 : 4) | (xbitEn << 4)), null, false);
            //获取18bit直接设置22bit伽马+滤镜通过识别调节率
            int _smart_filter_backlight_rate = 10;
            //识别调节率
            var isSmartFilter = readData?.Item1 == true && ((readData.Item2?.ElementAtOrDefault(467) ?? 0) >> 7) == 1;
            if (isSmartFilter)
            {
                // The low 7 bits hold the rate, and anything outside 5..10 falls back to 10.
                // Example: 0x88 gives rate 8, which becomes a ratio of 0.8 below.
                _smart_filter_backlight_rate = (readData.Item2?.ElementAtOrDefault(467) ?? 10) & 0x7F;
                _smart_filter_backlight_rate = _smart_filter_backlight_rate >= 5 && _smart_filter_backlight_rate <= 10 ? _smart_filter_backlight_rate : 10;
            }

            // Without new-22bit support the data path is fixed at 18 bits and SelectBitDepth is
            // ignored.
            int data_path_bit_depth = Common.Params.ConstFunctionList.Instance.IsSupportNew22bit ? SelectBitDepth : 18;
            int gamma_comp, low_gray_set;
            if (Common.Params.ConstFunctionList.Instance.IsSupportNew22bit)
            {
                // ElementAtOrDefault yields 0 for an index past the end of a byte array. The ??
                // fallbacks (0 and 2) therefore apply only when the read result or its buffer is
                // null.
                gamma_comp = readData?.Item2?.ElementAtOrDefault(466) ?? 0;
                low_gray_set = readData?.Item2?.ElementAtOrDefault(465) ?? 2;
            }
            else
            {
                gamma_comp = 0;
                low_gray_set = 2;
            }

            // In cabinet-tool mode the receiver card's in-memory parameters replace the values
            // read from the device.
            if (Common.Params.ConstValue.Instance.IsCabinetTool)
            {
                // The ratio is scaled by ten and truncated, so 0.75 becomes 7. Unlike the device
                // path, the result is not clamped to 5..10.
                _smart_filter_backlight_rate = (int)(Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.GammaLumRatio * 10);

                // Each entry is converted by a JSON round trip into a string and ModelCommonParam
                // pair. Select is lazy, so FirstOrDefault converts only the first entry.
                var currentModelCommonInfo = Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ModelCommonParams?.Select(s =>
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<Tuple<string, ModelCommonParam>>(Commom.Helper.JsonHelper.ToJson(s));
                })?.FirstOrDefault();
                if (currentModelCommonInfo != null)
                {
                    gamma_comp = Common.Params.ConstFunctionList.Instance.IsSupportNew22bit ? (currentModelCommonInfo?.Item2?.GrayNumber ?? 0) : 0;
                    // The byte cast keeps only the low 8 bits of GrayCoefficient.
                    low_gray_set = (byte)(Common.Params.ConstFunctionList.Instance.IsSupportNew22bit ? (currentModelCommonInfo?.Item2?.GrayCoefficient ?? 2) : 2);
                }
            }
            if (isXbitEnable)
            {
                // Cabinet-tool mode passes null instead of imageEngineCollectInfo to the 24bit
                // link check.
                var is24bit = ImageEngineHelper.Is24bitLink(Common.Params.ConstValue.Instance.IsCabinetTool ? null : imageEngineCollectInfo);
                // These four values go into static fields, so they stay set for the rest of the
                // process until the next call changes them.
                Nova.DMLayer.Object.ChipManager.NewGammaParam.data_path_bit_depth = data_path_bit_depth;
                Nova.DMLayer.Object.ChipManager.NewGammaParam.gamma_comp = gamma_comp;
                Nova.DMLayer.Object.ChipManager.NewGammaParam.lowgray_set = low_gray_set;
                Nova.DMLayer.Object.ChipManager.NewGammaParam.is24bitGamma = is24bit;
                // On a 24bit link, ExtendGray is added to the device gray depth and masked to 7
                // bits, so 14 + 2 gives 16. Otherwise the gray scale is fixed at 18.
                var grayScale = is24bit ? (_backUpData[473] + ExtendGray) & 0x7F : 18;

                // The arguments are: low-gray effect on when the top bit of byte 473 is clear, max
                // gamma as the 16-bit value with byte 94 high and byte 93 low, the gray scale, the
                // gamma, the brightness and the filter ratio.
                uint[] pt22b = ImageQualityEngine.Collection.Helper.Instance.Get22BitGammaTable(
                    (_backUpData[473] & 0x80) == 0x80 ? false : true,
                    ((uint)_backUpData[94] << 8 | _backUpData[93]),
                    grayScale,
                    (float)fScrGamma, _bLumAve, _smart_filter_backlight_rate / 10.0);
                if (pt22b?.Length > 0)
                {
                    // Each 32-bit entry is split in two: bits 0–15 go into the first table and
                    // bits 16–31 into the second, both little-endian. Example: 0x00030201 gives 01
                    // 02 in the first table and 03 00 in the second.
                    byte[] table18Bit0_8Bit = new byte[pt22b.Length * 2], table18Bit1_2Bit = new byte[pt22b.Length * 2];
                    for (int i = 0; i < pt22b.Length; i++)
                    {
                        table18Bit0_8Bit[i * 2] = (byte)(pt22b[i] >> 0);
                        table18Bit0_8Bit[i * 2 + 1] = (byte)(pt22b[i] >> 8);
                        table18Bit1_2Bit[i * 2] = (byte)(pt22b[i] >> 16);
                        table18Bit1_2Bit[i * 2 + 1] = (byte)(pt22b[i] >> 24);
                    }
                    // The gray depth is written before the table. On this path it is the derived
                    // grayScale, not the raw device value.
                    ImageQualityCommon.Instance.ImageQualityCommand.SetGrayDepth((byte)grayScale, null, false);
                    //18Bit Gamma P'table
                    ImageQualityCommon.Instance.ImageQualityCommand.Set18BitGammaTable(Tuple.Create(table18Bit0_8Bit, table18Bit0_8Bit, table18Bit0_8Bit, table18Bit1_2Bit, table18Bit1_2Bit, table18Bit1_2Bit), null, false);
                }
                else
                {
                    // When no table is built, the gray depth and table writes are both skipped.
                    // The link-mode command sent above stays in effect.
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content = "Send22BBitStatus >> 设置22Bit+时，获取的18Bit的Gamma值为null",
                        FileNamePath = PathEnum.GalaLog,
                        ErrLevel = ErrLevel.Error
                    });
                }
            }
            else
            {
                // The disable path rebuilds a 16-bit table from the same buffer fields used by the
                // 22bit path.
                bool lowGray = (_backUpData[473] & 0x80) == 0x80 ? false : true;
                uint maxGamma = ((uint)_backUpData[94] << 8 | _backUpData[93]);
                int cellScale = _backUpData[473] & 0x7F;
                // With the 18bit switch on and V2 support, max gamma gains up to two extra bits
                // and the gray scale rises to match, capped at 16. Example: cellScale 15 gives
                // shift min(2, 1) = 1, cellScale 16, and max gamma doubled.
                if (ON_OFF_State.Instance.Bit18Switch && Common.Params.ConstFunctionList.Instance.IsSupport18BitV2)
                {
                    int shift = 16 - cellScale > 2 ? 2 : 16 - cellScale;
                    cellScale = (cellScale + 2) > 16 ? 16 : (cellScale + 2);
                    maxGamma = maxGamma << shift;
                }
                // Source depth is fixed at 8 bit with XBit off and a CellScale of 16. The filter
                // ratio and low-gray setting come from the steps above.
                var gp = new GammaParameter
                {
                    Bit = Nova.DMLayer.Object.ChipManager.SourceBitDepth.Bit8,
                    IsXBit = false,
                    LowEffect = lowGray,
                    MaxGammaValue = maxGamma,
                    GrayScale = cellScale,
                    lumRatio = (_smart_filter_backlight_rate / 10.0),
                    CellScale = 16,
                    LowGraySet = low_gray_set,
                    Gamma = fScrGamma
                };
                var chipRegisterGroups = new List<RegValueGroup>();
                // Sixteen all-zero register groups are supplied to fill ChipRegisterGroups.
                for (int i = 0; i < 16; i++)
                {
                    chipRegisterGroups.Add(
                    new RegValueGroup()
                    {
                        Blue = 0,
                        Red = 0,
                        Green = 0,
                        VRed = 0,
                    });
                }
                gp.ChipRegisterGroups = chipRegisterGroups.ToArray();
                // _bLumAve is passed through a cast to the chip-type enum as the first argument.
                var pt = GammaOperate.GetGammaTable((Nova.DMLayer.Common.ModuleChipType)_bLumAve, gp);
                // Each table entry is stored as two little-endian bytes, and bits above 16 are
                // dropped.
                byte[] pt2 = new byte[pt.Length * 2];
                if (pt != null)
                {
                    for (int i = 0; i < pt.Length; i++)
                    {
                        pt2[i * 2] = (byte)pt[i];
                        pt2[i * 2 + 1] = (byte)(pt[i] >> 8);
                    }
                }
                // The link-mode byte is written again here on the disable path, after the table
                // has been built.
                ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN((byte)((isXbitEnable ? 5 : 4) | (xbitEn << 4)), null, false);
                // When the first buffer byte is 0xFF or 0xFE the 16-bit table is not written, but
                // the gray depth below still is.
                if (_backUpData[0] != 0xFF && _backUpData[0] != 0xFE)
                {
                    ImageQualityCommon.Instance.ImageQualityCommand.Set16BitGammaTable(Tuple.Create(pt2, pt2, pt2), LEDColorType.Rediom, null, false);
                }
                // This gray depth is the raw low 7 bits of byte 473, not the possibly raised
                // cellScale used to build the table.
                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayDepth((byte)((_backUpData[473] & 0x7F)), null, false);
            }
        }
        /// <summary>
        /// Switches the dynamic booster. The UServer path forwards the state with StrengLevel,
        /// while direct devices get the ABL, ITMO and EDE switches set together.
        /// </summary>
        private void SendDyEngine(bool data)
        {
            if (SendCommand && !ConstValue.Instance.IsEditing)
            {
                if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.IsUServer)
                {
                    Singleton.NormalSingleton<UServerService>.Instance.DynamicBoosterUserver(data, StrengLevel);
                }
                else
                {
                    if (data)
                    {
                        // The coefficient is sent only when PeakBrightness is non-zero, since it
                        // is the divisor. All three switches are still turned on either way.
                        if (PeakBrightness != 0)
                        {
                            ImageQualityCommon.Instance.ImageQualityCommand.SetABLCoef(
                                (int)(Max_Brightness / PeakBrightness * 255),
                                255
                                );
                        }
                        ImageQualityCommon.Instance.ImageQualityCommand.SetABLSwitch(true);
                        ImageQualityCommon.Instance.ImageQualityCommand.SetItmoSwitch(true);
                        ImageQualityCommon.Instance.ImageQualityCommand.SetEdeSwitch(true);
                    }
                    else
                    {
                        ImageQualityCommon.Instance.ImageQualityCommand.SetABLSwitch(false);
                        ImageQualityCommon.Instance.ImageQualityCommand.SetItmoSwitch(false);
                        ImageQualityCommon.Instance.ImageQualityCommand.SetEdeSwitch(false);
                    }
                }
            }
        }
        /// <summary>
        /// Sends the EDE gain. UServer equipment gets it through the booster call with the booster
        /// forced on, other equipment through SetEdeGain. It is gated like SendDyEngine.
        /// </summary>
        public void SendGain(int data)
        {
            if (SendCommand && !ConstValue.Instance.IsEditing)
            {
                if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.IsUServer)
                {
                    Singleton.NormalSingleton<UServerService>.Instance.DynamicBoosterUserver(true, data);
                }
                else
                {
                    ImageQualityCommon.Instance.ImageQualityCommand.SetEdeGain(data);
                }
            }
        }

        /// <summary>
        /// Applies a color temperature. With a target gamut it moves the gamut's white point and
        /// uploads a color matrix. Without one it uploads RGB brightness derived from the default
        /// gamut.
        /// </summary>
        public void SendColorTempture(int colorTemptureValue)
        {
            // With no gamut list or selection nothing is sent, and ColorTemptureValue is not
            // touched.
            if (ColourGamut_ItemSource == null || ColourGamut_ItemSource.Count == 0 || SelectColourGamut == null)
            {
                return;
            }
            var srcKeyAndValue = ColourGamut_ItemSource.FirstOrDefault(x => x == SelectColourGamut);
            LEDColorGamutInfo tempLedColorGamutInfo = null;
            if (LedColorGamutInfo != null && LedColorGamutInfo.TargetColorGamnut != null && SelectColourGamut != null)
            {
                // Items with Key below 10 are edited only after the user confirms. Yes edits a
                // deep copy that is saved afterwards, so the selected item's data stays unchanged.
                if (srcKeyAndValue != null && srcKeyAndValue.Key < 10)
                {
                    if (NovaMessageBox.Show(ModeBase.GetLangStrEx("修改色温后，是否保存为自定义色域", "updateColorIsSave"), System.Windows.MessageBoxButton.YesNo))
                    {
                        tempLedColorGamutInfo = LedColorGamutInfo.DeepCopy<LEDColorGamutInfo>();
                    }
                    else
                    {
                        // On No, ColorTemptureValue is set back to the temperature of the current
                        // white point, when that conversion succeeds, and nothing is sent.
                        var tupXY = ColorManagerCoefConvert.GetTemperatureFromXY(LedColorGamutInfo.TargetColorGamnut.WhitePoint.X, LedColorGamutInfo.TargetColorGamnut.WhitePoint.Y);
                        if (tupXY != null && tupXY.Item1 >= 0)
                        {
                            ColorTemptureValue = (int)tupXY.Item2;
                        }
                        return;
                    }
                }
                else
                {
                    // For other keys LedColorGamutInfo itself is edited, so the new white point
                    // stays in the view model.
                    tempLedColorGamutInfo = LedColorGamutInfo;
                }
                var tupRGBXY = ColorManagerCoefConvert.GetXYFromTemperature(colorTemptureValue);
                // A negative first item marks a failed conversion. The white point is then left as
                // it was, but the matrix is still computed and uploaded.
                if (tupRGBXY != null && tupRGBXY.Item1 >= 0)
                {
                    tempLedColorGamutInfo.TargetColorGamnut.WhitePoint.X = tupRGBXY.Item2;
                    tempLedColorGamutInfo.TargetColorGamnut.WhitePoint.Y = tupRGBXY.Item3;
                }
                var resXyz = ColorManagerCoefConvert.GetICCMatrixCoef(tempLedColorGamutInfo);
                if (resXyz != null && resXyz.Item1 != null)
                {
                    // The upload checks for a selection and for editing only after the
                    // conversions, so an unselected device still gets its in-memory gamut edited.
                    if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList != null && Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count > 0 && !ConstValue.Instance.IsEditing)
                    {
                        //上传数据
                        ImageQualityCommon.Instance.ImageQualityCommand.UpLoadColorAdjustCoefficient(true, resXyz.Item1, null, false);
                    }
                }
            }
            else
            {
                // The three luminance values are cast to uint for the RGB brightness command.
                var resLum = ColorManagerCoefConvert.GetRGBLumFromColorTempture(colorTemptureValue, _defaultColorGamut);
                if (resLum != null && resLum.Item1 >= 0)
                {
                    if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList != null && Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count > 0 && !ConstValue.Instance.IsEditing)
                    {
                        //上传数据
                        ImageQualityCommon.Instance.ImageQualityCommand.SetRGBBrightness(Tuple.Create((uint)resLum.Item2, (uint)resLum.Item3, (uint)resLum.Item4), null, false);
                    }
                }
            }
            // This step runs for both branches. When no target gamut exists, tempLedColorGamutInfo
            // is null, so it returns without calling OpColorCustom.
            if (srcKeyAndValue != null && srcKeyAndValue.Key < 10)
            {
                if (tempLedColorGamutInfo == null || tempLedColorGamutInfo.TargetColorGamnut == null)
                    return;
                // The edited target gamut is passed on with the original key.
                OpColorCustom(new KeyAndValue() { Key = srcKeyAndValue.Key, Value = tempLedColorGamutInfo.TargetColorGamnut });
            }
        }
        /// <summary>
        /// 清除参数(亮度调节信息不能清除)
        /// </summary>
        /// <returns></returns>
        public bool ClearParams()
        {
            LedColorGamutInfo = null;
            ColourGamut_ItemSource = InitGolorGamutItemSource();
            // After the list is rebuilt, the item with Key 0 becomes the selection. It is null if
            // no such item exists.
            SelectColourGamut = ColourGamut_ItemSource.FirstOrDefault(x => x.Key == 0);
            // The color temperature goes back to 6500.
            ColorTemptureValue = 6500;
            ColorGamutGridSource = null;
            R_OriginalGamut = new Point();
            G_OriginalGamut = new Point();
            B_OriginalGamut = new Point();
            // Called without arguments, so the white-dot coordinate is reset as well.
            InitHisCollect();
            BrightnessBefore = 0;
            BrightnessAfter = 0;
            PeakBrightness = 0;
            // Clearing this makes SetSwitches and ImportFineGrayInfo do nothing until it is set
            // again.
            imageEngineCollectInfo = null;
            return true;
        }
        /// <summary>
        /// 清空历史收集(亮度调节不清除)
        /// </summary>
        /// <param name="isImportInit">true: 导入时的缓存项</param>
        /// <returns></returns>
        public bool InitHisCollect(bool isImportInit = false)
        {
            IsShowWhitePoint = false;
            // "---" is the placeholder shown for dates and times that are not set.
            IsBrightTime = "---";
            IsColorTempreture2 = false;
            GrayAddDate = "---";
            ColorGamutAddDate = "---";
            // An import keeps the white-dot coordinate and clears the other history fields.
            if (!isImportInit)
            {
                WhiteDotCoordinate = "---";
            }
            return true;
        }

        /// <summary>
        /// Setting this stores the value first and sends it only when SendCommand is set, editing
        /// is off and IsSelect is true. Otherwise the value is kept silently without raising a
        /// notification.
        /// </summary>
        public bool Send18Bit
        {
            get { return send18Bit; }
            set
            {
                send18Bit = value;
                if (SendCommand && !ConstValue.Instance.IsEditing && IsSelect)
                {
                    try
                    {
                        // The wait window is opened before any check. The finally block closes it
                        // on every path, including the early returns.
                        Splasher.Show(typeof(WaitWindow), true, null);
                        Splasher.Status = ModeBase.GetLangStrEx("正在发送...", "Sending");
                        if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList == null || Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count <= 0 || ConstValue.Instance.IsEditing)
                        {
                            // A return inside try still runs finally but leaves the setter before
                            // the RaisePropertyChanged call below.
                            return;
                        }
                        //先读取屏亮度，底亮度，gamma值，小屏总亮，读取手动设置的gamma值
                        var cap = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardCapabilityParamData(Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0], 512);
                        if (cap == null || !cap.Item1)
                        {
                            return;
                        }
                        _backUpData = cap.Item2;

                        // A non-zero result means the switch command failed. The stored state is
                        // then reset to false, but the gamma update below still runs.
                        if (ImageQualityCommon.Instance.ImageQualityCommand.Set18bitSwitc(new byte[]
                        {
                            (byte)(value ? 5 : 0)
                        }) != 0)
                        {
                            send18Bit = false;
                            LogHelper.WriteLog(new MsgInfo()
                            {
                                FileNamePath = PathEnum.GalaLog,
                                Content = $"18bit开关发送失败."
                            });
                        }

                        // Without V2 support only the switch byte is sent.
                        if (Common.Params.ConstFunctionList.Instance.IsSupport18BitV2)
                        {
                            int _bLumAve = 107;
                            float fScrGamma = 2.8f;
                            if (_backUpData != null && _backUpData.Length >= 512)
                            {
                                if (_backUpData[12] < 255)
                                {
                                    _bLumAve = _backUpData[12];
                                }
                                else
                                {
                                    _bLumAve = _backUpData[12] + ((_backUpData[504] << 8) | _backUpData[503]);
                                }
                                fScrGamma = _backUpData[0] / 10.0f;
                            }
                            uint[] pt16b = null;
                            // Byte 412 equal to 5 means the device already reports the switch as
                            // on.
                            bool isSwitchOn = _backUpData[412] == 0x05;
                            uint maxGamma = ((uint)_backUpData[94] << 8 | _backUpData[93]);
                            int grayScale = _backUpData[473] & 0x7F;
                            // When turning on while the device already reports on, only max gamma
                            // gains up to two bits and the gray scale stays the same.
                            if (isSwitchOn && value)
                            {
                                int shift = 16 - grayScale > 2 ? 2 : 16 - grayScale;
                                maxGamma = (((uint)_backUpData[94] << 8 | _backUpData[93])) << shift;
                            }
                            // When turning on from off, the gray scale also rises by up to 2,
                            // capped at 16. Example: 14 gives shift 2, gray scale 16 and max gamma
                            // times 4. Turning off takes neither branch and uses the raw values.
                            if (!isSwitchOn && value)
                            {
                                int shift = 16 - grayScale > 2 ? 2 : 16 - grayScale;
                                grayScale = (grayScale + 2) > 16 ? 16 : (grayScale + 2);
                                maxGamma = (((uint)_backUpData[94] << 8 | _backUpData[93])) << shift;
                            }
                            // The low-gray flag is on when the top bit of byte 473 is clear,
                            // matching the 22bit path.
                            pt16b = ImageQualityEngine.Collection.Helper.Instance.Get16BitGammaTable(
                                    (_backUpData[473] & 0x80) == 0x80 ? false : true,
                                    maxGamma,
                                    grayScale,
                                    (float)fScrGamma, _bLumAve
                                    );
                            if (pt16b?.Length > 0)
                            {
                                // Each entry is stored as two little-endian bytes, and the upper
                                // 16 bits are dropped.
                                byte[] table16Bit = new byte[pt16b.Length * 2];
                                for (int i = 0; i < pt16b.Length; i++)
                                {
                                    table16Bit[i * 2] = (byte)(pt16b[i]);
                                    table16Bit[i * 2 + 1] = (byte)(pt16b[i] >> 8);
                                }
                                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayDepth((byte)grayScale, null, false);
                                ImageQualityCommon.Instance.ImageQualityCommand.Set16BitGammaTable(Tuple.Create(table16Bit, table16Bit, table16Bit), LEDColorType.Rediom, null, false);

                                //更新内存中gamma
                                var gammaInfo = new GammaInfo() { Value = (float)fScrGamma, GammaTable = pt16b };
                                // The same GammaInfo instance is assigned to R, G and B, so the
                                // three channels share one object afterwards.
                                if (gammaInfo != null && CommonConstValue.Instance.ReceiverCardInstance?.VarData?.DisplayParam?.Gamma?.RGammaInfo != null)
                                {
                                    CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.RGammaInfo
                                    = CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.GGammaInfo
                                    = CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.BGammaInfo = gammaInfo;
                                    CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.RGammaInfo.Value
                                    = CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.GGammaInfo.Value
                                    = CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.BGammaInfo.Value = gammaInfo.Value;
                                }
                            }
                            else
                            {
                                LogHelper.WriteLog(new MsgInfo
                                {
                                    Content = "Send18Bit >> 设置18Bit+时，获取的Gamma值为null",
                                    FileNamePath = PathEnum.GalaLog,
                                    ErrLevel = ErrLevel.Error
                                });
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception resets the stored state to false and is logged, and the
                        // wait window still closes.
                        send18Bit = false;
                        LogHelper.WriteLog(new MsgInfo()
                        {
                            FileNamePath = PathEnum.GalaLog,
                            Content = $"18bit开关发送异常: {e.Message}"
                        });
                    }
                    finally
                    {
                        Splasher.Close();
                    }
                    // This is raised after the send so bindings pick up a value reset by a failed
                    // send.
                    RaisePropertyChanged(() => Send18Bit);
                }
            }
        }


        public bool IsEnableXbitAndGray
        {
            get => isEnableXbitAndGray;
            set
            {
                isEnableXbitAndGray = value;
                RaisePropertyChanged(() => IsEnableXbitAndGray);
            }
        }

        /// <summary>
        /// 色温发送加速
        /// </summary>
        public bool IsColourTemperatureSpeedUp
        {
            get { return _isColourTemperatureSpeedUp; }
            set
            {
                _isColourTemperatureSpeedUp = value;
                RaisePropertyChanged(() => IsColourTemperatureSpeedUp);
            }
        }
        /// <summary>
        /// Messenger registrations are removed on every call. The disposedValue guard makes sure
        /// the language and ON_OFF_State handlers are detached only once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            //去掉注册
            Messenger.Default.Unregister(this);
            if (!disposedValue)
            {
                ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
                ON_OFF_State.Instance.PropertyChanged -= OnOffStateChanged;
                disposedValue = true;
            }
        }

        /// <summary>
        /// The finalizer passes disposing: false, which still runs the same unregistration steps.
        /// </summary>
        ~ImageQualityRight_VM()
        {
            Dispose(disposing: false);
        }

        public ObservableCollection<int> BitWideItemSource
        {
            get { return bitWideItemSource; }
            set
            {
                bitWideItemSource = value;
                RaisePropertyChanged(() => BitWideItemSource);
            }
        }

        /// <summary>
        /// This value becomes the high nibble of the link-mode byte in Send22BBitStatus when
        /// new-22bit support is on.
        /// </summary>
        public int SelectBitWide
        {
            get { return selectBitWide; }
            set
            {
                selectBitWide = value;
                RaisePropertyChanged(() => SelectBitWide);
            }
        }


        /// <summary>
        /// The setter raises no change notification, so bindings see a replaced list only after
        /// something else refreshes them.
        /// </summary>
        public ObservableCollection<string> BitDepthItemSource
        {
            get { return bitDepthItemSource; }
            set
            {
                bitDepthItemSource = value;
            }
        }

        /// <summary>
        /// Items must be a number followed by "bit": "20bit" sets SelectBitDepth to 20. Any other
        /// text makes int.Parse throw. Both properties are notified.
        /// </summary>
        public string SelectBitDepthItem
        {
            get { return selectBitDepthItem; }
            set
            {
                selectBitDepthItem = value;
                selectBitDepth = int.Parse(selectBitDepthItem.Replace("bit", ""));
                RaisePropertyChanged(() => SelectBitDepthItem);
                RaisePropertyChanged(() => SelectBitDepth);

            }
        }

        /// <summary>
        /// The item text is matched by its leading digits, so 20 picks the first item that begins
        /// with "20". It is null when nothing matches.
        /// </summary>
        public int SelectBitDepth
        {
            get { return selectBitDepth; }
            set
            {
                selectBitDepth = value;
                selectBitDepthItem = BitDepthItemSource.FirstOrDefault(f => f.StartsWith($"{value}"));

                RaisePropertyChanged(() => SelectBitDepth);
                RaisePropertyChanged(() => SelectBitDepthItem);
            }
        }

        /// <summary>
        /// Like BitDepthItemSource and GrayLevelItemSource, this setter raises no change
        /// notification.
        /// </summary>
        public bool IsCheckStartGrayLevel
        {
            get { return isCheckStartGrayLevel; }
            set
            {
                isCheckStartGrayLevel = value;
            }
        }

        public ObservableCollection<int> GrayLevelItemSource
        {
            get { return grayLevelItemSource; }
            set
            {
                grayLevelItemSource = value;
            }
        }

        /// <summary>
        /// The per-channel gray level selections R, G and B each notify only themselves.
        /// </summary>
        public int SelectGrayLevelR
        {
            get { return selectGrayLevelR; }
            set
            {
                selectGrayLevelR = value;
                RaisePropertyChanged(() => SelectGrayLevelR);
            }
        }

        public int SelectGrayLevelG
        {
            get { return selectGrayLevelG; }
            set
            {
                selectGrayLevelG = value;
                RaisePropertyChanged(() => SelectGrayLevelG);
            }
        }

        public int SelectGrayLevelB
        {
            get { return selectGrayLevelB; }
            set
            {
                selectGrayLevelB = value;
                RaisePropertyChanged(() => SelectGrayLevelB);
            }
        }

        /// <summary>
        /// This is always true with new-22bit support. Otherwise it is true only when the card's
        /// ini function list has an enabled entry for that register string at bit 7, compared
        /// case-insensitively on the entry side.
        /// </summary>
        public bool EffectiveDebugVisible
        {
            get
            {
                return Common.Params.ConstFunctionList.Instance.IsSupportNew22bit ? true : CommonConstValue.Instance.ReceiverCardInstance?.Program?.IniInfo?.functions?.FirstOrDefault(f => f.Byte?.ToLower() == "0x0200022d" && f.Bit == 7 && f.Enable) != null;
            }
        }

        /// <summary>
        /// 更新22bit、灰度矫正开关信息
        /// </summary>
        /// <param name="switch22bit">22bit开关</param>
        /// <param name="switchFineGray">细灰校正开关</param>
        public void SetSwitches(bool switch22bit, bool switchFineGray)
        {
            // The flags are stored only in the collected config and nothing is sent. Without a
            // config the call does nothing.
            if (imageEngineCollectInfo?.ImageQualityConfig == null)
            {
                return;
            }
            imageEngineCollectInfo.ImageQualityConfig.IsO22bit = switch22bit;
            imageEngineCollectInfo.ImageQualityConfig.IsOGrayscale = switchFineGray;
        }

        /// <summary>
        /// The fine gray info replaces the collected one. It is ignored while no collection exists,
        /// for example after ClearParams.
        /// </summary>
        public void ImportFineGrayInfo(LEDFineGrayInfo lEDFineGray)
        {
            if (imageEngineCollectInfo == null)
            {
                return;
            }
            imageEngineCollectInfo.FineGrayInfo = lEDFineGray;
        }
    }
}
