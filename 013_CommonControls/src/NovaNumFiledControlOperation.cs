using System.Windows.Controls;
using Common.Controls;

namespace Nova.PDLayer.Plugins.ChipCommon.Helper
{
    /// <summary>
    /// Limits and enabling of the controls of the host's frequency page.
    /// </summary>
    public static class NovaNumFiledControlOperation
    {
        public static void SetControlMaxValue(this NovaNumberField control, int maxValue)
        {
            control.MaxValue = maxValue;
        }

        /// <summary>
        /// The unit shown beside the field (e.g. "*2" GCLK pulses per count).
        /// </summary>
        public static void SetControlUint(this NovaNumberField control, string unit)
        {
            control.Unit = unit;
        }

        public static void SetControlEnableValue(this Control control, bool isEnabled)
        {
            control.IsEnabled = isEnabled;
        }
    }

    /// <summary>
    /// Enabling of the combo boxes of the host's frequency page.
    /// </summary>
    public static class ComboxControlOperation
    {
        public static void SetControlEnableValue(this Nova.SampleFrameWork.UI.Wpf.Controls.NovaComboBox control, bool isEnabled)
        {
            NovaNumFiledControlOperation.SetControlEnableValue(control, isEnabled);
        }
    }
}
