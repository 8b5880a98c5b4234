using System.Windows.Controls;

namespace Nova.SampleFrameWork.UI.Wpf.Controls
{
    /// <summary>
    /// The framework's check box; IsError marks a value that is not accepted.
    /// </summary>
    public class NovaCheckBox : CheckBox
    {
        public bool IsError { get; set; }
    }
}
