using PDLayer.Bin;

namespace ScanBoardAccessor
{
    /// <summary>
    /// Blocks of data for the card as the host sends them.
    /// </summary>
    public static class SendPackage
    {
        /// <summary>
        /// data to address addr: the wait before the next write (ms), how long the write may
        /// take and the wait after it.
        /// </summary>
        public static Block GetBlock(byte[] data, uint addr, int sleepTime, int overTime, int afterOverTime)
        {
            return new Block { Data = data, RegisterAddr = addr, SleepTime = sleepTime, OverTime = overTime, AfterOverTime = afterOverTime };
        }
    }
}
