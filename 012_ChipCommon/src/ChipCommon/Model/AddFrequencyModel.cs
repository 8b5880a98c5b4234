namespace ChipCommon.Model
{
    /// <summary>
    /// One frequency a chip is set up for.
    /// </summary>
    public class AddFrequencyModel
    {
        public float FixedValue { get; set; }

        public float RangeValueMax { get; set; }
    }
}
