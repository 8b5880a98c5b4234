using System.Windows;

namespace ImageQualityWindow
{
    /// <summary>
    /// The WPF application; Program.Main creates it and shows the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
