/*
 * Holds one collection mode's name, sampling frequency and three-state completion flag for data
 * binding; changing CollectHz refreshes the formatted ShowCollectHZ text rather than CollectHz
 * itself.
 */
using System;
using GalaSoft.MvvmLight;
using Nova.DMLayer.Object;

// ReSharper disable once CheckNamespace
namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// 采集模式信息
    /// </summary>
    [Serializable]
    public class CollectModelParent : ViewModelBase
    {
        public string ModeName { get; set; }
        private float collectHz;

        public float CollectHz
        {
            get
            {
                return collectHz;
            }
            set
            {
                collectHz = value;
                // Only the formatted text is announced, and ShowCollectHZ reads CollectHz again on
                // each get.
                RaisePropertyChanged("ShowCollectHZ");
            }
        }
        public bool? isComplete = null;

        public bool? IsComplete
        {
            get { return isComplete; }
            set
            {
                isComplete = value;
                RaisePropertyChanged("IsComplete");
            }
        }
        /// <summary>
        /// 显示采集频率，保留两位小数
        /// </summary>
        public string ShowCollectHZ
        {
            get
            {
                // Example: 59.996 rounds to 60.00 and shows as "60.00 Hz".
                return string.Format("{0:f2} Hz", Math.Round(CollectHz, 2));
            }
        }
    }
}
