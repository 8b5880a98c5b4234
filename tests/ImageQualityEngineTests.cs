using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using BRARARIO.ControllerMode.Equipment;
using CA410;
using Common.Params;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;
using ImageQuality;
using ImageQualityEngine;
using ImageQualityEngine.Collection;
using Nova.DMLayer.Common;
using Nova.SILayer.CommunicationProtocol;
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
            // 16-bit gray depth, gamma max 4096, correction on; empty gamma tables, software space and
            // colour data.
            var capability = new byte[512];
            capability[0] = 28;
            for (int i = 0; i < 4; i++)
            {
                capability[1 + i] = 0xFF;
                capability[483 + i] = 0xF0;
            }
            capability[94] = 0x10;
            capability[473] = 0x80 | 16;
            Write(Capability, capability);
            foreach (var table in ImageQualityCommand.Gamma16BitAddr.Concat(ImageQualityCommand.Gamma18BitAddr))
            {
                Write(table, new byte[0x200]);
            }
            Write(ThirdGenerationAddressMappingScanBoard.SoftWareSpaceAddr, new byte[512]);
            Write(ImageQualityCommand.CorrectionSwitchAddr, new byte[] { 0x01 });
            Write(ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, new byte[0x100]);
        }

        public void Dispose()
        {
            _meter.Connected = true;
            ConstFunctionList.Instance.SelectBitLink = 0;
            SendScanBoardParameters.Instance.Accessor = null;
            SelectedEquipmentManager.Instance.SelectedEquipmentList = new List<AbstractEquipment>();
        }

        internal class Controller : AbstractEquipment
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
            return Run(false, types);
        }

        private static Tuple<List<Tuple<ICollectable, object>>, bool> Run(bool isColorTemperatureSpeedUp, params CollectTypeEnum[] types)
        {
            var dispatch = new DispatchHelper(new List<Tuple<CollectTypeEnum, bool>> { new Tuple<CollectTypeEnum, bool>(CollectTypeEnum.ColorTemperature, isColorTemperatureSpeedUp) });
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
    
        [Fact]
        public void ColorGamutMeasuresRedGreenBlueAndWhiteAndUploadsItsCoefficients()
        {
            var run = Run(CollectTypeEnum.ColorGamut);

            Assert.True(run.Item2);
            var result = Assert.Single(run.Item1);
            Assert.Equal(CollectTypeEnum.ColorGamut, result.Item1.CollectTypeEnum);
            var gamut = ((LEDColorGamutInfo)result.Item2).LEDColorGamnut;
            var points = new[] { gamut.RedPoint, gamut.GreenPoint, gamut.BluePoint };
            for (int c = 0; c < 3; c++)
            {
                Assert.Equal(SimulatedScreenMeter.Primaries[c][0], points[c].X, 3);
                Assert.Equal(SimulatedScreenMeter.Primaries[c][1], points[c].Y, 3);
            }
            Assert.Equal(points.Sum(x => x.Lum), gamut.WhitePoint.Lum, 3);
            var coefficient = ImageQualityEngine.Collection.Helper.Instance.GetColorGamutCoefficient(gamut, gamut, true, false, false, false);
            Assert.Equal(coefficient, Read(ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, coefficient.Length));
        }

        /// <summary>
        /// The gray tables a fine-gray run shows, as shipped with the engine: 33 levels of the
        /// 16-bit range on a 2.2 curve, and 1021 white grays.
        /// </summary>
        private static int[] ShippedGrayTables()
        {
            var levels = ImageQualityEngine.Collection.Helper.Instance.GetGammaArrayFromFile(16, false);
            Assert.Equal(33, levels.Length);
            Assert.Equal(1021, ImageQualityEngine.Collection.Helper.Instance.GetWhiteGrayFromFile(Path.Combine(ApplicationConstants.GrayGammaFilePath, "nGray_White.txt")).Length);
            ConstFunctionList.Instance.SelectBitLink = (int)ImageLink.Image22bitLink;
            return levels;
        }

        [Fact]
        public void FineGrayMeasuresEachLevelOfEachColourAndSendsItsCoefficientsToTheCard()
        {
            var levels = ShippedGrayTables();

            var run = Run(CollectTypeEnum.FineGray);

            Assert.True(run.Item2);
            var result = Assert.Single(run.Item1);
            Assert.Equal(CollectTypeEnum.FineGray, result.Item1.CollectTypeEnum);
            var fineGray = (LEDFineGrayInfo)result.Item2;
            Assert.Equal(levels.Length, fineGray.RMeasure.Length);
            Assert.Equal(SimulatedScreenMeter.Primaries[0][2], fineGray.RMeasure.Last().Lum, 3);
            Assert.Equal(fineGray.RGrayCoeffs, Read(ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr, fineGray.RGrayCoeffs.Length));
            Assert.Equal(fineGray.BGrayCoeffs, Read(ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr + 0x1000, fineGray.BGrayCoeffs.Length));
            // The LEDs give a little less than linear light below the top, so the middle level
            // gets a gain above 1 (4096) and the top exactly 1.
            Assert.True(BitConverter.ToUInt16(fineGray.GGrayCoeffs, 16 * 2) > 4096);
            Assert.Equal(4096, BitConverter.ToUInt16(fineGray.GGrayCoeffs, 32 * 2));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ColorTemperatureAfterFineGrayMovesTheWhiteTowardsD65OnTheCard(bool isSpeedUp)
        {
            ShippedGrayTables();

            var run = Run(isSpeedUp, CollectTypeEnum.FineGray, CollectTypeEnum.ColorTemperature);

            Assert.True(run.Item2);
            // The colour temperature reports to fine gray, whose result carries its coefficients.
            var result = Assert.Single(run.Item1);
            Assert.Equal(CollectStateEnum.CollectSuccess, result.Item1.CollectState);
            var fineGray = (LEDFineGrayInfo)result.Item2;
            var red = Read(ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr, 2048);
            var blue = Read(ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr + 0x1000, 2048);
            Assert.Equal(fineGray.RGrayCoeffs.Take(2048), red);
            // The simulated white (x 0.285, y 0.338) lacks red and has too much blue for D65.
            Assert.True(BitConverter.ToUInt16(red, 32 * 2) > 4096);
            Assert.True(BitConverter.ToUInt16(blue, 32 * 2) < 4096);
        }

        [Fact]
        public void AMeterThatDoesNotAnswerEndsTheRunUnsuccessfulAndUploadsNothing()
        {
            _meter.Connected = false;

            var run = Run(CollectTypeEnum.ColorGamut);

            Assert.False(run.Item2);
            Assert.Equal(CollectStateEnum.MeasureError, Assert.Single(run.Item1).Item1.CollectState);
            Assert.Equal(new byte[0x100], Read(ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, 0x100));
        }

        [Theory]
        [InlineData(0.60f, 0.35f, true, LEDColorType.Red)]
        [InlineData(0.20f, 0.70f, true, LEDColorType.Green)]
        [InlineData(0.15f, 0.08f, true, LEDColorType.Blue)]
        [InlineData(0.70f, 0.60f, false, LEDColorType.NONE)]
        public void BoundaryHelperTellsWhichPrimaryRegionAPointIsIn(float x, float y, bool isInBound, LEDColorType colorType)
        {
            bool inBound;
            LEDColorType type;
            BoundaryHelper.Instance.JudgePointValid(new PointF(x, y), out inBound, out type);

            Assert.Equal(isInBound, inBound);
            Assert.Equal(colorType, type);
        }
}
}
