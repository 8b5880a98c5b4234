/*
 * Tests the DP3364SA chip as the host builds it. A static constructor registers chip code 111 with
 * ChipFactoryHelper, and each test asks the base class for a chip whose capability list holds one
 * entry per frame rate passed in. The base constructor supplies a card and a DP chip setting. Each
 * test then drives capabilities, parameter synchronisation, register-stream patching, smart
 * settings or the extend view model, and reads the results back from that card's data. The
 * collection attribute keeps these tests from running in parallel with others in the same
 * collection, because flags such as ConstValue.Instance.IsEditing are global.
 */
using System.Collections.Generic;
using System.Linq;
using Chip_DP3364SA_Pro.SupportFrequency;
using Chip_DP3364SA_Pro.ViewModel;
using ChipCommon.Enums;
using ChipCommon.Factory;
using ChipCommon.Model;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using ScanBoardAccessor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 004 DP3364SA through the host's path: the plug-in made by ChipFactoryHelper.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipDP3364SATests : DpChipHostTestsBase
    {
        /// <summary>
        /// The base constructor and NewChip both pass this code, so the factory resolves it to the
        /// DP3364SA type registered below.
        /// </summary>
        private const int ChipCode = 111;

        /// <summary>
        /// Runs once per test class, before any instance constructor, so code 111 is registered
        /// before the base constructor asks the factory for it.
        /// </summary>
        static ChipDP3364SATests()
        {
            ChipFactoryHelper.RegisterChip(ChipCode, 0, typeof(Chip_DP3364SA));
        }

        /// <summary>
        /// The cbb byte 183 expected in RegisterStreams_PatchTheirOffsets (0x88) follows from the
        /// open-detection and row-edge flags set here.
        /// </summary>
        public ChipDP3364SATests()
            : base(ChipCode, new DPChipsSetting { K_ROW_EDGE = 0, K_OPEN_DET = 1, K_PWMWIDTH = 2, K_DISSHD_STEP = 1, K_PWM_STEP = 1 })
        {
        }

        /// <summary>
        /// With no rates the tests still index CardParam[0], so they rely on at least one
        /// capability existing.
        /// </summary>
        private Chip_DP3364SA NewChip(params float[] frameRates)
        {
            return NewChip<Chip_DP3364SA>(ChipCode, frameRates);
        }

        [Fact]
        public void Host_MakesThePluginWithACapabilityPerFrameRate()
        {
            // The capabilities come back in the order of the rates given, which the FixedValue
            // sequence checks.
            var chip = NewChip(60, 120);

            Assert.Equal("DP3364SA", chip.ChipPlugin.ChipName);
            Assert.Equal(FreVerionEnum.CPN, chip.ChipPlugin.VsFreqVersion);
            Assert.Equal(2f, chip.VsFreqVersion);
            Assert.Equal(new[] { 60f, 120f }, chip.CardParam.Select(cap => cap.GetFrequencyModel().FixedValue));
            // The card's DCLK is selected from the DP list (unit cycle 10 is 12.50 MHz).
            Assert.Equal("12.50", chip.CardParam[0].DclkClock.Value);
        }

        [Fact]
        public void Calculator_FillsTheCardForTheFrameRate()
        {
            var capability = NewChip().CardParam[0];

            capability.UpdateCapability(60);
            // The same CapabilityParam object is rewritten by each later UpdateCapability call,
            // which is why the 120 Hz and no-DCLK checks below reuse param without reading it
            // again.
            var param = _card.ConstData.CapabilityParam;
            // 2 pulses a PWM count x 101; units ceil((1 + 5 + 101) / 2) + blank 10.
            Assert.Equal(202u, param.GclkCountPerScan);
            Assert.Equal(64u, param.TotalGclkUintCountPerScan);
            // (16 666.7 us x 125 - (48 + 320) x 10) ticks over 64 x 32 x 10 + 20.
            Assert.Equal(101u, param.RefNumPerVs);
            // 6060 is 60 Hz times the 101 refreshes per frame found above.
            Assert.Equal(6060, capability.RefreshRate);
            Assert.Equal(12.5m, capability.GclkClock);
            Assert.Equal(10u, param.GclkUnitCycle);
            // 201 is one below GclkCountPerScan (202).
            Assert.Equal(201u, param.MaxGamma);
            Assert.Equal(13, capability.GrayDepth);

            capability.UpdateCapability(120);
            // At 120 Hz the frame time halves, so the refreshes per frame drop from 101 to 50.
            Assert.Equal(50u, param.RefNumPerVs);

            // Without a DCLK the PLL makes no GCLK: the refresh rate is kept (logged); the gray
            // limits are still computed.
            capability.DclkClock = null;
            capability.UpdateCapability(60);
            Assert.Equal(0m, capability.GclkClock);
            // 6000 is the value left by the 120 Hz run (120 x 50), not 60 x 101.
            Assert.Equal(6000, capability.RefreshRate);
            Assert.Equal(201u, param.MaxGamma);
        }

        [Fact]
        public void ParameterChange_ReachesTheOtherFrameRates()
        {
            var chip = NewChip(60, 120);
            // Capability 1 is marked as selected, so it is the source whose values are copied to
            // the other frame rate.
            chip.SelectIndex = 1;
            chip.CardParam[1].BlankTime = 300;
            chip.CardParam[1].BalnkStartTimecbb = 40;

            // Completing a BlankTime change copies only that field: BlankTime reaches capability
            // 0, while BalnkStartTimecbb waits for its own SynAllFreParam call.
            chip.CardParam[1].CapParamChangeComplete(ReceiverParamEnum.BlankTime, MessengerToken.CapParam_ValueChange);
            Assert.Equal(300, chip.CardParam[0].BlankTime);
            Assert.Equal(0, chip.CardParam[0].BalnkStartTimecbb);
            chip.SynAllFreParam(ReceiverParamEnum.BalnkStartTimecbb);
            Assert.Equal(40, chip.CardParam[0].BalnkStartTimecbb);

            // Nothing is copied while a value is being edited.
            chip.CardParam[1].BlankTime = 400;
            ConstValue.Instance.IsEditing = true;
            chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
            Assert.Equal(300, chip.CardParam[0].BlankTime);
        }

        [Fact]
        public void RegisterStreams_PatchTheirOffsets()
        {
            var chip = NewChip();
            chip.CardParam[0].UpdateCapability(60);
            _card.ConstData.ChipRegisterGroups[10].Red = 0x32;
            _card.ConstData.ChipRegisterGroups[10].Green = 0x31;
            _card.ConstData.ChipRegisterGroups[10].Blue = 0x30;

            var area02 = new byte[512];
            // Only three offsets of the 512-byte area are asserted.
            chip.IReplace02Address(ref area02);
            Assert.Equal(new byte[] { 6, 0x55, 1 }, new[] { area02[402], area02[425], area02[493] });

            // The cbb stream is built after UpdateCapability(60), so it carries the 60 Hz results
            // patched below.
            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(_card, false);
            chip.IReplacecbbAddress(cbb);
            Assert.Equal(new byte[] { 0x40, 0x01, 10, 0 }, cbb.Skip(62).Take(4).ToArray());
            // Bytes 91..92 hold 64 low byte first, the TotalGclkUintCountPerScan found for 60 Hz.
            Assert.Equal(new byte[] { 64, 0 }, cbb.Skip(91).Take(2).ToArray());
            // 101 is RefNumPerVs at 60 Hz.
            Assert.Equal(101, cbb[141]);
            // Open detection on, row edge off, mode 0: 0x80 + 8.
            Assert.Equal(0x88, cbb[183]);

            // Fills the display, bad-point and power-on buffers of Scanboard02Info and the latched
            // power-on register set.
            chip.SetRegisterBadPoint(false);
            var info = _card.Scanboard02Info;
            Assert.Equal(0x14, info.SendDataDisplay[123]);
            Assert.Equal(0x06, info.SendDataBadPoint[123]);
            Assert.Equal(0, info.SendDataPowerOn[57]);
            // The latched power-on set skips group 8; group 10 clears bits 5..4 of each colour.
            var latched = _card.ConstData.ChipRegisterLatPower;
            // Because group 8 is skipped, latched[9] holds group 10. Clearing 0x30 from 0x32, 0x31
            // and 0x30 leaves 2, 1 and 0.
            Assert.Equal(new uint[] { 2, 1, 0 }, new[] { latched[9].Red, latched[9].Green, latched[9].Blue });
            // A null input gives an empty result rather than an exception.
            Assert.Empty(Chip_DP3364SA.DealPowerOnICReg(null));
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

            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            Assert.Equal(16, _card.VarData.LogicalDataGroupCount);
            Assert.Equal(320u, _card.ConstData.CapabilityParam.ShiftUnitCount);
            Assert.Equal(5, _card.ConstData.CapabilityParam.AddrExtend);
            // At 20 Hz the refreshes reach the 256 the code holds: 255 split into bit 7 of group
            // 13 and bits 6..0 of group 1, on every colour.
            var groups = _card.ConstData.ChipRegisterGroups;
            Assert.Equal(new uint[] { 0x80, 0x80, 0x80, 0x7F, 0x7F, 0x7F }, new[] { groups[13].Red, groups[13].Green, groups[13].Blue, groups[1].Red, groups[1].Green, groups[1].Blue });

            Assert.True(chip.UpdateScanBoardParamAfterScanSetting(new AutoSetStepParam { ScanType = ModuleScanType.S128 }));
            // Only the low 7 bits of group 0 Blue are compared.
            Assert.Equal(31u, groups[0].Blue & 0x7F);
            Assert.Equal(0u, groups[13].Red);
            // After the S128 scan setting, the refresh count fits in group 1 alone: 100 is below
            // 128, so bit 7 in group 13 is cleared.
            Assert.Equal(100u, groups[1].Red);
        }

        [Fact]
        public void ViewModel_NotifiesRegisterChanges()
        {
            var viewModel = new UC_DP3364SA_ExtendViewModel();
            var changes = new List<UCPropertyNotifyModel>();
            // Every notification batch is appended to changes, so the assertion sees them in the
            // order the setters ran.
            viewModel.UCPropertyNotify = changes.AddRange;

            viewModel.CouplingEnhanceEnableG = true;
            viewModel.ChannelOpenSpeedEnhanceEnableB = true;
            viewModel.RChannelOpenSpeedDP3364SA = 2;
            viewModel.RChannelOpenSpeedDP3364SA = 4;
            // The two assignments to RChannelOpenSpeedDP3364SA leave a single Red entry in the
            // expected list.
            Assert.Equal(new[] { "8 Green 6..6 = 1", "7 Blue 5..5 = 1", "10 Red 3..2 = 2" },
                changes.Select(c => $"{c.Index} {c.RGBType} {c.StartBitIndex}..{c.EndBitIndex} = {c.Value}"));
            Assert.Equal(2, viewModel.ConstantCurrentInflectionPointGrade_ItemSource.Count);

            viewModel.RegisterList = new List<Register>();
            viewModel.SetUCPropertyValue(new Register { Index = 11, R = 0x04, G = 0x0C });
            // Bits 3..2 of register 11 are read back: 0x04 gives 1, 0x0C gives 3, and Blue's 0
            // gives 0.
            Assert.Equal(new[] { 1, 3, 0 }, new[] { viewModel.RChannelOpenSpeedDP3364SA, viewModel.GChannelOpenSpeedDP3364SA, viewModel.BChannelOpenSpeedDP3364SA });
        }
    }
}
