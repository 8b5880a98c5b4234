using System;
using Nova.SampleFrameWork.Utilities;

namespace Nova.DMLayer.Object.ScanBoard
{
    /// <summary>
    /// The receiver-card program bound to the card, with its .ini description.
    /// </summary>
    [Serializable]
    public class Program
    {
        public ScanCardIni IniInfo { get; set; } = new ScanCardIni();
    }
}
