/*
 * Runs the main window of an image-quality tool. It sets the UI language, can connect on its own
 * to a named device, and lets the user import, export, send and solidify image-quality calibration
 * data. Imported data is kept in MainWindowVM.ImageEngineCollectInfo. Export packs that object
 * into a zip of JSON and tagged-text entries, and send uploads its gray coefficients, magnitudes
 * and brightness to the selected device. The left panel's view model owns the collect models, and
 * each model's right-hand control's view model does the per-mode work. A device change reloads
 * switch and gamut state from the card on the UI thread. Closing is refused while collection runs;
 * otherwise the scans stop and the process exits.
 */
using Nova.DeviceManager;
using Nova.DeviceManager.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Controls.MessageBox;
using Common.Params;
using Common.Log;
using Common.Public.Models;
using Frame.CustomCommon;
using Singleton;
using ICSharpCode.SharpZipLib.Zip;
using Nova.DMLayer.Object;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Helper;
using System.IO;
using Commom.Helper;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using ImageQualityEngine;
using ImageQualityEngine.Collection;
using ImageQualityEngine.MVVM;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerMode.NetWork;
using SI.MarsProxy.Mars;
using Nova.SampleFrameWork.Utilities;
using BRARARIO.ControllerNetworkLayer;
using LangStrResource;
using CA410;
using ImageQuality;
using Common.Controls;
using Common.ImageQuality.Enum;
using ScanBoardAccessor;
using BRARARIO.ControllerMode;
using Nova.SILayer.FourthGenerationNetworkLayer;
using Discovery;
using Language;
using Nova.Base.SplashToWPF;
using ProtocalLibComomon;
using Common.ImageQuality.Interface;
using BRARARIO.ControllerMode.Enum;
using System.Timers;
using BRARARIO.ControllerMode.Event;
using GalaSoft.MvvmLight.Messaging;
using ImageQualityWindow.MVVM;

