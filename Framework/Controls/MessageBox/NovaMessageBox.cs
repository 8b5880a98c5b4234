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

        /// <summary>
        /// Asks the user (title, text and the buttons given); true for OK or Yes.
        /// </summary>
        public static bool? Show(string title, string text, MessageBoxButton button)
        {
            var result = System.Windows.MessageBox.Show(text, title, button, MessageBoxImage.Question);
            return result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
        }

        public static bool Show(string text, MessageBoxButton button)
        {
            return Show(string.Empty, text, button) == true;
        }

        public static void ShowError(string text)
        {
            Show(text, NovaMessageBoxImage.Error);
        }

        public static void ShowSuccess(string text)
        {
            Show(text, NovaMessageBoxImage.Information);
        }

        /// <summary>
        /// Asks the user to confirm (two lines of text); true for the confirm answer.
        /// </summary>
        public static bool ShowTwoLine(string title, string firstLine, string secondLine, string confirmText, string cancelText)
        {
            var message = string.Format("{0}\n{1}\n\n{2}: OK\n{3}: Cancel", firstLine, secondLine, confirmText, cancelText);
            return System.Windows.MessageBox.Show(message, title, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
        }

        /// <summary>
        /// Asks the user to pick one of two ways on (third and fourth text): 2 for the first, 3
        /// for the second, 1 when cancelled.
        /// </summary>
        public static int ShowAndViewSelect(string title, string text, string confirmText, string cancelText, string firstWay, string secondWay)
        {
            var message = string.Format("{0}\n\n{1}: Yes\n{2}: No\n{3}: Cancel", text, firstWay, secondWay, cancelText);
            switch (System.Windows.MessageBox.Show(message, title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
            {
                case MessageBoxResult.Yes:
                    return 2;
                case MessageBoxResult.No:
                    return 3;
                default:
                    return 1;
            }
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
