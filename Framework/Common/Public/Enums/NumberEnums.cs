namespace Common.Public.Enums
{
    /// <summary>
    /// What a number field accepts: whole or fractional numbers, with or without a sign.
    /// </summary>
    public enum EnumNumberTypes
    {
        UnsignedInterger = 0,
        SignedInterger = 1,
        PositiveFraction = 2,
    }

    /// <summary>
    /// How a number field judges its input: by its range (the default) or by its form only.
    /// </summary>
    public enum VerifyModeEnum
    {
        VerifyValue = 0,
        VerifyDataType = 1,
    }
}
