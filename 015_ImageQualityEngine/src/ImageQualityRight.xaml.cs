/*
 * Code-behind for a WPF panel that draws gray-line curves for red, blue, green and white and turns
 * its controls' input into view-model sends. SetChat is the producer: it queues each incoming
 * point, and a background task started in the constructor polls that queue every 20 ms, stores the
 * point in a shared list and redraws that color's curve on the UI thread. An Off point clears
 * everything, and a 0,0 point for a color clears that color's earlier points. The remaining
 * handlers send gain, color temperature, bit-width and grayscale settings, some of which are also
 * kept in the shared ON_OFF_State switches. Dispose ends the polling loop and unhooks the language
 * event.
 */
using Common.Controls;
using Common.ImageQuality;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.Log;
using Common.Params;
using Common.Public.Models;
using Controls.MessageBox;
using GalaSoft.MvvmLight.Messaging;
using ImageQuality;
using ImageQualityEngine.MVVM;
using InteractiveDataDisplay.WPF;
using LangStrResource;
using Nova.DMLayer.Object;
using Singleton;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ImageQualityEngine
{
    /// <summary>
    /// ImageQualityRight.xaml 的交互逻辑
    /// </summary>
    public partial class ImageQualityRight : UserControl, IDisposable
    {
        /// <summary>
        /// Chosen in the constructor from the tool mode; the handlers below send through it, and it
        /// is disposed with the control.
        /// </summary>
        ImageQualityRight_VM viewMode = null;

        /// <summary>
        /// Does no drawing itself except for Off. An Off point empties the queue and then, on the
        /// UI thread, the stored points and all four curves. Any other point is only queued for the
        /// drawing loop. Errors are logged, not thrown.
        /// </summary>
        public void SetChat(GrayLineDataModel grayLineDataModel)
        {
            try
            {
                if (grayLineDataModel.ColorType == LEDColorType.Off)
                {
                    // Pending points are dropped before the reset so the loop has nothing queued
                    // from before it to draw.
                    lock (quenues)
                    {
                        quenues.Clear();
                    }
                    // Invoke blocks until the UI thread has cleared the list and the plots, so
                    // SetChat returns only after the reset is shown.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        lock (meauureModels)
                        {
                            meauureModels.Clear();
                        }
                        line1.Plot(new int[0], new int[0]);
                        line2.Plot(new int[0], new int[0]);
                        line3.Plot(new int[0], new int[0]);
                        line4.Plot(new int[0], new int[0]);
                    }));
                    return;
                }
                lock (quenues)
                {

                    quenues.Enqueue(grayLineDataModel);

                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo { Content = "图标绘制错误:" + ex.Message });
            }
        }

        /// <summary>
        /// Hand-off between SetChat and the drawing loop; enqueue and dequeue both lock on it.
        /// </summary>
        Queue<GrayLineDataModel> quenues = new Queue<GrayLineDataModel>();

        public ImageQualityRight()
        {

            // Drawing loop. It runs until Dispose clears isDisposable, takes at most one point per
            // pass and then sleeps 20 ms, so a burst of N points takes at least N×20 ms to draw.
            // Any exception is logged and ends the loop for the rest of the control's life.
            Task.Run(() =>
            {
                try
                {
                    while (isDisposable)
                    {
                        GrayLineDataModel grayLineDataModel = null;
                        if (quenues.Count > 0)
                        {
                            lock (quenues)
                            {
                                grayLineDataModel = quenues.Dequeue();
                            }
                        }

                        if (grayLineDataModel != null)
                        {
                            // Every point is stored, including a 0,0 point, before its color's
                            // curve is redrawn.
                            lock (meauureModels)
                            {
                                this.meauureModels.Add(grayLineDataModel);
                            }
                            if (grayLineDataModel.ColorType == LEDColorType.Red)
                            {
                                // ax and ay are deferred queries over the shared list. They run
                                // only when Plot and Max enumerate them on the UI thread, so they
                                // see the list after any removal below.
                                var ax = meauureModels.Where(y => y.ColorType == LEDColorType.Red).Select(m => m.RedX);
                                var ay = meauureModels.Where(y => y.ColorType == LEDColorType.Red).Select(n => n.RedY);
                                // A 0,0 red point acts as a reset. Red points with both
                                // coordinates nonzero are removed, but a red point with a zero
                                // coordinate, such as this one, stays. For example, red points
                                // (5,10), (8,20) and (0,0) leave only (0,0), so the curve is a
                                // single point and both plot sizes become 0.
                                if (grayLineDataModel.RedX == 0 && grayLineDataModel.RedY == 0)
                                {
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        meauureModels.RemoveAll(r => r.ColorType == LEDColorType.Red && r.RedX != 0 && r.RedY != 0);
                                        line1.Plot(new int[0], new int[0]);
                                    }));
                                }
                                this.Dispatcher.Invoke(new Action(() =>
                                {

                                    line1.Plot(ax, ay);
                                    // The plot size follows the maxima of the color drawn last;
                                    // red points (5,10) and (8,20) give width 8 and height 20.
                                    chart.PlotHeight = ay.Max();
                                    chart.PlotWidth = ax.Max();
                                }
                                ));
                            }

                            if (grayLineDataModel.ColorType == LEDColorType.Blue)
                            {
                                // Blue copies its points under the lock, and ax and ay are built
                                // from that copy before the 0,0 check. The plot below therefore
                                // uses the points as they were copied, not the list after removal.
                                List<GrayLineDataModel> blues;
                                lock (meauureModels)
                                {
                                    blues = meauureModels.Where(y => y.ColorType == LEDColorType.Blue).ToList();
                                }
                                var ax = blues.Select(m => m.BlueX).ToList();
                                var ay = blues.Select(n => n.BlueY).ToList();
                                if (grayLineDataModel.BlueX == 0 && grayLineDataModel.BlueY == 0)
                                {
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        meauureModels.RemoveAll(r => r.ColorType == LEDColorType.Blue && r.BlueX != 0 && r.BlueY != 0);
                                        line2.Plot(new int[0], new int[0]);
                                    }));
                                }
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    
                                    line2.Plot(ax, ay);
                                    chart.PlotHeight = ay.Max();
                                    chart.PlotWidth = ax.Max();
                                }
                                ));
                            }

                            if (grayLineDataModel.ColorType == LEDColorType.Green)
                            {
                                // Deferred queries as for red, evaluated on the UI thread after
                                // any 0,0 removal.
                                var ax = meauureModels.Where(y => y.ColorType == LEDColorType.Green).Select(m => m.GreenX);
                                var ay = meauureModels.Where(y => y.ColorType == LEDColorType.Green).Select(n => n.GreenY);
                                if (grayLineDataModel.GreenX == 0 && grayLineDataModel.GreenY == 0)
                                {
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        meauureModels.RemoveAll(r => r.ColorType == LEDColorType.Green && r.GreenX != 0 && r.GreenY != 0);
                                        line3.Plot(new int[0], new int[0]);
                                    }));
                                }
                                this.Dispatcher.Invoke(new Action(() =>
                                {

                                    line3.Plot(ax, ay);
                                    chart.PlotHeight = ay.Max();
                                    chart.PlotWidth = ax.Max();
                                }
                                ));
                            }

                            // White works on a locked copy as blue does, but a 0,0 point only
                            // clears the curve. The else branch skips the redraw, so the white
                            // curve stays blank until the next nonzero white point.
                            if (grayLineDataModel.ColorType == LEDColorType.White)
                            {
                                List<GrayLineDataModel> whites;
                                lock (meauureModels)
                                {
                                    whites = meauureModels.Where(y => y.ColorType == LEDColorType.White).ToList();
                                }
                                var ax = whites.Select(m => m.WhiteX).ToList();
                                var ay = whites.Select(m => m.WhiteY).ToList();
                                if (grayLineDataModel.WhiteX == 0 && grayLineDataModel.WhiteY == 0)
                                {
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        meauureModels.RemoveAll(r => r.ColorType == LEDColorType.White && r.WhiteX != 0 && r.WhiteY != 0);
                                        line4.Plot(new int[0], new int[0]);
                                    }));
                                }
                                else
                                {
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        line4.Plot(ax, ay);
                                        chart.PlotHeight = ay.Max();
                                        chart.PlotWidth = ax.Max();
                                    }
                                    ));
                                }

                            }

                        }
                        // Polling interval. When nothing is queued, the loop only sleeps and
                        // checks again.
                        System.Threading.Thread.Sleep(20);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(new MsgInfo { Content = "曲线绘制异常:" + ex.Message });
                }
            });

            // IsCabinetTool picks the view model type that backs the panel; cb_mg_Checked branches
            // on the same flag.
            if (ConstValue.Instance.IsCabinetTool)
                viewMode = new ImageQualityRight_VM();
            else
                viewMode = new ImageQualityRight_VM_exe();
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // this view model when the controls are built.
            DataContext = viewMode;
            InitializeComponent();
            // chart exists only after InitializeComponent, so auto-fit is enabled here.
            chart.IsAutoFitEnabled = true;

            // Removing the handler before adding it keeps at most one subscription of it on the
            // static event.
            ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
            ConstValue.SwitchLanguage += UpdateSwitchLanguage;

            // A string message sent with the token OpenMGToken runs OpenOpenMG; the message
            // content is ignored.
            Messenger.Default.Register<string>(this, "OpenMGToken", OpenOpenMG);

        }
        /// <summary>
        /// Runs the 22bit and grayscale commands, then marks PAM checked in the view model; unlike
        /// Action it sets no checkbox here.
        /// </summary>
        private void OpenOpenMG(string obj)
        {
            viewMode.Send22bit.Execute(null);
            viewMode.SendGrayscale.Execute(null);
            viewMode.IsPAMChecked = true;

        }


        /// <summary>
        /// Points of every color since the last reset. The drawing loop and SetChat read and change
        /// it from both the worker thread and the UI thread.
        /// </summary>
        List<GrayLineDataModel> meauureModels = new List<GrayLineDataModel>();

        #region 资源释放
        /// <summary>
        /// True between DragStarted and DragCompleted of the gain slider; while set, the per-change
        /// gain sends are held back.
        /// </summary>
        private bool _isDyEngineDragging = false;
        /// <summary>
        /// Keeps the drawing loop running; Dispose sets it false, and the loop stops at its next
        /// check.
        /// </summary>
        private bool isDisposable = true;
        private bool _isDisposed = false;
        /// <summary>
        /// Runs once, guarded by _isDisposed. It stops the drawing loop, disposes the view model
        /// and detaches the language handler. The disposing argument is not read, so the finalizer
        /// and Dispose do the same work.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                isDisposable = false;
                _isDisposed = true;
                viewMode?.Dispose();
                ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
            }
        }
        ~ImageQualityRight()
        {
            this.Dispose(false);
        }
        public void Dispose()
        {
            this.Dispose(false);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region 底层语言切换
        /// <summary>
        /// Runs on each language switch. It re-reads the brightness header of column 1 in both
        /// grids from the language resources, and pushes txtIsSupport's text binding again from its
        /// source so it shows the new language.
        /// </summary>
        private void UpdateSwitchLanguage()
        {
            //调色
            var forGrid = ColorGrid.Columns;
            forGrid[1].Header = ModeBase.GetLangStrEx("亮度", "img_Bright");

            //gamma
            var forGrid1 = Grid2.Columns;
            forGrid1[1].Header = ModeBase.GetLangStrEx("亮度", "img_Bright");
            var binding = txtIsSupport.GetBindingExpression(TextBlock.TextProperty);
            binding.UpdateTarget();

        }
        #endregion

        #region 删除行
        /// <summary>
        /// Removes the row whose delete button was pressed; the button's DataContext is that row's
        /// item.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            var LstCMDs = comboBox.ItemsSource as ObservableCollection<KeyAndValue>;
            Button bt = sender as Button;
            LstCMDs.Remove((KeyAndValue)bt.DataContext);
            ObservableCollection<KeyAndValue> observableCollection = new ObservableCollection<KeyAndValue>();

            // Keys are renumbered from 0 in list order. With keys 0,1,2,3 and key 1 deleted, the
            // remaining items 0,2,3 become 0,1,2.
            var v = 0;
            foreach (var item in LstCMDs.ToList())
            {
                observableCollection.Add(new KeyAndValue { Key = v, Value = item.Value, DispalyName = item.DispalyName });
                v++;
            }
            LstCMDs.Clear();
            LstCMDs = new ObservableCollection<KeyAndValue>(observableCollection);
            // The renumbered list is the view model's, which the combo box's binding shows.
            viewMode.ColourGamut_ItemSource = LstCMDs;
            // Selection goes back to the first item because the old index may no longer exist or
            // may now point at a different entry.
            comboBox.SelectedIndex = 0;


        }

        #endregion

        #region 亮度调节
        /// <summary>
        /// Sends the gain once when the drag ends, after clearing the flag that held back the
        /// per-change sends.
        /// </summary>
        private void DyEngine_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            _isDyEngineDragging = false;
            viewMode.SendGain(viewMode.StrengLevel);
        }
        /// <summary>
        /// When the gain control loses focus, the current level is sent too, so edits made without
        /// dragging or Enter are still sent.
        /// </summary>
        private void DyEngine_LostFocus(object sender, RoutedEventArgs e)
        {
            viewMode.SendGain(viewMode.StrengLevel);
        }
        #endregion

        #region 位宽选择


        /// <summary>
        /// The 22bit checkbox sets the global XbitEN switch. Unchecking it also unchecks grayscale
        /// and PAM, clears the gray coefficient switch, sends the grayscale state and zeroes
        /// gamma_comp in the chip gamma parameters.
        /// </summary>
        private void bit_Click(object sender, RoutedEventArgs e)
        {
            ON_OFF_State.Instance.IsXbitEN = btnBit22.IsChecked.Value;

            if (!(btnBit22.IsChecked.Value))
            {
                btnGray.IsChecked = false;
                cb_pam.IsChecked = false;
                ON_OFF_State.Instance.IsGrayCoefficientEN = false;
                viewMode.SendGrayscale.Execute(null);
                Nova.DMLayer.Object.ChipManager.NewGammaParam.gamma_comp = 0;
            }
        }

        #endregion

        #region MG打开
        private void Action()
        {
            // Copies the MG toggle state onto 22bit, grayscale and PAM before sending, so the
            // commands read the new states. The state is taken once: the MG box follows the two
            // switches, which change on the way.
            var isOpen = cb_mg.IsChecked;
            btnBit22.IsChecked = isOpen;
            btnGray.IsChecked = isOpen;
            cb_pam.IsChecked = isOpen;
            viewMode.Send22bit.Execute(null);
            viewMode.SendGrayscale.Execute(null);
        }

        /// <summary>
        /// For the cabinet tool, MG is applied at once. Otherwise, capability data at 0x200 is read
        /// from the first selected equipment, so at least one must be selected. A failed read, or a
        /// first byte other than 0xff or 0xfe, applies MG directly. With 0xff or 0xfe and 22bit
        /// already on, the user must confirm first; Cancel unchecks MG and nothing is sent.
        /// </summary>
        private void cb_mg_Checked(object sender, RoutedEventArgs e)
        {


            if (ConstValue.Instance.IsCabinetTool)
            {
                Action();
            }
            else
            {
                var r = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardCapabilityParamData(NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0], 0x200);
                if (!r.Item1)
                {
                    Action();
                }
                else
                {
                    byte[] pcrStatus = r.Item2;
                    if (pcrStatus[0] != 0xff && pcrStatus[0] != 0xfe)
                    {
                        Action();
                    }
                    else
                    {
                        if (btnBit22.IsChecked == true && !(bool)NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("开启22bit+后，自定义Gamma会失效。请确认是否开启？（后续可通过关闭22bit+来恢复自定义Gamma）", "open22bitTip"), MessageBoxButton.OKCancel))
                        {
                            cb_mg.IsChecked = false;
                        }

                        else
                            Action();
                    }
                }
            }
        }

        #endregion

        #region 灰度系数
        /// <summary>
        /// Stores the grayscale checkbox in the global switch; this handler sends the grayscale
        /// command only while 22bit is off.
        /// </summary>
        private void Grayscale_Click(object sender, RoutedEventArgs e)
        {


            ON_OFF_State.Instance.IsGrayCoefficientEN = btnGray.IsChecked.Value;

            if (!(btnBit22.IsChecked.Value))
            {
                viewMode.SendGrayscale.Execute(null);
            }
        }
        #endregion

        #region 鼠标事件
        /// <summary>
        /// Capturing the mouse keeps the path receiving mouse events while the pointer is outside
        /// it, until button-up releases the capture.
        /// </summary>
        private void OperateMouseDown(object sender, MouseButtonEventArgs e)
        {
            var v = sender as System.Windows.Shapes.Path;
            v.CaptureMouse();
        }
        private void OperateMouseUp(object sender, MouseButtonEventArgs e)
        {
            var v = sender as System.Windows.Shapes.Path;
            v.ReleaseMouseCapture();
        }

        private void chart_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        private void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion

        #region 色温
        /// <summary>
        /// Set when Enter has sent the color temperature. The next drag-end or focus-loss handler
        /// then skips its own send once, so the value is not sent twice.
        /// </summary>
        bool isTrgger;
        /// <summary>
        /// Takes drag-completed arguments despite its name. It ends a slider drag with the same
        /// skip-once logic as the focus-loss overload below.
        /// </summary>
        private void ColorTempture_LostFocus(object sender, DragCompletedEventArgs e)
        {
            if (isTrgger)
            {
                isTrgger = false;
            }
            else
                viewMode.SendColorTempture(viewMode.ColorTemptureValue);
        }

        private void ColorTempture_LostFocus(object sender, RoutedEventArgs e)
        {
            if (isTrgger)
            {
                isTrgger = false;
            }
            else
                viewMode.SendColorTempture(viewMode.ColorTemptureValue);

        }
        #endregion
        /// <summary>
        /// 切换画面时 设置调色界面的默认选中
        /// </summary>
        /// <param name="index"></param>
        public void SetTabItemIndex(int index)
        {
            // Invoke runs the change on the UI thread and blocks until the tab is selected, so
            // callers on other threads can use it.
            this.Dispatcher.Invoke(new Action(() =>
            {
                tabItemColor.SelectedIndex = index;
            }));

        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Enter sends the color temperature, marks the key handled and sets isTrgger, so the focus
        /// loss that follows skips one send.
        /// </summary>
        private void ColorTempturew_PreviewLeyDowm(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                viewMode.SendColorTempture(viewMode.ColorTemptureValue);
                e.Handled = true;
                isTrgger = true;
            }
        }

        private void ColorTemptureOverwriteAxis_LostFocus(object sender, RoutedEventArgs e)
        {
            if (viewMode != null)
            {
                // The command receives the field itself as its parameter.
                viewMode.SynSettingCommand.Execute(sender);
            }
        }

        private void ColorTemptureOverwriteAxis_PreviewLeyDowm(object sender, KeyEventArgs e)
        {
            if (viewMode != null && e.Key == Key.Return)
            {
                viewMode.SynSettingCommand.Execute(sender);
            }
        }

        private void ColorTempture_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (viewMode != null)
            {
                // This mouse-up send ignores isTrgger and leaves it unchanged.
                viewMode.SendColorTempture(viewMode.ColorTemptureValue);
            }
        }


        private void bit18_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked both route here. The global switch takes the checkbox's state,
            // which is then sent.
            ON_OFF_State.Instance.Bit18Switch = bit18.IsChecked == true;
            viewMode.Send18Bit = ON_OFF_State.Instance.Bit18Switch;
        }

        private void Slider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            viewMode.SendColorTempture(viewMode.ColorTemptureValue);
        }

        /// <summary>
        /// Each text change is sent at once, except changes made while the slider is being dragged;
        /// those are covered by the single send in DragCompleted.
        /// </summary>
        private void NovaNumberField_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isDyEngineDragging)
                return;
            viewMode.SendGain(viewMode.StrengLevel);
        }

        private void DyEngine_DragStarted(object sender, DragStartedEventArgs e)
        {
            _isDyEngineDragging = true;
        }

        private void DyEngine_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter sends the gain and marks the key handled. No flag is set, unlike the color
            // temperature, so a later focus loss sends the same level again.
            if (e.Key == Key.Return)
            {
                viewMode.SendGain(viewMode.StrengLevel);
                e.Handled = true;
            }
        }

        private void Slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {

        }

        private void NovaNumberField_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void ImageRight_Load(object sender, RoutedEventArgs e)
        {
            // Refreshes the view model's collect configuration each time the Loaded event fires.
            viewMode.UpdateCollectConfig();
        }
    }
}
