using System;

namespace Common.ImageQuality.Enum
{
    /// <summary>
    /// The number after Image in each name is the link bit depth; values rise with depth, so 0
    /// means no image engine.
    /// </summary>
    public enum ImageLink
    {
        [System.ComponentModel.Description("没有做画质引擎")]
        NoImageLink = 0,
        /// <summary>
        /// 18bit为系统数据线 链路
        /// </summary>
        [System.ComponentModel.Description("18bit链路画质引擎")]
        Image18bitLink = 1,

        /// <summary>
        /// The values step by one for each 2 bits of depth: 20 bit is 2, 22 bit is 3.
        /// </summary>
        [System.ComponentModel.Description("20bit链路画质引擎")]
        Image20bitLink = 2,
        [System.ComponentModel.Description("22bit链路画质引擎")]
        Image22bitLink = 3,
        [System.ComponentModel.Description("24bit链路画质引擎")]
        Image24bitLink = 4,
    }
}
