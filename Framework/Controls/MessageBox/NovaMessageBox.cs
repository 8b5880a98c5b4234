using System.Windows;

namespace Controls.MessageBox
{
    public enum NovaMessageBoxImage
    {
        Information,
        Warning,
        Error,
        Tip,
    }

    /// <summary>
    /// The program's message boxes (WPF).
    /// </summary>
    public static class NovaMessageBox
    {
        private static MessageBoxImage ToImage(NovaMessageBoxImage image)
        {
            switch (image)
            {
                case NovaMessageBoxImage.Warning:
                    return MessageBoxImage.Warning;
                case NovaMessageBoxImage.Error:
                    return MessageBoxImage.Error;
                default:
                    return MessageBoxImage.Information;
            }
        }

        public static void Show(string text, NovaMessageBoxImage image = NovaMessageBoxImage.Information)
        {
            System.Windows.MessageBox.Show(text, string.Empty, MessageBoxButton.OK, ToImage(image));
        }

        public static void ShowSuccess(string text)
        {
            Show(text);
        }

        public static void ShowError(string text)
        {
            Show(text, NovaMessageBoxImage.Error);
        }

        /// <summary>
        /// Asks the user to choose between two answers; 0 for the first, 1 for the second.
        /// </summary>
        public static int ShowAndRidioSelect(string title, string text, string firstText, string secondText, string thirdText, NovaMessageBoxImage image)
        {
            var message = string.Format("{0}\n\n{1}: Yes\n{2}: No", text, firstText, secondText);
            return System.Windows.MessageBox.Show(message, title, MessageBoxButton.YesNo, ToImage(image)) == MessageBoxResult.Yes ? 0 : 1;
        }
    }
}
