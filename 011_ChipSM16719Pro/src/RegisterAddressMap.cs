using Nova.PDLayer.Plugins.ChipCommon.Helper;

namespace Chip_SM16719_Pro
{
    /// <summary>
    /// Where the chip's settings live: register position in the register list (the positions the
    /// extend page reads each setting at, SetUCPropertyValue) and its bits. A register's value is
    /// its low byte (the high byte of the red value is the chip register's address, which the
    /// serial RGB code swaps for positions 14-16, 17-19 and 21-23: the R/G/B registers). The bits
    /// inside the low byte are not given by the tree: ours.
    /// </summary>
    public static class RegisterAddressMap
    {
        // Register 0: scan lines - 1 (SetScanCountToRegister: bits 4..0); on green the gain sync
        // switches and the DCLK duty.
        public static readonly RegisterAddressModel ScanType = new RegisterAddressModel(0, 4, 0);
        public static readonly RegisterAddressModel SynAdjustEnable = new RegisterAddressModel(0, 0, 0);
        public static readonly RegisterAddressModel SynAdjustEnableErr = new RegisterAddressModel(0, 1, 1);
        public static readonly RegisterAddressModel DclkDuty = new RegisterAddressModel(0, 7, 4);

        // Registers 1-5: the frame-rate parameters the capability and calculator set.
        public static readonly RegisterAddressModel RefershMult = new RegisterAddressModel(1, 1, 0);
        public static readonly RegisterAddressModel MultiplierDivFactor = new RegisterAddressModel(1, 4, 2);
        public static readonly RegisterAddressModel FrequencyDoublingEn = new RegisterAddressModel(1, 5, 5);
        public static readonly RegisterAddressModel LowGrayHighRef = new RegisterAddressModel(1, 7, 6);
        public static readonly RegisterAddressModel LittleRef = new RegisterAddressModel(2, 7, 0);
        public static readonly RegisterAddressModel RCLKHigh = new RegisterAddressModel(3, 7, 0);
        public static readonly RegisterAddressModel RCLKLow = new RegisterAddressModel(4, 7, 0);
        public static readonly RegisterAddressModel ICNum = new RegisterAddressModel(5, 7, 0);

        public static readonly RegisterAddressModel LowGrayBlance = new RegisterAddressModel(9, 3, 0);
        public static readonly RegisterAddressModel AutoEnergyPatternEnable = new RegisterAddressModel(9, 4, 4);
        public static readonly RegisterAddressModel AutoEnergyPatternInverse = new RegisterAddressModel(9, 5, 5);

        public static readonly RegisterAddressModel FailureLEDEliminationEn = new RegisterAddressModel(10, 0, 0);
        public static readonly RegisterAddressModel EliminateLevelR = new RegisterAddressModel(10, 4, 1);

        public static readonly RegisterAddressModel LowGrayOptimizationTime = new RegisterAddressModel(12, 1, 0);
        public static readonly RegisterAddressModel PortResponseAdjustment1 = new RegisterAddressModel(13, 3, 0);
        public static readonly RegisterAddressModel PortResponseAdjustment2 = new RegisterAddressModel(13, 7, 4);

        public static readonly RegisterAddressModel LowGrayOptimizationGradeR = new RegisterAddressModel(14, 3, 0);
        public static readonly RegisterAddressModel LowGrayOptimizationGradeG = new RegisterAddressModel(15, 3, 0);
        public static readonly RegisterAddressModel LowGrayOptimizationGradeB = new RegisterAddressModel(16, 3, 0);
        public static readonly RegisterAddressModel CrossBoardOptimizationR = new RegisterAddressModel(14, 7, 4);
        public static readonly RegisterAddressModel CrossBoardOptimizationG = new RegisterAddressModel(15, 7, 4);
        public static readonly RegisterAddressModel CrossBoardOptimizationB = new RegisterAddressModel(16, 7, 4);

        // Registers 17-19: the R/G/B current gains (64 steps), their remainders on green and the
        // gray repairs.
        public static readonly RegisterAddressModel RCurrentGain = new RegisterAddressModel(17, 5, 0);
        public static readonly RegisterAddressModel GCurrentGain = new RegisterAddressModel(18, 5, 0);
        public static readonly RegisterAddressModel BCurrentGain = new RegisterAddressModel(19, 5, 0);
        public static readonly RegisterAddressModel RCurrentGainErr = new RegisterAddressModel(17, 7, 0);
        public static readonly RegisterAddressModel GCurrentGainErr = new RegisterAddressModel(18, 7, 0);
        public static readonly RegisterAddressModel BCurrentGainErr = new RegisterAddressModel(19, 7, 0);
        public static readonly RegisterAddressModel RGrayRepair = new RegisterAddressModel(17, 7, 6);
        public static readonly RegisterAddressModel GGrayRepair = new RegisterAddressModel(18, 7, 6);
        public static readonly RegisterAddressModel BGrayRepair = new RegisterAddressModel(19, 7, 6);

        public static readonly RegisterAddressModel Blank1Level = new RegisterAddressModel(20, 3, 0);
        public static readonly RegisterAddressModel GhostOfErasedText = new RegisterAddressModel(20, 5, 4);

        public static readonly RegisterAddressModel RFirstLineDarkCompensationGrade = new RegisterAddressModel(21, 3, 0);
        public static readonly RegisterAddressModel GFirstLineDarkCompensationGrade = new RegisterAddressModel(22, 3, 0);
        public static readonly RegisterAddressModel BFirstLineDarkCompensationGrade = new RegisterAddressModel(23, 3, 0);
    }
}
