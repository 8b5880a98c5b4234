namespace Nova.SILayer.CommunicationProtocol
{
    /// <summary>
    /// Where the parameter blocks of a third-generation receiver card lie (Addr) and how many
    /// bytes each takes (Occupancy). Each block is read back where the program writes it;
    /// ColorAdjustData, the PAM LUTs, NewAutoFrequencyExtendGray and Cabinet are written nowhere
    /// in the program, so their addresses (the 0x3A000000 area) are our own, as are the sizes of
    /// ScannerIrCanbinetCfg, TemptureCorrectCoef, NewOEHighTable and
    /// Scanner_2038SBlankOptimizationLevel.
    /// </summary>
    public static class ThirdGenerationAddressMappingScanBoard
    {
        /// <summary>
        /// Module id (bytes 0-1) and program version (bytes 6-9) of the card.
        /// </summary>
        public const uint ScannerInfoAddr = 0x00000000;
        public const int ScannerInfoOccupancy = 16;
        public const uint ModuleRunLineTableAddr = 0x01000000;
        public const uint Module_ScanSequenceInfoAddr = 0x01010000;
        public const int Module_ScanSequenceInfoOccupancy = 128;
        public const uint ScannerCapabilityParamAddr = 0x02000000;
        public const int ScannerCapabilityParamOccupancy = 512;
        public const uint LowGrayCorrectEnAddr = 0x0200049E;
        public const int LowGrayCorrectEnOccupancy = 1;
        public const uint ScanBoardRunLineTableAddr = 0x04000000;
        public const uint ScannerIrCanbinetCfgAddr = 0x05000000;
        public const int ScannerIrCanbinetCfgOccupancy = 0x400;
        public const uint SoftWareSpaceAddr = 0x06000200;
        public const int SoftWareSpaceOccupancy = 512;
        public const uint Scanner_2038SBlankOptimizationLevelAddr1 = 0x0E000000;
        public const int Scanner_2038SBlankOptimizationLevelOccupancy = 1;
        public const uint Register5359Addres = 0x1B000000;

        /// <summary>
        /// Light-plank flash topology: a 16-byte header and 16 bytes for each of up to 255 modules.
        /// </summary>
        public const uint LightPlankFlashTopologyAddr = 0x03005000;
        public const int LightPlankFlashTopologyOccupancy = 0x1000;

        /// <summary>
        /// The old temperature calibration table (what the calibration file unpacks to).
        /// </summary>
        public const uint TemptureCorrectCoefAddr = 0x2C000000;
        public const int TemptureCorrectCoefOccupancy = 0x10000;

        /// <summary>
        /// Frequency windows 0x10000 apart; the first holds the R, G and B gray-scale coefficients
        /// and their extensions.
        /// </summary>
        public const uint NewAutoFrequencyAddr = 0x37000000;
        public const uint RGrayScaleCoefAddr = 0x37000800;
        public const uint GGrayScaleCoefAddr = 0x37001000;
        public const uint BGrayScaleCoefAddr = 0x37001800;
        public const int RGrayScaleCoefOccupancy = 2048;
        public const int GGrayScaleCoefOccupancy = 2048;
        public const int BGrayScaleCoefOccupancy = 2048;
        public const uint RGrayScaleCoefExtendAddr = 0x37003000;
        public const uint GGrayScaleCoefExtendAddr = 0x37003200;
        public const uint BGrayScaleCoefExtendAddr = 0x37003400;
        public const int GrayScaleCoefOccupancyExtendLen = 512;

        /// <summary>
        /// The scan-CBB mode block, offset 1280 of the 0x37200000 area.
        /// </summary>
        public const uint ScanCbbModeAddr = 0x37200500;
        public const int NewOEHighTableOccupancy = 0x100;

        /// <summary>
        /// PWM LUTs of the first frequency (the writer's eve, od and ms tables: R, G, B).
        /// </summary>
        public const uint EvenPWMLUTAddr = 0x37403100;
        public const uint OddPWMLUTAddr = 0x37403300;
        public const uint PWMLUTAddr = 0x37403500;
        public const int EvenPWMLUTOccupancy = 0x200;
        public const int OddPWMLUTOccupancy = 0x200;
        public const int PWMLUTOccupancy = 0x200;

        /// <summary>
        /// Temperature prediction table (0x100 16-bit entries), then the new calibration parameters.
        /// </summary>
        public const uint TemperatureCalibrationInfoNewRamAddr = 0x45000000;
        public const int TemperatureCalibrationInfoNewRamOccupancy = 0x200;
        public const uint TemperatureCalibrationInfoNewAddr = 0x45000200;
        public const int TemperatureCalibrationInfoNewOccupancy = 0x56;

        public const uint ColorAdjustDataAddr = 0x3A000000;
        public const int ColorAdjustDataOccupancy = 0x100;
        public const uint PAMLUTAddr = 0x3A010000;
        public const uint PAMLUT_RAddr = 0x3A010200;
        public const uint PAMLUT_GAddr = 0x3A010400;
        public const uint PAMLUT_BAddr = 0x3A010600;
        public const int PAMLUTOccupancy = 0x200;
        public const int PAMLUT_ROccupancy = 0x200;
        public const int PAMLUT_GOccupancy = 0x200;
        public const int PAMLUT_BOccupancy = 0x200;
        public const uint NewAutoFrequencyExtendGrayAddr = 0x3A100000;

        /// <summary>
        /// Cabinet weight, power, width and height (an .rcfgx block).
        /// </summary>
        public const uint CabinetAddr = 0x3A200000;
        public const int CabinetOccupancy = 16;
    }
}
