using System;

namespace Common.ImageQuality.Enum
{
    /// <summary>
    /// 采集状态
    /// </summary>
    public enum CollectStateEnum : byte
    {
        /// <summary>
        /// 未知
        /// </summary>
        [System.ComponentModel.Description("未知")]
        Unkonwn = 0,
        /// <summary>
        /// 还未开始
        /// </summary>
        [System.ComponentModel.Description("未开始")]
        NoCollect=1,
        /// <summary>
        /// 采集中
        /// </summary>
        [System.ComponentModel.Description("采集中")]
        Collecting=2,
        /// <summary>
        /// 完成
        /// </summary>
        [System.ComponentModel.Description("采集完成")]
        Complete=3,
        /// <summary>
        /// 错误
        /// </summary>
        [System.ComponentModel.Description("采集异常")]
        Error =4
    }
}
