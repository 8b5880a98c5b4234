/*
 * Backs a colour-assessment view. It keeps a table of rows, one per reference tone, and a menu of
 * standard target gamuts, and it exposes commands to start an assessment, step through rows and
 * export the table to an .xlsx file. Choosing a gamut through SelectColourGamut starts background
 * work. That work reads the controller's gamut coefficient, uploads a colour-adjust matrix derived
 * from LedColorGamutInfo, sends the gamut index and fills ColorCoverage and ColorUtilizationRate.
 * Init must run before a gamut is selected, because the setter looks the choice up in
 * ColourGamut_ItemSource. The boolean Enable properties decide which buttons the view allows while
 * an assessment runs.
 */
using Common.ImageQuality.CommonData;
using Common.Log;
using Common.Params;
using Common.Public.Models;
using Controls.MessageBox;
using ImageQuality;
using LangStrResource;
using Nova.Base.Helper;
using Nova.Base.SplashToWPF;
using Nova.SampleFrameWork.Utilities;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Task = System.Threading.Tasks.Task;

namespace ImageQualityEngine.MVVM
{
    public partial class ColorAssess_VM : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Hex tone for each table row, in row order; the constructor stores each entry's index in
        /// that row's StardColor, so a row can be traced back to its position here.
        /// </summary>
        private String[] ColorsTone = new String[] { "#745244", "#D9792F", "#2E3E95", "#F9F3ED", "#C49582", "#455CA3", "#45924A", "#C8C8C7", "#5C799B", "#C65562", "#B12D38", "#9E9E9F", "#5B6B45", "#5A3D67", "#EBC32F", "#777978", "#827FAC", "#9DB848", "#BD5290", "#535454", "#5DBAA8", "#E39E34", "#0083A2", "#363637" };

        public byte[] _backUpData;
        public Brush processColor;
        private byte[] _16BitRedGammaBackUp;
        private byte[] _16BitGreenGammaBackUp;
        private byte[] _16BitBlueGammaBackUp;

        public int[] gamma = new int[256];
        /// <summary>
        /// Builds ColorAss with one row per ColorsTone entry, in the same order. Every row starts
        /// with ProIndex -1 rather than the field default 0.
        /// </summary>
        public ColorAssess_VM()
        {
            ColorAss = new ObservableCollection<ColorAssessMode>();
            for (int i = 0; i < ColorsTone.Length; i++)
            {
                ColorAss.Add(new ColorAssessMode() { Tone = ColorsTone[i], StardColor = i, ProIndex = -1 });
            }
        }


        /// <summary>
        /// Per-channel byte buffers, allocated with the instance so they are never null right after
        /// construction. The 18-bit tables come as Low and High halves of 512 bytes per channel.
        /// The 24-bit Video8 tables hold 1024 bytes and the Video10 tables 4096 (1024 * 4).
        /// </summary>
        private byte[] _18BitRedGammaTableLow = new byte[512];
        private byte[] _18BitGreenGammaTableLow = new byte[512];
        private byte[] _18BitBlueGammaTableLow = new byte[512];
        private byte[] _18BitRedGammaTableHigh = new byte[512];
        private byte[] _18BitGreenGammaTableHigh = new byte[512];
        private byte[] _18BitBlueGammaTableHigh = new byte[512];
        private byte[] _24BitVideo8RedGammaTable = new byte[1024];
        private byte[] _24BitVideo8GreenGammaTable = new byte[1024];
        private byte[] _24BitVideo8BlueGammaTable = new byte[1024];
        private byte[] _24BitVideo10RedGammaTable = new byte[1024 * 4];
        private byte[] _24BitVideo10GreenGammaTable = new byte[1024 * 4];
        private byte[] _24BitVideo10BlueGammaTable = new byte[1024 * 4];

        private uint _24BitGammaAddress = 0;
        private TBSGamma.GammaSource gammaSource = default(TBSGamma.GammaSource);
        public Window window = null;
        private const string Tag = "ColorAssessReady";

