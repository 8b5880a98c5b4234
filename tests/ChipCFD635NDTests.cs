/*
 * Exercises both CFD635_ND plug-ins, the 2.x Chip_CFD635_ND and the 3.1 version, as the host
 * builds them through ChipFactoryHelper over a fresh card for every test. The tests cover
 * capabilities per frame rate and presets written to and read back from the register groups. They
 * also cover copying a changed parameter across frame rates, patching of the 02 and cbb streams
 * and bad-point registers, smart settings, the 3.1 frequency limits, gain tables, register
 * notifications and bad-point removal reaching the card. Several tests build both versions in turn
 * over the same card, so both work on the same register groups. The collection attribute keeps
 * them from running in parallel with tests sharing the selected chip and ConstValue.Instance.
 */
using System.Collections.Generic;
using System.Linq;
using Chip_CFD635_ND_Pro.ExtendProperties;
using Chip_CFD635_ND_Pro.SupportFrequency;
using ChipCommon.Enums;
using ChipCommon.Factory;
using ChipCommon.Model;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.XxController;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using ScanBoardAccessor;
using Xunit;
using Chip31 = Chip_CFD635_ND_Pro.SupportFrequency3_1.Chip_CFD635_ND;

namespace Tests
{
    /// <summary>
    /// 002 CFD635_ND, both versions (2.x and 3.1), through the host's path: each plug-in made by
    /// ChipFactoryHelper over the program's card.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipCFD635NDTests : ChipHostTestBase
    {
        /// <summary>
        /// The card is built with the 2.x code; the 3.1 version is made under its own code over
        /// that same card.
        /// </summary>
        private const int ChipCode = 102;
        private const int ChipCode31 = 103;

        /// <summary>
        /// Both versions are registered once per test class, before any instance is built.
        /// </summary>
        static ChipCFD635NDTests()
        {
            ChipFactoryHelper.RegisterChip(ChipCode, 0, typeof(Chip_CFD635_ND));
            ChipFactoryHelper.RegisterChip(ChipCode31, 0, typeof(Chip31));
        }

        public ChipCFD635NDTests() : base(NewCard())
        {
        }

        /// <summary>
        /// One serial 32-scan module over 32 register groups: N 2, M 4 (group 2), DCLK unit cycle
        /// 10 (12.5 MHz), blank 100.
        /// </summary>
        private static ReceiverCard NewCard()
        {
            var card = SerialCard(ChipCode, 32, 0);
            // On this chip N and M sit in group 2 rather than group 4, with the same layout: 0x43
            // reads as N 2, M 4.
            card.ConstData.ChipRegisterGroups[2].Red = (1 << 6) | 3;
            return card;
        }

        [Fact]
        public void Host_MakesBothVersionsWithACapabilityPerFrameRate()
        {
            var chip = NewChip<Chip_CFD635_ND>(ChipCode, 60, 120);
            Assert.Same(chip, ChipCommon.ConstValue.NowSelectChipCommon);
            Assert.Equal("CFD635_ND", chip.ChipPlugin.ChipName);
            Assert.Equal(FreVerionEnum.V2, chip.ChipPlugin.VsFreqVersion);
            Assert.Equal(2f, chip.VsFreqVersion);
            Assert.Equal(new[] { 60f, 120f }, chip.CardParam.Select(cap => cap.GetFrequencyModel().FixedValue));
            Assert.Equal(2, chip.CardParam[0].N);
            Assert.Equal(4, chip.CardParam[0].M);

            // The 3.1 version is built after the 2.x chip over the same card and reports V3.
            var chip31 = NewChip<Chip31>(ChipCode31, 60, 120);
            Assert.Equal("CFD635_ND", chip31.ChipPlugin.ChipName);
            Assert.Equal(FreVerionEnum.V3, chip31.ChipPlugin.VsFreqVersion);
            Assert.Equal(new[] { 60f, 120f }, chip31.CardParam.Select(cap => cap.GetFrequencyModel().FixedValue));
        }

        [Fact]
        public void Calculator_FillsTheCardForTheFrameRate()
        {
            var capability = NewChip<Chip_CFD635_ND>(ChipCode).CardParam[0];

            capability.UpdateCapability(60);
            var param = _card.ConstData.CapabilityParam;
            // The refresh rate is refreshes per frame times 60, truncated to int.
            Assert.Equal((int)(param.RefNumPerVs * 60), capability.RefreshRate);
            Assert.Equal((int)param.GrayDepth, capability.GrayDepth);
            // The subfield register (group 1, bits 7..0) is the refreshes over the low-gray
            // divide (1 when off) less one.
            Assert.Equal((param.RefNumPerVs - 1) & 0xFF, _card.ConstData.ChipRegisterGroups[1].Red & 0xFF);
            // 12.5 MHz x 4 / 2 = 25 MHz.
            Assert.Equal(25f, capability.GclkFreq);
            var at60 = param.RefNumPerVs;

            capability.UpdateCapability(120);
            Assert.True(param.RefNumPerVs < at60);
        }

        [Fact]
        public void PresetValues_ReachEveryColourAndReadBack()
        {
            var capability = NewChip<Chip_CFD635_ND>(ChipCode).CardParam[0];

            capability.N = 3;
            capability.M = 17;
            // GclkNumLines is stored less one: 20 gives 19 in bits 14..8 of group 1's red word.
            capability.GclkNumLines = 20;

            var groups = _card.ConstData.ChipRegisterGroups;
            // N 3 and M 17 give (2 << 6) | 16 = 0x90, written to all three colours of group 2.
            Assert.Equal((2u << 6) | 16u, groups[2].Red & 0xFF);
            Assert.Equal(groups[2].Red, groups[2].Green);
            Assert.Equal(groups[2].Red, groups[2].Blue);
            Assert.Equal(19u, (groups[1].Red >> 8) & 0x7F);
            capability.UpdateReceiverCardToUIParam();
            Assert.Equal(new[] { 3, 17, 20 }, new[] { capability.N, capability.M, capability.GclkNumLines });
        }

        [Fact]
        public void ParameterChange_ReachesTheOtherFrameRates()
        {
            // Both versions run the same checks against the same card.
            foreach (var chip in new ChipAbstract<Chip_CFD635_ND_Capability>[] { NewChip<Chip_CFD635_ND>(ChipCode, 60, 120), NewChip<Chip31>(ChipCode31, 60, 120) })
            {
                // Changes are copied only while the card lists the chip; the last block clears the
                // list to show this.
                _card.ChipList = new List<object> { chip };
                chip.SelectIndex = 1;
                chip.CardParam[1].BlankTime = 300;
                // A blank-time change at rate index 1 is copied to index 0.
                chip.CardParam[1].CapParamChangeComplete(ReceiverParamEnum.BlankTime, MessengerToken.CapParam_ValueChange);
                Assert.Equal(300, chip.CardParam[0].BlankTime);

                // Nothing is copied while a value is being edited.
                chip.CardParam[1].BlankTime = 400;
                // IsEditing lives on a shared instance, so it is turned off right after the call,
                // before later checks or tests read it.
                ConstValue.Instance.IsEditing = true;
                chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
                ConstValue.Instance.IsEditing = false;
                Assert.Equal(300, chip.CardParam[0].BlankTime);

                // Nor for a chip the card has not selected.
                _card.ChipList = null;
                chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
                Assert.Equal(300, chip.CardParam[0].BlankTime);
            }
        }

        [Fact]
        public void RegisterStreams_PatchTheirOffsets()
        {
            var chip = NewChip<Chip_CFD635_ND>(ChipCode);
            var groups = _card.ConstData.ChipRegisterGroups;
            // Bit 15 of group 2's red word is set above N and M, which use bits 7..0.
            groups[2].Red |= 0x8000;
            _card.ConstData.CapabilityParam.ShiftUnitCount = 320;

            var area02 = new byte[512];
            // The non-zero byte at 473 shows that the patch clears that offset to 0.
            area02[473] = 9;
            chip.IReplace02Address(ref area02);
            Assert.Equal(0x5A, area02[425]);
            Assert.Equal(0, area02[473]);

            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(_card, false);
            chip.IReplacecbbAddress(cbb);
            // Total units at 62, the blank in DCLKs (100 / 10) at 64, shift units at 66.
            Assert.Equal(new byte[] { 10, 0, 0x40, 0x01 }, cbb.Skip(64).Take(4).ToArray());

            // Low-gray correction and colour DCLK mode are set before SetRegisterBadPoint, so the
            // bytes asserted below come from these settings.
            _card.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.LowGrayCorrectEn = true;
            _card.Scanboard02Info.DriverDclkMode = (byte)DclkMode.Color;
            // This value is saved to show that only the bad-point copy gets bits 4..3, while group
            // 1 keeps its blue word.
            var group1 = groups[1].Blue;
            chip.SetRegisterBadPoint(false);
            var info = _card.Scanboard02Info;
            Assert.Equal(1u, (groups[17].Green >> 6) & 1);
            // The bad-point copy alone gets bits 4..3 of group 1.
            Assert.Equal(3u, (_card.ConstData.ChipRegisterBadPoint[1].Blue >> 3) & 3);
            Assert.Equal(group1, groups[1].Blue);
            Assert.Equal(0x03, info.SendDataBadPoint[123]);
            Assert.Equal(0x2A, info.SendDataPowerOn[123]);
            Assert.Equal(0x10, _card.ConstData.LatRamDisplay[0]);
            Assert.Equal(new byte[] { 0x12, 0x12, 0x12 }, _card.ConstData.LatRamBadPoint);

            // The 3.1 version patches the same places.
            var chip31 = NewChip<Chip31>(ChipCode31);
            var area31 = new byte[512];
            chip31.IReplace02Address(ref area31);
            Assert.Equal(0x5A, area31[425]);
        }

        [Fact]
        public void ShortBuffers_AreLeftAlone()
        {
            AssertShortBuffersAreLeftAlone(NewChip<Chip_CFD635_ND>(ChipCode));
        }

        [Fact]
        public void SmartSettings_SetTheCabinetForTheChip()
        {
            var chip = NewChip<Chip_CFD635_ND>(ChipCode);
            var info = _card.ConstData.CabinetConstructionInfo;
            var groups = _card.ConstData.ChipRegisterGroups;

            // Fills the card from ModuleInfos[0]; the serial 32-scan module gives 16 logical data
            // groups.
            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            Assert.Equal(16, _card.VarData.LogicalDataGroupCount);
            Assert.Equal(320u, _card.ConstData.CapabilityParam.ShiftUnitCount);
            Assert.Equal(5, _card.ConstData.CapabilityParam.AddrExtend);
            Assert.Equal(42, _card.ConstData.LatRamBadPoint.Length);
            // The scan count less one goes to bits 4..0 of group 0 (5..0 for driver type 2).
            Assert.Equal(31u, groups[0].Red & 0x3F);

            // With 64 scans, 64 - 1 = 63 = 0b111111 needs all six bits 5..0, which only driver
            // type pro 2 gives.
            info.ModuleInfos[0].ScreenDriverType = ModuleScreenDriverType.Driver3;
            info.ModuleInfos[0].ScanType = 64;
            info.ModuleDriverTypePro = 2;
            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            // The third driver type doubles the logical data groups to 32.
            Assert.Equal(32, _card.VarData.LogicalDataGroupCount);
            Assert.Equal(63u, groups[0].Blue & 0x3F);

            Assert.True(chip.UpdateScanBoardParamAfterDistributionFinish(new AutoSetStepParam()));
            // Bits 1..0 take 14 less the gray depth as uint, cut to two bits: depth 13 gives 1,
            // and depth 16 wraps and gives 2.
            Assert.Equal((14u - _card.ConstData.CapabilityParam.GrayDepth) & 3, groups[1].Red & 3);
        }

        [Fact]
        public void FrequencyRange_OfThe31Version()
        {
            // This is set before NewChip, so the chip is built over 320 shift units.
            _card.ConstData.CapabilityParam.ShiftUnitCount = 320;
            var chip = NewChip<Chip31>(ChipCode31, 60, 120);
            // Picks the DCLK entry keyed 5 from the offered list; First throws if no entry has
            // that key.
            chip.CardParam[0].DclkClock = chip.CardParam[0].DclkClock_ItemSourse.First(item => item.Key == 5);

            // Recomputes the chip-wide limits from the capabilities of every frame rate.
            chip.UpdateGlobalParam(ReceiverParamEnum.ParamAll);
            Assert.Equal(25, chip.DclkFreMax);
            // The chip's brightness efficiency is the lowest among its capabilities.
            Assert.Equal(chip.CardParam.Min(cap => cap.BrightEfficiency), chip.BrightEfficiency);
            // 25 MHz times 31 gives 775.
            Assert.Equal(25 * 31, chip.GetGclkFreMax());
            // The slowest DCLK is the one the highest rate needs; a higher rate needs a faster one.
            Assert.Equal(chip.GetDclkFreMin(120), chip.GetDclkFreMin());
            Assert.True(chip.GetDclkFreMin(120) > chip.GetDclkFreMin(60));
            Assert.True(chip.GetRefeshVsFreMax() > 0);
        }

        [Fact]
        public void CurrentGain_TableAndGains()
        {
            var viewModel = new UC_CFD635_ND_ExtendViewModel();

            var steps = viewModel.GetGainStepInfo();
            // The end gains fit (33 + step) / 160: step 0 gives 33/160, and step 127 gives 160/160
            // = 1.
            Assert.Equal(128, steps.TotalStep);
            Assert.Equal(33 / 160f, steps.GainStepMapping[0].CurrentGain);
            Assert.Equal(1f, steps.GainStepMapping[127].CurrentGain);
            Assert.Equal(95, viewModel.GetDefaultGain().GLevel);

            viewModel.SetGainInfo(new GainInfo { RGain = 70, GGain = 80, BGain = 90 });
            var gains = viewModel.GetGainInfo();
            Assert.Equal(new[] { 70, 80, 90 }, new[] { gains.RGain, gains.GGain, gains.BGain });
        }

        [Fact]
        public void ViewModel_NotifiesRegisterChanges()
        {
            var viewModel = new UC_CFD635_ND_ExtendViewModel();
            var changes = new List<UCPropertyNotifyModel>();
            // Collects every notify batch in the order it arrives.
            viewModel.UCPropertyNotify = changes.AddRange;

            viewModel.FrameSwitchingWaitingTimeR = 9;
            viewModel.RemoveBadPointEn = true;

            // FrameSwitchingWaitingTimeR 9 fills bits 3..0 of register 11 with colour type 0.
            // RemoveBadPointEn here is bit 15 of register 2 with type 4, not bit 4 of register 1
            // as on the CFD335B_ND.
            Assert.Equal(new[] { "11 0 3..0 = 9", "2 4 15..15 = 1" },
                changes.Select(c => $"{c.Index} {(int)c.RGBType} {c.StartBitIndex}..{c.EndBitIndex} = {c.Value}"));
        }

        [Fact]
        public void BadPointRemoval_ReachesTheCard()
        {
            var groups = _card.ConstData.ChipRegisterGroups;
            // Red, green and blue get distinct words, so the bytes read back show where each one
            // went.
            groups[13].Red = 0x0001;
            groups[13].Green = 0x0002;
            groups[13].Blue = 0x0003;
            var viewModel = new UC_CFD635_ND_ExtendViewModel();

            // The removal patterns carry group 13's own red, green and blue words with bit 11 set.
            viewModel.BtnBadPointRemoveCommond.Execute(null);
            // Each word carries bit 11 (0x0800) and is little-endian, so 0x0001 becomes 0x0801,
            // which is bytes 0x01, 0x08. Six bytes are read back from the card at the address
            // GetScanAddr2_1(0) gives.
            Assert.Equal(new byte[] { 0x01, 0x08, 0x02, 0x08, 0x03, 0x08 }, Read(ChipCommon.Helper.ChipRegisterHelper.GetScanAddr2_1(0), 6));
        }
    }
}
