using System.Collections.Generic;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using ChipCommon.Model;

namespace Tests
{
    /// <summary>
    /// A driver-chip plug-in as the host hands one to the program: one frequency, no decode chip.
    /// </summary>
    public class TestChip : IChipCommon
    {
        public ChipPluginAttribute ChipPlugin { get; } = new ChipPluginAttribute("TestChip", "1", false, "1.0.0.1", "");

        public List<AddFrequencyModel> FrequencyDefaults { get; set; } = new List<AddFrequencyModel> { new AddFrequencyModel { FixedValue = 60 } };

        public int SelectIndex { get; set; }

        public string ModeName { get; set; }

        public List<object> CodeChipList { get; } = new List<object>();

        public float VsFreqVersion { get; set; }

        public void InitParam(TransferState state)
        {
        }
    }
}