        /// <summary>
        /// Backing field for LedColorGamutInfo. SelectColourGamut reads it both through the
        /// property and directly, which is the same storage because the setter only stores. While
        /// it is null, choosing a gamut still updates the selection, but no matrix, index or
        /// coverage work happens.
        /// </summary>
        private Common.ImageQuality.CommonData.LEDColorGamutInfo lEDColorGamutInfo = null;

        /// <summary>
        /// LED色域信息
        /// </summary>
        public Common.ImageQuality.CommonData.LEDColorGamutInfo LedColorGamutInfo
        {
            get => lEDColorGamutInfo;
            set { lEDColorGamutInfo = value; }
        }

        public byte[] _correctionData = null;

        /// <summary>
        /// Replaces ColourGamut_ItemSource with nine preset gamuts keyed 1 to 9, which raises
        /// change notification. No entry uses Key 0, which the SelectColourGamut setter treats as
        /// clearing. Each entry gives x, y and a luminance for the red, green and blue primaries
        /// and for white. The primary luminances always add up to about the white value: 692.57 +
        /// 2194.31 + 233.11 ≈ 3120 for Rec.709, and 900 + 1900 + 320 = 3120 for the rest.
        /// </summary>
        public void Init()
        {
            #region 初始化默认色域
            ColourGamut_ItemSource = new ObservableCollection<KeyAndValue>(){
                new KeyAndValue()
                {
                    // The key is what SelectColourGamut sends to the controller as the gamut
                    // index, and what it uses to find this entry again.
                    Key = 1,
                    Value = new ColorGamut()
                    {
                        RedPoint = new OneColorPoint() { Lum = 692.57184699356, X = 0.64, Y = 0.33 },
                        GreenPoint = new OneColorPoint() { Lum = 2194.314185390092, X = 0.3, Y = 0.6 },
                        BluePoint = new OneColorPoint() { Lum = 233.1139676163, X = 0.15, Y = 0.06 },
                        WhitePoint = new OneColorPoint() { Lum = 3120, X = 0.3127, Y = 0.329 },
                        Name = "Rec.709",
                    },
                    DispalyName = "Rec.709"
                },
                new KeyAndValue()
                {
                    Key = 2,
                    Value = new ColorGamut()
                    {
                        RedPoint = new OneColorPoint() { Lum = 900, X = 0.708, Y = 0.292 },
                        GreenPoint = new OneColorPoint() { Lum = 1900, X = 0.170, Y = 0.797 },
                        BluePoint = new OneColorPoint() { Lum = 320, X = 0.131, Y = 0.046 },
                        WhitePoint = new OneColorPoint() { Lum = 3120, X = 0.3127, Y = 0.329 },
                        Name = "Rec.2020"
                    },
                    DispalyName="Rec.2020"
                },
                new KeyAndValue()
                {
                    Key=3,
                    Value = new ColorGamut()
                    {
                        RedPoint = new OneColorPoint() { Lum = 900, X = 0.630, Y = 0.340 },
                        GreenPoint = new OneColorPoint() { Lum = 1900, X = 0.3100, Y = 0.5950 },
                        BluePoint = new OneColorPoint() { Lum = 320, X = 0.155, Y = 0.070 },
                        WhitePoint = new OneColorPoint() { Lum = 3120, X = 0.3127, Y = 0.329},
                        Name = "Rec.601-525"
                    },
                    DispalyName = "Rec.601-525"
                },
                new KeyAndValue()
                {
                    Key=4,
                    Value = new ColorGamut()
                    {
                        RedPoint = new OneColorPoint() { Lum = 900, X = 0.640, Y = 0.330 },
                        GreenPoint = new OneColorPoint() { Lum = 1900, X = 0.290, Y = 0.600 },
                        BluePoint = new OneColorPoint() { Lum = 320, X = 0.150, Y = 0.060 },
                        WhitePoint = new OneColorPoint() { Lum = 3120, X = 0.3127, Y = 0.329 },
                        Name = "Rec.601-625"
                    },
                    DispalyName="Rec.601-625"
                },
                new KeyAndValue()
                {
                    Key = 5,
                    Value = new ColorGamut()
                    {
                        RedPoint = new OneColorPoint() { Lum = 900, X = 0.680, Y = 0.320 },
                        GreenPoint = new OneColorPoint() { Lum = 1900, X = 0.265, Y = 0.690 },
                        BluePoint = new OneColorPoint() { Lum = 320, X = 0.150, Y = 0.060 },
                        WhitePoint = new OneColorPoint() { Lum = 3120, X = 0.3140, Y = 0.3510 },
                        Name = "DCI-P3"
                    },
                    DispalyName="DCI-P3"
                },
                new KeyAndValue()
                {
                    Key = 6,
                    Value = new ColorGamut()
                    {
                        RedPoint = new OneColorPoint() { Lum = 900, X = 0.670, Y = 0.330 },
                        GreenPoint = new OneColorPoint() { Lum = 1900, X = 0.210, Y = 0.710 },
                        BluePoint = new OneColorPoint() { Lum = 320, X = 0.140, Y = 0.080 },
                        WhitePoint = new OneColorPoint() { Lum = 3120, X = 0.3100, Y = 0.3160 },
                        Name = "NTSC"
                    },
                    DispalyName="NTSC"
                },
                new KeyAndValue()
                {
                    Key = 7,
                    Value = new ColorGamut()
                    {
                        RedPoint = new OneColorPoint() { Lum = 900, X = 0.625, Y = 0.340 },
                        GreenPoint = new OneColorPoint() { Lum = 1900, X = 0.280, Y = 0.595 },
                        BluePoint = new OneColorPoint() { Lum = 320, X = 0.155, Y = 0.070 },
                        WhitePoint = new OneColorPoint() { Lum = 3120, X = 0.3127, Y = 0.329},
                        Name = "PAL"
                    },
                    DispalyName="PAL"
                },
                new KeyAndValue()
                {
                    Key = 8,
                    Value = new ColorGamut()
                    {
                        RedPoint = new OneColorPoint() { Lum = 900, X = 0.640, Y = 0.330 },
                        GreenPoint = new OneColorPoint() { Lum = 1900, X = 0.210, Y = 0.710 },
                        BluePoint = new OneColorPoint() { Lum = 320, X = 0.150, Y = 0.060 },
                        WhitePoint = new OneColorPoint() { Lum = 3120, X = 0.3127, Y = 0.329 },
                        Name = "AdobeRGB"
                    },
                    DispalyName="AdobeRGB"
                },
                new KeyAndValue()
                {
                    Key=9,
                    Value = new ColorGamut()
                    {
                        RedPoint = new OneColorPoint() { Lum = 900, X = 0.640, Y = 0.330 },
                        GreenPoint = new OneColorPoint() { Lum = 1900, X = 0.300, Y = 0.600 },
                        BluePoint = new OneColorPoint() { Lum = 320, X = 0.150, Y = 0.060 },
                        WhitePoint = new OneColorPoint() { Lum = 3120, X = 0.3127, Y = 0.329 },
                        Name ="sRGB"
                    },
                    DispalyName="sRGB"
                }
            };
            #endregion
        }

