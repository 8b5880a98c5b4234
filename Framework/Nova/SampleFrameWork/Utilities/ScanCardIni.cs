using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ProgramInfo.Entity;

namespace Nova.SampleFrameWork.Utilities
{
    /// <summary>
    /// The description (.ini, JSON) of a receiver-card program: what it is, its version, the
    /// functions it has (each a bit of the function list, whose bytes start at 0x2000220) and the
    /// driver chips it supports.
    /// </summary>
    [Serializable]
    public class ScanCardIni
    {
        /// <summary>
        /// A deep copy.
        /// </summary>
        public object CloneObject()
        {
            return JsonConvert.DeserializeObject<ScanCardIni>(JsonConvert.SerializeObject(this));
        }

        public ScanCardBasicInfo basicInfo { get; set; } = new ScanCardBasicInfo();

        public ScanCardData data { get; set; } = new ScanCardData();

        public string version { get; set; }

        public string time { get; set; }

        public List<Function> functions { get; set; } = new List<Function>();

        public List<IniChipInfo> ChipSupports { get; set; } = new List<IniChipInfo>();

        public bool IsScanCBBMaster { get; set; }

        public string ScanCBBVersion { get; set; }

        /// <summary>
        /// The function list as bytes (index 0 is address 0x2000220).
        /// </summary>
        public byte[] FunctionBytes { get; set; }
    }

    [Serializable]
    public class ScanCardBasicInfo
    {
        /// <summary>
        /// The program's model.
        /// </summary>
        public string type { get; set; }

        public string moduleID { get; set; }
    }

    [Serializable]
    public class ScanCardData
    {
        public string dataVersion { get; set; }
    }

    /// <summary>
    /// One function of a program: the address of its byte (hex text) and its bit.
    /// </summary>
    [Serializable]
    public class Function
    {
        public string Byte { get; set; }

        public byte Bit { get; set; }

        public bool Enable { get; set; }
    }
}
