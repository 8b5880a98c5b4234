/*
 * Adds to the right-hand image-quality view model the bindable properties for extended gray
 * levels, 24-bit support, chip gray depth and a tip string, plus two helpers. Setting ExtendGray
 * picks codec info either from the card or from the cached collect info. It writes the value into
 * that info and rebuilds the tip from the info's link bit depth. The other properties store their
 * value and raise a change notification for the view. OnRefreshMessage reacts to a refresh string
 * by re-running the 24-bit check.
 */
using Common.ImageQuality;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;
using Common.Log;
using Common.Params;
using Common.Public;
using Common.Public.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using InteractiveDataDisplay.WPF;
using GalaSoft.MvvmLight.Messaging;
using LiveCharts;
using Nova.SampleFrameWork.Utilities;
using LangStrResource;
using System.Windows.Threading;
using Nova.DMLayer.Object;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using ImageQualityEngine.MVVM;

namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// 画质引擎-右边部分-视图模型
    /// </summary>
    public partial class ImageQualityRight_VM
    {
        #region 界面绑定属性

        public int ExtendGray
        {
            get
            {
                return _extendGray;
            }
            set
            {
                _extendGray = value;

                // Whatever is assigned here is replaced by one of the branches below before it is
                // used.
                var imageCodecInfo = imageEngineCollectInfo ?? new ImageEngineCollectInfo();
                // Card data is read only when a receiver card instance exists and the left panel's
                // selected collect model matches the current one by both mode name and collect
                // rate. A mismatch in either falls back to the cached info.
                if (CommonConstValue.Instance.ReceiverCardInstance != null && ImageQualityLeft_VM.SelectCollectModel != null && collectModel != null &&
                    collectModel.ModeName == ImageQualityLeft_VM.SelectCollectModel.ModeName && collectModel.CollectHz == ImageQualityLeft_VM.SelectCollectModel.CollectHz)
                {

                    imageCodecInfo = this.GetImageCodecInfoFromCard();//从扫描板读取的解码信息
                }
                else
                {
                    imageCodecInfo = imageEngineCollectInfo;
                    // With no cached info the card is read anyway, and the null check below covers
                    // a null result from that read.
                    if (imageEngineCollectInfo == null)
                    {
                        imageCodecInfo = this.GetImageCodecInfoFromCard();//从扫描板读取的解码信息
                    }
                }
                // Without codec info or its FineGrayInfo, the extend bit is not stored and
                // ExtendGrayTip keeps its previous text, though the property change is still
                // raised.
                if (imageCodecInfo != null && imageCodecInfo.FineGrayInfo != null)
                {
                    imageCodecInfo.GrayExtendBit = _extendGray;
                    // Example: a 10-bit link with ExtendGray set to 2 gives a tip showing 10 and
                    // 2. The format string is looked up by its resource key.
                    ExtendGrayTip = string.Format(ModeBase.GetLangStrEx("当前画质引擎链路为 {0}bit，灰度提升级数：{1}(画质引擎)", "ImageQuality_ImageExtendGrayTip"),
                    imageCodecInfo.FineGrayInfo.CollectLink.GetIntImageLinkBit(), ExtendGray);
                }
                RaisePropertyChanged(nameof(ExtendGray));
            }
        }
        public int MaxExtendGray { get => _maxExtendGray;
            set {
                _maxExtendGray = value;
                RaisePropertyChanged(nameof(MaxExtendGray));
            }
        }
        public Visibility IsSupport24Bit
        {
            get { return _isSupport24Bit; }
            set
            {
                _isSupport24Bit = value;
                RaisePropertyChanged("IsSupport24Bit");
            }
        }

        public bool ConstFunction24Bit
        {
            get { return _constFunction24Bit; }
            set
            {
                _constFunction24Bit = value;
                RaisePropertyChanged("ConstFunction24Bit");
            }
        }

        public int ChipGrayDepth
        {
            get { return chipGrayDepth; }
            set
            {
                chipGrayDepth = value;
                RaisePropertyChanged("ChipGrayDepth");
            }
        }

        public string ExtendGrayTip
        {
            get { return extendGrayTip; }
            set
            {
                extendGrayTip = value;
                RaisePropertyChanged("ExtendGrayTip");
            }
        }
        public Visibility ExtendBitVisibility { get => extendBitVisibility; set 
            {
                extendBitVisibility = value;
                RaisePropertyChanged("ExtendBitVisibility");
            } }

        #endregion

        #region 函数

        /// <summary>
        /// 更新采集配置
        /// </summary>
        public void UpdateCollectConfig()
        {
            // Both visibilities are switched on every time the collect configuration is refreshed.
            BrightVisibility = true;
            GrayLevelVisibility = true;
            // IsAutoSelect is reassigned true only when it is already true, so its setter runs
            // again without switching auto selection on from manual or advanced mode.
            if (IsAutoSelect)
            {
                IsAutoSelect = true;
            }
        }

        void OnRefreshMessage(string message)
        {
            // Only the exact text RefreshProgram triggers the check; null, empty or any other
            // message is ignored.
            if (!string.IsNullOrEmpty(message) && message == "RefreshProgram")
            {
                JudgeIs24BitData(null);
            }
        }

        #endregion

    }
}
