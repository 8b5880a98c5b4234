/*
 * Prepares the right-hand image-quality view model for a collect model. It reads the receiver
 * card's capability and its stored collect info to set the grey-extension range, the 24-bit
 * controls and the X-bit enable state. It also fills the colour-gamut rows and chart points, and
 * handles manual edits to a gamut row, recomputing the white row from red, green and blue.
 * InitParams resets the panel: it replaces the card's entry for the model with an empty collect
 * info, rebuilds the gamut presets, clears brightness and colour state, and finally calls
 * JudgeIs24BitData(null). The state they share is CommonConstValue.Instance.ReceiverCardInstance
 * with its ChipListImageQuality map keyed by collect model, the model selected in
 * ImageQualityLeft_VM, and ON_OFF_State.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Collections.ObjectModel;
using LiveCharts;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using ChipCommon;
using ProtocalLibComomon;
using ThirdGenProtocolLib;
using ImageQuality;
using Common;
using Common.Controls;
using Common.Log;
using Commom.Helper;
using Common.ImageQuality;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Helper;
using Common.Params;
using Common.Public;
using Common.Public.Models;
using LangStrResource;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Common;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using Singleton;

namespace ImageQualityEngine.MVVM
{
    public partial class ImageQualityRight_VM
	{
        /// <summary>
        /// 判断是不是24Bit数据
        /// </summary>
        /// <returns></returns>
        public bool JudgeIs24BitData(CollectModel collectModel = null)
        {
            // ChipGrayDepth is refreshed from the card's capability only when a card is connected;
            // otherwise it keeps its previous value, which later decides whether the chip-depth
            // override runs.
            if (CommonConstValue.Instance.ReceiverCardInstance != null)
            {
                ChipGrayDepth = (int)CommonConstValue.Instance.ReceiverCardInstance.ConstData.CapabilityParam.GrayDepth;
            }

            // The extension-bit controls follow the FineGrayScale3 function flag alone,
            // independent of the link checks that come after.
            if (ConstFunctionList.Instance.FineGrayScale3 == false)
            {
                this.ExtendBitVisibility = Visibility.Collapsed;
            }
            else
            {
                this.ExtendBitVisibility = Visibility.Visible;
            }

            // The speed-up option is shown only when the helper, given no collect info, reports no
            // 24-bit link; this is set before, and apart from, the card lookup below.
            IsCollectionSpeedUpVisibility = !Common.ImageQuality.Helper.ImageEngineHelper.Is24bitLink(null) ? Visibility.Visible : Visibility.Collapsed;
            // If the card has no stored image-quality entries, fixed defaults are used: 6 as the
            // maximum extension and 2 as the current one. The null-conditional yields null when
            // there is no card or no list, so those take the else branch, not this one.
            if (CommonConstValue.Instance.ReceiverCardInstance?.ChipListImageQuality?.Count == 0)
            {
                this.MaxExtendGray = 6;
                this.ExtendGray = 2;
                // With no stored entries, 24-bit support is hidden and the X-bit and grey items
                // are left enabled, without the program-match check that RefreshXbitEnable would
                // make.
                this.ConstFunction24Bit = false;
                IsSupport24Bit = Visibility.Collapsed;
                IsEnableXbitAndGray = true;
                return false;
            }
            else
            {
                // This starting value is replaced in both branches below, so the empty new
                // instance never reaches the later checks.
                ImageEngineCollectInfo info = this.imageEngineCollectInfo ?? new ImageEngineCollectInfo();
                // The card is read again only when the given model is the one selected in the left
                // panel, matched by name and refresh rate. InitParams passes null, so it takes the
                // else branch and reads the card only when this view model has no collect info
                // yet.
                if (CommonConstValue.Instance.ReceiverCardInstance != null && collectModel != null && collectModel.ModeName == ImageQualityLeft_VM.SelectCollectModel.ModeName && collectModel.CollectHz == ImageQualityLeft_VM.SelectCollectModel.CollectHz)
                {
                    info = GetImageCodecInfoFromCard();//只关联画质model 不管是不是激活
                }
                else
                {
                    info = imageEngineCollectInfo;
                    if (imageEngineCollectInfo == null)
                    {
                        info = GetImageCodecInfoFromCard();
                    }
                }

                // A link value above 1, taken as an int, counts as a 24-bit link here and drives
                // IsSupport24Bit. ConstFunction24Bit below comes from the helper instead, so the
                // two are set separately.
                bool is24BitLink = info != null && info.FineGrayInfo != null && (int)info.FineGrayInfo.CollectLink > 1;
                IsSupport24Bit = is24BitLink ? Visibility.Visible : Visibility.Collapsed;

                if (info == null || info.FineGrayInfo == null)
                {
                    this.MaxExtendGray = 6;
                    this.ExtendGray = 2;
                }
                else
                {
                    // When any GammaBitMax entry is positive, the range is the largest entry minus
                    // the collect grey depth: for example 22 and 16 give 6. Otherwise it is twice
                    // the link value, so a link of 2 gives 4.
                    this.MaxExtendGray = info.FineGrayInfo.GammaBitMax.Max() > 0 ? info.FineGrayInfo.GammaBitMax.Max() - info.FineGrayInfo.CollectGrayDepth : (int)info.FineGrayInfo.CollectLink * 2;
                    // If the current ExtendGray is above the new maximum it is clamped to it, so a
                    // maximum of 4 with a current 6 gives 4. Otherwise the card's stored
                    // GrayExtendBit is taken as is.
                    ExtendGray = (MaxExtendGray < ExtendGray) ? MaxExtendGray : info.GrayExtendBit;//uee管控范围,防止超出MaxExtendGray后回出问题
                }

                ConstFunction24Bit = ImageEngineHelper.Is24bitLink(info);
                // This runs after the clamp above. For a link that is not 24-bit and a known chip
                // depth, the depth alone sets ExtendGray: a depth of 16 gives 18 - 16 = 2.
                if (!is24BitLink && ChipGrayDepth != 0)
                {
                    ExtendGray = 18 - ChipGrayDepth;
                }

                // RefreshXbitEnable may turn the X-bit and grey items off. Without fine-grey info
                // they are simply enabled, and the tip text keeps its previous value.
                if (info != null && info.FineGrayInfo != null)
                {
                    RefreshXbitEnable(info.FineGrayInfo.CollectLink);
                    // The tip is built after every ExtendGray adjustment, so it shows the final
                    // value, including the chip-depth override.
                    ExtendGrayTip = string.Format(ModeBase.GetLangStrEx(@"当前画质引擎链路为 {0}bit，灰度提升级数：{1}(画质引擎)", @"ImageQuality_ImageExtendGrayTip"), info.FineGrayInfo.CollectLink.GetIntImageLinkBit(), ExtendGray);
                }
                else
                {
                    IsEnableXbitAndGray = true;
                }

                // Both branches return false; callers get the outcome through the properties set
                // above.
                return false;
            }
        }
        /// <summary>
        /// Enables the X-bit and grey-extension items only when two checks pass. First, the
        /// program's image link must be compatible with the given engine link. Second, if any
        /// equipment is selected, the program must match the device's function list. A program link
        /// below 1 disables the items at once, before either check. With no equipment selected,
        /// only the first check counts.
        /// </summary>
        public void RefreshXbitEnable(ImageLink imageLink)
        {
            var intImageLink = FunctionHelper.GetIntImageLink();
            if (intImageLink < 1)
            {
                IsEnableXbitAndGray = false;
                return;
            }
            var programMatchImageEngine = Nova.PDLayer.Plugins.ChipCommon.Helper.ImageQualityHelper.IsImageLinkCompatible(
           imageLink, intImageLink);
            var programMatch = true;
            //验证设备能力和16拉长程序是否匹配，如果不匹配，则灰度拉长的两个项都不能开
            if (SelectedEquipmentManager.Instance.SelectedEquipmentList != null &&
                    SelectedEquipmentManager.Instance.SelectedEquipmentList.Any())
            {
                // The function list is read from the scan board, so this read happens only when
                // equipment is selected.
                var funTuple = ScanBoardAccessor.SendScanBoardParameters.Instance.ParamRead.ReadFunctionList();
                programMatch = Nova.PDLayer.Plugins.ChipCommon.Helper.ImageQualityHelper.CheckProgramMatchDevice(intImageLink,
                      funTuple, out int programSubItemLink);
            }

            if (!programMatchImageEngine || !programMatch)
            {
                this.IsEnableXbitAndGray = false;
            }
            else
            {
                IsEnableXbitAndGray = true;
            }
        }

        /// <summary>
        /// This returns the collect info the card stores for the model selected in the left panel,
        /// matched by mode name and refresh rate: null when there is no card or no entry matches,
        /// and this view model's own collect info when the card keeps no image-quality list.
        /// </summary>
        private ImageEngineCollectInfo GetImageCodecInfoFromCard()
        {
            // The result stays null both when there is no card and when no stored entry matches.
            ImageEngineCollectInfo imageEngineCollectInfo = null;
            if (CommonConstValue.Instance.ReceiverCardInstance == null)
            {
                return imageEngineCollectInfo;
            }
            // A card without an image-quality list is the stand-alone program's: its data is this
            // view model's own, as ImageEngineHelper reads a missing list.
            if (CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality == null)
            {
                return this.imageEngineCollectInfo;
            }

            foreach (var one in CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality)
            {
                CollectModel cm = null;
                // Keys may be stored as a JSON string or as an object. Objects are serialized and
                // parsed back, so both forms become a CollectModel that is compared only by
                // ModeName and CollectHz.
                if (one.Key is string)
                {
                    cm = JsonHelper.FromJson<CollectModel>(one.Key.ToString());
                }
                else
                {
                    cm = JsonHelper.FromJson<CollectModel>(JsonConvert.SerializeObject(one.Key));
                }

                // The first entry matching both name and rate wins, and later entries with the
                // same pair are not looked at.
                if (cm.ModeName == this.ImageQualityLeft_VM.SelectCollectModel?.ModeName &&
                    cm.CollectHz == this.ImageQualityLeft_VM.SelectCollectModel?.CollectHz)
                {
                    // The as-cast gives null when the stored value is of another type, and the
                    // loop still stops here, so such a match yields null.
                    imageEngineCollectInfo = (one.Value as ImageEngineCollectInfo);
                    break;
                }
            }

            return imageEngineCollectInfo;
        }

        #region AMOLED、SAMOLED屏从21.三色色坐标开始

        /// <summary>
        /// Copies the red, green, blue and white points of lEDColorGamutInfo into four grid rows,
        /// in that order, and into the target, original and white-point chart positions. Any
        /// exception, including a missing lEDColorGamutInfo, is logged. Properties assigned before
        /// the failing line keep their new values.
        /// </summary>
        public void InitLEDColorGamut()
        {
            try
            {
                List<ColorGamutGrid> lstColorGamutGrid = new List<ColorGamutGrid>();
                {
                    //red
                    ColorGamutGrid colorGamutGridRed = new ColorGamutGrid();
                    colorGamutGridRed.ColorName = ModeBase.GetLangStrEx("红", "img_Red");
                    colorGamutGridRed.Lum = lEDColorGamutInfo.LEDColorGamnut.RedPoint.Lum;
                    colorGamutGridRed.Cx = lEDColorGamutInfo.LEDColorGamnut.RedPoint.X;
                    colorGamutGridRed.Cy = lEDColorGamutInfo.LEDColorGamnut.RedPoint.Y;

                    //green
                    ColorGamutGrid colorGamutGridGreen = new ColorGamutGrid() { ColorName = ModeBase.GetLangStrEx("绿", "img_Green") };
                    colorGamutGridGreen.Lum = lEDColorGamutInfo.LEDColorGamnut.GreenPoint.Lum;
                    colorGamutGridGreen.Cx = lEDColorGamutInfo.LEDColorGamnut.GreenPoint.X;
                    colorGamutGridGreen.Cy = lEDColorGamutInfo.LEDColorGamnut.GreenPoint.Y;

                    //blue
                    ColorGamutGrid colorGamutGridBlue = new ColorGamutGrid() { ColorName = ModeBase.GetLangStrEx("蓝", "img_Blue") };
                    colorGamutGridBlue.Lum = lEDColorGamutInfo.LEDColorGamnut.BluePoint.Lum;
                    colorGamutGridBlue.Cx = lEDColorGamutInfo.LEDColorGamnut.BluePoint.X;
                    colorGamutGridBlue.Cy = lEDColorGamutInfo.LEDColorGamnut.BluePoint.Y;

                    //white
                    ColorGamutGrid colorGamutGridWhite = new ColorGamutGrid() { ColorName = ModeBase.GetLangStrEx("白", "img_White") };
                    colorGamutGridWhite.Lum = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Lum;
                    colorGamutGridWhite.Cx = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.X;
                    colorGamutGridWhite.Cy = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Y;


                    lstColorGamutGrid.Add(colorGamutGridRed);
                    lstColorGamutGrid.Add(colorGamutGridGreen);
                    lstColorGamutGrid.Add(colorGamutGridBlue);
                    lstColorGamutGrid.Add(colorGamutGridWhite);
                    ColorGamutGridSource = lstColorGamutGrid;

                    // Chart points are the chromaticity coordinates multiplied by 400 on both
                    // axes: a red point at x 0.64, y 0.33 lands at (256, 132).
                    R_TargetGamut = new Point(lEDColorGamutInfo.LEDColorGamnut.RedPoint.X * 400,
                        lEDColorGamutInfo.LEDColorGamnut.RedPoint.Y * 400);
                    G_TargetGamut = new Point(lEDColorGamutInfo.LEDColorGamnut.GreenPoint.X * 400,
                        lEDColorGamutInfo.LEDColorGamnut.GreenPoint.Y * 400);
                    B_TargetGamut = new Point(lEDColorGamutInfo.LEDColorGamnut.BluePoint.X * 400,
                        lEDColorGamutInfo.LEDColorGamnut.BluePoint.Y * 400);

                    WhiteDotCoordinatePoint = new Point(
                        lEDColorGamutInfo.LEDColorGamnut.WhitePoint.X * 400,
                        lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Y * 400); //白点坐标
                    // The white point label shows x and y with four decimals each, on separate
                    // lines.
                    WhiteDotCoordinate = $"x：{lEDColorGamutInfo.LEDColorGamnut.WhitePoint.X:N4}\r\ny：{lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Y:N4}"; //白点坐标

                    //显示白点
                    IsShowWhitePoint = false;
                    // Going through false before true gives the setter a real change of value,
                    // even when the property already held true.
                    IsShowWhitePoint = true;
                    // The original-gamut points come from the same source values as the target
                    // points above, so right after this method both sets coincide.
                    R_OriginalGamut = new Point(lEDColorGamutInfo.LEDColorGamnut.RedPoint.X * 400, lEDColorGamutInfo.LEDColorGamnut.RedPoint.Y * 400);
                    G_OriginalGamut = new Point(lEDColorGamutInfo.LEDColorGamnut.GreenPoint.X * 400,
                        lEDColorGamutInfo.LEDColorGamnut.GreenPoint.Y * 400);
                    B_OriginalGamut = new Point(lEDColorGamutInfo.LEDColorGamnut.BluePoint.X * 400,
                        lEDColorGamutInfo.LEDColorGamnut.BluePoint.Y * 400);
                    // The original gamut is flagged for display only when both red coordinates are
                    // non-zero; otherwise OriginalGamutIsSHow keeps whatever value it had.
                    if (R_OriginalGamut.X != 0 && R_OriginalGamut.Y != 0)
                    {
                        OriginalGamutIsSHow = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = "InitLEDColorGamut error：" + ex.ToString()
                });
            }
        }
        #endregion

        /// <summary>
        /// 版厂客户白点默认值变化后，红绿蓝白可以通过白点冷校正算法逆推出无色阶达标时应该设置的红绿蓝坐标。
        /// </summary>
        /// <param name="colorGamutGrid"></param>
        private void ManualLEDColorGamutReturn(ColorGamutGrid colorGamutGrid)
        {
            // Handles an edit to one gamut row. It first tints the row's coordinates by a validity
            // check, then stores the row into O_DefaultColorGamut, checks the white luminance, and
            // for red, green or blue recomputes the white row. Rows are told apart only by
            // comparing ColorName with the localized red, green, blue and white strings, so a row
            // with any other name is neither tinted nor stored.
            try
            {
                bool isAccord = false;
                LEDColorType ledColorType = default(LEDColorType);
                // JudgePointValid reports through isAccord whether the x, y pair passes its
                // boundary test.
                BoundaryHelper.Instance.JudgePointValid(new System.Drawing.PointF((float)colorGamutGrid.Cx, (float)colorGamutGrid.Cy),
                  out isAccord, out ledColorType); //根据cx, cy判断颜色点是否合理
                if (!isAccord)
                {
                    //开启逆推后，修改红绿蓝的坐标，红绿蓝字体修改为黄色  服务器拉回来的值不达标，也修改为黄色
                    if (colorGamutGrid.ColorName == ModeBase.GetLangStrEx("红", "img_Red"))
                    {
                        // Each coordinate is compared with O_DefaultColorGamut before that point
                        // is overwritten further down, so yellow marks a value that differs from
                        // the one stored before this edit. The white row is never tinted in this
                        // branch.
                        if (colorGamutGrid.Cx != O_DefaultColorGamut.RedPoint.X)
                        {
                            colorGamutGrid.CxForeColor = yellowBrush;
                        }

                        if (colorGamutGrid.Cy != O_DefaultColorGamut.RedPoint.Y)
                        {
                            colorGamutGrid.CyForeColor = yellowBrush;
                        }
                    }
                    else if (colorGamutGrid.ColorName == ModeBase.GetLangStrEx("绿", "img_Green"))
                    {
                        if (colorGamutGrid.Cx != O_DefaultColorGamut.GreenPoint.X)
                        {
                            colorGamutGrid.CxForeColor = yellowBrush;
                        }

                        if (colorGamutGrid.Cy != O_DefaultColorGamut.GreenPoint.Y)
                        {
                            colorGamutGrid.CyForeColor = yellowBrush;
                        }
                    }
                    else if (colorGamutGrid.ColorName == ModeBase.GetLangStrEx("蓝", "img_Blue"))
                    {
                        if (colorGamutGrid.Cx != O_DefaultColorGamut.BluePoint.X)
                        {
                            colorGamutGrid.CxForeColor = yellowBrush;
                        }

                        if (colorGamutGrid.Cy != O_DefaultColorGamut.BluePoint.Y)
                        {
                            colorGamutGrid.CyForeColor = yellowBrush;
                        }
                    }
                }
                else //不需要逆推时，红绿蓝坐标颜色恢复
                {
                    // A valid point resets both coordinate colours of a red, green or blue row to
                    // black; the white row keeps its colours.
                    if (colorGamutGrid.ColorName != ModeBase.GetLangStrEx("白", "img_White"))
                    {
                        colorGamutGrid.CxForeColor = Brushes.Black;
                        colorGamutGrid.CyForeColor = Brushes.Black;
                    }
                }

                // The edited row replaces the matching point in O_DefaultColorGamut with a new
                // OneColorPoint, whether or not it passed the check.
                if (colorGamutGrid.ColorName == ModeBase.GetLangStrEx("红", "img_Red"))
                {
                    O_DefaultColorGamut.RedPoint = new OneColorPoint()
                    {
                        X = colorGamutGrid.Cx,
                        Y = colorGamutGrid.Cy,
                        Lum = colorGamutGrid.Lum
                    };
                }
                else if (colorGamutGrid.ColorName == ModeBase.GetLangStrEx("绿", "img_Green"))
                {
                    O_DefaultColorGamut.GreenPoint = new OneColorPoint()
                    {
                        X = colorGamutGrid.Cx,
                        Y = colorGamutGrid.Cy,
                        Lum = colorGamutGrid.Lum
                    };
                }
                else if (colorGamutGrid.ColorName == ModeBase.GetLangStrEx("蓝", "img_Blue"))
                {
                    O_DefaultColorGamut.BluePoint = new OneColorPoint()
                    {
                        X = colorGamutGrid.Cx,
                        Y = colorGamutGrid.Cy,
                        Lum = colorGamutGrid.Lum
                    };
                }
                else if (colorGamutGrid.ColorName == ModeBase.GetLangStrEx("白", "img_White"))
                {
                    O_DefaultColorGamut.WhitePoint = new OneColorPoint()
                    {
                        X = colorGamutGrid.Cx,
                        Y = colorGamutGrid.Cy,
                        Lum = colorGamutGrid.Lum
                    };
                }

                if (ColorGamutGridSource_Manual != null && ColorGamutGridSource_Manual.Count == 4)
                {
                    // White luminance is shown in black when the red, green and blue luminances,
                    // summed and rounded to four decimals, reach at least the white value. For
                    // example, 300 + 600 + 100 = 1000 against a white of 1050 turns it yellow. The
                    // check runs only when the manual list holds exactly four rows.
                    if (Math.Round(ColorGamutGridSource_Manual[0].Lum + ColorGamutGridSource_Manual[1].Lum +
                                   ColorGamutGridSource_Manual[2].Lum, 4) >= ColorGamutGridSource_Manual[3].Lum)
                    {
                        ColorGamutGridSource_Manual[3].LumForeColor = Brushes.Black;
                    }
                    else
                        ColorGamutGridSource_Manual[3].LumForeColor = yellowBrush;
                }

                // Only red, green or blue edits recompute the white row. This comes after the
                // luminance check, so the colour chosen above is based on the white luminance
                // before recomputation.
                if (colorGamutGrid.ColorName == ModeBase.GetLangStrEx("红", "img_Red") ||
                    colorGamutGrid.ColorName == ModeBase.GetLangStrEx("绿", "img_Green") ||
                    colorGamutGrid.ColorName == ModeBase.GetLangStrEx("蓝", "img_Blue"))
                {
                    //改变亮度后计算出新的白点
                    GetWhiteColorPoint();
                }
            }
            catch (Exception ex)
            {
                // Errors, including an index failure inside GetWhiteColorPoint, are logged and not
                // rethrown.
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = "ManualLEDColorGamutReturn error：" + ex.ToString()
                });
            }
        }

        /// <summary>
        /// 处理亮度异常情况
        /// </summary>
        private void DealBrightnessError()
        {
            //假如中控初始值为0或者屏幕调节完成亮度为0，则不能开启亮度超调，这种情况直接清空以前保存的最大亮度
            if (BrightnessBefore <= float.Epsilon || BrightnessAfter <= float.Epsilon)
            {
                // When either brightness is at or below float.Epsilon, overdrive is turned off and
                // unchecked, so it cannot be used in this state.
                IsBrightnessOverDiveEnable = false;
                IsBrightnessOverDiveChecked = false;
                // Peak brightness takes the before value if it is usable, else the after value:
                // before 800 and after 0 gives 800, and both 0 gives 0. A before value exactly
                // equal to float.Epsilon passes this test even though it disabled overdrive above.
                if (BrightnessBefore >= float.Epsilon)
                {
                    PeakBrightness = BrightnessBefore;
                }
                else
                {
                    PeakBrightness = BrightnessAfter;
                }
            }
            else
            {
                // Overdrive is only enabled here; its checked state is left as it was.
                IsBrightnessOverDiveEnable = true;
            }
        }

        /// <summary>
        /// 改变亮度后计算出新的白点，调节亮度后，调节白点
        /// </summary>
        private void GetWhiteColorPoint()
        {
            //求出红绿蓝x/y*lum  1-x-y/y*lum白色的LUM  = 色域复审 xyz白平衡算法
            //白：改变红绿蓝亮度后，根据公式计算出来
            double Lum1 = ColorGamutGridSource_Manual[0].Lum;
            // Rows 0, 1 and 2 are read as red, green and blue, and row 3 is written as white, so
            // the manual list needs at least four rows in that order. Fewer rows throw, and the
            // calling method logs that.
            double X1 = ColorGamutGridSource_Manual[0].Cx;
            double Y1 = ColorGamutGridSource_Manual[0].Cy;

            double Lum2 = ColorGamutGridSource_Manual[1].Lum;
            double X2 = ColorGamutGridSource_Manual[1].Cx;
            double Y2 = ColorGamutGridSource_Manual[1].Cy;

            double Lum3 = ColorGamutGridSource_Manual[2].Lum;
            double X3 = ColorGamutGridSource_Manual[2].Cx;
            double Y3 = ColorGamutGridSource_Manual[2].Cy;

            // Each primary goes from chromaticity and luminance to tristimulus values: X = x / y *
            // L, Y = L, Z = (1 - x - y) / y * L. Red at x 0.64, y 0.33, L 33 gives X 64, Y 33, Z
            // 3. A y of zero gives an infinite or NaN value rather than an exception.
            double R_X = X1 / Y1 * Lum1;
            double R_Y = Lum1;
            double R_Z = (1 - X1 - Y1) / Y1 * Lum1;

            double G_X = X2 / Y2 * Lum2;
            double G_Y = Lum2;
            double G_Z = (1 - X2 - Y2) / Y2 * Lum2;

            double B_X = X3 / Y3 * Lum3;
            double B_Y = Lum3;
            double B_Z = (1 - X3 - Y3) / Y3 * Lum3;

            // Adding green at x 0.3, y 0.6, L 60 (30, 60, 10) and blue at x 0.15, y 0.06, L 6 (15,
            // 6, 79) to that red gives a white of X 109, Y 99, Z 92.
            double W_X = R_X + G_X + B_X;
            double W_Y = R_Y + G_Y + B_Y;
            double W_Z = R_Z + B_Z + G_Z;

            // Dividing by the total of 300 gives white x 0.3633 and y 0.33; the white luminance is
            // the summed Y, 99.
            double WhiteX = W_X / (W_X + W_Y + W_Z);
            double WhiteY = W_Y / (W_X + W_Y + W_Z);
            double WhiteLum = W_Y;

            //此求出来的白点是更改亮度直接求出来的白点，理论上是白点。没有基于校正后的红绿蓝的亮度重新更改求出
            ColorGamutGridSource_Manual[3].Lum = Math.Round(WhiteLum, 4);
            // All three white values are rounded to four decimals before they are stored in the
            // row.
            ColorGamutGridSource_Manual[3].Cx = Math.Round(WhiteX, 4);
            ColorGamutGridSource_Manual[3].Cy = Math.Round(WhiteY, 4);
        }

        #region 初始化

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="temp"></param>
        /// <param name="extendItemSource"></param>
        public virtual void InitParams(CollectModel temp, ObservableCollection<KeyAndValue> extendItemSource = null)
        {
            // Chart series are emptied in place, and a null series is skipped.
            PhaseChartValues?.Clear();
            PhaseChartValuesBlue?.Clear();
            PhaseChartValuesGreen?.Clear();
            // This replaces any stored collect info for this model with an empty one. It is
            // skipped when no receiver card is connected.
            CommonConstValue.Instance.ReceiverCardInstance?.ChipListImageQuality?[temp] = new ImageEngineCollectInfo();
            // A fresh preset list with keys 0 to 9 is built on each call. It replaces the previous
            // list along with any extra entries it held.
            ColourGamut_ItemSource = InitGolorGamutItemSource();
            if (extendItemSource != null && ColourGamut_ItemSource.Count < extendItemSource.Count)
            {
                // When the caller's list is longer, its entries from index 10 onward are appended,
                // so its first ten entries are taken to line up with the presets built here. In
                // this branch SelectColourGamut is not reset to key 0, so without a match below it
                // keeps its earlier value.
                for (int i = 10; i < extendItemSource.Count; i++)
                {
                    ColourGamut_ItemSource.Add(extendItemSource[i]);
                }
            }
            else
            {
                SelectColourGamut = ColourGamut_ItemSource.FirstOrDefault(x => x.Key == 0);
            }

            // A preset whose key equals ON_OFF_State's colour index overrides the selection. The
            // loop walks a snapshot copy of the collection.
            foreach (var item in ColourGamut_ItemSource.ToList())
            {
                if (item.Key == ON_OFF_State.Instance.ColorIndex)
                {
                    SelectColourGamut = item;
                    break;
                }
            }

            BrightnessBur = false;

            // BrightnessBefore is cleared first because the BrightnessAfter setter clamps to it;
            // in the other order, BrightnessAfter would be clamped against the old before value.
            BrightnessBefore = 0;
            BrightnessAfter = 0;
            IsEnbleEdit = false;
            IsManualSelect = false;
            IsAdvanceSelect = false;
            IsAutoSelect = true;
            IsColourTemperatureSpeedUp = true;
            LedColorGamutInfo = null;
            ColorGamutGridSource = null;
            ColorCoverage = string.Empty;
            ColorUtilizationRate = string.Empty;
            WhiteDotCoordinate = string.Empty;
            WhiteDotCoordinatePoint = new System.Windows.Point(0, 0);
            WhiteLum = 0;
            WhiteLumStr = "0 nit";
            ColorGamutAddDate = string.Empty;
             
            if (!ON_OFF_State.Instance.IsXbitEN)
                ON_OFF_State.Instance.IsXbitEN = false;

            if (!ON_OFF_State.Instance.IsGrayCoefficientEN)
                ON_OFF_State.Instance.IsGrayCoefficientEN = false;

            Max_Brightness = 0;
            PeakBrightness = 0;
            IsOpenDyEngine = false;

            StrengLevel = 8;
            // The low-grey option is shown only in the cabinet tool for a card whose module driver
            // chip type equals 245. A missing card or missing construction info counts as no
            // match. Either way the option starts unselected.
            if (CommonConstValue.Instance.ReceiverCardInstance?.ConstData?.CabinetConstructionInfo?.ModuleDriverChipType ==
                    245 && Common.Params.ConstValue.Instance.IsCabinetTool)
            {
                IsLowGrayMGVisibility = Visibility.Visible;
                IsLowGrayMGSelect = false;

                // Without fine-grey info the option is also disabled, unless grey level is
                // selected. In every other case IsLowGrayMGEnable keeps its previous value.
                if (this.imageEngineCollectInfo == null || this.imageEngineCollectInfo.FineGrayInfo == null)
                {
                    if (IsGrayLevelSelect == false)
                        IsLowGrayMGEnable = false;
                }
            }
            else
            {
                IsLowGrayMGVisibility = Visibility.Collapsed;
                IsLowGrayMGSelect = false;
            }

            // PAM visibility uses the same two conditions as the low-grey option.
            IsPAMVisibility = Common.Params.ConstValue.Instance.IsCabinetTool && CommonConstValue.Instance.ReceiverCardInstance?.ConstData?.CabinetConstructionInfo?.ModuleDriverChipType ==
                    245 ? Visibility.Visible : Visibility.Collapsed;

            // This is called last, after the card entry for temp was replaced with an empty one
            // above. With a null model it uses this view model's own collect info, and reads the
            // card only when that is null.
            JudgeIs24BitData(null);
        }

        /// <summary>
        /// Returns a new collection on every call, so callers may add entries without changing
        /// other lists. Key 0 carries no Value and is labelled as the original gamut. Keys 1 to 9
        /// each carry a named gamut with red, green, blue and white points, and each display name
        /// ends in 0.00%.
        /// </summary>
        internal static ObservableCollection<KeyAndValue> InitGolorGamutItemSource()
        {
            ObservableCollection<KeyAndValue> colorGamutSource =
                new ObservableCollection<KeyAndValue>()
                {
                    new KeyAndValue()
                    {
                        Key = 0,
                        DispalyName = ModeBase.GetLangStrEx("原始色域", "img_OriginGamut"),
                    },
                    new KeyAndValue()
                    {
                        Key = 1, Value = new ColorGamut()
                        {
                            RedPoint = new OneColorPoint()
                            {
                                Lum = 692.57184699356,
                                X = 0.64,
                                Y = 0.33
                            },
                            GreenPoint = new OneColorPoint()
                            {
                                Lum = 2194.314185390092,
                                X = 0.3,
                                Y = 0.6
                            },
                            BluePoint = new OneColorPoint()
                            {
                                Lum = 233.1139676163,
                                X = 0.15,
                                Y = 0.06
                            },
                            WhitePoint = new OneColorPoint()
                            {
                                Lum = 3120,
                                X = 0.3127,
                                Y = 0.329
                            },
                            Name = "Rec.709"
                        },
                        DispalyName = "Rec.709(0.00%)"
                    },
                    new KeyAndValue()
                    {
                        Key = 2, Value = new ColorGamut()
                        {
                            RedPoint = new OneColorPoint()
                            {
                                Lum = 900,
                                X = 0.708,
                                Y = 0.292
                            },
                            GreenPoint = new OneColorPoint()
                            {
                                Lum = 1900,
                                X = 0.170,
                                Y = 0.797
                            },
                            BluePoint = new OneColorPoint()
                            {
                                Lum = 320,
                                X = 0.131,
                                Y = 0.046
                            },
                            WhitePoint = new OneColorPoint()
                            {
                                Lum = 3120,
                                X = 0.3127,
                                Y = 0.329
                            },
                            Name = "Rec.2020"
                        },
                        DispalyName = "Rec.2020(0.00%)"
                    },
                    new KeyAndValue()
                    {
                        Key = 3, Value = new ColorGamut()
                        {
                            RedPoint = new OneColorPoint()
                            {
                                Lum = 900,
                                X = 0.63,
                                Y = 0.34,
                            },
                            GreenPoint = new OneColorPoint()
                            {
                                Lum = 1900,
                                X = 0.31,
                                Y = 0.595
                            },
                            BluePoint = new OneColorPoint()
                            {
                                Lum = 320,
                                X = 0.155,
                                Y = 0.07
                            },
                            WhitePoint = new OneColorPoint()
                            {
                                Lum = 3120,
                                X = 0.3127,
                                Y = 0.329
                            },
                            Name = "Rec.601-525"
                        },
                        DispalyName = "Rec.601-525(0.00%)"
                    },
                    new KeyAndValue()
                    {
                        Key = 4, Value = new ColorGamut()
                        {
                            RedPoint = new OneColorPoint()
                            {
                                Lum = 900,
                                X = 0.64,
                                Y = 0.33
                            },
                            GreenPoint = new OneColorPoint()
                            {
                                Lum = 1900,
                                X = 0.29,
                                Y = 0.6
                            },
                            BluePoint = new OneColorPoint()
                            {
                                Lum = 320,
                                X = 0.15,
                                Y = 0.06
                            },
                            WhitePoint = new OneColorPoint()
                            {
                                Lum = 3120,
                                X = 0.3127,
                                Y = 0.329
                            },
                            Name = "Rec.601-625"
                        },
                        DispalyName = "Rec.601-625(0.00%)"
                    },
                    new KeyAndValue()
                    {
                        Key = 5, Value = new ColorGamut()
                        {
                            RedPoint = new OneColorPoint()
                            {
                                Lum = 900,
                                X = 0.68,
                                Y = 0.32
                            },
                            GreenPoint = new OneColorPoint()
                            {
                                Lum = 1900,
                                X = 0.265,
                                Y = 0.69
                            },
                            BluePoint = new OneColorPoint()
                            {
                                Lum = 320,
                                X = 0.15,
                                Y = 0.06
                            },
                            WhitePoint = new OneColorPoint()
                            {
                                Lum = 3120,
                                X = 0.314,
                                Y = 0.351
                            },
                            Name = "DCI-P3"
                        },
                        DispalyName = "DCI-P3(0.00%)"
                    },
                    new KeyAndValue()
                    {
                        Key = 6, Value = new ColorGamut()
                        {
                            RedPoint = new OneColorPoint()
                            {
                                Lum = 900,
                                X = 0.67,
                                Y = 0.33
                            },
                            GreenPoint = new OneColorPoint()
                            {
                                Lum = 1900,
                                X = 0.21,
                                Y = 0.71
                            },
                            BluePoint = new OneColorPoint()
                            {
                                Lum = 320,
                                X = 0.14,
                                Y = 0.08
                            },
                            WhitePoint = new OneColorPoint()
                            {
                                Lum = 3120,
                                X = 0.31,
                                Y = 0.316
                            },
                            Name = "NTSC"
                        },
                        DispalyName = "NTSC(0.00%)"
                    },
                    new KeyAndValue()
                    {
                        Key = 7, Value = new ColorGamut()
                        {
                            RedPoint = new OneColorPoint()
                            {
                                Lum = 900,
                                X = 0.625,
                                Y = 0.34
                            },
                            GreenPoint = new OneColorPoint()
                            {
                                Lum = 1900,
                                X = 0.28,
                                Y = 0.595
                            },
                            BluePoint = new OneColorPoint()
                            {
                                Lum = 320,
                                X = 0.155,
                                Y = 0.07
                            },
                            WhitePoint = new OneColorPoint()
                            {
                                Lum = 3120,
                                X = 0.3127,
                                Y = 0.329
                            },
                            Name = "PAL"
                        },
                        DispalyName = "PAL(0.00%)"
                    },
                    new KeyAndValue()
                    {
                        Key = 8, Value = new ColorGamut()
                        {
                            RedPoint = new OneColorPoint()
                            {
                                Lum = 900,
                                X = 0.64,
                                Y = 0.33
                            },
                            GreenPoint = new OneColorPoint()
                            {
                                Lum = 1900,
                                X = 0.21,
                                Y = 0.71
                            },
                            BluePoint = new OneColorPoint()
                            {
                                Lum = 320,
                                X = 0.15,
                                Y = 0.06
                            },
                            WhitePoint = new OneColorPoint()
                            {
                                Lum = 3120,
                                X = 0.3127,
                                Y = 0.329
                            },
                            Name = "AdobeRGB"
                        },
                        DispalyName = "AdobeRGB(0.00%)"
                    },
                    new KeyAndValue()
                    {
                        Key = 9, Value = new ColorGamut()
                        {
                            RedPoint = new OneColorPoint()
                            {
                                Lum = 900,
                                X = 0.64,
                                Y = 0.33
                            },
                            GreenPoint = new OneColorPoint()
                            {
                                Lum = 1900,
                                X = 0.30,
                                Y = 0.6
                            },
                            BluePoint = new OneColorPoint()
                            {
                                Lum = 320,
                                X = 0.15,
                                Y = 0.06
                            },
                            WhitePoint = new OneColorPoint()
                            {
                                Lum = 3120,
                                X = 0.3127,
                                Y = 0.329
                            },
                            Name = "sRGB"
                        },
                        DispalyName = "sRGB(0.00%)"
                    },
                };

            return colorGamutSource;
        }
        #endregion

        public void SetPhaseValue(GrayLineDataModel meauureModel)
        {
            // Sends the model through MVVM Light's default Messenger, so any recipient registered
            // for GrayLineDataModel receives it; nothing is stored here.
            Messenger.Default.Send<GrayLineDataModel>(meauureModel);
        }

        #region 私有成员
        /// <summary>
        /// The three phase chart series are plain properties whose setters raise no
        /// property-changed event; InitParams only clears their contents.
        /// </summary>
        private ChartValues<GrayLineDataModel> phaseChartValues;

        /// <summary>
        /// 相位数据图
        /// </summary>
        public ChartValues<GrayLineDataModel> PhaseChartValues
        {
            get { return phaseChartValues; }
            set { phaseChartValues = value; }
        }

        private ChartValues<GrayLineDataModel> phaseChartValuesBlue;

        /// <summary>
        /// 相位数据图
        /// </summary>
        public ChartValues<GrayLineDataModel> PhaseChartValuesBlue
        {
            get { return phaseChartValuesBlue; }
            set { phaseChartValuesBlue = value; }
        }

        private ChartValues<GrayLineDataModel> phaseChartValuesGreen;

        /// <summary>
        /// 相位数据图
        /// </summary>
        public ChartValues<GrayLineDataModel> PhaseChartValuesGreen
        {
            get { return phaseChartValuesGreen; }
            set { phaseChartValuesGreen = value; }
        }

        #endregion

        private bool brightnessBur;

        /// <summary>
        /// Brightness 界面输入框是否可编辑
        /// </summary>
        public bool BrightnessBur
        {
            // The setter raises change notification on every set, even when the value is
            // unchanged.
            get { return brightnessBur; }
            set
            {
                brightnessBur = value;
                RaisePropertyChanged("BrightnessBur");
            }
        }

        private double brightnessAfter;

        /// <summary>
        /// 设置界面调节过的目标亮度，保存时用到
        /// </summary>
        public double BrightnessAfter
        {
            get { return brightnessAfter; }
            set
            {
                // BrightnessAfter never exceeds the current before value: with before at 600,
                // setting 800 stores 600, while 500 stays 500. The clamp reads the field at set
                // time, so BrightnessBefore has to be set first.
                if (value <= brightnessBefore)
                {
                    brightnessAfter = value;
                }
                else
                {
                    brightnessAfter = brightnessBefore;
                }

                // Peak brightness is updated with the current manual-selection flag before the
                // property change is raised.
                UpdatePeakBrightness(isManualSelect);

                RaisePropertyChanged("BrightnessAfter");
            }
        }
    }
}
