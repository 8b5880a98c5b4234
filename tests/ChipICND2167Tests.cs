/*
 * Drives the chip registered under code 121 the way the host does: the base puts a card from
 * NewCard into the shared singletons, and NewChip has ChipFactoryHelper build the plug-in over it.
 * The tests then read the card's register groups, capability fields, patched byte streams and the
 * simulated card's memory, and drive the extend view model. Registration in the static constructor
 * has to come before any NewChip call. The collection attribute keeps these tests off the shared
 * card while other tests of that collection run, and the base's Dispose puts the singletons back.
 */
using System.Collections.Generic;
using System.Linq;
using Chip_ICND2167_Pro.ExtendProperties;
using Chip_ICND2167_Pro.SupportFrequency;
using ChipCommon.Enums;
using ChipCommon.Factory;
using ChipCommon.Model;
using Common.Params;
using Common.Public.Enums;
using Common.Public.Models;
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
    /// 008 ICND2167 through the host's path: the plug-in made by ChipFactoryHelper over the
    /// program's card, with no chip page shown (IsSending), the simulated card as the Accessor.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipICND2167Tests : ChipHostTestBase
    {
        /// <summary>
        /// Used both as the factory key (passed as a string by NewChip) and as the module's
        /// DriverChipType in SerialCard.
        /// </summary>
        private const int ChipCode = 121;

        /// <summary>
        /// A static constructor runs once before the first test instance is built, so the
        /// registration is in place before every NewChip call.
        /// </summary>
        static ChipICND2167Tests()
        {
            ChipFactoryHelper.RegisterChip(ChipCode, 0, typeof(Chip_ICND2167));
        }

        public ChipICND2167Tests() : base(NewCard())
        {
        }

        /// <summary>
        /// One serial 32-scan module over the chip's 60 register groups: PLL P 4 / M code 2 (PMN
        /// 2), 2 parts a refresh (key 128, 128 GCLKs); DCLK unit cycle 10; blank 100; 320 shift
        /// units.
        /// </summary>
        private static ReceiverCard NewCard()
        {
            // 60 groups, the one count for which SetRegisterBadPoint lays out a power-on order.
            var card = SerialCard(ChipCode, 60, 320);
            // Bits 7..0 of group 1 VRed hold the parts-per-refresh key, 128 here.
            card.ConstData.ChipRegisterGroups[1].VRed = 128;
            // 4 << 2 | 2 is 18: M code 2 in bits 1..0, with the 4 the summary calls P shifted up
            // from bit 2.
            card.ConstData.ChipRegisterGroups[2].Red = 4 << 2 | 2;
            // Group 4 holds the GCLK count of a part, which the preset test checks after the part
            // count changes.
            card.ConstData.ChipRegisterGroups[4].Red = 128;
            return card;
        }

        /// <summary>
        /// With no frame rates the chip keeps the factory's own capabilities and InitParam is not
        /// called again.
        /// </summary>
        private Chip_ICND2167 NewChip(params float[] frameRates)
        {
            return NewChip<Chip_ICND2167>(ChipCode, frameRates);
        }

        [Fact]
        public void Host_MakesThePluginWithACapabilityPerFrameRate()
        {
            // One capability per rate, in the order given.
            var chip = NewChip(60, 120);

            // Making the plug-in also makes it the selected chip.
            Assert.Same(chip, ChipCommon.ConstValue.NowSelectChipCommon);
            Assert.Equal("ICND2167", chip.ChipPlugin.ChipName);
            Assert.Equal(FreVerionEnum.EM2_1_WCFrequency, chip.ChipPlugin.VsFreqVersion);
            Assert.Equal(2f, chip.VsFreqVersion);
            // Register[1] lists every one of the card's 60 groups.
            Assert.Equal(60, chip.Register[1].Registers.Count);
            Assert.Equal(new[] { 60f, 120f }, chip.CardParam.Select(cap => cap.GetFrequencyModel().FixedValue));
        }

        [Fact]
        public void Calculator_FillsTheCardForTheFrameRate()
        {
            var capability = NewChip().CardParam[0];

            capability.UpdateCapability(60);
            var param = _card.ConstData.CapabilityParam;
            // GCLK units of a scan line: (128 x 4 + 5) / PMN 2 + 4, rounded up.
            Assert.Equal(263u, param.GclkCountPerScan);
            Assert.Equal(24u, param.RefNumPerVs);
            // 24 refreshes a frame at 60 Hz give 24 x 60 = 1440.
            Assert.Equal(1440, capability.RefreshRate);
            // Gray levels (23 + 1) x 128 x 4 need 14 bits.
            Assert.Equal(12288u, param.MaxGamma);
            Assert.Equal(14, capability.GrayDepth);
            Assert.Equal(94.37m, capability.BrightEfficiency);
            // The group number (refreshes less one) goes to bits 7..0 of register 1.
            Assert.Equal(23u, _card.ConstData.ChipRegisterGroups[1].Red & 0xFF);

            // The same CapabilityParam object is recomputed in place, so the earlier reference
            // sees the new count.
            capability.UpdateCapability(120);
            Assert.Equal(11u, param.RefNumPerVs);
        }

        [Fact]
        public void PresetValues_RoundTripThroughTheRegisters()
        {
            var capability = NewChip().CardParam[0];

            capability.PartNumPerRef = capability.PartNumPerRef_ItemSourse.First(item => item.Key == 64);
            // PMN 1.25 is P 5 over M 4, which is stored as M code 3.
            capability.PMN = capability.PMN_ItemSourse[1];
            // Q 4 shows up below as 2 in bits 3..2 of group 5.
            capability.M = 4;
            capability.Q = 4;
            capability.GrayEnhance = true;
            var groups = _card.ConstData.ChipRegisterGroups;
            Assert.Equal(64u, groups[1].VRed & 0xFF);
            // 4 parts give 64 GCLKs a part.
            Assert.Equal(64u, groups[4].Red);
            Assert.Equal(3u, groups[2].Red & 3);
            Assert.Equal(2u, (groups[5].Red >> 2) & 3);
            // GrayEnhance is held in bit 0 of group 47.
            Assert.Equal(1u, groups[47].Red & 1);

            // A chip made again over the card reads them back.
            capability = NewChip().CardParam[0];
            Assert.Equal(64, capability.PartNumPerRef.Key);
            // The GCLK count of a part, as the selection set it.
            Assert.Equal(64, capability.GclkNumLines);
            Assert.Equal(1, capability.PMN.Key);
            Assert.Equal(4, capability.M);
            Assert.Equal(4, capability.Q);
            Assert.True(capability.GrayEnhance);
        }

        [Fact]
        public void PhotoOptimize_IsKeptWithoutThePartList()
        {
            var capability = NewChip().CardParam[0];
            // Without the part list, the photo setting must still be kept and written to bits 7..6
            // of group 6.
            capability.PartNumPerRef_ItemSourse = null;

            capability.PhotoOptimize = new KeyAndValue { Key = 1 };

            Assert.Equal(1, capability.PhotoOptimize.Key);
            Assert.Equal(1u, (_card.ConstData.ChipRegisterGroups[6].Red >> 6) & 3);
        }

        [Fact]
        public void Blackfield_OverridesTheBase()
        {
            // Declared with the base type, so Blackfield is reached through ChipAbstract; the
            // asserts show it still reads the card's BlankOptPreSet.
            Nova.PDLayer.Plugins.ChipCommon.Abstracts.ChipAbstract<Chip_ICND2167_Capability> chip = NewChip();
            _card.ConstData.CapabilityParam.BlankOptPreSet = 7;

            Assert.Equal(7, chip.Blackfield);
            // Setting it resets the card's blank field and recomputes every frame rate.
            chip.Blackfield = 50;
            Assert.Equal(0u, _card.ConstData.CapabilityParam.BlankOptPreSet);
            Assert.Equal(0, chip.Blackfield);
        }

        [Fact]
        public void ParameterChange_ReachesTheOtherFrameRates()
        {
            var chip = NewChip(60, 120);
            chip.SelectIndex = 1;
            chip.CardParam[1].BlankTime = 300;

            chip.CardParam[1].CapParamChangeComplete(ReceiverParamEnum.BlankTime, MessengerToken.CapParam_ValueChange);
            Assert.Equal(300, chip.CardParam[0].BlankTime);

            chip.CardParam[1].BlankTime = 400;
            // IsEditing is left set here; the base's Dispose clears it.
            ConstValue.Instance.IsEditing = true;
            chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
            Assert.Equal(300, chip.CardParam[0].BlankTime);
        }

        [Fact]
        public void RegisterStreams_PatchTheirOffsets()
        {
            var chip = NewChip();
            // Fills the card's capability parameters before the streams read them.
            chip.CardParam[0].UpdateCapability(60);

            // Filled with 0xFF so every asserted value must have been written by the chip.
            var area02 = Enumerable.Repeat((byte)0xFF, 512).ToArray();
            _card.ConstData.ChipRegisterGroups[11].Red = 2;
            chip.IReplace02Address(ref area02);
            Assert.Equal(0x55, area02[425]);
            Assert.Equal(0x01, area02[493]);
            Assert.Equal(0x7F, area02[473]);

            // The CBB is built from the card and patched in place; the array is not passed by ref.
            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(_card, false);
            chip.IReplacecbbAddress(cbb);
            // Read low byte first, these give 320, the shift unit count NewCard sets; the next
            // pair gives 264.
            Assert.Equal(new byte[] { 0x40, 0x01 }, cbb.Skip(62).Take(2).ToArray());
            Assert.Equal(new byte[] { 0x08, 0x01 }, cbb.Skip(91).Take(2).ToArray());
            Assert.Equal(new byte[] { 5, 0 }, cbb.Skip(93).Take(2).ToArray());
            Assert.Equal(0x01, cbb[123]);
            // Equals the DCLK unit cycle of 10 that SerialCard sets.
            Assert.Equal(10, cbb[159]);

            // Fills the card's 02 info streams and the power-on group order in one call.
            chip.SetRegisterBadPoint(false);
            var info = _card.Scanboard02Info;
            Assert.Equal(new byte[] { 10, 0 }, info.SendDataBadPoint.Skip(64).Take(2).ToArray());
            Assert.Equal(0x21, info.SendDataBadPoint[123]);
            Assert.Equal(new byte[] { 0x40, 0x00 }, info.SendDataPowerOn.Skip(56).Take(2).ToArray());
            Assert.Equal(0x40, info.SendDataPowerOn[123]);
            Assert.Equal(0xaau, _card.ConstData.ChipRegisterBadPoint[0].Red);
            Assert.Equal(new short[] { 0xaa, 0xaa, 0xaa, 0x00 }, info.FirstConfigRegister);
            // Power on and off: groups 10, 17, 19 and 21 first with their bit set, last with it
            // cleared, the other 56 between.
            var latPower = _card.ConstData.ChipRegisterLatPower;
            // 60 groups plus the four that appear twice: four set at the start, 56 between, four
            // cleared at the end, 4 + 56 + 4 = 64.
            Assert.Equal(64, latPower.Length);
            Assert.Equal(new uint[] { 0x20, 0x02, 0x80, 0x04 }, latPower.Take(4).Select(group => group.Red));
            // Skip(60) leaves exactly the four closing groups, all with Red 0.
            Assert.All(latPower.Skip(60), group => Assert.Equal(0u, group.Red));
        }

        [Fact]
        public void ShortBuffersAndOtherGroupCounts_AreLeftAlone()
        {
            var chip = NewChip();
            // The base's 400-byte area and 1000-byte CBB stay all zero.
            AssertShortBuffersAreLeftAlone(chip);

            // The power-on order is laid out for 60 groups; other counts give none.
            _card.ConstData.ChipRegisterGroups = _card.ConstData.ChipRegisterGroups.Take(32).ToArray();
            chip.SetRegisterBadPoint(false);
            Assert.Empty(_card.ConstData.ChipRegisterLatPower);
        }

        [Fact]
        public void SmartSettings_SetTheCabinetForTheChip()
        {
            var chip = NewChip();

            // For the serial module this gives 16 data groups, keeps 320 shift units, and moves
            // the scan type to 64.
            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            Assert.Equal(16, _card.VarData.LogicalDataGroupCount);
            Assert.Equal(320u, _card.ConstData.CapabilityParam.ShiftUnitCount);
            Assert.Equal(5, _card.ConstData.CapabilityParam.AddrExtend);
            Assert.Equal((byte)64, _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType);
            // 63 is the new scan count of 64 less one, in bits 5..0 of group 0 Green.
            Assert.Equal(63u, _card.ConstData.ChipRegisterGroups[0].Green & 0x3F);
            // Group 1 Blue carries the same refreshes-less-one value as Red.
            Assert.Equal(_card.ConstData.CapabilityParam.RefNumPerVs - 1, _card.ConstData.ChipRegisterGroups[1].Blue & 0xFF);

            Assert.True(chip.UpdateScanBoardParamAfterScanSetting(new AutoSetStepParam { ScanType = ModuleScanType.Scan1_64 }));
            Assert.True(chip.GetAutoStepRGBShowHeight(out var height));
            Assert.Equal(64, height);
            Assert.True(chip.IsSupportScanType(new AutoSetStepParam { ScanType = ModuleScanType.Scan1_64 }));
            Assert.False(chip.IsSupportScanType(new AutoSetStepParam { ScanType = ModuleScanType.S128 }));

            // A constant-current ND module changes the layout to 32 data groups and 960 shift
            // units.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType = ModuleScreenDriverType.CONSTANT_CURRENT_ND;
            chip.FilledModuleInfoToScanBoardProperty();
            Assert.Equal(32, _card.VarData.LogicalDataGroupCount);
            Assert.Equal(960u, _card.ConstData.CapabilityParam.ShiftUnitCount);

            // With no module to read, the call reports failure.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos = new ModuleInfo[0];
            Assert.False(chip.FilledModuleInfoToScanBoardProperty());
        }

        [Fact]
        public void CurrentGain_TableAndGains()
        {
            var viewModel = new UC_ICND2167_ExtendViewModel();

            var steps = viewModel.GetGainStepInfo();
            // 731 steps; step n maps to a gain of n / 731, so step 365 gives 365 / 731.
            Assert.Equal(731, steps.TotalStep);
            Assert.Equal(365 / 731f, steps.GainStepMapping[365].CurrentGain);
            Assert.Equal(124, viewModel.GetDefaultGain().RLevel);

            // Gains set on the view model come back unchanged.
            viewModel.SetGainInfo(new GainInfo { RGain = 70, GGain = 500, BGain = 730 });
            var gains = viewModel.GetGainInfo();
            Assert.Equal(new[] { 70, 500, 730 }, new[] { gains.RGain, gains.GGain, gains.BGain });
        }

        [Fact]
        public void ViewModel_NotifiesRegisterChanges()
        {
            var viewModel = new UC_ICND2167_ExtendViewModel();
            var changes = new List<UCPropertyNotifyModel>();
            // Each notification batch is appended, so the list keeps every change in order.
            viewModel.UCPropertyNotify = changes.AddRange;

            viewModel.RShadowEliminationLevel = 5;
            viewModel.FailureLEDEliminationEn = true;

            // Level 5 is written as 10 in bits 3..0 of group 10 Red; the failure switch sets bit 1
            // of group 11 on all colours.
            Assert.Equal(new[] { "10 Red 3..0 = 10", "11 All 1..1 = 1" },
                changes.Select(c => $"{c.Index} {c.RGBType} {c.StartBitIndex}..{c.EndBitIndex} = {c.Value}"));
            // The switch also sets this flag on the card's 02 info.
            Assert.True(_card.Scanboard02Info.IsCommonStarSwipPoint);
        }

        [Fact]
        public void BadPointConfiguration_ReachesTheCard()
        {
            // Values placed where the asserts below find them in the sent block.
            _card.ConstData.ChipRegisterGroups[2].VRed = 0x31;
            _card.ConstData.ChipRegisterGroups[20].Blue = 0x42;
            var viewModel = new UC_ICND2167_ExtendViewModel();

            viewModel.BtnSettingConfig.Execute(null);

            // Asking for 1024 bytes returns 128, all the simulated card holds at this address.
            var sent = Read(0x37000400, 1024);
            Assert.Equal(128, sent.Length);
            Assert.Equal(new byte[] { 0xaa, 0x00, 0xaa, 0x00, 0xaa, 0x00, 0x00, 0x00 }, sent.Take(8).ToArray());
            Assert.Equal(new byte[] { 0x31, 0x1c }, sent.Skip(16).Take(2).ToArray());
            // Offset 108 is 13 x 8 + 4; it holds group 20 Blue followed by the same 0x1c as bytes
            // 16..17.
            Assert.Equal(new byte[] { 0x42, 0x1c }, sent.Skip(13 * 8 + 4).Take(2).ToArray());
        }
    }
}
