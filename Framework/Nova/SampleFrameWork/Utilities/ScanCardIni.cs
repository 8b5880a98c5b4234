using System;

namespace Nova.SampleFrameWork.Utilities
{
    /// <summary>
    /// The description (.ini) of a receiver-card program: FunctionBytes is its function list.
    /// </summary>
    [Serializable]
    public class ScanCardIni
    {
        public byte[] FunctionBytes { get; set; }
    }
}
