using System;
using Nova.DMLayer.Object.DisplayParam;

namespace Nova.DMLayer.Object.ScanBoard
{
    /// <summary>
    /// The receiver card's settings that change at run time: its size and what it shows with.
    /// </summary>
    [Serializable]
    public class ReceiverCardVarData
    {
        public uint Width { get; set; }

        public ushort LogicalDataGroupCount { get; set; }

        public uint Height { get; set; }

        public DisplayParameters DisplayParam { get; set; } = new DisplayParameters();
    }
}
