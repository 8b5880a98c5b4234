using System;
using System.Collections.Generic;
using System.Linq;
using Chip_CFD656A_Pro.ExtendUI;
using Chip_CFD656A_Pro.SupportFrequency;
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
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.XxController;
using Nova.SILayer.CommunicationProtocol;
using PDLayer.Bin;
using ScanBoardAccessor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 003 CFD656A through the host's path: the plug-in made by ChipFactoryHelper over the
    /// program's card.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipCFD656ATests : ChipHostTestBase
    {
        private const int ChipCode = 104;
        private const int FrameBlock = 8192;

        static ChipCFD656ATests()
        {
            ChipFactoryHelper.RegisterChip(ChipCode, 0, typeof(Chip_CFD656A));
        }

        public ChipCFD656ATests() : base(NewCard())
        {
            // The host's length of a 2.1 frame-rate block (this chip's 8 KB).
            ConstValue.Instance.OneFrequencyDataLenghtOfV2_1 = FrameBlock;
        }

        /// <summary>
        /// Two 32-scan modules of 128 x 64 pixels on data groups 0 and 1 (256 points a scan
        /// line), the chip's 17 single-colour register groups (N 2, M 4 in group 3), the serial
        /// colours in their usual order, DCLK unit cycle 10, blank 100.
        /// </summary>
        private static ReceiverCard NewCard()
        {
            var card = new ReceiverCard();
            card.ConstData.CabinetConstructionInfo.ModuleInfos = Enumerable.Range(0, 2).Select(group => new ModuleInfo
            {
                DriverChipType = ChipCode,
                ScanType = 32,
                ScreenDriverType = ModuleScreenDriverType.CFD656A_PRO,
                PixelCols = 128,
                PixelRows = 64,
                SerialRGBCode = new byte[] { 0, 1, 2, 3 },
                ModuleGroupInfoArr = new[] { new ModuleGroupInfo { DataGroupInCabinet = group } },
            }).ToArray();
            card.ConstData.ChipRegisterGroups = Enumerable.Range(0, 17).Select(i => new RegValueGroup { Red = (uint)(0x100 + i) }).ToArray();
            card.ConstData.ChipRegisterGroups[3].Red = (1 << 6) | 3;
            card.ConstData.CapabilityParam.DclkUnitCycle = 10;
            card.ConstData.DecodeParamCBB.BlankTime = 100;
            return card;
        }

        private Chip_CFD656A NewChip(params float[] frameRates)
        {
            return NewChip<Chip_CFD656A>(ChipCode, frameRates);
        }

        [Fact]
        public void Host_MakesThePluginWithACapabilityPerFrameRate()
        {
            var chip = NewChip(60, 120);

            Assert.Same(chip, ChipCommon.ConstValue.NowSelectChipCommon);
            Assert.Equal("CFD656A", chip.ChipPlugin.ChipName);
            Assert.Equal(FreVerionEnum.V2, chip.ChipPlugin.VsFreqVersion);
            Assert.Equal(2f, chip.VsFreqVersion);
            Assert.Equal(new[] { 60f, 120f }, chip.CardParam.Select(cap => cap.GetFrequencyModel().FixedValue));
            Assert.Equal(new[] { 2, 4 }, new[] { chip.CardParam[0].N, chip.CardParam[0].M });
            Assert.Equal("12.50", chip.CardParam[0].DclkClock.Value);
        }

        [Fact]
        public void Calculator_FillsTheCardForTheFrameRate()
        {
            var capability = NewChip().CardParam[0];
            _card.ConstData.CapabilityParam.BlankOptPreSet = 7;

            capability.UpdateCapability(60);
            var param = _card.ConstData.CapabilityParam;
            // The shift units come from the points a data group drives on a scan line:
            // 128 x 64 / 32 = 256, / 6 x 16 x 3 = 2016.
            Assert.Equal(2016u, param.ShiftUnitCount);
            Assert.Equal(0u, param.BlankOptPreSet);
            Assert.Equal(param.DclkUnitCycle, param.GclkUnitCycle);
            Assert.Equal((int)(param.RefNumPerVs * 60), capability.RefreshRate);
            Assert.Equal((int)param.GrayDepth, capability.GrayDepth);
            // GCLK = 125 / 10 x M / N.
            Assert.Equal("25.00MHz", capability.GclkFreq);
            // The subfields (group 2, bits 6..0) follow the refreshes, at most 127.
            Assert.Equal(Math.Min(127u, param.RefNumPerVs), _card.ConstData.ChipRegisterGroups[2].Red & 0x7F);
        }

        [Fact]
        public void Packages_CarryEveryFrameRateAndReadBack()
        {
            var chip = NewChip(60, 120);
            var gamut = new byte[256];
            gamut[0] = 0x05;
            _card.Modes = new List<string> { "Mode1" };
            _card.MutiModeCalibrationInfo = new MutiModeCalibrationInfo
            {
                PreciseGrayscaleCoefsList = new List<OneMutiModePreciseGrayscaleCoef>
                {
                    new OneMutiModePreciseGrayscaleCoef { ModeName = "Mode1", PreciseGrayscaleCoefsList = new List<PreciseGrayscaleCoef> { new PreciseGrayscaleCoef { IsHaveColorGamut = true, ColorManageData = gamut } } },
                },
            };

            var blocks = chip.GetPackages<Block>();
            // A 2 KB block per frame rate (head, CBB, registers) 8 KB apart, the two closing
            // commands, then the colour-management block.
            Assert.Equal(new uint[] { 0x37000000, 0x37002000, 0x02000000 + 130, 0x01000000 + 193, ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr }, blocks.Select(block => block.RegisterAddr));
            Assert.Equal(2048, blocks[0].Data.Length);
            Assert.Same(gamut, blocks[4].Data);
            // The 120 Hz head: 125 MHz / 120 = 1041666 ticks.
            Assert.Equal(new byte[] { 0x02, 0xE5, 0x0F }, blocks[1].Data.Take(3).ToArray());
            // Register group 0 (the words of groups 0..2; group 2 holding the subfields, 127) at
            // 1024.
            Assert.Equal(new byte[] { 0x00, 0x01, 0x01, 0x01, 0x7F, 0x01 }, blocks[0].Data.Skip(1024).Take(6).ToArray());

            var requests = chip.GetPackages<PackageRequestV4>();
            // The chip clears the sending mark it set for the build; no page is shown here still.
            Assert.False(CommonConstValue.Instance.IsSending);
            CommonConstValue.Instance.IsSending = true;
            Assert.Equal(new uint[] { 169, 169, 160, 163 }, requests.Select(request => request.TagAddr));
            Assert.Equal(FrameBlock, requests[1].Offset);

            // The card's frame-rate area read back: the frame rates and registers return.
            var area = new byte[2 * FrameBlock];
            blocks.Take(2).Select((block, i) => (block, i)).ToList().ForEach(item => Array.Copy(item.block.Data, 0, area, item.i * FrameBlock, item.block.Data.Length));
            var readBack = NewChip(30, 30);
            readBack.Register[0].Registers[1].R = 0;
            var card = _card;
            readBack.AnalysisChipRelatedDataV2_1(new CabinetConvertHelper.RecviverCardReadParam { ChipAutoAdjustRefreshData = area, ColorGamutData = gamut }, ref card);
            Assert.Equal(new[] { 60f, 120f }, readBack.FrequencyDefaults.Select(model => model.FixedValue));
            Assert.Equal(0x101u, readBack.Register[0].Registers[1].R);
            var mode = Assert.Single(_card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList);
            Assert.Equal("Mode1", mode.ModeName);
            Assert.Equal(2, mode.PreciseGrayscaleCoefsList.Count);
            Assert.True(mode.PreciseGrayscaleCoefsList[0].IsHaveColorGamut);
        }

        [Fact]
        public void ReadBack_SkipsWhatIsNotAFrameRateBlock()
        {
            var chip = NewChip(60);
            var card = _card;
            var frequencies = chip.FrequencyDefaults.ToList();

            chip.AnalysisChipRelatedDataV2_1(new CabinetConvertHelper.RecviverCardReadParam { ChipAutoAdjustRefreshData = new byte[FrameBlock - 1] }, ref card);
            chip.AnalysisChipRelatedDataV2_1(null, ref card);
            Assert.Equal(frequencies, chip.FrequencyDefaults);

            // A full block without the 2.1 head: no frame rate, the calibration emptied.
            chip.AnalysisChipRelatedDataV2_1(new CabinetConvertHelper.RecviverCardReadParam { ChipAutoAdjustRefreshData = new byte[FrameBlock] }, ref card);
            Assert.Equal(60f, chip.FrequencyDefaults.Single().FixedValue);
            Assert.Empty(_card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList);

            // Registers read back from a short block stay as they are.
            var registers = chip.Register[0].Registers;
            var before = registers[0].R;
            Chip_CFD656A.ConvertRegisterDataWithReadback(new byte[40], registers);
            Assert.Equal(before, registers[0].R);
        }

        [Fact]
        public void Registers_FollowTheSerialColourOrder()
        {
            var chip = NewChip();

            chip.SetRegisterBadPoint(false);
            var inOrder = _card.ConstData.ChipRegisterBadPoint;
            Assert.Equal(6, inOrder.Length);
            Assert.Equal(new uint[] { 0x109, 0x10A, 0x10B }, new[] { inOrder[3].Red, inOrder[3].Green, inOrder[3].Blue });

            // Serial code 216 (red and green swapped in the second half): red and green trade
            // places from group 3 on.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialRGBCode = new byte[] { 0, 2, 1, 3 };
            chip.SetRegisterBadPoint(false);
            var swapped = _card.ConstData.ChipRegisterBadPoint;
            Assert.Equal(new uint[] { 0x10A, 0x109, 0x10B }, new[] { swapped[3].Red, swapped[3].Green, swapped[3].Blue });
            Assert.Equal(inOrder[2].Red, swapped[2].Red);

            // Groups the chip does not have, or no serial code: no registers.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialRGBCode = null;
            chip.SetRegisterBadPoint(false);
            Assert.Null(_card.ConstData.ChipRegisterBadPoint);
        }

        [Fact]
        public void RegisterStreams_PatchTheirOffsets()
        {
            var chip = NewChip();
            var groups = _card.ConstData.ChipRegisterGroups;
            groups[4].Red |= 1 << 10;
            groups[0].Red = 20;
            _card.ConstData.CapabilityParam.PointCountPerDriver = 100;

            var area02 = new byte[512];
            area02[0x1d9] = 0xFF;
            chip.IReplace02Address(ref area02);
            Assert.Equal(0x5A, area02[425]);
            Assert.Equal(0x7F, area02[0x1d9]);
            // 100 points / 6 x 16 = 256.
            Assert.Equal(new byte[] { 0x00, 0x01 }, area02.Skip(232).Take(2).ToArray());

            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(_card, false);
            chip.IReplacecbbAddress(cbb);
            // Shift units (2016) at 62, the blank in DCLKs (100 / 10) at 93, the sync delay less
            // 14 at 95 (DCLK mode 0: 1 at 134), the line time 44 x N / M at 97.
            Assert.Equal(new byte[] { 0xE0, 0x07 }, cbb.Skip(62).Take(2).ToArray());
            Assert.Equal(new byte[] { 10, 0, 6, 0, 22, 0 }, cbb.Skip(93).Take(6).ToArray());
            Assert.Equal(1, cbb[134]);

            chip.SetRegisterBadPoint(false);
            var info = _card.Scanboard02Info;
            Assert.Equal(0x06, info.SendDataBadPoint[0x7b]);
            Assert.Equal(0x01, info.SendDataPowerOn[0x86]);
            Assert.Equal(6, _card.ConstData.ChipRegisterLatPower.Length);
        }

        [Fact]
        public void ShortBuffers_AreLeftAlone()
        {
            var chip = NewChip();
            var cbb = new byte[1000];
            chip.IReplacecbbAddress(cbb);

            Assert.All(cbb, value => Assert.Equal(0, value));
        }

        [Fact]
        public void ParameterChange_ReachesTheOtherFrameRates()
        {
            var chip = NewChip(60, 120);

            AssertBlankTimeReachesTheOtherFrameRates(chip);
        }

        [Fact]
        public void SmartSettings_SetTheCabinetForTheChip()
        {
            var chip = NewChip();
            var groups = _card.ConstData.ChipRegisterGroups;

            Assert.True(chip.FilledModuleInfoToScanBoardProperty());
            Assert.Equal(16, _card.VarData.LogicalDataGroupCount);
            Assert.Equal(5, _card.ConstData.CapabilityParam.AddrExtend);
            Assert.Equal(31u, groups[1].Red & 0x3F);
            var at20 = _card.ConstData.CapabilityParam.TotalUnitCount;

            // After the scan setting the card is calculated for 60 Hz, with the new scan count.
            _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType = 16;
            Assert.True(chip.UpdateScanBoardParamAfterScanSetting(new AutoSetStepParam()));
            Assert.Equal(15u, groups[1].Red & 0x3F);
            Assert.True(_card.ConstData.CapabilityParam.TotalUnitCount < at20);
            Assert.True(chip.UpdateScanBoardParamAfterDistributionFinish(new AutoSetStepParam()));
        }

        [Fact]
        public void CurrentGain_TableAndGains()
        {
            var viewModel = new UC_CFD656A_ExtendViewModel();

            var steps = viewModel.GetGainStepInfo();
            Assert.Equal(64, steps.TotalStep);
            Assert.Equal(1, steps.GainStepMapping[0].RegistorValue);
            Assert.Equal(1 / 64f, steps.GainStepMapping[0].CurrentGain);
            Assert.Equal(1f, steps.GainStepMapping[63].CurrentGain);
            var defaults = viewModel.GetDefaultGain();
            Assert.Equal(new[] { 29, 23, 21 }, new[] { defaults.RLevel, defaults.GLevel, defaults.BLevel });
        }

        [Fact]
        public void CurrentGain_SynchronousAdjustmentGivesOneGainToAllChannels()
        {
            var viewModel = new UC_CFD656A_ExtendViewModel();

            // The host's order: sync first, then R, G and B; the last gain set holds everywhere.
            viewModel.SetGainInfo(new GainInfo { IsSynAdjust = true, RGain = 20, GGain = 30, BGain = 40 });
            var gains = viewModel.GetGainInfo();
            Assert.Equal(new[] { 40, 40, 40 }, new[] { gains.RGain, gains.GGain, gains.BGain });
        }

        [Fact]
        public void ViewModel_NotifiesRegisterChangesAndSendsBadPointRemoval()
        {
            var chip = NewChip(60);
            _card.ChipList = new List<object> { chip };
            var viewModel = new UC_CFD656A_ExtendViewModel();
            var changes = new List<UCPropertyNotifyModel>();
            viewModel.UCPropertyNotify = changes.AddRange;

            viewModel.SyncDelay = 300;
            viewModel.EnableRemoveBadPoint = true;

            Assert.Equal(new[] { "0 0 15..0 = 300", "4 0 10..10 = 1" },
                changes.Select(c => $"{c.Index} {(int)c.RGBType} {c.StartBitIndex}..{c.EndBitIndex} = {c.Value}"));
            // Enabling removal sends each frame rate's registers and the flag.
            Assert.Equal(90, Read(0x020001A9, 1)[0]);
            Assert.Equal(new byte[] { 0x00, 0x01, 0x01, 0x01 }, Read(0x37000400, 4));

            // The removal command sends the red words of groups 1..17, three to a row (group 3
            // holds the subfields, 127).
            viewModel.RemoveBadPointCmd.Execute(null);
            Assert.Equal(new byte[] { 0x00, 0x01, 0x01, 0x01, 0x7F, 0x01, 0, 0, 0x43, 0x00 }, Read(ChipCommon.Helper.ChipRegisterHelper.GetScanAddr2_1(0), 10));

            // A page register given alone: register 2, bits 15..14 the low-gray balance.
            chip.Register[0].Registers[1].R = 0x8000;
            viewModel.SetUCPropertyValue(chip.Register[0].Registers[1]);
            Assert.Equal(2, viewModel.LowGrayBlance);
        }
    }
}
