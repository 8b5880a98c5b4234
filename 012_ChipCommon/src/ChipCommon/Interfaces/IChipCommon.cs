using System.Collections.Generic;
using ChipCommon.Attributes;
using ChipCommon.Model;

namespace ChipCommon.Interfaces
{
    /// <summary>
    /// What every driver-chip plug-in offers the program.
    /// </summary>
    public interface IChipCommon
    {
        /// <summary>
        /// The decode chips that go with this driver chip.
        /// </summary>
        List<object> CodeChipList { get; }

        /// <summary>
        /// Sets the chip's parameters up for the given step of a transfer.
        /// </summary>
        void InitParam(ChipCommon.Enums.TransferState state);

        /// <summary>
        /// The frame-frequency version the chip supports (a FreVerionEnum value).
        /// </summary>
        float VsFreqVersion { get; }

        /// <summary>
        /// The plug-in's [ChipPlugin] description.
        /// </summary>
        ChipPluginAttribute ChipPlugin { get; }

        /// <summary>
        /// The frequencies the chip is set up for.
        /// </summary>
        List<AddFrequencyModel> FrequencyDefaults { get; set; }

        /// <summary>
        /// The index of the selected frequency in FrequencyDefaults.
        /// </summary>
        int SelectIndex { get; set; }

        /// <summary>
        /// The chip model's mode (an entry of the card's Modes).
        /// </summary>
        string ModeName { get; set; }
    }
}
