using System.Windows.Controls;

namespace Nova.SampleFrameWork.UI.Wpf.Controls
{
    /// <summary>
    /// The framework's check box.
    /// </summary>
    public class NovaCheckBox : CheckBox
    {
    }
}
