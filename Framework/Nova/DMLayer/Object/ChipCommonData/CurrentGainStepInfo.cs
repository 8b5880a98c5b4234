using System.Collections.Generic;

namespace Nova.DMLayer.Object.ChipCommonData
{
    /// <summary>
    /// A chip's current-gain steps: register value and gain of each step.
    /// </summary>
    public class CurrentGainStepInfo
    {
        public int TotalStep { get; set; }

        public Dictionary<int, RegistorGainMapping> GainStepMapping { get; set; } = new Dictionary<int, RegistorGainMapping>();
    }

    public class RegistorGainMapping
    {
        public int RegistorValue { get; set; }

        public float CurrentGain { get; set; }
    }
}
