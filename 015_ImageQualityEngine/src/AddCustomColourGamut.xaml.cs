/*
 * Lets the user shape a custom colour gamut by dragging three handle paths over a chromaticity
 * canvas, one handle per primary, and confirm it under a short name. Each handle's position is
 * written into two of the triangle edges tR, tB and tG and into the view model's R, G or B target
 * point, so the drawing and the stored gamut stay in step. BoundaryHelper filters every drag, so a
 * handle only moves while the pointer lies in the region of its own primary. Releasing the mouse
 * over the canvas marks the view model as idle and asks it to send the colour. The confirm button
 * checks the name before calling Confirm.
 */
using Common.ImageQuality.Enum;
using Common.Params;
using Common.Public.Models;
using ImageQualityEngine.MVVM;
using LangStrResource;
using System;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Data;
using Point = System.Windows.Point;

namespace ImageQualityEngine
{
    /// <summary>
    /// AddCustomColourGamut.xaml 的交互逻辑
    /// </summary>
    public partial class AddCustomColourGamut : Window
    {
        /// <summary>
        /// Created as a field initializer, so it exists before the constructor runs and InitInfo
        /// can read its target points before it becomes the DataContext.
        /// </summary>
        public AddCustomColourGamut_VM vm = new AddCustomColourGamut_VM();
        public AddCustomColourGamut()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitInfo();
                    this.DataContext = vm;
                    this.Activate();
        }
        /// <summary>
        /// 设置开始色域
        /// </summary>
        /// <param name="OriginalColorGamut">端点坐标和名称</param>
        /// <param name="isEdit">是否为编辑色域</param>
        /// <param name="targetColor">如果是编辑模式，targetColor为色域坐标</param>
        public void SetOriginalColorGamut(Common.Public.Models.KeyAndValue OriginalColorGamut,bool isEdit=false,Common.Public.Models.KeyAndValue targetColor=null)
        {
            // This method passes the endpoints and optional target coordinates to the view model
            // but does not redraw the triangle; the drawing follows only after InitInfo, a combo
            // box change or a grid cell change.
            vm.SetOriginalColorGamut(OriginalColorGamut,targetColor);
        }

        Polygon polygon = new Polygon();

        public void InitInfo()
        {
            // Redraws the triangle from the stored targets; each call moves both edges that meet
            // at that vertex.
            UpdateRhomboid(vm.R_TargetGamut, OperateLeftTop);
            UpdateRhomboid(vm.B_TargetGamut, OperateRightBottom2);
            UpdateRhomboid(vm.G_TargetGamut, OperateRightBottom);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #region 拖拽操作相关

        private void OperateMouseDown(object sender, MouseButtonEventArgs e)
        {
            Path tempPath = sender as Path;
            tempPath.CaptureMouse();
        }

        private void OperateMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Path tempPath = sender as Path;

            Point temp = e.GetPosition(RootCanvas);

            // The shifted point, not the scaled one, is what gets drawn and stored; x and y are
            // used only for the region test. Example: a pointer at (232, 226) gives temp (200,
            // 200) and x = y = 0.5.
            temp.X = temp.X - 32;
            temp.Y = temp.Y - 26;

            float x = (float)(temp.X / 400);

            float y = (float)(temp.Y / 400);

            bool isInBound = false;
            LEDColorType selectedType = default(LEDColorType);
            LEDColorType currentType = default(LEDColorType);
            // The handle's name decides which primary it may move in; an unknown name keeps the
            // enum default.
            switch (((FrameworkElement)sender).Name)
            {
                case "OperateLeftTop":
                    selectedType = LEDColorType.R;
                    break;
                case "OperateRightBottom":
                    selectedType = LEDColorType.G;
                    break;
                case "OperateRightBottom2":
                    selectedType = LEDColorType.B;
                    break;
                default:
                    break;
            }

            // The move is dropped when the point is outside every region or in a region other than
            // the handle's own, so the handle stays at its last accepted position.
            BoundaryHelper.Instance.JudgePointValid(new PointF(x, y), out isInBound, out currentType);
            if (!isInBound)
            {
                return;
            }
            if (selectedType != currentType)
            {
                return;
            }

            UpdateRhomboid(temp, tempPath);
        }

        private void OperateMouseUp(object sender, MouseButtonEventArgs e)
        {
            Path tempPath = sender as Path;
            tempPath.ReleaseMouseCapture();
        }


        /// <summary>
        /// Each vertex is shared by two edges: R ends tR and starts tB, G ends tB and tG, B starts
        /// tR and tG. Both edges must move together or the triangle would open up. The view model
        /// gets a fresh Point built from the position.
        /// </summary>
        public void UpdateRhomboid(Point movePoint, Path tmpPath)
        {
            switch (tmpPath.Name)
            {
                //RGB中R色的控制点
                case "OperateLeftTop":
                    tR.EndPoint = movePoint;
                    tB.StartPoint = movePoint;
                    vm.R_TargetGamut = new Point(movePoint.X, movePoint.Y);
                    break;
                //RGB中G色的控制点
                case "OperateRightBottom":
                    tB.EndPoint = movePoint;
                    tG.EndPoint = movePoint;
                    vm.G_TargetGamut = new Point(movePoint.X, movePoint.Y);
                    break;
                case "OperateRightBottom2":
                    tR.StartPoint = movePoint;
                    tG.StartPoint = movePoint;
                    vm.B_TargetGamut = new Point(movePoint.X, movePoint.Y);
                    break;

                default:
                    break;
            }
        }

        #endregion


        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InitInfo();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(vm.ColorDisName))
            {
                return;
            }

            // The name must be non-empty and under 16 UTF-8 bytes, so at most 15 bytes: five
            // Chinese characters at 3 bytes each pass, six (18 bytes) fail. A failed check returns
            // silently and leaves the window open.
            int byteLen = Encoding.UTF8.GetBytes(vm.ColorDisName).Length;
            if (byteLen >= 16)
            {
                return;
            }

            vm.Confirm();
            this.Close();

        }

        private void DataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Redraws after a grid edit so values typed into cells also move the handles.
        /// </summary>
        private void DataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            UpdateRhomboid(vm.R_TargetGamut, OperateLeftTop);
            UpdateRhomboid(vm.B_TargetGamut, this.OperateRightBottom2);
            UpdateRhomboid(vm.G_TargetGamut, this.OperateRightBottom);
        }
        private void RootCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Preview events reach the canvas for presses on any child, including the handles, so
            // the flag is set at the start of every drag.
            vm.IsMouseUp = false; //按下

        }

        private void RootCanvas_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The colour is sent once per release, not on every mouse move.
            vm.IsMouseUp = true; //鼠标抬起  开始调色
            vm.SendColor();

        }
    }
}
