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
        /// <summary>
        /// 暂停
        /// </summary>
        [System.ComponentModel.Description("暂停")]
        Paused =1,
        /// <summary>
        /// 恢复
        /// </summary>
        [System.ComponentModel.Description("继续")]
        Continue=2,
        /// <summary>
        /// 停止
        /// </summary>
        [System.ComponentModel.Description("停止")]
        Stoped=3
    }
}
