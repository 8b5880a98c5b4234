using System;
using System.Collections.Generic;
using Nova.SampleFrameWork.Utilities;

namespace ProgramInfo.Entity
{
    public enum ProgramFileType
    {
        ReceiveCard = 0,
    }

    /// <summary>
    /// A driver chip a program supports, with the field-frequency adaptations it has for it.
    /// </summary>
    [Serializable]
    public class IniChipInfo
    {
        public int ChipCode { get; set; }

        public string ChipName { get; set; }

        public int ChipType { get; set; }

        public string ChipVersion { get; set; }

        public Dictionary<string, bool> FieldFreqAdaps { get; set; } = new Dictionary<string, bool>();
    }

    /// <summary>
    /// A program in the program library: its .zip and .ini, and what they say.
    /// </summary>
    [Serializable]
    public class ProgramFile
    {
        public int Number { get; set; }

        public string FileName { get; set; }

        public string FileTypeStr { get; set; }

        public ProgramFileType FileType { get; set; }

        public string FilePath { get; set; }

        public string FileIniPath { get; set; }

        public ScanCardIni IniInfo { get; set; }

        public string FileModel { get; set; }

        public string Version { get; set; }

        public string ModifyTime { get; set; }

        public List<IniChipInfo> ChipSupports { get; set; }

        public string Remark { get; set; }

        public string FolderId { get; set; }

        public string MCUVersion { get; set; }

        public string MCUNote { get; set; }

        public string FPGAVersion { get; set; }

        public string FPGANote { get; set; }
    }
}
