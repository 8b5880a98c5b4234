/*
 * Drives the engine's measurement jobs through DispatchHelper against a SimulatedReceiverCard and
 * the simulated colour meter, then checks the job results and the bytes left on the card. The
 * constructor installs the card as the global accessor, selects a third-generation controller,
 * zeroes every wait time and writes a known starting image; Dispose puts the shared singletons
 * back, which matters because the collection attribute makes these tests share them. Run builds a
 * DispatchHelper, creates and initialises the jobs, then runs StartCollect on a worker task,
 * collecting every reported result and the final success flag. RefusingCard wraps the card to fail
 * chosen writes or capability reads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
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
        /// <summary>
        /// Base address of the 512-byte capability block; the brightness, gamma and gray-depth
        /// checks below read at offsets from it.
        /// </summary>
        private const uint Capability = ThirdGenerationAddressMappingScanBoard.ScannerCapabilityParamAddr;
        private readonly SimulatedReceiverCard _card = new SimulatedReceiverCard();
        /// <summary>
        /// The cast throws unless the light-gun command singleton is the simulated meter; tests
        /// change its Connected flag and Dispose sets it back.
        /// </summary>
        private readonly SimulatedScreenMeter _meter = (SimulatedScreenMeter)LightGunCommon.Instance.LightGunCommand;
        /// <summary>
        /// ToArray copies only the outer array, so this snapshot keeps the original row references.
        /// A test that swaps rows, as the 14-bit case does, is undone by Dispose; one that edits a
        /// row's values in place would not be.
        /// </summary>
        private static readonly double[][] _primaries = SimulatedScreenMeter.Primaries.ToArray();

        public ImageQualityEngineTests()
        {
            // Every command the engine sends goes through this accessor; tests that need refusals
            // replace it with a RefusingCard wrapping the same card.
            SendScanBoardParameters.Instance.Accessor = _card;
            SelectedEquipmentManager.Instance.SelectedEquipmentList = new List<AbstractEquipment> { new Controller() };
            var waits = ImageQualityConstConfigValue.Instance;
            // The chained assignment sets all five waits to zero, so jobs never sleep between
            // steps; one test raises the brightness wait again and Dispose resets it.
            waits.InstructThreadTime = waits.LightGunThreadTime = waits.GrayCollectThreadTime = waits.ColorGamutCollectThreadTime = waits.BrightCollectThreadTime = 0;
            // The card as it leaves the factory: gamma 2.8, full global and RGB brightness,
            // 16-bit gray depth, gamma max 4096, correction on; empty gamma tables, software space and
            // colour data.
            var capability = new byte[512];
            // Gamma is held in tenths; 28 means 2.8.
            capability[0] = 28;
            // Bytes 1-4 and 483-486 are the brightness bytes that Brightnesses reads back.
            for (int i = 0; i < 4; i++)
            {
                capability[1 + i] = 0xFF;
                capability[483 + i] = 0xF0;
            }
            capability[94] = 0x10;
            capability[473] = 0x80 | 16;
            // The whole block is written in one call, so every byte not set above starts as zero.
            Write(Capability, capability);
            // Zeroed gamma tables give FineGrayUploadsTheGammaTheCardHolds a plain background for
            // the table it expects.
            foreach (var table in ImageQualityCommand.Gamma16BitAddr.Concat(ImageQualityCommand.Gamma18BitAddr))
            {
                Write(table, new byte[0x200]);
            }
            // The failing-meter test relies on this region and the colour data below staying all
            // zero.
            Write(ThirdGenerationAddressMappingScanBoard.SoftWareSpaceAddr, new byte[512]);
            Write(ImageQualityCommand.CorrectionSwitchAddr, new byte[] { 0x01 });
            Write(ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, new byte[0x100]);
        }

        public void Dispose()
        {
            // Undoes changes to shared state made by individual tests, so the next test in the
            // collection starts from the same point.
            _meter.Connected = true;
            ImageQualityConstConfigValue.Instance.BrightCollectThreadTime = 0;
            // Copies the saved rows back into the shared array rather than replacing it, because
            // the meter reads SimulatedScreenMeter.Primaries directly.
            _primaries.CopyTo(SimulatedScreenMeter.Primaries, 0);
            // ShippedGrayTables sets this link; zero puts it back for tests that never call it.
            ConstFunctionList.Instance.SelectBitLink = 0;
            SendScanBoardParameters.Instance.Accessor = null;
            SelectedEquipmentManager.Instance.SelectedEquipmentList = new List<AbstractEquipment>();
        }

        /// <summary>
        /// Minimal equipment whose only job is to report the third-generation connection mode the
        /// engine checks for.
        /// </summary>
        internal class Controller : AbstractEquipment
        {
            public override BRARARIO.ControllerMode.EquipmentConnectionMode ConnectionMode
            {
                get { return BRARARIO.ControllerMode.EquipmentConnectionMode.ThirdGen; }
            }
        }

        private void Write(uint address, byte[] data)
        {
            // Writes straight to the simulated card, bypassing the accessor, so a RefusingCard
            // never blocks the test's own setup.
            _card.SendData(new PackageRequestV3 { ScanboardAddr = address, DataThree = data });
        }

        private byte[] Read(uint address, int length)
        {
            // Reads straight from the card as well; tests can see what the engine wrote even when
            // it went through a RefusingCard.
            return _card.ReadData(new PackageRequestV3 { ScanboardAddr = address, Length = length }, true).Data;
        }

        /// <summary>
        /// Hears a run's progress (with its DispatchHelper); the parameters of a manual run.
        /// </summary>
        private Action<DispatchHelper, ProcessDataModel> _progress;
        /// <summary>
        /// Null gives an automatic run; when set, Run passes false as StartCollect's last argument
        /// and the jobs use these values as the manual input.
        /// </summary>
        private object[] _pars;

        /// <summary>
        /// Runs the given jobs as a row's run does; the results its listener got and whether the
        /// run ended well.
        /// </summary>
        private Tuple<List<Tuple<ICollectable, object>>, bool> Run(params CollectTypeEnum[] types)
        {
            return Run(false, types);
        }

        /// <summary>
        /// The constructor list always carries the colour-temperature speed-up flag, even when no
        /// colour-temperature job is created.
        /// </summary>
        private Tuple<List<Tuple<ICollectable, object>>, bool> Run(bool isColorTemperatureSpeedUp, params CollectTypeEnum[] types)
        {
            var dispatch = new DispatchHelper(new List<Tuple<CollectTypeEnum, bool>> { new Tuple<CollectTypeEnum, bool>(CollectTypeEnum.ColorTemperature, isColorTemperatureSpeedUp) });
            foreach (var type in types)
            {
                dispatch.CreateCollect(type, _pars);
            }
            // The progress listener is wrapped so each test's callback also receives the
            // dispatcher and can call SetCollectStatus in the middle of a run.
            var init = dispatch.InitCollect(progress => _progress?.Invoke(dispatch, progress), 60);
            // Every job must report a successful initialisation, or the test fails before anything
            // is measured.
            Assert.All(init, x => Assert.True(x.Item2));
            var results = new List<Tuple<ICollectable, object>>();
            bool? isSuccess = null;
            // StartCollect runs on a worker task; the test fails if it has not returned within 60
            // seconds. The finishing callback stores the success flag, and isSuccess.Value throws
            // if that callback never ran.
            Assert.True(Task.Run(() => dispatch.StartCollect((collect, data, message) => results.Add(new Tuple<ICollectable, object>(collect, data)), ok => isSuccess = ok, _pars == null)).Wait(TimeSpan.FromSeconds(60)));
            return new Tuple<List<Tuple<ICollectable, object>>, bool>(results, isSuccess.Value);
        }

        [Fact]
        public void StartCollectReturnsWhenItsJobsHaveEndedAndEndsOnTheCallersThreadThoughTheListenerThrows()
        {
            var dispatch = new DispatchHelper();
            dispatch.CreateCollect(CollectTypeEnum.Brightness);
            dispatch.InitCollect(progress => { }, 60);
            var run = Task.Run(() =>
            {
                // Records the worker thread's id before starting; the finishing callback stores
                // the id of the thread it ran on.
                int caller = Environment.CurrentManagedThreadId, ended = 0;
                // Every result the listener receives throws, yet StartCollect must still return
                // and call the finishing callback on this same thread.
                dispatch.StartCollect((collect, data, message) => throw new InvalidOperationException(), ok => ended = Environment.CurrentManagedThreadId, true);
                return ended == caller;
            });

            Assert.True(run.Wait(TimeSpan.FromSeconds(60)) && run.Result);
        }

        [Fact]
        public void StopReachesTheColourTemperatureRunningBehindFineGray()
        {
            ShippedGrayTables();
            int whites = 0;
            // whites++ == 0 stops the run only at the first white gray line. The later check that
            // whites is 1 shows no further white lines were reported by either job after the stop.
            _progress = (dispatch, progress) =>
            {
                if ((progress.Value as GrayLineDataModel)?.ColorType == LEDColorType.White && whites++ == 0)
                    dispatch.SetCollectStatus(CollectStatus.Stop);
            };

            var run = Run(CollectTypeEnum.FineGray, CollectTypeEnum.ColorTemperature);

            Assert.False(run.Item2);
            Assert.Equal(1, whites);
        }

        [Fact]
        public void StopDuringFineGrayLeavesTheColourTemperatureBehindItAlone()
        {
            ShippedGrayTables();
            var command = ImageQualityCommon.Instance.ImageQualityCommand;
            command.SetGlobalBrightness(3000);
            command.SetRGBBrightness(Tuple.Create(4095u, 2048u, 3000u));
            // Range 3..514 cast to byte wraps after 255, giving a non-zero pattern that differs
            // from the zeroed tables set up by the constructor.
            foreach (var table in ImageQualityCommand.Gamma18BitAddr)
            {
                Write(table, Enumerable.Range(3, 0x200).Select(i => (byte)i).ToArray());
            }
            // Takes a snapshot of bytes 0-4, bytes 483-486 and both 18-bit gamma tables.
            Func<byte[]> card = () => Read(Capability, 5).Concat(Read(Capability + 483, 4)).Concat(ImageQualityCommand.Gamma18BitAddr.SelectMany(x => Read(x, 0x200))).ToArray();
            var before = card();
            byte[] stopped = null;
            _progress = (dispatch, progress) =>
            {
                // The snapshot is taken once, right after the first gray line is seen and the stop
                // is requested. Equality with the earlier snapshot shows the card was untouched by
                // then.
                if (progress.Value is GrayLineDataModel && stopped == null)
                {
                    dispatch.SetCollectStatus(CollectStatus.Stop);
                    stopped = card();
                }
            };

            Assert.False(Run(CollectTypeEnum.FineGray, CollectTypeEnum.ColorTemperature).Item2);
            Assert.Equal(before, stopped);
        }

        [Fact]
        public void FastColourTemperatureWithoutFineGrayEndsTheRunFailed()
        {
            // The speed-up flag is set but no fine-gray job runs; the single colour-temperature
            // result must be Canceled and the run must fail.
            var run = Run(true, CollectTypeEnum.ColorTemperature);

            Assert.False(run.Item2);
            Assert.Equal(CollectStateEnum.Canceled, Assert.Single(run.Item1).Item1.CollectState);
        }

        [Fact]
        public void LowGrayMGGivenNoTablesGivesNoResult()
        {
            // With no tables loaded, the job still succeeds but reports null data.
            var run = Run(CollectTypeEnum.LowGrayMG);

            Assert.True(run.Item2);
            Assert.Null(Assert.Single(run.Item1).Item2);
        }

        [Fact]
        public void BrightnessReadsThePeakBeforeAndAfterCorrectionAndStoresItOnTheCard()
        {
            var run = Run(CollectTypeEnum.Brightness);

            Assert.True(run.Item2);
            var result = Assert.Single(run.Item1);
            Assert.Equal(CollectTypeEnum.Brightness, result.Item1.CollectTypeEnum);
            var bright = (LEDBrightInfo)result.Item2;
            // Column 2 of each primary is its luminance, so the white is their sum.
            double white = SimulatedScreenMeter.Primaries.Sum(x => x[2]);
            Assert.Equal(Math.Round(white), bright.BeforeCorrectBrightness);
            // The before value is the rounded white. After correction the simulated meter scales
            // the reading by CorrectionLoss, and that product is rounded.
            Assert.Equal(Math.Round(white * SimulatedScreenMeter.CorrectionLoss), bright.AfterCorrectBrightness);
            var software = Read(ThirdGenerationAddressMappingScanBoard.SoftWareSpaceAddr, 512);
            // The card keeps the corrected peak as a little-endian 16-bit value at bytes 460-461
            // of the software space, truncated by the int cast rather than rounded.
            Assert.Equal((int)(white * SimulatedScreenMeter.CorrectionLoss), software[460] | software[461] << 8);
            // The job must switch self-test mode back to 0 when it finishes.
            Assert.Equal(0, Read(ImageQualityCommand.SelfTestModeAddr, 1)[0]);
        }

        [Fact]
        public async Task BrightnessStoppedBeforeItReadsTheCardLeavesTheCardAsItWas()
        {
            // A 1000 ms brightness wait leaves the job sleeping when the stop arrives 200 ms
            // later, before it has read the card.
            ImageQualityConstConfigValue.Instance.BrightCollectThreadTime = 1000;
            var before = Read(Capability, 512);
            var dispatch = new DispatchHelper();
            dispatch.CreateCollect(CollectTypeEnum.Brightness);
            dispatch.InitCollect(progress => { }, 60);
            // Null listener and finisher: this test checks only the card, not the reported
            // results.
            var run = Task.Run(() => dispatch.StartCollect(null, null, true));
            await Task.Delay(200);
            dispatch.SetCollectStatus(CollectStatus.Stop);

            await run.WaitAsync(TimeSpan.FromSeconds(60));
            Assert.Equal(before, Read(Capability, 512));
        }
    
        [Fact]
        public void ColorGamutMeasuresRedGreenBlueAndWhiteAndUploadsItsCoefficients()
        {
            // An assessment leaves a gamut matrix on (here red and green swapped); the job measures the LEDs.
            ImageQualityCommon.Instance.ImageQualityCommand.UpLoadColorAdjustCoefficient(true, new short[] { 0, 4096, 0, 4096, 0, 0, 0, 0, 4096 });

            var run = Run(CollectTypeEnum.ColorGamut);

            Assert.True(run.Item2);
            var result = Assert.Single(run.Item1);
            Assert.Equal(CollectTypeEnum.ColorGamut, result.Item1.CollectTypeEnum);
            var gamut = ((LEDColorGamutInfo)result.Item2).LEDColorGamnut;
            var points = new[] { gamut.RedPoint, gamut.GreenPoint, gamut.BluePoint };
            for (int c = 0; c < 3; c++)
            {
                // Each measured primary must match the simulated one to three decimals in x and y,
                // so the swapped matrix did not affect the measurement.
                Assert.Equal(SimulatedScreenMeter.Primaries[c][0], points[c].X, 3);
                Assert.Equal(SimulatedScreenMeter.Primaries[c][1], points[c].Y, 3);
            }
            Assert.Equal(points.Sum(x => x.Lum), gamut.WhitePoint.Lum, 3);
            // The expected coefficients are recomputed from the measured gamut as both source and
            // target, and the same bytes must appear on the card.
            var coefficient = ImageQualityEngine.Collection.Helper.Instance.GetColorGamutCoefficient(gamut, gamut, true, false, false, false);
            Assert.Equal(coefficient, Read(ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, coefficient.Length));
        }

        /// <summary>
        /// The capability bytes that hold the gamma and the brightnesses a job raises (0-4 and 483-486).
        /// </summary>
        private byte[] Brightnesses() => Read(Capability, 5).Concat(Read(Capability + 483, 4)).ToArray();

        [Fact]
        public void ManualColorGamutRestoresTheBrightnessItRaised()
        {
            var command = ImageQualityCommon.Instance.ImageQualityCommand;
            command.SetGlobalBrightness(3000);
            command.SetRGBBrightness(Tuple.Create(4095u, 2048u, 3000u));
            // Brightness is lowered first, so a job that raises it and does not restore it would
            // change these bytes.
            var before = Brightnesses();
            // Setting _pars makes Run start a manual run with the measured gamut as input.
            _pars = new object[] { ImageQualityRightTests.MeasuredGamut() };

            Assert.True(Run(CollectTypeEnum.ColorGamut).Item2);

            Assert.Equal(before, Brightnesses());
        }

        /// <summary>
        /// The gray tables a fine-gray run shows, as shipped with the engine: 33 levels of the
        /// 16-bit range on a 2.2 curve, and 1021 white grays.
        /// </summary>
        private static int[] ShippedGrayTables()
        {
            // Loads the 16-bit level table and asserts the shipped files still hold 33 levels and
            // 1021 white grays; tests that expect these counts depend on this.
            var levels = ImageQualityEngine.Collection.Helper.Instance.GetGammaArrayFromFile(16, false);
            Assert.Equal(33, levels.Length);
            Assert.Equal(1021, ImageQualityEngine.Collection.Helper.Instance.GetWhiteGrayFromFile(Path.Combine(ApplicationConstants.GrayGammaFilePath, "nGray_White.txt")).Length);
            // Dispose resets this link to 0.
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
            // The top level of red is full red, so its measured luminance equals red's simulated
            // luminance.
            Assert.Equal(SimulatedScreenMeter.Primaries[0][2], fineGray.RMeasure.Last().Lum, 3);
            Assert.Equal(fineGray.RGrayCoeffs, Read(ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr, fineGray.RGrayCoeffs.Length));
            // Blue's coefficients sit 0x1000 bytes above red's.
            Assert.Equal(fineGray.BGrayCoeffs, Read(ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr + 0x1000, fineGray.BGrayCoeffs.Length));
            // The LEDs give a little less than linear light below the top, so the middle level
            // gets a gain above 1 (4096) and the top exactly 1.
            Assert.True(BitConverter.ToUInt16(fineGray.GGrayCoeffs, 16 * 2) > 4096);
            // Coefficients are little-endian 16-bit per level; with 33 levels, index 16 is the
            // middle and 32 the top.
            Assert.Equal(4096, BitConverter.ToUInt16(fineGray.GGrayCoeffs, 32 * 2));
        }

        /// <summary>
        /// The simulated card refusing the writes at one address.
        /// </summary>
        private class RefusingCard : IDataAccessor
        {
            public SimulatedReceiverCard Card;
            public uint Refused;
            /// <summary>
            /// Each full 512-byte capability read uses up one unit. With a budget of 1, the first
            /// such read passes (1 &lt;= 0 is false, leaving 0) and the second fails (0 &lt;= 0).
            /// The default int.MaxValue never runs out in practice.
            /// </summary>
            public int CapabilityReads = int.MaxValue;
            /// <summary>
            /// Only the address is checked, so refusing RGrayScaleCoefAddr does not block blue's
            /// table at +0x1000.
            /// </summary>
            public PackageResult SendData(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000, bool X6 = false) => ((PackageRequestV3)package).ScanboardAddr == Refused ? PackageResult.Failed : Card.SendData(package);
            public PackageResult SendBinData(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false) => Card.SendBinData(package);
            public PackageReadResult ReadData(PackageRequestV3 package, bool isPublicDevice, AbstractEquipment equipment = null, int timeout = 30000) => package.ScanboardAddr == Capability && package.Length == 512 && CapabilityReads-- <= 0 ? new PackageReadResult { State = PackageResult.Failed } : Card.ReadData(package, isPublicDevice);
        }

        [Fact]
        public void FineGrayFailsWhenTheCardRefusesItsCoefficients()
        {
            ShippedGrayTables();
            // Refuses the red coefficient write, so the job must end with CollectFailure.
            SendScanBoardParameters.Instance.Accessor = new RefusingCard { Card = _card, Refused = ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr };

            var run = Run(CollectTypeEnum.FineGray);

            Assert.False(run.Item2);
            Assert.Equal(CollectStateEnum.CollectFailure, Assert.Single(run.Item1).Item1.CollectState);
        }

        [Fact]
        public void ColorTemperatureAfterFineGrayMovesTheWhiteTowardsD65OnTheCard()
        {
            ShippedGrayTables();

            // With both jobs, only one result arrives, reported under fine gray.
            var run = Run(CollectTypeEnum.FineGray, CollectTypeEnum.ColorTemperature);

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
            // The next round measures as many whites as this one.
            Assert.Equal(1021, fineGray.LutWhiteLength[0]);
        }

        [Theory]
        [InlineData(16)]
        [InlineData(14)]
        public void FastColorTemperatureAfterFineGrayBringsEveryLevelToTheTargetWhite(int grayDepth)
        {
            var levels = ShippedGrayTables();
            var command = ImageQualityCommon.Instance.ImageQualityCommand;
            if (grayDepth == 14)
            {
                // A 14-bit screen with Rec.709-like LEDs, turned down.
                Write(ImageQualityCommand.GrayDepthAddr, new byte[] { 0x80 | 14 });
                // Replaces the three primary rows (x, y, luminance) with new ones; Dispose copies
                // the originals back.
                new[] { new[] { 0.64, 0.33, 200.0 }, new[] { 0.30, 0.60, 600.0 }, new[] { 0.15, 0.06, 70.0 } }.CopyTo(SimulatedScreenMeter.Primaries, 0);
                command.SetGlobalBrightness(3000);
                command.SetRGBBrightness(Tuple.Create(4095u, 2048u, 3000u));
            }

            Assert.True(Run(true, CollectTypeEnum.FineGray, CollectTypeEnum.ColorTemperature).Item2);

            // Each level's white at full brightness, as a 16-bit code (the depth the run leaves).
            command.SetGlobalBrightness(4095);
            command.SetRGBBrightness(Tuple.Create(4095u, 4095u, 4095u));
            var judge = ImageQualityConstConfigValue.Instance;
            // Starts from index 1, skipping the first level.
            for (int level = 1; level < levels.Length; level++)
            {
                command.ForceToScreen(LEDColorType.White, levels[level]);
                // The meter returns chromaticity x and y, so X/Y is x/y and Z/Y is (1-x-y)/y. D65
                // at x 0.3127, y 0.3290 gives 0.9505 and 1.0891, the divisors used here.
                Assert.True(_meter.Read(out var white));
                // X and Z over Y against D65's (0.9505, 1.0891).
                Assert.InRange(white.Item1 / white.Item2 / 0.9505, 1 - judge.Tempreture_JudgeX, 1 + judge.Tempreture_JudgeX);
                Assert.InRange((1 - white.Item1 - white.Item2) / white.Item2 / 1.0891, 1 - judge.Tempreture_JudgeZ, 1 + judge.Tempreture_JudgeZ);
            }
        }

        [Fact]
        public void AMeterThatDoesNotAnswerEndsBrightnessAndGamutInErrorAndUploadsNothing()
        {
            // With the meter silent, both jobs must end in Error and nothing may be written to the
            // card.
            _meter.Connected = false;

            var run = Run(CollectTypeEnum.Brightness, CollectTypeEnum.ColorGamut);

            Assert.False(run.Item2);
            Assert.Equal(2, run.Item1.Count);
            Assert.All(run.Item1, x => Assert.Equal(CollectStateEnum.Error, x.Item1.CollectState));
            // The constructor zeroed these regions, so any upload would show here.
            Assert.Equal(new byte[512], Read(ThirdGenerationAddressMappingScanBoard.SoftWareSpaceAddr, 512));
            Assert.Equal(new byte[0x100], Read(ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, 0x100));
        }

        [Fact]
        public void ColorGamutFailsWhenTheCardStopsAnsweringItsCapabilityReads()
        {
            // A budget of 1 lets the first full capability read through and fails the next, which
            // must end the job with MeasureError.
            SendScanBoardParameters.Instance.Accessor = new RefusingCard { Card = _card, CapabilityReads = 1 };

            var run = Run(CollectTypeEnum.ColorGamut);

            Assert.False(run.Item2);
            Assert.Equal(CollectStateEnum.MeasureError, Assert.Single(run.Item1).Item1.CollectState);
        }

        [Theory]
        [InlineData(CollectTypeEnum.FineGray)]
        [InlineData(CollectTypeEnum.FineGray, CollectTypeEnum.ColorTemperature)]
        public void FineGrayUploadsTheGammaTheCardHolds(params CollectTypeEnum[] jobs)
        {
            ShippedGrayTables();
            // 2.85: 28 tenths and the half-step bit 0x40.
            Write(Capability, new byte[] { 0x5C });

            Assert.True(Run(jobs).Item2);

            // The expected table for gamma 2.85, written little-endian into the first 18-bit table
            // on the card.
            var table = ImageQualityEngine.Collection.Helper.Instance.Get22BitGammaTable(false, 4096, 18, 2.85f, 0);
            Assert.Equal(table.SelectMany(x => new[] { (byte)x, (byte)(x >> 8) }), Read(ImageQualityCommand.Gamma18BitAddr[0], table.Length * 2));
        }

        [Theory]
        [InlineData(CollectTypeEnum.FineGray)]
        [InlineData(CollectTypeEnum.FineGray, CollectTypeEnum.ColorTemperature)]
        [InlineData(CollectTypeEnum.ColorGamut)]
        public void AJobWhosePreparationFailsRestoresTheBrightness(params CollectTypeEnum[] jobs)
        {
            ShippedGrayTables();
            var command = ImageQualityCommon.Instance.ImageQualityCommand;
            command.SetGlobalBrightness(3000);
            command.SetRGBBrightness(Tuple.Create(4095u, 2048u, 3000u));
            var before = Brightnesses();
            // Refusing the correction switch makes each job's preparation fail after it may have
            // raised the brightness; the nine bytes must then match those read before the run.
            SendScanBoardParameters.Instance.Accessor = new RefusingCard { Card = _card, Refused = ImageQualityCommand.CorrectionSwitchAddr };

            Assert.False(Run(jobs).Item2);
            Assert.Equal(before, Brightnesses());
        }

        [Fact]
        public void ManualColorGamutFailsWhenTheCardRefusesItsCoefficients()
        {
            _pars = new object[] { ImageQualityRightTests.MeasuredGamut() };
            // Refuses the coefficient upload of a manual run, which must end with MeasureError.
            SendScanBoardParameters.Instance.Accessor = new RefusingCard { Card = _card, Refused = ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr };

            var run = Run(CollectTypeEnum.ColorGamut);

            Assert.False(run.Item2);
            Assert.Equal(CollectStateEnum.MeasureError, Assert.Single(run.Item1).Item1.CollectState);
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
            // The last case has x + y above 1, outside any chromaticity, so it is neither in
            // bounds nor any primary.
            BoundaryHelper.Instance.JudgePointValid(new PointF(x, y), out inBound, out type);

            Assert.Equal(isInBound, inBound);
            Assert.Equal(colorType, type);
        }
}
}