        private bool isChecked = false;
        private bool isChecked1;
        /// <summary>
        /// Turning IsChecked on enables both DemonstrationEnable and StopEnable, and turning it off
        /// disables both. Those two raise their own notifications before IsChecked does.
        /// </summary>
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                if (isChecked)
                {
                    DemonstrationEnable = true;
                    StopEnable = true;
                }
                else
                {
                    DemonstrationEnable = false;
                    StopEnable = false;
                }

                RaisePropertyChanged("IsChecked");
            }
        }

        private bool demonstrationEnable = false;
        public bool DemonstrationEnable
        {
            get => demonstrationEnable;
            set
            {
                demonstrationEnable = value;
                RaisePropertyChanged("DemonstrationEnable");
            }
        }

        private bool stopEnable = false;
        public bool StopEnable
        {
            get => stopEnable;
            set
            {
                stopEnable = value;
                RaisePropertyChanged("StopEnable");
            }
        }

        /// <summary>
        /// Starts true; StartAssessOp sets it false when an assessment begins.
        /// </summary>
        private bool isClose = true;

        public bool IsClose
        {
            get => isClose;
            set
            {
                isClose = value;
                RaisePropertyChanged("IsClose");
            }
        }

        /// <summary>
        /// Callback that receives the resolved list entry after every non-zero choice. It runs on
        /// the setter's thread and can fire before the background upload has finished.
        /// </summary>
        public Action<KeyAndValue> Action
        {
            get; set;
        }

        private bool stop = false;

        private KeyAndValue selectColourGamut;
        public KeyAndValue SelectColourGamut
        {
            get { return selectColourGamut; }
            set
            {
                // A null choice clears the selection and notifies, without touching the
                // controller.
                if (value == null)
                {
                    selectColourGamut = null;
                    RaisePropertyChanged("SelectColourGamut");
                    return;
                }
                // Key 0 also clears the selection, and it starts no background work.
                if (value.Key == 0)
                {
                    selectColourGamut = null;
                    RaisePropertyChanged("SelectColourGamut");
                }
                else
                {
                    // The controller work is queued and not awaited, so the selection below is
                    // stored and announced at once while the upload runs in parallel. Any
                    // exception inside is logged, not rethrown.
                    Task.Run(() =>
                    {
                        try
                        {
                        // Reads the coefficient from the first entry of SelectedEquipmentList. If
                        // this call throws, the catch below logs it, and nothing after it in the
                        // task runs.
                        var readLedGamutInfo = ImageQualityCommon.Instance
                                                                 .ImageQualityCommand
                                                                 .ReadColorGamutCoefficient(SelectedEquipmentManager.Instance
                                                                                                                    .SelectedEquipmentList[0]);

                        // value.Value is cast to ColorGamut. An entry holding another type throws
                        // here and ends the task through the catch.
                        if (value.Value != null && LedColorGamutInfo != null)
                        {
                            // The target is only recorded once LedColorGamutInfo has been
                            // assigned.
                            LedColorGamutInfo.TargetColorGamnut = (Common.ImageQuality.CommonData.ColorGamut)value.Value;
                        }

                        // The matrix is only built when both the LED gamut info and its measured
                        // LEDColorGamnut are present. Otherwise the upload and the index send are
                        // skipped, but the coverage block below can still run.
                        if (LedColorGamutInfo != null && LedColorGamutInfo.LEDColorGamnut != null)
                        {
                            int sendResult = -1;
                            // GetICCMatrixCoef derives the matrix from the LED and target gamuts.
                            // A null result, or a null Item1, returns from the whole task, so no
                            // index is sent and coverage is not recalculated.
                            var coefValue = ColorManagerCoefConvert.GetICCMatrixCoef(LedColorGamutInfo);
                            if (coefValue == null || coefValue.Item1 == null)
                            {
                                return;
                            }

                            if (value.Key == 0)
                            {
                                sendResult = (int)ImageQualityCommon.Instance
                                                               .ImageQualityCommand
                                                               .UpLoadColorAdjustCoefficient(false, new short[9], null, false);
                                if (sendResult != 0)
                                {
                                    LogHelper.WriteLog(new MsgInfo()
                                    {
                                        Content = "UpLoadClolorGamut >> 上传色彩调整数据失败！",
                                        FileNamePath = PathEnum.DirectionFileInCurrentProgram,
                                        ErrLevel = ErrLevel.Error,
                                    });
                                    return;
                                }
                            }
                            else
                            {
                                // Uploads Item1 with the first flag true. A non-zero result is
                                // logged as a failure and ends the task before the index send and
                                // the coverage update.
                                sendResult = (int)ImageQualityCommon.Instance
                                                               .ImageQualityCommand
                                                               .UpLoadColorAdjustCoefficient(true, coefValue.Item1, null, false);
                                if (sendResult != 0)
                                {
                                    LogHelper.WriteLog(new MsgInfo()
                                    {
                                        Content = "UpLoadClolorGamut >> 上传色彩调整数据失败！",
                                        FileNamePath = PathEnum.DirectionFileInCurrentProgram,
                                        ErrLevel = ErrLevel.Error,
                                    });
                                    return;
                                }
                            }

                            //设置色域值
                            ImageQualityCommon.Instance
                                          .ImageQualityCommand
                                          .SendColorGamutIndex((int)value.Key, null, false);
                        }

                        // Pairs the measured LED gamut with the chosen target in a new
                        // LEDColorGamutInfo, so this step does not go through the shared instance.
                        // It only runs if no earlier step returned.
                        if (lEDColorGamutInfo != null && value.Key > 0)
                        {
                            var coefValue = ColorManagerCoefConvert.GetICCgamutCoverge(new LEDColorGamutInfo()
                            {
                                LEDColorGamnut = lEDColorGamutInfo.LEDColorGamnut,
                                TargetColorGamnut = (Common.ImageQuality.CommonData.ColorGamut)value.Value
                            });

                            if (coefValue != null)
                            {
                                // Scales both fractions to percentages with two decimals using the
                                // current culture; for example Item1 = 0.8734 becomes "87.34 %".
                                // These setters run on the worker thread and raise their
                                // notifications from there.
                                ColorUtilizationRate = (coefValue.Item1 * 100).ToString("N2") + " %";//利用率
                                ColorCoverage = (coefValue.Item2 * 100).ToString("N2") + " %";//覆盖率
                            }
                        }
                        }
                        catch (Exception ex)
                        {
                            // Only the message is logged, with the setter's name as prefix; the
                            // stack trace is not kept.
                            LogHelper.WriteLog(new MsgInfo()
                            {
                                Content = "SelectColourGamut >> " + ex.Message,
                                FileNamePath = PathEnum.DirectionFileInCurrentProgram,
                                ErrLevel = ErrLevel.Error,
                            });
                        }
                    });
                    // Stores the list's own entry with the same Key, not the object passed in. If
                    // no entry matches, the selection becomes null and Action receives null. If
                    // Init has not run, the null list makes FirstOrDefault throw on this thread.
                    selectColourGamut = ColourGamut_ItemSource.FirstOrDefault(x => x.Key == value.Key);
                    Action?.Invoke(selectColourGamut);
                    RaisePropertyChanged("SelectColourGamut");
                }
            }
        }

        private ObservableCollection<KeyAndValue> colourGamut_ItemSource;

        /// <summary>
        /// Filled by Init; SelectColourGamut depends on it to resolve a choice by Key.
        /// </summary>
        public ObservableCollection<KeyAndValue> ColourGamut_ItemSource
        {
            get { return colourGamut_ItemSource; }
            set
            {
                colourGamut_ItemSource = value;
                RaisePropertyChanged("ColourGamut_ItemSource");
            }
        }

        /// <summary>
        /// Filled by the constructor with one row per tone. Export writes these same rows.
        /// </summary>
        private ObservableCollection<ColorAssessMode> colorAss;
        public ObservableCollection<ColorAssessMode> ColorAss
        {
            get { return colorAss; }
            set
            {
                colorAss = value;
                RaisePropertyChanged("ColorAss");
            }
        }

        public bool Stop
        {
            get => stop;
            set
            {
                stop = value;
                RaisePropertyChanged("Stop");
            }
        }
        private bool quit = false;
        public bool Quit
        {
            get => quit;
            set
            {
                quit = value;
                RaisePropertyChanged("Quit");
            }
        }

        private GalaSoft.MvvmLight.Command.RelayCommand startAssess;
        /// <summary>
        /// Created on first access and cached. The false argument is MvvmLight's keepTargetAlive,
        /// so the command keeps only a weak reference to the target of StartAssessOp.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand StartAssess => startAssess ?? (startAssess = new GalaSoft.MvvmLight.Command.RelayCommand(StartAssessOp, false));

        /// <summary>
        /// Starts false, and StartAssessOp sets it false again when an assessment begins.
        /// </summary>
        bool checkIsEnable = false;
        public bool CheckIsEnable
        {
            get => checkIsEnable;
            set
            {
                checkIsEnable = value;
                RaisePropertyChanged("CheckIsEnable");
            }
        }

        private GalaSoft.MvvmLight.Command.RelayCommand exportReport;
        /// <summary>
        /// Does nothing without a selected gamut. For each row missing either figure, both figures
        /// are replaced by the page-level values, so a row that had only one filled loses the
        /// other. Those values are still null if no coverage computation has finished yet.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand ExportReport => exportReport ?? (exportReport = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
        {
            if (SelectColourGamut == null)
                return;

            foreach (var item in ColorAss)
            {
                if (string.IsNullOrEmpty(item.ColorCoverage) || string.IsNullOrEmpty(item.ColorUtilizationRate))
                {
                    item.ColorCoverage = ColorCoverage;
                    item.ColorUtilizationRate = ColorUtilizationRate;
                }
            }
            Export();
        }, false));

        /// <summary>
        /// Writes ColorAss to a user-chosen .xlsx file. Cancelling the dialog leaves everything
        /// unchanged.
        /// </summary>
        public void Export()
        {
            var SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            // The filter label is localised; the pattern part stays "(*.xlsx)|*.xlsx".
            SaveFileDialog.Filter = LangStrResource.ModeBase.GetLangStrEx("色彩评估报告", "img_Report") + "(*.xlsx)|*.xlsx";
            SaveFileDialog.DefaultExt = ".xlsx";
            if (SaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The wait splash is shown over MainView before the write starts, and the status
                // text is set after that.
                Splasher.Show(typeof(WaitWindow), true, ConstValue.MainView);
                Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("正在导出文件...", "CabinetStr_Exporting");
                // Writes every ColorAss row on the UI thread while the wait splash is shown. The
                // splash is closed whether or not the write succeeds.
                try
                {
                    NpoiHelper.Test(SaveFileDialog.FileName, ColorAss.ToDataTable());
                }
                catch (Exception ex)
                {
                    // Failures go to the user as an error box with a localised prefix followed by
                    // the exception message. No log entry is written.
                    NovaMessageBox.ShowError(LangStrResource.ModeBase.GetLangStrEx("导出异常：", "img_ExportError") + ex.Message);
                }
                finally
                {
                    Splasher.Close();
                }
            }
        }

        /// <summary>
        /// Page-level coverage, written only by the SelectColourGamut worker after a successful
        /// computation. It stays null until then.
        /// </summary>
        private string colorCoverage;
        public string ColorCoverage
        {
            get => colorCoverage;
            set
            {
                colorCoverage = value;
                RaisePropertyChanged("ColorCoverage");
            }
        }

        /// <summary>
        /// Page-level utilisation, set together with ColorCoverage and null until the first
        /// successful computation.
        /// </summary>
        private string colorUtilizationRate;
        public string ColorUtilizationRate
        {
            get => colorUtilizationRate;
            set
            {
                colorUtilizationRate = value;
                RaisePropertyChanged("ColorUtilizationRate");
            }
        }

        /// <summary>
        /// Starts false, and StartAssessOp clears it again when an assessment starts.
        /// </summary>
        bool exprotIsEnable = false;
        public bool ExprotIsEnable
        {
            get => exprotIsEnable;
            set
            {
                exprotIsEnable = value;
                RaisePropertyChanged("ExprotIsEnable");
            }
        }
        /// <summary>
        /// The only button flag that starts true; StartAssessOp clears it.
        /// </summary>
        bool startIsEnable = true;
        public bool StartIsEnable
        {
            get => startIsEnable;
            set
            {
                startIsEnable = value;
                RaisePropertyChanged("StartIsEnable");
            }
        }
        /// <summary>
        /// Shows a warning and returns when no gamut is selected. Otherwise it disables the close,
        /// export, start and check controls before launching RunAssessment on the thread pool. The
        /// launch is not awaited, so this method returns at once and the controls stay disabled
        /// until something sets them back.
        /// </summary>
        public void StartAssessOp()
        {
            if (SelectColourGamut == null)
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("请选择评估色彩", "img_plsSelectEvaClr"), NovaMessageBoxImage.Warning);
                return;
            }
            IsClose = false;
            ExprotIsEnable = false;
            StartIsEnable = false;
            CheckIsEnable = false;

            Task.Run(RunAssessment);
        }

        private GalaSoft.MvvmLight.Command.RelayCommand<int> _circulationCommand;

        /// <summary>
        /// Created on first use and cached like StartAssess. It passes the command's int parameter
        /// straight to Circulation.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand<int> CirculationCommand => _circulationCommand ??
            (_circulationCommand = new GalaSoft.MvvmLight.Command.RelayCommand<int>(item => { Circulation(item); }, false));

    }

    /// <summary>
    /// One row of the assessment table. Tone, StardColor and ProIndex are set by the ColorAssess_VM
    /// constructor, and the measured values and DeltaE figures hold readings from before and after
    /// the dynamic adjustment.
    /// </summary>
    public class ColorAssessMode : GalaSoft.MvvmLight.ViewModelBase
    {
        private string tone;
        /// <summary>
        /// 标准色调
        /// </summary>
        public string Tone
        {
            get => tone;
            set
            {
                tone = value;
                RaisePropertyChanged("Tone");
            }
        }

        private string cIE31;
        /// <summary>
        /// 标准色调CIE31
        /// </summary>
        public string CIE31
        {
            get => cIE31;
            set
            {
                cIE31 = value;
                RaisePropertyChanged("CIE31");
            }
        }

        private string beforeMeasuredValue;
        /// <summary>
        /// 动态调整前测量值
        /// </summary>
        public string BeforeMeasuredValue
        {
            get => beforeMeasuredValue;
            set
            {
                beforeMeasuredValue = value;
                RaisePropertyChanged("BeforeMeasuredValue");
            }
        }

        private string afterMeasuredValue;
        /// <summary>
        /// 动态调整后测量值
        /// </summary>
        public string AfterMeasuredValue
        {
            get => afterMeasuredValue;
            set
            {
                afterMeasuredValue = value;
                RaisePropertyChanged("AfterMeasuredValue");
            }
        }

        private double beforeDeltaE;
        /// <summary>
        /// 动态调整前DeltaE
        /// </summary>
        public double BeforeDeltaE
        {
            get => beforeDeltaE;
            set
            {
                beforeDeltaE = value;
                RaisePropertyChanged("BeforeDeltaE");
            }
        }

        private double afterDeltaE;
        /// <summary>
        /// 动态调整后DeltaE
        /// </summary>
        public double AfterDeltaE
        {
            get => afterDeltaE;
            set
            {
                afterDeltaE = value;
                RaisePropertyChanged("AfterDeltaE");
            }
        }

        private int percent;
        public int Percent
        {
            get => percent;
            set
            {
                percent = value;
                RaisePropertyChanged("Percent");
            }
        }

        private int stardColor = 0;
        public int StardColor
        {
            get => stardColor;
            set
            {
                stardColor = value;
                RaisePropertyChanged("StardColor");
            }
        }

        /// <summary>
        /// The ColorUtilizationRate, ColorCoverage and TargeColor setters raise no change
        /// notification. A bound view does not refresh when ExportReport fills them, but the
        /// exported table still contains the values.
        /// </summary>
        private string colorUtilizationRate;
        public string ColorUtilizationRate
        {
            get => colorUtilizationRate;
            set
            {
                colorUtilizationRate = value;
            }
        }
        private string colorCoverage;
        public string ColorCoverage
        {
            get => colorCoverage;
            set
            {
                colorCoverage = value;
            }
        }

        private string targeColor;
        public string TargeColor
        {
            get => targeColor;
            set
            {
                targeColor = value;
            }
        }

        /// <summary>
        /// ColorAssess_VM sets -1 for every row at construction.
        /// </summary>
        private int proIndex;
        public int ProIndex
        {
            get => proIndex;
            set
            {
                proIndex = value;
                RaisePropertyChanged("ProIndex");
            }
        }
    }
}
