using System;
using System.ComponentModel;

namespace Common.ImageQuality.Enum
{
    /// <summary>
    /// 光枪类型
    /// </summary>
    public enum LightGunEnum
    {
        /// <summary>
        /// Zero is the placeholder entry shown when no light meter is selected; its description is
        /// the select prompt.
        /// </summary>
        [Description("---请选择---")]
        Unknown =0,
        /// <summary>
        /// CA-410
        /// </summary>
        [Description("CA-410")]
        CA410 = 1,
        /// <summary>
        /// Values 1 to 5 are stored and compared as plain ints, so renumbering changes saved
        /// selections.
        /// </summary>
        [Description("EYE2-400")]
        EYE2400 = 2,
        /// <summary>
        /// CS-150
        /// </summary>
        [Description("CS-150")]
        CS150 = 3,
        /// <summary>
        /// CS-2000
        /// </summary>
        [Description("CS-2000")]
        CS2000 = 4,
        /// <summary>
        /// PR-740
        /// </summary>
        [Description("PR-740")]
        PR740 = 5

    }
}
