namespace Chip_MBI5756_ND_Pro.SupportFrequency2_1
{
    /// <summary>
    /// The chip's register groups by the function they hold (the group index the calculator reads):
    /// gray depth low bit and the scan count (0), gray depth high bit, double refresh and the
    /// adaptive refresh low bits (1), adaptive refresh bits (5), the high scan bit (6), G (7),
    /// n-times refresh and adaptive refresh bits (8), coefficient M (13).
    /// </summary>
    public enum SUPPORT_FUNCTION_2_1
    {
        R_OE_AREA = 0,
        RG_PT_BANK_SEL = 1,
        B_DISABLE_TIME = 5,
        FRESH_COL_CTRL = 6,
        G_BLK_PWM = 7,
        B_H2_DELAY_CTRL = 8,
        G_OE_AREA = 13,
    }
}
