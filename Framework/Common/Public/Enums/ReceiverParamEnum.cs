namespace Common.Public.Enums
{
    /// <summary>
    /// A frame-rate parameter of a chip that is kept the same across its frame rates (the chip's
    /// SynAllFreParam copies it). A DCLK change also carries the DCLK mode.
    /// </summary>
    public enum ReceiverParamEnum
    {
        DCLK = 0,
        DclkClock = 0,
        BlankTime = 1,
        BalnkStartcbb = 2,
        GateLine005 = 3,
        GateLine033 = 4,
        DrivedDclkMode = 5,
    }

    /// <summary>
    /// The group of the host's frequency page a control is on.
    /// </summary>
    public enum FreqyencyGroupEnum
    {
        Add,
    }
}
