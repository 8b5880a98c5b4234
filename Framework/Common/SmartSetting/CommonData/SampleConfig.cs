namespace Common.SmartSetting.CommonData
{
    /// <summary>
    /// A sampled clock setting of a frame rate the host hands a 3.x chip: the PLL multiplier
    /// (M1) and divider (N1) and the DCLK unit cycle; M1 or N1 of 0 means none was sampled.
    /// </summary>
    public class SampleConfig
    {
        public int M1 { get; set; }

        public int N1 { get; set; }

        public int DclkUnitcycle { get; set; }
    }
}
