/*
 * Holds image-quality settings: a mode name, a collection rate, a Mark flag that notifies
 * subscribers when set, and a static callback delegate.
 */
using Common.ImageQuality.Enum;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Nova.SampleFrameWork.Common;


namespace Common.ImageQuality.CommonData
{
    public class ConstValue_ImageQuality
    {
        /// <summary>
        /// Static, so one delegate serves all instances; it stays null until something assigns it.
        /// </summary>
        public static Func<Tuple<int, object, ImageEngineCollectInfo, List<ImageLink>>, Tuple<bool, object>> RetrurnResult { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private bool mark = false;
        public bool Mark
        {
            get { return mark; }
            set
            {
                mark = value;
                // Raised on every set, even when the value is unchanged, and skipped when no
                // handler is attached.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Mark"));
            }
        }

        public string ModeName { get; set; }


        public float CollectHz { get; set; }
    }
}
