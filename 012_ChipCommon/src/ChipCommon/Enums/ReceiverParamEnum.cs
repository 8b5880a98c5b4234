namespace ChipCommon.Enums
{
    /// <summary>
    /// A frame-rate parameter of a chip that is kept the same across its frame rates (the chip's
    /// SynAllFreParam copies it). A DCLK change also carries the DCLK mode. The chips name one
    /// parameter in several spellings: those are the same value.
    /// </summary>
    public enum ReceiverParamEnum
    {
        DCLK = 0,
        DclkClock = 0,
        Dclk = 0,
        Dclk_unitcycle = 0,
        DCLK单位脉冲数 = 0,
        SystemClock = 0,
        DclkMax = 0,
        ParamRefreshMaxProperty = 0,
        BlankTime = 1,
        ParamBlankTime = 1,
        DClk传输脉冲数 = 1,
        BalnkStartcbb = 2,
        BalnkStartTimecbb = 2,
        BalnkStartTime = 2,
        BlankStartTime = 2,
        LatOff = 2,
        OpenBlankTime = 2,
        ParamUcBlankOpenTime = 2,
        消隐前开始时间 = 2,
        GateLine005 = 3,
        RowChangPointEndLabCbb = 3,
        ParamRowChangPointEndLabCbb = 3,
        RowChangEndLab = 3,
        RowChgPntLab = 3,
        ScanLine_Changepoint = 3,
        FirShdOutputDelayTime = 3,
        行驱动转换时钟脉冲数cbb = 3,
        GateLine033 = 4,
        RowCtrlEndCbb = 4,
        ParamRowCtrlEndCbb = 4,
        RowCtrlEnd = 4,
        ScanLine_EndSelect = 4,
        CtrlPulseStartTime = 4,
        行驱动控制脉冲cbb = 4,
        DrivedDclkMode = 5,
        DrivedDClkMode = 5,
        DCLKMode = 5,
        DclkClockMode = 5,
        ParamTCLK = 5,
        BrightEfficiency = 6,
        ParamBrightEfficiency = 6,
        PowerBrightInit = 6,
        All = 7,
        ParamAll = 7,
        GclkDelayCfg = 8,
        TgxclkDelayCfg = 9,
        ActiveParam = 11,
        SETTING_CHANGE = 12,
        Frequency = 13,
    }

    /// <summary>
    /// The group of the host's frequency page a control is on.
    /// </summary>
    public enum FreqyencyGroupEnum
    {
        Add,
        Capability,
        DCLK_Freq,
        FreqV3_1,
        FreqyencyGroupEnum_37,
        FreqyencyGroupb,
        NumberFieldHorizon,
        VideoFrame,
        根数屏设置,
    }
}
