/*
 * Runs the colour assessment window: it lets the user drag the window, passes button clicks to
 * ColorAssess_VM and turns the start and export buttons on and off. The view model holds a
 * reference back to the window. Setting its Stop flag is how both the stop and close buttons ask
 * it to halt.
 */
using ImageQualityEngine.MVVM;
using LangStrResource;
using System;
using System.Windows;
using System.Windows.Input;

namespace ImageQualityEngine
{
    /// <summary>
    /// ColorAssess.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAssess : Window
    {
        public ColorAssess_VM vm = new ColorAssess_VM();

        public ColorAssess()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            // Any exception from DragMove is logged rather than allowed to escape the handler.
            this.MouseDown += new MouseButtonEventHandler((s, e) =>
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    try
                    {
                        this.DragMove();
                    }
                    catch (Exception ex)
                    {
                        Common.Log.LogHelper.WriteLog("ColorAssess", ex);
                    }
                }

            });
            this.DataContext = vm;
            vm.window = this;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Stop is set before Close, so the view model sees the request even as the window goes
            // away.
            vm.Stop = true;
            this.Close();
        }

        private void stop_Click(object sender, RoutedEventArgs e)
        {
            vm.Stop = true;
        }

        private void demonstration_Click(object sender, RoutedEventArgs e)
        {
            var t = sender as Common.Controls.NovaButton;
            string str = t.Text;
            // The count control's value is cast to int, dropping any fraction, and passed to the
            // command; nothing runs when the command is null.
            int times = (int)this.times.Value;
            vm.CirculationCommand?.Execute(times);
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // While the box is checked, start and export are disabled; unchecking turns both back
            // on.
            if (check.IsChecked.Value)
            {
                vm.StartIsEnable = false;
                vm.ExprotIsEnable = false;
            }
            else
            {
                vm.StartIsEnable = true;
                vm.ExprotIsEnable = true;
            }
        }

        private void start_Click(object sender, RoutedEventArgs e)
        {

        }

    }

    /// <summary>
    /// Plain data holder for a colour brush, an index, a tone label and a percent.
    /// </summary>
    public class Test
    {
        public System.Windows.Media.SolidColorBrush StandardColor { get; set; }
        public int ProcessColorIndex { get; set; }
        public String Tone { get; set; }
        public Int32 Percent { get; set; }
    }
}
