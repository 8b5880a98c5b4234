/*
 * Backs the correction-option checkboxes of the image-quality panel and the target colour-gamut
 * selector. The option setters cascade into one another: quick mode clears sub-options and hides
 * gray level, overwrite turns on colour temperature, colour temperature turns on gray level, and
 * turning gray level off turns both off. Selecting a gamut item uploads matrix and gamut
 * coefficients and a target colour temperature to the first selected device. It also refreshes
 * coverage figures and the chromaticity plot. ReturnResurt receives collection results, rebuilds
 * the gamut item list with coverage labels, and arms the _isReturnReault flag, which makes the
 * next gamut selection skip the device upload once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Interface;
using Common.Log;
using Common.Params;
using Common.Public.Models;
using Commom.Helper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using ImageQuality;
using ImageQualityEngine.Collection;
using LangStrResource;
using Nova.Base.SplashToWPF;
using Singleton;
using BRARARIO.ControllerMode.Equipment;
using System.Windows.Controls;
using Common.ImageQuality.Enum;
using System.Security.Policy;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Command;
using InteractiveDataDisplay.WPF;

namespace ImageQualityEngine.MVVM
{
    public partial class ImageQualityRight_VM
    {
        /// <summary>
        /// 快速
        /// </summary>
        public bool IsManualSelect
        {
            get { return isManualSelect; }
            set
            {
                isManualSelect = value;
                // Turning quick mode on clears every sub-option unless an edit is in progress.
                // Each assignment runs that property's setter, so clearing gray level also clears
                // colour temperature and its overwrite, and updates the low-gray enable state.
                if (value && !ConstValue.Instance.IsEditing)
                {
                    //快速模式切换的时候，对应的被勾选的模式都需要切换
                    IsBrightnessSelect = false;
                    IsGrayLevelSelect = false;
                    IsColorTemperatureSelect = false;
                    IsColorTemperatureOverwriteSelect = false;
                    IsColourGamutSelect = false;
                    IsLowGrayMGSelect=false;
                }

                // The assigned value is ignored: GrayLevelVisibility's setter recomputes from
                // isManualSelect and FineGrayScale3. So this line only refreshes visibility and
                // drops a gray-level selection that quick mode hides. It must run after the field
                // is written above.
                GrayLevelVisibility = isManualSelect;
                RaisePropertyChanged(nameof(IsManualSelect));
            }
        }

        /// <summary>
        /// Ticks gamut, brightness, gray level and colour temperature, and leaves overwrite off.
        /// The gamut setter builds its default data only when quick mode is on. Low-gray is only
        /// enabled, not selected, and only when its row is visible.
        /// </summary>
        void SelectAllSubCheckBoxes()
        {
            IsColourGamutSelect = true;
            IsBrightnessSelect = true;
            IsGrayLevelSelect = true;
            // This setter sets gray level to true again, so the order of these lines does not
            // leave gray level off.
            IsColorTemperatureSelect = true;
            IsColorTemperatureOverwriteSelect = false;
            if (IsLowGrayMGVisibility==Visibility.Visible)
            { IsLowGrayMGEnable = true; }
        }

        /// <summary>
        /// 手动采集时选择色域
        /// </summary>
        /// <param name="colorGamutGrid"></param>
        void ManualColorGamutReturn(ColorGamutGrid colorGamutGrid)
        {
            // valueColorTypeValue is filled by the boundary check but not read afterwards. Only
            // isOK decides whether the edited point is applied.
            bool isOK = false;
            LEDColorType valueColorTypeValue = LEDColorType.NONE;

            // Validates the edited chromaticity (Cx, Cy) as a single-precision point. An invalid
            // point leaves both the plot and O_DefaultColorGamut unchanged.
            BoundaryHelper.Instance.JudgePointValid(new System.Drawing.PointF(Convert.ToSingle(colorGamutGrid.Cx), Convert.ToSingle(colorGamutGrid.Cy)), out isOK, out valueColorTypeValue);
            if (isOK)
            {
                // Rows are told apart by their localized display name, so a name that matches none
                // of red, green or blue (including white) changes nothing.
                if (colorGamutGrid.ColorName == LangStrResource.ModeBase.GetLangStrEx("红", "img_Red"))
                {
                    // Chromaticity is multiplied by 400 to get the plot position, e.g. Cx 0.69, Cy
                    // 0.3 becomes (276, 120).
                    R_OriginalGamut = new Point(colorGamutGrid.Cx * 400, colorGamutGrid.Cy * 400);
                    // The luminance written here is the same fixed value the red default uses when
                    // the gamut option is ticked; only x and y come from the grid.
                    O_DefaultColorGamut.RedPoint = new OneColorPoint() { X = colorGamutGrid.Cx, Y = colorGamutGrid.Cy, Lum = 809.06 };
                }
                else if (colorGamutGrid.ColorName == LangStrResource.ModeBase.GetLangStrEx("绿", "img_Green"))
                {
                    G_OriginalGamut = new Point(colorGamutGrid.Cx * 400, colorGamutGrid.Cy * 400);
                    O_DefaultColorGamut.GreenPoint = new OneColorPoint() { X = colorGamutGrid.Cx, Y = colorGamutGrid.Cy, Lum = 1796.57 };
                }
                else if (colorGamutGrid.ColorName == LangStrResource.ModeBase.GetLangStrEx("蓝", "img_Blue"))
                {
                    B_OriginalGamut = new Point(colorGamutGrid.Cx * 400, colorGamutGrid.Cy * 400);
                    O_DefaultColorGamut.BluePoint = new OneColorPoint() { X = colorGamutGrid.Cx, Y = colorGamutGrid.Cy, Lum = 291.38 };
                }
            }
        }

        /// <summary>
        /// 精细
        /// </summary>
        public bool IsAdvanceSelect
        {
            get { return isAdvanceSelect; }
            set
            {
                isAdvanceSelect = value;
                // Fine mode keeps only gray level ticked. The edit guard lets loading saved
                // settings set the mode without wiping the stored sub-options.
                if (value && !ConstValue.Instance.IsEditing)
                {
                    //精细模式切换的时候，对应的被勾选的模式都需要切换
                    IsBrightnessSelect = false;
                    // Going through the gray-level setter with true also enables low-gray when its
                    // row is visible.
                    IsGrayLevelSelect = true;
                    IsColorTemperatureSelect = false;
                    IsColorTemperatureOverwriteSelect = false;
                    IsColourGamutSelect = false;
                    if (IsLowGrayMGVisibility == Visibility.Visible)
                    { IsLowGrayMGEnable = true; }
                }
                RaisePropertyChanged(nameof(IsAdvanceSelect));
            }
        }
        /// <summary>
        /// 色域修正
        /// </summary>
        public bool IsColourGamutSelect
        {
            get { return isColourGamutSelect; }
            set
            {
                isColourGamutSelect = value;
                // Defaults are only prepared in quick mode. Unticking, or ticking in fine mode,
                // falls to the else branch and discards O_DefaultColorGamut.
                if (value && IsManualSelect)
                {
                    //展开后的bind的赋值都会调用set方法每次都会对色域列表的数据源进行覆盖，所以判断一下有就不要覆盖了
                    if (O_DefaultColorGamut == null)
                    {
                        // Default primaries, e.g. red at x 0.69, y 0.3. The white point is filled
                        // with the same numbers as red.
                        O_DefaultColorGamut = new ColorGamut();
                        O_DefaultColorGamut.RedPoint = new OneColorPoint() { X = 0.69, Y = 0.3, Lum = 809.06 };
                        O_DefaultColorGamut.GreenPoint = new OneColorPoint() { X = 0.17, Y = 0.73, Lum = 1796.57 };
                        O_DefaultColorGamut.BluePoint = new OneColorPoint() { X = 0.13, Y = 0.08, Lum = 291.38 };
                        O_DefaultColorGamut.WhitePoint = new OneColorPoint() { X = 0.69, Y = 0.3, Lum = 809.06 };
                    }

                    // The manual grid list is only built when it is null, so it survives later
                    // untick/tick cycles. Its rows copy values from O_DefaultColorGamut at
                    // creation time.
                    if (ColorGamutGridSource_Manual== null)
                    {
                        ColorGamutGridSource_Manual = new List<ColorGamutGrid>();
                        // Every row carries ManualLEDColorGamutReturn as its callback, which the
                        // grid invokes when a row's values are returned.
                        ColorGamutGridSource_Manual.Add(new ColorGamutGrid() { ColorName = LangStrResource.ModeBase.GetLangStrEx("红", "img_Red"), Lum = O_DefaultColorGamut.RedPoint.Lum, Cx = O_DefaultColorGamut.RedPoint.X, Cy = O_DefaultColorGamut.RedPoint.Y,  RetrunResult = ManualLEDColorGamutReturn });
                        ColorGamutGridSource_Manual.Add(new ColorGamutGrid() { ColorName = LangStrResource.ModeBase.GetLangStrEx("绿", "img_Green"), Lum = O_DefaultColorGamut.GreenPoint.Lum, Cx = O_DefaultColorGamut.GreenPoint.X, Cy = O_DefaultColorGamut.GreenPoint.Y,  RetrunResult = ManualLEDColorGamutReturn });
                        ColorGamutGridSource_Manual.Add(new ColorGamutGrid() { ColorName = LangStrResource.ModeBase.GetLangStrEx("蓝", "img_Blue"), Lum = O_DefaultColorGamut.BluePoint.Lum, Cx = O_DefaultColorGamut.BluePoint.X, Cy = O_DefaultColorGamut.BluePoint.Y,  RetrunResult = ManualLEDColorGamutReturn });
                        ColorGamutGridSource_Manual.Add(new ColorGamutGrid() { ColorName = LangStrResource.ModeBase.GetLangStrEx("白", "img_White"), Lum = O_DefaultColorGamut.WhitePoint.Lum, Cx = O_DefaultColorGamut.WhitePoint.X, Cy = O_DefaultColorGamut.WhitePoint.Y,  RetrunResult = ManualLEDColorGamutReturn });
                    }
                }
                else
                {
                    // Reached for false, or for true outside quick mode. The next qualifying tick
                    // rebuilds the defaults, while the manual grid list keeps its existing rows.
                    O_DefaultColorGamut = null;
                }

                RaisePropertyChanged(nameof(IsColourGamutSelect));
            }
        }

        /// <summary>
        /// 亮度均匀性
        /// </summary>
        public bool IsBrightnessSelect
        {
            get { return isBrightnessSelect; }
            set { 
                isBrightnessSelect = value;
                // BrightnessBur always mirrors the checkbox state.
                if (isBrightnessSelect)
                {
                    BrightnessBur = true;
                }
                else
                {
                    BrightnessBur = false;
                }
                RaisePropertyChanged(nameof(IsBrightnessSelect));
            }
        }
        /// <summary>
        /// 亮度均匀性是否可见
        /// </summary>
        public bool BrightVisibility
        {
            get
            {
                // The getter ignores the stored field and always returns FineGrayScale3, caching
                // it into brightVisibility on the way.
                brightVisibility = true;
                if (!ConstFunctionList.Instance.FineGrayScale3)
                {
                    return brightVisibility = false;
                }
                return brightVisibility;
            }
            set
            {
                // The setter also ignores the assigned value and only recomputes from
                // FineGrayScale3. When the feature is off, a ticked brightness option is unticked
                // so no hidden option stays selected.
                brightVisibility = ConstFunctionList.Instance.FineGrayScale3;

                if (!brightVisibility&&IsBrightnessSelect)
                { IsBrightnessSelect = false; }
                RaisePropertyChanged(nameof(BrightVisibility));
            }
        }

        /// <summary>
        /// 灰阶修正
        /// </summary>
        public bool IsGrayLevelSelect
        {
            get { return isGrayLevelSelect; }
            set
            {
                isGrayLevelSelect = value;
                // Unticking gray level unticks colour temperature, which in turn unticks
                // overwrite. Ticking colour temperature does the reverse.
                if (!isGrayLevelSelect)
                {
                    IsColorTemperatureSelect = false;//当色温关闭的时候，对应的下抛按钮也会关闭，反过来不会
                    // Low-gray stays enabled, and its selection is kept, only when collected
                    // fine-gray data has at least one magnitude and the low-gray row is visible.
                    if (imageEngineCollectInfo != null && imageEngineCollectInfo.FineGrayInfo != null
                   && imageEngineCollectInfo.FineGrayInfo.Magnitudes != null && imageEngineCollectInfo.FineGrayInfo.Magnitudes.Count() > 0 && isLowGrayMGVisibility == Visibility.Visible)
                    {
                        //仅更改页面选项展示状态
                        IsLowGrayMGEnable = true;
                    }
                    else
                    {
                        // Without that data, low-gray is both disabled and deselected.
                        IsLowGrayMGEnable= false;
                        IsLowGrayMGSelect=false;
                    }                   
                }

                // Ticking gray level with a visible low-gray row always enables low-gray.
                if (value == true && isLowGrayMGVisibility == Visibility.Visible)
                {
                    IsLowGrayMGEnable = true;
                }

                RaisePropertyChanged(nameof(IsGrayLevelSelect));
            }
        }
        /// <summary>
        /// 灰阶修正是否可见
        /// </summary>
        public bool GrayLevelVisibility
        {
            get
            {
                grayLevelVisibility = true;
                // Hidden in quick mode or when FineGrayScale3 is off; the getter recomputes on
                // every read and overwrites the cached field.
                if (isManualSelect || !ConstFunctionList.Instance.FineGrayScale3)
                {
                    return grayLevelVisibility = false;
                }
                return grayLevelVisibility;
            }
            set
            {
                // The assigned value is ignored, as in BrightVisibility. Only the hide-and-untick
                // side effect depends on state.
                grayLevelVisibility = !isManualSelect&&ConstFunctionList.Instance.FineGrayScale3;

                if (!grayLevelVisibility && IsGrayLevelSelect)
                { IsGrayLevelSelect = false; }
                RaisePropertyChanged(nameof(GrayLevelVisibility));
            }
        }

        /// <summary>
        /// 色温微调
        /// </summary>
        public bool IsColorTemperatureSelect
        {
            get { return isColorTemperatureSelect; }
            set
            {
                isColorTemperatureSelect = value;
                // Colour temperature cannot be on without gray level, so ticking it also ticks
                // gray level through that setter.
                if (value)
                {
                    /*灰阶修正 可见性
                    * 快速模式：不可见  隐藏
                    * 精细：  可以见   选择出现：可以主动勾选下抛
                    **/
                    IsGrayLevelSelect = value;
                }
                else
                {
                    // Unticking colour temperature also unticks overwrite, keeping the rule that
                    // overwrite implies colour temperature.
                    IsColorTemperatureOverwriteSelect = false;
                }
                RaisePropertyChanged(nameof(IsColorTemperatureSelect));
            }
        }
        /// <summary>
        /// 色温微调覆写
        /// </summary> 
        public bool IsColorTemperatureOverwriteSelect
        {
            get { return isColorTemperatureOverwriteSelect; }
            set
            {
                // Ticking overwrite forces colour temperature on, and that in turn forces gray
                // level on, so all three end up ticked.
                if (value)
                {
                    //覆写已开启。打开色温微调 覆写强制打开
                    IsColorTemperatureSelect = value;
                    isColorTemperatureOverwriteSelect = value;
                }
                // isColorTemperatureOverwriteSelect 为false不导入修正数据 色温恢复成默认数据
                isColorTemperatureOverwriteSelect = value;
                RaisePropertyChanged(nameof(IsColorTemperatureOverwriteSelect));
            }
        }

        /// <summary>
        /// 预览界面选择的x轴坐标
        /// </summary>
        public double X
        {
            get { return x; }
            set
            {
                x = value;
                RaisePropertyChanged(nameof(X));
            }
        }

        /// <summary>
        /// 预览界面选择的y轴坐标
        /// </summary>
        public double Y
        {
            get { return y; }
            set
            {
                y = value;
                RaisePropertyChanged(nameof(Y));
            }
        }

        /// <summary>
        /// 快采模式
        /// </summary>
        public Visibility IsCollectionSpeedUpVisibility
        {
            get { return _isCollectionSpeedUpVisibility; }
            set
            {
                _isCollectionSpeedUpVisibility = value;
                RaisePropertyChanged(nameof(IsCollectionSpeedUpVisibility));
            }
        }

        public Visibility IsPAMVisibility
        {
            get { return _isPAMVisibility; }
            set
            {
                _isPAMVisibility = value;
                RaisePropertyChanged(nameof(IsPAMVisibility));
            }
        }

        /// <summary>
        /// 可以显示
        /// </summary>
        public Visibility IsLowGrayMGVisibility
        {
            // Read by the gray-level, fine-mode and select-all logic to decide whether low-gray
            // may be enabled.
            get => isLowGrayMGVisibility; set
            {
                isLowGrayMGVisibility = value;
                RaisePropertyChanged(nameof(IsLowGrayMGVisibility));
            }
        }
        /// <summary>
        /// 低灰Mura修正
        /// </summary>
        public bool IsLowGrayMGSelect
        {
            get => isLowGrayMGSelect; set
            {
                isLowGrayMGSelect = value;
                RaisePropertyChanged(nameof(IsLowGrayMGSelect));
            }
        }
        /// <summary>
        /// 低灰MURA修正是否可用
        /// </summary>
        public bool IsLowGrayMGEnable
        {
            // Written by the gray-level setter, fine mode and select-all; its only own effect is
            // the change notification.
            get => isLowGrayMGEnable; set
            {
                isLowGrayMGEnable = value;
                RaisePropertyChanged(nameof(IsLowGrayMGEnable));
            }
        }

        /// <summary>
        /// 色域数据源
        /// </summary>
        public ObservableCollection<KeyAndValue> ColourGamut_ItemSource
        {
            get
            {
                return colourGamut_ItemSource;
            }

            set
            {
                colourGamut_ItemSource = value;
                RaisePropertyChanged(nameof(ColourGamut_ItemSource));
            }
        }

        /// <summary>
        /// 选中色域
        /// </summary>
        public KeyAndValue SelectColourGamut
        {
            get
            {
                return selectColourGamut;
            }

            set
            {
                // The finally block always records the new selection, updates ColorIndex,
                // recomputes the temperature and closes the wait splash, even after any early
                // return below.
                try
                {
                    //手动采集完成后会自动调用
                    if (value != null)
                    {
                        // The target-gamut panel is opened and enabled for any non-null selection,
                        // before any check that may return.
                        TargetGamutIsOpen = true;
                        TargetGamutIsEnable = true;
                        // With no stored gamut and no measured gamut there is nothing to apply, so
                        // only the finally block runs.
                        if (value.Value == null && (LedColorGamutInfo == null || LedColorGamutInfo.LEDColorGamnut == null))
                        {                           
                            return;
                        }
                        //改变正在编辑的系统空间色域内的的色域
                        if (value.Value == null)
                        {
                            // An item without data takes the measured LED gamut. This writes into
                            // the passed KeyAndValue itself, so the item in the list keeps it.
                            value.Value = LedColorGamutInfo.LEDColorGamnut;
                        }
                        if (value.Value != null && value.Value.GetType() != typeof(ColorGamut))
                        {
                            // Values loaded from saved configuration may not be ColorGamut
                            // instances. They are rebuilt by round-tripping their string form
                            // through JsonHelper.
                            value.Value = JsonHelper.FromJson<ColorGamut>(value.Value.ToString());
                        }
                        //目标色域数据源
                        if (value.Value != null && LedColorGamutInfo != null)
                        {
                            // An unnamed measured gamut is named "original" before the selection
                            // becomes the target.
                            if (LedColorGamutInfo.LEDColorGamnut != null && string.IsNullOrEmpty(LedColorGamutInfo.LEDColorGamnut.Name))
                            {
                                LedColorGamutInfo.LEDColorGamnut.Name = "original";
                            }
                            LedColorGamutInfo.TargetColorGamnut = (ColorGamut)value.Value;
                        }

                        // When ReturnResurt has armed the flag, this one selection skips the
                        // device upload and clears the flag, so the next selection uploads again.
                        if (_isReturnReault)
                        {//导入

                            _isReturnReault = false;
                        }
                        else
                        {//手动采集，自动采集，标准加载

                            //发送当前的目标's色域
                            if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count > 0 && IsSelect && LedColorGamutInfo != null && LedColorGamutInfo.LEDColorGamnut != null && !ConstValue.Instance.IsEditing)
                            {
                                // The wait splash opened here is closed in the finally block, but
                                // only when no edit is in progress.
                                Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("正在发送色域信息...", "colorChange");
                                Splasher.Show(typeof(WaitWindow), true, ConstValue.MainView);

                                // Matrix coefficients come from the measured and target gamuts. A
                                // null result or empty first item stops before anything is sent.
                                var datar = ColorManagerCoefConvert.GetICCMatrixCoef(LedColorGamutInfo);
                                if (datar == null || datar.Item1 == null)
                                {
                                    return;
                                }
                                //打印色彩管理转换矩阵系数:
                                LogHelper.WriteLog(new MsgInfo() { Content = "切换色域时算法输出色彩管理转换矩阵系数:" + string.Join(", ", datar.Item1), FileNamePath = PathEnum.ApplicationRunLogs, ErrLevel = ErrLevel.BUG });
                                // Key 0 turns colour adjustment off by sending nine zero
                                // coefficients with the flag false; any other key sends the
                                // computed matrix with the flag true. IsOpen records which was
                                // sent.
                                if (value.Key == 0)
                                {
                                    // A failed upload returns at once, so the index, gamut
                                    // coefficients and temperature are not sent. Coverage, plot
                                    // and edit state are not refreshed either, though the finally
                                    // block still runs.
                                    if (ImageQualityCommon.Instance.ImageQualityCommand.UpLoadColorAdjustCoefficient(false, new short[9]) != ResultFlag.SUCCESS)
                                    {
                                        LogHelper.WriteLog(new MsgInfo() { Content = "UpLoadClolorGamut >> 上传色彩调整数据失败！", FileNamePath = PathEnum.ApplicationRunLogs, ErrLevel = ErrLevel.BUG });
                                        return;
                                    }
                                    if (LedColorGamutInfo != null) LedColorGamutInfo.IsOpen = false;
                                }
                                else
                                {
                                    if (ImageQualityCommon.Instance.ImageQualityCommand.UpLoadColorAdjustCoefficient(true, datar.Item1) != ResultFlag.SUCCESS)
                                    {
                                        LogHelper.WriteLog(new MsgInfo() { Content = "UpLoadClolorGamut >> 上传色彩调整数据失败！", FileNamePath = PathEnum.ApplicationRunLogs, ErrLevel = ErrLevel.BUG });
                                        return;
                                    }
                                    if (LedColorGamutInfo != null) LedColorGamutInfo.IsOpen = true;
                                }
                                //上传当前的目标色域
                                ImageQualityCommon.Instance.ImageQualityCommand.SendColorGamutIndex(value.Key);
                                //计算色域转换系数
                                bool isCandida = false;
                                // Keys 10 and above are passed to the coefficient helper as
                                // candidate gamuts; the same threshold (greater than 9) later
                                // enables editing.
                                if (value.Key >= 10) isCandida = true;
                                if (value.Key == 0)
                                {
                                    LedColorGamutInfo.TargetColorGamnut.Name = ""; //计算系数的算法名称不能为original
                                }
                                // Produces the byte payload for the measured-to-target conversion.
                                // A null or empty array is logged and ends the upload sequence.
                                byte[] data = Collection.Helper.Instance.GetColorGamutCoefficient(LedColorGamutInfo.LEDColorGamnut, LedColorGamutInfo.TargetColorGamnut, true, true, true, isCandida);
                                if (data == null || data.Length == 0)
                                {
                                    LogHelper.WriteLog(new MsgInfo() { Content = "UpLoadClolorGamut >> 获取色域转换系数为空", FileNamePath = PathEnum.ApplicationRunLogs, ErrLevel = ErrLevel.BUG });
                                    return;
                                }
                                //上传色域转换系数
                                if (ImageQualityCommon.Instance.ImageQualityCommand.UpLoadColorGamutCoefficient(data)
                                    != ResultFlag.SUCCESS)
                                {
                                    LogHelper.WriteLog(new MsgInfo() { Content = "UpLoadClolorGamut >> 上传软件空间色域系数失败", FileNamePath = PathEnum.ApplicationRunLogs, ErrLevel = ErrLevel.BUG });
                                    return;
                                }
                                // The current scan-space block is read back from the first
                                // selected device, so the temperature is patched into its existing
                                // contents instead of a fresh buffer.
                                var ret = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanSoftWareSpace(Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0]);
                                if (ret.Item1)
                                {
                                    var sendData = ret.Item2;
                                    //根据选择的色域，计算目标色温
                                    var tc = ColorManagerCoefConvert.GetTemperatureFromXY(LedColorGamutInfo.TargetColorGamnut.WhitePoint.X, LedColorGamutInfo.TargetColorGamnut.WhitePoint.Y);
                                    // A negative Item1 means no temperature could be derived from
                                    // the target white point, and then the block is not rewritten.
                                    if (tc != null && tc.Item1 >= 0)
                                    {
                                        ColorTemptureValue = (int)tc.Item2;
                                        // The temperature is stored little-endian in bytes 448 and
                                        // 449. For example, 6500 is 0x1964, so byte 448 gets 0x64
                                        // (100) and byte 449 gets 0x19 (25).
                                        sendData[448] = (byte)tc.Item2;
                                        sendData[449] = (byte)(((int)tc.Item2) >> 8);
                                        // A failed write is only logged; the rest of the setter
                                        // still runs.
                                        if (ImageQualityCommon.Instance.ImageQualityCommand.SendDataToScanSoftWareSpace(sendData, null, false) != ResultFlag.SUCCESS)
                                        {
                                            LogHelper.WriteLog(new MsgInfo() { Content = "UpLoadClolorGamut >> 上传目标色温失败！", FileNamePath = PathEnum.ApplicationRunLogs, ErrLevel = ErrLevel.BUG });
                                        }
                                    }
                                }
                            }
                        }

                        //mura采集再加载后不是使用value中的色域参数  色域利用率和 系数值使用系统空间中的色域
                        if (!ColorManagerCoefConvert.IsNullLEDColorGamutInfo(lEDColorGamutInfo))
                        {
                            // Coverage is always measured against the gamut captured in
                            // lEDColorGamutInfo, not against the data inside the selected item,
                            // with the selection as target.
                            var gamutCoverge = ColorManagerCoefConvert.GetICCgamutCoverge(new LEDColorGamutInfo() { LEDColorGamnut = lEDColorGamutInfo.LEDColorGamnut, TargetColorGamnut = (ColorGamut)value.Value });                         
                            if (value.Key == 0)
                            {
                                // Key 0 is the measured gamut itself, so both figures are forced
                                // to 1 and show as "100.00 %".
                                gamutCoverge = new Tuple<double, double>(1, 1);
                            }

                                if (gamutCoverge != null)
                                {
                                    // Item1 becomes the utilization text and Item2 the coverage
                                    // text, e.g. 0.8734 is shown as "87.34 %".
                                    ColorUtilizationRate = (gamutCoverge.Item1 * 100).ToString("N2") + " %";
                                    ColorCoverage = (gamutCoverge.Item2 * 100).ToString("N2") + " %";
                                    //白点亮度
                                    OneColorPoint wE_FileData = ((ColorGamut)value.Value).WhitePoint;
                                    if (wE_FileData != null)
                                    {
                                        // White luminance is taken from the measured gamut's white
                                        // point. The target's white point only decides whether
                                        // this runs.
                                        WhiteLum = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Lum;
                                        WhiteLumStr = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Lum.ToString("f2")+ " nit";
                                    }
                                } 
                        }
                        else
                        {
                            // Without measured gamut data the display falls back to 6500 and blank
                            // coverage texts.
                            ColorTemptureValue = 6500;
                            ColorUtilizationRate = string.Empty;
                            ColorCoverage = string.Empty;
                        }
                        //采集的value是ColorGamut类型的数据
                        //加载显示数据
                        if (value.Value != null && value.Value.GetType() != typeof(ColorGamut))
                        {
                            value.Value = JsonHelper.FromJson<ColorGamut>(value.Value.ToString());
                        }
                        var tragetColorGamut = (ColorGamut)value.Value;
                        if (tragetColorGamut != null && tragetColorGamut.RedPoint != null && tragetColorGamut.GreenPoint != null && tragetColorGamut.BluePoint != null && tragetColorGamut.WhitePoint != null)
                        {
                            // The target triangle and white point use the same ×400 plot scale as
                            // the manual grid, e.g. white x 0.3127 becomes 125.08. The label shows
                            // four decimals.
                            R_TargetGamut = new Point(tragetColorGamut.RedPoint.X * 400, tragetColorGamut.RedPoint.Y * 400);
                            G_TargetGamut = new Point(tragetColorGamut.GreenPoint.X * 400, tragetColorGamut.GreenPoint.Y * 400);
                            B_TargetGamut = new Point(tragetColorGamut.BluePoint.X * 400, tragetColorGamut.BluePoint.Y * 400);
                            WhiteDotCoordinatePoint = new Point(tragetColorGamut.WhitePoint.X * 400, tragetColorGamut.WhitePoint.Y * 400);
                            WhiteDotCoordinate = "x：" + tragetColorGamut.WhitePoint.X.ToString("N4") + "\r\ny：" + tragetColorGamut.WhitePoint.Y.ToString("N4");
                            // Set through false before true, so a flag that was already true still
                            // goes through a false-to-true change.
                            IsShowWhitePoint = false;
                            IsShowWhitePoint = true;
                        }
                        // Only keys 10 and above, the candidate gamuts, can be edited; built-in
                        // keys 0–9 are read-only.
                        if (value.Key > 9)
                        {
                            IsEnbleEdit = true;
                        }
                        else IsEnbleEdit = false;
                    }
                }
                finally
                {
                    // Stored here so the selection is updated even when the body returned early or
                    // threw.
                    selectColourGamut = value;
                    //选择色域改变，发送色域系数。
                    if (selectColourGamut != null && ColourGamut_ItemSource != null&& ColourGamut_ItemSource.Count > 0)
                    {
                        // The matching item is found by display name, not by key. The first match
                        // sets the shared ColorIndex and raises SysSelectColourGamut, then the
                        // loop stops.
                        foreach (var item in ColourGamut_ItemSource.ToList())
                        {
                            if (item.DispalyName == selectColourGamut.DispalyName)
                            {
                                ON_OFF_State.Instance.ColorIndex = item.Key;
                                SysSelectColourGamut?.Invoke(this, EventArgs.Empty);
                                break;
                            }
                        }
                    }
                    else ON_OFF_State.Instance.ColorIndex = 0;
                    
                    // Change notification is raised only after ColorIndex and the event have been
                    // handled.
                    RaisePropertyChanged(nameof(SelectColourGamut));
                    //计算色温值，显示
                    if (LedColorGamutInfo != null && LedColorGamutInfo.LEDColorGamnut != null && LedColorGamutInfo.TargetColorGamnut != null && LedColorGamutInfo.TargetColorGamnut.WhitePoint != null)
                    {
                        // The displayed temperature is recomputed from the target white point
                        // whenever full gamut info exists, independently of the upload path.
                        var tc = ColorManagerCoefConvert.GetTemperatureFromXY(LedColorGamutInfo.TargetColorGamnut.WhitePoint.X, LedColorGamutInfo.TargetColorGamnut.WhitePoint.Y);
                        if (tc != null && tc.Item1 >= 0)
                        {
                            ColorTemptureValue = (int)tc.Item2;
                        }
                    }
                    // Runs whether or not a splash was shown in this call.
                    if (!ConstValue.Instance.IsEditing) Splasher.Close();
                }
            }
        }

        /// <summary>
        /// 系统发送颜色修正操作后调用该方法给手动采集页面Combox赋值
        /// </summary>
        /// <param name="index"></param>
        public void SysselectColourGamutIndex(int index, bool collectEnd = false)
        {
            // Acts only when the index differs from the current key and either a selection exists
            // or collectEnd is passed. That flag lets the first selection be made right after a
            // collection.
            if ((collectEnd || selectColourGamut != null) && selectColourGamut?.Key != index && ColourGamut_ItemSource != null)
            {
                // Every matching item is assigned with no break, so with duplicate keys the last
                // match wins, and each assignment runs the full selection setter.
                foreach (var item in ColourGamut_ItemSource.ToList())
                {
                    if (item.Key == index)
                    {
                       SelectColourGamut = item;
                    }
                }
            }
        }

        /// <summary>
        /// RetrunResult声明的方法
        /// </summary>
        public void ReturnResurt(ICollectable collectable, object result, string msg)
        {
            // Any exception is logged with its message and stack, then rethrown to the caller.
            try
            {
                //亮度均衡信息
                if (collectable.CollectTypeEnum == CollectTypeEnum.BrightnessCollect)
                {
                    // The result is cast directly, so a brightness collectable must deliver a
                    // LEDBrightInfo.
                    PeakBrightness = ((LEDBrightInfo)result).PeakBrightness;
                    BrightnessBefore = ((LEDBrightInfo)result).BeforeCorrectBrightness;
                    BrightnessAfter = ((LEDBrightInfo)result).AfterCorrectBrightness;
                    DealBrightnessError();
                }
                //色域信息
                if (collectable.CollectTypeEnum == CollectTypeEnum.COLLECTColorGmaut)
                {
                    // An import result disarms the skip flag first, so selections made while
                    // importing upload normally.
                    if (msg == "导入")
                    {   //不需要发送数据
                        _isReturnReault = false;
                    }
                    // Collect and manual results carry the LEDColorGamutInfo directly; any other
                    // message is treated as a full ImageEngineCollectInfo. With the as-cast, a
                    // wrong type yields null and the block below is skipped.
                    if (msg == "采集" || msg == "手动")
                        LedColorGamutInfo = result as LEDColorGamutInfo;
                    else
                        LedColorGamutInfo = ((ImageEngineCollectInfo)result).ColorGamutInfo;

                    // The grid source is reset to an empty list on every gamut result, even when
                    // the checks below fail.
                    ColorGamutGridSource = new List<ColorGamutGrid>();
                    // Needs red, green and blue target points; without them the item list and plot
                    // stay as they were.
                    if (lEDColorGamutInfo != null && lEDColorGamutInfo.TargetColorGamnut != null && LedColorGamutInfo.TargetColorGamnut.RedPoint != null && LedColorGamutInfo.TargetColorGamnut.GreenPoint != null && LedColorGamutInfo.TargetColorGamnut.BluePoint != null)
                    {
                        // An empty or missing item list is created before any per-item work; the
                        // import branch may replace it again.
                        InitLEDColorGamut();
                        if (ColourGamut_ItemSource == null || ColourGamut_ItemSource.Count <= 0)
                        {
                            ColourGamut_ItemSource = InitGolorGamutItemSource();
                        }
                        // Only the import path reads list data from the saved configuration.
                        if (msg != "采集" && msg != "手动")
                        {
                            //导入采集数据
                            if (((ImageEngineCollectInfo)result).ImageQualityConfig != null && ((ImageEngineCollectInfo)result).ImageQualityConfig.ColourGamut_ItemSource == null)
                            {
                                // A configuration without a list gets fresh defaults, and the same
                                // list object is stored back into it.
                                ColourGamut_ItemSource = InitGolorGamutItemSource();
                                ((ImageEngineCollectInfo)result).ImageQualityConfig.ColourGamut_ItemSource = ColourGamut_ItemSource;
                            }
                            if (((ImageEngineCollectInfo)result).ImageQualityConfig != null && ((ImageEngineCollectInfo)result).ImageQualityConfig.ColourGamut_ItemSource != null)
                            {
                                // A saved list with more than one entry is adopted and key 0 is
                                // selected. Any list with one entry or fewer is replaced by
                                // defaults.
                                if (((ImageEngineCollectInfo)result).ImageQualityConfig.ColourGamut_ItemSource.Count > 1)
                                {
                                    ColourGamut_ItemSource = ((ImageEngineCollectInfo)result).ImageQualityConfig.ColourGamut_ItemSource;
                                    // This assignment runs the selection setter, which may upload
                                    // to the device because the skip flag is still off.
                                    SelectColourGamut = ColourGamut_ItemSource.FirstOrDefault(x => x.Key == 0);
                                }
                                else ColourGamut_ItemSource = InitGolorGamutItemSource();
                            }
                        }
                        // The loop labels every item and makes the key-0 item hold the measured
                        // gamut. With key 0 selected, the measured triangle is plotted on each
                        // pass with the same result.
                        foreach (var item in ColourGamut_ItemSource.ToList())
                        {

                            if (SelectColourGamut.Key == 0)
                            {
                                //采集成功，资源空间色域
                                var colorGamut = LedColorGamutInfo.LEDColorGamnut;
                                R_TargetGamut = new Point(colorGamut.RedPoint.X * 400, colorGamut.RedPoint.Y * 400);
                                G_TargetGamut = new Point(colorGamut.GreenPoint.X * 400, colorGamut.GreenPoint.Y * 400);
                                B_TargetGamut = new Point(colorGamut.BluePoint.X * 400, colorGamut.BluePoint.Y * 400);
                                WhiteDotCoordinatePoint = new Point(colorGamut.WhitePoint.X * 400, colorGamut.WhitePoint.Y * 400);
                                WhiteDotCoordinate = "x：" + colorGamut.WhitePoint.X.ToString("N4") + "\r\ny：" + colorGamut.WhitePoint.Y.ToString("N4");
                            }
                            // Items with positive keys are standard or candidate targets. Key 0,
                            // and any non-positive key, gets the measured gamut as its value
                            // below.
                            if (item.Key > 0)
                            {
                                if (item.Value != null && item.Value.GetType() != typeof(ColorGamut))
                                {
                                    item.Value = JsonHelper.FromJson<ColorGamut>(item.Value.ToString());
                                }
                                Console.WriteLine($"item.key {item.Key} item.Value {item.Value} lEDColorGamutInfo.LEDColorGamnut {lEDColorGamutInfo.LEDColorGamnut}");
                                // Coverage of each target is computed against the measured gamut.
                                var gamutCoverge = ColorManagerCoefConvert.GetICCgamutCoverge(new LEDColorGamutInfo() { LEDColorGamnut = lEDColorGamutInfo.LEDColorGamnut, TargetColorGamnut = (ColorGamut)item.Value });
                                if (gamutCoverge != null)
                                {
                                    // Only Item2 (coverage) goes into the label. For example, a
                                    // target named N with coverage 0.9512 is shown as "N(95.12%)".
                                    item.DispalyName = ((ColorGamut)item.Value).Name + "(" + (gamutCoverge.Item2 * 100).ToString("N2") + "%)";
                                }
                            }
                            else
                            {
                                item.Value = lEDColorGamutInfo.LEDColorGamnut;
                            }
                        }
                        if (ColourGamut_ItemSource.Count > 0)
                        {
                            // After a collect or manual result the flag is armed, so the next
                            // selection skips uploading once; an import leaves it off.
                            _isReturnReault = msg != "导入";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Message and stack trace are logged before the exception propagates.
                LogHelper.WriteLog(new MsgInfo() { Caption = ex.Message, Content = ex.StackTrace, ErrLevel = ErrLevel.BUG });
                throw ex;
            }
        }
    }
}
