using System;
using System.ComponentModel;

namespace Common.ImageQuality.Enum
{
    /// <summary>
    /// LED的显示色
    /// </summary>
    public enum LEDColorType : byte
    {
        /// <summary>
        /// 未知的
        /// </summary>
        Unknown=0,
        /// <summary>
        /// 红
        /// </summary>
        [Description("Red")]
         Red=1,

        /// <summary>
        /// 绿
        /// </summary>
        [Description("Green")]
        Green=2,

        /// <summary>
        /// 蓝
        /// </summary>
        [Description("Blue")]
        Blue=3,

        /// <summary>
        /// 白
        /// </summary>
        [Description("White")]
        White =4,
        /// <summary>
        /// 黑
        /// </summary>
        [Description("Balck")]
        Balck =5

    }
}
