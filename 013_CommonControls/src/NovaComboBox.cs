using System.Windows.Controls;

namespace Nova.SampleFrameWork.UI.Wpf.Controls
{
    /// <summary>
    /// The framework's combo box; IsError marks a value that is not accepted.
    /// </summary>
    public class NovaComboBox : ComboBox
    {
        public bool IsError { get; set; }
    }

    /// <summary>
    /// The framework's text block; IsError marks a value that is not accepted.
    /// </summary>
    public class NovaTextBlock : TextBlock
    {
        public bool IsError { get; set; }
    }
}
