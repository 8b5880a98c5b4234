using System.Threading;

namespace Nova.SampleFrameWork.Utilities
{
    public static class ThreadUtils
    {
        /// <summary>
        /// Waits milliseconds in steps of step milliseconds.
        /// </summary>
        public static void Delay(int milliseconds, int step)
        {
            for (int waited = 0; waited < milliseconds; waited += step)
            {
                Thread.Sleep(step);
            }
        }
    }
}
