using System.Collections.Generic;

namespace Nova.SILayer.InternalObject
{
    /// <summary>
    /// The data of a full scan-board parameter send.
    /// </summary>
    public class AllScanBoardObjectSendParam
    {
        /// <summary>
        /// The RAM tables by index (26 slots for a scan-CBB card; 3, 9, 15 and 21 are decode
        /// tables); a slot is null when there is no table.
        /// </summary>
        public List<byte[]> RamTable { get; set; }

        /// <summary>
        /// The parameter groups; group 0 is the 0x02000000 block.
        /// </summary>
        public List<GroupData> GroupDataList { get; set; }
    }
}
