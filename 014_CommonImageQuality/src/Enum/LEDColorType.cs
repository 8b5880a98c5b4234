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
        None = 0,
        NONE = 0,
        Off = 0,
        /// <summary>
        /// 红
        /// </summary>
        [Description("Red")]
         Red=1,
        R = 1,
        R_LED_Color = 1,

        /// <summary>
        /// 绿
        /// </summary>
        [Description("Green")]
        Green=2,
        G = 2,
        G_LED_Color = 2,

        /// <summary>
        /// 蓝
        /// </summary>
        [Description("Blue")]
        Blue=3,
        B = 3,
        B_LED_Color = 3,

        /// <summary>
        /// 白
        /// </summary>
        [Description("White")]
        White =4,
        W = 4,
        WHITE = 4,
        W_LED_Color = 4,
        RGB = 4,
        Rediom = 4,
        /// <summary>
        /// 黑
        /// </summary>
        [Description("Balck")]
        Balck =5

    }
}
