namespace ChipCommon.Interfaces
{
    /// <summary>
    /// Which values of a register (R, G, B and V; on the card Red, Green, Blue and VRed) a write
    /// goes to. The plug-ins name the same choice in several spellings.
    /// </summary>
    public enum RGBType
    {
        Red = 0,
        R = 0,
        RED = 0,
        Green = 1,
        G = 1,
        GREEN = 1,
        Blue = 2,
        B = 2,
        BLUE = 2,
        V = 3,
        VRed = 3,
        RV = 3,
        Last = 3,
        Vsync = 3,
        Global = 3,
        All = 4,
        RGB = 4,
        Shift = 4,
        Value = 4,
        Common = 4,
        Config = 4,
        Fixed = 4,
        None = 4,
        RGB_SubField = 4,
        RGB_Dot = 5,
        RGB_G = 6,
    }
}
