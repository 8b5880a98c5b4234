/*
 * Byte-sized collection types from 1 to 7 plus Unknown 0, each with aliases. Description text is
 * only on the first name of each group, so a description lookup through an alias may find none.
 */
using System;
using System.ComponentModel;

namespace Common.ImageQuality.Enum
{
    /// <summary>
    /// 采集类型
    /// </summary>
    public enum CollectTypeEnum : byte
    {
        /// <summary>
        /// 无
        /// </summary>
        [Description("未知")]
        Unknown = 0,
        /// <summary>
        /// 色域
        /// </summary>
        [Description("色域")]
        ColourGamut = 1,
        ColorGamut = 1,
        CollectTypeColorGamut = 1,
        COLLECTColorGmaut = 1,
        /// <summary>
        /// AsyncCollect is 1, so it compares equal to ColourGamut.
        /// </summary>
        AsyncCollect = 1,
        /// <summary>
        /// 亮度
        /// </summary>
        [Description("亮度")]
        Brightness =2,
        CollectTypeBrightness = 2,
        BrightnessCollect = 2,
        /// <summary>
        /// Other is 2, so it is the same value as Brightness.
        /// </summary>
        Other = 2,
        /// <summary>
        /// 校正后亮度
        /// </summary>
        [Description("校正后亮度")]
        ReviseBrightness=3,
        /// <summary>
        /// 灰度
        /// </summary>
        [Description("灰度")]
        GrayLevel =4,
        FineGray = 4,
        CollectTypeFineGray = 4,
        Rgb90 = 4,
        Gray = 4,
        /// <summary>
        /// 色温
        /// </summary>
        [Description("色温")]
        ColorTemperature =5,
        CollectTypeColorTemperature = 5,
        GrayColorTempCollect = 5,
        /// <summary>
        /// 色温覆写
        /// </summary>
        [Description("色温覆写")]
        ColorTemperatureOverwrite =6,
        CollectTypeColorOXOY = 6,
        /// <summary>
        /// WriteInCalibration and CollectTypeColorOXOY both equal ColorTemperatureOverwrite (6).
        /// </summary>
        WriteInCalibration = 6,

        /// <summary>
        /// LowGrayMG has no explicit value, so it takes the previous value plus one, 6 + 1 = 7.
        /// Inserting a member above it would shift it.
        /// </summary>
        [Description("低灰（MG）")]
        LowGrayMG,
        /// <summary>
        /// Defined through LowGrayMG, so it follows that member's value.
        /// </summary>
        CollectTypeLowGrayMG = LowGrayMG,
    }
}
