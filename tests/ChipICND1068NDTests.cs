/*
 * Runs the ICND1068_ND plug-in through the host's factory over a card built by NewCard, then
 * checks what its capability calculator, register streams, smart-setting hooks and extend view
 * model write to that card or to the simulated card. The static constructor registers the plug-in
 * type before any test calls NewChip. Each test gets a fresh instance, so the base constructor
 * installs a new card, and the base Dispose restores the shared singletons afterwards. Tests in
 * the ReceiverCardInstance collection share those singletons, so xUnit runs them one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using Chip_ICND1068_ND_Pro.SupportFrequency;
using Chip_ICND1068_ND_Pro.ViewModel;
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
    /// 007 ICND1068_ND through the host's path: the plug-in made by ChipFactoryHelper over the
    /// program's card, with no chip page shown (IsSending), the simulated card as the Accessor.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipICND1068NDTests : ChipHostTestBase
    {
        /// <summary>
        /// Key the plug-in is registered under; NewCard writes it as the module's DriverChipType,
        /// and NewChip passes it to the factory.
        /// </summary>
        private const int ChipCode = 1068;

        /// <summary>
        /// Runs once, before the first test instance exists, so code 1068 is known to
        /// ChipFactoryHelper before any NewChip call.
        /// </summary>
        static ChipICND1068NDTests()
        {
            ChipFactoryHelper.RegisterChip(ChipCode, 0, typeof(Chip_ICND1068_ND));
        }

        /// <summary>
        /// Each test builds its own card, which the base constructor makes the program's
        /// ReceiverCardInstance.
        /// </summary>
        public ChipICND1068NDTests() : base(NewCard())
        {
        }

        /// <summary>
        /// One serial 32-scan module; PLL 4 / (2 x 1) over 32 register groups; 256 GCLKs a scan;
        /// DCLK unit cycle 10 (12.5 MHz); blank 100; 768 shift units.
        /// </summary>
        private static ReceiverCard NewCard()
        {
            var card = SerialCard(ChipCode, 32, 768);
            card.ConstData.ChipRegisterGroups[2].Red = 2;
            card.ConstData.ChipRegisterGroups[3].Red = 4;
            card.ConstData.ChipRegisterGroups[4].Red = 1;
            card.ConstData.ChipRegisterGroups[5].Red = 64;
            return card;
        }

        /// <summary>
        /// With no rates, FrequencyDefaults keeps whatever the plug-in set, and the base does not
        /// call InitParam again.
        /// </summary>
        private Chip_ICND1068_ND NewChip(params float[] frameRates)
        {
            return NewChip<Chip_ICND1068_ND>(ChipCode, frameRates);
        }

        [Fact]
        public void Host_MakesThePluginWithACapabilityPerFrameRate()
        {
            // Two rates give two capabilities, in the order given.
            var chip = NewChip(60, 120);

            // The factory leaves this plug-in as the selected chip, and it is the same object the
            // card's Chip holds.
            Assert.Same(chip, ChipCommon.ConstValue.NowSelectChipCommon);
            Assert.Equal("ICND1068_ND", chip.ChipPlugin.ChipName);
            Assert.True(chip.ChipPlugin.IsSupportFrequency);
            Assert.Equal(FreVerionEnum.V2, chip.ChipPlugin.VsFreqVersion);
            Assert.Equal(2f, chip.VsFreqVersion);
            Assert.Equal(2, chip.CardParam.Count);
            // Register[1] has one entry per card register group, which is 32 here.
            Assert.Equal(32, chip.Register[1].Registers.Count);
            Assert.Equal(new[] { 60f, 120f }, chip.CardParam.Select(cap => cap.GetFrequencyModel().FixedValue));
            // The card's DCLK is selected (unit cycle 10 is 12.50 MHz).
            Assert.Equal("12.50", chip.CardParam[0].DclkClock.Value);
            // The PMN choices are filled, and the value read is 2, the same figure NewCard writes
            // to group 2's Red.
            Assert.NotEmpty(chip.CardParam[0].PMN_ItemSourse);
            Assert.Equal(2f, chip.CardParam[0].PMN.Value);
        }

        [Fact]
        public void Calculator_FillsTheCardForTheFrameRate()
        {
            // No rates are given, so the plug-in's first default capability is used.
            var capability = NewChip().CardParam[0];

            // Computes for 60 Hz and writes into the card's CapabilityParam and registers, which
            // are read back below.
            capability.UpdateCapability(60);
            var param = _card.ConstData.CapabilityParam;
            // 48 refreshes a frame at 60 Hz gives a RefreshRate of 48 x 60 = 2880.
            Assert.Equal(48u, param.RefNumPerVs);
            Assert.Equal(2880, capability.RefreshRate);
            Assert.Equal(129u, param.GclkCountPerScan);
            // PWM maximum (47 + 1) x 64 x 4 - 1 = 12287 needs 14 bits.
            Assert.Equal(12287u, param.MaxGamma);
            Assert.Equal(14u, param.GrayDepth);
            Assert.Equal(94.37m, capability.BrightEfficiency);
            // 12.5 MHz DCLK times the PLL ratio 4 / (2 x 1) = 2 from NewCard gives 25 MHz.
            Assert.Equal("25.00MHz", capability.GclkFreq);
            // The refresh code (refreshes less one) goes to bits 6..0 of register 1.
            Assert.Equal(47u, _card.ConstData.ChipRegisterGroups[1].Red & 0x7F);

            // At 120 Hz the count is 23, not half of 48, so it is not simply scaled by the rate.
            capability.UpdateCapability(120);
            Assert.Equal(23u, param.RefNumPerVs);
        }

        [Fact]
        public void PresetValues_RoundTripThroughTheRegisters()
        {
            var chip = NewChip();
            var capability = chip.CardParam[0];

            // Choices are picked by key from the item lists; each setter writes the register bits
            // checked below, before any explicit save.
            capability.PartNumPerRef = capability.PartNumPerRef_ItemSourse.First(item => item.Key == 2);
            capability.DrivedDclkMode = capability.DrivedDclkMode_ItemSourse.First(item => item.Key == 1);
            capability.DoubleFreqEnable = true;

            // In the order set, the asserts read: part key 2 in the low byte of group 5's VRed,
            // DCLK mode 1 in bit 0 of group 0x17's VRed, and double frequency in bit 5 of that
            // group's Red.
            Assert.Equal(2u, _card.ConstData.ChipRegisterGroups[5].VRed & 0xFF);
            Assert.Equal(1u, _card.ConstData.ChipRegisterGroups[0x17].VRed & 1);
            Assert.Equal(1u, (_card.ConstData.ChipRegisterGroups[0x17].Red >> 5) & 1);
            // Rebuilding the UI values from the registers must give back the same three choices.
            capability.UpdateReceiverCardToUIParam();
            Assert.Equal(2, capability.PartNumPerRef.Key);
            Assert.Equal(1, capability.DrivedDclkMode.Key);
            Assert.True(capability.DoubleFreqEnable);
        }

        [Fact]
        public void ParameterChange_ReachesTheOtherFrameRates()
        {
            var chip = NewChip(60, 120);
            // Index 1 makes the 120 Hz capability the selected one, so its change is the one
            // copied.
            chip.SelectIndex = 1;
            chip.CardParam[1].BlankTime = 300;

            // Completing the change copies BlankTime 300 from the selected capability to the 60 Hz
            // one.
            chip.CardParam[1].CapParamChangeComplete(ReceiverParamEnum.BlankTime, MessengerToken.CapParam_ValueChange);
            Assert.Equal(300, chip.CardParam[0].BlankTime);

            // Nothing is copied while a value is being edited, nor for a selection past the rates.
            chip.CardParam[1].BlankTime = 400;
            // While IsEditing is set, SynAllFreParam copies nothing; Dispose also clears the flag
            // if an assert fails before it is reset here.
            ConstValue.Instance.IsEditing = true;
            chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
            ConstValue.Instance.IsEditing = false;
            // Index 2 is past both capabilities, so this call copies nothing either, and the 60 Hz
            // one keeps 300 rather than 400.
            chip.SelectIndex = 2;
            chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
            Assert.Equal(300, chip.CardParam[0].BlankTime);
        }

        [Fact]
        public void RegisterStreams_PatchTheirOffsets()
        {
            var chip = NewChip();
            // The streams carry calculated values, for example the 48 refreshes expected at
            // cbb[141], so the capability is computed first.
            chip.CardParam[0].UpdateCapability(60);

            // 512 bytes is long enough for every offset patched, unlike the base's 400-byte area,
            // which is left untouched.
            var area02 = new byte[512];
            // Register 0's R value 0x1234 is expected at 0x8d, low byte first.
            chip.Register[0].Registers[0].R = 0x1234;
            _card.ConstData.ChipRegisterGroups[14].Red = 2;
            chip.IReplace02Address(ref area02);
            Assert.Equal(new byte[] { 0x34, 0x12 }, area02.Skip(0x8d).Take(2).ToArray());
            Assert.Equal(0x55, area02[425]);
            Assert.Equal(0x01, area02[493]);

            // The card's CBB is built once and then patched in place by each call below.
            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(_card, false);
            chip.IReplacecbbAddress(cbb);
            // Bytes 62 and 63 hold 0x0300 = 768, the shift units, low byte first.
            Assert.Equal(new byte[] { 0x00, 0x03 }, cbb.Skip(62).Take(2).ToArray());
            // Byte 141 holds the 48 refreshes, and byte 159 holds the DCLK unit cycle of 10.
            Assert.Equal(48, cbb[141]);
            Assert.Equal(10, cbb[159]);
            Assert.Equal(1, cbb[134]);
            // With P615 support on, a second patch also writes byte 123: 0x2F = 47, the refresh
            // count less one.
            ConstFunctionList.Instance.IsSupportScanP615 = true;
            chip.IReplacecbbAddress(cbb);
            Assert.Equal(0x2F, cbb[123]);

            // P615 support is turned off again before the bad-point streams are built.
            ConstFunctionList.Instance.IsSupportScanP615 = false;
            chip.SetRegisterBadPoint(false);
            var info = _card.Scanboard02Info;
            Assert.Equal(new byte[] { 10, 0 }, info.SendDataBadPoint.Skip(64).Take(2).ToArray());
            Assert.Equal(0x10, info.SendDataBadPoint[123]);
            // The power-on stream holds 0x0022 = 34 at bytes 56 and 57, and the display stream
            // holds the same 34 at byte 123.
            Assert.Equal(new byte[] { 0x22, 0x00 }, info.SendDataPowerOn.Skip(56).Take(2).ToArray());
            Assert.Equal(34, info.SendDataDisplay[123]);
            // The point-detect stream must be an array of its own, not the bad-point one.
            Assert.NotSame(info.SendDataBadPoint, info.SendDataPointDtect);
            Assert.Equal(0xaau, _card.ConstData.ChipRegisterBadPoint[0].Red);
            // The latched-power registers match the card's 32 groups, and there are 128
            // point-detect registers.
            Assert.Equal(32, _card.ConstData.ChipRegisterLatPower.Length);
            Assert.Equal(128, _card.ConstData.ChipRegisterPointDetect.Length);
        }

        [Fact]
        public void ShortBuffers_AreLeftAlone()
        {
            // Uses the base's 400- and 1000-byte buffers, which are too short for this chip's
            // offsets.
            AssertShortBuffersAreLeftAlone(NewChip());
        }

        [Fact]
        public void SmartSettings_SetTheCabinetForTheChip()
        {
            var chip = NewChip();

            // Filling from the 32-scan module sets the card for this chip: 32 data groups, 768
            // shift units, address extend 5, scan type 128, and 127 = 128 - 1 in bits 6..0 of
            // group 0's Red.
            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            Assert.Equal(32, _card.VarData.LogicalDataGroupCount);
            Assert.Equal(768u, _card.ConstData.CapabilityParam.ShiftUnitCount);
            Assert.Equal(5, _card.ConstData.CapabilityParam.AddrExtend);
            Assert.Equal((byte)128, _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType);
            Assert.Equal(127u, _card.ConstData.ChipRegisterGroups[0].Red & 0x7F);

            // The scan-setting hook also writes 127 into the green bits of the chip's own
            // Register[0].
            Assert.True(chip.UpdateScanBoardParamAfterScanSetting(new AutoSetStepParam { ScanType = ModuleScanType.S128 }));
            Assert.Equal(127u, chip.Register[0].Registers[0].G & 0x7F);
            Assert.True(chip.GetAutoStepRGBShowHeight(out var height));
            Assert.Equal(128, height);
            // Only 128-scan is accepted here; the unlisted value 129 and a null step are refused.
            Assert.True(chip.IsSupportScanType(new AutoSetStepParam { ScanType = ModuleScanType.S128 }));
            Assert.False(chip.IsSupportScanType(new AutoSetStepParam { ScanType = (ModuleScanType)129 }));
            Assert.False(chip.IsSupportScanType(null));

            // With no modules, filling reports false.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos = new ModuleInfo[0];
            Assert.False(chip.FilledModuleInfoToScanBoardProperty());
        }

        [Fact]
        public void CurrentGain_TableAndGains()
        {
            // The view model is built without NewChip, over the card the base constructor
            // installed.
            var viewModel = new UC_ICND1068_ND_ExtendViewModel();

            var steps = viewModel.CreateDefineCurrentGainStepInfo();
            // 128 steps in two halves whose end points fit steps of 1/128 from 0.5 (step 63: 0.5 +
            // 63/128 = 0.9921875) and of 1/64 from 1 (step 127: 1 + 63/64 = 1.984375).
            Assert.Equal(128, steps.TotalStep);
            Assert.Equal(0.5f, steps.GainStepMapping[0].CurrentGain);
            Assert.Equal(0.9921875f, steps.GainStepMapping[63].CurrentGain);
            Assert.Equal(1f, steps.GainStepMapping[64].CurrentGain);
            Assert.Equal(1.984375f, steps.GainStepMapping[127].CurrentGain);
            Assert.Equal(124, viewModel.GetDefaultGain().RLevel);

            // Gains that are set are read back unchanged.
            viewModel.SetGainInfo(new GainInfo { RGain = 70, GGain = 80, BGain = 90 });
            var gains = viewModel.GetGainInfo();
            Assert.Equal(new[] { 70, 80, 90 }, new[] { gains.RGain, gains.GGain, gains.BGain });
        }

        [Fact]
        public void ViewModel_NotifiesRegisterChanges()
        {
            var viewModel = new UC_ICND1068_ND_ExtendViewModel();
            var changes = new List<UCPropertyNotifyModel>();
            // Each notification batch is appended, so the order of writes is kept.
            viewModel.UCPropertyNotify = changes.AddRange;

            viewModel.RShadowEliminationLevel = 5;
            viewModel.RLowGrayFirstLineDarkCompsention = 29;
            viewModel.FailureLEDEliminationEn = true;

            // Three properties give four writes, checked as index, colour, bit range and value;
            // the compensation 29 = 3 x 8 + 5 splits into 3 in group 15 and 5 in group 16.
            Assert.Equal(new[] { "19 Red 4..0 = 26", "15 Red 5..4 = 3", "16 Red 7..5 = 5", "14 V 1..1 = 1" },
                changes.Select(c => $"{c.Index} {c.RGBType} {c.StartBitIndex}..{c.EndBitIndex} = {c.Value}"));
            // Enabling failure-LED elimination also sets the card's IsCommonStarSwipPoint flag.
            Assert.True(_card.Scanboard02Info.IsCommonStarSwipPoint);
        }

        [Fact]
        public void BadPointConfiguration_ReachesTheCard()
        {
            // Group 2's VRed of 0x31 is expected again in bytes 16 and 17 of what is sent.
            _card.ConstData.ChipRegisterGroups[2].VRed = 0x31;
            var viewModel = new UC_ICND1068_ND_ExtendViewModel();

            // The command writes to the simulated card through the Accessor the base set, and Read
            // fetches it from there.
            viewModel.BtnSettingConfig.Execute(null);

            // Sixteen 8-byte patterns at the first special-register slot; the third carries the
            // low byte of register group 2's V with 28.
            var sent = Read(0x37000400, 1024);
            // 1024 bytes are asked for, but only the 128 written come back: sixteen patterns of 8
            // bytes each.
            Assert.Equal(128, sent.Length);
            Assert.Equal(new byte[] { 0xaa, 0x00, 0xaa, 0x00, 0xaa, 0x00, 0x00, 0x00 }, sent.Take(8).ToArray());
            Assert.Equal(new byte[] { 0x31, 28 }, sent.Skip(16).Take(2).ToArray());
        }
    }
}
