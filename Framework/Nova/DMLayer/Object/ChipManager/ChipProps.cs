namespace Nova.DMLayer.Object.ChipManager
{
    /// <summary>
    /// What a driver chip supports, as the chip database describes it.
    /// </summary>
    public class ChipBaseProp
    {
        public bool SupportCbb { get; set; }

        public bool SupportP615 { get; set; }

        public bool SupportReset { get; set; }

        public int OneGroupRegisterBytes { get; set; }

        public int RegGroupCnt { get; set; }

        public int ChannelCnt { get; set; }

        public bool IsXMChipFrequency { get; set; }

        public bool IsLowGrayCorrection { get; set; }
    }

    /// <summary>
    /// How a chip takes 22-bit data: XBitHighValidEn 1 when its high bits are active high.
    /// </summary>
    public class ChipXBitData
    {
        public int XBitHighValidEn { get; set; }
    }

    /// <summary>
    /// A decode chip of the chip database.
    /// </summary>
    public class DecodeChipInfo
    {
        public int ChipCode { get; set; }

        public bool IsDecodeTypeCbb { get; set; }

        public byte DecodeTypePro { get; set; }
    }
}
