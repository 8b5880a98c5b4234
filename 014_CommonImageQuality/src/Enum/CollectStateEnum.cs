/*
 * Byte-sized collection states with many aliases per value. Because aliases are equal, a switch
 * can list only one name per value, and turning a value into a name may give any of its aliases.
 */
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
        /// Idle, IdleState, Normal and NotStart all equal NoCollect (1).
        /// </summary>
        Idle = 1,
        IdleState = 1,
        Normal = 1,
        NotStart = 1,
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
        /// CollectSuccess, MeasureComplete, Finished and End are all 3, the same as Complete.
        /// </summary>
        CollectSuccess = 3,
        MeasureComplete = 3,
        Finished = 3,
        End = 3,
        /// <summary>
        /// 错误
        /// </summary>
        [System.ComponentModel.Description("采集异常")]
        Error =4,
        MeasureError = 4,
        CollectFailure = 4,
        /// <summary>
        /// Canceled equals Error (4), so a cancelled collection cannot be told apart from a failed
        /// one by value.
        /// </summary>
        Canceled = 4,
    }
}
