/*
 * Tests the SM16719 plug-in along the host's path. Each test builds the plug-in through
 * ChipFactoryHelper over the card the base class supplies, then checks what the plug-in leaves on
 * that card or sends to the simulated card: its capability calculator, register presets, packages,
 * read-back parser, stream patches and extend view model. The read-back test builds its input from
 * packages the same plug-in made, so the package layout and the parser are checked against each
 * other. All classes in the "ReceiverCardInstance" collection share card singletons, and xUnit
 * runs the tests of one collection one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chip_SM16719_Pro.SupportFrequency;
using Chip_SM16719_Pro.ViewModel;
using ChipCommon.Enums;
using ChipCommon.Factory;
using ChipCommon.Model;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using FourthGenProtocolLib;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.XxController;
using PDLayer.Bin;
using ScanBoardAccessor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 011 SM16719 through the host's path: the plug-in made by ChipFactoryHelper over the
    /// program's card, no chip page shown (IsSending), the simulated card as the Accessor, and the
    /// host's 2.1 frame-rate block length (8192 bytes).
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipSM16719Tests : ChipHostTestBase
    {
        /// <summary>
        /// The static constructor registers the plug-in under this code and NewChip asks the
        /// factory for it, so both must use the same value.
        /// </summary>
        private const int ChipCode = 133;
        /// <summary>
        /// The size of one frame rate's block in the card's read-back data; CardBlock builds blocks
        /// of this size, and the short-read case uses one byte fewer.
        /// </summary>
        private const int BlockLength = 8192;

        /// <summary>
        /// Runs once, before the first instance is made, so the factory knows the code before any
        /// NewChip call.
        /// </summary>
        static ChipSM16719Tests()
        {
            ChipFactoryHelper.RegisterChip(ChipCode, 0, typeof(Chip_SM16719));
        }

        /// <summary>
        /// One 32-scan module over 24 register groups (refresh multiple code 0: 16, P 1); DCLK unit
        /// cycle 10 (12.5 MHz); blank 100; 160 shift units (10 chips).
        /// </summary>
        public ChipSM16719Tests() : base(SerialCard(ChipCode, 24, 160))
        {
            // This is a shared singleton, so it is set again for each test after the base
            // constructor has built the card.
            ConstValue.Instance.OneFrequencyDataLenghtOfV2_1 = BlockLength;
        }

        /// <summary>
        /// Supplies the class's chip code, so tests only list frame rates; each rate becomes one
        /// capability in CardParam.
        /// </summary>
        private Chip_SM16719 NewChip(params float[] frameRates)
        {
            return NewChip<Chip_SM16719>(ChipCode, frameRates);
        }

        [Fact]
        public void Host_MakesThePluginWithACapabilityPerFrameRate()
        {
            // Two rates give two capabilities, kept in the order given.
            var chip = NewChip(60, 120);

            Assert.Same(chip, ChipCommon.ConstValue.NowSelectChipCommon);
            Assert.Equal("SM16719", chip.ChipPlugin.ChipName);
            Assert.Equal(FreVerionEnum.YS, chip.ChipPlugin.VsFreqVersion);
            Assert.Equal(2f, chip.VsFreqVersion);
            Assert.Equal(new[] { 60f, 120f }, chip.CardParam.Select(cap => cap.GetFrequencyModel().FixedValue));
            // The second frame rate's register set has one entry for each of the card's 24
            // register groups.
            Assert.Equal(24, chip.Register[1].Registers.Count);
        }

        [Fact]
        public void Calculator_FillsTheCardAndTheRegisters()
        {
            // With no rates listed, the test works on the first capability.
            var capability = NewChip().CardParam[0];

            capability.UpdateCapability(60);
            var param = _card.ConstData.CapabilityParam;
            var groups = _card.ConstData.ChipRegisterGroups;
            // 16 refreshes a frame; a scan line gets (16.57 ms x 125 - 20 x 10) / 16 / 32 / 10 - 10
            // = 394 DCLK units of GCLKs, so a frame shows 394 x 16 = 6304 grays: 12 bits, 256
            // GCLKs a scan line in a refresh, lit 62.91 % of the frame.
            Assert.Equal(16u, param.RefNumPerVs);
            Assert.Equal(960, capability.RefreshRate);
            Assert.Equal(394u, param.TotalGclkUintCountPerScan);
            // 394 x 16 = 6304 grays, stored as the highest gray, 6303.
            Assert.Equal(6303u, param.MaxGamma);
            // The depth is the largest power of two that fits: 4096 <= 6304 < 8192, so 12 bits.
            Assert.Equal(12, capability.GrayDepth);
            // 2^12 grays spread over 16 refreshes give 4096 / 16 = 256 GCLKs a scan line.
            Assert.Equal(256u, param.GclkCountPerScan);
            Assert.Equal(62.91m, capability.BrightEfficiency);
            // With P at 1 the GCLK equals the 12.5 MHz DCLK; P 2 gives 25.00 MHz in the preset
            // test.
            Assert.Equal("12.50MHz", capability.GclkFreq);
            Assert.Equal(60, capability.StartRefresh);
            // LittleRef 15; RCLK 256 as 0x01, 0x00; 10 chips as 9.
            Assert.Equal(new uint[] { 15, 1, 0, 9 }, groups.Skip(2).Take(4).Select(group => group.Red));
        }

        [Fact]
        public void PresetValues_RoundTripThroughTheRegisters()
        {
            var capability = NewChip().CardParam[0];
            var groups = _card.ConstData.ChipRegisterGroups;

            // The item whose value is 4 refreshes; register 1 stores it as code 2.
            capability.RefershMult1 = capability.RefershMult1_ItemSourse.First(item => (int)item.Value == 4);
            capability.P = 2;
            capability.LowGrayHighRefLab = 4;
            capability.FrequencyDoublingEn = true;

            // Register 1: refresh code 2 (bits 1..0), P - 1 (4..2), doubling (5), log2 4 (7..6).
            Assert.Equal(0b10_1_001_10u, groups[1].Red & 0xFF);
            // The chosen multiple sets the refreshes a frame directly, down from 16 to 4.
            Assert.Equal(4u, _card.ConstData.CapabilityParam.RefNumPerVs);
            Assert.Equal("25.00MHz", capability.GclkFreq);
            Assert.Equal(240, capability.StartRefresh);
            // Doubling doubles the grays: (1607 x 2 x 4 - 1) x 2.
            Assert.Equal(25710u, _card.ConstData.CapabilityParam.MaxGamma);
            // 25710 + 1 grays lie between 2^14 and 2^15, so the depth is 14 bits.
            Assert.Equal(14, capability.GrayDepth);

            // Writes register 1 directly to test the decoding: code 3 is the multiple 2, P - 1 = 0
            // gives P 1, clear bit 5 turns doubling off, and 1 in bits 7..6 is 2^1.
            capability.Registers[1].R = 0b01_0_000_11;
            capability.UpdateReceiverCardToUIParam();
            Assert.Equal(2, capability.RefershMult1.Value);
            Assert.Equal(1, capability.P);
            Assert.False(capability.FrequencyDoublingEn);
            Assert.Equal(2, capability.LowGrayHighRefLab);
        }

        [Fact]
        public void ParameterChange_ReachesTheOtherFrameRates()
        {
            var chip = NewChip(60, 120);
            // SelectIndex picks the capability whose value SynAllFreParam copies to the others.
            chip.SelectIndex = 1;
            chip.CardParam[1].BlankTime = 300;

            chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
            Assert.Equal(300, chip.CardParam[0].BlankTime);

            // Nothing is copied while a value is being edited.
            chip.CardParam[1].BlankTime = 400;
            ConstValue.Instance.IsEditing = true;
            chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
            Assert.Equal(300, chip.CardParam[0].BlankTime);
        }

        [Fact]
        public void Packages_OneBlockPerFrameRateThenTheCommandsAndTheColourGamut()
        {
            var chip = NewChip(60, 120);
            // One mode whose coefficient has a colour gamut, so that gamut's bytes become the last
            // block.
            _card.Modes = new List<string> { "Mode1" };
            _card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Add(new OneMutiModePreciseGrayscaleCoef
            {
                ModeName = "Mode1",
                PreciseGrayscaleCoefsList = new List<PreciseGrayscaleCoef> { new PreciseGrayscaleCoef { IsHaveColorGamut = true, ColorManageData = new byte[] { 5, 1, 2 } } },
            });

            // The two frame-rate blocks sit 0x2000 (8192, the block length) apart, before the
            // three command blocks and the gamut.
            var blocks = chip.GetPackages<Block>();

            Assert.Equal(new uint[] { 0x37000000, 0x37002000, 0x02000082, 0x010000C1, 0x3A000000 }, blocks.Select(block => block.RegisterAddr));
            // Each block: the frame period in 8 ns ticks (125 MHz / 60 = 0x1FCA05) and the 2.1
            // mark over the CBB area, then the registers from byte 1024 (value, complement, 0, 0,
            // V): register 2 holds LittleRef 15.
            Assert.Equal(2048, blocks[0].Data.Length);
            Assert.Equal(new byte[] { 0x05, 0xCA, 0x1F, 0x21 }, blocks[0].Data.Take(4).ToArray());
            // 125 MHz / 120 = 1041666 = 0x0FE502, in the same three little-endian bytes and
            // followed by the same mark.
            Assert.Equal(new byte[] { 0x02, 0xE5, 0x0F, 0x21 }, blocks[1].Data.Take(4).ToArray());
            // Register 2's record: value 15 as two little-endian bytes, then its 16-bit complement
            // 0xFFF0, also little-endian.
            Assert.Equal(new byte[] { 15, 0, 0xF0, 0xFF, 0, 0, 0, 0 }, blocks[0].Data.Skip(1024 + 2 * 8).Take(8).ToArray());
            Assert.Equal(new byte[] { 5 }, blocks[2].Data);
            Assert.Equal(5000, blocks[3].OverTime);
            Assert.Equal(new byte[] { 5, 1, 2 }, blocks[4].Data);

            // The same packages as V4 requests: tag 169 carries the frame-rate blocks at offsets 0
            // and 8192.
            var requests = chip.GetPackages<PackageRequestV4>();
            Assert.Equal(new[] { "169 0", "169 8192", "160 130", "163 -1" }, requests.Select(request => $"{request.TagAddr} {request.Offset}"));
        }

        /// <summary>
        /// An 8192-byte card block of a frame rate: the 2048 bytes of its package, then the
        /// deltaE, R/B and G si-gray tables (2048 bytes each, filled with 1, 2 and 3).
        /// </summary>
        private static byte[] CardBlock(byte[] package)
        {
            var block = new byte[BlockLength];
            Array.Copy(package, block, package.Length);
            // The tables start at 2048, 4096 and 6144, and the last ends exactly at 8192; a
            // package longer than 2048 bytes would be partly overwritten by the first table.
            for (int table = 1; table <= 3; table++)
            {
                Array.Fill(block, (byte)table, table * 2048, 2048);
            }
            return block;
        }

        [Fact]
        public void ReadBack_TakesEachValidBlockIntoTheNextFrameRate()
        {
            // The packages of a 60/120 Hz chip, whose two blocks the read-back should recover.
            var blocks = NewChip(60, 120).GetPackages<Block>();
            // The send ends with IsSending off; the host shows no chip page here.
            CommonConstValue.Instance.IsSending = true;
            // A block of 60 Hz, one with no 2.1 head (skipped), one of 120 Hz.
            var data = CardBlock(blocks[0].Data).Concat(new byte[BlockLength]).Concat(CardBlock(blocks[1].Data)).ToArray();
            // A new chip with rates 50 and 50, so any recovered rate shows as a change.
            var chip = NewChip(50, 50);
            // AnalysisChipRelatedData takes the card by ref, so a local copy of the field is
            // passed.
            var card = _card;

            chip.AnalysisChipRelatedData(new CabinetConvertHelper.RecviverCardReadParam { ChipAutoAdjustRefreshData = data }, ref card);

            // The zero block in the middle is skipped, so 120 Hz fills the second slot rather than
            // the third.
            Assert.Equal(new[] { 60f, 120f }, chip.FrequencyDefaults.Select(frequency => frequency.FixedValue));
            Assert.All(chip.FrequencyDefaults, frequency => Assert.Equal(FrequencyTypeEnum.Fixed, frequency.FrequencyType));
            // Register 2 of each recovered set holds the LittleRef 15 that the packages carried.
            Assert.Equal(15u, chip.Register[0].Registers[2].R);
            Assert.Equal(15u, chip.Register[1].Registers[2].R);
            var mode = Assert.Single(card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList);
            Assert.Equal("Mode1", mode.ModeName);
            Assert.Equal(new[] { 60f, 120f }, mode.PreciseGrayscaleCoefsList.Select(coef => coef.FixedValue));
            Assert.Equal(new byte[] { 1, 2, 3 }, new[] { mode.PreciseGrayscaleCoefsList[0].RGrayCoefData[0], mode.PreciseGrayscaleCoefsList[0].GGrayCoefData[0], mode.PreciseGrayscaleCoefsList[0].BGrayCoefData[0] });

            // A read shorter than one block leaves the chip and the card alone.
            chip.AnalysisChipRelatedData(new CabinetConvertHelper.RecviverCardReadParam { ChipAutoAdjustRefreshData = new byte[BlockLength - 1] }, ref card);
            // The second slot still holds 120 from the earlier read.
            Assert.Equal(120f, chip.FrequencyDefaults[1].FixedValue);
            Assert.Single(card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList);
        }

        [Fact]
        public void RegisterStreams_PatchTheirOffsets()
        {
            var chip = NewChip();
            chip.CardParam[0].UpdateCapability(60);
            var groups = _card.ConstData.ChipRegisterGroups;

            var area02 = new byte[512];
            chip.IReplace02Address(ref area02);
            // Bit 0 of byte 425 follows register 10's bit 0: 0x54 while the register is 0, 0x55
            // once it is 1.
            Assert.Equal(0x54, area02[425]);
            groups[10].Red = 1;
            chip.IReplace02Address(ref area02);
            Assert.Equal(0x55, area02[425]);

            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(_card, false);
            chip.IReplacecbbAddress(cbb);
            // 160 shift units as a little-endian pair.
            Assert.Equal(new byte[] { 160, 0 }, cbb.Skip(62).Take(2).ToArray());
            // 0x018A is 394, the DCLK units a scan line gets at 60 Hz.
            Assert.Equal(new byte[] { 0x8A, 0x01 }, cbb.Skip(91).Take(2).ToArray());
            Assert.Equal(10, cbb[93]);
            // The 16 refreshes a frame.
            Assert.Equal(16, cbb[141]);
            Assert.Equal(10, cbb[159]);

            // Serial RGB code 1,0,2,3 (0xE1) swaps the R and G chip addresses of the power-on
            // groups, not the card's.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialRGBCode = new byte[] { 1, 0, 2, 3 };
            groups[14].Red = 0x1005;
            groups[20].Red = 0x1606;
            chip.SetRegisterBadPoint(false);
            var info = _card.Scanboard02Info;
            // Eight bad-point groups.
            Assert.Equal(8, _card.ConstData.ChipRegisterBadPoint.Length);
            Assert.Equal(0x08, info.SendDataBadPoint[123]);
            Assert.Equal(16, info.SendDataPowerOn[141]);
            // Only the power-on copy changes, from 0x1005 to 0x1105, while 0x1606 keeps its value.
            Assert.Equal(0x1105u, _card.ConstData.ChipRegisterLatPower[14].Red);
            Assert.Equal(0x1606u, _card.ConstData.ChipRegisterLatPower[20].Red);
            Assert.Equal(0x1005u, groups[14].Red);
        }

        [Fact]
        public void ShortBuffers_AreLeftAlone()
        {
            AssertShortBuffersAreLeftAlone(NewChip());
        }

        [Fact]
        public void SmartSettings_WriteTheScanAndTheRefreshes()
        {
            var chip = NewChip();

            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            var groups = _card.ConstData.ChipRegisterGroups;
            // 32 scan lines as 31 in bits 4..0 of register 0, LittleRef 15 in register 2.
            Assert.Equal(new uint[] { 31, 31, 31 }, new[] { groups[0].Red, groups[0].Green, groups[0].Blue });
            Assert.Equal(15u, groups[2].Red);
            // The scan setting leaves the 60 Hz figure of the calculator test, 394 units a scan
            // line, in place.
            Assert.True(chip.UpdateScanBoardParamAfterScanSetting(new AutoSetStepParam { ScanType = ModuleScanType.Scan1_64 }));
            Assert.Equal(394u, _card.ConstData.CapabilityParam.TotalGclkUintCountPerScan);

            // With no module the fill has nothing to read and reports failure.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos = new ModuleInfo[0];
            Assert.False(chip.FilledModuleInfoToScanBoardProperty());
        }

        [Fact]
        public void ViewModel_NotifiesItsRegisters()
        {
            var viewModel = new UC_SM16719_ExtendViewModel();
            var changes = new List<UCPropertyNotifyModel>();
            // Collects every notification list in the order the view model raises them.
            viewModel.UCPropertyNotify = changes.AddRange;

            // Sync sets register 0's green bit 0; after that, one R gain of 40 is written to
            // registers 17, 18 and 19.
            viewModel.SynAdjustEnable = true;
            viewModel.RCurrentGain = 40;
            // Auto energy sets register 9 bit 4 to 1 and bit 5 to 0.
            viewModel.IsAutoEnergyPattern = true;
            // With sync on, G and B follow R.
            Assert.Equal(new[] { "0 Green 0..0 = 1", "17 All 5..0 = 40", "18 All 5..0 = 40", "19 All 5..0 = 40", "9 All 4..4 = 1", "9 All 5..5 = 0" },
                changes.Select(c => $"{c.Index} {c.RGBType} {c.StartBitIndex}..{c.EndBitIndex} = {c.Value}"));
        }

        [Fact]
        public void CurrentGain_TableAndGains()
        {
            var viewModel = new UC_SM16719_ExtendViewModel();

            var steps = viewModel.CreateDefineCurrentGainStepInfo();
            // The gain of step n is (n + 1) / 32: 1/32 at step 0, 32/32 = 1 at step 31, 64/32 = 2
            // at step 63.
            Assert.Equal(64, steps.TotalStep);
            Assert.Equal(0.03125f, steps.GainStepMapping[0].CurrentGain);
            Assert.Equal(1f, steps.GainStepMapping[31].CurrentGain);
            Assert.Equal(2f, steps.GainStepMapping[63].CurrentGain);
            // By that table, the default levels 47, 31 and 23 stand for gains of 1.5, 1 and 0.75.
            Assert.Equal(new[] { 47, 31, 23 }, new[] { viewModel.GetDefaultGain().RLevel, viewModel.GetDefaultGain().GLevel, viewModel.GetDefaultGain().BLevel });

            viewModel.SetGainInfo(new GainInfo { RGain = 30, GGain = 40, BGain = 50 });
            var gains = viewModel.GetGainInfo();
            // The gains set are the gains read back.
            Assert.Equal(new[] { 30, 40, 50 }, new[] { gains.RGain, gains.GGain, gains.BGain });
        }

        [Fact]
        public void BadPointConfiguration_ReachesTheCard()
        {
            // A marker value, so register group 1 can be found in what the button sends.
            _card.ConstData.ChipRegisterGroups[1].Red = 0x1234;
            var viewModel = new UC_SM16719_ExtendViewModel();

            viewModel.BtnSettingConfig.Execute(null);

            // The first 8 registers as 8-byte records (red, green, blue, V).
            var sent = Read(0x37000400, 1024);
            Assert.Equal(64, sent.Length);
            // Group 1 is the second record, so its red 0x1234 shows as 0x34, 0x12 at bytes 8 and
            // 9.
            Assert.Equal(new byte[] { 0x34, 0x12 }, sent.Skip(8).Take(2).ToArray());
        }
    }
}
