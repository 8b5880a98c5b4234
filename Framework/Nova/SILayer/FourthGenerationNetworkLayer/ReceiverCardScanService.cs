using System.Threading;
using BRARARIO.ControllerMode.Event;
using BRARARIO.ControllerNetworkLayer;
using BRARARIO.MarsProxy.Mars;
using Frame.CustomCommon;
using Singleton;

namespace Nova.SILayer.FourthGenerationNetworkLayer
{
    /// <summary>
    /// Scans the receiver cards of the serial (Mars) controllers on a worker thread and raises
    /// MarsControllerScanCompleted when done; a stopped scan raises nothing.
    /// </summary>
    public class ReceiverCardScanService
    {
        private Thread _scanThread;
        private CancellationTokenSource _cancel;

        public void StartScan(string portName)
        {
            StopScan();
            var cancel = _cancel = new CancellationTokenSource();
            _scanThread = new Thread(() =>
            {
                NormalSingleton<XxControllerInfoService>.Instance.ComplateConnectAllControllerEventHandler(LCTMarsServerProxy.Instance.Equipments, portName, CommonApplication.ConstValue.isLCTStartImage);
                if (!cancel.IsCancellationRequested)
                {
                    NormalSingleton<CustomEventCenter>.Instance.TriggerEvent(new CustomEvent { EventType = CustomEventEnum.MarsControllerScanCompleted });
                }
            });
            _scanThread.IsBackground = true;
            _scanThread.Start();
        }

        public void StopScan()
        {
            _cancel?.Cancel();
            _scanThread = null;
        }
    }
}
