using Common.ImageQuality.Helper;
using Common.Public.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;
using Common.Public;
using Common.Log;
using Commom.Helper;
using Controls.MessageBox;
using CA410;
using ChipCommon.Model;
using Common.Controls;
using Nova.Base.SplashToWPF;
using Nova.SampleFrameWork.Utilities;
using Common.Params;
using Singleton;
using CollectModelParent = Common.ImageQuality.CommonData.CollectModelParent;
using ImageQualityEngine.Collection;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using CommonConstValue = Nova.DMLayer.Object.CommonConstValue;
using FrequencyTypeEnum = Nova.DMLayer.Object.FrequencyTypeEnum;
using ImageQuiltyHelper = ScanBoardAccessor.Opration.ImageQuiltyHelper;
using SendScanBoardParameters = ScanBoardAccessor.SendScanBoardParameters;
using ILingtGunable = ProtocalLibComomon.ILingtGunable;
using EquipmentConnectionMode = BRARARIO.ControllerMode.EquipmentConnectionMode;
using ImageQualityCommon = ImageQuality.ImageQualityCommon;
using ByteOperation = Nova.SampleFrameWork.Utilities.PrimitiveTypeOperation.ByteOperation;
using ImageQualityHelper = Nova.PDLayer.Plugins.ChipCommon.Helper.ImageQualityHelper;

namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// 画质左边界面VM
    /// </summary>
    public class ImageQualityLeft_VM : ViewModelBase, IImaeQuality, IDisposable
    {
        /// <summary>
        /// The view this model was built for. Only the constructor that takes a view sets it, and
        /// it is used to find the per-mode header check boxes; it stays null when the parameterless
        /// constructor is used.
        /// </summary>
        private ImageQualityLeft _uc;
        private bool isEnable1;

        /// <summary>
        /// Write-only property: it stores nothing locally and only forwards the value to the shared
        /// ConstValue flag, so other screens can see whether any row is ticked.
        /// </summary>
        public bool IsEnable1
        {
            set
            {
                ConstValue.Instance.IsEnableQualityEnable = value;
            }
        }
        /// <summary>
        /// The right-hand view model of the last row prepared by StartCollectFun, or of the
        /// selected row after SaveData. The end-of-run code uses it only to check that some row was
        /// configured before it refreshes the gamut choices.
        /// </summary>
        protected ImageQualityRight_VM imageQualityRight_VM;

        /// <summary>
        /// Localised prefix placed before the remaining time in the progress text while collecting;
        /// it is refreshed on each language switch.
        /// </summary>
        private string QualityLeft { get; set; }

        #region 英文适配
        /// <summary>
        /// Language-switch handler that updates only the progress prefix.
        /// </summary>
        private void EventHelper_ChangeLanguage()
        {
            QualityLeft = LangStrResource.ModeBase.GetLangStrEx("剩余:", "img_QualityLeft");
        }
        #endregion

        /// <summary>
        /// Attached to every row when it is added, so a change to any of a row's properties
        /// re-evaluates whether at least one row is checked.
        /// </summary>
        private void TempMode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsEnable1 = CollectModels.Any(x => x.IsCheck);
        }

        /// <summary>
        /// Language-switch handler that rewrites the start button text to match the current run
        /// state and clears the status message. In the Pause or GoOn state neither branch matches,
        /// so the button text stays as it was.
        /// </summary>
        private void UpdateSwitchLanguage()
        {
            if (CollectStatusPro == CollectStatus.StopCollect)
            {
                Btn_StartText = LangStrResource.ModeBase.GetLangStrEx("开始", "img_Start");
            }
            if (CollectStatusPro == CollectStatus.StartCollect)
            {
                Btn_StartText = LangStrResource.ModeBase.GetLangStrEx("终止", "img_Stop2");
            }
            Msg = "";
        }

        #region 构造函数

        /// <summary>
        /// Creates the empty row list and subscribes to frequency-list changes. Item1 of each
        /// message is the mode name, and Item2 describes the change to that mode's frequency
        /// entries; the handler mirrors the change into CollectModels, keyValues and the per-mode
        /// parameter list.
        /// </summary>
        public ImageQualityLeft_VM()
        {
            CollectModels = new ObservableCollection<CollectModel>();
            Messenger.Default.Register<Tuple<string, NotifyCollectionChangedEventArgs>>(this, b =>
            {
               // On the first message the per-mode parameters are seeded from the card. Items
               // there may already be typed tuples, or objects whose string form is their JSON, so
               // both forms are accepted.
               if ((ModelCommonParams == null || ModelCommonParams.Count() == 0) && CommonConstValue.Instance.ReceiverCardInstance.ModelCommonParams != null && CommonConstValue.Instance.ReceiverCardInstance.ModelCommonParams.Count > 0)
               {
                    ModelCommonParams = new List<Tuple<string, ModelCommonParam>>();
                    foreach (var item in CommonConstValue.Instance.ReceiverCardInstance.ModelCommonParams)
                    {
                       if (item is Tuple<string, ModelCommonParam> jsontry)
                       {
                          ModelCommonParams.Add(jsontry);
                       }
                       else
                       {
                          ModelCommonParams.Add(JsonConvert.DeserializeObject<Tuple<string, ModelCommonParam>>(item.ToString()));
                       }
                    }
               }
               else if (ModelCommonParams == null)
               {
                    // With no card parameters either, the handler starts from an empty list so
                    // that later lookups never see null.
                    ModelCommonParams = new List<Tuple<string, ModelCommonParam>>();
               }
               switch (b.Item2.Action)
               {
                   // Each new frequency entry becomes a row with its own right panel. The row rate
                   // is the fixed value for a fixed entry and otherwise the range maximum: a fixed
                   // 60 gives 60, and a range entry whose maximum is 120 gives 120.
                   case NotifyCollectionChangedAction.Add:
                       foreach (var item in b.Item2.NewItems)
                       {
                           var it = item as AddFrequencyModel;
                           if (it != null)
                           {
                               //添加
                               if (!string.IsNullOrEmpty(b.Item1))
                               {
                                   var tempMode = new CollectModel()
                                   {
                                       ModeName = b.Item1,
                                       CollectHz = it.FrequencyType == FrequencyTypeEnum.FixedCollect ? it.FixedValue : it.RangeValueMax
                                   };
                                   // The panel is created, the row is added, and the panel is then
                                   // wired back to this model; the -= before each += keeps a
                                   // single subscription. Init receives the largest custom gamut
                                   // list among the rows present, so a new panel starts with the
                                   // same choices as the others.
                                   tempMode.UserControl = new ImageQualityRight();
                                   CollectModels.Add(tempMode);
                                   ((ImageQualityRight_VM)tempMode.UserControl.DataContext).ImageQualityLeft_VM = this;
                                   ((ImageQualityRight_VM)tempMode.UserControl.DataContext).SynSettingEvent -= SynSettingCollectType;
                                   ((ImageQualityRight_VM)tempMode.UserControl.DataContext).SynSettingEvent += SynSettingCollectType;
                                   ((ImageQualityRight_VM)tempMode.UserControl.DataContext).Init(tempMode, GetMaxColourGamut_ItemSource());
                                   // The bit label is filled only for a row that already has a
                                   // calibration state (isComplete not null) and only when the
                                   // card reports a link above zero, in the form "<n>bit";
                                   // otherwise it is empty.
                                   var im = ImageEngineHelper.GetCurrentImageLinkFromCard();
                                   tempMode.XbitValue = tempMode.isComplete.HasValue && im > 0 ? $"{ImageQualityHelper.GetIntImageLinkBit((ImageLink)im)}bit" : string.Empty;
                                    // keyValues pairs the row with the frequency entry it came
                                    // from; later RetrurnResult calls pass that entry back to the
                                    // host.
                                    keyValues.Add(new Tuple<CollectModel, AddFrequencyModel>(tempMode, it));
                                   tempMode.PropertyChanged += TempMode_PropertyChanged;
                                   //① 添加事件订阅
                                   ((ImageQualityRight_VM)tempMode.UserControl.DataContext).SysSelectColourGamut -= SysSelectColourGamutData;
                                   ((ImageQualityRight_VM)tempMode.UserControl.DataContext).SysSelectColourGamut += SysSelectColourGamutData;
                               }
                           }
                       }
                       // Re-evaluated after adds because whether the bit label column shows
                       // depends on the program link.
                       CheckXbitValueVisibility();

                       // On add, each mode gets one parameter entry, created with defaults the
                       // first time the mode appears. The list is then reassigned to a copy so
                       // that the property setter raises a change for bindings.
                       if (ModelCommonParams.FirstOrDefault(x => x.Item1 == b.Item1) == null)
                       {
                           ModelCommonParams.Add(new Tuple<string, ModelCommonParam>(b.Item1, new ModelCommonParam()));
                       }
                       this.ModelCommonParams = new List<Tuple<string, ModelCommonParam>>(ModelCommonParams);
                       break;
                   // A removed frequency entry is matched back to its row by mode name and by the
                   // same rate rule used on add, so the two rules must stay identical for removal
                   // to find the row.
                   case NotifyCollectionChangedAction.Remove:
                       foreach (var item in b.Item2.OldItems)
                       {
                           var temp = item as AddFrequencyModel;
                           if (temp != null)
                           {
                               //删除对应模式
                               CollectModel tempMode = CollectModels.FirstOrDefault(x =>
                                   x.ModeName == b.Item1 && x.CollectHz == (temp.FrequencyType == FrequencyTypeEnum.FixedCollect ? temp.FixedValue : temp.RangeValueMax));
                               // Removal detaches the row from the list, keyValues and the card
                               // results and unhooks its handlers, then drops the panel's bindings
                               // and data context.
                               CollectModels.Remove(tempMode);
                               tempMode.UserControl?.Dispose();
                               tempMode.PropertyChanged -= TempMode_PropertyChanged;
                               //② 移除事件订阅
                               ((ImageQualityRight_VM)tempMode.UserControl.DataContext).SynSettingEvent -= SynSettingCollectType;
                               keyValues.Remove(keyValues.FirstOrDefault(x => x.Item1 == tempMode));
                               CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.Remove(tempMode);

                               BindingOperations.ClearAllBindings(tempMode.UserControl);
                               tempMode.UserControl.DataContext = null;
                               tempMode.UserControl = null;

                           }
                       }
                       // The mode's parameter entry is dropped only when no row of that mode is
                       // left: removing 60 Hz from a mode that still has 120 Hz keeps the entry.
                       var temps = ModelCommonParams.FirstOrDefault(x => x.Item1 == b.Item1);
                       if (temps != null && CollectModels.FirstOrDefault(x => x.ModeName == b.Item1) == null)
                       {
                           ModelCommonParams.Remove(temps);
                           this.ModelCommonParams = new List<Tuple<string, ModelCommonParam>>(ModelCommonParams);
                       }
                       break;
                   // A reset clears every row of the named mode. Each panel's view model is
                   // unsubscribed and disposed and its control released before the row leaves the
                   // list, keyValues and the card results.
                   case NotifyCollectionChangedAction.Reset:
                       //数据清空
                       var tempReset = CollectModels.Where(x => x.ModeName == b.Item1).ToList();
                       // tempReset is a separate list, so rows can be removed from CollectModels
                       // while it is walked.
                       for (int i = 0; i < tempReset.Count(); i++)
                       {
                           //移除事件订阅
                           if (tempReset[i].UserControl.DataContext is ImageQualityRight_VM im)
                           {
                               im.SynSettingEvent -= SynSettingCollectType;
                               im.Dispose();
                           }
                           if (tempReset[i].UserControl is ImageQualityRight tt)
                               FrameworkElementHelper.ReleseElement(tt);

                           tempReset[i].UserControl = null;
                           tempReset[i].PropertyChanged -= TempMode_PropertyChanged;
                           CollectModels.Remove(tempReset[i]);

                           keyValues.Remove(keyValues.FirstOrDefault(x => x.Item1 == tempReset[i]));
                           CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.Remove(tempReset[i]);
                       }

                       //清空所有模式时需要清空硬参数
                       if (CollectModels.Count == 0)
                       {
                           ModelCommonParams.Clear();
                           this.ModelCommonParams = new List<Tuple<string, ModelCommonParam>>(ModelCommonParams);
                       }
                       break;
                   // A changed rate keeps the row and its stored results. The row is found through
                   // the old entry, then both the card's key object and the row are given the new
                   // rate.
                   case NotifyCollectionChangedAction.Replace:
                       var oitm = b.Item2.OldItems[0];
                       var old = oitm as AddFrequencyModel;
                       if (old != null)
                       {
                           //修改帧频，直接保持原数据
                           var tempMode = CollectModels.FirstOrDefault(x =>
                                x.ModeName == b.Item1 && x.CollectHz == (old.FrequencyType == FrequencyTypeEnum.FixedCollect ? old.FixedValue : old.RangeValueMax));
                           // If no row matches the old rate, the handler ends here, so the
                           // first-row selection at its end is skipped as well.
                           if (tempMode == null)
                               return;
                           //更新bind Collect
                           var nitm = b.Item2.NewItems[0] as AddFrequencyModel;
                           // The card key is looked up before tempMode is changed, because the
                           // match compares against the row's old rate.
                           var colMode = CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.Where(x => (x.Key as CollectModel).ModeName == tempMode.ModeName && (x.Key as CollectModel).CollectHz == tempMode.CollectHz).
                               FirstOrDefault().Key as CollectModel;
                           colMode.CollectHz = nitm.FrequencyType == FrequencyTypeEnum.FixedCollect ? nitm.FixedValue : nitm.RangeValueMax;
                           tempMode.CollectHz = nitm.FrequencyType == FrequencyTypeEnum.FixedCollect ? nitm.FixedValue : nitm.RangeValueMax;
                       }
                       break;
               }
               // After any change the first row becomes the selection, and through the setter this
               // also runs ICDataSync for that row.
               if (CollectModels.Count > 0)
                   this.SelectCollectModel = CollectModels[0];
            });

            // The language handlers are attached here; the -= before += keeps a single
            // UpdateSwitchLanguage handler per model.
            QualityLeft = LangStrResource.ModeBase.GetLangStrEx("剩余:", "img_QualityLeft");
            ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
            ConstValue.SwitchLanguage += UpdateSwitchLanguage;

            //英文适配
            ConstValue.SwitchLanguage += new Action(this.EventHelper_ChangeLanguage);
            // Subscribes to the save, refresh and clear broadcasts, then sets the bit label
            // visibility from the current program link.
            RegisterEvents();
            CheckXbitValueVisibility();
        }

        /// <summary>
        /// Three string broadcasts map to actions. An untokened "SaveData" saves, the
        /// "Notify.RefreshProgram" token refreshes the bit tips, and "Notify.ClearAllImageData"
        /// clears every row. The payload must equal the expected text, so other strings on the same
        /// channel are ignored.
        /// </summary>
        private void RegisterEvents()
        {
            Messenger.Default.Register<string>(this, b =>
            {
                if (!string.IsNullOrEmpty(b)) if (b == "SaveData")
                    {
                        SaveData();
                    };
            });

            Messenger.Default.Register<string>(this, "Notify.RefreshProgram", b =>
            {
                if (!string.IsNullOrEmpty(b)) if (b == "RefreshProgram")
                    {
                        RefreshUI();
                    };
            });
            Messenger.Default.Register<string>(this, "Notify.ClearAllImageData", b =>
            {
                if (!string.IsNullOrEmpty(b)) if (b == "ClearAllImageData")
                    {
                        ClearAllData();
                    };
            });
        }

        /// <summary>
        /// Used when the view passes itself in, so that header check boxes can be kept in sync with
        /// the rows.
        /// </summary>
        public ImageQualityLeft_VM(ImageQualityLeft uc) : this()
        {
            _uc = uc;
        }
        #endregion

        #region 属性

        /// <summary>
        /// 是否选择采集
        /// </summary>
        public bool IsCollect { get; set; }

        public Action<CollectStatus> CollectStatus_Action { get; set; }

        /// <summary>
        /// Host hook called for each row with its rate after the device rate has been switched. A
        /// true result, or manual mode on the row's panel, lets that row's collection start.
        /// </summary>
        public Func<float, bool> CollectHz { get; set; }

        /// <summary>
        /// Host hook that switches the device to a frame rate. Any result other than true marks the
        /// row failed, and the run moves on to the next row.
        /// </summary>
        public Func<float, bool> SetHz { get; set; }

        /// <summary>
        /// Host hook that sends a mode's data before that mode's rows run. Any result other than
        /// true marks every row of the mode failed.
        /// </summary>
        public Func<string, bool> SetModeData { get; set; }

        /// <summary>
        /// Host hook called in the finally block of StartCollectFun with no null check, so it has
        /// to be set before a run starts.
        /// </summary>
        public Action ResetModeConfig { get; set; }

        public Action<int, object> CollectResultAction { get; set; }

        private string selectPromgramTip;
        /// <summary>
        /// 提示接口灰度位宽提示
        /// </summary>
        public string SelectPromgramTip
        {
            get { return selectPromgramTip; }
            set
            {
                selectPromgramTip = value;
                RaisePropertyChanged(nameof(SelectPromgramTip));
            }
        }

        private Visibility selectPromgramTipVisibility;
        /// <summary>
        /// 提示接口灰度位宽可见性
        /// </summary>
        public Visibility SelectPromgramTipVisibility
        {
            get { return selectPromgramTipVisibility; }
            set
            {
                selectPromgramTipVisibility = value;
                RaisePropertyChanged(nameof(SelectPromgramTipVisibility));
            }
        }

        /// <summary>
        /// Visible whenever the bound program reports a link of 1 or more; CheckXbitValueVisibility
        /// sets it.
        /// </summary>
        private Visibility xbitValueVisibility;
        /// <summary>
        /// 每帧频模块显示提示字样
        /// </summary>
        public Visibility XbitValueVisibility
        {
            get { return xbitValueVisibility; }
            set
            {
                xbitValueVisibility = value;
                RaisePropertyChanged(nameof(XbitValueVisibility));
            }
        }

        protected RelayCommand pause;
        /// <summary>
        /// 暂停采集
        /// </summary>
        public virtual RelayCommand Pause
        {
            get
            {
                return pause ?? (pause = new RelayCommand(() =>
                 {
                     // Pause acts only while a run is active: StartCollectFun sets
                     // ImageQualityIsStart to false when a run begins and back to true in its
                     // finally block. The state goes to the selected row's dispatcher, and the two
                     // buttons swap visibility.
                     if (SelectCollectModel != null && !ConstValue.Instance.ImageQualityIsStart)
                     {
                         CollectStatusPro = CollectStatus.Pause;
                         var helper = dispatchs.FirstOrDefault(x => x.Item1 == SelectCollectModel)?.Item2;
                         helper?.SetCollectStatus(CollectStatus.Pause);
                         PauseVisibility = Visibility.Collapsed;
                         GoOnVisibility = Visibility.Visible;
                     }
                 }));
            }
        }

        private Visibility pauseVisibility = Visibility.Visible;

        public Visibility PauseVisibility
        {
            get { return pauseVisibility; }
            set
            {
                pauseVisibility = value;
                RaisePropertyChanged(nameof(PauseVisibility));
            }
        }

        private Visibility goOnVisibility = Visibility.Collapsed;

        public Visibility GoOnVisibility
        {
            get { return goOnVisibility; }
            set
            {
                goOnVisibility = value;
                RaisePropertyChanged(nameof(GoOnVisibility));
            }
        }

        protected RelayCommand goOn;
        /// <summary>
        /// 继续采集
        /// </summary>
        public virtual RelayCommand GoOn
        {
            get
            {
                return goOn ?? (goOn = new RelayCommand(() =>
                 {
                     // Mirror of Pause. When the selected row has no dispatcher in this run, only
                     // the buttons and the status change.
                     if (SelectCollectModel != null && !ConstValue.Instance.ImageQualityIsStart)
                     {
                         CollectStatusPro = CollectStatus.GoOn;
                         var helper = dispatchs.FirstOrDefault(x => x.Item1 == SelectCollectModel)?.Item2;
                         helper?.SetCollectStatus(CollectStatus.GoOn);
                         PauseVisibility = Visibility.Visible;
                         GoOnVisibility = Visibility.Collapsed;
                     }
                 }));
            }
        }

        /// <summary>
        /// Set once the first row of a run gets past the rate check, and cleared in the finally
        /// block of the run.
        /// </summary>
        protected bool isStart = false;
        private RelayCommand<Tuple<string, CollectModel>> _cellLinkLabelCallbackCommand;
        /// <summary>
        /// Current run state, which StartCollectFun polls between steps. StopCollect set by
        /// StopCollectFun makes the loop return at its next check.
        /// </summary>
        public Common.ImageQuality.Enum.CollectStatus CollectStatusPro = Common.ImageQuality.Enum.CollectStatus.StopCollect;
        /// <summary>
        /// 表格操作命令
        /// </summary>
        public RelayCommand<Tuple<string, CollectModel>> CellLinkLabelCallbackCommand
        {
            get
            {
                if (_cellLinkLabelCallbackCommand == null)
                {
                    _cellLinkLabelCallbackCommand = new RelayCommand<Tuple<string, CollectModel>>((item) =>
                    {
                        this.LinkLabelMessageSelector(item);
                    });
                }
                return _cellLinkLabelCallbackCommand;
            }
        }

        /// <summary>
        /// Dispatches the table actions by Item1 ("Import", "Export" or "delete") for the row in
        /// Item2; any other key does nothing.
        /// </summary>
        private void LinkLabelMessageSelector(Tuple<string, CollectModel> item)
        {
            switch (item.Item1)
            {
                case "Import":
                    try
                    {
                        // Collects the grayscale link of every stored result, using Invalid for
                        // entries without gray data, and sends the list with the import request.
                        // Entries whose key does not parse from its JSON text, or whose value is
                        // not an ImageEngineCollectInfo, are skipped.
                        List<Common.ImageQuality.Enum.ImageLink> imageLinks = new List<Common.ImageQuality.Enum.ImageLink>();
                        foreach (var ent in CommonConstValue.Instance.ReceiverCardInstance?.ChipListImageQuality ?? new Dictionary<object, object>())
                        {
                            CollectModelParent key = JsonHelper.FromJson<CollectModelParent>(ent.Key.ToString());
                            if (key != null && ent.Value is ImageEngineCollectInfo value)
                            {
                                if (value.FineGrayInfo == null)
                                {
                                    imageLinks.Add(ImageLink.Invalid);
                                }
                                else
                                {
                                    imageLinks.Add(value.FineGrayInfo.CollectLink);
                                }
                            }
                        }
                        // Each subscriber is invoked separately because a plain multicast call
                        // returns only the last result. The first result with a true flag is
                        // imported; with no host subscribed nothing is imported.
                        var results = ConstValue_ImageQuality.RetrurnResult?.GetInvocationList() ?? Array.Empty<Delegate>();
                        var result1 = new List<Tuple<bool, object>>();
                        foreach (var item1 in results)
                        {
                            result1.Add(((Func<Tuple<int, object, ImageEngineCollectInfo, List<ImageLink>>, Tuple<bool, object>>)item1)?.Invoke(new Tuple<int, object, ImageEngineCollectInfo, List<ImageLink>>(3, keyValues.FirstOrDefault(x => x.Item1 == item.Item2)?.Item2, null, imageLinks)));
                        }
                        //看一下字典里是否存在导入的模式频率
                        if (!result1.Exists(r => r.Item1))
                        {
                            var a = result1.FirstOrDefault(r =>
                            {
                                var fineGray = r.Item2 as Common.ImageQuality.CommonData.LEDFineGrayInfo;
                                return fineGray != null && fineGray.RGrayCoeffs.All(x => x == 0);
                            });
                        }
                        else
                        {
                            // The first subscriber result flagged true is stored for this row and
                            // replayed into the panel. Gamut, brightness and low-gray data are
                            // each pushed only when present.
                            var tempValue = result1.FirstOrDefault(r => r.Item1);
                            CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality[item.Item2] = tempValue.Item2;
                            if ((tempValue.Item2 as ImageEngineCollectInfo).ColorGamutInfo != null)
                                ((ImageQualityRight_VM)item.Item2.UserControl.DataContext).ReturnResurt(new Collection.ColorGamutCollect(), (Common.ImageQuality.CommonData.ImageEngineCollectInfo)tempValue.Item2, "导入");

                            if ((tempValue.Item2 as ImageEngineCollectInfo).LEDBrightInfo != null)
                                ((ImageQualityRight_VM)item.Item2.UserControl.DataContext).ReturnResurt(new Collection.BrightnessCollect(), ((ImageEngineCollectInfo)tempValue.Item2).LEDBrightInfo, "");

                            if ((tempValue.Item2 as ImageEngineCollectInfo).LowGrayMGInfo != null)
                                ((ImageQualityRight_VM)item.Item2.UserControl.DataContext).ReturnResurt(new Collection.MGCollect(), ((ImageEngineCollectInfo)tempValue.Item2).LowGrayMGInfo, "");

                            // After an import the row is marked complete, and its bit label is
                            // refreshed from the card's link.
                            item.Item2.IsComplete = true;
                            var a = ImageEngineHelper.GetCurrentImageLinkFromCard();
                            item.Item2.XbitValue = a > 0 ? $"{ImageQualityHelper.GetIntImageLinkBit((ImageLink)a)}bit" : string.Empty;
                            Splasher.Close();
                            ((ImageQualityRight_VM)item.Item2.UserControl.DataContext).InitHisCollect(false);

                            NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("导入成功", "Burn_ImportSuccess"), NovaMessageBoxImage.Information);
                            Messenger.Default.Send("ClearImageQualityData", "Notify.ClearImageQualityData");
                        }

                    }
                    catch (Exception)
                    {
                        // Any failure during import wipes the row: the host gets code 2 for its
                        // entry, the stored result becomes an empty object, the panel is cleared,
                        // and the row returns to the never-calibrated state.
                        ConstValue_ImageQuality.RetrurnResult?.Invoke(new Tuple<int, object, ImageEngineCollectInfo, List<ImageLink>>(2, keyValues.FirstOrDefault(x => x.Item1 == item.Item2)?.Item2, null,null));
                        CommonConstValue.Instance.ReceiverCardInstance?.ChipListImageQuality?[item.Item2] = new ImageEngineCollectInfo();
                        ((ImageQualityRight_VM)item.Item2.UserControl.DataContext).ClearParams();
                        item.Item2.IsComplete = null;
                        NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("画质文件错误,导入失败", "img_quiltyFileErrorImportFailed"), NovaMessageBoxImage.Information);
                    }
                    finally
                    {
                        // Runs after both success and failure: it closes the wait window and lets
                        // the panel recheck its bit limits.
                        Splasher.Close();
                        ((ImageQualityRight_VM)item.Item2.UserControl.DataContext).JudgeIs24BitData();
                    }
                    break;
                case "Export":
                    try
                    {
                        // Export writes a zip archive with the .vglcx extension. The suggested
                        // name joins mode, rate with two decimals and bit text: mode "M1", 59.94
                        // Hz and "10bit" give "M1_59.94Hz_10bit.vglcx". The bit text is read from
                        // SelectCollectModel.
                        string filePath = "";
                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        saveFileDialog.Filter = LangStrResource.ModeBase.GetLangStrEx("画质引擎文件", "img_ImageFile") + "(*.vglcx)|*.vglcx";
                        saveFileDialog.DefaultExt = ".vglcx";
                        var mode = item.Item2.ModeName ?? "";
                        var hz = item.Item2.CollectHz.ToString("F2") + "Hz";
                        var xbit = SelectCollectModel.XbitValue ?? "";
                        var fileName = mode + "_" + hz + "_" + xbit + ".vglcx";
                        saveFileDialog.FileName = fileName;
                        // Cancelling the dialog returns before the wait window is shown; the
                        // finally block still runs.
                        if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                            return;
                        filePath = saveFileDialog.FileName;

                        Splasher.Show(typeof(WaitWindow));
                        Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("开始导出", "img_StartExport");

                        // The stand-alone program keeps no list on the card: the row's data is its panel's.
                        if ((CommonConstValue.Instance.ReceiverCardInstance?.ChipListImageQuality?[item.Item2] ?? ((ImageQualityRight_VM)item.Item2.UserControl.DataContext).imageEngineCollectInfo) is ImageEngineCollectInfo infos)
                        {
                            // A false result from ImageLuminanceIllegal stops the export with a
                            // warning before anything is written.
                            if (infos == null || !ImageQualityValueHelper.ImageLuminanceIllegal(infos))
                            {
                                NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("画质引擎亮度或者色域的亮度存在非法值，请检查。", "ColorNumberLightErr"), NovaMessageBoxImage.Warning);
                                return;
                            }
                            // The panel's current custom gamut list is put into the config before
                            // packing, so it travels with the exported data.
                            if (infos.ImageQualityConfig == null) infos.ImageQualityConfig = new ImageQualityConfig();
                            infos.ImageQualityConfig.ColourGamut_ItemSource =
                                ((ImageQualityRight_VM)item.Item2.UserControl.DataContext).ColourGamut_ItemSource;
                            var linkFileInfo = new Dictionary<string, byte[]>();

                            // Gamut data is packed only when the LED gamut has a red point. It is
                            // written twice: the whole info as JSON in niccpath.nicc, and a tagged
                            // text list of every named gamut in colorgamut2.cfg.
                            if (infos.ColorGamutInfo != null && infos.ColorGamutInfo.LEDColorGamnut != null &&
                                infos.ColorGamutInfo.LEDColorGamnut.RedPoint != null)
                            {

                                string colorGamutPathStr = JsonHelper.ToJson(infos.ColorGamutInfo);

                                #region  创建选择参数配置文件
                                // Each non-null entry becomes a block named after the gamut,
                                // holding red, green, blue and white items whose luminance and x/y
                                // values are rounded to four places; 0.640049 is written as 0.64.
                                var colorGamutGroups = infos.ImageQualityConfig.ColourGamut_ItemSource;
                                StringBuilder colorGamutPath = new StringBuilder("<ColorGamutInfo>\r\n");
                                foreach (var colorGamutItem in colorGamutGroups)
                                {
                                    if (colorGamutItem.Value != null)
                                    {
                                        colorGamutPath.Append("<" + (colorGamutItem.Value as ColorGamut).Name + ">\r\n");
                                        colorGamutPath.Append("<RedItem>\r\n");
                                        colorGamutPath.Append($"<LedColor>RedLed</LedColor>\r\n");
                                        colorGamutPath.Append($"<LedLum>{Math.Round((colorGamutItem.Value as ColorGamut).RedPoint.Lum, 4)}</LedLum>\r\n");
                                        colorGamutPath.Append($"<LedCx>{Math.Round((colorGamutItem.Value as ColorGamut).RedPoint.X, 4)}</LedCx>\r\n");
                                        colorGamutPath.Append($"<LedCy>{Math.Round((colorGamutItem.Value as ColorGamut).RedPoint.Y, 4)}</LedCy>\r\n");
                                        colorGamutPath.Append("</RedItem>\r\n");

                                        colorGamutPath.Append("<GreenItem>\r\n");
                                        colorGamutPath.Append($"<LedColor>GreenLed</LedColor>\r\n");
                                        colorGamutPath.Append($"<LedLum>{Math.Round((colorGamutItem.Value as ColorGamut).GreenPoint.Lum, 4)}</LedLum>\r\n");
                                        colorGamutPath.Append($"<LedCx>{Math.Round((colorGamutItem.Value as ColorGamut).GreenPoint.X, 4)}</LedCx>\r\n");
                                        colorGamutPath.Append($"<LedCy>{Math.Round((colorGamutItem.Value as ColorGamut).GreenPoint.Y, 4)}</LedCy>\r\n");
                                        colorGamutPath.Append("</GreenItem>\r\n");

                                        colorGamutPath.Append("<BlueItem>\r\n");
                                        colorGamutPath.Append($"<LedColor>BlueLed</LedColor>\r\n");
                                        colorGamutPath.Append($"<LedLum>{Math.Round((colorGamutItem.Value as ColorGamut).BluePoint.Lum, 4)}</LedLum>\r\n");
                                        colorGamutPath.Append($"<LedCx>{Math.Round((colorGamutItem.Value as ColorGamut).BluePoint.X, 4)}</LedCx>\r\n");
                                        colorGamutPath.Append($"<LedCy>{Math.Round((colorGamutItem.Value as ColorGamut).BluePoint.Y, 4)}</LedCy>\r\n");
                                        colorGamutPath.Append("</BlueItem>\r\n");

                                        colorGamutPath.Append("<WhiteItem>\r\n");
                                        colorGamutPath.Append($"<LedColor>WhiteLed</LedColor>\r\n");
                                        colorGamutPath.Append($"<LedLum>{Math.Round((colorGamutItem.Value as ColorGamut).WhitePoint.Lum, 4)}</LedLum>\r\n");
                                        colorGamutPath.Append($"<LedCx>{Math.Round((colorGamutItem.Value as ColorGamut).WhitePoint.X, 4)}</LedCx>\r\n");
                                        colorGamutPath.Append($"<LedCy>{Math.Round((colorGamutItem.Value as ColorGamut).WhitePoint.Y, 4)}</LedCy>\r\n");
                                        colorGamutPath.Append("</WhiteItem>\r\n");
                                        colorGamutPath.Append("</" + (colorGamutItem.Value as ColorGamut).Name + ">\r\n");
                                    }
                                }
                                colorGamutPath.Append("</ColorGamutInfo>");

                                #endregion
                                linkFileInfo.Add("niccpath.nicc", System.Text.Encoding.UTF8.GetBytes(colorGamutPathStr));
                                linkFileInfo.Add("colorgamut2.cfg", System.Text.Encoding.UTF8.GetBytes(colorGamutPath.ToString()));
                            }

                            // Gray data is packed only when it has at least one magnitude.
                            if (infos.FineGrayInfo != null && infos.FineGrayInfo.Magnitudes != null && infos.FineGrayInfo.Magnitudes.Count() > 0)
                            {
                                string grayPathStr = JsonHelper.ToJson(infos.FineGrayInfo, true);
                                linkFileInfo.Add("graypath.gray", System.Text.Encoding.UTF8.GetBytes(grayPathStr));
                            }

                            if (infos.LowGrayMGInfo != null)
                            {
                                linkFileInfo.Add("LowGrayMGpath.LowGrayMG", System.Text.Encoding.UTF8.GetBytes(JsonHelper.ToJson(infos.LowGrayMGInfo)));
                            }

                            //优化导出和导入值
                            if (infos.ImageEngineOptimizationInfo == null)
                            {
                                // Missing optimization info is built from the config's bit and
                                // start-gray choices, so the exported file always carries an
                                // optimization entry.
                                infos.ImageEngineOptimizationInfo = new ImageEngineOptimization();
                                infos.ImageEngineOptimizationInfo.SelectBitWide =
                                    infos.ImageQualityConfig.SelectBitWide;
                                infos.ImageEngineOptimizationInfo.SelectBitDepth =
                                    infos.ImageQualityConfig.SelectBitDepth;
                                infos.ImageEngineOptimizationInfo.IsCheckStartGrayLevel =
                                    infos.ImageQualityConfig.IsCheckStartGrayLevel;
                                infos.ImageEngineOptimizationInfo.SelectGrayLevelR =
                                    infos.ImageQualityConfig.SelectGrayLevelR;
                                infos.ImageEngineOptimizationInfo.SelectGrayLevelG =
                                    infos.ImageQualityConfig.SelectGrayLevelG;
                                infos.ImageEngineOptimizationInfo.SelectGrayLevelB =
                                    infos.ImageQualityConfig.SelectGrayLevelB;
                            }

                            //对色座的软参存储
                            if (infos.ModelCommonParam != null)
                            {
                                linkFileInfo.Add("ModelCommonParampath.ModelCommonParam", System.Text.Encoding.UTF8.GetBytes(JsonHelper.ToJson(infos.ModelCommonParam)));
                            }
                            // The empty check comes after the gamut, gray, low-gray and parameter
                            // entries but before brightness, so brightness data alone still counts
                            // as nothing to export.
                            if (linkFileInfo.Count() == 0)
                            {
                                Splasher.Close();
                                NovaMessageBox.ShowError(LangStrResource.ModeBase.GetLangStrEx("导出错误，未做色域或灰度采集。", "img_ExportErrorNoGamautOrGray"));
                                return;
                            }

                            if (infos.LEDBrightInfo != null) linkFileInfo.Add("brightpath.bright", System.Text.Encoding.UTF8.GetBytes(JsonHelper.ToJson(infos.LEDBrightInfo)));

                            // The optimization entry is always added; all entries are then
                            // compressed into one archive and written to the chosen path.
                            linkFileInfo.Add("ImageEngineOptimizationInfopath.ImageEngineOptimizationInfo", System.Text.Encoding.UTF8.GetBytes(JsonHelper.ToJson(infos.ImageEngineOptimizationInfo)));
                            var linkFileZipInfo = ZipUtils.CompressionData(linkFileInfo);
                            FileHelper.WriteFileFromBytes(filePath, linkFileZipInfo);
                        }
                        // The finish message appears whenever the block above did not return
                        // early.
                        Splasher.Close();
                        NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("导出完成。", "exportexcel_finish"), NovaMessageBoxImage.Information);
                    }
                    catch (Exception e)
                    {
                        NovaMessageBox.ShowError(LangStrResource.ModeBase.GetLangStrEx("导出异常：", "img_ExportError") + e.Message);
                    }
                    finally
                    {
                        Splasher.Close();
                    }
                    break;
                // Clearing a row is refused when IsComplete is null, the never-calibrated state.
                // Otherwise the host gets code 2, the stored result is replaced with an empty one,
                // and the panel and bit label are reset before the clear broadcast is sent.
                case "delete":
                    if (!item.Item2.IsComplete.HasValue)
                    {
                        NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("未做过画质标定，无法清除", "img_noImagecantClear"), NovaMessageBoxImage.Information);
                        return;
                    }

                    ConstValue_ImageQuality.RetrurnResult?.Invoke(new Tuple<int, object, ImageEngineCollectInfo, List<ImageLink>>(2, keyValues.FirstOrDefault(x => x.Item1 == item.Item2)?.Item2, null, null));
                    CommonConstValue.Instance.ReceiverCardInstance?.ChipListImageQuality?[item.Item2] = new ImageEngineCollectInfo();
                    ((ImageQualityRight_VM)item.Item2.UserControl.DataContext).ClearParams();
                    item.Item2.IsComplete = null;
                    item.Item2.XbitValue = string.Empty;
                    ((ImageQualityRight_VM)item.Item2.UserControl.DataContext).JudgeIs24BitData();
                    Messenger.Default.Send("ClearImageQualityData", "Notify.ClearImageQualityData");
                    break;
            }

        }
        #endregion

        #region 全选反选

        public Action<ObservableCollection<CollectModel>> Action { get; set; }

        private ObservableCollection<CollectModel> collectModels;

        /// <summary>
        /// All rows in display order; after each frequency-list change its first item becomes the
        /// selection.
        /// </summary>
        public ObservableCollection<CollectModel> CollectModels
        {
            get
            {
                return collectModels;
            }
            set
            {
                collectModels = value;
                RaisePropertyChanged(nameof(CollectModels));
            }
        }

        private RelayCommand<object> _selectItemCommand;

        public RelayCommand<object> SelectItemsCommand
        {
            get
            {
                if (_selectItemCommand == null)
                {
                    _selectItemCommand = new RelayCommand<object>((flag) =>
                    {
                        this.OpCheckItems(flag);
                    });
                }
                return _selectItemCommand;
            }
        }

        /// <summary>
        /// Header check box handler: every row whose mode name equals the box's content takes the
        /// box's checked state, so ticking the header of mode M1 ticks all of M1's rates.
        /// </summary>
        private void OpCheckItems(object sender)
        {
            CheckBox cb = sender as CheckBox;
            foreach (var item in collectModels)
            {
                if (item.ModeName == (string)cb.Content)
                {
                    item.IsCheck = cb.IsChecked.Value;
                }
            }
            RaisePropertyChanged(nameof(OpCheckItems));
        }

        public Action<bool, string> ActionResult { get; set; }

        private RelayCommand<object> _isChecked;
        public RelayCommand<object> IsChecked
        {
            get
            {
                if (_isChecked == null)
                {
                    // Row check box command. It syncs the header for the row's mode, then passes
                    // the result and the mode name to ActionResult; a null parameter does nothing.
                    _isChecked = new RelayCommand<object>((flag) =>
                    {
                        if (flag != null)
                        {
                            CheckBox cb = flag as CheckBox;
                            var mode = ((CollectModel)cb.DataContext).ModeName;
                            var result = OpIsChecked(flag);
                            ActionResult?.Invoke(result, mode);
                        }
                    });
                }
                return _isChecked;
            }
        }

        /// <summary>
        /// 单选框操作，检查该模式下是否全选，进而切换同步表头全选
        /// </summary>
        /// <param name="sender"></param>
        private bool OpIsChecked(object sender)
        {
            var type = sender as CheckBox;
            if (type != null)
            {
                var all = true;
                //取同模式下
                var currentModeName = ((CollectModel)type.DataContext).ModeName;
                // The header is checked only when the mode has rows and all of them are checked.
                // With three rows and two ticked, the header is cleared.
                var checks = collectModels.Where(w => w.ModeName == currentModeName)?.ToList();
                foreach (var item in checks)
                {
                    if (!item.IsCheck)
                    {
                        all = false; break;
                    }

                }
                FrequencyCheckSynchrous(_uc, currentModeName, checks?.Count > 0 && all);
                // Returns true whenever the sender is a check box, whatever the check outcome was.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 采集频率表头反选同步
        /// </summary>
        /// <param name="modeName"></param>
        private void FrequencyCheckSynchrous(ImageQualityLeft uc, string modeName, bool checkAll)
        {
            // IsCheckAll follows the mode that was just changed, not all modes together.
            this.IsCheckAll = checkAll;
            // The stand-alone program's panel (no uc) has no group headers.
            var currentSelecte = uc?.GetVisualChilds<CheckBox>().Where(w => w.Name == "checks" && string.Intern(w.Content?.ToString()) == modeName).FirstOrDefault();
            if (currentSelecte != null)
                currentSelecte.IsChecked = checkAll;
        }

        private bool isCheckAll;

        public bool IsCheckAll
        {
            get { return isCheckAll; }
            set
            {
                isCheckAll = value;
                RaisePropertyChanged(nameof(IsCheckAll));
            }
        }
        #endregion

        CollectModel selectCollectModel;
        public CollectModel SelectCollectModel
        {
            get { return selectCollectModel; }
            set
            {
                // Changing the selection unmarks the old panel, syncs chip parameters for the new
                // row, then marks the new panel, gives it this model and has it recheck its 24-bit
                // limits. Setting the same row again still runs the full sequence.
                ImageQualityRight_VM vm = null;
                if (selectCollectModel != null && selectCollectModel.UserControl != null)
                {
                    vm = selectCollectModel.UserControl.DataContext as ImageQualityRight_VM;
                    if (vm != null) vm.IsSelect = false;
                }
                selectCollectModel = value;
                ICDataSync();
                if (selectCollectModel != null && selectCollectModel.UserControl != null)
                {
                    vm = selectCollectModel.UserControl.DataContext as ImageQualityRight_VM;
                    if (vm != null)
                    {
                        vm.ImageQualityLeft_VM = this;
                        vm.IsSelect = true;
                        //判断24bit最大值初始化
                        vm.JudgeIs24BitData(selectCollectModel);
                    }
                }

                RaisePropertyChanged(nameof(SelectCollectModel));
            }
        }


        /// <summary>
        /// Pushes the selected row into every chip object of the same mode. The chip's SelectIndex
        /// is moved to the frequency whose fixed value or range maximum equals the row rate,
        /// InitParam runs with first_Matching, and the saved index is put back. With defaults 60
        /// and 120 and a row at 120, InitParam runs with index 1. Errors are logged, not thrown.
        /// </summary>
        private void ICDataSync()
        {
            try
            {
                if (selectCollectModel == null || CommonConstValue.Instance.ReceiverCardInstance?.ChipList == null || !CommonConstValue.Instance.ReceiverCardInstance.ChipList.Any())
                    return;

                for (int i = 0; i < CommonConstValue.Instance.ReceiverCardInstance.ChipList.Count; i++)
                {
                    var conInterface = CommonConstValue.Instance.ReceiverCardInstance.ChipList[i];
                    if (!(conInterface is ChipCommon.Interfaces.IChipCommon setup))
                        continue;
                    if (setup.ModeName != selectCollectModel.ModeName)
                        continue;
                    int currentIndex = setup.SelectIndex;//临时存储下，防止被修改
                    for (int j = 0; j < setup.FrequencyDefaults.Count; j++)
                    {
                        if (selectCollectModel.CollectHz == setup.FrequencyDefaults[j].FixedValue
                            || selectCollectModel.CollectHz == setup.FrequencyDefaults[j].RangeValueMax)
                        {
                            setup.SelectIndex = j;
                            setup.InitParam(ChipCommon.Enums.TransferState.first_Matching);
                            break;
                        }
                    }
                    setup.SelectIndex = currentIndex;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "ImageQualityLeft_VM.ICDataSync",
                    Content = e.ToString(),
                    ErrLevel = ErrLevel.Error
                });
            }
        }

        private RelayCommand startCollect;
        /// <summary>
        /// 开始采集
        /// </summary>
        public RelayCommand StartCollect
        {
            get
            {
                return startCollect ?? (startCollect = new RelayCommand(
                    () =>
                    {
                        // One button both starts and stops. In the stopped state it runs the whole
                        // collection; otherwise it asks for confirmation and sets the stop state
                        // that the running loop polls.
                        if (CollectStatusPro == CollectStatus.StopCollect)
                        {
                            StartCollectFun();
                        }
                        else if (CollectStatusPro != CollectStatus.StopCollect)
                        {
                            bool resultstop = NovaMessageBox.ShowTwoLine(LangStrResource.ModeBase.GetResource("Lib_tips", "提示"), LangStrResource.ModeBase.GetResource("img_sureToStopProcess", "将会终止所有采集流程，是否终止？"),
                                "", LangStrResource.ModeBase.GetLangStrEx("确定", "Module_Ok_Str"), LangStrResource.ModeBase.GetLangStrEx("取消", "Module_cancel_Str"));
                            if (!resultstop)
                                return;
                            StopCollectFun();
                            if (!isStart)
                                return;
                        }

                    }));
            }
        }

        private string msg;

        public string Msg
        {
            get
            {
                return msg;
            }
            set
            {
                msg = value;
                RaisePropertyChanged(nameof(Msg));
            }
        }

        /// <summary>
        /// 频率，用于自动搜索匹配模式的灰度文件
        /// </summary>
        private List<Tuple<CollectModel, AddFrequencyModel>> keyValues = new List<Tuple<CollectModel, AddFrequencyModel>>();
        /// <summary>
        /// 是否已经采集过
        /// </summary>
        private bool collectEnd = false;
        /// <summary>
        /// 发送数据中的灰度曲线数据队列
        /// </summary>
        protected Queue<GrayLineDataModel> processDataModels = new Queue<GrayLineDataModel>();

        /// <summary>
        /// Sets the stop state and tells the selected row's dispatcher to stop. IsButtonEnabled is
        /// turned off here and turned back on by the finally block of StartCollectFun.
        /// </summary>
        public virtual void StopCollectFun()
        {
            IsButtonEnabled = false;
            if (SelectCollectModel != null)
            {
                CollectStatusPro = Common.ImageQuality.Enum.CollectStatus.StopCollect;
                var helper = dispatchs.FirstOrDefault(x => x.Item1 == SelectCollectModel)?.Item2;
                helper?.SetCollectStatus(Common.ImageQuality.Enum.CollectStatus.StopCollect);
            }
        }

        /// <summary>
        /// 按模式、帧频依次执行采集
        /// </summary>
        public virtual void StartCollectFun()
        {
            // The whole calibration runs synchronously on the caller. The card's selected chip
            // model index is saved here and restored in the finally block.
            int selectChipModelIndex = CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex;
            bool isAllow = true;
            bool isActionError = false;
            bool isSendData = false;
            DateTime startTime = DateTime.Now;
            bool hasStarted = false;
            // collectItems lists the rows that were attempted, and collectResults gets an entry
            // per row once its outcome is known; the final report compares the two.
            var collectResults = new Dictionary<CollectModel, bool>();
            var collectItems = new List<CollectModel>();
            try
            {
                LogHelper.WriteLog("画质引擎采集开始", "用户点击开始按钮，开始采集...", ErrLevel.Info);
                var items = CollectModels.Where(x => x.IsCheck);
                // Checks run in order, and each one returns with a message: a selected device,
                // then a connected light gun if any checked row is in auto or advanced mode, then
                // at least one checked row, then bit-width compatibility.
                if (SelectedEquipmentManager.Instance.SelectedEquipmentList == null || SelectedEquipmentManager.Instance.SelectedEquipmentList.Count == 0)
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请先选择设备。", "img_PlsSelectDeviceFirst"), NovaMessageBoxImage.Information);
                    return;
                }
                if (items.Any(x => (x.UserControl.DataContext as ImageQualityRight_VM).IsAutoSelect || (x.UserControl.DataContext as ImageQualityRight_VM).IsAdvanceSelect))
                {
                    if (LightGunCommon.Instance.LightGunCommand == null || !((ILingtGunable)LightGunCommon.Instance.LightGunCommand).IsConnected)
                    {
                        NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请先连接光枪。", "img_PlsSelectGunFirst"), NovaMessageBoxImage.Information);
                        return;
                    }
                }
                if (items.Count() == 0)
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请至少勾选一个帧频", "img_unlessSelectOne"), NovaMessageBoxImage.Information);
                    return;
                }
                // CheckImageLink may clear all stored data after asking, and it gives back the
                // link value to use for this run.
                if (!CheckImageLink(items, null, out int selectedLink))
                    return;

                // The four-option prompt is shown on every start. Results 0 and 1 stop here.
                // Result 2 unticks, on finished rows, each item that already has data, so only
                // missing items run. Result 3 keeps the ticks and resets the items' date labels to
                // "---" so that everything reruns.
                int selectResult = NovaMessageBox.ShowAndViewSelect(LangStrResource.ModeBase.GetLangStrEx("提示", "Lib_tips"),
                    LangStrResource.ModeBase.GetLangStrEx("检测到选择帧频已存在标定结果，请选择操作：", "img_havetFinish"),
                    LangStrResource.ModeBase.GetLangStrEx("确定", "Module_Ok_Str"),
                    LangStrResource.ModeBase.GetLangStrEx("取消", "Module_cancel_Str"),
                    LangStrResource.ModeBase.GetLangStrEx("仅对未采集场频指标标定", "img_noCollect"),
                    LangStrResource.ModeBase.GetLangStrEx("对所有场频指标重新标定", "img_AllCollect"));
                if (selectResult == 0 || selectResult == 1)
                    return;
                //仅对未采集的指标标定
                if (selectResult == 2)
                {
                    foreach (var model in items.Where(x => x.IsComplete == true))
                    {
                        var info = CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality[model] as ImageEngineCollectInfo;
                        var right = model.UserControl.DataContext as ImageQualityRight_VM;
                        // An item counts as already done when the gamut has a blue point, when the
                        // brightness before correction is non-zero, or when gray data exists.
                        if (info.ColorGamutInfo.LEDColorGamnut != null && info.ColorGamutInfo.LEDColorGamnut.BluePoint != null && right.IsColourGamutSelect)
                            right.IsColourGamutSelect = false;
                        if (info.LEDBrightInfo != null && info.LEDBrightInfo.BeforeCorrectBrightness != 0d && right.IsBrightnessSelect)
                            right.IsBrightnessSelect = false;
                        if (info.FineGrayInfo != null && right.IsGrayLevelSelect)
                            right.IsGrayLevelSelect = false;
                    }
                }
                //所有指标重新标定
                if (selectResult == 3)
                {
                    foreach (var model in items.Where(x => x.IsComplete == true))
                    {
                        var info = CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality[model] as ImageEngineCollectInfo;
                        var right = model.UserControl.DataContext as ImageQualityRight_VM;
                        if (info.ColorGamutInfo.LEDColorGamnut != null && info.ColorGamutInfo.LEDColorGamnut.BluePoint != null && right.IsColourGamutSelect)
                            right.ColorGamutAddDate = "---";
                        if (info.LEDBrightInfo != null && info.LEDBrightInfo.BeforeCorrectBrightness != 0d && right.IsBrightnessSelect)
                            right.IsBrightTime = "---";
                        if (info.FineGrayInfo != null && right.IsGrayLevelSelect)
                        {
                            right.GrayAddDate = "---";
                            right.IsColorTempreture2 = false;
                        }
                    }
                }
                // Card program capability checks: gamut needs ColorControl2, visible gray or
                // brightness items need FineGrayScale3, and colour temperature is refused when the
                // multi-mode high-bit gamma flag is set.
                if (!ConstFunctionList.Instance.ColorControl2 && items.Any(x => ((ImageQualityRight_VM)x.UserControl.DataContext).IsColourGamutSelect))
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("该接收卡程序不支持色彩管理，请勿勾选【色域】，请在【自定义】中勾选合适的指标。", "img_noselectColor"), NovaMessageBoxImage.Information);
                    return;
                }
                if (!ConstFunctionList.Instance.FineGrayScale3 &&
                    (items.Any(x => ((ImageQualityRight_VM)x.UserControl.DataContext).IsGrayLevelSelect && ((ImageQualityRight_VM)x.UserControl.DataContext).GrayLevelVisibility)
                    || items.Any(x => ((ImageQualityRight_VM)x.UserControl.DataContext).IsBrightnessSelect && ((ImageQualityRight_VM)x.UserControl.DataContext).BrightVisibility)))
                {
                    LogHelper.WriteLog(new MsgInfo { Content = JsonConvert.SerializeObject(items) ?? "" });
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("该接收卡程序不支持精细灰度，请勿勾选【灰度】【亮度】，请在【自定义】中勾选合适的指标。", "img_noselectGray"), NovaMessageBoxImage.Information);
                    return;
                }
                if (ConstFunctionList.Instance.IsMultiModeHighBitGamma && items.Any(x => ((ImageQualityRight_VM)x.UserControl.DataContext).IsColorTemperatureSelect))
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请勿勾选【色温】，该接收卡程序不支持", "img_noSelectColorTempreture"), NovaMessageBoxImage.Information);
                    return;
                }
                // Every checked row must have at least one active item. Gray and brightness count
                // only when ticked and visible, low-gray counts only when visible and ticked, and
                // gamut counts whenever it is ticked.
                foreach (var model in items)
                {
                    var right = model.UserControl.DataContext as ImageQualityRight_VM;
                    bool noneSelected = !(right.IsGrayLevelSelect && right.GrayLevelVisibility)
                        && !(right.IsBrightnessSelect && right.BrightVisibility)
                        && !right.IsColourGamutSelect
                        && (right.IsLowGrayMGVisibility != Visibility.Visible || !right.IsLowGrayMGSelect);
                    if (noneSelected)
                    {
                        NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请至少勾选一个采集指标", "selctAny"), NovaMessageBoxImage.Information);
                        return;
                    }
                }

                // From here the run is committed. The button becomes Stop, the status becomes
                // StartCollect, ReSet drops the previous run's dispatchers and progress, and
                // ImageQualityIsStart turns false so that Pause and GoOn work.
                Btn_StartText = LangStrResource.ModeBase.GetLangStrEx("终止", "img_Stop2");
                CollectStatusPro = CollectStatus.StartCollect;
                IsButtonEnabled = true;
                ReSet();
                ConstValue.Instance.ImageQualityIsStart = false;
                // The chosen link is set here, before the tasks are created, and again before each
                // row's CollectHz call.
                ConstFunctionList.Instance.SelectBitLink = selectedLink;

                //创建各帧频的采集任务
                foreach (var item in items)
                {
                    // One DispatchHelper is made per checked row, fed with the colour temperature
                    // speed-up flag. Advanced mode adds each ticked item; auto adds brightness and
                    // gray when visible, gamut always, and colour temperature when gray is
                    // visible; manual adds only a ticked gamut, with its default gamut.
                    var dispatchHelper = new DispatchHelper(GetSpeedUpList(item));
                    dispatchs.Add(new Tuple<CollectModel, DispatchHelper>(item, dispatchHelper));
                    imageQualityRight_VM = item.UserControl.DataContext as ImageQualityRight_VM;
                    if (imageQualityRight_VM.IsAdvanceSelect)
                    {
                        if (imageQualityRight_VM.IsColourGamutSelect)
                            dispatchHelper.CreateCollect(CollectTypeEnum.ColorGamut);
                        if (imageQualityRight_VM.IsBrightnessSelect && imageQualityRight_VM.BrightVisibility)
                            dispatchHelper.CreateCollect(CollectTypeEnum.Brightness);
                        if (imageQualityRight_VM.IsGrayLevelSelect && imageQualityRight_VM.GrayLevelVisibility)
                        {
                            // Any row with fine gray marks the run, so that a fully successful run
                            // is followed by the scan board send broadcast.
                            isSendData = true;
                            dispatchHelper.CreateCollect(CollectTypeEnum.FineGray);
                        }
                        if (imageQualityRight_VM.IsColorTemperatureSelect && imageQualityRight_VM.GrayLevelVisibility)
                            dispatchHelper.CreateCollect(CollectTypeEnum.ColorTemperature);
                        if (imageQualityRight_VM.IsColorTemperatureOverwriteSelect && imageQualityRight_VM.GrayLevelVisibility)
                            dispatchHelper.CreateCollect(CollectTypeEnum.ColorTemperatureOverwrite, imageQualityRight_VM.X, imageQualityRight_VM.Y);
                        if (imageQualityRight_VM.IsLowGrayMGSelect)
                            dispatchHelper.CreateCollect(CollectTypeEnum.LowGrayMG);
                    }
                    if (imageQualityRight_VM.IsAutoSelect)
                    {
                        if (imageQualityRight_VM.BrightVisibility)
                            dispatchHelper.CreateCollect(CollectTypeEnum.Brightness);
                        if (imageQualityRight_VM.GrayLevelVisibility)
                        {
                            isSendData = true;
                            dispatchHelper.CreateCollect(CollectTypeEnum.FineGray);
                        }
                        dispatchHelper.CreateCollect(CollectTypeEnum.ColorGamut);
                        if (imageQualityRight_VM.GrayLevelVisibility)
                            dispatchHelper.CreateCollect(CollectTypeEnum.ColorTemperature);
                        if (imageQualityRight_VM.IsLowGrayMGSelect)
                            dispatchHelper.CreateCollect(CollectTypeEnum.LowGrayMG);
                    }
                    if (imageQualityRight_VM.IsManualSelect)
                    {
                        try
                        {
                            if (imageQualityRight_VM.IsColourGamutSelect)
                                dispatchHelper.CreateCollect(CollectTypeEnum.ColorGamut, imageQualityRight_VM.O_DefaultColorGamut);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog(new MsgInfo { Content = "手动模式上传系数失败，" + ex.Message, FileNamePath = PathEnum.Error });
                        }
                    }
                    // The progress callback updates the UI only when it is called from a worker
                    // thread, and it marshals the update to the dispatcher. The row bar shows
                    // tempPro plus the current value, and the total shows itemProgress plus it.
                    // When fewer than 20 remain, the maximum grows by 50: max 400 at value 385
                    // becomes 450, and the text shows 00:01:05 left.
                    var initResult = dispatchHelper.InitCollect(value =>
                    {
                        if (Application.Current != null && Application.Current.Dispatcher?.CheckAccess() == false)
                        {
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                if (value.ProcessValue != -1)
                                {
                                    item.ValueProgress = tempPro + value.ProcessValue;
                                    ValueProgressTotal = itemProgress + value.ProcessValue;
                                    if (MaxProgressValueTotal - ValueProgressTotal < 20f)
                                        MaxProgressValueTotal = MaxProgressValueTotal + 50f;
                                    ProgessText = QualityLeft + sec_to_hms((long)(MaxProgressValueTotal - ValueProgressTotal));
                                }
                                // Gray curve points are drawn on the chart of the currently
                                // selected row.
                                if (value.Value is GrayLineDataModel grayLine && SelectCollectModel?.UserControl != null)
                                {
                                    SelectCollectModel.UserControl.SetChat(grayLine);
                                }
                                if (!string.IsNullOrEmpty(value.ProcessMsg))
                                {
                                    try
                                    {
                                        Msg = value.ProcessMsg;
                                    }
                                    catch (Exception ex)
                                    {
                                        LogHelper.WriteLog("ImageQualityLeft_VM.StartCollectFun", ex);
                                    }
                                }
                            });
                        }
                    }, item.CollectHz);
                    // The init result lists each item with a success flag and an estimate that the
                    // progress treats as seconds. Colour temperature is left out of the total:
                    // brightness 60, fine gray 300 and colour temperature 120 give 360.
                    initResults.Add(new Tuple<CollectModel, List<Tuple<CollectTypeEnum, bool, int>>>(item, initResult));
                    var totalTime = initResult.Where(x => x.Item1 != CollectTypeEnum.ColorTemperature).Sum(x => x.Item3);
                    item.MaxProgressValue = totalTime;
                    MaxProgressValueTotal = MaxProgressValueTotal + totalTime;
                }
                // Before the first row runs, the text shows the full estimate without the
                // remaining-time prefix.
                ProgessText = sec_to_hms((long)MaxProgressValueTotal);
                // The data sync broadcast is sent, then the timer restarts, so setup time is not
                // counted in the reported duration.
                Messenger.Default.Send("", "Notify.DataSync");
                startTime = DateTime.Now;

                //按模式分组依次采集
                var modeGroups = items.GroupBy(x => x.ModeName).ToDictionary(x => x.Key, y => y.ToList());
                foreach (var dicItem in modeGroups)
                {
                    // Between steps the loop stops on a disconnected light gun or on a user stop.
                    // Both set isActionError, so the final report shows an error.
                    var lightGun = LightGunCommon.Instance.LightGunCommand as ILingtGunable;
                    if (lightGun != null && !lightGun.IsConnected)
                    {
                        Msg = LangStrResource.ModeBase.GetLangStrEx("光枪读取失败，请检查光枪连接。", "disPaly_readlightgunfial");
                        isActionError = true;
                        return;
                    }
                    if (CollectStatusPro == CollectStatus.StopCollect)
                    {
                        Msg = LangStrResource.ModeBase.GetLangStrEx("用户停止", "img_userstoped");
                        isActionError = true;
                        return;
                    }
                    Splasher.Show(typeof(WaitWindow));
                    Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("下发模式:", "img_SendMode") + dicItem.Key.ToString() + LangStrResource.ModeBase.GetLangStrEx("数据", "img_Data");
                    // A failed mode switch marks every row of that mode as failed, on the UI
                    // thread when one exists, then moves on to the next mode after a short delay.
                    if (SetModeData?.Invoke(dicItem.Key) != true)
                    {
                        Msg = LangStrResource.ModeBase.GetLangStrEx("切换多模式失败。", "img_SwitchModeFailed");
                        isActionError = true;
                        if (Application.Current?.Dispatcher != null)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                foreach (var model in dicItem.Value)
                                {
                                    model.IsComplete = false;
                                    if (!collectItems.Contains(model))
                                        collectItems.Add(model);
                                    collectResults[model] = false;
                                    LogHelper.WriteLog("画质引擎模式切换失败标记", string.Format("模式：{0}，帧频：{1}，标记为失败", dicItem.Key, model.CollectHz), ErrLevel.Warning);
                                }
                            });
                        }
                        else
                        {
                            foreach (var model in dicItem.Value)
                            {
                                model.IsComplete = false;
                                if (!collectItems.Contains(model))
                                    collectItems.Add(model);
                                collectResults[model] = false;
                            }
                        }
                        ThreadUtils.Delay(50, 20);
                        continue;
                    }

                    foreach (var item in dicItem.Value)
                    {
                        var gun = LightGunCommon.Instance.LightGunCommand as ILingtGunable;
                        if (gun != null && !gun.IsConnected)
                        {
                            Msg = LangStrResource.ModeBase.GetLangStrEx("光枪读取失败，请检查光枪连接。", "disPaly_readlightgunfial");
                            isActionError = true;
                            return;
                        }
                        if (CollectStatusPro == CollectStatus.StopCollect)
                        {
                            Msg = LangStrResource.ModeBase.GetLangStrEx("用户停止", "img_userstoped");
                            isActionError = true;
                            return;
                        }
                        Splasher.Show(typeof(WaitWindow));
                        Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("切换设备帧率", "img_SwitchDeviceFerq");
                        // The row is selected before its rate is switched, which makes its panel
                        // the target for chip sync and charts.
                        SelectCollectModel = item;
                        if (SetHz?.Invoke(item.CollectHz) != true)
                        {
                            Msg = LangStrResource.ModeBase.GetLangStrEx("切换帧频失败", "img_SwitchFreqFailed");
                            isActionError = true;
                            if (Application.Current?.Dispatcher != null)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    item.IsComplete = false;
                                    if (!collectItems.Contains(item))
                                        collectItems.Add(item);
                                    collectResults[item] = false;
                                    LogHelper.WriteLog("画质引擎帧频切换失败标记", string.Format("模式：{0}，帧频：{1}，标记为失败", dicItem.Key, item.CollectHz), ErrLevel.Warning);
                                });
                            }
                            else
                            {
                                item.IsComplete = false;
                                if (!collectItems.Contains(item))
                                    collectItems.Add(item);
                                collectResults[item] = false;
                            }
                            ThreadUtils.Delay(50, 20);
                            continue;
                        }

                        // Waits the configured settle time after a rate change, then checks again
                        // whether the user stopped.
                        ThreadUtils.Delay(ImageQualityConstConfigValue.Instance.SwitchFrameThreadTime, 20);
                        if (CollectStatusPro == CollectStatus.StopCollect)
                        {
                            Msg = LangStrResource.ModeBase.GetLangStrEx("用户停止", "img_userstoped");
                            isActionError = true;
                            return;
                        }
                        Splasher.Close();
                        // The chart is reset with an empty default point before the collection
                        // starts.
                        SelectCollectModel?.UserControl?.SetChat(new GrayLineDataModel { ColorType = default(LEDColorType) });
                        tempPro = 0f;
                        // CollectHz has to return true for the row to run, unless the row is in
                        // manual mode. Any other result ends the whole run as a light gun failure.
                        bool? hzResult = CollectHz?.Invoke(SelectCollectModel.CollectHz);
                        ConstFunctionList.Instance.SelectBitLink = selectedLink;
                        if (hzResult == true || ((ImageQualityRight_VM)item.UserControl.DataContext).IsManualSelect)
                        {
                            if (CollectStatusPro == CollectStatus.StopCollect)
                            {
                                Msg = LangStrResource.ModeBase.GetLangStrEx("用户停止", "img_userstoped");
                                isActionError = true;
                                return;
                            }
                            if (!isStart)
                                isStart = true;
                            SelectCollectModel = item;
                            tempPro = 0f;
                            // The shared gray-curve queue is cleared under its lock before the row
                            // starts.
                            lock (processDataModels)
                            {
                                processDataModels.Clear();
                            }
                            // The row's stored result object is filled in place by the callbacks
                            // below.
                            var imageEngineCollectInfo = CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality[item] as ImageEngineCollectInfo;
                            var rightVM = SelectCollectModel.UserControl.DataContext as ImageQualityRight_VM;
                            var dispatchHelper = dispatchs.FirstOrDefault(x => x.Item1 == item)?.Item2;
                            var initResult = initResults.FirstOrDefault(x => x.Item1 == item)?.Item2;
                            // When fine gray is in the plan, the panel switches to its second tab;
                            // it switches back to the first once the gray data arrives.
                            if (initResult.Any(x => x.Item1 == CollectTypeEnum.FineGray))
                                SelectCollectModel.UserControl.SetTabItemIndex(1);
                            // The row runs only when every item initialised successfully.
                            // Otherwise it is skipped without being added to collectItems, so it
                            // does not count in the final check.
                            if (!initResult.Any(x => !x.Item2))
                            {
                                if (!collectItems.Contains(item))
                                    collectItems.Add(item);

                                //单项采集结果回调
                                Action<ICollectable, object, string> resultAction = (collectable, data, text) =>
                                {
                                    try
                                    {
                                        if (Application.Current.Dispatcher?.CheckAccess() == false)
                                        {
                                            if (collectable.CollectTypeEnum == CollectTypeEnum.Brightness)
                                            {
                                                imageEngineCollectInfo.LEDBrightInfo = (LEDBrightInfo)data;
                                                rightVM.IsBrightTime = imageEngineCollectInfo.LEDBrightInfo.BeforeCorrectBrightness.ToString() + " nits\r\n" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                            }
                                            else if (collectable.CollectTypeEnum == CollectTypeEnum.ColorGamut)
                                            {
                                                imageEngineCollectInfo.ColorGamutInfo = (LEDColorGamutInfo)data;
                                                var temperature = ColorManagerCoefConvert.GetTemperatureFromXY(imageEngineCollectInfo.ColorGamutInfo.TargetColorGamnut.WhitePoint.X, imageEngineCollectInfo.ColorGamutInfo.TargetColorGamnut.WhitePoint.Y);
                                                if (temperature != null && temperature.Item1 >= 0d)
                                                    rightVM.ColorTemptureValue = (int)temperature.Item2;
                                                rightVM.ColorGamutAddDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                            }
                                            else if (collectable.CollectTypeEnum == CollectTypeEnum.FineGray)
                                            {
                                                imageEngineCollectInfo.FineGrayInfo = (LEDFineGrayInfo)data;
                                                // Extended gray bits: for a link above 1, the
                                                // highest GammaBitMax is capped at 18 before the
                                                // collected depth is subtracted, so max 20 with
                                                // depth 12 gives 6, and max 16 with depth 12 gives
                                                // 4. For link 1 the value is 18 minus the depth.
                                                if (imageEngineCollectInfo.FineGrayInfo != null && (int)imageEngineCollectInfo.FineGrayInfo.CollectLink > 1 && imageEngineCollectInfo.FineGrayInfo.GammaBitMax.Max() > 0)
                                                {
                                                    int maxBit = imageEngineCollectInfo.FineGrayInfo.GammaBitMax.Max();
                                                    imageEngineCollectInfo.GrayExtendBit = maxBit > 18
                                                        ? 18 - imageEngineCollectInfo.FineGrayInfo.CollectGrayDepth
                                                        : imageEngineCollectInfo.FineGrayInfo.GammaBitMax.Max() - imageEngineCollectInfo.FineGrayInfo.CollectGrayDepth;
                                                }
                                                else if (imageEngineCollectInfo.FineGrayInfo != null && (int)imageEngineCollectInfo.FineGrayInfo.CollectLink == 1)
                                                {
                                                    imageEngineCollectInfo.GrayExtendBit = 18 - imageEngineCollectInfo.FineGrayInfo.CollectGrayDepth;
                                                }
                                                SelectCollectModel.UserControl.SetTabItemIndex(0);
                                                rightVM.GrayAddDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                                if (rightVM.IsColorTemperatureSelect)
                                                    rightVM.IsColorTempreture2 = true;
                                            }
                                            else if (collectable.CollectTypeEnum == CollectTypeEnum.LowGrayMG)
                                            {
                                                imageEngineCollectInfo.LowGrayMGInfo = (LowGrayMGInfo)data;
                                            }
                                            tempPro = tempPro + initResult.FirstOrDefault(x => x.Item1 == collectable.CollectTypeEnum).Item3;
                                            itemProgress = ValueProgressTotal;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        NovaMessageBox.ShowError("Error: 0x0000003 " + ex.Message);
                                    }
                                };
                                // The panel's ReturnResurt is chained after this callback, so the
                                // panel also receives each item.
                                resultAction += rightVM.ReturnResurt;
                                hasStarted = true;

                                //采集结束回调
                                dispatchHelper.StartCollect(resultAction, isSuccess =>
                                {
                                    try
                                    {
                                        LogHelper.WriteLog("画质引擎采集结束更新状态", string.Format("结果值：{0}，", isSuccess), ErrLevel.Info);
                                        SelectCollectModel.IsComplete = false;
                                        item.UserControl.IsEnabled = true;
                                        if (imageEngineCollectInfo.FineGrayInfo != null && (int)imageEngineCollectInfo.FineGrayInfo.CollectLink > 0)
                                        {
                                            SelectCollectModel.XbitValue = $"{ImageQualityHelper.GetIntImageLinkBit(imageEngineCollectInfo.FineGrayInfo.CollectLink)}bit";
                                        }
                                        bool itemResult = false;
                                        // On success, any item missing from the fresh result is
                                        // taken from what the card already holds for the row, so a
                                        // partial rerun keeps the earlier data.
                                        if (isSuccess && CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.TryGetValue(item, out object stored) && stored is ImageEngineCollectInfo savedInfo)
                                        {
                                            itemResult = true;
                                            if (imageEngineCollectInfo.LEDBrightInfo == null)
                                                imageEngineCollectInfo.LEDBrightInfo = savedInfo.LEDBrightInfo;
                                            if (imageEngineCollectInfo.ColorGamutInfo?.LEDColorGamnut == null)
                                                imageEngineCollectInfo.ColorGamutInfo = savedInfo.ColorGamutInfo;
                                            if (imageEngineCollectInfo.FineGrayInfo?.BGrayCoeffs == null)
                                                imageEngineCollectInfo.FineGrayInfo = savedInfo.FineGrayInfo;
                                            if (imageEngineCollectInfo.LowGrayMGInfo == null)
                                                imageEngineCollectInfo.LowGrayMGInfo = savedInfo.LowGrayMGInfo;
                                            CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality[item] = imageEngineCollectInfo;

                                            if (imageEngineCollectInfo.FineGrayInfo != null && imageEngineCollectInfo.FineGrayInfo.BGrayCoeffs != null && imageEngineCollectInfo.FineGrayInfo.BGrayCoeffs.Count() > 0
                                                && imageEngineCollectInfo.ColorGamutInfo != null && imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut != null && imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.RedPoint != null)
                                            {
                                                LogHelper.WriteLog("画质引擎采集结束更新状态", "精细灰度和色彩管理都不为空", ErrLevel.Info);
                                                SelectCollectModel.IsComplete = true;
                                            }
                                            else
                                            {
                                                if ((imageEngineCollectInfo.FineGrayInfo == null || imageEngineCollectInfo.FineGrayInfo.BGrayCoeffs == null || imageEngineCollectInfo.FineGrayInfo.BGrayCoeffs.Count() == 0)
                                                    && !ConstFunctionList.Instance.FineGrayScale3)
                                                {
                                                    LogHelper.WriteLog("画质引擎采集结束更新状态", "精细灰度为空--不支持精细灰度", ErrLevel.Info);
                                                    SelectCollectModel.IsComplete = true;
                                                    if (imageEngineCollectInfo.FineGrayInfo == null)
                                                        imageEngineCollectInfo.FineGrayInfo = new LEDFineGrayInfo();
                                                }
                                                if ((imageEngineCollectInfo.ColorGamutInfo == null || imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut == null || imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.RedPoint == null)
                                                    && !ConstFunctionList.Instance.ColorControl2)
                                                {
                                                    LogHelper.WriteLog("画质引擎采集结束更新状态", "色彩管理为空--不支持色彩管理", ErrLevel.Info);
                                                    SelectCollectModel.IsComplete = true;
                                                    if (imageEngineCollectInfo.ColorGamutInfo == null)
                                                        imageEngineCollectInfo.ColorGamutInfo = new LEDColorGamutInfo();
                                                    if (imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut == null)
                                                    {
                                                        imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut = new ColorGamut();
                                                        imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.RedPoint = new OneColorPoint { X = 0d, Y = 0d, Lum = 0d };
                                                        imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.GreenPoint = new OneColorPoint { X = 0d, Y = 0d, Lum = 0d };
                                                        imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.BluePoint = new OneColorPoint { X = 0d, Y = 0d, Lum = 0d };
                                                        imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.WhitePoint = new OneColorPoint { X = 0d, Y = 0d, Lum = 0d };
                                                    }
                                                }
                                            }
                                            // The host receives code 1 with the row's frequency
                                            // entry and the merged result.
                                            ConstValue_ImageQuality.RetrurnResult.Invoke(new Tuple<int, object, ImageEngineCollectInfo, List<ImageLink>>(1, keyValues.FirstOrDefault(x => x.Item1 == item).Item2, imageEngineCollectInfo, null));
                                        }
                                        else
                                        {
                                            itemResult = isSuccess;
                                        }
                                        // A result is recorded for success and for failure alike;
                                        // an exception in the callback records false.
                                        collectResults[item] = itemResult;
                                        LogHelper.WriteLog("画质引擎采集结果记录", string.Format("帧频：{0}，结果：{1}，已记录帧频数：{2}/{3}", item.CollectHz, itemResult, collectResults.Count, collectItems.Count), ErrLevel.Info);
                                    }
                                    catch (Exception ex)
                                    {
                                        LogHelper.WriteLog("画质引擎采集回调异常", string.Format("帧频：{0}，异常：{1}", item.CollectHz, ex.Message), ErrLevel.Error);
                                        collectResults[item] = false;
                                    }
                                    // The progress totals are reset after each row completes.
                                    ProgessText = "00:00:00";
                                    MaxProgressValueTotal = 0f;
                                    ValueProgressTotal = 0f;
                                    itemProgress = 0f;
                                }, rightVM.IsAutoSelect || rightVM.IsAdvanceSelect);
                            }
                        }
                        else
                        {
                            // A failed rate check here stops the whole run, not just this row.
                            Msg = LangStrResource.ModeBase.GetLangStrEx("切换光枪失败", "img_SwitchGunFailed");
                            CollectStatusPro = CollectStatus.StopCollect;
                            isActionError = true;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo { Content = ex.Message + ex.StackTrace });
            }
            finally
            {
                // Always runs, even after an early return. It calls ResetModeConfig, restores
                // buttons, progress and status, waits, closes the wait window, re-enables the
                // buttons, sets ImageQualityIsStart back to true, and restores the selected chip
                // model.
                ResetModeConfig();
                Btn_StartText = LangStrResource.ModeBase.GetLangStrEx("开始", "img_Start");
                ProgessText = "00:00:00";
                MaxProgressValueTotal = 0f;
                ValueProgressTotal = 0f;
                itemProgress = 0f;
                CollectStatusPro = CollectStatus.StopCollect;
                PauseVisibility = Visibility.Visible;
                GoOnVisibility = Visibility.Collapsed;
                ThreadUtils.Delay(1000, 20);
                Splasher.Close();
                isStart = false;
                IsButtonEnabled = true;
                ConstValue.Instance.ImageQualityIsStart = true;
                CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex = selectChipModelIndex;
                // The chip object is reselected only when the saved index lies within the chip
                // list.
                if (selectChipModelIndex < CommonConstValue.Instance.ReceiverCardInstance.ChipList?.Count)
                {
                    ChipCommon.ConstValue.NowSelectChipCommon = (ChipCommon.Interfaces.IChipCommon)CommonConstValue.Instance.ReceiverCardInstance.ChipList[selectChipModelIndex];
                }
                // A report appears only if some row actually started. It needs a result for every
                // attempted row; if one is missing, only a warning is logged. Success needs every
                // row true and no stop or switch error along the way.
                if (hasStarted)
                {
                    bool allRecorded = collectItems.Count > 0 && collectItems.All(x => collectResults.ContainsKey(x));
                    if (!allRecorded)
                    {
                        var missing = collectItems.Where(x => !collectResults.ContainsKey(x)).ToList();
                        LogHelper.WriteLog("画质引擎采集完成检查", string.Format("未完成的帧频数：{0}，已记录：{1}/{2}，缺失帧频：{3}",
                            missing.Count, collectResults.Count, collectItems.Count, string.Join(",", missing.Select(x => x.CollectHz.ToString()))), ErrLevel.Warning);
                    }
                    TimeSpan span = DateTime.Now - startTime;
                    if (allRecorded)
                    {
                        bool finalResult = collectItems.All(x => collectResults[x]);
                        LogHelper.WriteLog("画质引擎采集完成", string.Format("所有帧频采集完成，最终结果：{0}，用时：{1:D2}：{2:D2}：{3:D2}", finalResult ? "成功" : "失败", span.Hours, span.Minutes, span.Seconds), ErrLevel.Info);
                        if (imageQualityRight_VM != null)
                        {
                            // After a full record, the colour index is reset to 0 and pushed to
                            // every panel with collectEnd true, a flag that is set only for this
                            // call.
                            ON_OFF_State.Instance.ColorIndex = 0;
                            collectEnd = true;
                            SysUpdateSelectColourGamutData();
                            SysSelectColourGamutData(null, null);
                            collectEnd = false;
                        }
                        try
                        {
                            if (Application.Current?.Dispatcher != null)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    string finishText = LangStrResource.ModeBase.GetLangStrEx("采集已完成，用时： ", "img_collectFinish") + string.Format("{0:D2}：{1:D2}：{2:D2}", span.Hours, span.Minutes, span.Seconds);
                                    if (finalResult && !isActionError)
                                    {
                                        if (isSendData)
                                            Messenger.Default.Send("", "Notify.SendScanBoard");
                                        NovaMessageBox.ShowSuccess(finishText);
                                    }
                                    else
                                    {
                                        NovaMessageBox.ShowError(finishText);
                                    }
                                });
                            }
                            else
                            {
                                LogHelper.WriteLog("画质引擎弹窗失败", "Application.Current或Dispatcher无效，无法弹窗显示采集结果", ErrLevel.Warning);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("画质引擎弹窗异常", string.Format("弹窗时发生异常：{0}，堆栈：{1}", ex.Message, ex.StackTrace), ErrLevel.Error);
                        }
                    }
                    else
                    {
                        LogHelper.WriteLog("画质引擎采集未完成", string.Format("部分帧频采集结果未记录，使用isAllow兜底判断：{0}，但不弹窗以避免重复", isAllow), ErrLevel.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// 检查绑定程序、接收卡程序与标定数据的灰度位宽是否兼容
        /// </summary>
        internal bool CheckImageLink(IEnumerable<CollectModel> collectModels, ImageEngineCollectInfo defaultImageEngineCollectInfo, out int selectedLink)
        {
            // Returns false to cancel the start. selectedLink starts as the program's link and is
            // returned unchanged when that link is below 1. The cabinet tool also checks the
            // program against the device. Stored data whose link is incompatible can only continue
            // by clearing everything. For links 2 and 3, a dialog picks the bit width when any
            // gray item is ticked and visible.
            int programLink = FunctionHelper.GetIntImageLink();
            selectedLink = programLink;
            if (programLink < 1)
                return true;

            if (ConstValue.Instance.IsCabinetTool)
            {
                var functionList = SendScanBoardParameters.Instance.ParamRead.ReadFunctionList();
                if (!ImageQualityHelper.CheckProgramMatchDevice(programLink, functionList, out int deviceLink))
                {
                    NovaMessageBox.ShowError(string.Format(LangStrResource.ModeBase.GetLangStrEx("当前绑定的程序（{0}bit）与接收卡程序（{1}bit）不兼容，请更换绑定的程序或升级接收卡程序。", "CabinetStr_ProgramVersionMismatchDevice"),
                        ImageQualityHelper.GetIntImageLinkBit((ImageLink)programLink), ImageQualityHelper.GetIntImageLinkBit((ImageLink)deviceLink)));
                    return false;
                }
            }

            // The stored data's link is read from the card, or from the given info when one is
            // passed. A link of 0 or below means there is no data, so no conflict prompt is shown.
            var dataLink = (ImageLink)ImageEngineHelper.GetCurrentImageLinkFromCard(defaultImageEngineCollectInfo);
            int dataBit = ImageQualityHelper.GetIntImageLinkBit(dataLink);
            bool isCompatible = ImageQualityHelper.IsImageLinkCompatible(dataLink, programLink);
            if ((int)dataLink > 0 && !isCompatible)
            {
                int choice = NovaMessageBox.ShowAndRidioSelect(LangStrResource.ModeBase.GetLangStrEx("提示", "Window_TipTitle"),
                    string.Format(LangStrResource.ModeBase.GetLangStrEx("当前标定数据（{0}bit）与绑定的程序（{1}bit）不兼容，重新标定需清空所有标定数据，确认要开始标定吗？", "ImageQuality_DataDisMatchProgram"),
                        dataBit, ImageQualityHelper.GetIntImageLinkBit((ImageLink)programLink)),
                    LangStrResource.ModeBase.GetLangStrEx("清空并开始", "ImageQuality_ImageLinkClearAndStart"),
                    LangStrResource.ModeBase.GetLangStrEx("取消", "Module_cancel_Str"), "", NovaMessageBoxImage.Warning);
                // Only the first answer (clear and start, 0) continues. Any other choice cancels the start.
                if (choice != 0)
                    return false;
                ClearAllModeData();
                // After clearing, the data is treated as having no link, so the dialog below does
                // not clear again.
                dataLink = ImageLink.Invalid;
            }

            if (programLink == 3 || programLink == 2)
            {
                bool hasGrayLevel = false;
                foreach (var model in collectModels)
                {
                    var right = model.UserControl.DataContext as ImageQualityRight_VM;
                    if (right.IsGrayLevelSelect && right.GrayLevelVisibility)
                        hasGrayLevel = true;
                }
                if (!hasGrayLevel)
                    return true;

                var dialog = new ImageLinkSelectDialog(dataBit, programLink, dataLink);
                dialog.Owner = Application.Current.MainWindow;
                bool? dialogResult = dialog.ShowDialog();
                // A false dialog result cancels. A null result carries on with the dialog's
                // selection, and only a true result with stored data of a different width clears
                // everything.
                if (dialogResult == false)
                    return false;
                var dialogVM = (ImageLinkSelectDialog_VM)dialog.DataContext;
                if (dialogResult == true && (int)dataLink > 0 && dataBit != dialogVM.SelectLink)
                    ClearAllModeData();
                selectedLink = (int)ImageQualityHelper.GetImageLinkFromBit(dialogVM.SelectLink);
            }
            return true;
        }

        /// <summary>
        /// Only colour temperature has a speed-up switch; its flag comes from the row's panel.
        /// </summary>
        private List<Tuple<CollectTypeEnum, bool>> GetSpeedUpList(CollectModel collectModel)
        {
            var speedUpList = new List<Tuple<CollectTypeEnum, bool>>();
            speedUpList.Add(new Tuple<CollectTypeEnum, bool>(CollectTypeEnum.ColorTemperature, ((ImageQualityRight_VM)collectModel.UserControl.DataContext).IsColourTemperatureSpeedUp));
            return speedUpList;
        }

        private string btn_StartText = LangStrResource.ModeBase.GetLangStrEx("开始", "img_Start");

        public string Btn_StartText
        {
            get
            {
                return btn_StartText;
            }
            set
            {
                btn_StartText = value;
                RaisePropertyChanged(nameof(Btn_StartText));
            }
        }

        /// <summary>
        /// itemProgress holds the run total at the end of the last finished item, and tempPro holds
        /// the row's progress at that point; both feed the progress callback.
        /// </summary>
        protected float itemProgress = 0f;
        protected float tempPro = 0f;
        /// <summary>
        /// 异步任务列表
        /// </summary>
        private List<Tuple<CollectModel, DispatchHelper>> dispatchs =
             new List<Tuple<CollectModel, DispatchHelper>>();
        /// <summary>
        /// 异步任务初始化结果
        /// </summary>
        private List<Tuple<CollectModel, List<Tuple<CollectTypeEnum, bool, int>>>> initResults =
             new List<Tuple<CollectModel, List<Tuple<CollectTypeEnum, bool, int>>>>();
        private float maxProgressValueTotal = 0f;

        /// <summary>
        /// Total estimated seconds for the run; it grows during collection when the remaining
        /// margin gets small.
        /// </summary>
        public float MaxProgressValueTotal
        {
            get
            {
                return maxProgressValueTotal;
            }

            set
            {
                maxProgressValueTotal = value;
                RaisePropertyChanged(nameof(MaxProgressValueTotal));
            }
        }

        private float valueProgressTotal = 0f;

        public float ValueProgressTotal
        {
            get
            {
                return valueProgressTotal;
            }
            set
            {
                valueProgressTotal = value;
                RaisePropertyChanged(nameof(ValueProgressTotal));
            }
        }

        private string progessText = "0/0 min";

        public string ProgessText
        {
            get
            {
                return progessText;
            }

            set
            {
                progessText = value;
                RaisePropertyChanged(nameof(ProgessText));
            }
        }

        private bool isButtonEnabled = true;

        public bool IsButtonEnabled
        {
            get
            {
                return isButtonEnabled;
            }

            set
            {
                isButtonEnabled = value;
                RaisePropertyChanged(nameof(IsButtonEnabled));
            }
        }

        /// <summary>
        /// Clears per-run state before a new run: the message, progress, the dispatcher and init
        /// lists, and for each checked row its bar, its state and its gamut grid. Unchecked rows
        /// keep their state.
        /// </summary>
        protected virtual void ReSet()
        {
            Msg = "";
            ProgessText = "00:00:00";
            MaxProgressValueTotal = 0f;
            ValueProgressTotal = 0f;
            itemProgress = 0f;
            dispatchs.Clear();
            PauseVisibility = Visibility.Visible;
            GoOnVisibility = Visibility.Collapsed;
            initResults.Clear();
            var items = CollectModels.Where((x) => x.IsCheck);
            foreach (var item in items)
            {
                item.ValueProgress = 0f;
                item.MaxProgressValue = 1f;//防止初始化还在增加
                item.IsComplete = null;
                (item.UserControl.DataContext as ImageQualityRight_VM)?.ColorGamutGridSource?.Clear();
            }
        }

        /// <summary>
        /// Returns the model to an empty state: it runs ReSet, sets the stopped state, re-enables
        /// the button, and empties both the row list and keyValues. Exceptions are logged and
        /// reported as false.
        /// </summary>
        public virtual bool Init()
        {
            try
            {
                ReSet();
                CollectStatusPro = Common.ImageQuality.Enum.CollectStatus.StopCollect;
                IsButtonEnabled = true;
                CollectModels.Clear();//Dispose时未清空
                foreach (var kv in keyValues)
                {
                    CollectModel temp = kv.Item1;
                    temp = null;
                    AddFrequencyModel add = kv.Item2;
                    add = null;
                }
                keyValues.Clear();
                GC.Collect();

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ImageQualityLeft_VM.Init", ex);
                return false;
            }
        }

        /// <summary>
        /// Has every row's panel recheck its 24-bit limits; it always returns true.
        /// </summary>
        public bool init24bit()
        {
            foreach (var item in CollectModels)
            {
                ImageQualityRight_VM vm = item.UserControl.DataContext as ImageQualityRight_VM;
                vm.JudgeIs24BitData(item);
            }

            return true;
        }

        public virtual bool SaveData()
        {
            //清除已失效数据
            var temps = CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.Select(x => x.Key).Except(CollectModels).ToList();
            for (int i = 0; i < temps.Count(); i++)
            {
                CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.Remove(temps[i]);
            }

            foreach (var item in CollectModels)
            {
                var value = CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.FirstOrDefault(
                    t => (int)(t.Key as CollectModel).CollectHz == (int)item.CollectHz && (t.Key as CollectModel).ModeName == item.ModeName).Value;

                if (value == null)
                    continue;
                var trys = value as Common.ImageQuality.CommonData.ImageEngineCollectInfo;
                // The card's parameter list is rebuilt from ModelCommonParams for each row that
                // has an entry, giving the same list each time.
                CommonConstValue.Instance.ReceiverCardInstance.ModelCommonParams = new List<object>();
                foreach (var y in ModelCommonParams)
                {
                    CommonConstValue.Instance.ReceiverCardInstance.ModelCommonParams.Add(y);
                }

                if (trys != null)
                {
                    //复制参数
                    var right = item.UserControl.DataContext as ImageQualityRight_VM;
                    // The config snapshot holds the panel's choices plus the global switch flags
                    // and colour index at save time.
                    var imageQualityConfig = new ImageQualityConfig()
                    {
                        ColourGamut_ItemSource = right.ColourGamut_ItemSource,
                        IsBrightnessSelect = right.IsBrightnessSelect,
                        IsColorTemperatureOverwriteSelect = right.IsColorTemperatureOverwriteSelect,
                        IsColorTemperatureSelect = right.IsColorTemperatureSelect,
                        IsColourGamutSelect = right.IsColourGamutSelect,
                        IsGrayLevelSelect = right.IsGrayLevelSelect,
                        X = right.X,
                        Y = right.Y,
                        O_DefaultColorGamut = right.O_DefaultColorGamut,
                        IsOMagicGray = Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsXbitEN || Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsGrayCoefficientEN,
                        IsO22bit = Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsXbitEN,
                        IsOGrayscale = Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsGrayCoefficientEN,
                        Is18Bit = Common.ImageQuality.CommonData.ON_OFF_State.Instance.Bit18Switch,
                        IsOpenDyEngine = right.IsOpenDyEngine,
                        StrengLevel = right.StrengLevel,
                        IsColorTempreture2 = right.IsColorTempreture2,
                        ColorGamutAddDate = right.ColorGamutAddDate,
                        GrayAddDate = right.GrayAddDate,
                        IsBrightTime = right.IsBrightTime,
                        IsCheckStartGrayLevel = right.IsCheckStartGrayLevel,
                        SelectBitDepth = right.SelectBitDepth,
                        SelectBitWide = right.SelectBitWide,
                        SelectGrayLevelB = right.SelectGrayLevelB,
                        SelectGrayLevelG = right.SelectGrayLevelG,
                        SelectGrayLevelR = right.SelectGrayLevelR,
                        IsColorTemperatureSpeedUp = right.IsColourTemperatureSpeedUp,
                        Colorindex = Common.ImageQuality.CommonData.ON_OFF_State.Instance.ColorIndex
                    };

                    trys.ImageQualityConfig = imageQualityConfig;
                    // The collection mode is stored with advanced taking priority over auto, and
                    // manual as the fallback.
                    if (right.IsAdvanceSelect)
                    {
                        trys.ImageQualityConfig.CollectFun = CollectFunEnum.Advance;
                    }
                    else if (right.IsAutoSelect)
                    {
                        trys.ImageQualityConfig.CollectFun = CollectFunEnum.Auto;
                    }
                    else
                    {
                        trys.ImageQualityConfig.CollectFun = CollectFunEnum.Manual;
                    }
                    // Brightness, gamut and extend-bit values are replaced by the panel's current
                    // values rather than merged.
                    trys.LEDBrightInfo = new LEDBrightInfo()
                    {
                        BeforeCorrectBrightness = right.BrightnessBefore,
                        AfterCorrectBrightness = right.BrightnessAfter,
                        IsBrightnessOverDive = right.IsBrightnessOverDiveChecked,
                        PeakBrightness = right.PeakBrightness,
                        MaxBrightness = right.Max_Brightness,
                    };
                    trys.ColorGamutInfo = right.LedColorGamutInfo;
                    trys.GrayExtendBit = right.ExtendGray;
                }

                // When the loop finishes, imageQualityRight_VM is the selected row's panel, or
                // null when no row is selected.
                imageQualityRight_VM = SelectCollectModel?.UserControl.DataContext as ImageQualityRight_VM;
            }
            return true;
        }

        #region 全局参数同步给其他模式
        /// <summary>
        /// 参数同步勾选修改
        /// </summary>
        /// <param name="isSyn"></param>
        /// <param name="collectFun"></param>
        private void SynSettingCollectType(bool isSyn, CollectFunEnum collectFun, List<CollectTypeEnum> collectTypeList,
            System.Windows.Point point, Tuple<double, double> brightness, List<Tuple<CollectTypeEnum, bool>> speedUpList)
        {
            // Handler for any panel's sync event. Every panel gets the sync flag; when it is on,
            // the same collect mode, item list, colour temperature point and speed-up list are
            // copied to all panels, the sender included.
            foreach (var item in CollectModels)
            {
                ImageQualityRight_VM imageQualityRight_VM = item.UserControl.DataContext as ImageQualityRight_VM;
                if (imageQualityRight_VM == null)
                    continue;

                imageQualityRight_VM.SynSetting = isSyn;
                if (isSyn)
                {
                    imageQualityRight_VM.SynCollectFun(collectFun);
                    imageQualityRight_VM.SynCollectType(collectTypeList);
                    imageQualityRight_VM.SynColorTemptureXY(point);
                    imageQualityRight_VM.SynSpeedUp(speedUpList);
                }
            }
        }
        #endregion

        /// <summary>
        /// 秒数转换为 时:分:秒
        /// </summary>
        protected string sec_to_hms(long duration)
        {
            // Formats seconds as hh:mm:ss, always with three fields: 3725 gives 01:02:05, 125
            // gives 00:02:05, and 9 gives 00:00:09. Values beyond the int range throw from
            // Convert.ToInt32.
            TimeSpan ts = new TimeSpan(0, 0, Convert.ToInt32(duration));
            string str = "";
            if (ts.Hours > 0)
            {
                str = string.Format("{0:00}", ts.Hours) + ":" + string.Format("{0:00}", ts.Minutes) + ":" + string.Format("{0:00}", ts.Seconds);
            }
            if (ts.Hours == 0 && ts.Minutes > 0)
            {
                str = "00:" + string.Format("{0:00}", ts.Minutes) + ":" + string.Format("{0:00}", ts.Seconds);
            }
            if (ts.Hours == 0 && ts.Minutes == 0)
            {
                str = "00:00:" + string.Format("{0:00}", ts.Seconds);
            }
            return str;
        }

        public void Dispose()
        {
            // Disposes the row panels, then suppresses the finalizer.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #region 析构

        /// <summary>
        ///     用来确定析构函数是在析构期间调用，还是在显式清除期间调用；
        ///     为 false 表示从终结关闭；true 表示全面关闭；
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Each panel view model is disposed inside its own try, so a failure is logged and the
            // remaining rows are still handled; each control is released after its view model.
            if (CollectModels?.Count > 0)
            {
                foreach (var item in CollectModels)
                {
                    try
                    {
                        var cul = item?.UserControl?.DataContext as ImageQualityRight_VM;
                        cul?.Dispose();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("ImageQualityLeft_VM.Dispose", ex, ErrLevel.Error, PathEnum.Trace);
                    }
                    var uc = item?.UserControl;
                    if (uc != null)
                        FrameworkElementHelper.ReleseElement(uc);
                }
            }
        }

        ~ImageQualityLeft_VM()
        {
            Dispose(false);
        }
        #endregion 析构

        /// <summary>
        /// Per-mode parameter entries, one per mode name. Setting the property raises a change,
        /// which is why the code above reassigns a copied list after each edit.
        /// </summary>
        public List<Tuple<string, ModelCommonParam>> ModelCommonParams { get => modelCommonParams; set { modelCommonParams = value; RaisePropertyChanged(nameof(ModelCommonParams)); } }

        private List<Tuple<string, ModelCommonParam>> modelCommonParams;


        /// <summary>
        /// Adds every ModelCommonParams entry to the card's list, creating the list when it is
        /// null; an existing list is appended to.
        /// </summary>
        private void SavecCardModelParams()
        {
            List<object> otherParams = CommonConstValue.Instance.ReceiverCardInstance.ModelCommonParams;
            if (otherParams == null)
            {
                CommonConstValue.Instance.ReceiverCardInstance.ModelCommonParams = new List<object>();
                foreach (var item in ModelCommonParams)
                {
                    CommonConstValue.Instance.ReceiverCardInstance.ModelCommonParams.Add(item);
                }
            }
            else
            {
                foreach (var item in ModelCommonParams)
                {
                    CommonConstValue.Instance.ReceiverCardInstance.ModelCommonParams.Add(item);
                }
            }
        }

        private RelayCommand btnEffectSet;

        public RelayCommand BtnEffectSet
        {
            get
            {
                return btnEffectSet ?? (btnEffectSet = new RelayCommand(
                   () =>
                   {

                       // Effect settings are offered only for the two connection modes checked
                       // here; any other mode gets a notice.
                       if (SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode != EquipmentConnectionMode.ThirdGen && SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode != EquipmentConnectionMode.FourthGen)
                       {
                           NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("此功能仅支持3代协议", "Cabinet_ImageEngineNotSupport"), NovaMessageBoxImage.Information);
                           return;
                       }
                       var config = SelectCollectModel?.UserControl?.DataContext as ImageQualityRight_VM;
                       var modelCommonParamTemp = ModelCommonParams?.FirstOrDefault()?.Item2;
                       // Outside the cabinet tool, the current card values are read from the first
                       // selected device first, and if either read fails the command ends
                       // silently. Bit fields at fixed offsets of the capability block fill the
                       // panel's bit width, depth and start-gray choices, and ModelCommonParams is
                       // replaced by a single entry for the selected mode.
                       if (!ConstValue.Instance.IsCabinetTool)
                       {
                           //查询并赋值当前接收卡实时参数
                           if (SelectedEquipmentManager.Instance.SelectedEquipmentList == null || SelectedEquipmentManager.Instance.SelectedEquipmentList.Count == 0)
                               return;
                           var graysIm = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanBoardCapabilityParamData(SelectedEquipmentManager.Instance.SelectedEquipmentList?.ElementAtOrDefault(0), 1280);
                           var analysisIm = ImageQualityCommon.Instance.ImageQualityCommand.ReadScanSoftWareSpace(SelectedEquipmentManager.Instance.SelectedEquipmentList[0]);
                           if (graysIm?.Item1 != true || analysisIm?.Item1 != true)
                               return;
                           var grays = graysIm.Item2;
                           var analysis = analysisIm.Item2;
                           config.SelectBitWide = (int)ByteOperation.GetBitsValue(grays[412], 6, 4);
                           //启用输入位宽即24B动态时显示项灰度输出位宽需要赋值
                           if (!ConstFunctionList.Instance.GetIsNewGammaImageLink())
                           {
                               config.SelectBitDepthItem = ByteOperation.GetBitsValue(grays[472], 6, 0).ToString() + "bit";
                           }
                           else
                           {
                               config.SelectBitDepthItem = ByteOperation.GetBitsValue(grays[472], 6, 0).ToString() + "bit";
                           }
                           config.IsCheckStartGrayLevel = grays[1224] != default;
                           config.SelectGrayLevelR = (int)ByteOperation.GetBitsValue(grays[1225], 3, 0);
                           config.SelectGrayLevelG = (int)ByteOperation.GetBitsValue(grays[1225], 7, 4);
                           config.SelectGrayLevelB = (int)ByteOperation.GetBitsValue(grays[1226], 3, 0);
                           ModelCommonParams = new List<Tuple<string, ModelCommonParam>>() {
                                 { Tuple.Create(SelectCollectModel?.ModeName, new ModelCommonParam() {GrayCoefficient=analysis[465],GrayNumber=analysis[466],IsCheckAirspace=grays[1219]==85,PhaseJitter= grays[1220]==85 })}
                            };
                           modelCommonParamTemp = ModelCommonParams.First().Item2;
                       }
                       // The dialog is given the selected panel and the parameters of the first
                       // mode entry.
                       _22BitEffectSettings = new BitEffectSetting(config, modelCommonParamTemp);

                       var vm = _22BitEffectSettings.DataContext as BitEffectSettingVM;
                       if (vm != null)
                       {
                           var indexSelect = 0;
                           // Stored results come from the card's JSON config. When there are none,
                           // a single entry pairing the selected row with the stand-alone
                           // program's own result is used. SelectIndex is the position of the
                           // selected rate in the matching chip's frequency list, found by fixed
                           // value or range maximum.
                           var listImageLinkInfo = ImageQuiltyHelper.GetConfigByJson(CommonConstValue.Instance?.ReceiverCardInstance);
                           if (listImageLinkInfo == null)
                           {
                               listImageLinkInfo = new Dictionary<CollectModelParent, ImageEngineCollectInfo>() { { SelectCollectModel, (this as ImageQualityLeft_VM_exe)?.imageEngineCollectInfo } };
                           }
                           var currentKey = SelectCollectModel;
                           var current = listImageLinkInfo?.FirstOrDefault(w => w.Key.ModeName == currentKey?.ModeName && w.Key.CollectHz == currentKey?.CollectHz).Value;
                           if (listImageLinkInfo?.Count > 0 && CommonConstValue.Instance.ReceiverCardInstance != null)
                           {
                               vm.ImageEngineCollectInfo = current;
                               var chip = (CommonConstValue.Instance.ReceiverCardInstance.ChipList?.FirstOrDefault(x => (x as ChipCommon.Interfaces.IChipCommon).ModeName == SelectCollectModel.ModeName) as ChipCommon.Interfaces.IChipCommon);
                               indexSelect = chip.FrequencyDefaults.IndexOf(chip.FrequencyDefaults.FirstOrDefault(x => x.FixedValue == SelectCollectModel.CollectHz || x.RangeValueMax == SelectCollectModel.CollectHz));
                           }
                           else
                           {
                               vm.ImageEngineCollectInfo = (this as ImageQualityLeft_VM_exe)?.imageEngineCollectInfo;
                           }
                           // Gray data returned by the dialog is written back through
                           // SetLEDFineGrayInfo.
                           vm.ActionResult = new Action<LEDFineGrayInfo>(this.SetLEDFineGrayInfo);
                           vm.SelectIndex = indexSelect;
                       }
                       _22BitEffectSettings.ShowDialog();
                   }));
            }
        }

        private BitEffectSetting _22BitEffectSettings;
        /// <summary>
        /// Copies returned fine gray data into the card's per-mode calibration entry that matches
        /// the selected row's mode and rate, by fixed value or range maximum. The dialog is closed
        /// on every path, and ActionResult is cleared only after a successful copy.
        /// </summary>
        private void SetLEDFineGrayInfo(LEDFineGrayInfo lEDFineGrayInfo)
        {
            var bitEffectSettingVM = _22BitEffectSettings?.DataContext as BitEffectSettingVM;
            var matchGamuts = CommonConstValue.Instance?.ReceiverCardInstance?.MutiModeCalibrationInfo?.PreciseGrayscaleCoefsList;
            if (matchGamuts == null || bitEffectSettingVM == null)
            {
                _22BitEffectSettings?.Close();
                return;
            }

            var modelGamut = matchGamuts.FirstOrDefault(x => x.ModeName == SelectCollectModel?.ModeName);
            var grayValue = modelGamut?.PreciseGrayscaleCoefsList?.FirstOrDefault(x => x?.FixedValue == SelectCollectModel?.CollectHz || x?.RangeValueMax == SelectCollectModel?.CollectHz);
            var ledColorGamut = grayValue;
            if (ledColorGamut == null)
            {
                _22BitEffectSettings?.Close();
                return;
            }
            ledColorGamut.RGrayCoefData = lEDFineGrayInfo.RGrayCoeffs;
            ledColorGamut.GGrayCoefData = lEDFineGrayInfo.GGrayCoeffs;
            ledColorGamut.BGrayCoefData = lEDFineGrayInfo.BGrayCoeffs;
            ledColorGamut.Magnitude = lEDFineGrayInfo.Magnitudes;
            ledColorGamut.RGray24bitCoefData = lEDFineGrayInfo.RGray24bitCoeffs;
            ledColorGamut.GGray24bitCoefData = lEDFineGrayInfo.GGray24bitCoeffs;
            ledColorGamut.BGray24bitCoefData = lEDFineGrayInfo.BGray24bitCoeffs;
            ledColorGamut.Magnitude24bit = lEDFineGrayInfo.Magnitudes24bit;
            ledColorGamut.Pwm_LutR = lEDFineGrayInfo.Pwm_LutR;
            ledColorGamut.Pwm_LutG = lEDFineGrayInfo.Pwm_LutG;
            ledColorGamut.Pwm_LutB = lEDFineGrayInfo.Pwm_LutB;
            ledColorGamut.Quantilize_Model = lEDFineGrayInfo.Quantilize_Model;
            ledColorGamut.Lute_white = lEDFineGrayInfo.Lute_white;
            ledColorGamut.Lute_white_index = lEDFineGrayInfo.Lute_white_index;
            ledColorGamut.LutWhiteLength = lEDFineGrayInfo.LutWhiteLength;
            ledColorGamut.CollectGrayDepth = lEDFineGrayInfo.CollectGrayDepth;
            ledColorGamut.GammaBitMax = lEDFineGrayInfo.GammaBitMax;
            ledColorGamut.Is24BitLink = lEDFineGrayInfo.Is24BitLink;
            ledColorGamut.ImageLink = (int)lEDFineGrayInfo.CollectLink;
            bitEffectSettingVM.ActionResult = null;
            _22BitEffectSettings?.Close();
        }

        /// <summary>
        /// 系统色域选择事件接收处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SysSelectColourGamutData(object sender, EventArgs e)
        {
            // Pushes the global colour index to each panel; collectEnd tells the panels whether
            // the call comes at the end of a run.
            foreach (var item in CollectModels)
            {
                ImageQualityRight_VM imageQualityRight_VM = item.UserControl.DataContext as ImageQualityRight_VM;
                if (imageQualityRight_VM == null)
                    continue;
                imageQualityRight_VM.SysselectColourGamutIndex(ON_OFF_State.Instance.ColorIndex, collectEnd);
            }
        }

        /// <summary>
        /// 对自定义色域选择进行Binding更新
        /// </summary>
        private void SysUpdateSelectColourGamutData()
        {
            // Reassigns the selected panel's gamut to itself to refresh its bindings; this needs a
            // selected row with a panel.
            ImageQualityRight_VM imageQualityRight_VM = SelectCollectModel.UserControl.DataContext as ImageQualityRight_VM;
            imageQualityRight_VM.SelectColourGamut = imageQualityRight_VM.SelectColourGamut;
        }

        /// <summary>
        /// 添加自定义色域数据
        /// </summary>
        /// <param name="colorGamut"></param>
        public void AddColourGamut_ItemSource(KeyAndValue colorGamut)
        {
            // The same entry is added to every panel's list, so all rows offer the same custom
            // gamuts.
            foreach (var item in CollectModels)
            {
                ImageQualityRight_VM imageQualityRight_VM = item.UserControl.DataContext as ImageQualityRight_VM;
                if (imageQualityRight_VM == null)
                    continue;
                imageQualityRight_VM.ColourGamut_ItemSource.Add(colorGamut);
            }
        }

        /// <summary>
        /// 删除自定义色域数据
        /// </summary>
        /// <param name="colorGamut"></param>
        public void DeleteColourGamut_ItemSource(KeyAndValue colorGamut)
        {
            // The entry is removed from every panel's list, keeping the rows' choices identical.
            foreach (var item in CollectModels)
            {
                ImageQualityRight_VM imageQualityRight_VM = item.UserControl.DataContext as ImageQualityRight_VM;
                if (imageQualityRight_VM == null)
                    continue;
                imageQualityRight_VM.ColourGamut_ItemSource.Remove(colorGamut);
            }
        }

        /// <summary>
        /// 取出项最多的自定义色域数据
        /// </summary>
        public ObservableCollection<KeyAndValue> GetMaxColourGamut_ItemSource()
        {
            // Returns null when there are no rows. Otherwise it returns a panel's list only if
            // that list has more than 10 entries, and the first strictly larger list wins: counts
            // 8, 12 and 15 return the 15-entry list, and counts that are all 10 or fewer return a
            // new empty collection.
            if (CollectModels == null || CollectModels.Count == 0)
                return null;
            var temp = new ObservableCollection<KeyAndValue>();
            var maxCount = 10;
            foreach (var item in CollectModels)
            {
                ImageQualityRight_VM imageQualityRight_VM = item.UserControl.DataContext as ImageQualityRight_VM;
                if (imageQualityRight_VM == null)
                    continue;
                if (imageQualityRight_VM.ColourGamut_ItemSource != null && imageQualityRight_VM.ColourGamut_ItemSource.Count > maxCount)
                {
                    temp = imageQualityRight_VM.ColourGamut_ItemSource;
                    maxCount = imageQualityRight_VM.ColourGamut_ItemSource.Count;
                }
            }
            return temp;
        }

        /// <summary>
        /// 清除同时刷新模式数据和历史采集数据，此回调可以只清当前的模式不清历史
        /// </summary>
        public void ClearAllModeData()
        {
            // Sends code 4 with the first row's frequency entry, or null when there are no rows,
            // then clears the data.
            ConstValue_ImageQuality.RetrurnResult?.Invoke(new Tuple<int, object, ImageEngineCollectInfo, List<ImageLink>>(4, keyValues.FirstOrDefault()?.Item2, null, null));
            ClearAllData();
        }

        /// <summary>
        /// 仅清除数据
        /// </summary>
        public void ClearAllData()
        {
            // Every row returns to the never-calibrated state with an empty bit label and a
            // cleared panel. In the cabinet tool, each stored result on the card is replaced by an
            // empty object; ToList copies the entries so the dictionary can be written while they
            // are walked.
            foreach (var item in CollectModels)
            {
                item.IsComplete = null;
                item.XbitValue = String.Empty;
                ImageQualityRight_VM imageQualityRight_VM = item.UserControl.DataContext as ImageQualityRight_VM;
                if (imageQualityRight_VM == null)
                    continue;
                imageQualityRight_VM.ClearParams();
                imageQualityRight_VM.JudgeIs24BitData();
            }
            if (ConstValue.Instance.IsCabinetTool)
            {
                foreach (var item in CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.ToList())
                {
                    CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality[item.Key] = new ImageEngineCollectInfo();
                }
            }
            Messenger.Default.Send("ClearImageQualityData", "Notify.ClearImageQualityData");
        }

        public void RefreshUI()
        {
            // With a link of 1 or more, the program's bit widths are shown as a tip ending in
            // "bit"; below 1 the tip is hidden. The bit label column follows the same rule.
            if (FunctionHelper.GetIntImageLink() < 1)
            {
                SelectPromgramTipVisibility = Visibility.Collapsed;
                CheckXbitValueVisibility();
            }
            else
            {
                SelectPromgramTipVisibility = Visibility.Visible;
                SelectPromgramTip = FunctionHelper.GetALLImageLinkBitStr() + "bit";
                CheckXbitValueVisibility();
            }
        }

        private void CheckXbitValueVisibility()
        {
            // The bit label column shows only when the bound program reports a link of 1 or more.
            if (FunctionHelper.GetIntImageLink() < 1)
            {
                XbitValueVisibility = Visibility.Collapsed;
            }
            else
            {
                XbitValueVisibility = Visibility.Visible;
            }
        }
    }
}
