using System;
using System.IO;

namespace Nova.DMLayer.Common
{
    /// <summary>
    /// Folders and files the program uses, under its own folder.
    /// </summary>
    public static class ApplicationConstants
    {
        private static readonly string AppFolder = AppContext.BaseDirectory;
        private static readonly string DefaultCoefFolder = Path.Combine(AppFolder, "Resource", "DefaultCoef");

        /// <summary>
        /// Scratch folder; ends with a separator so file names can be appended.
        /// </summary>
        public static readonly string TEMP_FOLDER = Path.Combine(AppFolder, "Temp") + Path.DirectorySeparatorChar;

        /// <summary>
        /// Where the fine-gray and colour-temperature collections write their measurement and
        /// result files, when the setting IsSaveMeasureDataToFile asks for them.
        /// </summary>
        public static readonly string FineGrayOutputFilePath = Path.Combine(AppFolder, "FineGrayOutput");
        public static readonly string FineGraySpeedUpOutputFilePath = Path.Combine(AppFolder, "FineGraySpeedUpOutput");

        /// <summary>
        /// The gray tables the collections show (gamma arrays, nGray_White.txt).
        /// </summary>
        public static readonly string GrayGammaFilePath = Path.Combine(AppFolder, "Resource", "GrayGamma");

        /// <summary>
        /// Where imported program packages are unpacked, one folder each.
        /// </summary>
        public static readonly string PROGRAM_IMPORT_FOLDER = Path.Combine(AppFolder, "Temp", "ProgramImport");

        /// <summary>
        /// Where a program's zip is unpacked to read its Config.xml.
        /// </summary>
        public static readonly string TEMP_CONFIG_FILE = Path.Combine(AppFolder, "Temp", "ProgramConfig");

        // Default 14-bit gray coefficients and magnitudes (binary, one byte each).
        public static readonly string RED_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "RedGrayCoef.bin");
        public static readonly string GREEN_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "GreenGrayCoef.bin");
        public static readonly string BLUE_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "BlueGrayCoef.bin");
        public static readonly string MAGNITUDE_FILENAME = Path.Combine(DefaultCoefFolder, "Magnitude.bin");

        // Default 20-, 22- and 24-bit link coefficients (text, one value a line).
        public static readonly string RED_20BIT_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "RedGrayCoef20bit.txt");
        public static readonly string GREEN_20BIT_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "GreenGrayCoef20bit.txt");
        public static readonly string BLUE_20BIT_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "BlueGrayCoef20bit.txt");
        public static readonly string MAGNITUDE20BIT_FILENAME = Path.Combine(DefaultCoefFolder, "Magnitude20bit.txt");
        public static readonly string RED_22BIT_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "RedGrayCoef22bit.txt");
        public static readonly string GREEN_22BIT_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "GreenGrayCoef22bit.txt");
        public static readonly string BLUE_22BIT_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "BlueGrayCoef22bit.txt");
        public static readonly string MAGNITUDE22BIT_FILENAME = Path.Combine(DefaultCoefFolder, "Magnitude22bit.txt");
        public static readonly string RED_24BIT_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "RedGrayCoef24bit.txt");
        public static readonly string GREEN_24BIT_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "GreenGrayCoef24bit.txt");
        public static readonly string BLUE_24BIT_GRAYCOEF_FILENAME = Path.Combine(DefaultCoefFolder, "BlueGrayCoef24bit.txt");
        public static readonly string MAGNITUDE24BIT_FILENAME = Path.Combine(DefaultCoefFolder, "Magnitude24bit.txt");
        public static readonly string PWM_LUTR_FILENAME = Path.Combine(DefaultCoefFolder, "PwmLutR.txt");
        public static readonly string PWM_LUTG_FILENAME = Path.Combine(DefaultCoefFolder, "PwmLutG.txt");
        public static readonly string PWM_LUTB_FILENAME = Path.Combine(DefaultCoefFolder, "PwmLutB.txt");
        public static readonly string LUTE_WHITE_FILENAME = Path.Combine(DefaultCoefFolder, "LuteWhite.txt");
        public static readonly string LUTE_WHITE_INDEX_FILENAME = Path.Combine(DefaultCoefFolder, "LuteWhiteIndex.txt");
    }
}
