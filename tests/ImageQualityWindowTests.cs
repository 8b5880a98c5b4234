/*
 * Tests the image-quality window's jobs without building its WPF window. The jobs covered are
 * argument parsing, device selection through the Mars proxy and the device view model, the
 * row-menu callback, and the card reads and writes that Send makes. The tests share process-wide
 * singletons: the receiver card instance, the selected-equipment list, the send accessor and
 * static flags. For that reason the class sits in one xUnit collection, gets a fresh card for each
 * test, and resets the rest in Dispose. Selection takes one path: a controller in the proxy, a
 * view model refresh, select, then confirm. After confirm, the chosen board's simulated card
 * becomes the accessor that ImageQualityCommand talks to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerMode.Event;
using BRARARIO.MarsProxy.Mars;
using BRARARIO.MarsProxy.Mode;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.Params;
using Frame.CustomCommon;
using ImageQuality;
using Nova.DeviceManager.MVVM;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using ProtocalLibComomon;
using ScanBoardAccessor;
using Singleton;
using StandIns;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 016, the window program. Its window and the left/right view models hold WPF types, so the
    /// jobs are tested through what the window's handlers call: the command line, device selection
    /// (Mars proxy, Discovery, the device view model), the row menu's codes, and Send on the
    /// selected card.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ImageQualityWindowTests : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the shared card is captured
        /// before it is replaced; xUnit builds a new instance per test, so each test saves and
        /// restores its own.
        /// </summary>
        private readonly ReceiverCard _savedCard = CommonConstValue.Instance.ReceiverCardInstance;

        public ImageQualityWindowTests()
        {
            // A fresh card per test keeps one test's selection or written data from showing up in
            // the next one.
            CommonConstValue.Instance.ReceiverCardInstance = new ReceiverCard();
        }

        /// <summary>
        /// xUnit calls Dispose after every test, including failed ones, so the singletons below are
        /// always cleared before the next test selects a device.
        /// </summary>
        public void Dispose()
        {
            CommonConstValue.Instance.ReceiverCardInstance = _savedCard;
            NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList = new List<AbstractEquipment>();
            NormalSingleton<SelectedEquipmentManager>.Instance.LastSelectConnectionDevice = null;
            SendScanBoardParameters.Instance.Accessor = null;
            SendScanBoardParameters.Instance.Param = null;
            SendScanBoardParameters.Instance.ParamRead = null;
        }

        [Fact]
        public void CommandLineSetsModeLanguageDeviceAndDemo()
        {
            // The config is replaced so the language check starts from a known value and can show
            // that the argument overwrote it.
            ConstValue.ProgramConfig = new ToolConfig { LastLangExtern = "zh-CN" };
            try
            {
                // Arguments are positional: mode, language, device name, demo flag; "LCT" turns
                // the LCT start on and finding all controls off.
                ImageQualityWindow.Program.ReadArguments(new[] { "LCT", "en-US", "COM3", "Demo" });
                Assert.True(CommonApplication.ConstValue.isLCTStartImage);
                Assert.False(CommonApplication.ConstValue.IsFindAllControl);
                Assert.Equal("en-US", ConstValue.ProgramConfig.LastLangExtern);
                Assert.Equal("COM3", CommonApplication.ConstValue.DeviceName);
                Assert.True(CommonApplication.ConstValue.IsDemoTest);

                // Only the exact "Demo" turns demo on; an empty language keeps the one set.
                ImageQualityWindow.Program.ReadArguments(new[] { "lct", "", "COM4", "demo" });
                // The language set by the first call survives the second call's empty argument,
                // while the device name still follows the third argument.
                Assert.Equal("en-US", ConstValue.ProgramConfig.LastLangExtern);
                Assert.Equal("COM4", CommonApplication.ConstValue.DeviceName);
                Assert.False(CommonApplication.ConstValue.IsDemoTest);
            }
            finally
            {
                // The static flags are reset here so later tests in the same process do not start
                // in LCT or demo mode with a device name set.
                CommonApplication.ConstValue.isLCTStartImage = false;
                CommonApplication.ConstValue.IsFindAllControl = true;
                CommonApplication.ConstValue.DeviceName = null;
                CommonApplication.ConstValue.IsDemoTest = false;
            }
        }

        /// <summary>
        /// The auto-connect to the shipped settings' controller (COM3): scanned, selected, its card
        /// handed on and named; the device change's read-back runs on that card as it starts.
        /// </summary>
        [Fact]
        public void AutoConnectSelectsTheShippedDeviceAndReadsItsSwitchesBack()
        {
            LCTMarsServerProxy.Instance.ResetProxy();
            // The listener is added before DoScanLCT starts, so a scan that completes quickly
            // still sets the event.
            var completed = new ManualResetEventSlim();
            Action<ICustomEvent> onCompleted = e => completed.Set();
            var discovery = NormalSingleton<Discovery.Discovery>.Instance;
            var viewModel = DeviceManagerWindowViewModel.Instance;
            discovery.AddEventListener(CustomEventEnum.MarsControllerScanCompleted, onCompleted);
            try
            {
                discovery.DoScanLCT("COM3");
                // Waits up to 10 seconds; a scan that never raises the completed event fails here
                // instead of hanging the run.
                Assert.True(completed.Wait(10000));
                // The device list is only rebuilt by this refresh, so COM3 is listed only after
                // the scan has finished.
                viewModel.OnAfterRefreshOrLoad();
                Assert.Contains("COM3", viewModel.Devices);
                viewModel.SelectedDevice = "COM3";
                viewModel.ConfirmSelectionsCommand.Execute(null);

                var board = Assert.Single(NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList);
                // Assert.Same checks reference identity: the accessor must be the very simulated
                // card behind the selected board, not a copy.
                Assert.Same(SimulatedReceiverCard.Of(board), SendScanBoardParameters.Instance.Accessor);
                Assert.Equal("COM3", ConstValue.Instance.ControlName);
                var command = ImageQualityCommon.Instance.ImageQualityCommand;
                Assert.Equal(Tuple.Create(PackageResult.Success, false), command.GetScannerXBitEN());
                Assert.Equal(PackageResult.Success, command.GetGrayCoefficientEN().Item1);
                Assert.Equal(PackageResult.Success, command.GetLowGraySplitMode().Item1);
                Assert.Equal(PackageResult.Success, command.Read18bitSwitc().Item1);
                Assert.Equal(new byte[] { 0 }, command.ReadColorGamutIndex().Item2);
                var coefficients = command.ReadColorGamutCoefficient(board);
                Assert.True(coefficients.Item1);
                // The coefficients read back do not match a known gamut, but the LED gamut handed
                // out is still used to compute coverage against an sRGB target.
                Assert.False(ImageQualityHelper.GetColorGamutFromCoefficient(coefficients.Item2, out var led, out _));
                Assert.NotNull(ColorManagerCoefConvert.GetICCgamutCoverge(new LEDColorGamutInfo { LEDColorGamnut = led, TargetColorGamnut = Gamut("sRGB", 0.64, 0.33) }));
                Assert.Equal(Tuple.Create(PackageResult.Success, 0), command.GetChipGrayDepth());
            }
            finally
            {
                // Discovery is a singleton, so the handler is removed even on failure to keep
                // later scans from setting this test's event.
                discovery.RemoveEventListener(CustomEventEnum.MarsControllerScanCompleted, onCompleted);
            }
        }

        /// <summary>
        /// The row menu's codes in the window's callback: import (3) answered with none, clears
        /// (2, 4) drop the data without the setter (WPF) handing the panels a null.
        /// </summary>
        [Fact]
        public void RowMenuCodesReachTheWindowsCallback()
        {
            // The callback is a static delegate reached through the view model built below, so the
            // old one is put back afterwards.
            var saved = ConstValue_ImageQuality.RetrurnResult;
            try
            {
                var window = new ImageQualityWindow.MVVM.MainWindowVM();
                // Each code is sent as the four-item tuple the callback takes, with data, collect
                // info and link list all null.
                Func<int, Tuple<bool, object>> send = code => ConstValue_ImageQuality.RetrurnResult(Tuple.Create(code, (object)null, (ImageEngineCollectInfo)null, (List<ImageLink>)null));
                Assert.False(send(3).Item1);
                // The results of the clear codes are ignored; only their effect on the view
                // model's data is checked.
                send(2);
                send(4);
                Assert.Null(window.ImageEngineCollectInfo);
            }
            finally
            {
                ConstValue_ImageQuality.RetrurnResult = saved;
            }
        }

        /// <summary>
        /// Send's card steps on the selected card: the two reads it checks first, the coefficient
        /// tables and magnitudes, the brightness in software-space bytes 460-463. A card that does
        /// not answer fails the first read (the window then asks for a device).
        /// </summary>
        [Fact]
        public void SendReachesTheSelectedCard()
        {
            var board = SelectBoard("COM23");
            // The cast holds because selection hands the board's simulated card to the accessor;
            // the card is kept so its connection can be switched off later.
            var card = (SimulatedReceiverCard)SendScanBoardParameters.Instance.Accessor;
            var command = ImageQualityCommon.Instance.ImageQualityCommand;
            // The three tables are filled with 7, 8 and 9, so reading back the G address and
            // getting 8s shows the middle table reached the G table.
            var coefficients = Tuple.Create(Enumerable.Repeat((byte)7, 2048).ToArray(), Enumerable.Repeat((byte)8, 2048).ToArray(), Enumerable.Repeat((byte)9, 2048).ToArray());

            Assert.True(command.ReadScanBoardData(board, 0x02000800, 36).Item1);
            Assert.True(command.ReadScanBoardData(board, 0x02000000, 1024).Item1);
            Assert.Equal(PackageResult.Success, command.UpLoadGrayCoefficient(coefficients, ImageLink.Normal, null, false, 0));
            // The magnitude upload takes the 36 bytes just read from the card along with the nine
            // magnitude bytes.
            Assert.Equal(PackageResult.Success, command.UpLoadGrayMagnitudeCBBAlign(command.ReadScanBoardData(board, 0x02000800, 36).Item2, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, ImageLink.Normal, null, false, 0));
            // The whole software space is read, edited in memory and sent back, so bytes outside
            // 460-463 keep their values.
            var soft = command.ReadScanSoftWareSpace(board).Item2;
            // On a little-endian machine, 800 (0x0320) is written as 0x20, 0x03 and 600 (0x0258)
            // as 0x58, 0x02, which gives the four bytes checked below.
            BitConverter.GetBytes((ushort)800).CopyTo(soft, 460);
            BitConverter.GetBytes((ushort)600).CopyTo(soft, 462);
            Assert.Equal(PackageResult.Success, command.SendDataToScanSoftWareSpace(soft));

            Assert.Equal(coefficients.Item2, command.ReadScanBoardData(board, Nova.SILayer.CommunicationProtocol.ThirdGenerationAddressMappingScanBoard.GGrayScaleCoefAddr, 2048).Item2);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, command.ReadScanBoardData(board, ImageQualityCommand.GrayMagnitudeAddr, 9).Item2);
            Assert.Equal(new byte[] { 0x20, 0x03, 0x58, 0x02 }, command.ReadScanSoftWareSpace(board).Item2.Skip(460).Take(4).ToArray());

            // A disconnected card makes the first of Send's checking reads fail.
            card.Connected = false;
            try
            {
                Assert.False(command.ReadScanBoardData(board, 0x02000800, 36).Item1);
            }
            finally
            {
                // Reconnected in finally so the card is left answering even if the assertion
                // throws.
                card.Connected = true;
            }
        }

        /// <summary>
        /// The green, blue and white points are fixed, with white at D65; red at 0.64, 0.33 makes
        /// the result the sRGB primaries.
        /// </summary>
        private static ColorGamut Gamut(string name, double redX, double redY)
        {
            return new ColorGamut
            {
                Name = name,
                RedPoint = new OneColorPoint { X = redX, Y = redY, Lum = 200 },
                GreenPoint = new OneColorPoint { X = 0.3, Y = 0.6, Lum = 700 },
                BluePoint = new OneColorPoint { X = 0.15, Y = 0.06, Lum = 70 },
                WhitePoint = new OneColorPoint { X = 0.3127, Y = 0.329, Lum = 970 },
            };
        }

        /// <summary>
        /// A serial controller of the Mars proxy with one receiver card on output 0.
        /// </summary>
        private static Equipment AddMarsController(string port)
        {
            // Every write is made before the equipment is added to Equipments, so a device listing
            // never sees the controller without its data.
            var mars = LCTMarsServerProxy.Instance;
            var com = new Equipment { PortName = port, ModelId = 0x1234, ModuleID = "0x10" };
            var link = new byte[512];
            link[31] = 0b0001;
            mars.WriteData(link, 0x02000000, com);
            mars.WriteData(new byte[] { 4, 1, 0, 9 }, 0x04000004, com);
            mars.WriteData(new byte[] { 0x56, 0x34 }, 0x000000, com, 0, 0, 0, 0x01);
            mars.WriteData(new byte[256], 0x08000000, com, 0, 0, 0, 0x01);
            mars.WriteData(new byte[] { 0x00, 0x01, 0x80, 0x00 }, 0x02000017, com, 0, 0, 0, 0x01);
            mars.Equipments.Add(com);
            return com;
        }

        /// <summary>
        /// Adds a controller, lists and confirms it through the view model, and returns the one
        /// board that confirm selected.
        /// </summary>
        private static AbstractEquipment SelectBoard(string port)
        {
            var com = AddMarsController(port);
            try
            {
                var viewModel = DeviceManagerWindowViewModel.Instance;
                viewModel.OnAfterRefreshOrLoad();
                viewModel.SelectedDevice = port;
                // The board scan runs on confirm when the serial controller was listed without it.
                viewModel.ConfirmSelectionsCommand.Execute(null);
                // Assert.Single fails if confirm selected no board or more than one; finally still
                // runs after the return.
                return Assert.Single(NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList);
            }
            finally
            {
                // The controller leaves the proxy so later listings do not show it, while the
                // selected board stays selected until Dispose clears the list.
                LCTMarsServerProxy.Instance.Equipments.Remove(com);
            }
        }
    }
}
