/*
 * Drives the program's controller network layer against controllers listening on loopback
 * addresses, each with its own port and cabinet list. ControllersFixture starts the MX and CX
 * controllers once for the whole collection, subscribes to the event centre, starts the program's
 * scan service and keeps announcing each controller until the equipment manager holds it; Dispose
 * stops the scan and then the controllers. The tests reach the program only through its
 * NormalSingleton services and SelectedEquipmentManager. They check results both there and in the
 * calls each loopback controller records, so any state a test changes on a controller or on the
 * selected device is put back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Enum;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerMode.Event;
using BRARARIO.ControllerMode.XxController;
using BRARARIO.ControllerMode.XxController.UServer;
using BRARARIO.ControllerNetworkLayer;
using BRARARIO.ControllerNetworkLayer.UServer;
using BRARARIO.MarsProxy.Mars;
using BRARARIO.MarsProxy.Mode;
using Common.Params;
using Common.Public.Enums;
using GalaSoft.MvvmLight.Messaging;
using Singleton;
using StandIns;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Two controllers on loopback (an MX on 127.0.0.2, a CX on 127.0.0.3) that announce
    /// themselves to the discovery the program starts, as on a network.
    /// </summary>
    public sealed class ControllersFixture : IDisposable
    {
        public ControllerStandIn Mx { get; }
        public ControllerStandIn Cx { get; }
        /// <summary>
        /// Event types raised when controller equipment is added; the handler and the tests both
        /// lock the list, since the handler may run while a test reads it.
        /// </summary>
        public List<CustomEventEnum> Events { get; } = new List<CustomEventEnum>();

        public ControllersFixture()
        {
            // Cabinets 12 and 11 on the MX come back from the program with those ids and a width
            // of 256; each controller takes its own port.
            Mx = new ControllerStandIn("127.0.0.2", 18180, "g3.5", new[] { new StandInCabinet(12, 1, 0, 256, 128), new StandInCabinet(11, 1, 1, 256, 128) });
            Cx = new ControllerStandIn("127.0.0.3", 18280, "g4", new[] { new StandInCabinet(21, 2, 0, 128, 128) });
            Mx.Start();
            Cx.Start();
            // Subscribed before the scan starts, so the add events for the two controllers below
            // are caught.
            NormalSingleton<CustomEventCenter>.Instance.AddEventListener(CustomEventEnum.GetControllerAddEquipmentInfoSucceed, e => { lock (Events) { Events.Add(e.EventType); } });

            NormalSingleton<XxControllerScanService>.Instance.StartScan();
            // The announcements below need the discovery running first.
            Wait(() => NormalSingleton<XxControllerScanService>.Instance.IsServiceStarted);
            foreach (var controller in new[] { Mx, Cx })
            {
                // Announce sits inside the poll, so a controller is announced again every 200 ms
                // until the equipment manager has its info, up to the 20-second limit.
                Wait(() =>
                {
                    controller.Announce();
                    return NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(controller.Ip) != null;
                });
            }
        }

        /// <summary>
        /// Polls the condition every 200 ms and fails the test through Assert once the deadline has
        /// passed; the condition is evaluated before the deadline is checked.
        /// </summary>
        public static void Wait(Func<bool> done, int seconds = 20)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < until, "timed out");
                Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            // The scan stops before the controllers go away.
            NormalSingleton<XxControllerScanService>.Instance.StopScan();
            Mx.Dispose();
            Cx.Dispose();
        }
    }

    /// <summary>
    /// Run alone: the listener reads the selected equipment that the image-quality tests set.
    /// </summary>
    [CollectionDefinition("Controllers", DisableParallelization = true)]
    public class ControllersCollection : ICollectionFixture<ControllersFixture>
    {
    }

    /// <summary>
    /// 020 controller network layer against controllers on loopback.
    /// </summary>
    [Collection("Controllers")]
    public class ControllerNetworkLayerTests
    {
        private readonly ControllersFixture _controllers;

        /// <summary>
        /// xUnit hands the collection's single fixture to every test class instance, so all tests
        /// see the same two controllers.
        /// </summary>
        public ControllerNetworkLayerTests(ControllersFixture controllers)
        {
            _controllers = controllers;
        }

        /// <summary>
        /// Looks up the program's device record by IP; an unknown or dropped controller gives null,
        /// which the silent-controller test waits for.
        /// </summary>
        private static XxDeviceInfo Device(string ip) => NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);

        private static XxControllerCabinetController Cabinets => NormalSingleton<XxControllerCabinetController>.Instance;

        [Fact]
        public void Discovery_TurnsAnnouncedControllersIntoEquipmentUnderTheLicenceCap()
        {
            Assert.Equal(EquipmentConnectionMode.MX, Device("127.0.0.2").ConnectionMode);
            Assert.Equal(EquipmentConnectionMode.Cx, Device("127.0.0.3").ConnectionMode);
            Assert.Equal(_controllers.Mx.ModelId, Device("127.0.0.2").ModelId);
            lock (_controllers.Events)
            {
                // At least two events, because both controllers were added.
                Assert.True(_controllers.Events.Count >= 2);
            }

            // Each pass reads the cabinets of the controller the program works with.
            SelectedEquipmentManager.Instance.ConnectionDevice = "127.0.0.2";
            NormalSingleton<XxControllerInfoService>.Instance.StartService();
            // The info pass runs in the background, so the test polls until both cabinets are
            // present.
            ControllersFixture.Wait(() => NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo("127.0.0.2")?.CabinetInfoListAll.Count == 2);
            var mx = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo("127.0.0.2");
            Assert.Same(mx, NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo("127.0.0.2"));
            // The controller info lists the cabinets in ascending id order, 11 then 12, while the
            // MX itself and GetCabinet give 12 then 11.
            Assert.Equal(new ulong[] { 11, 12 }, mx.CabinetInfoListAll.Select(c => c.ID).ToArray());
            Assert.Equal("256", mx.CabinetInfoListAll[0].Resolution.Width);
            Assert.Equal(2, mx.CabinetBaseinfoListAll.Count);
            // The cabinet licence allows none, so no cabinet becomes selectable equipment.
            Assert.Empty(mx.CabinetInfoList);
            Assert.Empty(mx.CabinetBaseinfoList);
            Assert.DoesNotContain(NormalSingleton<EquipmentManagerService>.Instance.Equipments, e => e.IpAddress == "127.0.0.2");
            // Cabinet 11 is known but not in the licensed list, so no receiver-card info is found
            // for it.
            Assert.False(mx.GetReceiverCardInfo(11, out _, out _));
            Assert.Equal(EquipmentConnectionMode.Cx, NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo("127.0.0.3").ConnectionMode);
        }

        [Fact]
        public void HardwareInfo_VersionCardsLockAndAddress()
        {
            var hw = NormalSingleton<XxControllerHwController>.Instance;
            // GetHw returns the MX's type and serial number as the controller reports them.
            var detail = hw.GetHw(Device("127.0.0.2"));
            Assert.Equal("g3.5", detail.Type);
            Assert.Equal(_controllers.Mx.Sn, detail.Sn);
            Assert.True(hw.GetHwVersion(Device("127.0.0.2")));
            // The MX reports a single output card, and its model id matches the one the controller
            // was given.
            Assert.Equal(_controllers.Mx.OutputCardModelId, Assert.Single(hw.GetHwCards(Device("127.0.0.2"))).ModelId);
            Assert.Equal("127.0.0.2", hw.GetHwIpAddress("127.0.0.2").Address);
            // Locked 0 means the MX is not locked.
            Assert.Equal(0, hw.SetHwLock("127.0.0.2", HwlockMode.Get).Locked);

            var info = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo("127.0.0.2");
            // The controller info holds that single output card, and its custom name is the name
            // GetHw returned.
            Assert.Equal(2, info.ControllerInfo.CardsInfo.Count + 1);
            Assert.Equal(detail.Name, info.ControllerInfo.CustomName);

            // An older protocol has no output-card list; an unknown controller gives nothing.
            _controllers.Cx.ProtocolVersion = "V1.0";
            try
            {
                Assert.False(hw.GetHwVersion(Device("127.0.0.3")));
            }
            finally
            {
                _controllers.Cx.ProtocolVersion = "V1.1";
            }
            Assert.Null(hw.GetHw(new XxDeviceInfo { Ip = "127.0.0.9", ApiPort = 18980 }));
            Assert.Null(hw.SetHwLock("127.0.0.9", HwlockMode.Get));
        }

        [Fact]
        public void Cabinets_ListAndStartTheirState()
        {
            // Direct listings keep the controller's own order, 12 then 11.
            Assert.Equal(new ulong[] { 12, 11 }, Cabinets.GetCabinet("127.0.0.2").Select(c => c.ID).ToArray());
            Assert.Equal(new ulong[] { 12, 11 }, Cabinets.GetCabinetBaseinfo("127.0.0.2").Select(c => c.Id).ToArray());
            // The MX records the Start state as op 1, and the receiver-card update passes its type
            // 2 through unchanged.
            Assert.True(Cabinets.MxPostCabinetStateOp("127.0.0.2", XxControllerCabinetController.XxCardsCabinetState.Start));
            Assert.Equal(1, _controllers.Mx.StateOps.Last().Op);
            Assert.True(Cabinets.MxPutReceiverCardUpdate("127.0.0.2", new List<ulong> { 11 }, 2));
            Assert.Equal(2, _controllers.Mx.StateOps.Last().Type);
            Assert.Null(Cabinets.GetCabinet("127.0.0.9"));
        }

        [Fact]
        public void CabinetWrites_BinFirmwareSolidRebootAndPreStoredImage()
        {
            // The licence allows no cabinet, so the writes name none.
            var none = new List<ulong>();
            var bin = new byte[] { 1, 2, 3, 250 };
            // The bin travels as Base64, and the controller records the decoded bytes, which equal
            // the four sent.
            Assert.True(Cabinets.MxPutCabinetRvCardBinAsync("127.0.0.2", none, Convert.ToBase64String(bin)));
            Assert.Equal(bin, _controllers.Mx.BinWrites.Last().Bin);

            // 3000 bytes whose values wrap every 256; the whole file must arrive unchanged with
            // module id 7, and the out value is UpdateFailEnum.无 on success.
            var firmware = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            Assert.True(Cabinets.PutReceiverCardUpdate("127.0.0.2", none, 7, firmware, out var fail));
            Assert.Equal(UpdateFailEnum.无, fail);
            Assert.Equal(7, _controllers.Mx.FirmwareUpdates.Last().ModuleId);
            Assert.Equal(firmware, _controllers.Mx.FirmwareUpdates.Last().File);

            // Counts are taken before each write because the controller's records persist across
            // the tests that share it.
            var solids = _controllers.Mx.Solids.Count;
            Assert.True(Cabinets.PutSolid("127.0.0.2", none));
            Assert.Equal(solids + 1, _controllers.Mx.Solids.Count);
            Assert.Equal(1, _controllers.Mx.Solids.Last().Type);
            var reboots = _controllers.Mx.Reboots.Count;
            Assert.True(Cabinets.PutReboot("127.0.0.2", none));
            Assert.Equal(reboots + 1, _controllers.Mx.Reboots.Count);
            Assert.True(Cabinets.PutCabinetPreStoreImage("127.0.0.2", none, 1, 2));
            Assert.Equal(2, _controllers.Mx.PreStoreImageSettings.Last().PrestoreImageType);

            // A cabinet the licence does not cover is refused before anything is sent.
            Assert.False(Cabinets.PutSolid("127.0.0.2", new List<ulong> { 11 }));
            // The count stays at solids + 1, so nothing more reached the MX.
            Assert.Equal(solids + 1, _controllers.Mx.Solids.Count);
        }

        [Fact]
        public void SelfTest_WritesAndReadsReceiverCardData()
        {
            var tool = NormalSingleton<XxControllerSelfTestToolController>.Instance;
            var data = new byte[] { 0xDE, 0xAD, 0xBE, 0xEF };
            // The same write and read run against both the MX and the CX.
            foreach (var ip in new[] { "127.0.0.2", "127.0.0.3" })
            {
                Assert.True(tool.WriteV1(ip, new SelfTestWriteRequestV1 { OutputIndex = 1, CardIndex = 2, Address = 0x02000010, DataLen = 4, Data = data }));
                // A CX controller's read addresses carry the top bit; the controller drops it.
                var read = tool.GetV1(ip, new SelfTestReadRequestV1 { OutputIndex = 1, CardIndex = 2, Address = 0x02000010, DataLen = 4 });
                // The read returns the bytes Base64-encoded, equal to what was written.
                Assert.Equal(Convert.ToBase64String(data), read);
            }
            // An unknown controller gives an empty string, not null.
            Assert.Equal("", tool.GetV1("127.0.0.9", new SelfTestReadRequestV1 { DataLen = 4 }));
        }

        [Fact]
        public void Listener_PassesFrameRateAndPortLinkEventsOn()
        {
            var info = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo("127.0.0.2");
            var selected = SelectedEquipmentManager.Instance.SelectedEquipmentList;
            // The listener reads the selected equipment, so it is replaced with an MX equipment
            // for cabinet 11 on output 1, and the old list is restored in finally.
            SelectedEquipmentManager.Instance.SelectedEquipmentList = new List<AbstractEquipment> { new MxControllerEquipment(info, new JsonCabinetInfo { ID = 11, OutputId = 1 }, null) };
            var listener = new XxControllerListener();
            var recipient = new object();
            double frame = 0;
            List<Dictionary<string, string>> links = null;
            // The handler is held on frame rate 1 so that the events behind it queue up.
            var gate = new ManualResetEventSlim(false);
            // Each frame rate is stored in frame; on rate 1 the handler blocks on the gate for up
            // to 10 seconds.
            Messenger.Default.Register<double>(recipient, MessengerToken.UpdateLopFrame, f => { frame = f; if (f == 1) gate.Wait(10000); });
            Messenger.Default.Register<List<Dictionary<string, string>>>(recipient, "Notify.Device.LinkState", l => links = l);
            try
            {
                listener.StartListener();
                // The pushes below reach the program only once its web-socket client is connected.
                Assert.True(_controllers.Mx.WaitForWebSocketClients(1, TimeSpan.FromSeconds(15)));
                _controllers.Mx.PushFrameRate(59.94);
                ControllersFixture.Wait(() => frame == 59.94, 10);
                // The listener also stores the rate in ConstValue.
                Assert.Equal(59.94, ConstValue.Instance.CurrentFrame);

                _controllers.Mx.PushFrameRate(1);
                ControllersFixture.Wait(() => frame == 1, 10);
                // While the handler is held, a link-down event for port 1 and three frame rates
                // are pushed; once the gate opens, frame ends at 4 and the link event arrives, so
                // nothing pushed during the hold is lost.
                _controllers.Mx.PushPortLink("1", false);
                _controllers.Mx.PushFrameRate(2);
                _controllers.Mx.PushFrameRate(3);
                _controllers.Mx.PushFrameRate(4);
                // Gives the pushes time to arrive while the handler is still held.
                Thread.Sleep(500);
                gate.Set();
                ControllersFixture.Wait(() => frame == 4, 10);
                ControllersFixture.Wait(() => links != null, 10);
                Assert.Equal("1", links.Single()["port"]);
                Assert.Equal("False", links.Single()["linkState"], ignoreCase: true);
            }
            finally
            {
                // Disconnects, drops both registrations and restores the selection whether or not
                // the asserts passed.
                listener.ForceDisconnect();
                Messenger.Default.Unregister(recipient);
                SelectedEquipmentManager.Instance.SelectedEquipmentList = selected;
            }
        }

        [Fact]
        public void UServerController_TakesTheOperationsOfTheSelectedController()
        {
            // A third controller used only by this test, stopped when the using block ends.
            using (var unico = new ControllerStandIn("127.0.0.4", 18380, "g3.5", new[] { new StandInCabinet(31, 1, 0, 64, 64) }))
            {
                unico.Start();
                var controller = new ControllerUServer { ip = unico.Ip, modelName = "unico", protocols = { new ControllerProtocol { linkType = "http", port = unico.UnicoPort } } };
                // The token is fetched over the controller's http port and checked to be non-empty
                // before the record is handed to the service.
                controller.Token = NormalSingleton<UServerAPI>.Instance.GetToken(controller);
                Assert.False(string.IsNullOrEmpty(controller.Token));
                NormalSingleton<UServerService>.Instance.ControllerUServers = new List<ControllerUServer> { controller };
                // Completing the connection for this controller builds its info: a uServer in
                // TcpIp mode with cabinet 31, which the licence again leaves out of the selectable
                // list.
                NormalSingleton<XxControllerInfoService>.Instance.ComplateConnectAllUServerController(new List<ControllerUServer> { controller }, unico.Ip);

                var info = NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo(unico.Ip);
                Assert.True(info.IsUserver);
                Assert.Equal(EquipmentConnectionMode.TcpIp, info.ConnectionMode);
                Assert.Equal(31ul, Assert.Single(info.CabinetInfoListAll).ID);
                Assert.Empty(info.CabinetInfoList);

                var saved = SelectedEquipmentManager.Instance.ConnectionDevice;
                SelectedEquipmentManager.Instance.ConnectionDevice = unico.Ip;
                try
                {
                    // With the uServer's IP selected, the solid write goes through the uServer
                    // route, which the controller records with source unico.
                    Assert.True(SelectedEquipmentManager.Instance.IsUServer);
                    Assert.True(Cabinets.PutSolid(unico.Ip, new List<ulong>()));
                    Assert.Equal("unico", unico.Solids.Single().Source);
                }
                finally
                {
                    SelectedEquipmentManager.Instance.ConnectionDevice = saved;
                }
                // After the selection is restored, IsUServer can be true only if the saved device
                // was this same IP.
                Assert.False(SelectedEquipmentManager.Instance.IsUServer && saved != unico.Ip);
            }
        }

        [Fact]
        public void LockedController_RefusesWritesFromThisComputer()
        {
            // The CX reports a lock held by another computer until the lock is reset.
            _controllers.Cx.Locked = true;
            try
            {
                var lockState = NormalSingleton<XxControllerHwController>.Instance.SetHwLock("127.0.0.3", HwlockMode.Get);
                Assert.Equal(1, lockState.Locked);
                Assert.Equal(ControllerStandIn.OtherComputerIp, lockState.Ip);
                // The info worker's pass reads the lock again.
                NormalSingleton<XxControllerInfoService>.Instance.StartService();
                // The test waits for the background pass to record the lock before it tries any
                // writes.
                ControllersFixture.Wait(() => NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo("127.0.0.3")?.LockState?.Locked == 1);

                var solids = _controllers.Cx.Solids.Count;
                // A solid, a self-test write and a control URL are all refused, and the CX records
                // no new solid.
                Assert.False(Cabinets.PutSolid("127.0.0.3", new List<ulong>()));
                Assert.False(NormalSingleton<XxControllerSelfTestToolController>.Instance.WriteV1("127.0.0.3", new SelfTestWriteRequestV1 { Data = new byte[1] }));
                Assert.False(Cabinets.SetControlURL("127.0.0.3", "{}", UrlsConstants.Gamma));
                Assert.Equal(solids, _controllers.Cx.Solids.Count);

                // Reset clears the controller's lock flag.
                NormalSingleton<XxControllerHwController>.Instance.SetHwLock("127.0.0.3", HwlockMode.Reset);
                Assert.False(_controllers.Cx.Locked);
            }
            finally
            {
                // Unlocks and waits for the program to see the change, so later tests on the
                // shared fixture find the CX writable.
                _controllers.Cx.Locked = false;
                NormalSingleton<XxControllerInfoService>.Instance.StartService();
                ControllersFixture.Wait(() => NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo("127.0.0.3")?.LockState?.Locked == 0);
            }
        }

        [Fact]
        public void SilentController_IsDroppedFromTheDevices()
        {
            // This controller is announced until it is known, then stops answering when the using
            // block disposes it.
            using (var silent = new ControllerStandIn("127.0.0.6", 18680, "g3.5", new StandInCabinet[0]))
            {
                silent.Start();
                ControllersFixture.Wait(() =>
                {
                    silent.Announce();
                    return NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(silent.Ip) != null;
                });
            }
            // The controller no longer answers: the next pass drops it.
            NormalSingleton<XxControllerInfoService>.Instance.StartService();
            ControllersFixture.Wait(() => Device("127.0.0.6") == null);
            Assert.Null(NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo("127.0.0.6"));
            // The other controllers are kept.
            Assert.NotNull(Device("127.0.0.2"));
        }

        [Fact]
        public void MarsController_ScansTheBoardsOnItsLinkedPorts()
        {
            var mars = LCTMarsServerProxy.Instance;
            var com = new Equipment { PortName = "COM7", ModelId = 0x1234, ModuleID = "0x10" };
            var link = new byte[512];
            // Bits 0 and 2 are set, matching ports 0 and 2 that the loop fills and the two boards
            // found.
            link[31] = 0b0101;
            mars.WriteData(link, 0x02000000, com);
            // These four bytes come back as the hardware version ending in V4.1.0.9.
            mars.WriteData(new byte[] { 4, 1, 0, 9 }, 0x04000004, com);
            foreach (var port in new byte[] { 0, 2 })
            {
                // Read low byte first, 0x56 and 0x34 give model id 0x3456.
                mars.WriteData(new byte[] { 0x56, 0x34 }, 0x000000, com, port, 0, 0, 0x01);
                var boot = new byte[256];
                // boot[4] = 0x10 shows up as user version 10.0.0.0.
                boot[4] = 0x10;
                System.Text.Encoding.ASCII.GetBytes("RCV5").CopyTo(boot, 8);
                mars.WriteData(boot, 0x08000000, com, port, 0, 0, 0x01);
                // Two little-endian words: 0x00 0x01 is width 256 and 0x80 0x00 is height 128.
                mars.WriteData(new byte[] { 0x00, 0x01, 0x80, 0x00 }, 0x02000017, com, port, 0, 0, 0x01);
            }

            // COM8 has no data written, yet it still gets a controller info in Serial mode; COM7
            // is the one named to complete.
            NormalSingleton<XxControllerInfoService>.Instance.ComplateConnectAllControllerEventHandler(new List<Equipment> { com, new Equipment { PortName = "COM8" } }, "COM7");

            var boards = NormalSingleton<EquipmentManagerService>.Instance.Equipments.OfType<MarsControllerEquipment>().Where(e => e.IpAddress == "COM7").ToList();
            // Each board id carries the port name and, in its third field, the linked port index.
            Assert.Equal(new[] { "COM7_0_0_0", "COM7_0_2_0" }, boards.Select(b => b.Id2).ToArray());
            Assert.Equal((ushort)0x3456, boards[0].CabinetBasicProp.ModelId);
            Assert.Equal("10.0.0.0", boards[0].CabinetBasicProp.UserVer);
            Assert.Equal("256", boards[1].CabinetInfo.Resolution.Width);
            Assert.Equal("128", boards[1].CabinetInfo.Resolution.Height);
            Assert.Equal("unknown", boards[1].CabinetInfo.Manufacture);
            Assert.EndsWith("V4.1.0.9", NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo("COM7").ControllerInfo.HwVersion);
            Assert.Equal(EquipmentConnectionMode.Serial, NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo("COM8").ConnectionMode);
            // The proxy's foreach flag is clear once the scan has finished.
            Assert.False(mars.IsEquipsForeach);
        }
    }
}
