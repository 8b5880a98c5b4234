namespace ChipCommon.Model
{
    /// <summary>
    /// One frequency a chip is set up for.
    /// </summary>
    public class AddFrequencyModel
    {
        public Nova.DMLayer.Object.FrequencyTypeEnum FrequencyType { get; set; }

        public float RangeValueMin { get; set; }

        public float FixedValue { get; set; }

        public float RangeValueMax { get; set; }
    }
}
