using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using BRARARIO.ControllerMode.Equipment;
using CA410;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;
using ImageQuality;
using ImageQualityEngine;
using ImageQualityEngine.Collection;
using Nova.SILayer.CommunicationProtocol;
using ProtocalLibComomon;
using ScanBoardAccessor;
using StandIns;
using ThirdGenProtocolLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 015: the measurement jobs, run by the engine's DispatchHelper against the simulated card
    /// and the colour meter that measures it.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ImageQualityEngineTests : IDisposable
    {
        private const uint Capability = ThirdGenerationAddressMappingScanBoard.ScannerCapabilityParamAddr;
        private readonly SimulatedReceiverCard _card = new SimulatedReceiverCard();
        private readonly SimulatedScreenMeter _meter = (SimulatedScreenMeter)LightGunCommon.Instance.LightGunCommand;

        public ImageQualityEngineTests()
        {
            SendScanBoardParameters.Instance.Accessor = _card;
            SelectedEquipmentManager.Instance.SelectedEquipmentList = new List<AbstractEquipment> { new Controller() };
            var waits = ImageQualityConstConfigValue.Instance;
            waits.InstructThreadTime = waits.LightGunThreadTime = waits.GrayCollectThreadTime = waits.ColorGamutCollectThreadTime = waits.BrightCollectThreadTime = 0;
            // The card as it leaves the factory: gamma 2.8, full global and RGB brightness,
            // 16-bit gray depth, correction on; empty software space and colour data.
            var capability = new byte[512];
            capability[0] = 28;
            for (int i = 0; i < 4; i++)
            {
                capability[1 + i] = 0xFF;
                capability[483 + i] = 0xF0;
            }
            capability[473] = 0x80 | 16;
            Write(Capability, capability);
            Write(ThirdGenerationAddressMappingScanBoard.SoftWareSpaceAddr, new byte[512]);
            Write(ImageQualityCommand.CorrectionSwitchAddr, new byte[] { 0x01 });
            Write(ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, new byte[0x100]);
        }

        public void Dispose()
        {
            _meter.Connected = true;
            SendScanBoardParameters.Instance.Accessor = null;
            SelectedEquipmentManager.Instance.SelectedEquipmentList = new List<AbstractEquipment>();
        }

        private class Controller : AbstractEquipment
        {
            public override BRARARIO.ControllerMode.EquipmentConnectionMode ConnectionMode
            {
                get { return BRARARIO.ControllerMode.EquipmentConnectionMode.ThirdGen; }
            }
        }

        private void Write(uint address, byte[] data)
        {
            _card.SendData(new PackageRequestV3 { ScanboardAddr = address, DataThree = data });
        }

        private byte[] Read(uint address, int length)
        {
            return _card.ReadData(new PackageRequestV3 { ScanboardAddr = address, Length = length }, true).Data;
        }

        /// <summary>
        /// Runs the given jobs as a row's run does; the results its listener got and whether the
        /// run ended well.
        /// </summary>
        private static Tuple<List<Tuple<ICollectable, object>>, bool> Run(params CollectTypeEnum[] types)
        {
            var dispatch = new DispatchHelper();
            foreach (var type in types)
            {
                dispatch.CreateCollect(type);
            }
            var init = dispatch.InitCollect(progress => { }, 60);
            Assert.All(init, x => Assert.True(x.Item2));
            var results = new List<Tuple<ICollectable, object>>();
            bool? isSuccess = null;
            using (var ended = new ManualResetEventSlim())
            {
                dispatch.StartCollect((collect, data, message) => results.Add(new Tuple<ICollectable, object>(collect, data)), ok =>
                {
                    isSuccess = ok;
                    ended.Set();
                }, true);
                Assert.True(ended.Wait(TimeSpan.FromSeconds(60)));
            }
            return new Tuple<List<Tuple<ICollectable, object>>, bool>(results, isSuccess.Value);
        }

        [Fact]
        public void BrightnessReadsThePeakBeforeAndAfterCorrectionAndStoresItOnTheCard()
        {
            var run = Run(CollectTypeEnum.Brightness);

            Assert.True(run.Item2);
            var result = Assert.Single(run.Item1);
            Assert.Equal(CollectTypeEnum.Brightness, result.Item1.CollectTypeEnum);
            var bright = (LEDBrightInfo)result.Item2;
            double white = SimulatedScreenMeter.Primaries.Sum(x => x[2]);
            Assert.Equal(Math.Round(white), bright.BeforeCorrectBrightness);
            Assert.Equal(Math.Round(white * SimulatedScreenMeter.CorrectionLoss), bright.AfterCorrectBrightness);
            var software = Read(ThirdGenerationAddressMappingScanBoard.SoftWareSpaceAddr, 512);
            Assert.Equal((int)(white * SimulatedScreenMeter.CorrectionLoss), software[460] | software[461] << 8);
            Assert.Equal(0, Read(ImageQualityCommand.SelfTestModeAddr, 1)[0]);
        }
    }
}
