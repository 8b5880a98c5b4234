namespace ChipCommon
{
    /// <summary>
    /// The chip plug-in the host has selected (the card's chip).
    /// </summary>
    public static class ConstValue
    {
        public static Interfaces.IChipCommon NowSelectChipCommon { get; set; }
    }
}
