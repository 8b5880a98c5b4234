using System.Collections.Generic;

namespace Nova.LCT.GigabitSystem.HardwareUpdate
{
    /// <summary>
    /// Config.xml of a program package: one entry per firmware file (MCU, FPGA).
    /// </summary>
    public class DataPackage
    {
        public List<FileConfigInfo> FileConfigInfoList { get; set; } = new List<FileConfigInfo>();
    }

    public class FileConfigInfo
    {
        public string FileLabel { get; set; }

        public string Version { get; set; }

        public string Remark { get; set; }
    }
}
