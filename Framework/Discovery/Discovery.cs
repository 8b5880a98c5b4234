using System;
using BRARARIO.ControllerMode.Event;
using Nova.SILayer.FourthGenerationNetworkLayer;
using Singleton;

namespace Discovery
{
    /// <summary>
    /// Finding devices for the program: listening for the scans' events and scanning the
    /// receiver cards of a serial (Mars) controller.
    /// </summary>
    public class Discovery
    {
        public void AddEventListener(CustomEventEnum eventType, Action<ICustomEvent> listener)
        {
            NormalSingleton<CustomEventCenter>.Instance.AddEventListener(eventType, listener);
        }

        public void RemoveEventListener(CustomEventEnum eventType, Action<ICustomEvent> listener)
        {
            NormalSingleton<CustomEventCenter>.Instance.RemoveEventListener(eventType, listener);
        }

        /// <summary>
        /// Scans the receiver cards behind the serial controller on that port (the others of the
        /// Mars server are listed without cards); MarsControllerScanCompleted follows.
        /// </summary>
        public void DoScanLCT(string portName)
        {
            NormalSingleton<ReceiverCardScanService>.Instance.StartScan(portName);
        }
    }
}
