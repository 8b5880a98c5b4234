using System;
using Common.Public.Enums;

namespace ChipCommon.Attributes
{
    /// <summary>
    /// Marks a driver-chip plug-in class; the chip host finds plug-ins by it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ChipPluginAttribute : Attribute
    {
        /// <summary>
        /// The chip adapts to the frame frequency.
        /// </summary>
        public bool IsSupportFrequency { get; set; }

        /// <summary>
        /// The chip's name as the user knows it.
        /// </summary>
        public string ChipName { get; set; }

        /// <summary>
        /// The frequency-adaptation version of the chip: where its register slots lie.
        /// </summary>
        public FreVerionEnum VsFreqVersion { get; set; }
    }
}
