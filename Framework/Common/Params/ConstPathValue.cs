using System;
using System.IO;

namespace Common.Params
{
    /// <summary>
    /// Folders of the program's working files.
    /// </summary>
    public static class ConstPathValue
    {
        /// <summary>
        /// Where the receiver-card commands are saved when the setting SaveCommand is on.
        /// </summary>
        public static readonly string CMDFilePath = Path.Combine(AppContext.BaseDirectory, "CMD");

        /// <summary>
        /// Where program descriptions (.ini) are rewritten before export.
        /// </summary>
        public static readonly string PragramIniTempFilePath = Path.Combine(AppContext.BaseDirectory, "Temp", "ProgramIni") + Path.DirectorySeparatorChar;

        /// <summary>
        /// The stand-alone program's saved image-quality data (encrypted, DataFileKeyCodec).
        /// </summary>
        public static readonly string ImageQualityPath = Path.Combine(AppContext.BaseDirectory, "Data", "ImageQuality.dat");

        /// <summary>
        /// Where an encrypted file is written before it replaces the saved one.
        /// </summary>
        public static readonly string EncryTempDic = Path.Combine(AppContext.BaseDirectory, "Temp", "Encry");

        /// <summary>
        /// The program's configuration file (its App.config as built beside it).
        /// </summary>
        public static readonly string APPLICATION_CONFIG_FILE = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath;
    }
}
