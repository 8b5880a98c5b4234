using System;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// Serializable, so Value must hold a serializable object when the model is serialized.
    /// </summary>
    [Serializable]
    public class ProcessDataModel
    {
        public ProcessDataModel()
        {
            // Minus one is the starting progress value, before any real progress is set.
            ProcessValue = -1;
        }
        /// <summary>
        /// 采集类型
        /// </summary>
        public Enum.CollectTypeEnum CollectTypeEnum { get; set; }
        /// <summary>
        /// 进度信息
        /// </summary>
        public string ProcessMsg { get; set; }
        /// <summary>
        /// 传递值
        /// </summary>
        public object Value { get; set; }
        /// <summary>
        /// 进度值
        /// </summary>
        public int ProcessValue { get; set; }
    }

}
