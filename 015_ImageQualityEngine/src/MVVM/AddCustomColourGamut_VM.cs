/*
 * View model for the custom gamut window. SetOriginalColorGamut stores the original gamut and
 * fills the base list. Choosing a base gamut sets the three corner points and a four-row grid
 * (red, green, blue, white). Grid edits to a primary move its corner only if the point lies in
 * that colour's region. SendColor turns the original gamut and the current target into a
 * colour-adjust matrix and uploads it to the selected equipment. Confirm hands the target to
 * Action. SendColor does nothing until SetOriginalColorGamut has given it a ColorGamut.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BRARARIO.ControllerMode.Equipment;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.Params;
using Common.Public.Models;
using GalaSoft.MvvmLight;
using ImageQuality;
using LangStrResource;

namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// 自定义色域窗口VM: the corners are canvas points (chromaticity x and y times 400), the base
    /// list is the original gamut (key 0) and the standard gamuts with the right panel's keys.
    /// </summary>
    public class AddCustomColourGamut_VM : ViewModelBase
    {
        /// <summary>
        /// 编辑时填表不预览
        /// </summary>
        public bool isEdit;
        /// <summary>
        /// 保存回调(确定)
        /// </summary>
        public Action<KeyAndValue> Action;
        /// <summary>
        /// The source side of the preview matrix. Only SetOriginalColorGamut sets it; while it is
        /// null, SendColor returns at once.
        /// </summary>
        private ColorGamut _originalColorGamut;
        /// <summary>
        /// Canvas coordinates are chromaticity times 400, so a red corner at x 0.64, y 0.33 is the
        /// point (256, 132); GetTargetColorGamut divides by 400 again.
        /// </summary>
        private Point r_TargetGamut, g_TargetGamut, b_TargetGamut;
        private string colorDisName, title = ModeBase.GetLangStrEx("添加自定义色域", "img_addColor");
        private KeyAndValue selectColourGamut;
        private ObservableCollection<KeyAndValue> colourGamut_ItemSource = new ObservableCollection<KeyAndValue>();
        private List<ColorGamutGrid> colorGamutGridSource;

        public Point R_TargetGamut
        {
            get { return r_TargetGamut; }
            set { r_TargetGamut = value; RaisePropertyChanged("R_TargetGamut"); }
        }

        public Point G_TargetGamut
        {
            get { return g_TargetGamut; }
            set { g_TargetGamut = value; RaisePropertyChanged("G_TargetGamut"); }
        }

        public Point B_TargetGamut
        {
            get { return b_TargetGamut; }
            set { b_TargetGamut = value; RaisePropertyChanged("B_TargetGamut"); }
        }

        public string ColorDisName
        {
            get { return colorDisName; }
            set { colorDisName = value; RaisePropertyChanged("ColorDisName"); }
        }

        public string Title
        {
            get { return title; }
            set { title = value; RaisePropertyChanged("Title"); }
        }

        /// <summary>
        /// 鼠标抬起(拖拽结束)
        /// </summary>
        public bool IsMouseUp { get; set; } = true;

        public ObservableCollection<KeyAndValue> ColourGamut_ItemSource
        {
            get { return colourGamut_ItemSource; }
            set { colourGamut_ItemSource = value; RaisePropertyChanged("ColourGamut_ItemSource"); }
        }

        /// <summary>
        /// 基准色域: its corners and grid become the starting target
        /// </summary>
        public KeyAndValue SelectColourGamut
        {
            get { return selectColourGamut; }
            set
            {
                selectColourGamut = value;
                RaisePropertyChanged("SelectColourGamut");
                // A null selection or a value that is not a ColorGamut leaves the corners and grid
                // as they were.
                if (value?.Value is ColorGamut gamut)
                    SetTarget(gamut);
            }
        }

        public List<ColorGamutGrid> ColorGamutGridSource
        {
            get { return colorGamutGridSource; }
            set { colorGamutGridSource = value; RaisePropertyChanged("ColorGamutGridSource"); }
        }

        /// <summary>
        /// 设置原始色域和基准色域列表; a target (same key as a listed gamut) replaces that entry
        /// </summary>
        public void SetOriginalColorGamut(KeyAndValue originalColorGamut, KeyAndValue targetColor)
        {
            _originalColorGamut = originalColorGamut?.Value as ColorGamut;
            var items = ImageQualityRight_VM.InitGolorGamutItemSource();
            // Entry 0 of the standard list is always overwritten by the original gamut, whatever
            // InitGolorGamutItemSource put there.
            items[0] = originalColorGamut;
            var replaced = targetColor == null ? null : items.FirstOrDefault(x => x.Key == targetColor.Key);
            // The entry is rebuilt rather than edited so the list keeps its own display name while
            // taking the target's value.
            if (replaced != null)
                items[items.IndexOf(replaced)] = new KeyAndValue() { Key = targetColor.Key, Value = targetColor.Value, DispalyName = replaced.DispalyName };
            ColourGamut_ItemSource = items;
            // Setting the property runs SetTarget through its setter. With no matching key, or a
            // null target, the original gamut becomes the starting target.
            SelectColourGamut = replaced != null ? items.First(x => x.Key == targetColor.Key) : originalColorGamut;
        }

        private void SetTarget(ColorGamut gamut)
        {
            R_TargetGamut = new Point(gamut.RedPoint.X * 400, gamut.RedPoint.Y * 400);
            G_TargetGamut = new Point(gamut.GreenPoint.X * 400, gamut.GreenPoint.Y * 400);
            B_TargetGamut = new Point(gamut.BluePoint.X * 400, gamut.BluePoint.Y * 400);
            // The row order is relied on elsewhere: ManualColorGamutReturn treats rows 0 to 2 as
            // red, green and blue, and GetTargetColorGamut reads white from row 3.
            ColorGamutGridSource = new List<ColorGamutGrid>()
            {
                NewRow(ModeBase.GetLangStrEx("红", "img_Red"), gamut.RedPoint),
                NewRow(ModeBase.GetLangStrEx("绿", "img_Green"), gamut.GreenPoint),
                NewRow(ModeBase.GetLangStrEx("蓝", "img_Blue"), gamut.BluePoint),
                NewRow(ModeBase.GetLangStrEx("白", "img_White"), gamut.WhitePoint),
            };
        }

        private ColorGamutGrid NewRow(string name, OneColorPoint point)
        {
            // Every row carries ManualColorGamutReturn as its callback, so an edit in any row
            // returns to this view model.
            return new ColorGamutGrid() { ColorName = name, Lum = point.Lum, Cx = point.X, Cy = point.Y, RetrunResult = ManualColorGamutReturn };
        }

        /// <summary>
        /// 表格编辑: a primary inside its own region moves its corner; one outside is marked red
        /// and the corner stays. The white row only changes the target's white.
        /// </summary>
        public void ManualColorGamutReturn(ColorGamutGrid colorGamutGrid)
        {
            // A row that is no longer in the current grid, for example after SetTarget built a new
            // one, is ignored.
            int row = ColorGamutGridSource == null ? -1 : ColorGamutGridSource.IndexOf(colorGamutGrid);
            if (row < 0)
                return;
            if (row < 3)
            {
                BoundaryHelper.Instance.JudgePointValid(new System.Drawing.PointF((float)colorGamutGrid.Cx, (float)colorGamutGrid.Cy), out bool isInBound, out LEDColorType colorType);
                // The row index picks the colour the region must match. A green-row point the
                // boundary helper classes as Red counts as invalid, even inside the bounds.
                bool valid = isInBound && colorType == new[] { LEDColorType.Red, LEDColorType.Green, LEDColorType.Blue }[row];
                colorGamutGrid.CxForeColor = colorGamutGrid.CyForeColor = valid ? Brushes.Black : Brushes.Red;
                // An invalid point is only recoloured. The corner keeps its last valid position,
                // so a later preview or confirm still uses that position.
                if (!valid)
                    return;
                var point = new Point(colorGamutGrid.Cx * 400, colorGamutGrid.Cy * 400);
                if (row == 0) R_TargetGamut = point;
                else if (row == 1) G_TargetGamut = point;
                else B_TargetGamut = point;
            }
            // A white-row edit reaches this point too; its new Cx and Cy enter the target through
            // GetTargetColorGamut.
            if (!isEdit)
                SendColor();
        }

        /// <summary>
        /// 当前目标色域: the corners, the white point and luminances of the grid, named ColorDisName
        /// </summary>
        public ColorGamut GetTargetColorGamut()
        {
            var rows = ColorGamutGridSource;
            // Without exactly four rows there is no target, so SendColor and Confirm both do
            // nothing.
            if (rows == null || rows.Count != 4)
                return null;
            // Corner positions come from the dragged points, but luminances come from the grid
            // rows, so a drag changes chromaticity only.
            return new ColorGamut()
            {
                RedPoint = new OneColorPoint() { X = R_TargetGamut.X / 400, Y = R_TargetGamut.Y / 400, Lum = rows[0].Lum },
                GreenPoint = new OneColorPoint() { X = G_TargetGamut.X / 400, Y = G_TargetGamut.Y / 400, Lum = rows[1].Lum },
                BluePoint = new OneColorPoint() { X = B_TargetGamut.X / 400, Y = B_TargetGamut.Y / 400, Lum = rows[2].Lum },
                WhitePoint = new OneColorPoint() { X = rows[3].Cx, Y = rows[3].Cy, Lum = rows[3].Lum },
                Name = ColorDisName,
            };
        }

        /// <summary>
        /// 预览: after a drag, uploads the colour-adjust matrix from the measured gamut to the
        /// current target to the selected cards
        /// </summary>
        public void SendColor()
        {
            var target = GetTargetColorGamut();
            // The preview is skipped in these cases: mid-drag, with no original gamut or target,
            // while the shared editing flag is set, or with no equipment selected.
            if (!IsMouseUp || _originalColorGamut == null || target == null || ConstValue.Instance.IsEditing
                || Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count == 0)
                return;
            var matrix = ColorManagerCoefConvert.GetICCMatrixCoef(new LEDColorGamutInfo() { LEDColorGamnut = _originalColorGamut, TargetColorGamnut = target });
            // Only the matrix's first item is uploaded; a null result uploads nothing.
            if (matrix != null && matrix.Item1 != null)
                ImageQualityCommon.Instance.ImageQualityCommand.UpLoadColorAdjustCoefficient(true, matrix.Item1, null, false);
        }

        /// <summary>
        /// 确定: hands the named target gamut to the caller's Action
        /// </summary>
        public void Confirm()
        {
            var target = GetTargetColorGamut();
            if (target != null)
                Action?.Invoke(new KeyAndValue() { Value = target, DispalyName = ColorDisName });
        }
    }
}
