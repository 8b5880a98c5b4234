using Microsoft.VisualStudio.TestTools.UnitTesting;
using StandIns;

namespace BRARARIO.ControllerNetworkLayer.UServer
{
    /// <summary>
    /// Starts the local u-center (127.0.0.1:19999) with one controller registered before the
    /// tests run, and stops them after.
    /// </summary>
    [TestClass]
    public static class UCenterSetup
    {
        private static UCenterStandIn _uCenter;
        private static ControllerStandIn _controller;

        [AssemblyInitialize]
        public static void Start(TestContext context)
        {
            _controller = new ControllerStandIn("127.0.0.5", 18580, "g3.5", new[] { new StandInCabinet(51, 1, 0, 128, 128) });
            _controller.Start();
            _uCenter = new UCenterStandIn();
            _uCenter.Register(_controller);
            _uCenter.Start();
        }

        [AssemblyCleanup]
        public static void Stop()
        {
            _uCenter?.Dispose();
            _controller?.Dispose();
        }
    }
}
