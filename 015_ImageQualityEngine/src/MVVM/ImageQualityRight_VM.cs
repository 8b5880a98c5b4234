/*
 * Holds the state behind the right-hand image quality panel: adjustment mode, target gamut,
 * brightness, grayscale and white-balance options, and the measured LED gamut. The constructor
 * sets a global chart mapping, the fixed dropdown choices and the event hooks. Init then takes a
 * CollectModel and looks for its saved entry in the receiver card's ChipListImageQuality
 * dictionary, first converting keys that are not CollectModel objects through a JSON round-trip.
 * It fills the panel either through InitParamsByFile from the saved ImageEngineCollectInfo or
 * through InitParams. Several switches and the selected gamut index live in the ON_OFF_State
 * singleton, which is read and written here, and a language switch refreshes the localized gamut
 * names and grid rows.
 */
using Commom.Helper;
using Common.ImageQuality;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.Log;
using Common.Params;
using Common.Public.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LangStrResource;
using LiveCharts;
using Nova.DMLayer.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;


namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// 图像调整右侧ViewModel
    /// </summary>
    public partial class ImageQualityRight_VM : GalaSoft.MvvmLight.ViewModelBase, IDisposable
    {
        /// <summary>
        /// 左侧ViewModel
        /// </summary>
        private ImageQualityLeft_VM imageQualityLeft_VM;

        /// <summary>
        /// 左侧ViewModel
        /// </summary>
        public ImageQualityLeft_VM ImageQualityLeft_VM
        {
            get { return imageQualityLeft_VM; }
            set
            {
                imageQualityLeft_VM = value;
                // The property name is passed as a literal string, so renaming the property means
                // changing this string as well, or bindings stop updating.
                RaisePropertyChanged("ImageQualityLeft_VM");
            }
        }

        byte[] _backUpData;

        /// <summary>
        /// 图像调整最后获取数据
        /// </summary>
        public ImageEngineCollectInfo imageEngineCollectInfo;

        /// <summary>
        /// 采集Model
        /// </summary>
        CollectModel collectModel;

        /// <summary>
        /// 默认基色坐标
        /// </summary>
        public ColorGamut O_DefaultColorGamut;

        /// <summary>
        /// 默认色域
        /// </summary>
        private ColorGamut _defaultColorGamut;

        #region 功能方法区

        /// <summary>
        /// The brush is built once per instance from a hex ARGB string;
        /// ColorConverter.ConvertFromString returns object, which is why the result is cast to
        /// Color.
        /// </summary>
        System.Windows.Media.SolidColorBrush yellowBrush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF9E2D"));

        /// <summary>
        /// 是否处于手动选择状态
        /// </summary>
        public bool IsSelect { get; set; } = false;

        /// <summary>
        /// 同步设置事件.
        /// </summary>
        public event EventHandler SysSelectColourGamut;
        /// <summary>
        /// 同步设置事件
        /// </summary>
        public Action<bool, CollectFunEnum, List<CollectTypeEnum>, System.Windows.Point, Tuple<double, double>, List<Tuple<CollectTypeEnum, bool>>> SynSettingEvent;
        /// <summary>
        /// 链路方式
        /// </summary>
        public ImageLink CollectLink;

        /// <summary>
        /// 释放资源
        /// </summary>
        public void ClearReference()
        {
            // Only the language handler is detached here. SwitchLanguage is a static event, so
            // while the handler stays attached, the event keeps this instance reachable.
            Common.Params.ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
        }
        #region 版本一

        /// <summary>
        /// 亮度修正前灯光
        /// </summary>
        private double brightnessBefore;

        /// <summary>
        /// 保存采集信息
        /// </summary>
        private RelayCommand _colorAssess;
        /// <summary>
        /// 自定义色域
        /// </summary>
        private RelayCommand _colorcustom;
        /// <summary>
        /// 同步设置
        /// </summary>
        private RelayCommand _synSettingCommand;
        /// <summary>
        /// 编辑色域
        /// </summary>
        private RelayCommand _editcolorcustom;
        /// <summary>
        /// 删除色域
        /// </summary>
        private RelayCommand _delcolorcustom;

        /// <summary>
        /// 是否选中一键调整
        /// </summary>
        private bool isAutoSelect;

        /// <summary>
        /// 是否选中手动调节
        /// </summary>
        private bool isManualSelect;

        /// <summary>
        /// 是否选中Advisory
        /// </summary>
        private bool isAdvanceSelect;
        /// <summary>
        /// 是否选中色域设置
        /// </summary>
        private bool isColourGamutSelect;

        /// <summary>
        /// 是否选中亮度设置
        /// </summary>
        private bool isBrightnessSelect;
        /// <summary>
        /// 亮度是否可见
        /// </summary>
        private bool brightVisibility;
        /// <summary>
        /// 是否选中灰阶设置
        /// </summary>
        private bool isGrayLevelSelect;
        private bool grayLevelVisibility;
        /// <summary>
        /// 是否选中色温设置
        /// </summary>
        private bool isColorTemperatureSelect;
        /// <summary>
        /// 是否选中色温overwrite设置
        /// </summary>
        private bool isColorTemperatureOverwriteSelect;
        /// <summary>
        /// 当前shift白点X坐标
        /// </summary>
        private double x = 0.3127;
        /// <summary>
        /// 当前shift白点Y坐标
        /// </summary>
        private double y = 0.329;
        /// <summary>
        /// Starts as Visible, but the constructor and InitParamsByFile both overwrite it with the
        /// chip-type rule.
        /// </summary>
        private Visibility _isPAMVisibility = Visibility.Visible;
        /// <summary>
        /// 低灰系数矫正可见性
        /// </summary>
        private Visibility isLowGrayMGVisibility;
        /// <summary>
        /// 低灰系数矫正选择
        /// </summary>
        private bool isLowGrayMGSelect;
        /// <summary>
        /// 是否可以点击high gray mg系数矫正
        /// </summary>
        private bool isLowGrayMGEnable;
        /// <summary>
        /// 色域Combobox数据源
        /// </summary>
        private ObservableCollection<KeyAndValue> colourGamut_ItemSource;
        /// <summary>
        /// 色域选择
        /// </summary>
        private KeyAndValue selectColourGamut;
        /// <summary>
        ///  是否可编辑
        /// </summary>
        bool isEnbleEdit = false;
        /// <summary>
        /// 是否可选 
        /// </summary>
        bool targetGamutIsEnable = true;
        /// <summary>
        /// 表格数据
        /// </summary>
        private List<ColorGamutGrid> colorGamutGridSource;
        /// <summary>
        /// 手动调节表格数据
        /// </summary>
        private List<ColorGamutGrid> colorGamutGridSource_Manual;
        /// <summary>
        /// 色域覆盖率
        /// </summary>
        string colorCoverage;
        /// <summary>
        /// 色彩利用率
        /// </summary>
        string colorUtilizationRate;
        /// <summary>
        /// 白点坐标
        /// </summary>
        string whiteDotCoordinate;
        /// <summary>
        /// 白点坐标
        /// </summary>
        System.Windows.Point whiteDotCoordinatePoint;
        double whiteLum;
        string whiteLumStr;
        /// <summary>
        /// 色域调整日期
        /// </summary>
        private string colorGamutaddDate;
        /// <summary>
        /// 灰度调整日期
        /// </summary>
        private string grayAddDate;
        /// <summary>
        /// 厂家名称
        /// </summary>
        private string isBrightTime;
        private bool _isReturnReault = false;
        /// <summary>
        /// isShowWhitePoint
        /// </summary>
        private bool isShowWhitePoint = false;
        /// <summary>
        /// Null until InitParamsByFile or InitLEDColorGamutInfo fills it. UpdateSwitchLanguage and
        /// InitParamsByFile test it with IsNullLEDColorGamutInfo before rebuilding the gamut views
        /// from it.
        /// </summary>
        private LEDColorGamutInfo lEDColorGamutInfo = null;
        /// <summary>
        /// 色温
        /// </summary>
        private string isColorTempreture = ModeBase.GetLangStrEx("未标定", "img_Nostandardization");
        /// <summary>
        /// 白平衡是否成功
        /// </summary>
        private bool? isColorTempreture2 = null;
        bool isOpenMagicGray = false;
        bool isOpen22bit = false;
        bool isOpenGrayscale = false;
        /// <summary>
        /// 最大亮度
        /// </summary>
        private int max_Brightness = 0;
        /// <summary>
        ///峰值亮度
        /// </summary>
        private double peakBrightness = 0d;
        /// <summary>
        /// 超亮模式开关
        /// </summary>
        private bool _isBrightnessOverDiveChecked;
        /// <summary>
        /// 超亮开关生效的前提条件
        /// </summary>
        private bool _isBrightnessOverDiveEnable = false;
        private bool isPAMChecked;
        /// <summary>
        /// 是否打开动态补偿
        /// </summary>
        private bool isOpenDyEngine = false;
        /// <summary>
        /// 增强等级
        /// </summary>
        int strengLevel = 8;

        #endregion
        /// <summary>
        /// 构造方法
        /// </summary>
        public ImageQualityRight_VM()
        {
            // Registers a global LiveCharts mapping for MeauureModel, with the luminance on the X
            // axis and the chromaticity x on the Y axis. It applies to every chart that plots this type.
            var mapper = LiveCharts.Configurations.Mappers.Xy<MeauureModel>()
                .X(model => model.Y_Nit)
                .Y(model => model.X);
            LiveCharts.Charting.For<MeauureModel>(mapper, LiveCharts.SeriesOrientation.All);
            // Default primaries as CIE xy chromaticity plus luminance. InitLEDColorGamutInfo
            // repeats the same numbers, so the two must be changed together to stay consistent.
            _defaultColorGamut = new ColorGamut()
            {
                RedPoint = new OneColorPoint() { X = 0.69, Y = 0.3, Lum = 809.06 },
                GreenPoint = new OneColorPoint() { X = 0.17, Y = 0.73, Lum = 1796.57 },
                BluePoint = new OneColorPoint() { X = 0.13, Y = 0.08, Lum = 291.38 },
                WhitePoint = new OneColorPoint() { X = 0.69, Y = 0.3, Lum = 809.06 },
            };
            // Removing before adding leaves at most one subscription of this instance's handler.
            // Removing a handler that is not attached does nothing.
            Common.Params.ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
            Common.Params.ConstValue.SwitchLanguage += UpdateSwitchLanguage;
            // The MG box follows the shared switches; Dispose removes the handler.
            ON_OFF_State.Instance.PropertyChanged += OnOffStateChanged;
            // Choices are listed highest first, because index 0 is used as the default both below
            // and in InitParamsByFile when a saved value is 0.
            this.BitWideItemSource = new ObservableCollection<int>()
            {
                6,5,4,3,2
            };
            // Bit depths are display strings here, while InitParamsByFile restores a saved depth
            // as an int through SelectBitDepth.
            this.BitDepthItemSource = new ObservableCollection<string>()
            {
                "18bit","17bit","16bit","15bit"
            };
            // Per-channel gray level choices, 0 through 4, shared by the R, G and B selectors.
            this.GrayLevelItemSource = new ObservableCollection<int>()
            {
                0,1,2,3,4
            };
            // Defaults are set through the properties rather than the fields, so bound controls
            // get change notifications from the start.
            SelectBitWide = BitWideItemSource[0];
            SelectBitDepthItem = BitDepthItemSource[0];
            SelectGrayLevelR = GrayLevelItemSource[0];
            SelectGrayLevelG = GrayLevelItemSource[0];
            SelectGrayLevelB = GrayLevelItemSource[0];
            #region 限制是否显示3d矫正

            // The null-conditional chain turns a missing receiver card, ConstData or construction
            // info into null. Null never equals 245, so in that case the PAM row is Collapsed even
            // in the cabinet tool.
            if (Common.Params.ConstValue.Instance.IsCabinetTool && Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance?.ConstData?.CabinetConstructionInfo?.ModuleDriverChipType == 245)
                IsPAMVisibility = System.Windows.Visibility.Visible;
            else
                IsPAMVisibility = System.Windows.Visibility.Collapsed;

            #endregion
            // Messages reach OnRefreshMessage only when sent with the "Notify.RefreshProgram" token.
            Messenger.Default.Register<string>(this, "Notify.RefreshProgram", OnRefreshMessage);
        }

        int _maxExtendGray = 8;

        #region 基色坐标

        /// <summary>
        /// 初始化参数
        /// </summary>
        public virtual bool Init(CollectModel temp, ObservableCollection<KeyAndValue> extendItemSource = null)
        {
            // Stored before the lookup so the model is kept whichever branch below runs.
            collectModel = temp;
            // The saved dictionary is consulted only when it exists and holds at least one entry.
            // Otherwise the panel is filled from defaults through InitParams.
            if (Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance?.ChipListImageQuality != null && Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.Count > 0)
            {
                // Only the first key is tested. If the as-cast gives null there, the key is not a
                // CollectModel, and every entry is treated as needing conversion.
                if ((Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.FirstOrDefault().Key as CollectModel) == null)
                {
                    Dictionary<CollectModel, ImageEngineCollectInfo> newChipList = new Dictionary<CollectModel, ImageEngineCollectInfo>();
                    //迁移
                    foreach (var item in Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality)
                    {
                        // Each key is parsed as JSON from its ToString text. An entry whose key
                        // does not parse to a CollectModel is dropped from the converted set.
                        var sourceKeyCollect = JsonHelper.FromJson<CollectModel>(item.Key.ToString());
                        if (sourceKeyCollect != null)
                        {
                            // The value is converted the same way, from its ToString text into an
                            // ImageEngineCollectInfo.
                            newChipList[sourceKeyCollect] = JsonHelper.FromJson<ImageEngineCollectInfo>(item.Value.ToString());
                        }
                    }
                    // The converted entries are collected in a separate dictionary first, so the
                    // source is not changed while it is being enumerated. It is then cleared and
                    // refilled.
                    Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality?.Clear();
                    foreach (var item in newChipList)
                    {
                        Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality[item.Key] = item.Value;
                    }
                }
                // An entry matches on ModeName and CollectHz only. With no match, FirstOrDefault
                // returns a default pair whose Key and Value are null, which the next check
                // catches.
                var matched = Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality
                    .FirstOrDefault(x => ((CollectModel)x.Key).ModeName == temp.ModeName && ((CollectModel)x.Key).CollectHz == temp.CollectHz);
                if (matched.Key != null && matched.Value != null)
                {
                    // The saved completion flag is copied onto the caller's model before it is
                    // rechecked.
                    temp.IsComplete = ((CollectModel)matched.Key).IsComplete;
                    // A saved "complete" flag is trusted only if the data backs it up: blue gray
                    // coefficients must be present and the measured LED gamut must have a red
                    // point. For example, a saved entry marked complete but with a null
                    // FineGrayInfo ends up with IsComplete false.
                    if (temp.isComplete.HasValue && temp.isComplete.Value)
                    {
                        var imageCollectInfo = matched.Value as ImageEngineCollectInfo;
                        if (imageCollectInfo != null && imageCollectInfo.FineGrayInfo != null && imageCollectInfo.FineGrayInfo.BGrayCoeffs != null && imageCollectInfo.FineGrayInfo.BGrayCoeffs.Count() > 0 && imageCollectInfo.ColorGamutInfo != null && imageCollectInfo.ColorGamutInfo.LEDColorGamnut != null && imageCollectInfo.ColorGamutInfo.LEDColorGamnut.RedPoint != null)
                        {
                            temp.IsComplete = true;
                        }
                        else
                            temp.IsComplete = false;
                    }
                    // Re-keys the saved value under the caller's model, so it carries the
                    // IsComplete just computed. The old key object is removed first, so a caller's
                    // model that already is the key keeps its entry.
                    Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.Remove(matched.Key);

                    Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality[temp] = matched.Value;
                }
                // A second lookup finds the entry for this mode and rate, which after re-keying is
                // stored under the caller's model. It also skips null keys, so a default pair
                // cannot reach the cast.
                var temp2 = Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.FirstOrDefault(x => (CollectModel)x.Key != null && ((CollectModel)x.Key).ModeName == temp.ModeName && ((CollectModel)x.Key).CollectHz == temp.CollectHz).Value;
                // Saved data of the expected type is restored from the file. A missing value or a
                // value of another type falls back to InitParams.
                if (temp2 != null)
                {
                    var imageCollectInfo = temp2 as ImageEngineCollectInfo;
                    if (imageCollectInfo != null)
                    {
                        InitParamsByFile(imageCollectInfo);
                    }
                    else
                    {
                        InitParams(temp, extendItemSource);
                    }
                }
                else
                {
                    InitParams(temp, extendItemSource);
                }
            }
            else
            {
                InitParams(temp, extendItemSource);
            }
            // Returns true on every path, including when only defaults were loaded.
            return true;
        }
        /// <summary>
        /// Restores the whole panel from one saved ImageEngineCollectInfo. It sets, in order: the
        /// chip-dependent rows, the options from ImageQualityConfig (or defaults when there is
        /// none), the measured gamut with coverage labels, the selected gamut, brightness values,
        /// and finally the gray-level choices.
        /// </summary>
        public void InitParamsByFile(ImageEngineCollectInfo tempValue)
        {
            InitHisCollect(false);
            // Assigned before the chip check because the check below reads FineGrayInfo from this
            // field.
            this.imageEngineCollectInfo = tempValue;
            Common.ImageQuality.CommonData.ImageQualityConfig ImageQualityConfig = tempValue.ImageQualityConfig;
            #region 限制是否显示3d矫正
            // The low gray MG row appears only for chip type 245. Its selection is cleared in both
            // branches, so a restore never starts with it ticked.
            if (Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance?.ConstData?.CabinetConstructionInfo?.ModuleDriverChipType == 245)
            {
                IsLowGrayMGVisibility = Visibility.Visible;
                IsLowGrayMGSelect = false;
                // Because the field was just set to a non-null value, this condition is true only
                // when FineGrayInfo is null and gray level is not selected. If it is false, the
                // enable state is left as it was until the manual branch below recomputes it.
                if ((imageEngineCollectInfo == null || imageEngineCollectInfo.FineGrayInfo == null) && !IsGrayLevelSelect)
                {
                    IsLowGrayMGEnable = false;
                }
            }
            else
            {
                IsLowGrayMGVisibility = Visibility.Collapsed;
                IsLowGrayMGSelect = false;
            }

            // The PAM rule from the constructor is checked again against the receiver card as it
            // is now.
            if (Common.Params.ConstValue.Instance.IsCabinetTool && Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance?.ConstData?.CabinetConstructionInfo?.ModuleDriverChipType == 245)
                IsPAMVisibility = System.Windows.Visibility.Visible;
            else
                IsPAMVisibility = System.Windows.Visibility.Collapsed;

            #endregion
            if (ImageQualityConfig != null)
            {
                ColourGamut_ItemSource = ImageQualityConfig.ColourGamut_ItemSource;
                // A saved list with more than two items whose second item has no Value is replaced
                // by the default list. For example, three items with a null [1].Value are rebuilt
                // from InitGolorGamutItemSource.
                if (ColourGamut_ItemSource != null && ColourGamut_ItemSource.Count > 2 && ColourGamut_ItemSource[1].Value == null)
                {
                    ColourGamut_ItemSource = InitGolorGamutItemSource();
                }
                if (ColourGamut_ItemSource != null)
                {
                    foreach (var item in ColourGamut_ItemSource.ToList())
                    {
                        // Key 0 is the original-gamut entry. Its display name is set in the
                        // current language instead of keeping the text that came with the saved
                        // config.
                        if (item.Key == 0)
                        {
                            item.DispalyName = LangStrResource.ModeBase.GetLangStrEx("原始色域", "img_OriginGamut");
                        }
                    }
                    this.O_DefaultColorGamut = ImageQualityConfig.O_DefaultColorGamut;
                    // Values that are not already ColorGamut objects are converted through their
                    // JSON text. This lets the later code cast item.Value straight to ColorGamut
                    // for coverage and names.
                    foreach (var item in ColourGamut_ItemSource.ToList())
                    {
                        if (item.Value != null && item.Value.GetType() != typeof(ColorGamut))
                            item.Value = item.Value == null ? null : JsonHelper.FromJson<ColorGamut>(item.Value.ToString());
                    }
                }

                // Saved modes map to three panel states: CombinationAdjust selects advanced, both
                // automatic modes select one-key, and any other value selects manual.
                switch (ImageQualityConfig.CollectFun)
                {
                    case CollectFunEnum.CombinationAdjust:
                        IsAdvanceSelect = true;
                        break;
                    case CollectFunEnum.AutoUnacceptCneterPoint:
                        IsAutoSelect = true;
                        break;
                    case CollectFunEnum.OnekeyAdjust:
                        IsAutoSelect = true;
                        break;
                    default:
                        IsManualSelect = true;
                        break;
                }

                IsOpenDyEngine = ImageQualityConfig.IsOpenDyEngine;
                StrengLevel = ImageQualityConfig.StrengLevel;
                IsColourTemperatureSpeedUp = ImageQualityConfig.IsColorTemperatureSpeedUp;
                // In automatic mode every sub-option is ticked by SelectAllSubCheckBoxes. The
                // saved per-option flags are restored only in the other modes.
                if (IsAutoSelect)
                {
                    SelectAllSubCheckBoxes();
                }
                else
                {
                    IsBrightnessSelect = ImageQualityConfig.IsBrightnessSelect;
                    IsColorTemperatureOverwriteSelect = ImageQualityConfig.IsColorTemperatureOverwriteSelect;
                    IsColorTemperatureSelect = ImageQualityConfig.IsColorTemperatureSelect;
                    IsColourGamutSelect = ImageQualityConfig.IsColourGamutSelect;
                    IsGrayLevelSelect = ImageQualityConfig.IsGrayLevelSelect;
                    // Low gray MG is enabled when saved gray magnitudes exist or gray level is
                    // selected, and only while its row is visible. For example, with a chip other
                    // than 245 the row is Collapsed, so the result is false.
                    if (((imageEngineCollectInfo.FineGrayInfo != null && imageEngineCollectInfo.FineGrayInfo.Magnitudes != null && imageEngineCollectInfo.FineGrayInfo.Magnitudes.Count() > 0) || IsGrayLevelSelect) && IsLowGrayMGVisibility == System.Windows.Visibility.Visible)
                    {
                        IsLowGrayMGEnable = true;
                    }
                    else
                    {
                        IsLowGrayMGEnable = false;
                    }
                }
                this.X = ImageQualityConfig.X;
                this.Y = ImageQualityConfig.Y;
                // These shared switches can only be turned on from the config, never turned off. A
                // switch that is already true stays true even if the saved value is false.
                if (!ON_OFF_State.Instance.IsGrayCoefficientEN)
                    ON_OFF_State.Instance.IsGrayCoefficientEN = ImageQualityConfig.IsOGrayscale;
                if (!ON_OFF_State.Instance.IsXbitEN)
                    ON_OFF_State.Instance.IsXbitEN = ImageQualityConfig.IsO22bit;
                if (!ON_OFF_State.Instance.Bit18Switch)
                    ON_OFF_State.Instance.Bit18Switch = ImageQualityConfig.Is18Bit;
                // ColorIndex is overwritten unconditionally. It decides which gamut entry is
                // selected later in this method.
                ON_OFF_State.Instance.ColorIndex = ImageQualityConfig.Colorindex;
                ON_OFF_State.Instance.IsRGBShakeAll = ImageQualityConfig.IsRGBShakeAll;
                this.ColorGamutAddDate = ImageQualityConfig.ColorGamutAddDate;
                this.GrayAddDate = ImageQualityConfig.GrayAddDate;
                this.IsBrightTime = ImageQualityConfig.IsBrightTime;
                IsColorTempreture2 = ImageQualityConfig.IsColorTempreture2;
            }
            else
            {
                // Without a saved config the panel falls back to the default gamut list and
                // default measured primaries, selects the first entry and uses one-key mode.
                ColourGamut_ItemSource = InitGolorGamutItemSource();
                InitLEDColorGamutInfo();
                if (ColourGamut_ItemSource != null)
                {
                    foreach (var item in ColourGamut_ItemSource.ToList())
                    {
                        if (item.Key == 0)
                        {
                            item.DispalyName = LangStrResource.ModeBase.GetLangStrEx("原始色域", "img_OriginGamut");
                        }
                    }
                    if (ColourGamut_ItemSource.Count > 0)
                    {
                        SelectColourGamut = ColourGamut_ItemSource[0];
                    }
                }
                IsAutoSelect = true;
            }

            this.LedColorGamutInfo = tempValue.ColorGamutInfo;
            // Coverage labels are computed only when measured gamut data is present, judged by
            // IsNullLEDColorGamutInfo.
            if (!ColorManagerCoefConvert.IsNullLEDColorGamutInfo(lEDColorGamutInfo))
            {
                InitLEDColorGamut();
                if (ColourGamut_ItemSource == null || ColourGamut_ItemSource.Count <= 0)
                {
                    ColourGamut_ItemSource = InitGolorGamutItemSource();
                }
                foreach (var item in ColourGamut_ItemSource.ToList())
                {
                    if (item.Key > 0 && item.Value != null)
                    {
                        // Computes how much of each target gamut (every entry with Key above 0 and
                        // a Value) the measured LED gamut covers. Item2 is a fraction, so 0.8532
                        // becomes the label "Name(85.32%)", formatted with two decimals in the
                        // current culture.
                        var model = ColorManagerCoefConvert.GetICCgamutCoverge(new LEDColorGamutInfo()
                        {
                            LEDColorGamnut = lEDColorGamutInfo.LEDColorGamnut,
                            TargetColorGamnut = (ColorGamut)item.Value
                        });
                        if (model != null)
                        {
                            item.DispalyName = ((ColorGamut)item.Value).Name + "(" + (model.Item2 * 100).ToString("N2") + "%)";
                        }
                    }
                }
            }

            #region 色域运行初始化数据
            if (ColourGamut_ItemSource != null && ColourGamut_ItemSource.Count > 0 && ColourGamut_ItemSource.Count > 0)
            {
                // Keeps the shared index inside the list and writes the correction back to
                // ON_OFF_State. For example, an index of 5 with 3 entries resets to 0 and selects
                // the first gamut.
                if (Common.ImageQuality.CommonData.ON_OFF_State.Instance.ColorIndex >= ColourGamut_ItemSource?.Count)
                {
                    Common.ImageQuality.CommonData.ON_OFF_State.Instance.ColorIndex = 0;
                }
                SelectColourGamut = ColourGamut_ItemSource[Common.ImageQuality.CommonData.ON_OFF_State.Instance.ColorIndex];
            }

            // Brightness values are restored only when saved. Without them the properties keep
            // their previous values.
            if (tempValue.LEDBrightInfo != null)
            {
                BrightnessBefore = tempValue.LEDBrightInfo.BeforeCorrectBrightness;
                BrightnessAfter = tempValue.LEDBrightInfo.AfterCorrectBrightness;
                PeakBrightness = tempValue.LEDBrightInfo.PeakBrightness;
                // Overdrive is restored only when the function list enables brightness super
                // drive. Otherwise it is forced off whatever was saved.
                IsBrightnessOverDiveChecked = ConstFunctionList.Instance.IsBrightnessSuperDrive ? tempValue.LEDBrightInfo.IsBrightnessOverDive : false;
                // The cast drops any fractional part toward zero, so 999.7 becomes 999.
                Max_Brightness = (int)tempValue.LEDBrightInfo.MaxBrightness;
            }

            // Runs whether or not brightness data was restored above.
            DealBrightnessError();
            #endregion
            if (tempValue.ImageQualityConfig != null)
            {
                this.IsCheckStartGrayLevel = tempValue.ImageQualityConfig.IsCheckStartGrayLevel;
                // A saved 0 counts as "not set" and selects the first list item. For example, a
                // SelectBitWide of 0 becomes 6.
                if (tempValue.ImageQualityConfig.SelectBitWide == 0)
                {
                    SelectBitWide = BitWideItemSource[0];
                }
                else
                {
                    SelectBitWide = tempValue.ImageQualityConfig.SelectBitWide;
                }
                if (tempValue.ImageQualityConfig.SelectBitDepth == 0)
                {
                    SelectBitDepthItem = BitDepthItemSource[0];
                }
                else
                {
                    // A non-zero depth is restored as a number through SelectBitDepth, whereas the
                    // default goes through the string item SelectBitDepthItem.
                    SelectBitDepth = tempValue.ImageQualityConfig.SelectBitDepth;
                }
                if (tempValue.ImageQualityConfig.SelectGrayLevelB == 0)
                {
                    SelectGrayLevelB = GrayLevelItemSource[0];
                }
                else
                {
                    SelectGrayLevelB = tempValue.ImageQualityConfig.SelectGrayLevelB;
                }
                if (tempValue.ImageQualityConfig.SelectGrayLevelG == 0)
                {
                    SelectGrayLevelG = GrayLevelItemSource[0];
                }
                else
                {
                    SelectGrayLevelG = tempValue.ImageQualityConfig.SelectGrayLevelG;
                }
                if (tempValue.ImageQualityConfig.SelectGrayLevelR == 0)
                {
                    SelectGrayLevelR = GrayLevelItemSource[0];
                }
                else
                {
                    SelectGrayLevelR = tempValue.ImageQualityConfig.SelectGrayLevelR;
                }
                // Runs after all bit and gray selections are in place, so it sees the restored
                // values.
                JudgeIs24BitData();
            }
        }
        /// <summary>
        /// Fills the measured gamut with the same fixed primaries as the constructor's default. The
        /// time is stored as local time formatted with the current culture.
        /// </summary>
        private void InitLEDColorGamutInfo()
        {
            this.lEDColorGamutInfo = new Common.ImageQuality.CommonData.LEDColorGamutInfo();
            this.lEDColorGamutInfo.LEDColorGamnut = new Common.ImageQuality.CommonData.ColorGamut();
            this.lEDColorGamutInfo.LEDColorGamnut.RedPoint = new Common.ImageQuality.CommonData.OneColorPoint() { X = 0.69, Y = 0.3, Lum = 809.06 };
            this.lEDColorGamutInfo.LEDColorGamnut.GreenPoint = new Common.ImageQuality.CommonData.OneColorPoint() { X = 0.17, Y = 0.73, Lum = 1796.57 };
            this.lEDColorGamutInfo.LEDColorGamnut.BluePoint = new Common.ImageQuality.CommonData.OneColorPoint() { X = 0.13, Y = 0.08, Lum = 291.38 };
            this.lEDColorGamutInfo.LEDColorGamnut.WhitePoint = new Common.ImageQuality.CommonData.OneColorPoint() { X = 0.69, Y = 0.3, Lum = 809.06 };
            this.lEDColorGamutInfo.Time = DateTime.Now.ToString();
        }
        #endregion
        #region GrayLevel

        /// <summary>
        /// bitWideItemSource
        /// </summary>
        private ObservableCollection<int> bitWideItemSource;
        /// <summary>
        /// selectBitWide
        /// </summary>
        private int selectBitWide;
        /// <summary>
        /// bitDepthItemSource
        /// </summary>
        private ObservableCollection<string> bitDepthItemSource;
        /// <summary>
        /// selectBitDepthItem
        /// </summary>
        private string selectBitDepthItem;
        /// <summary>
        /// selectBitDepth
        /// </summary>
        private int selectBitDepth;
        /// <summary>
        /// isCheckStartGrayLevel
        /// </summary>
        bool isCheckStartGrayLevel;
        /// <summary>
        /// grayLevelItemSource
        /// </summary>
        private ObservableCollection<int> grayLevelItemSource;
        /// <summary>
        /// selectGrayLevelR
        /// </summary>
        int selectGrayLevelR;
        /// <summary>
        /// selectGrayLevelG
        /// </summary>
        int selectGrayLevelG;
        /// <summary>
        /// selectGrayLevelB
        /// </summary>
        int selectGrayLevelB;
        /// <summary>
        /// ExtendGray
        /// </summary>
        private int _extendGray;
        /// <summary>
        /// send18Bit
        /// </summary>
        bool send18Bit;
        /// <summary>
        /// IsEnableXbitAndGray
        /// </summary>
        bool isEnableXbitAndGray;
        /// <summary>
        /// IsSupport24Bit
        /// </summary>
        private Visibility _isSupport24Bit;
        /// <summary>
        /// _constFunction24Bit
        /// </summary>
        private bool _constFunction24Bit;
        /// <summary>
        /// 白平衡倍速模式
        /// </summary>
        private bool _isColourTemperatureSpeedUp;
        /// <summary>
        /// ChipGrayDepth
        /// </summary>
        private int chipGrayDepth;
        /// <summary>
        /// ExtendGrayTip
        /// </summary>
        private string extendGrayTip;
        /// <summary>
        /// ExtendBitVisibility
        /// </summary>
        private Visibility extendBitVisibility;
        #endregion

        #region Versions 2.0 (color gamut)
        /// <summary>
        /// 是否开启原始色域
        /// </summary>
        public bool OriginalGamutIsSHow
        {
            get => originalGamutIsSHow;
            set
            {
                originalGamutIsSHow = value;
                RaisePropertyChanged("OriginalGamutIsSHow");
            }

        }


        /// <summary>
        /// 初始化表格数据
        /// </summary>
        private void InitColorGamutGridSource_Manual()
        {
            // Rebuilds the manual grid with localized color names by row position: row 0 red, 1
            // green, 2 blue, 3 white. Any further rows keep their names. The rows are the same
            // objects as before, only collected into a new list.
            List<ColorGamutGrid> colorGamutGridSource_Manual_New = new List<ColorGamutGrid>();
            if (ColorGamutGridSource_Manual != null)
            {
                for (int i = 0; i < this.ColorGamutGridSource_Manual.Count; i++)
                {
                    ColorGamutGrid colorGamutGrid_New = new ColorGamutGrid();
                    colorGamutGrid_New = ColorGamutGridSource_Manual[i];
                    switch (i)
                    {
                        case 0:
                            colorGamutGrid_New.ColorName = LangStrResource.ModeBase.GetLangStrEx("红", "img_Red");
                            break;
                        case 1:
                            colorGamutGrid_New.ColorName = LangStrResource.ModeBase.GetLangStrEx("绿", "img_Green");
                            break;
                        case 2:
                            colorGamutGrid_New.ColorName = LangStrResource.ModeBase.GetLangStrEx("蓝", "img_Blue");
                            break;
                        case 3:
                            colorGamutGrid_New.ColorName = LangStrResource.ModeBase.GetLangStrEx("白", "img_White");
                            break;
                        default:
                            break;
                    }
                    colorGamutGridSource_Manual_New.Add(colorGamutGrid_New);
                }
                // Clear empties the old list object, but the rows survive because they were
                // already added to the new list. Any code still holding the old list sees it
                // empty.
                ColorGamutGridSource_Manual.Clear();
                ColorGamutGridSource_Manual = colorGamutGridSource_Manual_New;
            }
        }

        /// <summary>
        /// 换语言之后更新ComBox显示的内容
        /// </summary>
        private void UpdateSwitchLanguage()
        {
            // Called from a worker thread, the handler re-runs itself synchronously on the UI
            // thread. With no Application, the null-conditional result is null rather than false,
            // so it runs on the current thread.
            if (System.Windows.Application.Current?.Dispatcher?.CheckAccess() == false)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => UpdateSwitchLanguage());
            }
            else
            {
                try
                {
                    if (ColourGamut_ItemSource != null)
                    {
                        //更新下拉框文本
                        var newVal = ColourGamut_ItemSource.FirstOrDefault(x => x.Key == 0);
                        if (newVal != null)
                        {
                            newVal.DispalyName = LangStrResource.ModeBase.GetLangStrEx("原始色域", "img_OriginGamut");
                        }

                        // The LED gamut views and the manual grid are rebuilt only when measured
                        // gamut data exists, so their texts follow the new language.
                        if (!ColorManagerCoefConvert.IsNullLEDColorGamutInfo(lEDColorGamutInfo))
                        {
                            InitLEDColorGamut();
                            InitColorGamutGridSource_Manual();
                        }
                    }
                    // Raised so the bound calibration status text is read again in the new
                    // language.
                    this.RaisePropertyChanged("IsColorTempreture");
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, so a failure here does not propagate
                    // back to the code that raised the language switch.
                    Common.Log.LogHelper.WriteLog(new MsgInfo() { Caption = "ImageQualityRight_VM.UpdateSwitchLanguage", Content = "语言切换失败：" + ex.Message + "\n" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                }
            }
        }
        #endregion


        #region Versions 3.0
        /// <summary>
        /// 目标红色点坐标
        /// </summary>
        private System.Windows.Point r_TargetGamut;

        /// <summary>
        /// 目标绿色点坐标
        /// </summary>
        private System.Windows.Point g_TargetGamut;

        /// <summary>
        /// 目标蓝色点坐标
        /// </summary>
        private System.Windows.Point b_TargetGamut;

        /// <summary>
        /// 原始红色点坐标
        /// </summary>
        private System.Windows.Point r_OriginalGamut;

        /// <summary>
        /// 原始绿色点坐标
        /// </summary>
        private System.Windows.Point g_OriginalGamut;

        /// <summary>
        /// 原始蓝色点坐标
        /// </summary>
        private System.Windows.Point b_OriginalGamut;

        /// <summary>
        /// 是否同步设置
        /// </summary>
        private bool _synSetting = true;

        /// <summary>
        /// 是否开启原始色域
        /// </summary>
        private bool targetGamutIsOpen = true;


        /// <summary>
        /// 是否开启原始色域
        /// </summary>
        private bool originalGamutIsSHow = false;
        #endregion

        private System.Windows.Visibility _isCollectionSpeedUpVisibility = System.Windows.Visibility.Visible;

        /// <summary>
        /// 正在关闭
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Follows the standard dispose pattern: the managed cleanup runs through
            // Dispose(true).
            Dispose(true);

            // Tells the garbage collector that no finalizer call is needed, because cleanup has
            // already run.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region  白平衡
        private int colorTemptureValue = 6500;
        private bool SendCommand = true;
        /// <summary>
        /// 白平衡数据
        /// </summary>
        private bool colorTemptureEnable;
        #endregion
    }
}
