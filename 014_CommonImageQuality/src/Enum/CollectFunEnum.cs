/*
 * Several names share each value, for example Auto, Automatic, AutoCalib and
 * AutoUnacceptCneterPoint are all 1. Only the first name in each group carries a Description
 * attribute.
 */
using System;

namespace Common.ImageQuality.Enum
{
    /// <summary>
    /// 定义画面采集控制值
    /// </summary>
    public enum CollectFunEnum
    {
        [System.ComponentModel.Description("未知")]
        Unknown = 0,
        [System.ComponentModel.Description("自动")]
        Auto = 1,
        Automatic = 1,
        AutoCalib = 1,
        AutoUnacceptCneterPoint = 1,
        [System.ComponentModel.Description("手动")]
        Manual = 2,
        ManualCalib = 2,
        [System.ComponentModel.Description("自定义")]
        Advance = 3,
        Custom = 3,
        CombinationAdjust = 3,
        /// <summary>
        /// OnekeyAdjust = 4 has no alias and no Description.
        /// </summary>
        OnekeyAdjust = 4,
    }
}
