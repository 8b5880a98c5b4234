/*
 * Byte enum with two process levels, Master 0 and Slave 1. Normal, AUTO, Adjust and Colr are
 * aliases of Master.
 */
using System;

namespace Common.ImageQuality.Enum
{
    public enum ProcessType : byte
    {
        [System.ComponentModel.Description("主流程")]
        Master =0,
        Normal = 0,
        AUTO = 0,
        Adjust = 0,
        Colr = 0,
        /// <summary>
        /// Slave is 1 and has no aliases.
        /// </summary>
        [System.ComponentModel.Description("子流程")]
        Slave =1
    }
}
