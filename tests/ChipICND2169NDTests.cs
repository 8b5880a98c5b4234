/*
 * Runs the ICND2169_ND plug-in through the host's factory over a card built by NewCard, then
 * checks what its calculator, preset setters, register streams, smart-setting hooks and extend
 * view model write to that card or to the simulated card. The static constructor registers the
 * plug-in type under code 122 before any test makes a chip. Each test gets a fresh 40-group card
 * from the base constructor, and the base Dispose restores the shared singletons. One test swaps
 * in a 12-group card to show that bad-point patterns need at least 16 groups.
 */
using System.Collections.Generic;
using System.Linq;
using Chip_ICND2169_ND_Pro.SupportFrequency;
using Chip_ICND2169_ND_Pro.ViewModel;
using ChipCommon.Enums;
using ChipCommon.Factory;
using ChipCommon.Model;
using Common.Params;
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
    /// 009 ICND2169_ND through the host's path: the plug-in made by ChipFactoryHelper over the
    /// program's card, with no chip page shown (IsSending), the simulated card as the Accessor.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipICND2169NDTests : ChipHostTestBase
    {
        /// <summary>
        /// Key the plug-in is registered under and that NewCard writes as the module's
        /// DriverChipType.
        /// </summary>
        private const int ChipCode = 122;

        /// <summary>
        /// Runs once, before any test instance, so ChipFactoryHelper can build code 122 when
        /// NewChip asks.
        /// </summary>
        static ChipICND2169NDTests()
        {
            ChipFactoryHelper.RegisterChip(ChipCode, 0, typeof(Chip_ICND2169_ND));
        }

        /// <summary>
        /// 40 groups is enough for every bad-point pattern; ShortBuffersAndFewGroups builds a
        /// 12-group card with the same figures.
        /// </summary>
        public ChipICND2169NDTests() : base(NewCard(40))
        {
        }

        /// <summary>
        /// One serial 32-scan module: GCLK PLL P 4, M 2, N 1 (ratio 2); 4 parts a refresh (key 2,
        /// 64 GCLKs a part); DCLK unit cycle 10; blank 100; 320 shift units.
        /// </summary>
        private static ReceiverCard NewCard(int groupCount)
        {
            var card = SerialCard(ChipCode, groupCount, 320);
            card.ConstData.ChipRegisterGroups[2].Red = 2;
            card.ConstData.ChipRegisterGroups[3].Red = 4;
            card.ConstData.ChipRegisterGroups[4].Red = 1;
            // Key 2 in group 5's VRed selects 4 parts a refresh; the preset test changes it to key
            // 3, which gives 8 parts.
            card.ConstData.ChipRegisterGroups[5].VRed = 2;
            return card;
        }

        private Chip_ICND2169_ND NewChip(params float[] frameRates)
        {
            return NewChip<Chip_ICND2169_ND>(ChipCode, frameRates);
        }

        [Fact]
        public void Host_MakesThePluginWithACapabilityPerFrameRate()
        {
            // Two rates give two capabilities, in the order given.
            var chip = NewChip(60, 120);

            Assert.Same(chip, ChipCommon.ConstValue.NowSelectChipCommon);
            Assert.Equal("ICND2169_ND", chip.ChipPlugin.ChipName);
            Assert.Equal(FreVerionEnum.VsFre2_1, chip.ChipPlugin.VsFreqVersion);
            Assert.Equal(2f, chip.VsFreqVersion);
            // Register[1] has one entry per card register group, which is 40 here.
            Assert.Equal(40, chip.Register[1].Registers.Count);
            Assert.Equal(new[] { 60f, 120f }, chip.CardParam.Select(cap => cap.GetFrequencyModel().FixedValue));
        }

        [Fact]
        public void Calculator_FillsTheCardForTheFrameRate()
        {
            // No rates are given, so the plug-in's first default capability is computed.
            var capability = NewChip().CardParam[0];

            // The trace above gives (256 + 5) / 2 + 4 = 134.5, rounded up to 135.
            capability.UpdateCapability(60);
            var param = _card.ConstData.CapabilityParam;
            // GCLK units of a scan line: (64 x 4 + 5) / ratio 2 + 4, rounded up.
            Assert.Equal(135u, param.GclkCountPerScan);
            // 46 refreshes at 60 Hz gives a RefreshRate of 46 x 60 = 2760.
            Assert.Equal(46u, param.RefNumPerVs);
            Assert.Equal(2760, capability.RefreshRate);
            // Gray levels (45 + 1) x 64 x 4 need 14 bits.
            Assert.Equal(11776u, param.MaxGamma);
            Assert.Equal(14, capability.GrayDepth);
            Assert.Equal(90.44m, capability.BrightEfficiency);
            // 12.5 MHz DCLK times ratio 2 gives 25 MHz.
            Assert.Equal("25.00MHz", capability.GclkFreq);
            // The least refreshes less one go to blue bits 6..0 of register 1.
            Assert.Equal(45u, _card.ConstData.ChipRegisterGroups[1].Blue & 0x7F);

            // At 120 Hz the count is 22, not half of 46.
            capability.UpdateCapability(120);
            Assert.Equal(22u, param.RefNumPerVs);
        }

        [Fact]
        public void PresetValues_RoundTripThroughTheRegisters()
        {
            var capability = NewChip().CardParam[0];

            // Each setter writes straight to the card; these values appear as 1, 6 and 3 in the
            // Red of groups 2, 3 and 4, and read back as 6, 1 and 4.
            capability.P = 6;
            capability.M = 1;
            capability.N = 4;
            capability.PartNumPerRef = capability.PartNumPerRef_ItemSourse.First(item => item.Key == 3);
            var groups = _card.ConstData.ChipRegisterGroups;
            Assert.Equal(new uint[] { 1, 6, 3 }, new[] { groups[2].Red, groups[3].Red, groups[4].Red });
            // 8 parts give 32 GCLKs a part, in registers 5 and 6.
            Assert.Equal(new uint[] { 3, 32, 32 }, new[] { groups[5].VRed & 0xFF, groups[5].Red, groups[6].Blue });
            Assert.Equal(8, _card.ConstData.CapabilityParam.SubFields);

            // With a custom rate of 40 and the last part item (key 6, read back below), 40 is
            // written to group 5's Green.
            capability.CustomRefreshRate = 40;
            capability.PartNumPerRef = capability.PartNumPerRef_ItemSourse.Last();
            Assert.Equal(40u, groups[5].Green);

            // A chip made again over the card reads them back.
            capability = NewChip().CardParam[0];
            Assert.Equal(new[] { 6, 1, 4, 6, 40 }, new[] { capability.P, capability.M, capability.N, capability.PartNumPerRef.Key, capability.CustomRefreshRate });
        }

        [Fact]
        public void ParameterChange_ReachesTheOtherFrameRates()
        {
            var chip = NewChip(60, 120);
            // Index 1 makes the 120 Hz capability the selected one.
            chip.SelectIndex = 1;
            chip.CardParam[1].RowCtrlEndCbb = 3;

            // Completing the change copies RowCtrlEndCbb 3 to the 60 Hz capability.
            chip.CardParam[1].CapParamChangeComplete(ReceiverParamEnum.RowCtrlEndCbb, MessengerToken.CapParam_ValueChange);
            Assert.Equal(3, chip.CardParam[0].RowCtrlEndCbb);

            chip.CardParam[1].RowCtrlEndCbb = 4;
            // IsEditing is left set here; the base Dispose clears it for the next test.
            ConstValue.Instance.IsEditing = true;
            chip.SynAllFreParam(ReceiverParamEnum.RowCtrlEndCbb);
            Assert.Equal(3, chip.CardParam[0].RowCtrlEndCbb);
        }

        [Fact]
        public void RegisterStreams_PatchTheirOffsets()
        {
            var chip = NewChip();
            // The streams carry calculated values, such as 0x2d = 45 at cbb[123], so the
            // capability is computed first.
            chip.CardParam[0].UpdateCapability(60);

            // 512 bytes is long enough for every offset patched; group 16's Red is set before
            // patching.
            var area02 = new byte[512];
            _card.ConstData.ChipRegisterGroups[16].Red = 2;
            chip.IReplace02Address(ref area02);
            Assert.Equal(0x55, area02[425]);
            Assert.Equal(0x01, area02[493]);

            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(_card, false);
            chip.IReplacecbbAddress(cbb);
            // Bytes 62 and 63 hold 0x0140 = 320, the shift units, low byte first.
            Assert.Equal(new byte[] { 0x40, 0x01 }, cbb.Skip(62).Take(2).ToArray());
            Assert.Equal(new byte[] { 5, 0 }, cbb.Skip(105).Take(2).ToArray());
            // 0x2d = 45, the refresh count less one; byte 159 holds the DCLK unit cycle of 10.
            Assert.Equal(0x2d, cbb[123]);
            Assert.Equal(10, cbb[159]);
            ConstFunctionList.Instance.IsSupportScanP615 = true;
            // The P615 patch adds a 16-bit value at 179: 49 + 1600 + 32768 = 34417 = 0x8671, low
            // byte first.
            chip.IReplacecbbAddress(cbb);
            // 49 + 5 x 320 + 32768
            Assert.Equal(new byte[] { 0x71, 0x86 }, cbb.Skip(179).Take(2).ToArray());

            // P615 support is turned off before the bad-point streams are built.
            ConstFunctionList.Instance.IsSupportScanP615 = false;
            // Group 2's VRed of 0x31 shows up below as 0x1c31 in bad-point group 2: 0x31 below
            // 0x1c.
            _card.ConstData.ChipRegisterGroups[2].VRed = 0x31;
            chip.SetRegisterBadPoint(false);
            var info = _card.Scanboard02Info;
            Assert.Equal(new byte[] { 10, 0 }, info.SendDataBadPoint.Skip(64).Take(2).ToArray());
            Assert.Equal(new byte[] { 0x40, 0x00 }, info.SendDataPowerOn.Skip(56).Take(2).ToArray());
            Assert.Equal(0x2d, info.SendDataDisplay[123]);
            // All three sixth config registers are expected to hold 0x155.
            Assert.Equal(new short[] { 0x155, 0x155, 0x155 }, info.SixthConfigRegister);
            Assert.Equal(0x1c31u, _card.ConstData.ChipRegisterBadPoint[2].Red);
            // The latched-power registers match the card's 40 groups.
            Assert.Equal(40, _card.ConstData.ChipRegisterLatPower.Length);
        }

        [Fact]
        public void ShortBuffersAndFewGroups_AreLeftAlone()
        {
            var chip = NewChip();
            AssertShortBuffersAreLeftAlone(chip);

            // Fewer than 16 groups take no bad-point patterns: they stay the card's own.
            _card.ConstData.ChipRegisterGroups = NewCard(12).ConstData.ChipRegisterGroups;
            chip.SetRegisterBadPoint(false);
            Assert.Equal(2u, _card.ConstData.ChipRegisterBadPoint[2].Red);
        }

        [Fact]
        public void SmartSettings_SetTheCabinetForTheChip()
        {
            var chip = NewChip();

            // Filling from the 32-scan module gives 16 data groups, 320 shift units, address
            // extend 5, scan type 64, and 63 = 64 - 1 in bits 5..0 of group 0's Red and Blue.
            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            Assert.Equal(16, _card.VarData.LogicalDataGroupCount);
            Assert.Equal(320u, _card.ConstData.CapabilityParam.ShiftUnitCount);
            Assert.Equal(5, _card.ConstData.CapabilityParam.AddrExtend);
            Assert.Equal((byte)64, _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType);
            Assert.Equal(63u, _card.ConstData.ChipRegisterGroups[0].Red & 0x3F);
            Assert.Equal(63u, _card.ConstData.ChipRegisterGroups[0].Blue & 0x3F);

            Assert.True(chip.UpdateScanBoardParamAfterScanSetting(new AutoSetStepParam { ScanType = ModuleScanType.Scan1_64 }));
            // After a 64-scan setting, group 1's blue bits hold the refresh count less one, as the
            // calculator writes it.
            Assert.Equal((_card.ConstData.CapabilityParam.RefNumPerVs - 1) & 0x7F, _card.ConstData.ChipRegisterGroups[1].Blue & 0x7F);
            Assert.True(chip.GetAutoStepRGBShowHeight(out var height));
            Assert.Equal(64, height);
            Assert.True(chip.IsSupportScanType(new AutoSetStepParam { ScanType = ModuleScanType.Scan1_64 }));
            // 128-scan is refused for this chip, and so is a null step.
            Assert.False(chip.IsSupportScanType(new AutoSetStepParam { ScanType = ModuleScanType.S128 }));
            Assert.False(chip.IsSupportScanType(null));

            // Switching to constant-current ND doubles the data groups to 32 and sets 960 shift
            // units, three times 320.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType = ModuleScreenDriverType.CONSTANT_CURRENT_ND;
            chip.FilledModuleInfoToScanBoardProperty();
            Assert.Equal(32, _card.VarData.LogicalDataGroupCount);
            Assert.Equal(960u, _card.ConstData.CapabilityParam.ShiftUnitCount);

            // With no modules, filling reports false.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos = new ModuleInfo[0];
            Assert.False(chip.FilledModuleInfoToScanBoardProperty());
        }

        [Fact]
        public void CurrentGain_TableAndGains()
        {
            var viewModel = new UC_ICND2169_ND_ExtendViewModel();

            var steps = viewModel.GetGainStepInfo();
            // 172 steps from 0.2205 up; the last is compared to 4 decimal places.
            Assert.Equal(172, steps.TotalStep);
            Assert.Equal(0.2205f, steps.GainStepMapping[0].CurrentGain);
            Assert.Equal(1.9968f, steps.GainStepMapping[171].CurrentGain, 4);
            Assert.Equal(108, viewModel.GetDefaultGain().RLevel);

            // Blue is set to 171, the last step, and MaxGain is expected to read 171 as well.
            viewModel.SetGainInfo(new GainInfo { RGain = 70, GGain = 86, BGain = 171 });
            var gains = viewModel.GetGainInfo();
            Assert.Equal(new[] { 70, 86, 171, 171 }, new[] { gains.RGain, gains.GGain, gains.BGain, gains.MaxGain });
        }

        [Fact]
        public void ViewModel_NotifiesRegisterChanges()
        {
            var viewModel = new UC_ICND2169_ND_ExtendViewModel();
            var changes = new List<UCPropertyNotifyModel>();
            // Each notification batch is appended, so the order of writes is kept.
            viewModel.UCPropertyNotify = changes.AddRange;

            viewModel.RShadowEliminationLevel = 5;
            viewModel.FailureLEDEliminationEn = true;

            // Shadow level 5 is written as 26 in group 21, and failure-LED elimination goes to bit
            // 1 of group 16 for all colours.
            Assert.Equal(new[] { "21 Red 4..0 = 26", "16 All 1..1 = 1" },
                changes.Select(c => $"{c.Index} {c.RGBType} {c.StartBitIndex}..{c.EndBitIndex} = {c.Value}"));
        }

        [Fact]
        public void BadPointConfiguration_ReachesTheCard()
        {
            _card.ConstData.ChipRegisterGroups[2].VRed = 0x31;
            // Group 26's Blue of 0x42 is expected in pattern 13 at offset 4, that is byte 13 x 8 +
            // 4 = 108.
            _card.ConstData.ChipRegisterGroups[26].Blue = 0x42;
            var viewModel = new UC_ICND2169_ND_ExtendViewModel();

            // The command writes to the simulated card through the Accessor the base set.
            viewModel.BtnSettingConfig.Execute(null);

            var sent = Read(0x37000400, 1024);
            Assert.Equal(128, sent.Length);
            Assert.Equal(new byte[] { 0x31, 0x1c }, sent.Skip(16).Take(2).ToArray());
            Assert.Equal(new byte[] { 0x42, 0x1c }, sent.Skip(13 * 8 + 4).Take(2).ToArray());
        }

        [Fact]
        public void FailureLEDElimination_ReachesTheCard()
        {
            // Makes the plug-in the selected chip before the view model's command runs.
            NewChip();
            var viewModel = new UC_ICND2169_ND_ExtendViewModel { FailureLEDEliminationEn = true };

            viewModel.ClickFailureLEDEliminationEn.Execute(null);

            // The enabled command is expected to leave six bytes at 0x010000B5 and 0x55 at
            // 0x020001A9 on the simulated card.
            Assert.Equal(new byte[] { 0x04, 0x0F, 0x20, 0x37, 0xFD, 0x02 }, Read(0x010000B5, 6));
            Assert.Equal(new byte[] { 0x55 }, Read(0x020001A9, 1));
        }
    }
}
