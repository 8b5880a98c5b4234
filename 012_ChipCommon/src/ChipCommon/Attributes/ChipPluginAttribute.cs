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
        /// The chip, its group, whether it adapts to the frame frequency, the plug-in's version and
        /// a description.
        /// </summary>
        public ChipPluginAttribute(string chipName, string groupName, bool isImplementFreq, string assemblyVersion, string description)
        {
            ChipName = chipName;
            GroupName = groupName;
            IsSupportFrequency = isImplementFreq;
            AssemblyVersion = assemblyVersion;
            Description = description;
        }

        public string GroupName { get; }

        public string AssemblyVersion { get; }

        public string Description { get; }

        /// <summary>
        /// "Assembly.dll,Full.Type.Name" of the host's frequency page for the chip.
        /// </summary>
        public string MainFrmDllFullName { get; set; }

        /// <summary>
        /// "Assembly.dll,Full.Type.Name" of the host's add-frequency dialog for the chip.
        /// </summary>
        public string AddFrequencyFullName { get; set; }

        /// <summary>
        /// "Assembly.dll,Full.Type.Name" of the class that recalculates a capability for the host.
        /// </summary>
        public string UpdateCapabilityFullName { get; set; }

        /// <summary>
        /// The chip adapts to the frame frequency.
        /// </summary>
        public bool IsSupportFrequency { get; }

        /// <summary>
        /// The chip's name as the user knows it.
        /// </summary>
        public string ChipName { get; }

        /// <summary>
        /// The frequency-adaptation version of the chip: where its register slots lie.
        /// </summary>
        public FreVerionEnum VsFreqVersion { get; set; }
    }
}
