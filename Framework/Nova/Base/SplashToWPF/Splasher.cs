using System;
using System.Windows;

namespace Nova.Base.SplashToWPF
{
    /// <summary>
    /// A splash window showing a status text while the program works (or after a failure).
    /// </summary>
    public static class Splasher
    {
        private static Window _splash;

        private static string _status;

        /// <summary>
        /// The text shown; a splash already showing shows the new text.
        /// </summary>
        public static string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                if (_splash != null)
                {
                    _splash.Content = value;
                }
            }
        }

        /// <summary>
        /// Shows the splash and returns, so the caller works while it shows; a modal splash
        /// disables its owner until Close.
        /// </summary>
        public static void Show(Type windowType, bool isModal = false, object owner = null)
        {
            _splash = (Window)Activator.CreateInstance(windowType);
            _splash.Content = Status;
            _splash.Owner = owner as Window;
            if (isModal && _splash.Owner != null)
            {
                _splash.Owner.IsEnabled = false;
            }
            _splash.Show();
        }

        public static void Close()
        {
            if (_splash?.Owner != null)
            {
                _splash.Owner.IsEnabled = true;
            }
            _splash?.Close();
            _splash = null;
        }
    }

    /// <summary>
    /// The splash window: a small borderless window with the status text.
    /// </summary>
    public class WaitWindow : Window
    {
        public WaitWindow()
        {
            WindowStyle = WindowStyle.None;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
