using System.Linq;
using Chip_MBI5756_ND_Pro.ViewModel;
using ChipCommon.Enums;
using ChipCommon.Factory;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.CabinetConstruction;
using ScanBoardAccessor;
using Xunit;
using Chip2_1 = Chip_MBI5756_ND_Pro.SupportFrequency2_1.Chip_MBI5756_ND;
using Chip3_0 = Chip_MBI5756_ND_Pro.SupportFrequency3_0.Chip_MBI5756_ND;

namespace Tests
{
    /// <summary>
    /// 010 MBI5756_ND, both plug-ins (2.1 and 3.0, one capability), through the host's path: made
    /// by ChipFactoryHelper over the program's card, no chip page shown (IsSending), the simulated
    /// card as the Accessor.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipMBI5756NDTests : ChipHostTestBase
    {
        private const int ChipCode2_1 = 131;
        private const int ChipCode3_0 = 132;

        static ChipMBI5756NDTests()
        {
            ChipFactoryHelper.RegisterChip(ChipCode2_1, 0, typeof(Chip2_1));
            ChipFactoryHelper.RegisterChip(ChipCode3_0, 0, typeof(Chip3_0));
        }

        /// <summary>
        /// One serial 32-scan module over 32 register groups (M code 0: 12, G 1, gray depth 16);
        /// DCLK unit cycle 10 (12.5 MHz); blank 100; 960 shift units.
        /// </summary>
        public ChipMBI5756NDTests() : base(SerialCard(ChipCode2_1, 32, 960))
        {
        }

        [Fact]
        public void Host_MakesBothPluginsWithACapabilityPerFrameRate()
        {
            var chip2 = NewChip<Chip2_1>(ChipCode2_1, 60, 120);
            Assert.Same(chip2, ChipCommon.ConstValue.NowSelectChipCommon);
            Assert.Equal("MBI5756_ND", chip2.ChipPlugin.ChipName);
            Assert.Equal(FreVerionEnum.CHIPTWOVSSYNC, chip2.ChipPlugin.VsFreqVersion);
            Assert.Equal(2f, chip2.VsFreqVersion);
            Assert.Equal(new[] { 60f, 120f }, chip2.CardParam.Select(cap => cap.GetFrequencyModel().FixedValue));

            var chip3 = NewChip<Chip3_0>(ChipCode3_0, 60);
            Assert.Equal("MBI5756_ND", chip3.ChipPlugin.ChipName);
            Assert.Equal(FreVerionEnum.V3_0, chip3.ChipPlugin.VsFreqVersion);
            Assert.Equal(60f, chip3.CardParam[0].GetFrequencyModel().FixedValue);
            Assert.Equal(32, chip3.Register[0].Registers.Count);
        }

        [Fact]
        public void Calculator_FillsTheCardForTheFrameRate()
        {
            var capability = NewChip<Chip2_1>(ChipCode2_1).CardParam[0];

            capability.UpdateCapability(60);
            var param = _card.ConstData.CapabilityParam;
            // Gray depth 16, single refresh: 64 refreshes a frame, 1024 GCLKs a scan line plus the
            // blanking (3) and gradient (1) times, in DCLK units G/M = 1/12, rounded up: 86.
            Assert.Equal(64u, param.RefNumPerVs);
            Assert.Equal(3840, capability.RefreshRate);
            Assert.Equal(16, capability.GrayDepth);
            Assert.Equal(86u, param.GclkCountPerScan);
            Assert.Equal(91u, param.TotalGclkUintCountPerScan);
            Assert.Equal(83.89m, capability.BrightEfficiency);
            // GCLK = DCLK x M / G = 12.5 MHz x 12.
            Assert.Equal("150.00MHz", capability.GclkFreq);

            // At 120 Hz a scan line has 40 units for the 86 it needs.
            capability.UpdateCapability(120);
            Assert.Equal(40u, param.TotalGclkUintCountPerScan);
            Assert.Equal(167.77m, capability.BrightEfficiency);
        }

        [Fact]
        public void PresetValues_GoToTheirRegisterGroups()
        {
            var capability = NewChip<Chip2_1>(ChipCode2_1).CardParam[0];
            var groups = _card.ConstData.ChipRegisterGroups;

            capability.CoefficientM = capability.CoefficientM_ItemSourse.First(item => item.Key == 2);
            capability.G = 4;
            capability.DoubleRefresh = capability.DoubleRefresh_ItemSourse.First(item => item.Key == 1);
            capability.NTimesRefreshFun = 2;
            capability.AdaptiveRefresh = 75;

            Assert.Equal(2u, (groups[13].Red >> 1) & 7);
            Assert.Equal(2u, (groups[13].Green >> 1) & 7);
            Assert.Equal(3u, (groups[7].Red >> 8) & 7);
            Assert.Equal(1u, (groups[1].Red >> 10) & 1);
            Assert.Equal(1u, (groups[8].Red >> 9) & 3);
            // 75 = 1001011b: bits 1..0 to group 1 bits 12..11, bit 3 to group 5 bit 0, bit 6 to
            // group 8 bit 5.
            Assert.Equal(3u, (groups[1].Red >> 11) & 3);
            Assert.Equal(1u, groups[5].Red & 1);
            Assert.Equal(1u, (groups[8].Red >> 5) & 1);
            // The calculator reads them back: GCLK = 12.5 MHz x 16 / 4; and so does the page.
            capability.UpdateCapability(60);
            Assert.Equal("50.00MHz", capability.GclkFreq);
            capability.UpdateReceiverCardToUIParam();
            Assert.Equal(75, capability.AdaptiveRefresh);
            Assert.Equal(2, capability.NTimesRefreshFun);
            Assert.Equal(16, capability.CoefficientM.Value);
        }

        [Fact]
        public void ParameterChange_ReachesTheOtherFrameRates()
        {
            var chip = NewChip<Chip2_1>(ChipCode2_1, 60, 120);
            chip.SelectIndex = 1;
            chip.CardParam[1].BlankTime = 300;

            chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
            Assert.Equal(300, chip.CardParam[0].BlankTime);

            // Nothing is copied while a value is being edited, nor for a selection past the rates.
            chip.CardParam[1].BlankTime = 400;
            ConstValue.Instance.IsEditing = true;
            chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
            ConstValue.Instance.IsEditing = false;
            chip.SelectIndex = 2;
            chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
            Assert.Equal(300, chip.CardParam[0].BlankTime);
        }

        [Fact]
        public void RegisterStreams_PatchTheirOffsets()
        {
            var chip = NewChip<Chip2_1>(ChipCode2_1);
            chip.CardParam[0].UpdateCapability(60);
            _card.ConstData.ChipRegisterGroups[0].Red = 0x2000;

            var area02 = new byte[512];
            chip.IReplace02Address(ref area02);
            Assert.Equal(0x55, area02[425]);

            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(_card, false);
            chip.IReplacecbbAddress(cbb);
            Assert.Equal(new byte[] { 0xC0, 0x03 }, cbb.Skip(62).Take(2).ToArray());
            Assert.Equal(new byte[] { 91, 0 }, cbb.Skip(91).Take(2).ToArray());
            Assert.Equal(64, cbb[141]);

            chip.SetRegisterBadPoint(false);
            var info = _card.Scanboard02Info;
            Assert.Equal(1024, info.SendDataDisplay.Length);
            Assert.Equal(0x08, info.SendDataBadPoint[123]);
            Assert.Equal(0x20, info.SendDataPowerOn[123]);
            // Bad-point group 2 is register group 0 with bit 13 set; the power-on table holds two
            // copies of the groups.
            Assert.Equal(0x2000u, _card.ConstData.ChipRegisterBadPoint[2].Red);
            Assert.Equal(64, _card.ConstData.ChipRegisterLatPower.Length);
            Assert.Equal(8, _card.ConstData.LatRamBadPoint.Length);
        }

        [Fact]
        public void Version3_0_TakesTheCbbOfTheChipHelperAndItsFrequencyLimits()
        {
            var chip = NewChip<Chip3_0>(ChipCode3_0);
            chip.UpdateCapability<ModuleChipType>(_card, 60f, false);

            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(_card, false);
            chip.IReplacecbbAddress(cbb);
            Assert.Equal(0x10, cbb[56]);
            Assert.Equal(new byte[] { 0xC0, 0x03 }, cbb.Skip(62).Take(2).ToArray());
            Assert.Equal(64, cbb[141]);
            Assert.Equal(new byte[] { 0x08, 0x22 }, cbb.Skip(229).Take(2).ToArray());

            // The shortest DCLK period (ns) that fits a frame's scan lines, kept on the card.
            Assert.Equal(14.78, chip.GetDclkFreMin(60), 2);
            Assert.Equal(8u, _card.ConstData.CapabilityParam.TDclkFreMin);
        }

        [Fact]
        public void ShortBuffers_AreLeftAlone()
        {
            AssertShortBuffersAreLeftAlone(NewChip<Chip2_1>(ChipCode2_1));
            var cbb = new byte[1000];
            NewChip<Chip3_0>(ChipCode3_0).IReplacecbbAddress(cbb);
            Assert.All(cbb, value => Assert.Equal(0, value));
        }

        [Fact]
        public void SmartSettings_ForceOneIn64Scanning()
        {
            var chip = NewChip<Chip2_1>(ChipCode2_1);

            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            // Serial driver: 32 groups, 960 shift units; scan 64 - 1 = 63 split into group 0 bits
            // 12..8 (31) and group 6 bit 2 (1).
            Assert.Equal(32, _card.VarData.LogicalDataGroupCount);
            Assert.Equal((byte)64, _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType);
            Assert.Equal(5, _card.ConstData.CapabilityParam.AddrExtend);
            Assert.Equal(31u, (_card.ConstData.ChipRegisterGroups[0].Red >> 8) & 0x1F);
            Assert.Equal(1u, (_card.ConstData.ChipRegisterGroups[6].Red >> 2) & 1);
            Assert.True(chip.UpdateScanBoardParamAfterScanSetting(new AutoSetStepParam { ScanType = ModuleScanType.Scan1_64 }));
            Assert.True(chip.GetAutoStepRGBShowHeight(out var height));
            Assert.Equal(64, height);
            Assert.True(chip.IsSupportScanType(new AutoSetStepParam { ScanType = ModuleScanType.Scan1_64 }));
            Assert.False(chip.IsSupportScanType(new AutoSetStepParam { ScanType = ModuleScanType.S128 }));

            _card.ConstData.CabinetConstructionInfo.ModuleInfos = new ModuleInfo[0];
            Assert.False(chip.FilledModuleInfoToScanBoardProperty());
        }

        [Fact]
        public void BadPointConfiguration_ReachesTheCard()
        {
            _card.ConstData.ChipRegisterGroups[1].Red = 0x0100;
            var viewModel = new UC_MBI5756_ND_ExtendViewModel();

            viewModel.BtnSettingConfig.Execute(null);

            // Eight 8-byte records; the first is register group 1 with bit 0 set, three times.
            var sent = Read(0x37000400, 1024);
            Assert.Equal(64, sent.Length);
            Assert.Equal(new byte[] { 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x00, 0x00 }, sent.Take(8).ToArray());
        }
    }
}
