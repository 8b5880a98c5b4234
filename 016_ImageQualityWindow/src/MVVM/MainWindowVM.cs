/*
 * Backs the quality window with a fixed list of refresh rates and a device-selection command.
 * Assigning CollectHzs installs the shared result callback, so the constructor installs it on
 * creation. When a result carries data, the ImageEngineCollectInfo setter hands it to the left
 * panel's view model and to the view model of the currently selected collect view.
 * ImageQualityLeftVM must be assigned before data arrives, or the data is only stored.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight;
using Common.Public.Models;
using Common.ImageQuality.CommonData;
using ImageQualityEngine.MVVM;
using Frame.CustomCommon;
using GalaSoft.MvvmLight.Command;
using BRARARIO.ControllerMode.Equipment;
using Nova.DeviceManager;
using Singleton;

namespace ImageQualityWindow.MVVM
{
    public class MainWindowVM: ViewModelBase
    {

        private ImageEngineCollectInfo _imageEngineCollectInfo;
        public ImageQualityLeft_VM_exe ImageQualityLeftVM { get; set; }
        private ObservableCollection<KeyAndValue> collectHzs;

        public ImageEngineCollectInfo ImageEngineCollectInfo
        {
            get
            {
                return _imageEngineCollectInfo;
            }

            set
            {
                _imageEngineCollectInfo = value;
                // Assigning ImageQualityLeftVM later does not push the stored value; only the next
                // ImageEngineCollectInfo assignment reaches the panels.
                if (ImageQualityLeftVM != null)
                {
                    ImageQualityLeftVM.imageEngineCollectInfo = _imageEngineCollectInfo;
                    // Requires the left view model to be an ImageQualityLeft_VM with a selected
                    // collect model whose UserControl is a FrameworkElement with an
                    // ImageQualityRight_VM DataContext. Otherwise the cast throws, or a null
                    // selection throws a NullReferenceException.
                    var temp = (ImageQualityRight_VM)((FrameworkElement)((ImageQualityLeft_VM)ImageQualityLeftVM).SelectCollectModel.UserControl).DataContext;
                    temp.imageEngineCollectInfo = _imageEngineCollectInfo;
                }
            }
        }

        public ObservableCollection<KeyAndValue> CollectHzs
        {
            get
            {
                return collectHzs;
            }

            set
            {
                collectHzs = value;
                // Replaces the shared result callback each time the list is assigned, so the last
                // MainWindowVM to set CollectHzs receives every result.
                ConstValue_ImageQuality.RetrurnResult = (a) =>
                {
                    // 1 hands over the mode's data (none when nothing is saved), 2 and 4 clear it;
                    // only data reaches the panels. 3 asks for an import, which the window makes
                    // itself.
                    if (a.Item1 == 1 && a.Item3 != null)
                        ImageEngineCollectInfo = a.Item3;
                    else if (a.Item1 != 3)
                        _imageEngineCollectInfo = null;
                    // Every result code gets the same reply, false with no object.
                    return new Tuple<bool, object>(false, null);
                };
                // Raised after the callback is replaced, so bound lists see the new collection.
                RaisePropertyChanged("CollectHzs");
            }
        }
        public MainWindowVM()
        {
            // Goes through the setter, so constructing the view model also takes over the result
            // callback. Key runs 0 to 15 as a position index, and Value holds the rate in hertz.
            CollectHzs = new ObservableCollection<KeyAndValue>
            {
                new KeyAndValue(){Key=0,Value=24.0,DispalyName="24.00Hz" },
                new KeyAndValue(){Key=1,Value=25.0,DispalyName="25.00Hz" },
                new KeyAndValue(){Key=2,Value=30.0,DispalyName="30.00Hz" },
                new KeyAndValue(){Key=3,Value=48.0,DispalyName="48.00Hz" },
                new KeyAndValue(){Key=4,Value=50.0,DispalyName="50.00Hz" },
                new KeyAndValue(){Key=5,Value=60.0,DispalyName="60.00Hz" },
                new KeyAndValue(){Key=6,Value=72.0,DispalyName="72.00Hz" },
                new KeyAndValue(){Key=7,Value=75.0,DispalyName="75.00Hz" },
                new KeyAndValue(){Key=8,Value=90.0,DispalyName="90.00Hz" },
                new KeyAndValue(){Key=9,Value=96.0,DispalyName="96.00Hz" },
                new KeyAndValue(){Key=10,Value=100.0,DispalyName="100.00Hz" },
                new KeyAndValue(){Key=11,Value=120.0,DispalyName="120.00Hz" },
                new KeyAndValue(){Key=12,Value=125.0,DispalyName="125.00Hz" },
                new KeyAndValue(){Key=13,Value=144.0,DispalyName="144.00Hz" },
                new KeyAndValue(){Key=14,Value=240.0,DispalyName="240.00Hz" },
                new KeyAndValue(){Key=15,Value=360.0,DispalyName="360.00Hz" },
            };


        }
        private RelayCommand selectDevice;

        /// <summary>
        /// Turns true once the device dialog has closed and stays true; this class never clears it.
        /// </summary>
        public bool state = false;
        public RelayCommand SelectDevice
        {
            get
            {
                // Built once and then reused, so bindings always get the same command instance.
                if (selectDevice == null)
                {
                    selectDevice = new RelayCommand(() =>
                    {
                        // With nothing selected, discovery is narrowed and the list refreshed
                        // before the dialog opens.
                        if (NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count == 0)
                        {
                            CommonApplication.ConstValue.IsFindAllControl = false;
                            DeviceManagerWindow.Instance.Refresh();
                        }
                        // Blocks until the dialog closes, so state is set afterwards whether or
                        // not a device was chosen.
                        DeviceManagerWindow.Instance.ShowDialog();
                        state = true;
                    });
                }
                return selectDevice;
            }
        }
    }
}
