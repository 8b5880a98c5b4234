namespace Nova.DMLayer.Common
{
    public enum SmartSetMode
    {
        Smart,
    }

    public enum KillMode
    {
        KillSameColorPoint,
    }

    public enum ModuleOEPolarityType
    {
        High,
    }

    public enum ModuleDataDirectionType
    {
        Left2Right,
        RightToLeft,
    }

    public enum ModuleCascadeDiretion
    {
    }

    public enum HWDetectPointType : byte
    {
        None,
        Type_2,
        Type_4,
        Type_8,
    }

    public enum ChipMode
    {
        OESMode,
        DoubleMode,
    }

    /// <summary>
    /// A module's scan type: its value is the scan count (rows per scan line).
    /// </summary>
    public enum ModuleScanType : byte
    {
        Scan1_64 = 64,
        SIXTY_FOUR_SCAN = 64,
        S128 = 128,
    }
}
