using System.Windows;
using System.Windows.Controls;

namespace Common.Controls
{
    /// <summary>
    /// A button whose caption can be set as Text; the text is shown as its content.
    /// </summary>
    public class NovaButton : Button
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(NovaButton), new PropertyMetadata(null, OnTextChanged));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NovaButton)d).Content = e.NewValue;
        }
    }
}
