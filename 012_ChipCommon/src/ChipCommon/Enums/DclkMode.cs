namespace ChipCommon.Enums
{
    /// <summary>
    /// The DCLK mode of the drive (the card's DriverDclkMode); Color: one DCLK per colour.
    /// </summary>
    public enum DclkMode
    {
        Color = 3,
    }
}
