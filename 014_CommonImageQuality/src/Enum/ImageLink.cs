/*
 * Int-based link types numbered 0 to 4 by position, not by bit width. For example, Image22bitLink
 * is 3. Names from other naming schemes are aliases of those same five values.
 */
using System;

namespace Common.ImageQuality.Enum
{
    public enum ImageLink
    {
        [System.ComponentModel.Description("没有做画质引擎")]
        NoImageLink = 0,
        Normal = 0,
        Invalid = 0,
        /// <summary>
        /// Normal, Invalid and INN are all 0, the same as NoImageLink.
        /// </summary>
        INN = 0,
        /// <summary>
        /// 18bit为系统数据线 链路
        /// </summary>
        [System.ComponentModel.Description("18bit链路画质引擎")]
        Image18bitLink = 1,
        Link18 = 1,
        Tx18bit = 1,
        SPI_4LINK = 1,
        ByLink_22 = 1,
        /// <summary>
        /// Client12bit is 1, grouped with the 18-bit link.
        /// </summary>
        Client12bit = 1,

        [System.ComponentModel.Description("20bit链路画质引擎")]
        Image20bitLink = 2,
        Link20 = 2,
        Tx20bit = 2,
        ByLink_24 = 2,
        /// <summary>
        /// Client14bit is 2, grouped with the 20-bit link.
        /// </summary>
        Client14bit = 2,
        [System.ComponentModel.Description("22bit链路画质引擎")]
        Image22bitLink = 3,
        Link22 = 3,
        Tx22bit = 3,
        ByLink_30 = 3,
        [System.ComponentModel.Description("24bit链路画质引擎")]
        Image24bitLink = 4,
        Link24 = 4,
        Tx24bit = 4,
        /// <summary>
        /// ByLink_48 is 4, the same as Image24bitLink.
        /// </summary>
        ByLink_48 = 4,
    }
}
