using System.Collections.Generic;

namespace ScanBoardAccessor.CommonMode
{
    /// <summary>
    /// The packages of a parameter send that are recorded first and written later; the program
    /// uses one instance (NormalSingleton).
    /// </summary>
    public class ThirdGenerationScanBoardAccessorNew
    {
        /// <summary>
        /// Parameter packages, written in list order.
        /// </summary>
        public List<ScanBoardRecordNoSendParams> ScanBoardRecordNoSendParamsList { get; set; } = new List<ScanBoardRecordNoSendParams>();

        /// <summary>
        /// Big-table packages (such as the 0x04000000 run-line table), written last.
        /// </summary>
        public List<ScanBoardRecordNoSendParams> BigDataNoSendParamsList { get; set; } = new List<ScanBoardRecordNoSendParams>();
    }

    /// <summary>
    /// One recorded package: its data, scan-board address and timing.
    /// </summary>
    public class ScanBoardRecordNoSendParams
    {
        public byte[] ParamsData { get; set; }

        public uint ScanBdAddr { get; set; }

        public int DelayMillisecond { get; set; }

        public int OverMillisecond { get; set; }

        public int AfterOverMillisecond { get; set; }
    }
}
