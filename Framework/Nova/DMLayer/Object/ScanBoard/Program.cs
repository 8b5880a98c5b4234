using System;
using Nova.SampleFrameWork.Utilities;

namespace Nova.DMLayer.Object.ScanBoard
{
    /// <summary>
    /// The receiver-card program bound to the card: its files in the program library and what
    /// its .ini and Config.xml say.
    /// </summary>
    [Serializable]
    public class Program
    {
        public string PrograTime { get; set; }

        public string ProgramName { get; set; }

        public string ProgramNameWithExtension { get; set; }

        public string ProgramFilePath { get; set; }

        public string ProgramIniFilePath { get; set; }

        public string FileTypeStr { get; set; }

        public string FileModel { get; set; }

        public int Number { get; set; }

        public string Version { get; set; } = string.Empty;

        public string MCUVersion { get; set; }

        public string MCUNote { get; set; }

        public string FPGAVersion { get; set; }

        public string FPGANote { get; set; }

        public ScanCardIni IniInfo { get; set; } = new ScanCardIni();
    }
}
