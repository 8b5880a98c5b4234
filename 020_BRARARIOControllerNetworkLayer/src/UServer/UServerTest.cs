/*
 * Unit test that fetches the controller list through the UServerAPI singleton; it passes whenever
 * the returned list is not null, even if the list is empty.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BRARARIO.ControllerMode.XxController.UServer;
using Singleton;

namespace BRARARIO.ControllerNetworkLayer.UServer
{
    /// <summary>
    /// 线控器的uServer接口的单元测试
    /// </summary>
    [TestClass]
    public class UServerTest
    {
        [TestMethod]
        public void GetControllerListTest()
        {
            var ctrlInfoList = NormalSingleton<UServerAPI>.Instance.GetControllerList();
            Assert.IsNotNull(ctrlInfoList);
        }
    }
}