namespace ImageQualityWindow
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared view model. The constructor makes it the DataContext, so the casts of DataContext
        /// to MainWindowVM in import, export and send all reach this object, and the marquee timer
        /// polls its state flag.
        /// </summary>
        MainWindowVM vm = new MainWindowVM();

        /// <summary>
        /// ConstValue.ProgramConfig must already be non-null when this runs, for example through
        /// ReadConfigFile, because the language choice reads LastLangExtern from it before
        /// InitializeComponent.
        /// </summary>
        public MainWindow()
        {
            #region 默认为中文
            ConstValue.Instance.IsCabinetTool = false;
            // A stored language other than zh-CN is loaded over the zh-CN base. A null or zh-CN
            // value leaves CurLang at zh-CN. For example, a stored en-US calls
            // UpdateLanguage("zh-CN", "en-US") and sets CurLang to en-US.
            if (ConstValue.ProgramConfig.LastLangExtern != null)
            {
                if (ConstValue.ProgramConfig.LastLangExtern != "zh-CN")
                {
                    LanguageHelper.UpdateLanguage("zh-CN", ConstValue.ProgramConfig.LastLangExtern);
                    ConstValue.CurLang = ConstValue.ProgramConfig.LastLangExtern;
                }
                else
                {
                    ConstValue.CurLang = "zh-CN";
                }
            }
            else
            {
                ConstValue.CurLang = "zh-CN";
            }
            #endregion

            // 中文处理
            ZipStrings.CodePage = Encoding.UTF8.CodePage;
            // Named elements such as deviceName, leftImageQuality and cb_collectHz exist only
            // after this call, so every use of them below must come after it.
            InitializeComponent();
            // The wait windows take the main window as their owner.
            ConstValue.MainView = this;
            // Background loop that refreshes the local IPv4 list every 3 seconds. The sleep sits
            // in finally, so it runs whether or not the call throws. The task is started without
            // being awaited or given a cancellation token.
            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        NetWorkOperUtils.GetLocalIpV4List();
                    }
                    finally
                    {
                        System.Threading.Thread.Sleep(3 * 1000);
                    }

                }

            });
            // The label starts with the syncing text. ControlName is also what the marquee
            // compares against to spot a full rotation, and what it restores after vm.state is
            // set.
            ConstValue.Instance.ControlName = ModeBase.GetLangStrEx("正在同步设备信息...", "Device_Syncronizing");
            deviceName.Text = ConstValue.Instance.ControlName;
            // Resets the Mars server proxy before the auto-connect loop below reads
            // LCTMarsServerProxy.Instance.Equipments.
            LCTMarsServerProxy.Instance.ResetProxy();
            deviceName.IsEnabled = true;
            // Applies only when started through the LCT image path. In demo mode the label shows a
            // fixed port and is disabled. Otherwise a non-empty DeviceName starts the auto-connect
            // wait.
            if (CommonApplication.ConstValue.isLCTStartImage)
            {
                if (CommonApplication.ConstValue.IsDemoTest)
                {
                    deviceName.IsEnabled = false;
                    deviceName.Text = "COM99";
                }
                else
                {
                    if (!string.IsNullOrEmpty(CommonApplication.ConstValue.DeviceName))
                    {
                        bool closeWindow = false;
                        // The listener is added before DoScanLCT can be called.
                        // OnMarsControllerScanCompleted removes it again on its first run, so it
                        // fires once.
                        Singleton.NormalSingleton<Discovery.Discovery>.Instance.AddEventListener(CustomEventEnum.MarsControllerScanCompleted,this.OnMarsControllerScanCompleted);
                        // The wait runs off the UI thread so the window stays responsive. Every
                        // splash or label change is sent back with Dispatcher.Invoke because those
                        // objects belong to the window's thread.
                        Task.Run(()=> {
                            this.Dispatcher.Invoke(()=> {
                                Splasher.Status = ModeBase.GetLangStrEx("正在同步设备信息...", "Device_Syncronizing");
                                Splasher.Show(typeof(WaitWindow), true, null);
                            });
                            try
                            {
                                // This polls at most 30 times with a 1-second sleep, waiting about
                                // 30 seconds for the named port to appear among the proxy's
                                // equipment. It stops early once the user clicks the device
                                // button, which clears awaitingAutoConnect.
                                for (int i = 0; i < 30 && awaitingAutoConnect; i++)
                                {                                    
                                    // The port name must equal DeviceName exactly, because
                                    // string.Equals is ordinal and case-sensitive. On a match the
                                    // LCT scan starts, and closeWindow records that the splash is
                                    // now waiting for the scan-completed event.
                                    if (LCTMarsServerProxy.Instance.Equipments.Exists(r => r.PortName.Equals(CommonApplication.ConstValue.DeviceName)))
                                    {
                                        Singleton.NormalSingleton<Discovery.Discovery>.Instance.DoScanLCT(CommonApplication.ConstValue.DeviceName);
                                        closeWindow = true;
                                        break;
                                    }
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                            catch
                            {
                                // On an exception the splash is closed here. The finally block
                                // below still runs, so the empty-selection prompt can still
                                // appear. The splash belongs to the window's thread.
                                this.Dispatcher.Invoke(Splasher.Close);
                            }
                            finally
                            {
                                // There are three outcomes. If no equipment is selected yet, the
                                // refresh-and-select prompt is shown, and the splash either stays
                                // with a card-discovery status (scan started) or closes. If
                                // equipment is selected but no scan started, the splash closes. If
                                // a scan started and a selection exists,
                                // OnMarsControllerScanCompleted closes the splash.
                                if (NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count == 0)
                                {
                                    this.Dispatcher.Invoke(() => {
                                        ConstValue.Instance.ControlName = ModeBase.GetLangStrEx("请刷新并选择设备!","Device_RefreshAndSelect") ;
                                        deviceName.Text = ConstValue.Instance.ControlName;
                                        if (closeWindow)
                                        {
                                            Splasher.Status = ModeBase.GetLangStrEx("正在发现接收卡...", "Device_FoundCards");
                                        }                                           
                                        else
                                            Splasher.Close();
                                    });
                                        
                                }
                                else if (!closeWindow)
                                {
                                    this.Dispatcher.Invoke(Splasher.Close);
                                }
                            }
                        });
                    }
                    

                }

            }
            DeviceManagerWindow tempDevice = DeviceManagerWindow.Instance;
            this.DataContext = vm;

            // Assumes the left control's XAML data context is an ImageQualityLeft_VM_exe; any
            // other type makes this cast throw during construction.
            vm.ImageQualityLeftVM = (ImageQualityLeft_VM_exe)leftImageQuality.DataContext;
            // Selects the item at index 5, the sixth entry, as the starting selection of
            // cb_collectHz.
            cb_collectHz.SelectedIndex = 5;


            // The as-cast skips the hook when the left view model does not implement IImaeQuality.
            // When it does, each collect-frequency request goes to LightGunCommon.SwitchHz, and
            // that call's result is returned.
            IImaeQuality imaeQuality = leftImageQuality.DataContext as IImaeQuality;
            if (imaeQuality != null)
            {
                imaeQuality.CollectHz = hz => 
                {
                    return CA410.LightGunCommon.Instance.SwitchHz(hz);
                };
            }
            // The marquee ticks every 150 ms. System.Timers.Timer raises Elapsed on a thread-pool
            // thread, which is why RunningTimer_Elapsed switches to the dispatcher.
            RunningTimer.Interval = 150;

            RunningTimer.Elapsed += RunningTimer_Elapsed;
            RunningTimer.Start();
            // Closing is cancelled while the left view model's collection status is anything but
            // Stop. Otherwise the window is hidden and shutdown runs on a background task. Both
            // scan services stop, the Mars server closes only when isLCTStartImage is false, the
            // tray icons refresh, and Environment.Exit(0) ends the process.
            Closing += (s, e) =>
            {
                if (!(((ImageQualityLeft_VM_exe)leftImageQuality.DataContext).CollectStatusPro == Common.ImageQuality.Enum.CollectStatus.Stop))
                {
                    NovaMessageBox.Show(ModeBase.GetLangStrEx("请先停止采集。", "pleaseStopCollect"), NovaMessageBoxImage.Warning);
                    e.Cancel = true;
                    return;
                }

                if (Application.Current.MainWindow != null)
                    Application.Current.MainWindow.Visibility = Visibility.Hidden;
                Task.Run(() =>
                {
                    NormalSingleton<XxControllerScanService>.Instance.StopScan();
                    Nova.SampleFrameWork.Common.NormalSingleton<ReceiverCardScanService>.Instance.StopScan();
                    if (!CommonApplication.ConstValue.isLCTStartImage)
                    {
                        LCTMarsServerProxy.Instance.CloseServer();
                    }

                    KillProcessHelper.RefreshTrayIcon();
                    KillProcessHelper.RefreshNotifyIcon();
                    System.Environment.Exit(0);
                });
            };

            //窗口初始化居中显示
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Each DeviceChangeEvent from the device manager view model runs DeviceChangeHandler,
            // which reloads card state through UpdateCtr. Removing before adding keeps this
            // handler from being registered twice on the same instance.
            DeviceManagerWindowViewModel.Instance.DeviceChangeEvent -= DeviceChangeHandler;
            DeviceManagerWindowViewModel.Instance.DeviceChangeEvent += DeviceChangeHandler;
        }




        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Brings the window to the foreground once it has loaded.
            Activate();
        }
        /// <summary>
        /// Runs when Discovery reports that the Mars controller scan has finished. It unsubscribes
        /// first so later scans do not repeat the auto-connect. Then, on the UI thread, it records
        /// DeviceName as the last connected device, refreshes the device manager and executes its
        /// confirm-selections command.
        /// </summary>
        private void OnMarsControllerScanCompleted(ICustomEvent evt)
        {
            Singleton.NormalSingleton<Discovery.Discovery>.Instance.RemoveEventListener(CustomEventEnum.MarsControllerScanCompleted, this.OnMarsControllerScanCompleted);
            this.Dispatcher.Invoke(()=> {
                // The scan's end closes the splash the auto-connect opened.
                Splasher.Close();
                NormalSingleton<SelectedEquipmentManager>.Instance.LastSelectConnectionDevice = CommonApplication.ConstValue.DeviceName;
                DeviceManagerWindowViewModel.Instance.OnAfterRefreshOrLoad();
                DeviceManagerWindowViewModel.Instance.ConfirmSelectionsCommand.Execute(null);
                // Skipped once the user has clicked the device button, so a manual choice keeps
                // its own label.
                if (awaitingAutoConnect)
                {
                    ConstValue.Instance.ControlName = CommonApplication.ConstValue.DeviceName ;
                    deviceName.Text = CommonApplication.ConstValue.DeviceName;
                }
                
            });
        }

        /// <summary>
        /// awaitingAutoConnect stays true until the device button is clicked. It both ends the 30-second wait and
        /// stops the scan-completed handler from overwriting the label.
        /// </summary>
        private bool awaitingAutoConnect = true;
        /// <summary>
        /// Drives the device label marquee. It starts at the end of construction and is stopped and
        /// restarted around the delays in RunningTimer_Elapsed.
        /// </summary>
        System.Timers.Timer RunningTimer = new System.Timers.Timer();
        /// <summary>
        /// Compared on each tick with the label's current width. A value greater than that width
        /// minus 10 makes a non-empty label scroll.
        /// </summary>
        public double textblockWidth = 0;
        /// <summary>
        /// Holds the last ActualWidth read from deviceName by RunningTimer_Elapsed.
        /// </summary>
        public double textblock = 0;
        /// <summary>
        /// 跑马灯事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RunningTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Dispatcher.Invoke returns at the first await, and the rest resumes on the UI thread.
            // Each tick moves the first character to the end, so "COM3" becomes "OM3C". After as
            // many ticks as the text has characters, the text equals ControlName again and the
            // timer pauses for 2 seconds before going on.
            this.Dispatcher.Invoke( async () =>
            {
                textblock = deviceName.ActualWidth;
                if (textblockWidth > (textblock - 10)&& deviceName.Text != "")
                {        
                    string temp = deviceName.Text; 
                    string first = deviceName.Text.Substring(0, 1);
                    deviceName.Text = deviceName.Text.Remove(0, 1) + "";
                    deviceName.Text = deviceName.Text + first[0];
                    if (deviceName.Text == ConstValue.Instance.ControlName)
                    {
                        RunningTimer.Stop();
                        await Task.Delay(2000);
                        RunningTimer.Start();
                    }
                }
                // vm.state asks for a reset. After a one-second pause the label snaps back to
                // ControlName, the flag is cleared and ticking resumes.
                if (vm.state)
                {
                    RunningTimer.Stop();
                    await Task.Delay(1000);
                    deviceName.Text = ConstValue.Instance.ControlName;
                    vm.state = false;
                    RunningTimer.Start();
                }

            });
        }

        /// <summary>
        /// 读取图像工具系统配置
        /// </summary>
        public static void ReadConfigFile()
        {
            // Makes sure ConstValue.ProgramConfig is non-null. A missing file, or a LoadConfigFile
            // call that returns false, both fall back to a default ToolConfig. The constructor
            // reads ProgramConfig.LastLangExtern, so the config must be set before the window is
            // created.
            if (!File.Exists(ConstPathValue.APPLICATION_CONFIG_FILE))
            {
                ConstValue.ProgramConfig = new ToolConfig();
            }
            else
            {
                bool fg = ToolConfig.LoadConfigFile(ConstPathValue.APPLICATION_CONFIG_FILE, out ConstValue.ProgramConfig);
                if (!fg)
                {
                    ConstValue.ProgramConfig = new ToolConfig();
                }
            }
        }

        /// <summary>
        /// 最小化按钮点击事件
        /// </summary>
        private void btnminclick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// 关闭按钮单机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btncloseclick(object sender, RoutedEventArgs e)
        {
            // Same guard as the Closing handler: while collection is running, the click only shows
            // a warning.
            if (!(((ImageQualityLeft_VM_exe)leftImageQuality.DataContext).CollectStatusPro == Common .ImageQuality .Enum .CollectStatus .Stop ))
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("请先停止采集。" , "pleaseStopCollect"), NovaMessageBoxImage.Warning );
                return;
            }
            if (Application.Current.MainWindow != null)
                Application.Current.MainWindow.Visibility = Visibility.Hidden;
            Task.Run(() =>
            {
                // Looks up the device whose Ip equals the last connected device name and resets
                // its hardware lock; with no match the reset is skipped. The remaining steps
                // repeat the Closing handler's shutdown and end with Environment.Exit(0).
                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.DeviceInfoList.Find(r => r.Ip.Equals(NormalSingleton<SelectedEquipmentManager>.Instance.LastSelectConnectionDevice));
                if (deviceInfo != null)
                    NormalSingleton<XxControllerHwController>.Instance.SetHwLock(deviceInfo.Ip, HwlockMode.Reset, "");
                NormalSingleton<XxControllerScanService>.Instance.StopScan();
                Nova.SampleFrameWork.Common.NormalSingleton<ReceiverCardScanService>.Instance.StopScan();
                if (!CommonApplication.ConstValue.isLCTStartImage)
                {
                    LCTMarsServerProxy.Instance.CloseServer();
                }
                KillProcessHelper.RefreshTrayIcon();
                KillProcessHelper.RefreshNotifyIcon();
                Environment.Exit(0);
            });
        }

        /// <summary>
        /// 顶部border
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check. Marking the event
            // handled stops it from reaching parent elements.
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
            e.Handled = true;
        }



        /// <summary>
        /// Rebuilds the left view model's mode list as one checked mode at the chosen frequency,
        /// selects that mode, then calls Init. Unlike the event-handler overload, it does not link
        /// the new ImageQualityRight's view model back to the left view model.
        /// </summary>
        private void ComboBox_SelectionChanged(KeyAndValue temp)
        {
            if (temp == null)
                return;
            if (temp != null)
            {
                KeyAndValue temp1 = (KeyAndValue)temp;

                ((ImageQualityLeft_VM)leftImageQuality.DataContext).CollectModels = new System.Collections.ObjectModel.ObservableCollection<CollectModel>()
                {
                    new CollectModel()
                    {
                        // Value is turned into a float through its string form, so "60" gives 60f.
                        // A non-numeric value makes Convert.ToSingle throw FormatException.
                        CollectHz = Convert.ToSingle(temp1.Value.ToString()),
                        ModeName = "模式1",
                        UserControl = new ImageQualityRight() ,
                        IsCheck = true
                    },
                };
                var  left = (ImageQualityLeft_VM)leftImageQuality.DataContext;
                left.SelectCollectModel = left.CollectModels[0];
                left.Init();

            }

        }

        /// <summary>
        /// 切换采集频率
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads the combo box that raised the event. A null selection, as after the items are
            // cleared, is ignored.
            var item = ((ComboBox)e.OriginalSource).SelectedItem;
            if (item == null)
                return;
            ImageQualityLeft_VM vm = (ImageQualityLeft_VM)leftImageQuality.DataContext;
            if (item is KeyAndValue temp)
            {
                // Each frequency change creates a new right-hand control and links its view model
                // back to the left view model. It then replaces CollectModels with that single
                // checked mode, so the previous mode's control is no longer reachable through the
                // list.
                var itemRight = new ImageQualityRight();
                var itemVM = (ImageQualityRight_VM)itemRight.DataContext;
                itemVM.ImageQualityLeft_VM = vm;
                vm.CollectModels = new System.Collections.ObjectModel.ObservableCollection<CollectModel>()
                     {
                         new CollectModel()
                         {
                            CollectHz = Convert.ToSingle(temp.Value.ToString()),
                            ModeName = "模式1",
                            UserControl = itemRight,
                            IsCheck = true
                     },
                };
                // Import, export and UpdateCtr use CollectModels[0] and SelectCollectModel, so
                // this list must keep at least one entry.
                vm.SelectCollectModel = vm.CollectModels[0];
                vm.Init();
            }
        }
        #region 操作动作
        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {


            try
            {
                // Accepts .nrf and .vglcx files. Cancelling the dialog returns before the splash
                // is shown.
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();

                openFileDialog.Filter = ModeBase.GetLangStrEx("画质引擎文件", "img_ImageFile") +
                                        @"(*.nrf/*.vglcx)|*.nrf;*.vglcx";


                if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                Splasher.Show(typeof(WaitWindow), true, ConstValue.MainView);
                Splasher.Status = ModeBase.GetLangStrEx("开始导入", "Cabinet_StartImport");
                PreciseGrayscaleCoef precise;
                Common.ImageQuality.CommonData.LEDFineGrayInfo lgi;


                // LoadImageQualityFile fills the coefficient data (precise) and the measurement
                // data (lgi). A false result closes the splash and reports a bad file.
                if (!ImageQualityHelper.LoadImageQualityFile(openFileDialog.FileName, out precise, out lgi))
                {
                    Splasher.Close();
                    NovaMessageBox.Show(ModeBase.GetLangStrEx("画质文件错误,导入失败", "img_quiltyFileErrorImportFailed"), NovaMessageBoxImage.Error);
                    return;
                }
                var iei = new ImageEngineCollectInfo();
                iei.ColorGamutInfo = new LEDColorGamutInfo();
                iei.ImageQualityConfig = new ImageQualityConfig(); ; 

                // Fine-gray data is built only when red coefficients are present. An ImageLink
                // above 1 takes the 24-bit coefficient set, with its PWM lookup tables, white LUT
                // and gray-depth fields. A link of 1 or less takes the plain R/G/B coefficients.
                // In both cases the measurements come from lgi.
                if (precise != null && precise.RGrayCoefData != null && precise.RGrayCoefData.Length> 0)
                {
                    var lgInfo = new Common.ImageQuality.CommonData.LEDFineGrayInfo();
                    if (precise?.ImageLink > 1)
                    {
                        lgInfo.RGray24bitCoeffs = precise.RGray24bitCoefData;
                        lgInfo.GGray24bitCoeffs = precise.GGray24bitCoefData;
                        lgInfo.BGray24bitCoeffs = precise.BGray24bitCoefData;
                        lgInfo.Magnitudes24bit = precise.Magnitude24bit;
                        lgInfo.Pwm_LutR = precise.Pwm_LutR;
                        lgInfo.Pwm_LutG = precise.Pwm_LutG;
                        lgInfo.Pwm_LutB = precise.Pwm_LutB;
                        lgInfo.Quantilize_Model = precise.Quantilize_Model;
                        lgInfo.Lute_white = precise.Lute_white;
                        lgInfo.Lute_white_index = precise.Lute_white_index;
                        lgInfo.LutWhiteLength = precise.LutWhiteLength;
                        lgInfo.GammaBitMax = precise.GammaBitMax;
                        lgInfo.CollectGrayDepth = precise.CollectGrayDepth;
                        iei.GrayExtendBit = precise.GrayExtendBit;
                        lgInfo.Magnitudes = precise.Magnitude;
                    }
                    else
                    {
                        lgInfo.RGrayCoeffs = precise?.RGrayCoefData;
                        lgInfo.GGrayCoeffs = precise?.GGrayCoefData;
                        lgInfo.BGrayCoeffs = precise?.BGrayCoefData;
                        lgInfo.Magnitudes = precise?.Magnitude;
                    }

                    lgInfo.RMeasure = lgi?.RMeasure;
                    lgInfo.GMeasure = lgi?.GMeasure;
                    lgInfo.BMeasure = lgi?.BMeasure;
                    // Is24BitLink repeats the ImageLink > 1 test that chose the coefficient set
                    // above, so the flag and the stored arrays agree.
                    lgInfo.CollectLink = (ImageLink)(precise?.ImageLink??0);
                    lgInfo.Is24BitLink = precise?.ImageLink > 1;
                    iei.FineGrayInfo = lgInfo;
                    iei.GrayExtendBit = precise.GrayExtendBit;
                }
                // Gamut points are converted from the file's extended form to ColorGamut.
                // Brightness info is a JSON string in the file and is deserialized only when it is
                // non-empty.
                if (precise.LEDColorGamnut != null)
                {
                    iei.ColorGamutInfo.LEDColorGamnut = ColorManagerDataConvert.ConvertGamutExtendToColorGamut(precise.LEDColorGamnut);
                }
                if (precise.TargetColorGamnut != null)
                {
                    iei.ColorGamutInfo.TargetColorGamnut = ColorManagerDataConvert.ConvertGamutExtendToColorGamut(precise.TargetColorGamnut);
                }
                if (!string.IsNullOrEmpty(precise.LEDBrightInfo))
                {
                    iei.LEDBrightInfo = JsonHelper.FromJson<LEDBrightInfo>(precise.LEDBrightInfo);
                }
                // The gamut list is taken only when it has more than one entry, and its first
                // entry is relabelled with the localized original-gamut name. The assignment
                // shares the list object, so the rename also shows through iei.ImageQualityConfig.
                if (precise.ColourGamut_ItemSource.Count>1)
                {
                    iei.ImageQualityConfig.ColourGamut_ItemSource = precise.ColourGamut_ItemSource;
                    if (iei.ImageQualityConfig.ColourGamut_ItemSource.Count>0)
                    {
                        precise.ColourGamut_ItemSource[0].DispalyName = ModeBase.GetLangStrEx("原始色域", "img_OriginGamut");
                    }
                }
                // Compares the link of the imported data with the link of the card program. The
                // check runs only when a device is selected; with none, any file imports. On a
                // mismatch both bit widths are shown and the import stops, keeping the previous
                // collect info.
                var imageLink = (ImageLink)ImageEngineHelper.GetCurrentImageLinkFromCard(iei);
                var lastSelectImageLink = FunctionHelper.GetIntImageLink();
                if (NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList != null && NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count != 0 &&
                    !ImageQualityHelper.IsImageLinkCompatible(imageLink, lastSelectImageLink))
                {
                    Splasher.Close();
                    NovaMessageBox.Show(string.Format(ModeBase.GetLangStrEx("当前标定数据（{0}bit）与接收卡程序（{1}bit）不兼容", "CabinetStr_ImportImageDisMatchDevice"), ImageQualityHelper.GetIntImageLinkBit(imageLink), ImageQualityHelper.GetIntImageLinkBit((ImageLink)lastSelectImageLink)), NovaMessageBoxImage.Warning);
                    return;
                }
                ImageQualityLeft_VM vm1 = (ImageQualityLeft_VM)leftImageQuality.DataContext;
                // Results go to the selected mode's right-hand view model.
                ImageQualityRight_VM usr = (ImageQualityRight_VM)vm1.SelectCollectModel.UserControl.DataContext;
                //导入颜色显示系数
                if (iei.ColorGamutInfo != null && usr != null)
                {
                    usr.ReturnResurt(new ColorGamutCollect(), iei, "导入");
                }
                if (iei.LEDBrightInfo != null)
                {
                    usr.ReturnResurt(new BrightnessCollect(), (LEDBrightInfo)iei.LEDBrightInfo, "");
                }
                // ColorGamutInfo was given a new object above and is never null here, so
                // completeness depends only on whether fine-gray data was found.
                if (iei.ColorGamutInfo != null && iei.FineGrayInfo != null)
                {
                    vm1.SelectCollectModel.IsComplete = true;
                }
                else
                {
                    vm1.SelectCollectModel.IsComplete = false;
                }
                // Shows the link width as text: a link that GetIntImageLinkBit reports as 16 gives
                // "16bit". A link value of 0 leaves the text empty.
                vm1.SelectCollectModel.XbitValue = imageLink > 0 ? string .Format ("{0}bit", ImageQualityHelper.GetIntImageLinkBit(imageLink)) : string.Empty;
                if (iei.FineGrayInfo != null)
                {
                    usr.ImportFineGrayInfo(iei.FineGrayInfo);
                   
                }
                Splasher.Close();
                ((MainWindowVM)this.DataContext).ImageEngineCollectInfo = iei;
                // The collect info is stored in MainWindowVM only after every check has passed.
                // The right view model then refreshes its history and its 24-bit state.
                usr.InitHisCollect(true);
                usr.JudgeIs24BitData();
                NovaMessageBox.Show(ModeBase.GetLangStrEx("导入成功", "Burn_ImportSuccess"), NovaMessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                // Any exception, including a malformed file, logs the message and stack trace to
                // the operation record, closes the splash and shows the same bad-file message as a
                // failed load.
                LogHelper.WriteLog(new MsgInfo() { Content = "画质引擎文件导入失败：" + ex.Message + ex.StackTrace, FileNamePath = PathEnum.OperationRecorder });
                Splasher.Close();
                NovaMessageBox.Show(ModeBase.GetLangStrEx("画质文件错误,导入失败", "img_quiltyFileErrorImportFailed"), NovaMessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Export saves the current mode, validates, asks for a path, then builds a
            // name-to-bytes dictionary of entries and zips it. The finally block closes the splash
            // on every path, including the early returns that happen before the splash is shown.
            try
            {
                #region 把右侧的数据传进字典
                ((ImageQualityLeft_VM)leftImageQuality.DataContext).SaveData();//先保存当前的模式数据
                #endregion
                // When the selected equipment offers a bin file, the same checks as sending must
                // pass before anything is written.
                if (NormalSingleton<SelectedEquipmentManager>.Instance.ContainsBin)
                {
                    if (!ValidateBeforeSending())
                    {
                        return;
                    }
                }
                ImageEngineCollectInfo iei = ((MainWindowVM)this.DataContext).ImageEngineCollectInfo;

                #region 判断导出的数据是否有非法值
                // A null collect info, or a false result from ImageLuminanceIllegal, blocks the
                // export with the illegal-value message.
                if (iei == null || ImageQualityValueHelper.ImageLuminanceIllegal(iei) == false)
                {

                    NovaMessageBox.Show(ModeBase.GetLangStrEx("画质引擎亮度或者色域的亮度存在非法值，请检查。", "ColorNumberLightErr"));
                    return;
                }
               
                #endregion
                // IsComplete is checked only for null, so both true and false let the export go
                // on. Null leads to the no-gamut-or-gray error.
                if (iei != null && ((ImageQualityLeft_VM)leftImageQuality.DataContext).SelectCollectModel.IsComplete != null)
                {
                    string path = "";
                    #region 先查看这个模式有没有进行过灰度和色域的匹配操作

                    System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                    saveFileDialog.Filter = ModeBase.GetLangStrEx("画质引擎文件", "img_ImageFile") +"(*.vglcx)|*.vglcx"  ;

                    var itemSource = ((ImageQualityLeft_VM)leftImageQuality.DataContext
                        ).SelectCollectModel;
                    var name = itemSource?.ModeName??"";         
                     // The default file name is the mode name, the frequency to two decimals, then
                     // XbitValue. For example, "模式1", 60 Hz and "16bit" give
                     // "模式1_60.00Hz_16bit.vglcx".
                     name = name + "_" + itemSource.CollectHz.ToString("F2") + "Hz" + "_" + itemSource.XbitValue ?? "";
                    name += ".vglcx";
                    saveFileDialog.FileName = name;
                    saveFileDialog.DefaultExt = ".vglcx";
                    if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    path = saveFileDialog.FileName;



                    #endregion
                    Splasher.Show(typeof(WaitWindow), true, ConstValue.MainView);
                    Splasher.Status = ModeBase.GetLangStrEx("开始导出", "img_StartExport");
                    // Each entry name below is added at most once, so Dictionary.Add never meets a
                    // duplicate key here.
                    Dictionary<string, byte[]> dicFiles = new Dictionary<string, byte[]>();
                    #region y色域文件
                    // Gamut entries are written only when the LED gamut has a red point.
                    // niccpath.nicc holds the gamut info as JSON. colorgamut2.cfg holds a tagged
                    // text block with one element per gamut, named after that gamut, and inside it
                    // red, green, blue and white items, each giving luminance and x/y values.
                    if (iei.ColorGamutInfo != null && iei.ColorGamutInfo.LEDColorGamnut != null &&
                        iei.ColorGamutInfo.LEDColorGamnut.RedPoint != null)
                    {

                        var colorstr = JsonHelper.ToJson(iei.ColorGamutInfo);
                        ObservableCollection<KeyAndValue> lists = iei.ImageQualityConfig.ColourGamut_ItemSource;
                        StringBuilder stringBuilder = new StringBuilder("<ColorGamutInfo>\r\n");
                        foreach (KeyAndValue item in lists)
                        {
                            // Entries with a null Value are skipped. Each number is rounded to
                            // four decimals, so an x of 0.691234 is written as 0.6912.
                            if (item.Value != null)
                            {
                                


                                stringBuilder.Append("<" + ((Common.ImageQuality.CommonData.ColorGamut)item.Value).Name + ">\r\n");
                                stringBuilder.Append("<RedItem>\r\n");
                                stringBuilder.Append("<LedColor>RedLed</LedColor>\r\n");
                                stringBuilder.Append(string.Format("<LedLum>{0}</LedLum>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).RedPoint.Lum, 4))); 
                                stringBuilder.Append(string.Format ("<LedCx>{0}</LedCx>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).RedPoint.X, 4)));
                                stringBuilder.Append(string.Format("<LedCy>{0}</LedCy>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).RedPoint.Y, 4)));
                                stringBuilder.Append("</RedItem>\r\n");
                                stringBuilder.Append("<GreenItem>\r\n");
                                stringBuilder.Append("<LedColor>GreenLed</LedColor>\r\n");
                                stringBuilder.Append(string.Format("<LedLum>{0}</LedLum>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).GreenPoint.Lum, 4)));
                                stringBuilder.Append(string.Format("<LedCx>{0}</LedCx>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).GreenPoint.X, 4)));
                                stringBuilder.Append(string.Format("<LedCy>{0}</LedCy>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).GreenPoint.Y, 4)));
                                stringBuilder.Append("</GreenItem>\r\n");
                                stringBuilder.Append("<BlueItem>\r\n");
                                stringBuilder.Append("<LedColor>BlueLed</LedColor>\r\n");
                                stringBuilder.Append(string.Format("<LedLum>{0}</LedLum>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).BluePoint.Lum, 4)));
                                stringBuilder.Append(string.Format("<LedCx>{0}</LedCx>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).BluePoint.X, 4)));
                                stringBuilder.Append(string.Format("<LedCy>{0}</LedCy>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).BluePoint.Y, 4)));
                                stringBuilder.Append("</BlueItem>\r\n");
                                stringBuilder.Append("<WhiteItem>\r\n");
                                stringBuilder.Append("<LedColor>WhiteLed</LedColor>\r\n");
                                stringBuilder.Append(string.Format("<LedLum>{0}</LedLum>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).WhitePoint.Lum , 4)));
                                stringBuilder.Append(string.Format("<LedCx>{0}</LedCx>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).WhitePoint.X, 4)));
                                stringBuilder.Append(string.Format("<LedCy>{0}</LedCy>\r\n", Math.Round(((Common.ImageQuality.CommonData.ColorGamut)item.Value).WhitePoint.Y, 4)));
                                stringBuilder.Append("</WhiteItem>\r\n");
                                stringBuilder.Append("</" + ((Common.ImageQuality.CommonData.ColorGamut)item.Value).Name +">\r\n");
                            }
                        }
                        stringBuilder.Append("</ColorGamutInfo>");

                        if (!string.IsNullOrEmpty(colorstr))
                            dicFiles.Add("niccpath.nicc", Encoding.UTF8.GetBytes(colorstr));
                        dicFiles.Add("colorgamut2.cfg", Encoding.UTF8.GetBytes(stringBuilder.ToString())); 
                        
                    }
                    #endregion

                    #region 灰度文件
                    // Fine-gray data is exported only when it has at least one magnitude.
                    if (iei.FineGrayInfo != null && iei.FineGrayInfo.Magnitudes != null && iei.FineGrayInfo.Magnitudes.Count() > 0)
                    {
                        var graystring = JsonHelper.ToJson(iei.FineGrayInfo,true);
                        if (!string.IsNullOrEmpty(graystring))
                            dicFiles.Add("graypath.gray", Encoding.UTF8.GetBytes(graystring));
                    }
                    #endregion
                    #region 亮度文件
                    if (iei.LEDBrightInfo != null)
                        dicFiles.Add("brightpath.bright", Encoding.UTF8.GetBytes(JsonHelper.ToJson(iei.LEDBrightInfo)));
                    #endregion

                    // graybit.extend comes from the first mode's right view model, which the
                    // frequency handlers here make the only mode.
                    var dataContext = leftImageQuality.DataContext
                        as ImageQualityLeft_VM;

                    if (dataContext != null)
                    {
                        var context = dataContext.CollectModels[0].UserControl.DataContext as ImageQualityRight_VM;
                        if (context != null)
                        {
                            dicFiles.Add("graybit.extend", Encoding.UTF8.GetBytes(JsonHelper.ToJson((context.ExtendGray))));
                        }
                    }
                    if(iei.ImageEngineOptimizationInfo != null)
                    {
                        dicFiles.Add("ImageEngineOptimizationInfopath.ImageEngineOptimizationInfo", Encoding.UTF8.GetBytes(JsonHelper.ToJson(iei.ImageEngineOptimizationInfo)));
                    }

                    if (iei.ModelCommonParam != null)
                    {
                        dicFiles.Add("ModelCommonParampath.ModelCommonParam", Encoding.UTF8.GetBytes(JsonHelper.ToJson(iei.ModelCommonParam)));
                    }
                    //增加bin文件,当选择设备时，会出现bin文件选项
                    if (NormalSingleton<SelectedEquipmentManager>.Instance.ContainsBin)
                    {
                        // The bin entry is added only when the selected equipment offers one; its
                        // content is read from the device.
                        AddBinFileWhenExporting(dicFiles);
                    }
                    // Compresses the dictionary into one archive, with UTF-8 entry names, and
                    // writes it to the chosen path.
                    byte[] bytes = ZipUtils.CompressionData(dicFiles, null, 0, Encoding.UTF8);
                    FileHelper.WriteFileFromBytes(path, bytes);
                    Splasher.Close();
                    NovaMessageBox.Show(ModeBase.GetLangStrEx("导出完成。", "exportexcel_finish"), NovaMessageBoxImage.Warning);
                }
                else
                {
                    Splasher.Close();
                    NovaMessageBox.ShowError(ModeBase.GetLangStrEx("导出错误，未做色域或灰度采集。", "img_ExportErrorNoGamautOrGray"));                   
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and logged; the finally block then closes the
                // splash.
                NovaMessageBox.ShowError(ModeBase.GetLangStrEx("导出异常：", "img_ExportError") + ex.Message);
                LogHelper.WriteLog(new MsgInfo() { Content = "画质引擎文件导出异常：" + ex.Message, FileNamePath = PathEnum.OperationRecorder });
            }
            finally
            {
                Splasher .Close();
            }
        }

        /// <summary>
        /// 导出的时候增加增加bin文件，相当于灵活的增加功能
        /// </summary>
        private void AddBinFileWhenExporting(Dictionary<string, byte[]> dicFiles)
        {
            // Reads the software space of the first selected device, which ValidateBeforeSending
            // has already confirmed exists in the export path. A failed or empty read is logged
            // and returns without adding the bin entry, so the export goes on without it.
            ImageEngineCollectInfo iei = ((MainWindowVM)this.DataContext).ImageEngineCollectInfo;

            var result = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanSoftWareSpace(NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0]);
            if (!(result.Item1 && result.Item2 != null && result.Item2.Any()))
            {
                LogHelper.WriteLog(new MsgInfo { Content = "亮度读取软件空间失败" });
                return;
            }

            //写入亮度亮度峰值，最低亮度
            if (iei.LEDBrightInfo != null)
            {
                // Peak and max brightness are cast to ushort and written as two bytes each at
                // offsets 460 to 463, in BitConverter's byte order, which is little-endian on x86
                // and x64. For example, 1000 (0x03E8) gives 0xE8 then 0x03. btnSend_Click writes
                // the same layout to the card.
                var PeakBytes = BitConverter.GetBytes((ushort)(iei.LEDBrightInfo.PeakBrightness));
                result.Item2[460] = PeakBytes[0];
                result.Item2[461] = PeakBytes[1];
                var MaxBytes = BitConverter.GetBytes((ushort)iei.LEDBrightInfo.MaxBrightness);
                result.Item2[462] = MaxBytes[0];
                result.Item2[463] = MaxBytes[1];
            }
            dicFiles.Add("imagequality.bin", ImageQualityCommon.Instance.ImageQualityCommand.GetBinFileBytes(result.Item2));
        }

        /// <summary>
        /// 这里的验证，只是本地对存储在mars的扫描板的验证，和fpga、cc2020的扫描板无关，和接口无关
        /// </summary>
        /// <returns></returns>
        private bool ValidateBeforeSending()
        {
            // Checks run in order: a selected device, then imported or collected data, then
            // fine-gray data. The first failure shows its message and returns false. Export and
            // send both depend on these checks.
            if (NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList == null || NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count == 0)
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("请先选择设备。", "img_PlsSelectDeviceFirst"), NovaMessageBoxImage.Warning);
                return false;
            }

            ImageEngineCollectInfo iei = ((MainWindowVM)this.DataContext).ImageEngineCollectInfo;
            if (iei == null)
            {
                NovaMessageBox.ShowError(ModeBase.GetLangStrEx("请先进行导入", "imgquality_PleaseImport"));
                return false;
            }
            if (iei.FineGrayInfo == null)
            {
                NovaMessageBox.ShowError(ModeBase.GetLangStrEx("未进行灰度标定", "imgquality_NoGray"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // Demo mode reports success without touching the hardware.
            if (CommonApplication.ConstValue.IsDemoTest)
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("发送成功", "CabinetStr_SendSucess"), NovaMessageBoxImage.Warning);
                return;
            }
            if (!ValidateBeforeSending())
            {
                return;
            }
            //先判断扫描板是否工作正常
            var result = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardData(NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0], 0x02000800, 36);
            if (result.Item1 == false)
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("请先选择设备。", "img_PlsSelectDeviceFirst"), NovaMessageBoxImage.Warning);
                return;
            }
            var soft = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardData(NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0], 0x02000000, 1024);
            if (!soft.Item1)
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("请先选择设备。", "img_PlsSelectDeviceFirst"), NovaMessageBoxImage.Warning);
                return;
            }
            //发送灰度系数
            ImageEngineCollectInfo iei = ((MainWindowVM)this.DataContext).ImageEngineCollectInfo;
            var curImageLink = (ImageLink)ImageEngineHelper.GetCurrentImageLinkFromCard(iei);

            var lastImgLink = FunctionHelper.GetIntImageLink();  //获取最新的互联方式
            // Sends the 24-bit coefficient arrays when the data is on a 24-bit link, otherwise the
            // plain ones.
            Tuple<byte[], byte[], byte[]>   greyCoefs = ImageEngineHelper.Is24bitLink(iei)? new Tuple<byte[], byte[], byte[]>(iei.FineGrayInfo.RGray24bitCoeffs, iei.FineGrayInfo.GGray24bitCoeffs, iei.FineGrayInfo.BGray24bitCoeffs)
                :new   Tuple<byte[], byte[], byte[]>(iei.FineGrayInfo.RGrayCoeffs, iei.FineGrayInfo.GGrayCoeffs, iei.FineGrayInfo.BGrayCoeffs) ;          

            // The target address is 0 for the cabinet tool or when IsSupportScanCbb is false;
            // otherwise it is the configured CBB address.
            UInt32 address = (uint)((ConstValue.Instance.IsCabinetTool || !ConstFunctionList.Instance.IsSupportScanCbb)? 0: ConstValue.Instance.GrayCoefficientCBBAddr);
            if ((ProtocalLibComomon.PackageResult)ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayCoefficient(greyCoefs, curImageLink, null, false, address) != PackageResult.Success)
            {
                NovaMessageBox.ShowError(ModeBase.GetLangStrEx("上传精细灰度系数失败！", "img_UpMagicGrayFailed"));
                return;
            }

            var is24bitLink = ImageEngineHelper.Is24bitLink(iei);
            // The 24-bit path runs the right view model's Send22bit command and enables 24-bit
            // mode with soft[473] plus ExtendGray. It then sends four alignment bytes from offsets
            // 32 to 35 of the 36-byte read, with the third byte replaced by that same sum. For
            // example, soft[473] = 2 and ExtendGray = 1 give 3.
            if (is24bitLink)
            {         
                ((ImageQualityRight_VM )((ImageQualityLeft_VM)leftImageQuality.DataContext).SelectCollectModel?.UserControl.DataContext)?.Send22bit?.Execute(null);
                var extendGray = ((ImageQualityRight_VM)((ImageQualityLeft_VM)leftImageQuality.DataContext).SelectCollectModel?.UserControl.DataContext).ExtendGray;

                ImageQualityCommon.Instance.ImageQualityCommand.SetScanner24BitEN(ON_OFF_State.Instance.IsXbitEN, isImage24bit: is24bitLink, isLowGrayExtend: true, (byte)(soft.Item2[473] + extendGray), null, false);//24bit互联+24bit
                // 设置接收卡起始地址对齐
                var data = new byte[4];
                Array.Copy(result.Item2, 32, data, 0, 4);
                data[2] = (byte)(((ImageQualityRight_VM)((ImageQualityLeft_VM)leftImageQuality.DataContext).SelectCollectModel?.UserControl.DataContext)?.ExtendGray + soft.Item2[473]);
                ImageQualityCommon.Instance.ImageQualityCommand.SetScanner24BitCBBAlign(data);
            }

            // Magnitudes first go to address 0. With scan CBB support, a second, aligned copy goes
            // to the CBB address. Inside that branch IsSupportScanCbb is true, so the address is 0
            // only for the cabinet tool.
            if ((ProtocalLibComomon.PackageResult)ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayMagnitude(iei.FineGrayInfo.Magnitudes, curImageLink, null , false, 0 ) != PackageResult.Success)
            {
                NovaMessageBox.ShowError(ModeBase.GetLangStrEx("上传Magnitude系数失败！", "img_UpMgDataFailed"));
                return;
            }

            if (ConstFunctionList.Instance.IsSupportScanCbb)
            {
                address = (uint)((ConstValue.Instance.IsCabinetTool || !ConstFunctionList.Instance.IsSupportScanCbb) ? 0 : ConstValue.Instance.GrayMagnitudeCBBAlignAddr);
                if ((ProtocalLibComomon.PackageResult)ImageQualityCommon.Instance.ImageQualityCommand.UpLoadGrayMagnitudeCBBAlign(result.Item2, iei.FineGrayInfo.Magnitudes, curImageLink, null, false, address) != PackageResult.Success)
                {
                    NovaMessageBox.ShowError(ModeBase.GetLangStrEx("上传Magnitude系数失败！", "img_UpMgDataFailed"));
                    return;
                }
            }            

            #region 写入亮度信息到接收卡
            // Brightness is written into the software space at the same offsets as the bin export.
            // A failed read or write is only logged and returns, so neither the compatibility step
            // nor the success message follows.
            if (iei.LEDBrightInfo != null)
            {
                var result1 = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanSoftWareSpace(NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0]);
                if (!(result1.Item1 && result1.Item2 != null && result1.Item2.Any()))
                {
                    LogHelper.WriteLog(new MsgInfo { Content = "亮度读取软件空间失败" });
                    return;
                }

                //写入亮度亮度峰值，最低亮度
                var PeakBytes = BitConverter.GetBytes((ushort)(iei.LEDBrightInfo.PeakBrightness));
                result1.Item2[460] = PeakBytes[0];
                result1.Item2[461] = PeakBytes[1];
                var MaxBytes = BitConverter.GetBytes((ushort)iei.LEDBrightInfo.MaxBrightness);
                result1.Item2[462] = MaxBytes[0];
                result1.Item2[463] = MaxBytes[1];

                if ((ProtocalLibComomon.PackageResult)ImageQualityCommon.Instance.ImageQualityCommand.SendDataToScanSoftWareSpace(result1.Item2) != PackageResult.Success)
                {
                    LogHelper.WriteLog(new MsgInfo { Content = "亮度下发至软件空间错误" });
                    return;
                }
            }
            #endregion
            //设置接收卡是否使能灰度并设置互联方式
            if (!ImageQualityHelper.IsImageLinkCompatible(curImageLink, lastImgLink) && lastImgLink != 0)
            {
                NovaMessageBox.Show(string.Format(ModeBase.GetLangStrEx("当前标定数据（{0}bit）与接收卡程序（{1}bit）不兼容，发送时会关闭画质引擎效果。 建议您重新标定。", "CabinetStr_SendImageDisMatchProgram"), ImageQualityHelper.GetIntImageLinkBit(curImageLink), ImageQualityHelper.GetIntImageLinkBit((ImageLink)lastImgLink)), NovaMessageBoxImage.Warning);
                ImageQualityCommon.Instance.ImageQualityCommand.SetScannerXBitEN(false);
                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayCoefficientEN(0);//关闭灰度系数使能
            }
            else
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("发送成功", "CabinetStr_SendSucess"), NovaMessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 固化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Demo mode reports success at once. UDP connections first send a four-byte parameter,
            // and both serial modes send a one-byte one. Every connection mode then runs the plain
            // SolidParam(true), and any failure closes the splash and stops.
            if (CommonApplication.ConstValue.IsDemoTest)
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("固化成功。", "CabinetStr_SolidifySucess"), NovaMessageBoxImage.Warning);
                return;
            }
            if (NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList == null || NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count == 0)
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("请先选择设备。", "img_PlsSelectDeviceFirst"), NovaMessageBoxImage.Warning);
                return;
            }
            Splasher.Show(typeof(WaitWindow), true, ConstValue.MainView);
            Splasher.Status = ModeBase.GetLangStrEx("开始发送", "CabinetStr_Sending");
            #region 不同连接方式在发送时需要特殊处理

            if (NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.Udp)
            {

                if (ScanBoardAccessor.SendScanBoardParameters.Instance.Param.SolidParam(true, null, false, new byte[] { 0x00, 0x01, 0x00, 0x00 }) != PackageResult.Success)
                {
                    Splasher.Close();
                    NovaMessageBox.ShowError(ModeBase.GetLangStrEx("固化失败。", "CabinetStr_SolidifyFail"));
                    return;
                }


            }
            //20230226因 lct5.0降低了lct4.3的接口优先级 因此需要特殊处理
            else if (NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.Serial || NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.Serialll)
            {
                if (ScanBoardAccessor.SendScanBoardParameters.Instance.Param.SolidParam(true, null, false, new byte[] { 0x05 }) != PackageResult.Success)
                {
                    Splasher.Close();
                    NovaMessageBox.ShowError(ModeBase.GetLangStrEx("固化失败。", "CabinetStr_SolidifyFail"));
                    return;
                }
            }

            #endregion
            if (ScanBoardAccessor.SendScanBoardParameters.Instance.Param.SolidParam(true) != PackageResult.Success)
            {
                Splasher.Close();
                NovaMessageBox.ShowError(ModeBase.GetLangStrEx("固化失败。", "CabinetStr_SolidifyFail"));
                return;
            }
            Splasher.Close();
            NovaMessageBox.Show(ModeBase.GetLangStrEx("固化成功。", "CabinetStr_SolidifySucess"), NovaMessageBoxImage.Warning);

        }
        private void deviceName_Click(object sender, RoutedEventArgs e)
        {
            // Ends the auto-connect wait early and stops OnMarsControllerScanCompleted from
            // replacing the label.
            awaitingAutoConnect = false;

        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSava2_Click(object sender, RoutedEventArgs e)
        {
            // Saves only when collect info exists and a mode is selected; otherwise the click does
            // nothing. SaveData's result picks the success or failure message, and any exception
            // is shown and logged.
            try
            {
                var iei = ((MainWindowVM)this.DataContext).ImageEngineCollectInfo;
                if (iei != null)
                {
                    var left = ((ImageQualityLeft_VM_exe)leftImageQuality.DataContext);
                    if (left != null && left.SelectCollectModel != null)
                    {
                        if (((ImageQualityLeft_VM)left).SaveData())
                        {
                            NovaMessageBox.Show(ModeBase.GetLangStrEx("保存成功。", "CabinetStr_SaveSucess"), NovaMessageBoxImage.Warning);
                        }
                        else
                        {
                            NovaMessageBox.Show(ModeBase.GetLangStrEx("保存失败。", "CabinetStr_SaveFail"), NovaMessageBoxImage.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("保存异常:", "CabinetStr_SaveEx") + ex.Message, NovaMessageBoxImage.Warning);
                LogHelper.WriteLog(new MsgInfo() { Content = "保存异常" + ex.Message, FileNamePath = PathEnum.OperationRecorder });
                return;
            }
        }
        #endregion
        #region 设备切换
        /// <summary>
        /// 设备切换可能会存在的问题
        /// 1、采集的时候，设备切换了，正在采集的设备我假装点了Sava
        /// 2、设备在采集的时候，设备切换可能会有问题
        /// </summary>
        private void DeviceChangeHandler()
        {
            // LoadData runs on a thread-pool task only to queue UpdateCtr on the UI thread at
            // Background priority. Background is below Input and Render, so the reload runs after
            // pending input and drawing work.
            System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
            Task.Factory.StartNew(LoadData, cts.Token,
                TaskCreationOptions.None, TaskScheduler.Default);
        }
        private void LoadData()
        {
            this.Dispatcher.Invoke(UpdateCtr, System.Windows.Threading.DispatcherPriority.Background);
        }
        /// <summary>
        /// Reloads the selected card's image-quality state into the shared ON_OFF_State and the
        /// current mode's right view model. IsEditing stays true for the whole run and is reset in
        /// finally, even after an exception. With no device selected, nothing is read.
        /// </summary>
        private void UpdateCtr()
        {

            try
            {
                ConstValue.Instance.IsEditing = true;
                if (NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList != null && NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count > 0)
                {
                    ConstValue.Instance.IsSelectControl = true;
                    var vv = ImageQualityCommon.Instance.ImageQualityCommand.GetScannerXBitEN();
                    var vvv = ImageQualityCommon.Instance.ImageQualityCommand.GetGrayCoefficientEN();
                    // Each switch value is copied only when its read succeeds, so a failed read
                    // keeps the previous state.
                    if (vv.Item1 == PackageResult.Success)
                    {
                        ON_OFF_State.Instance.IsXbitEN = vv.Item2;
                    }

                    if (vvv.Item1 == PackageResult.Success)
                    {
                        ON_OFF_State.Instance.IsGrayCoefficientEN = vvv.Item2;
                    }

                    vv = ImageQualityCommon.Instance.ImageQualityCommand.GetLowGraySplitMode();
                    if (vv.Item1 == PackageResult.Success)
                    {
                        ON_OFF_State.Instance.IsRGBShakeAll = vv.Item2;
                    }
                    var _16bitOpen = ImageQualityCommon.Instance.ImageQualityCommand.Read18bitSwitc();
                    if (_16bitOpen.Item1 == PackageResult.Success)
                    {
                        ON_OFF_State.Instance.Bit18Switch = _16bitOpen.Item2;
                    }
                    // vv was reused for the low-gray split read, so the first value logged is that
                    // result. The other two are the gray-coefficient enable and the 18-bit switch.
                    LogHelper.WriteLog(new MsgInfo() { Content = string.Format("画质引擎开关状态获取完成，{0},{1},{2}", vv.Item2, vvv.Item2, _16bitOpen.Item2), FileNamePath = PathEnum.OperationRecorder });
                    var colorIndex = ImageQualityCommon.Instance.ImageQualityCommand.ReadColorGamutIndex();
                    // The first byte of the read is the gamut index; a failed read selects index
                    // 0.
                    if (colorIndex.Item1)
                    {
                        ON_OFF_State.Instance.ColorIndex = colorIndex.Item2[0];
                    }
                    else
                    {
                        ON_OFF_State.Instance.ColorIndex = 0;
                    }
                    var gamutCoef = ImageQualityCommon.Instance.ImageQualityCommand.ReadColorGamutCoefficient(NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0]);
                    ColorGamut colorGamut = null;
                    bool stateCoef = false;
                    // stateCoef is true only when the coefficient read succeeds and
                    // GetColorGamutFromCoefficient turns it into the device's LED gamut.
                    if (gamutCoef != null && gamutCoef.Item1)
                    {
                        Common.ImageQuality.CommonData.ColorGamut targetG;
                        stateCoef = ImageQualityHelper.GetColorGamutFromCoefficient(gamutCoef.Item2, out colorGamut, out targetG);
                    }

                    var left = leftImageQuality.DataContext as ImageQualityLeft_VM;
                    if (left != null)
                    {
                        // Assumes at least one collect mode; the frequency handlers keep exactly
                        // one.
                        var collectModel = left.CollectModels[0];
                        var right = collectModel.UserControl.DataContext as ImageQualityRight_VM;
                        if (right != null)
                        {
                            //获取当前设备的灰度深度
                            var depthResult = ImageQualityCommon.Instance.ImageQualityCommand.GetChipGrayDepth();
                            if (depthResult.Item1 == PackageResult.Success)
                            {
                                right.ChipGrayDepth = depthResult.Item2;
                            }
                            // Items with Key above 0 get Item2 of GetICCgamutCoverge's result
                            // added to their label as a percentage, so 0.8523 gives
                            // "Name(85.23%)". Items with Key 0 or less take the LED gamut itself,
                            // which is null when the coefficient read failed.
                            if (right.ColourGamut_ItemSource != null)
                            {
                                foreach  (KeyAndValue item in right.ColourGamut_ItemSource)
                                {
                                    if (item.Key > 0)
                                    {
                                        var result = ColorManagerCoefConvert.GetICCgamutCoverge(new LEDColorGamutInfo()
                                        {
                                            LEDColorGamnut = colorGamut,
                                            TargetColorGamnut = (Common.ImageQuality.CommonData.ColorGamut)item.Value
                                        });
                                        if (result != null)
                                        {
                                            item.DispalyName = ((Common.ImageQuality.CommonData.ColorGamut)item.Value).Name + "(" + (result.Item2 * 100).ToString("N2") + "%)";
                                        }
                                    }
                                    else
                                    {
                                        item.Value = colorGamut;
                                    }
                                }
                            }

                            // The selection follows the index read from the card, falling back to
                            // the Key 0 item when no item matches.
                            var select = right.ColourGamut_ItemSource.FirstOrDefault(x => x.Key == ON_OFF_State.Instance.ColorIndex);

                            if (right.LedColorGamutInfo == null)
                            {
                                right.LedColorGamutInfo = new LEDColorGamutInfo();
                            }
                            if (select != null)
                            {
                                right.SelectColourGamut = select;
                            }
                            else
                            {
                                right.SelectColourGamut = right.ColourGamut_ItemSource.FirstOrDefault(x => x.Key == 0);
                            }

                            // The right view model's LED gamut is replaced and reinitialized only
                            // when the coefficient conversion succeeded.
                            if (stateCoef && colorGamut != null)
                            {
                                right.LedColorGamutInfo.LEDColorGamnut = colorGamut;
                                right.InitLEDColorGamut();
                            }
                        }
                    }

                    LogHelper.WriteLog(new MsgInfo() { Content = "画质引擎色域状态获取完成，" + String.Join(" ", colorIndex.Item2), FileNamePath = PathEnum.OperationRecorder });
                    //接收卡没有画质引擎的时候发送为灰
                    this.btnSend.IsEnabled = ConstFunctionList.Instance.FineGrayScale3 || ConstFunctionList.Instance.ColorControl2;
                    // Sends the RefreshProgram message with the Notify.RefreshProgram token
                    // through MVVM Light's default messenger. Then the selected mode refreshes its
                    // collect configuration for the new device.
                    Messenger.Default.Send("RefreshProgram", "Notify.RefreshProgram");
                    //设备切换时，如果开启了特殊灰阶，重新设置特殊灰阶的值
                    var leftVM = leftImageQuality?.DataContext as ImageQualityLeft_VM;
                    var rightVM =  leftVM?.SelectCollectModel?.UserControl?.DataContext as ImageQualityRight_VM;
                    rightVM?.UpdateCollectConfig();
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged; the finally block still clears IsEditing.
                LogHelper.WriteLog(new MsgInfo() { Content = "画质引擎开关状态获取异常：" + e.Message, FileNamePath = PathEnum.OperationRecorder });
            }
            finally
            {
                ConstValue.Instance.IsEditing = false;
            }
        }
        #endregion

      
    }

}
