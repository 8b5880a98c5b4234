using Common.Params;
using BRARARIO.ControllerNetworkLayer;
using Frame.CustomCommon;
using Singleton;
using System;
using System.Linq;
using System.Windows;

namespace ImageQualityWindow
{
    /// <summary>
    /// 执行入口类
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The program works in its own folder (the engine reads Resource\Config from the
            // working folder).
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            // Read before argument parsing, because the language argument is written into this
            // config.
            MainWindow.ReadConfigFile();
            ReadArguments(args);
            // The controller discovery and its info worker run for the program's life; both close
            // paths stop them.
            NormalSingleton<XxControllerScanService>.Instance.StartScan();

            App app = new App();
            app.InitializeComponent();

            MainWindow mainWindow = new MainWindow();
            app.MainWindow = mainWindow;
            // The window runs modally before the message loop starts, so Run only begins after it
            // closes.
            mainWindow.ShowDialog();
            app.Run(); 
        }

        internal static void ReadArguments(string[] args)
        {
            // Positional arguments: mode, language, device name, demo flag. Each later one is read
            // only when present, so a shorter list leaves the remaining settings untouched.
            if (args != null && args.Count() > 0)
            {
                string argstr = args[0];
                // Comparison is case-sensitive; any value other than exactly "LCT" changes
                // nothing.
                if (argstr.Equals("LCT"))
                {
                    CommonApplication.ConstValue.isLCTStartImage = true;
                    CommonApplication.ConstValue.IsFindAllControl = false;
                }
                if (args.Count() > 1)
                {
                    string langs = args[1];
                    if (!string.IsNullOrEmpty(langs))
                        ConstValue.ProgramConfig.LastLangExtern = langs.ToString();
                }
                if (args.Count() > 2)
                {
                    //获取模块名字
                    Frame.CustomCommon.CommonApplication.ConstValue.DeviceName = args[2].ToString();
                }
                // Only the exact text "Demo" turns demo mode on; any other fourth value turns it
                // off.
                if (args.Count() > 3)
                {
                    // 判断第4个参数是否是Demo
                    if (args[3].ToString() == "Demo")
                    {
                        CommonApplication.ConstValue.IsDemoTest = true;
                    }
                    else
                    {
                        CommonApplication.ConstValue.IsDemoTest = false;
                    }
                }
            }
        }
    }
}
