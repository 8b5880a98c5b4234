/*
 * Byte-sized collection actions, where aliases, including Chinese-named ones, share the values 0
 * to 3. Names with unrelated meanings land on the same number, so checks must go by value.
 */
using System;

namespace Common.ImageQuality.Enum
{
    /// <summary>
    /// 采集动作
    /// </summary>
    public enum CollectStatus:byte
    { /// <summary>
      /// 正常
      /// </summary>
        [System.ComponentModel.Description("进行中")]
        Runing = 0,
        Start = 0,
        StartCollect = 0,
        开始 = 0,
        /// <summary>
        /// Finished and Collected are 0, the same as Runing and Start, not a separate finished
        /// state.
        /// </summary>
        Finished = 0,
        Collected = 0,
        /// <summary>
        /// 暂停
        /// </summary>
        [System.ComponentModel.Description("暂停")]
        Paused =1,
        Pause = 1,
        Suspend = 1,
        暂停 = 1,
        /// <summary>
        /// 恢复
        /// </summary>
        [System.ComponentModel.Description("继续")]
        Continue=2,
        GoOn = 2,
        /// <summary>
        /// Collecting is 2 here, but Collecting in CollectStateEnum is also 2 with a different
        /// meaning, so do not convert between the two enums by number.
        /// </summary>
        Collecting = 2,
        继续 = 2,
        /// <summary>
        /// 停止
        /// </summary>
        [System.ComponentModel.Description("停止")]
        Stoped=3,
        Stop = 3,
        StopCollect = 3,
        /// <summary>
        /// Canceled here is 3 (stop), while CollectStateEnum.Canceled is 4.
        /// </summary>
        Canceled = 3,
        CollectStopping = 3,
        完成 = 3,
    }
}
