/*
 * Runs the gamut commands of this view model and passes collection settings to and from other
 * listeners. SynSettingCommand packs the current collection mode, the selected collection types,
 * the X and Y values, the before and after brightness and the speed-up switches into
 * SynSettingEvent. The Syn* methods take those same shapes and apply them back onto the
 * properties. The color assessment, add, edit and delete commands open modal dialogs, and the add
 * and edit dialogs return their result through an Action callback. That callback checks the
 * result, changes the shared gamut list through ImageQualityLeft_VM, and the selection is then
 * restored by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.Public.Models;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CA410;
using System.Collections.ObjectModel;
using ProtocalLibComomon;
using Common.Params;
using Singleton;
using BRARARIO.ControllerMode.Equipment;
using Controls.MessageBox;
using LangStrResource;
using System.Windows;
using Common.Log;
using Newtonsoft.Json;
using Common;
using Commom.Helper;
namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// 图像质量校正右侧VM
    /// </summary>
    public partial class ImageQualityRight_VM
    {
        /// <summary>
        /// Changes values only when a manual selection is made and brightness super drive is off;
        /// in every other case both values stay as they are. Max_Brightness is half of
        /// brightnessAfter, truncated by the int cast: 1001 gives 500.5, stored as 500.
        /// </summary>
        private void UpdatePeakBrightness(bool isMannualSelect)
        {
            if (isMannualSelect && !Common.Params.ConstFunctionList.Instance.IsBrightnessSuperDrive)
            {
                PeakBrightness = brightnessAfter;
                Max_Brightness = (int)(brightnessAfter / 2);
            }
        }

        /// <summary>
        /// The change notification uses the literal property name, so renaming the property also
        /// means updating that string.
        /// </summary>
        public Double BrightnessBefore
        {
            get { return brightnessBefore; }
            set { brightnessBefore = value; RaisePropertyChanged("BrightnessBefore"); }
        }

        /// <summary>
        /// The command is created on first access and kept in the field, so bindings and callers
        /// always get the same instance.
        /// </summary>
        public RelayCommand ColorAssess
        {
            get
            {
                return _colorAssess ?? (_colorAssess = new RelayCommand(() =>
                {
                    OpColorAssess();
                }, false));
            }
        }

        /// <summary>
        /// The checks run in this order, and the first one that fails shows a warning and stops:
        /// high-bit-gamma multi-mode support, then the light gun command, its connection and at
        /// least one selected device, then collected LED gamut data.
        /// </summary>
        public void OpColorAssess()
        {
            if (ConstFunctionList.Instance.IsMultiModeHighBitGamma)
            {
                NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("该接收卡暂不支持色彩评估", "img_nosupportColor"), NovaMessageBoxImage.Warning); return;
            }
            else if (LightGunCommon.Instance.LightGunCommand == null || !((ILingtGunable)LightGunCommon.Instance.LightGunCommand).IsConnected || SelectedEquipmentManager.Instance.SelectedEquipmentList.Count <= 0)
            {
                NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请先连接光枪或检查设备连接", "img_PlsConnGunOrDeviceFirst"), NovaMessageBoxImage.Warning); return;
            }
            if (SelectedEquipmentManager.Instance.SelectedEquipmentList.Count > 0)
            {
                if (LedColorGamutInfo == null || LedColorGamutInfo.LEDColorGamnut == null)
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请先进行色域采集", "img_PlsCollectGamautFirst"), NovaMessageBoxImage.Warning); return;
                }
                // The dialog's view model gets new KeyAndValue objects, so renaming them below
                // leaves this view model's entries unchanged. The ColorGamut values themselves are
                // the same objects in both lists.
                ColorAssess colorAssess = new ColorAssess();
                (colorAssess.DataContext as ColorAssess_VM).ColourGamut_ItemSource = new ObservableCollection<KeyAndValue>();
                foreach (KeyAndValue keyValue in ColourGamut_ItemSource)
                {
                    // The entry with key 0 is not passed to the assessment dialog.
                    if (keyValue.Key == 0) continue;
                    (colorAssess.DataContext as ColorAssess_VM).ColourGamut_ItemSource.Add(new KeyAndValue()
                    {
                        Key = keyValue.Key,
                        Value = keyValue.Value,
                        DispalyName = keyValue.DispalyName
                    });
                }

                foreach (KeyAndValue keyAndValue in (colorAssess.DataContext as ColorAssess_VM).ColourGamut_ItemSource)
                {
                    // The display name is reset to the bare gamut name, which drops any coverage
                    // suffix such as "(87.34%)" added when a custom gamut is saved.
                    keyAndValue.DispalyName = (keyAndValue.Value as ColorGamut).Name;
                }
                (colorAssess.DataContext as ColorAssess_VM).LedColorGamutInfo = LedColorGamutInfo;
                (colorAssess.DataContext as ColorAssess_VM).SelectColourGamut = SelectColourGamut;
                // The rates are passed only when both exist; otherwise the dialog keeps the values
                // it already has.
                if (ColorUtilizationRate != null && ColorCoverage != null)
                {
                    (colorAssess.DataContext as ColorAssess_VM).ColorUtilizationRate = ColorUtilizationRate;
                    (colorAssess.DataContext as ColorAssess_VM).ColorCoverage = ColorCoverage;
                }
                (colorAssess.DataContext as ColorAssess_VM).Action = (keyValue) =>
                {
                    // The dialog's choice is matched back to this view model's own entry by key.
                    // If no entry has that key, the selection becomes null.
                    SelectColourGamut = ColourGamut_ItemSource.FirstOrDefault(x => x.Key == keyValue.Key);
                };
                // Blocks until the dialog closes, so any selection change made through the
                // callback is already in place when this method returns.
                colorAssess.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the add dialog with no preset target gamut, because the optional targetColor
        /// argument is left null.
        /// </summary>
        public RelayCommand Colorcustom
        {
            get
            {
                return _colorcustom ?? (_colorcustom = new RelayCommand(() =>
                {
                    OpColorCustom();
                }, false));
            }
        }
        /// <summary>
        /// This flag is sent as the first argument of SynSettingEvent, so listeners receive it
        /// together with the rest of the settings.
        /// </summary>
        public bool SynSetting
        {
            get
            {
                return _synSetting;
            }
            set
            {
                _synSetting = value;
                RaisePropertyChanged("SynSetting");
            }
        }

        public RelayCommand SynSettingCommand
        {
            get
            {
                return _synSettingCommand ?? (_synSettingCommand = new RelayCommand(() =>
                {
                    // Sends a snapshot taken at the moment of the call. If no handler is attached,
                    // nothing happens. Receivers can apply each part with SynCollectFun,
                    // SynCollectType, SynColorTemptureXY and SynSpeedUp.
                    SynSettingEvent?.Invoke(_synSetting, GetCollectFunEnum(), GetCollectTypeList(), new System.Windows.Point(X, Y), new Tuple<double, double>(BrightnessBefore, BrightnessAfter), GetSpeedUpList());
                }, false));
            }
        }

        /// <summary>
        /// Holds a single entry, for color temperature. SynSpeedUp reads only that type back.
        /// </summary>
        private List<Tuple<CollectTypeEnum, bool>> GetSpeedUpList()
        {
            List<Tuple<CollectTypeEnum, bool>> tuples = new List<Tuple<CollectTypeEnum, bool>>();
            tuples.Add(new Tuple<CollectTypeEnum, bool>(CollectTypeEnum.ColorTemperature, IsColourTemperatureSpeedUp));
            return tuples;
        }

        /// <summary>
        /// The list keeps a fixed order: gamut, brightness, Rgb90, LowGrayMG, color temperature,
        /// WriteInCalibration. IsGrayLevelSelect maps to Rgb90 and
        /// IsColorTemperatureOverwriteSelect maps to WriteInCalibration. If nothing is selected,
        /// the list is empty.
        /// </summary>
        private List<CollectTypeEnum> GetCollectTypeList()
        {
            List<CollectTypeEnum> list = new List<CollectTypeEnum>();
            if (IsColourGamutSelect)
            {
                list.Add(CollectTypeEnum.ColourGamut);
            }
            if (IsBrightnessSelect)
            {
                list.Add(CollectTypeEnum.Brightness);
            }
            if (IsGrayLevelSelect)
            {
                list.Add(CollectTypeEnum.Rgb90);
            }
            if (IsLowGrayMGSelect)
            {
                list.Add(CollectTypeEnum.LowGrayMG);
            }
            if (IsColorTemperatureSelect)
            {
                list.Add(CollectTypeEnum.ColorTemperature);
            }
            if (IsColorTemperatureOverwriteSelect)
            {
                list.Add(CollectTypeEnum.WriteInCalibration);
            }
            return list;
        }

        /// <summary>
        /// Manual takes priority over Advance. Automatic is returned in every other case, even when
        /// IsAutoSelect itself is false.
        /// </summary>
        private CollectFunEnum GetCollectFunEnum()
        {
            if (IsManualSelect)
            {
                return CollectFunEnum.Manual;
            }
            else if (IsAdvanceSelect)
            {
                return CollectFunEnum.Advance;
            }
            else
            {
                return CollectFunEnum.Automatic;
            }
        }

        /// <summary>
        /// 同步采集功能列表
        /// </summary>
        /// <param name="collectFunEnum"></param>
        public void SynCollectFun(CollectFunEnum collectFunEnum)
        {
            // Leaves exactly one of the three mode flags true. Each flag is written only when it
            // differs from the target value, so property setters run only on a real change.
            switch (collectFunEnum)
            {
                case CollectFunEnum.Manual:
                    if (IsAutoSelect)
                        IsAutoSelect = !IsAutoSelect;
                    if (!IsManualSelect)
                        IsManualSelect = !IsManualSelect;
                    if (IsAdvanceSelect)
                        IsAdvanceSelect = !IsAdvanceSelect;
                    break;
                case CollectFunEnum.Advance:
                    if (IsAutoSelect)
                        IsAutoSelect = !IsAutoSelect;
                    if (IsManualSelect)
                        IsManualSelect = !IsManualSelect;
                    if (!IsAdvanceSelect)
                        IsAdvanceSelect = !IsAdvanceSelect;
                    break;
                // Any value that is not Manual or Advance is treated as Automatic. Setting
                // IsAutoSelect to true here can run SelectAllSubCheckBoxes through its setter,
                // unless ConstValue.Instance.IsEditing is set.
                case CollectFunEnum.Automatic:
                default:
                    if (!IsAutoSelect)
                        IsAutoSelect = !IsAutoSelect;
                    if (IsManualSelect)
                        IsManualSelect = !IsManualSelect;
                    if (IsAdvanceSelect)
                        IsAdvanceSelect = !IsAdvanceSelect;
                    break;
            }
        }

        /// <summary>
        /// 同步采集列表
        /// </summary>
        /// <param name="collectTypeList"></param>
        public void SynCollectType(List<CollectTypeEnum> collectTypeList)
        {
            // The first pass clears every flag whose type is missing from the list. The loop below
            // then sets the flags for the types that are present. Duplicate types in the list do
            // no harm, because a flag is only set while it is false.
            if (!collectTypeList.Contains(CollectTypeEnum.ColourGamut) && IsColourGamutSelect) IsColourGamutSelect = !IsColourGamutSelect;
            if (!collectTypeList.Contains(CollectTypeEnum.Brightness) && IsBrightnessSelect) IsBrightnessSelect = !IsBrightnessSelect;
            if (!collectTypeList.Contains(CollectTypeEnum.Rgb90) && IsGrayLevelSelect) IsGrayLevelSelect = !IsGrayLevelSelect;
            if (!collectTypeList.Contains(CollectTypeEnum.ColorTemperature) && IsColorTemperatureSelect) IsColorTemperatureSelect = !IsColorTemperatureSelect;
            if (!collectTypeList.Contains(CollectTypeEnum.WriteInCalibration) && IsColorTemperatureOverwriteSelect) IsColorTemperatureOverwriteSelect = !IsColorTemperatureOverwriteSelect;
            if (!collectTypeList.Contains(CollectTypeEnum.LowGrayMG) && IsLowGrayMGSelect) IsLowGrayMGSelect = !IsLowGrayMGSelect;
            // If IsAutoSelect earlier selected every sub box, this loop together with the first
            // pass brings the flags back to exactly the listed types.
            foreach (CollectTypeEnum collectTypeEnum in collectTypeList)
            {
                switch (collectTypeEnum)
                {
                    case CollectTypeEnum.ColourGamut:
                        if (!IsColourGamutSelect) IsColourGamutSelect = !IsColourGamutSelect;
                        break;
                    case CollectTypeEnum.Brightness:
                        if (!IsBrightnessSelect) IsBrightnessSelect = !IsBrightnessSelect;
                        break;
                    case CollectTypeEnum.Rgb90:
                        if (!IsGrayLevelSelect) IsGrayLevelSelect = !IsGrayLevelSelect;
                        break;
                    case CollectTypeEnum.ColorTemperature:
                        if (!IsColorTemperatureSelect) IsColorTemperatureSelect = !IsColorTemperatureSelect;
                        break;
                    case CollectTypeEnum.WriteInCalibration:
                        if (!IsColorTemperatureOverwriteSelect) IsColorTemperatureOverwriteSelect = !IsColorTemperatureOverwriteSelect;
                        break;
                    case CollectTypeEnum.LowGrayMG:
                        // LowGrayMG is turned on only when its option is visible. If it is
                        // requested while hidden, it stays off, and the first pass has already
                        // cleared it.
                        if (!IsLowGrayMGSelect && isLowGrayMGVisibility == Visibility.Visible) IsLowGrayMGSelect = !IsLowGrayMGSelect;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 同步色温xy坐标
        /// </summary>
        /// <param name="point"></param>
        public void SynColorTemptureXY(Point point)
        {
            // Each value is assigned only when it changes, so matching values leave the setters
            // untouched.
            if (X != point.X)
                X = point.X;
            if (Y != point.Y)
                Y = point.Y;
        }

        /// <summary>
        /// 同步参数加速开关
        /// </summary>
        /// <param name="speedUpList"></param>
        public void SynSpeedUp(List<Tuple<CollectTypeEnum, bool>> speedUpList)
        {
            // A null or empty list keeps the current switch unchanged, instead of turning it off.
            if (speedUpList == null || !speedUpList.Any())
            {
                return;
            }
            foreach (var item in speedUpList)
            {
                // Only ColorTemperature entries have an effect. If that type appears more than
                // once, the last entry wins.
                switch (item.Item1)
                {
                    case CollectTypeEnum.ColorTemperature:
                        IsColourTemperatureSpeedUp = item.Item2;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Opens the edit dialog for the currently selected gamut.
        /// </summary>
        public RelayCommand Editcolorcustom
        {
            get
            {
                return _editcolorcustom ?? (_editcolorcustom = new RelayCommand(() =>
                {
                    EditColorCustomOp();
                }, false));
            }
        }

        public void EditColorCustomOp()
        {
            // The dialog is created before the selection check below, and it is not shown if that
            // check fails.
            AddCustomColourGamut addCustomColourGamut = new AddCustomColourGamut();
            // The measured gamut is offered as the original only when all four points exist. The
            // points are copied into new OneColorPoint objects, so changes made in the dialog do
            // not touch the measured data.
            if (lEDColorGamutInfo != null && lEDColorGamutInfo.LEDColorGamnut != null && lEDColorGamutInfo.LEDColorGamnut.RedPoint != null && lEDColorGamutInfo.LEDColorGamnut.GreenPoint != null && lEDColorGamutInfo.LEDColorGamnut.BluePoint != null && lEDColorGamutInfo.LEDColorGamnut.WhitePoint != null)
            {
                addCustomColourGamut.SetOriginalColorGamut(new KeyAndValue()
                {
                    Key = 0,
                    Value = new ColorGamut()
                    {
                        RedPoint = new OneColorPoint() { Lum = lEDColorGamutInfo.LEDColorGamnut.RedPoint.Lum, X = lEDColorGamutInfo.LEDColorGamnut.RedPoint.X, Y = lEDColorGamutInfo.LEDColorGamnut.RedPoint.Y },
                        GreenPoint = new OneColorPoint() { Lum = lEDColorGamutInfo.LEDColorGamnut.GreenPoint.Lum, X = lEDColorGamutInfo.LEDColorGamnut.GreenPoint.X, Y = lEDColorGamutInfo.LEDColorGamnut.GreenPoint.Y },
                        BluePoint = new OneColorPoint() { Lum = lEDColorGamutInfo.LEDColorGamnut.BluePoint.Lum, X = lEDColorGamutInfo.LEDColorGamnut.BluePoint.X, Y = lEDColorGamutInfo.LEDColorGamnut.BluePoint.Y },
                        WhitePoint = new OneColorPoint() { Lum = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Lum, X = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.X, Y = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Y },
                        Name = "原始色域",
                    },
                    DispalyName = LangStrResource.ModeBase.GetLangStrEx("以原始色域为准", "img_BaseOriginalColor")
                }, true);
            }
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).Title = LangStrResource.ModeBase.GetLangStrEx("编辑自定义色域", "img_editColor");
            // The selected entry is captured before the dialog opens. Its key is used by the
            // callback and by the reselection after the dialog closes.
            var tempColor = SelectColourGamut;
            if (tempColor == null)
            {
                // Editing needs a selected target gamut; with none selected, an error is shown and
                // nothing opens.
                NovaMessageBox.ShowError(LangStrResource.ModeBase.GetLangStrEx("请选择目标色域", "img_ChooseColor"));
                return;
            }
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ColorDisName = tempColor.DispalyName;
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).isEdit = true;
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ColorGamutGridSource = new System.Collections.Generic.List<ColorGamutGrid>()
            {
                new ColorGamutGrid(){ColorName=LangStrResource.ModeBase.GetLangStrEx("红","img_Red"),Lum=(double)(tempColor.Value as ColorGamut).RedPoint.Lum,Cx=(double)(tempColor.Value as ColorGamut).RedPoint.X,Cy=(double)(tempColor.Value as ColorGamut).RedPoint.Y,RetrunResult = (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ManualColorGamutReturn},
                new ColorGamutGrid(){ColorName=LangStrResource.ModeBase.GetLangStrEx("绿","img_Green"),Lum=(double)(tempColor.Value as ColorGamut).GreenPoint.Lum,Cx=(double)(tempColor.Value as ColorGamut).GreenPoint.X,Cy=(double)(tempColor.Value as ColorGamut).GreenPoint.Y,RetrunResult = (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ManualColorGamutReturn},
                new ColorGamutGrid(){ColorName=LangStrResource.ModeBase.GetLangStrEx("蓝","img_Blue"),Lum=(double)(tempColor.Value as ColorGamut).BluePoint.Lum,Cx=(double)(tempColor.Value as ColorGamut).BluePoint.X,Cy=(double)(tempColor.Value as ColorGamut).BluePoint.Y,RetrunResult = (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ManualColorGamutReturn},
                new ColorGamutGrid(){ColorName=LangStrResource.ModeBase.GetLangStrEx("白","img_White"),Lum=(double)(tempColor.Value as ColorGamut).WhitePoint.Lum,Cx=(double)(tempColor.Value as ColorGamut).WhitePoint.X,Cy=(double)(tempColor.Value as ColorGamut).WhitePoint.Y,RetrunResult = (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ManualColorGamutReturn}
            };
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).R_TargetGamut = new System.Windows.Point((tempColor.Value as ColorGamut).RedPoint.X * 400, (tempColor.Value as ColorGamut).RedPoint.Y * 400);
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).G_TargetGamut = new System.Windows.Point((tempColor.Value as ColorGamut).GreenPoint.X * 400, (tempColor.Value as ColorGamut).GreenPoint.Y * 400);
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).B_TargetGamut = new System.Windows.Point((tempColor.Value as ColorGamut).BluePoint.X * 400, (tempColor.Value as ColorGamut).BluePoint.Y * 400);
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).IsMouseUp = false;
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ManualColorGamutReturn((addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ColorGamutGridSource[0]);
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ManualColorGamutReturn((addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ColorGamutGridSource[1]);
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ManualColorGamutReturn((addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ColorGamutGridSource[2]);
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ManualColorGamutReturn((addCustomColourGamut.DataContext as AddCustomColourGamut_VM).ColorGamutGridSource[3]);
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).IsMouseUp = true;
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).SendColor();
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).isEdit = false;
            (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).Action = (KeyValue) =>
            {
                // A result that is null or not a ColorGamut is only logged, and the list stays
                // unchanged.
                if (KeyValue == null || KeyValue.Value == null || !(KeyValue.Value is ColorGamut))
                {
                    LogHelper.WriteLog(new MsgInfo { Content = "保存自定义色域数据异常" });
                    return;
                }
                // The name must take fewer than 16 bytes in UTF-8. An 8-letter ASCII name (8
                // bytes) passes, and five CJK characters (15 bytes) pass, but six CJK characters
                // (18 bytes) are rejected.
                if (Encoding.UTF8.GetBytes((KeyValue.Value as ColorGamut).Name).Length >= 16)
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("自定义色域名称过长，请重新填写", "img_CustomGamautNameTooLong"), NovaMessageBoxImage.Error);
                    return;
                }
                // The duplicate check skips the entry being edited, matched by its key, so keeping
                // the same name is allowed.
                if (ColourGamut_ItemSource.Any(x => x.Key != tempColor.Key && x.Value != null && (x.Value as ColorGamut).Name == (KeyValue.Value as ColorGamut).Name))
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("自定义色域名称重复", "image_customReName"), NovaMessageBoxImage.Error);
                    return;
                }
                // The edited gamut keeps its old key. Deleting it (the entry of that key) and then
                // re-adding through the left panel replaces the entry, at the end of each list.
                KeyValue.Key = tempColor.Key;
                ImageQualityLeft_VM?.DeleteColourGamut_ItemSource(KeyValue);

                // Coverage is computed only when measured gamut data exists; otherwise temps is
                // null and the display name from the dialog is kept.
                Tuple<double, double> temps = lEDColorGamutInfo?.LEDColorGamnut == null ? null : ColorManagerCoefConvert.GetICCgamutCoverge(new LEDColorGamutInfo()
                {
                    LEDColorGamnut = lEDColorGamutInfo.LEDColorGamnut,
                    TargetColorGamnut = KeyValue.Value as ColorGamut
                });
                if (temps != null)
                {
                    // Item2 is shown as a percentage with two decimals: 0.8734 gives
                    // "Name(87.34%)".
                    KeyValue.DispalyName = $"{(KeyValue.Value as ColorGamut).Name}({(temps.Item2 * 100).ToString("N2")}%)";
                }
                ImageQualityLeft_VM?.AddColourGamut_ItemSource(KeyValue);
            };
            // Modal. The callback runs, if at all, before control returns here.
            addCustomColourGamut.ShowDialog();
            // Because the edited entry keeps its old key, selecting by that key picks the replaced
            // entry. If the callback rejected the result, the unchanged original is selected.
            SelectColourGamut = ColourGamut_ItemSource.FirstOrDefault(x => x.Key == tempColor.Key);
        }

        /// <summary>
        /// Removes the currently selected gamut entry.
        /// </summary>
        public RelayCommand Delcolorcustom
        {
            get
            {
                return _delcolorcustom ?? (_delcolorcustom = new RelayCommand(() =>
                {
                    DeleteColorCustom();
                }, false));
            }
        }

        public void DeleteColorCustom()
        {
            var temp = SelectColourGamut;
            // The current selection is passed as is, even when it is null.
            ImageQualityLeft_VM?.DeleteColourGamut_ItemSource(temp);
            ObservableCollection<KeyAndValue> temps = new ObservableCollection<KeyAndValue>();
            int index = 0;
            // Iterates a snapshot so the list can be rebuilt safely. The remaining entries are
            // renumbered from 0 in their current order: with keys 0,1,3 left after removing 2,
            // they become 0,1,2. OpColorCustom relies on this, because it uses the list count as
            // the next key.
            foreach (KeyAndValue KeyValue in ColourGamut_ItemSource.ToList())
            {
                temps.Add(new KeyAndValue()
                {
                    Key = index,
                    Value = KeyValue.Value,
                    DispalyName = KeyValue.DispalyName
                });
                index++;
            }
            // The old collection is emptied before the new one is assigned, so anything still
            // holding the old instance sees it as empty.
            ColourGamut_ItemSource.Clear();
            ColourGamut_ItemSource = temps;
            // Selects the first entry after renumbering, or null if the list is now empty.
            SelectColourGamut = ColourGamut_ItemSource.FirstOrDefault(x => x.Key == 0);
            RaisePropertyChanged("DeleteColorCustom");
        }

        /// <summary>
        /// targetColor is passed unchanged to the dialog as its preset target and may be null.
        /// </summary>
        public void OpColorCustom(KeyAndValue targetColor = null)
        {
            AddCustomColourGamut addCustomColourGamut = new AddCustomColourGamut();
            // keyIndex starts as the selected key. The callback overwrites it with the new entry's
            // key, so after the dialog the new entry is selected, or the old selection if nothing
            // was added.
            int keyIndex;
            if (SelectColourGamut == null)
            {
                NovaMessageBox.ShowError(LangStrResource.ModeBase.GetLangStrEx("请选择目标色域", "img_ChooseColor"));
                return;
            }
            else
            {
                keyIndex = SelectColourGamut.Key;
            }
            // The same check on all four points as in EditColorCustomOp. Without measured data the
            // dialog is never shown and the else branch below warns instead.
            if (lEDColorGamutInfo != null && lEDColorGamutInfo.LEDColorGamnut != null && lEDColorGamutInfo.LEDColorGamnut.RedPoint != null && lEDColorGamutInfo.LEDColorGamnut.GreenPoint != null && lEDColorGamutInfo.LEDColorGamnut.BluePoint != null && lEDColorGamutInfo.LEDColorGamnut.WhitePoint != null)
            {
                addCustomColourGamut.SetOriginalColorGamut(new KeyAndValue()
                {
                    Key = 0,
                    Value = new ColorGamut()
                    {
                        RedPoint = new OneColorPoint() { Lum = lEDColorGamutInfo.LEDColorGamnut.RedPoint.Lum, X = lEDColorGamutInfo.LEDColorGamnut.RedPoint.X, Y = lEDColorGamutInfo.LEDColorGamnut.RedPoint.Y },
                        GreenPoint = new OneColorPoint() { Lum = lEDColorGamutInfo.LEDColorGamnut.GreenPoint.Lum, X = lEDColorGamutInfo.LEDColorGamnut.GreenPoint.X, Y = lEDColorGamutInfo.LEDColorGamnut.GreenPoint.Y },
                        BluePoint = new OneColorPoint() { Lum = lEDColorGamutInfo.LEDColorGamnut.BluePoint.Lum, X = lEDColorGamutInfo.LEDColorGamnut.BluePoint.X, Y = lEDColorGamutInfo.LEDColorGamnut.BluePoint.Y },
                        WhitePoint = new OneColorPoint() { Lum = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Lum, X = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.X, Y = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Y },
                        Name = "原始色域",
                    },
                    DispalyName = LangStrResource.ModeBase.GetLangStrEx("以原始色域为基准", "img_BaseOriginalColor")
                }, false, targetColor);
                // The dialog's own list is preselected with the entry whose key matches this view
                // model's selection.
                addCustomColourGamut.vm.SelectColourGamut = addCustomColourGamut.vm.ColourGamut_ItemSource.FirstOrDefault(x => x.Key == SelectColourGamut.Key);
                (addCustomColourGamut.DataContext as AddCustomColourGamut_VM).Action = (KeyValue) =>
                {
                    if (KeyValue == null || KeyValue.Value == null || !(KeyValue.Value is ColorGamut))
                    {
                        LogHelper.WriteLog(new MsgInfo { Content = "保存自定义色域数据异常" });
                        return;
                    }
                    // A new gamut may not reuse any existing name, with no exception made for the
                    // selected entry.
                    if (ColourGamut_ItemSource.Any(x => x.Value != null && (x.Value as ColorGamut).Name == (KeyValue.Value as ColorGamut).Name))
                    {
                        NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("自定义色域名称重复", "image_customReName"), NovaMessageBoxImage.Error);
                        return;
                    }
                    // The new key is the current count, which is a free key as long as keys run
                    // from 0 to n-1. Key 28 is the last accepted value, so the list can grow to at
                    // most 29 entries: with 28 entries the key 28 is added, and with 29 the key
                    // would be 29 and is rejected.
                    KeyValue.Key = ColourGamut_ItemSource.Count();
                    if (KeyValue.Key > 28)
                    {
                        NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("添加自定义色域过多，请删除后添加", "img_AddColorMore"), NovaMessageBoxImage.Error);
                        return;
                    }
                    // The same coverage calculation and "Name(xx.xx%)" display name as in the edit
                    // callback.
                    Tuple<double, double> temps = ColorManagerCoefConvert.GetICCgamutCoverge(new LEDColorGamutInfo()
                    {
                        LEDColorGamnut = lEDColorGamutInfo.LEDColorGamnut,
                        TargetColorGamnut = KeyValue.Value as ColorGamut
                    });
                    if (temps != null)
                    {
                        KeyValue.DispalyName = $"{(KeyValue.Value as ColorGamut).Name}({(temps.Item2 * 100).ToString("N2")}%)";
                    }
                    ImageQualityLeft_VM?.AddColourGamut_ItemSource(KeyValue);
                    keyIndex = KeyValue.Key;
                };
                addCustomColourGamut.ShowDialog();
                // If the callback added nothing, keyIndex still holds the previous key and that
                // entry stays selected.
                SelectColourGamut = ColourGamut_ItemSource.FirstOrDefault(x => x.Key == keyIndex);
            }
            else
            {
                // Shown when no measured gamut exists, because adding a custom gamut needs it for
                // the original gamut and for the coverage calculation.
                NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请先进行色域采集", "img_PlsCollectGamautFirst"), NovaMessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 是否启用编辑
        /// </summary>
        public bool IsEnbleEdit
        {
            get
            {
                return isEnbleEdit;
            }
            set
            {
                isEnbleEdit = value;
                RaisePropertyChanged("IsEnbleEdit");
            }
        }

        /// <summary>
        /// 目标色域-可打开
        /// </summary>
        public bool TargetGamutIsOpen
        {
            get
            {
                return targetGamutIsOpen;
            }

            set
            {
                targetGamutIsOpen = value;
                RaisePropertyChanged("TargetGamutIsOpen");
            }
        }
        /// <summary>
        /// 目标色域-可修改
        /// </summary>
        public bool TargetGamutIsEnable
        {
            get
            {
                return targetGamutIsEnable;
            }

            set
            {
                targetGamutIsEnable = value;
                RaisePropertyChanged("TargetGamutIsEnable");
            }
        }

        /// <summary>
        /// 自动选择
        /// </summary>
        public bool IsAutoSelect
        {
            get
            {
                return isAutoSelect;
            }

            // The backing field is set before SelectAllSubCheckBoxes runs, so that call already
            // sees the new value. Sub boxes are selected only when the value becomes true and
            // ConstValue.Instance.IsEditing is off. Setting the value to false leaves the sub
            // boxes as they are.
            set
            {
                isAutoSelect = value;
                if (value && !(ConstValue.Instance.IsEditing))
                {
                    SelectAllSubCheckBoxes();
                }
                RaisePropertyChanged("IsAutoSelect");
            }
        }
    }
}
