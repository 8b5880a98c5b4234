/*
 * Adds view-only state to the shared collect-mode data: a check mark, the attached
 * ImageQualityRight control, a progress range and value, and an X-bit label, each raising a change
 * notification when set. All of these are excluded from JSON, so ToString and the explicit string
 * cast round-trip only the base data. A deserialized copy starts with MaxProgressValue 1.0 and
 * ValueProgress 0.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace ImageQualityEngine
{
    public class CollectModel : Common.ImageQuality.CommonData.CollectModelParent
    {

        private bool isCheck;
        [JsonIgnore]
        public bool IsCheck
        {
            get { return isCheck; }
            set { isCheck = value; RaisePropertyChanged("IsCheck"); }
        }


        private ImageQualityRight userControl;
        [JsonIgnore]
        public ImageQualityRight UserControl
        {
            get { return userControl; }
            set { userControl = value; RaisePropertyChanged("UserControl"); }
        }

        private float maxProgressValue = 1.0f;
        /// <summary>
        /// 进度条最大值
        /// </summary>
        [JsonIgnore]
        public float MaxProgressValue
        {
            get { return maxProgressValue; }
            set { maxProgressValue = value; RaisePropertyChanged("MaxProgressValue"); }
        }



        private float valueProgress = 0.0f;
        /// <summary>
        /// 通讯进度条
        /// </summary>
        [JsonIgnore]
        public float ValueProgress
        {
            get { return valueProgress; }
            set { valueProgress = value; RaisePropertyChanged("ValueProgress"); }
        }

        private string xbitValue;
        /// <summary>
        /// X-bit
        /// </summary>
        [JsonIgnore]
        public string XbitValue
        {
            get { return xbitValue; }
            set
            {
                xbitValue = value; RaisePropertyChanged("XbitValue");
            }
        }

        public override int GetHashCode()
        {
            // The hash uses only ModeName, so changing it while the object is in a hash set or
            // dictionary loses it there; a null ModeName makes this call throw.
            return ModeName.GetHashCode();
        }

        public static explicit operator CollectModel(string jsonString)
        {
            return JsonConvert.DeserializeObject<CollectModel>(jsonString);
        }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
