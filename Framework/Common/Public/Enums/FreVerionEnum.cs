namespace Common.Public.Enums
{
    /// <summary>
    /// The frequency-adaptation (field-frequency) version: of a chip plug-in (where its register
    /// slots lie) and of a receiver card. The plug-ins name the same version in several ways; the
    /// ones that use the version-2 frequency page (AddFrequency_CPNZSY2) are aliases of V2, those
    /// that use the 3.x page (AddFrequency_CPNZSY3_1) of V3.
    /// </summary>
    public enum FreVerionEnum
    {
        F_Invalid = 0,
        Default = 0,
        V1 = 1,
        V2 = 2,
        V2_1 = 2,
        VsFre2_1 = 2,
        VersionV2_1 = 2,
        CHIPTWOVSSYNC = 2,
        EM2_1_WCFrequency = 2,
        CPN = 2,
        FreGammaJC = 2,
        YS = 2,
        Ver11 = 2,
        V3 = 3,
        V3_0 = 3,
        V3_1 = 3,
        VersionV3 = 3,
        V4 = 4,
        VersionV2_0 = 5,
        VersionV2_2 = 6,
        Old = 8,
        New = 9,
        Engine2_0 = 10,
        Engine2_1 = 11,
        VerionVariable = 12,
        VerionFixed = 13,
        SinglePonit = 14,
        F_2K2K = 15,
        F_4K2K = 16,
        F_2K1K = 17,
        F_1K1K = 18,
        Normal = 19,
        PWM = 20,
        Pt40 = 21,
        PT6539 = 22,
        PT8207 = 23,
    }
}
