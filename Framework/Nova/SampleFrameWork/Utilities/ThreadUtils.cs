using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;

namespace Nova.SampleFrameWork.Utilities
{
    public static class ThreadUtils
    {
        /// <summary>
        /// Waits milliseconds in steps of step milliseconds; on a window's thread its dispatcher
        /// handles what is queued after each step, so the window stays alive while it waits.
        /// </summary>
        public static void Delay(int milliseconds, int step)
        {
            // The window's thread runs with the dispatcher's synchronization context; other
            // threads (and programs without WPF) only sleep.
            var context = SynchronizationContext.Current;
            bool isWindowThread = context != null && context.GetType().FullName == "System.Windows.Threading.DispatcherSynchronizationContext";
            for (int waited = 0; waited < milliseconds; waited += step)
            {
                Thread.Sleep(step);
                if (isWindowThread)
                {
                    DoEvents();
                }
            }
        }

        /// <summary>
        /// Lets the current thread's dispatcher handle everything queued above background priority.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }
    }
}
