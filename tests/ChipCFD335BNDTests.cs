/*
 * Exercises the CFD335B_ND chip plug-in as the host builds it through ChipFactoryHelper, over a
 * fresh card for every test. The tests check that capabilities are made per frame rate, that
 * preset values land in the card's register groups and read back, and that the cbb and 02 streams
 * are patched at fixed offsets. They also check that smart settings fill the cabinet parameters
 * and that the extended view model maps gains and register notifications. The collection attribute
 * keeps these tests from running in parallel with others that share the selected chip
 * (ChipCommon.ConstValue.NowSelectChipCommon).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chip_CFD335B_ND_Pro.ExtendProperties;
using Chip_CFD335B_ND_Pro.SupportFrequency;
using ChipCommon.Factory;
using ChipCommon.Model;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.XxController;
using ScanBoardAccessor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 001 CFD335B_ND through the host's path: the plug-in made by ChipFactoryHelper over the
    /// program's card.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipCFD335BNDTests : ChipHostTestBase
    {
        /// <summary>
        /// The card from SerialCard and every NewChip call use this same code, so the host finds
        /// the type registered below.
        /// </summary>
        private const int ChipCode = 101;

        /// <summary>
        /// A static constructor runs once per test class. xUnit builds a new instance for every
        /// test, so registering here rather than in the instance constructor registers code 101
        /// only once.
        /// </summary>
        static ChipCFD335BNDTests()
        {
            ChipFactoryHelper.RegisterChip(ChipCode, 0, typeof(Chip_CFD335B_ND));
        }

        /// <summary>
        /// Every test gets its own card from NewCard, so register values one test writes do not
        /// reach the next.
        /// </summary>
        public ChipCFD335BNDTests() : base(NewCard())
        {
        }

        /// <summary>
        /// One serial 32-scan module over 16 register groups: N 2, M 4 (group 4), 2 parts a
        /// refresh (group 0), DCLK unit cycle 10 (12.5 MHz), blank 100, 320 shift units.
        /// </summary>
        private static ReceiverCard NewCard()
        {
            var card = SerialCard(ChipCode, 16, 320);
            // Bits 7..6 hold N less one and bits 5..0 hold M less one. (1 << 6) | 3 = 0x43
            // therefore reads as N 2, M 4.
            card.ConstData.ChipRegisterGroups[4].Red = (1 << 6) | 3;
            // Bits 13..12 of group 0 hold the parts per refresh as a power of two: field 1 gives 2
            // parts, and PresetValues shows 8 parts written as 3.
            card.ConstData.ChipRegisterGroups[0].Red = 1 << 12;
            return card;
        }

        private Chip_CFD335B_ND NewChip(params float[] frameRates)
        {
            return NewChip<Chip_CFD335B_ND>(ChipCode, frameRates);
        }

        [Fact]
        public void Host_MakesThePluginWithACapabilityPerFrameRate()
        {
            var chip = NewChip(60, 120);

            // Making the plug-in also makes it the chip the program has selected.
            Assert.Same(chip, ChipCommon.ConstValue.NowSelectChipCommon);
            Assert.Equal("CFD335B_ND", chip.ChipPlugin.ChipName);
            Assert.Equal(FreVerionEnum.V2, chip.ChipPlugin.VsFreqVersion);
            Assert.Equal(2f, chip.VsFreqVersion);
            // There is one capability per frame rate, in the order the rates are given.
            Assert.Equal(new[] { 60f, 120f }, chip.CardParam.Select(cap => cap.GetFrequencyModel().FixedValue));
            var capability = chip.CardParam[0];
            Assert.Equal("12.50", capability.DclkClock.Value);
            Assert.Equal(new[] { 2, 4, 2 }, new[] { capability.N, capability.M, capability.PartNumPerRef });
        }

        [Fact]
        public void Calculator_FillsTheCardForTheFrameRate()
        {
            // Given no frame rates, the chip still holds a capability at index 0.
            var capability = NewChip().CardParam[0];

            capability.UpdateCapability(60);
            var param = _card.ConstData.CapabilityParam;
            // RefreshRate is the refreshes per frame times the frame rate, cast to int; for
            // example, 8 refreshes at 60 Hz give 480.
            Assert.Equal((int)(param.RefNumPerVs * 60), capability.RefreshRate);
            Assert.InRange(param.GrayDepth, 13u, 16u);
            Assert.Equal((int)param.GrayDepth, capability.GrayDepth);
            // MaxGamma is the largest gray value the depth allows: depth 14 gives 2^14 - 1 =
            // 16383.
            Assert.Equal((uint)Math.Pow(2, param.GrayDepth) - 1, param.MaxGamma);
            // The gray depth goes to bits 4..0 of register 1's V; GCLK is DCLK x M / N.
            Assert.Equal(param.GrayDepth, _card.ConstData.ChipRegisterGroups[1].VRed & 0x1F);
            // With the card's N 2 and M 4: 12.5 MHz x 4 / 2 = 25 MHz.
            Assert.Equal(25f, capability.GclkFreq);
            var at60 = param.RefNumPerVs;

            capability.UpdateCapability(120);
            // At 120 Hz each frame lasts half as long, so it fits fewer refreshes than at 60 Hz.
            Assert.True(param.RefNumPerVs < at60);
        }

        [Fact]
        public void PresetValues_RoundTripThroughTheRegisters()
        {
            var capability = NewChip().CardParam[0];

            // Each setter writes straight into the card's register groups, which the asserts below
            // read directly.
            capability.N = 3;
            capability.M = 17;
            capability.PartNumPerRef = 8;
            capability.GrayEnhance = true;

            var groups = _card.ConstData.ChipRegisterGroups;
            // N 3 and M 17 are stored less one, giving (2 << 6) | 16 = 0x90; group 4's blue word
            // gets the same value as its red word.
            Assert.Equal((2u << 6) | 16u, groups[4].Red & 0xFF);
            Assert.Equal(groups[4].Red, groups[4].Blue);
            // Eight parts per refresh are written as 3 in bits 13..12 of group 0's green word, and
            // they also set SubFields to 8.
            Assert.Equal(3u, (groups[0].Green >> 12) & 3);
            Assert.Equal(8, _card.ConstData.CapabilityParam.SubFields);
            // GrayEnhance is bit 2 of group 5's red word.
            Assert.Equal(1u, (groups[5].Red >> 2) & 1);
            // Reading the registers back into the UI values must give the presets again, so each
            // field decodes as it was encoded.
            capability.UpdateReceiverCardToUIParam();
            Assert.Equal(new[] { 3, 17, 8 }, new[] { capability.N, capability.M, capability.PartNumPerRef });
            Assert.True(capability.GrayEnhance);
            groups[1].VRed = 16;
            capability.LowGrayOptime = 1;
            Assert.Equal(0u, groups[1].Red & 3);
        }

        [Fact]
        public void ParameterChange_ReachesTheOtherFrameRates()
        {
            var chip = NewChip(60, 120);

            AssertBlankTimeReachesTheOtherFrameRates(chip);
        }

        [Fact]
        public void RegisterStreams_PatchTheirOffsets()
        {
            var chip = NewChip();
            var groups = _card.ConstData.ChipRegisterGroups;
            // Bit 4 of group 1's red word shows up as 0x10 in the bad-point copies built further
            // down.
            groups[1].Red = 1 << 4;

            var area02 = new byte[512];
            // The 512-byte 02 area gets 0x5A at offset 425.
            chip.IReplace02Address(ref area02);
            Assert.Equal(0x5A, area02[425]);

            // The card's cbb stream is built from its current values, and the chip then patches
            // its own offsets in place.
            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(_card, false);
            chip.IReplacecbbAddress(cbb);
            // Shift units at 62 and 76, the blank in DCLKs (100 / 10) at 93, tb6 of the current
            // fields ((1 + 1) / (3 + 1) x 40 = 20) at 95.
            Assert.Equal(new byte[] { 0x40, 0x01 }, cbb.Skip(62).Take(2).ToArray());
            Assert.Equal(new byte[] { 0x40, 0x01 }, cbb.Skip(76).Take(2).ToArray());
            Assert.Equal(new byte[] { 10, 0, 20, 0 }, cbb.Skip(93).Take(4).ToArray());
            Assert.Equal(new byte[] { 6, 1, 0x92 }, new[] { cbb[123], cbb[134], cbb[231] });

            // On a card with no bad-point registers yet: each group once per colour, register 1
            // of each copy addressing its colour (bit 3).
            _card.ConstData.ChipRegisterBadPoint = null;
            chip.SetRegisterBadPoint(false);
            var badPoint = _card.ConstData.ChipRegisterBadPoint;
            // 48 entries are 16 groups times 3 colours.
            Assert.Equal(48, badPoint.Length);
            // The copy index is colour x 16 + group, so index 1 is red's copy of group 1 and index
            // 17 is green's. 0x10 is bit 4 set above, and 0x08 (bit 3) is added only to the colour
            // the copy addresses.
            Assert.Equal(new uint[] { 0x18, 0x10, 0x10 }, new[] { badPoint[1].Red, badPoint[1].Green, badPoint[1].Blue });
            Assert.Equal(new uint[] { 0x10, 0x18, 0x10 }, new[] { badPoint[17].Red, badPoint[17].Green, badPoint[17].Blue });
            // There is one latch-power entry per register group.
            Assert.Equal(16, _card.ConstData.ChipRegisterLatPower.Length);
            var info = _card.Scanboard02Info;
            Assert.Equal(0x12, info.SendDataBadPoint[123]);
            Assert.Equal(6, info.SendDataDisplay[123]);
            Assert.Equal(6, info.SendDataPowerOn[123]);
        }

        [Fact]
        public void ShortBuffers_AreLeftAlone()
        {
            AssertShortBuffersAreLeftAlone(NewChip());
        }

        [Fact]
        public void SmartSettings_SetTheCabinetForTheChip()
        {
            var chip = NewChip();
            var groups = _card.ConstData.ChipRegisterGroups;

            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            Assert.Equal(16, _card.VarData.LogicalDataGroupCount);
            Assert.Equal(320u, _card.ConstData.CapabilityParam.ShiftUnitCount);
            Assert.Equal(5, _card.ConstData.CapabilityParam.AddrExtend);
            Assert.Equal(18, _card.ConstData.LatRamBadPoint.Length);
            // The scan count less one goes to bits 11..6 of register 0 of every colour.
            Assert.Equal(new uint[] { 31, 31, 31 }, new[] { groups[0].Red, groups[0].Green, groups[0].Blue }.Select(v => (v >> 6) & 0x3F));

            // A 16-bit serial driver doubles the logical data groups from 16 to 32.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType = ModuleScreenDriverType.Serial16Bit;
            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            Assert.Equal(32, _card.VarData.LogicalDataGroupCount);

            // The distribution step reads the scan type again: 16 - 1 = 15 goes to bits 11..6.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType = 16;
            Assert.True(chip.UpdateScanBoardParamAfterDistributionFinish(new AutoSetStepParam()));
            Assert.Equal(15u, (groups[0].Red >> 6) & 0x3F);
            // Bits 1..0 of register 1's green word take 14 less the gray depth, cut to two bits.
            // GrayDepth is uint, so depth 16 wraps to 0xFFFFFFFE and gives 2.
            Assert.Equal((14u - _card.ConstData.CapabilityParam.GrayDepth) & 3, groups[1].Green & 3);

            // With no module infos the chip indexes ModuleInfos[0] and throws, rather than
            // returning false.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos = new ModuleInfo[0];
            Assert.Throws<IndexOutOfRangeException>(() => chip.FilledModuleInfoToScanBoardProperty());
        }

        [Fact]
        public void CurrentGain_TableAndGains()
        {
            var viewModel = new UC_CFD335B_ND_ExtendViewModel();

            var steps = viewModel.GetGainStepInfo();
            // The end gains fit (17 + step) / 80: step 0 gives 17/80, and step 63 gives 80/80 = 1.
            Assert.Equal(64, steps.TotalStep);
            Assert.Equal(17 / 80f, steps.GainStepMapping[0].CurrentGain);
            Assert.Equal(1f, steps.GainStepMapping[63].CurrentGain);
            Assert.Equal(0x7C, viewModel.GetDefaultGain().RLevel);

            // Gains that are set read back unchanged.
            viewModel.SetGainInfo(new GainInfo { RGain = 20, GGain = 30, BGain = 40 });
            var gains = viewModel.GetGainInfo();
            Assert.Equal(new[] { 20, 30, 40 }, new[] { gains.RGain, gains.GGain, gains.BGain });
        }

        [Fact]
        public void ViewModel_NotifiesRegisterChanges()
        {
            var viewModel = new UC_CFD335B_ND_ExtendViewModel();
            var changes = new List<UCPropertyNotifyModel>();
            // Every notify batch is appended to changes, in the order it arrives.
            viewModel.UCPropertyNotify = changes.AddRange;

            viewModel.RemoveBadPointEn = true;
            // Mode 2 of the coupled optimisation: its high bit in register 2, its low bit in
            // register 3.
            viewModel.RCoupledOptimization2Mode = 2;
            viewModel.GCoupledOptimization2Mode = 3;

            // Each entry is register index, colour type, bit range and value. RemoveBadPointEn
            // sets bit 4 of register 1 with type 4. Red mode 2 is binary 10, so bit 5 of register
            // 2 gets 1 and bit 8 of register 3 gets 0. Green mode 3 is binary 11, so both bits get
            // 1 with type 1.
            Assert.Equal(new[] { "1 4 4..4 = 1", "2 0 5..5 = 1", "3 0 8..8 = 0", "2 1 5..5 = 1", "3 1 8..8 = 1" },
                changes.Select(c => $"{c.Index} {(int)c.RGBType} {c.StartBitIndex}..{c.EndBitIndex} = {c.Value}"));
        }
    }
}
