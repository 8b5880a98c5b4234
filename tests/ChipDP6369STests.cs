/*
 * Tests both DP6369S frame-rate versions as the host builds them. The static constructor registers
 * the 2.1 type under code 112 and the 3.x type under 113. The base constructor builds the card
 * with code 112 and a setting that has row edge on and open detection off. Chips created with
 * NewChip write their results into the card's CapabilityParam and register groups, and each test
 * reads those back from byte areas, packages or the card itself. The SelectedEquipmentManager
 * connection mode and ConstValue.Instance.IsEditing are process-wide singletons, so the tests that
 * change them set them back before finishing.
 */
using System;
using System.Linq;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using Chip_DP6369S_Pro.ViewModel;
using ChipCommon.Enums;
using ChipCommon.Factory;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using FourthGenProtocolLib;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using Nova.DMLayer.Object.Cabinet;
using PDLayer.Bin;
using ScanBoardAccessor;
using Xunit;
using Chip21 = Chip_DP6369S_Pro.SupportFrequency.Chip_DP6369S;
using Chip30 = Chip_DP6369S_Pro.SupportFrequency3_0.Chip_DP6369S;

namespace Tests
{
    /// <summary>
    /// 006 DP6369S, both frame-rate versions (2.1 and 3.x), through the host's path: the plug-in
    /// made by ChipFactoryHelper.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipDP6369STests : DpChipHostTestsBase
    {
        /// <summary>
        /// Code for the 2.1 version; it is also the code the base constructor builds the card with.
        /// </summary>
        private const int ChipCode21 = 112;

        /// <summary>
        /// Code for the 3.x version, used only through NewChip&lt;Chip30&gt;.
        /// </summary>
        private const int ChipCode30 = 113;

        /// <summary>
        /// Both versions are registered once, before any instance exists, so either code resolves
        /// through the factory.
        /// </summary>
        static ChipDP6369STests()
        {
            ChipFactoryHelper.RegisterChip(ChipCode21, 0, typeof(Chip21));
            ChipFactoryHelper.RegisterChip(ChipCode30, 0, typeof(Chip30));
        }

        /// <summary>
        /// The cbb byte 183 value 0x48 checked later depends on row edge being on and open
        /// detection off here.
        /// </summary>
        public ChipDP6369STests()
            : base(ChipCode21, new DPChipsSetting { K_ROW_EDGE = 1, K_OPEN_DET = 0, K_PWMWIDTH = 2, K_DISSHD_STEP = 1, K_PWM_STEP = 1 })
        {
        }

        [Fact]
        public void Host_MakesBothVersionsWithACapabilityPerFrameRate()
        {
            // NewChip<T> takes the chip code and the frame rates, giving one capability per rate
            // in that order.
            var chip21 = NewChip<Chip21>(ChipCode21, 60, 120);
            Assert.Equal("DP6369S", chip21.ChipPlugin.ChipName);
            Assert.Equal(FreVerionEnum.V2, chip21.ChipPlugin.VsFreqVersion);
            Assert.Equal(2f, chip21.VsFreqVersion);
            Assert.Equal(new[] { 60f, 120f }, chip21.CardParam.Select(cap => cap.GetFrequencyModel().FixedValue));
            // The 2.1 capability offers PLL M values 1 through 8.
            Assert.Equal(Enumerable.Range(1, 8), chip21.CardParam[0].PLLM_ItemSourse);

            // The 3.x version reports a different frequency-version enum from the 2.1 version.
            var chip30 = NewChip<Chip30>(ChipCode30, 50);
            Assert.Equal(FreVerionEnum.V3_1, chip30.ChipPlugin.VsFreqVersion);
            Assert.Equal(50f, chip30.CardParam[0].GetFrequencyModel().FixedValue);
            Assert.Equal("12.50", chip30.CardParam[0].DclkClock.Value);
        }

        [Fact]
        public void Calculator_FillsTheCardForTheFrameRate()
        {
            var capability = NewChip<Chip21>(ChipCode21).CardParam[0];
            _card.ConstData.ChipRegisterGroups[18].Red = 0x08;   // PWM width high bit: + 128
            _card.ConstData.ChipRegisterGroups[11].VRed = 0x4000; // doubled units

            capability.UpdateCapability(60);
            var param = _card.ConstData.CapabilityParam;
            // 2 x (128 + 101); units ceil((1 + 5 + 229) / 2) = 118, doubled, + blank 10.
            Assert.Equal(458u, param.GclkCountPerScan);
            // 118 doubled is 236, plus the blank of 10 gives 246.
            Assert.Equal(246u, param.TotalGclkUintCountPerScan);
            // 1560 below is 60 Hz times these 26 refreshes.
            Assert.Equal(26u, param.RefNumPerVs);
            Assert.Equal(1560, capability.RefreshRate);
            // 457 is one below GclkCountPerScan (458).
            Assert.Equal(457u, param.MaxGamma);
            // Few refreshes: register 17 bit 6 marks the low-frequency scan.
            Assert.Equal(0x40u, capability.Registers[17].R);
        }

        [Fact]
        public void ParameterChange_ReachesTheOtherFrameRates_InBothVersions()
        {
            var chip21 = NewChip<Chip21>(ChipCode21, 60, 120);
            chip21.SelectIndex = 1;
            chip21.CardParam[1].RowCtrlEndCbb = 7;
            chip21.CardParam[1].DrivedDclkMode = new Common.Public.Models.KeyAndValue { Key = 1 };
            // A CtrlPulseStartTime sync carries RowCtrlEndCbb to capability 0, and a SystemClock
            // sync carries DrivedDclkMode.
            chip21.SynAllFreParam(ReceiverParamEnum.CtrlPulseStartTime);
            chip21.SynAllFreParam(ReceiverParamEnum.SystemClock);
            Assert.Equal(7, chip21.CardParam[0].RowCtrlEndCbb);
            Assert.Equal(1, chip21.CardParam[0].DrivedDclkMode.Key);

            var chip30 = NewChip<Chip30>(ChipCode30, 60, 120);
            chip30.SelectIndex = 1;
            chip30.CardParam[1].BalnkStartTimecbb = 9;
            // While IsEditing is true the LatOff sync leaves capability 0 untouched. The flag is
            // cleared again so the next sync copies, and later tests are not blocked.
            ConstValue.Instance.IsEditing = true;
            chip30.SynAllFreParam(ReceiverParamEnum.LatOff);
            Assert.Equal(0, chip30.CardParam[0].BalnkStartTimecbb);
            ConstValue.Instance.IsEditing = false;
            chip30.SynAllFreParam(ReceiverParamEnum.LatOff);
            Assert.Equal(9, chip30.CardParam[0].BalnkStartTimecbb);
        }

        [Fact]
        public void Packages_PutEachFrameRateAtItsSlot_AsAskedFor()
        {
            var chip21 = NewChip<Chip21>(ChipCode21, 60, 120);
            // The connection mode is a singleton that other tests share, so the finally block sets
            // it back to None even when an assertion fails.
            try
            {
                // USB: the V2 slots of 60 and 120 Hz, the selected page also at 0x1b000000.
                SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode = EquipmentConnectionMode.USB;
                // In USB mode there is one Block for the selected page at 0x1b000000, then one per
                // frame rate at that rate's slot.
                Assert.Equal(new uint[] { 0x1b000000, 0x3700D000, 0x37017000 }, chip21.GetPackages<Block>().Select(block => block.RegisterAddr));
                // USB mode yields no PackageRequestV4 packages for this chip.
                Assert.Empty(chip21.GetPackages<PackageRequestV4>());
                // The 3.x version places the same two frame rates at different slot addresses.
                Assert.Equal(new uint[] { 0x1b000000, 0x37000400, 0x37010400 }, NewChip<Chip30>(ChipCode30, 60, 120).GetPackages<Block>().Select(block => block.RegisterAddr));

                // UDP: each page to its tag, as Blocks at the same card areas.
                SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode = EquipmentConnectionMode.UDP;
                // In UDP mode each frame rate's slot is followed by a Block at 0x1b000000, giving
                // four Blocks for two rates.
                Assert.Equal(new uint[] { 0x3700D000, 0x1b000000, 0x37017000, 0x1b000000 }, chip21.GetPackages<Block>().Select(block => block.RegisterAddr));
            }
            finally
            {
                SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode = EquipmentConnectionMode.None;
            }
        }

        [Fact]
        public void RegisterStreams_PatchTheirOffsets()
        {
            var chip = NewChip<Chip21>(ChipCode21);
            chip.CardParam[0].UpdateCapability(60);
            _card.ConstData.ChipRegisterGroups[10].Red = 0x02;
            _card.ConstData.ChipRegisterGroups[10].Green = 0x0F;

            var area02 = new byte[512];
            chip.IReplace02Address(ref area02);
            Assert.Equal(new byte[] { 6, 0x55, 1 }, new[] { area02[402], area02[425], area02[493] });

            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(_card, false);
            chip.IReplacecbbAddress(cbb);
            // Bytes 62..65 match those the DP3364SA writes. Byte 56 is asserted in addition.
            Assert.Equal(new byte[] { 0x1d, 0x40, 0x01, 10, 0 }, new[] { cbb[56], cbb[62], cbb[63], cbb[64], cbb[65] });
            // Row edge on: bit 6, and bit 3.
            Assert.Equal(0x48, cbb[183]);

            chip.SetRegisterBadPoint(false);
            var info = _card.Scanboard02Info;
            Assert.Equal(0x1e, info.SendDataDisplay[123]);
            Assert.Equal(6, info.SendDataBadPoint[123]);
            Assert.Equal(new short[] { 2560, 2560, 2560, 0 }, info.FirstConfigRegister);
            // The bad-point register set holds six groups.
            Assert.Equal(6, _card.ConstData.ChipRegisterBadPoint.Length);
            // The latched power-on set skips group 8; group 10 keeps the SD switch: bits 5..4 = 1.
            var latched = _card.ConstData.ChipRegisterLatPower;
            // Bits 5..4 of group 10 are forced to 1: 0x02 becomes 0x12 and 0x0F becomes 0x1F.
            Assert.Equal(new uint[] { 0x12, 0x1F }, new[] { latched[9].Red, latched[9].Green });
        }

        [Fact]
        public void SmartSettings_SetTheCabinetForTheChip()
        {
            var chip = NewChip<Chip30>(ChipCode30);
            _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType = ModuleScreenDriverType.SingleDriver;

            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            Assert.Equal(32, _card.VarData.LogicalDataGroupCount);
            Assert.Equal(960u, _card.ConstData.CapabilityParam.ShiftUnitCount);
            Assert.Equal(5, _card.ConstData.CapabilityParam.AddrExtend);
            var groups = _card.ConstData.ChipRegisterGroups;
            // Before the scan setting, 255 refreshes are split as bit 7 in group 13 plus 0x7F in
            // group 1, and group 0 Blue is 31.
            Assert.Equal(new uint[] { 31, 0x80, 0x7F }, new[] { groups[0].Blue, groups[13].Blue, groups[1].Blue });

            // After distribution finishes with an S128 scan, group 1 Blue drops below 0x7F.
            Assert.True(chip.UpdateScanBoardParamAfterDistributionFinish(new AutoSetStepParam { ScanType = ModuleScanType.S128 }));
            Assert.True(groups[1].Blue < 0x7F);
        }

        [Fact]
        public void FrameRateLimits_OfThe3xVersion()
        {
            var chip = NewChip<Chip30>(ChipCode30, 60, 120);
            // Capability 1 gets DCLK key 5, and the 25 MHz DclkFreMax below follows from that
            // choice.
            chip.CardParam[1].DclkClock = chip.CardParam[1].DclkClock_ItemSourse.First(item => item.Key == 5);
            chip.CardParam[0].BrightEfficiency = 40;
            chip.CardParam[1].BrightEfficiency = 30;

            chip.UpdateGlobalParam(ReceiverParamEnum.All);
            Assert.Equal(25, chip.DclkFreMax);
            // The global value, 30, is the smaller of the two capabilities' 40 and 30.
            Assert.Equal(30, chip.BrightEfficiency);
            // 1e9 ns over (16 x 320 x 32 x 16 ... ) DCLKs of 40 ns: a frame of the 32 scan lines.
            Assert.Equal(Math.Round(1e9 / (125 / 25.0 * 8 * (48 + 320 + 16 * 32 * 320 + 32 * 2 + 2)), 2), chip.GetRefeshVsFreMax());
            var tMin = chip.GetDclkTMin(60);
            // TDclkFreMin stores the minimum DCLK period cut to a whole number.
            Assert.Equal((uint)tMin, _card.ConstData.CapabilityParam.TDclkFreMin);
            // The minimum DCLK frequency is 1000 over that period, rounded to two places.
            Assert.Equal(Math.Round(1000 / tMin, 2), chip.GetDclkFreMin(0));

            chip.UpdatePMNToSelectFreq(new SampleConfig { M1 = 3, N1 = 2, DclkUnitcycle = 8 }, 0);
            Assert.Equal(new[] { 3, 2, 8 }, new[] { chip.CardParam[0].PLLM, chip.CardParam[0].PLLN, chip.CardParam[0].DclkClock.Key });
            // With M1 = 0 the configuration is not applied, so the DCLK key stays at 8 from the
            // previous call.
            chip.UpdatePMNToSelectFreq(new SampleConfig { M1 = 0, N1 = 2, DclkUnitcycle = 4 }, 0);
            Assert.Equal(8, chip.CardParam[0].DclkClock.Key);
        }

        [Fact]
        public void ReadBack_OfThe3xVersion_TakesTheRegistersFromTheCard()
        {
            var chip = NewChip<Chip30>(ChipCode30);
            var area02 = new byte[512];
            // G of register 1 is written into area02 and then zeroed, so the final assertion can
            // only pass if AnalysisChipRelatedData reads it back from Address200Data.
            chip.Register[0].Registers[1].G = 0x1234;
            chip.IReplace02Address(ref area02);
            chip.Register[0].Registers[1].G = 0;

            var card = _card;
            chip.AnalysisChipRelatedData(new CabinetConvertHelper.RecviverCardReadParam { Address200Data = area02 }, ref card);
            Assert.Equal(0x1234u, chip.Register[0].Registers[1].G);
        }

        [Fact]
        public void ViewModel_RemovesBrightPoints_AndComputesTheCurrentGain()
        {
            var viewModel = new UC_DP6369S_ExtendViewModel();
            _card.ConstData.ChipRegisterGroups[0].Red = 0x05;

            // The first byte sent is 0x85: group 0 Red (0x05) with bit 7 set to clear the buffer.
            viewModel.RemoveBadPointBut.Execute(null);
            // Six register groups, 8 bytes each; the first clears the buffer (bit 7).
            var sent = Read(0x37000400, 1024);
            // 48 bytes is six groups of 8.
            Assert.Equal(48, sent.Length);
            Assert.Equal(new byte[] { 0x85, 0x00, 0x80, 0x00 }, sent.Take(4).ToArray());

            // 8 mA of the DP6369S's 16 is step 32 of 64 (code 31).
            int reg08 = 0x40, reg0f = 0;
            viewModel.CallDllToReg(ref reg08, ref reg0f, 8, 0);
            // reg08 keeps its 0x40 bit and takes code 31 in its low bits: 0x40 | 0x1F = 0x5F. Knee
            // grade 0 leaves reg0f at 0.
            Assert.Equal(new[] { 0x5F, 0 }, new[] { reg08, reg0f });
        }
    }
}
