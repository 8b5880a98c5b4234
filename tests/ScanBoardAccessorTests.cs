/*
 * Runs the receiver-card commands of ProtocolLibV3Command and ProtocolLibV3ReadCommand against a
 * SimulatedReceiverCard installed as SendScanBoardParameters.Instance.Accessor, and checks the
 * result by reading bytes back at card addresses. xUnit builds a new instance for each test, so
 * the constructor installs a fresh simulated card and a fresh ReceiverCardInstance, and Dispose
 * restores both singletons. The "ReceiverCardInstance" collection keeps these tests from running
 * alongside other classes that change the same singleton. The static constructor registers chip
 * 30, which NewCard uses, and the tests also check that the encoders for the software space and
 * the parameter block decode back to their fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BRARARIO.ControllerMode.Equipment;
using ChipCommon.Factory;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.ScanBoard;
using ProtocalLibComomon;
using ScanBoardAccessor;
using ScanBoardAccessor.Opration;
using StandIns;
using ThirdGenProtocolLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 018: the receiver-card commands, run against the simulated card as the program's Accessor.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ScanBoardAccessorTests : IDisposable
    {
        /// <summary>
        /// Captured at construction and written back in Dispose, so later tests get the card
        /// instance as it was.
        /// </summary>
        private readonly ReceiverCard _savedCard = CommonConstValue.Instance.ReceiverCardInstance;
        private readonly SimulatedReceiverCard _card = new SimulatedReceiverCard();

        static ScanBoardAccessorTests()
        {
            // Runs once, before the first test of the class, and binds chip code 30 to TestChip.
            ChipFactoryHelper.RegisterChip(30, 0, typeof(TestChip));
        }

        public ScanBoardAccessorTests()
        {
            SendScanBoardParameters.Instance.Accessor = _card;
            // Each test starts from a new card whose chip list holds one TestChip.
            CommonConstValue.Instance.ReceiverCardInstance = NewCard();
        }

        public void Dispose()
        {
            CommonConstValue.Instance.ReceiverCardInstance = _savedCard;
            SendScanBoardParameters.Instance.Accessor = null;
        }

        private static ReceiverCard NewCard()
        {
            // A 128x64 cabinet of 64x64 modules, so the layout is 2 columns by 1 row. That is
            // where the 2 and 1 in the decoded block and the two module infos read back from the
            // card come from.
            var card = new ReceiverCard();
            var cabinet = card.ConstData.CabinetConstructionInfo;
            cabinet.ModuleDriverChipType = 30;
            cabinet.Width = 128;
            cabinet.Height = 64;
            cabinet.FilePropertySet.Name = "Cabinet";
            cabinet.ModuleInfos = new[] { new ModuleInfo { DriverChipType = 30, PixelCols = 64, PixelRows = 64 } };
            // A test that clears this list makes the full send fail with ERROR_PARAM.
            card.ChipList = new List<object> { new TestChip() };
            card.ChipListImageQuality = new Dictionary<object, object>();
            card.Program.Version = "V1.2.3.4";
            return card;
        }

        /// <summary>
        /// A card as the factory leaves it: its parameter block and its software space.
        /// </summary>
        private void PutParameters(int softwareSpaceLength = 512)
        {
            // Writes the encoded parameter block at 0x02000000, an empty block at 0x01000000, and
            // the software space at 0x06000200, cut to softwareSpaceLength. The default of 512 is
            // the full encoded length, and 400 makes the read fail. The blank ReceiverCardInstance
            // set last means a read has to fill it from the card.
            var block = ReceiverCardOperate.Instance.Scanboard02Data(NewCard());
            var space = CovertOperate.ConvertSpacetoData(new NcPSoftSpaceMode { CabinetName = "Cab", ManufactureName = "Maker" });
            _card.SendData(new PackageRequestV3 { ScanboardAddr = 0x02000000, DataThree = block });
            _card.SendData(new PackageRequestV3 { ScanboardAddr = 0x01000000, DataThree = new byte[0] });
            _card.SendData(new PackageRequestV3 { ScanboardAddr = 0x06000200, DataThree = space.Take(softwareSpaceLength).ToArray() });
            CommonConstValue.Instance.ReceiverCardInstance = new ReceiverCard();
        }

        private byte[] Read(uint address, int length)
        {
            // Reads length bytes at the address. An address that was never written reads back
            // empty, which the test without a chip relies on.
            return _card.ReadData(new PackageRequestV3 { ScanboardAddr = address, Length = length }, true).Data;
        }

        [Fact]
        public void TestFramesLandOnTheirRegisters()
        {
            var command = new ProtocolLibV3Command();

            // The test frame lands at 0x02000101. Black and lock each set a neighbouring byte
            // (0x02000100 and 0x02000102) to 0xFF and leave frame 5 in place, and the normal frame
            // clears 0x02000101 back to 0.
            Assert.Equal(PackageResult.Success, command.SendTestFrame(5));
            Assert.Equal(new byte[] { 5 }, Read(0x02000101, 1));
            command.SendBlackTestFrame(true);
            command.SendLockTestFrame(true);
            Assert.Equal(new byte[] { 0xFF, 5, 0xFF }, Read(0x02000100, 3));
            command.SendNomalTestFrame();
            Assert.Equal(new byte[] { 0 }, Read(0x02000101, 1));
        }

        [Fact]
        public void SolidParamSavesToFlashAndReportsAnAbsentCard()
        {
            var command = new ProtocolLibV3Command();

            // The four given bytes are written at 0x01000011. Once the simulated card is
            // disconnected, SolidParam no longer returns Success.
            Assert.Equal(PackageResult.Success, command.SolidParam(true, null, false, new byte[] { 0x00, 0x01, 0x00, 0x00 }));
            Assert.Equal(new byte[] { 0x00, 0x01, 0x00, 0x00 }, Read(0x01000011, 4));
            _card.Connected = false;
            Assert.NotEqual(PackageResult.Success, command.SolidParam());
        }

        [Fact]
        public void BrightnessIsSentAsTwelveBitsAndKeptOnTheCard()
        {
            var command = new ProtocolLibV3Command();

            // 50 percent gives 0x7F (127, which is 255 × 50 / 100 with the fraction dropped) at
            // 0x02000001, writes 0xF0 at 0x020001E6, and keeps BrightPercent at 50 on the card
            // instance.
            Assert.Equal(PackageResult.Success, command.SendNomalBright(50));
            Assert.Equal(new byte[] { 0x7F }, Read(0x02000001, 1));
            Assert.Equal(new byte[] { 0xF0 }, Read(0x020001E6, 1));
            Assert.Equal(50, CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.BrightPercent);
        }

        [Fact]
        public void GammaTableAndValueAreSent()
        {
            var command = new ProtocolLibV3Command();

            // The table is 256 16-bit entries at 0x05000000, and the last one is full scale. Entry
            // 128 stays under a quarter of full scale because (128/255)^2.2 ≈ 0.22. The value 2.2
            // is written as 0x16, which is 22, at 0x02000000.
            Assert.Equal(PackageResult.Success, command.SendGamma(2.2, true));
            var table = Read(0x05000000, 512);
            Assert.Equal(512, table.Length);
            Assert.Equal(0xFFFF, BitConverter.ToUInt16(table, 510));
            Assert.True(BitConverter.ToUInt16(table, 256) < 0xFFFF / 4);
            Assert.Equal(new byte[] { 0x16 }, Read(0x02000000, 1));
            Assert.Equal(2.2f, CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.RGammaInfo.Value, 3);
        }

        [Fact]
        public void RefreshRateIsSentInUnitsOfEight()
        {
            var command = new ProtocolLibV3Command();

            // 3840 / 8 = 480 = 0x01E0, which appears low byte first (E0 01) after the leading
            // 0x05.
            Assert.Equal(PackageResult.Success, command.SendFrequency(3840));
            Assert.Equal(new byte[] { 0x05, 0xE0, 0x01, 0x00 }, Read(0x0200010C, 4));
        }
    
        /// <summary>
        /// The simulated card, noting the broadcast choice that each package is sent with.
        /// </summary>
        private class BroadcastNotingCard : IDataAccessor
        {
            /// <summary>
            /// The wrapped card receives every call. Only SendData records its isBroadcast flag;
            /// SendBinData and ReadData pass straight through.
            /// </summary>
            public SimulatedReceiverCard Card;
            public readonly List<bool> Broadcast = new List<bool>();
            public PackageResult SendData(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000, bool X6 = false)
            {
                Broadcast.Add(isBroadcast);
                return Card.SendData(package);
            }
            public PackageResult SendBinData(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false) => Card.SendBinData(package);
            public PackageReadResult ReadData(PackageRequestV3 package, bool isPublicDevice, AbstractEquipment equipment = null, int timeout = 30000) => Card.ReadData(package, isPublicDevice);
        }

        [Fact]
        public void FullParameterSendWritesTheCard()
        {
            // A card without temperature calibration info is sent all the same.
            CommonConstValue.Instance.ReceiverCardInstance.TempCalibrationInfo = null;
            // A null TempCalibrationInfo must not stop the full send.
            var command = new ProtocolLibV3Command();

            // The full send writes the software space (first byte 0x5A, as the encoder produces),
            // the width 128 and height 64 as little-endian 16-bit values at 0x02000017, both
            // brightness bytes, and 1 at 0x010000C6.
            Assert.Equal(PackageResult.Success, command.SendScanBord());
            Assert.Equal(0x5A, Read(0x06000200, 1)[0]);
            Assert.Equal(new byte[] { 128, 0, 64, 0 }, Read(0x02000017, 4));
            Assert.Equal(new byte[] { 0xFF, 0xF0 }, new[] { Read(0x02000001, 1)[0], Read(0x020001E6, 1)[0] });
            Assert.Equal(new byte[] { 1 }, Read(0x010000C6, 1));
        }

        [Fact]
        public void FullParameterBroadcastSendsEveryPackageAsABroadcast()
        {
            var target = new BroadcastNotingCard { Card = _card };
            SendScanBoardParameters.Instance.Accessor = target;

            // With these arguments, every SendData call the full send makes records true.
            Assert.Equal(PackageResult.Success, new ProtocolLibV3Command().SendScanBord(false, true, null, true));
            Assert.NotEmpty(target.Broadcast);
            Assert.All(target.Broadcast, Assert.True);
        }

        [Fact]
        public void FullParameterSendWithoutAChipSendsNothingAndLeavesLaterSendsOn()
        {
            CommonConstValue.Instance.ReceiverCardInstance.ChipList.Clear();
            var command = new ProtocolLibV3Command();

            // Without a chip, the full send returns ERROR_PARAM before writing the software space,
            // and a later test-frame send still works.
            Assert.Equal(PackageResult.ERROR_PARAM, command.SendScanBord());
            Assert.Empty(Read(0x06000200, 1));
            Assert.Equal(PackageResult.Success, command.SendTestFrame(9));
            Assert.Equal(new byte[] { 9 }, Read(0x02000101, 1));
        }

        [Fact]
        public void MultiModeSendWritesTheSoftwareSpace()
        {
            var command = new ProtocolLibV3Command();

            // Writes the software space, puts 1 at 0x060003FF, and leaves the test frame at 0.
            Assert.Equal(PackageResult.Success, command.SetMutiModeData());
            Assert.Equal(0x5A, Read(0x06000200, 1)[0]);
            Assert.Equal(new byte[] { 1 }, Read(0x060003FF, 1));
            Assert.Equal(new byte[] { 0 }, Read(0x02000101, 1));
        }

        [Fact]
        public void RefreshRateSendRewritesTheParameterBlock()
        {
            var command = new ProtocolLibV3Command();
            // Fine-gray data for 60 Hz with nine magnitude bytes (mode 1).
            var card = CommonConstValue.Instance.ReceiverCardInstance;
            // One mode, "Day", with a 60 Hz fine-gray coefficient. SendFrequencyData rewrites the
            // block, including the dimensions, 0 at 0x02000102, and the nine magnitude bytes at
            // 0x020001DA.
            card.Modes = new List<string> { "Day" };
            var magnitude = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Add(new OneMutiModePreciseGrayscaleCoef { ModeName = "Day",
                PreciseGrayscaleCoefsList = { new PreciseGrayscaleCoef { FixedValue = 60, BGrayCoefData = new byte[] { 1 }, Magnitude = magnitude } } });

            Assert.Equal(PackageResult.Success, command.SendFrequencyData());
            Assert.Equal(new byte[] { 128, 0, 64, 0 }, Read(0x02000017, 4));
            Assert.Equal(new byte[] { 0 }, Read(0x02000102, 1));
            Assert.Equal(magnitude, Read(0x020001DA, 9));
        }

        [Fact]
        public void SmartSettingsNeedTheCardsRamTables()
        {
            var command = new ProtocolLibV3Command();

            // Smart mode and OE polarity succeed and write 0 at 0x02000104 and 1 at 0x0200000E.
            // The smart parameter send returns ParamError on the simulated card, and later sends
            // still succeed.
            Assert.Equal(PackageResult.Success, command.SetSmartMode(SmartSetMode.Smart));
            Assert.Equal(PackageResult.Success, command.SetOEPority(ModuleOEPolarityType.High));
            Assert.Equal(new byte[] { 0 }, Read(0x02000104, 1));
            Assert.Equal(new byte[] { 1 }, Read(0x0200000E, 1));
            Assert.Equal(PackageResult.ParamError, command.SendScanBordSmartParam(true));
            Assert.Equal(PackageResult.Success, command.SendTestFrame(9));
        }

        [Fact]
        public void SoftwareSpaceCodecRoundTrips()
        {
            var mode = new NcPSoftSpaceMode { CabinetName = "箱体A", ManufactureName = "Maker", CabinetWeight = 1250, CabinetWidth = 500, NCPFreqPerSet = 50 };

            // The encoding is 512 bytes long and starts with 0x5A. The weight 1250 = 0x04E2 sits
            // little-endian at 0xE0 (E2, then 04). Names are checked with StartsWith, so bytes
            // after the text in the field are not compared. With 511 bytes, decoding returns null.
            var data = CovertOperate.ConvertSpacetoData(mode);
            Assert.Equal(512, data.Length);
            Assert.Equal(new byte[] { 0x5A, 0xE2, 0x04 }, new[] { data[0], data[0xE0], data[0xE1] });
            var back = CovertOperate.ConvertDataToNcpSpace(data);
            Assert.True(back.NcpValid);
            Assert.Equal(1250, back.CabinetWeight);
            Assert.Equal(500, back.CabinetWidth);
            Assert.Equal(50, back.NCPFreqPerSet);
            Assert.StartsWith("箱体A", back.CabinetName);
            Assert.StartsWith("Maker", back.ManufactureName);
            Assert.Null(CovertOperate.ConvertDataToNcpSpace(data.Take(511).ToArray()));
        }

        [Fact]
        public void ParameterBlockParsesBackIntoItsFields()
        {
            var card = NewCard();
            // The chip id 300 does not fit in one byte, yet it decodes back as 300, along with the
            // 128x64 size and the 2x1 module grid.
            card.ConstData.CabinetConstructionInfo.ModuleDriverChipType = 300;
            var block = ReceiverCardOperate.Instance.Scanboard02Data(card);
            var param = new Nova.DMLayer.Object.Cabinet.CabinetConvertHelper.RecviverCardReadParam();

            ReceiverCardDataReadOperate.Instance.ScanBoardParamFromBytes(block, ref param);
            Assert.Equal(300, param.DriverChipID);
            Assert.Equal(128, param.CabinetWidth);
            Assert.Equal(64, param.CabinetHeight);
            Assert.Equal(2, param.ModuelCols);
            Assert.Equal(1, param.ModuelRows);
        }

        [Fact]
        public void CardIsReadBackWithItsChip()
        {
            // Three 2048-byte blocks of 0x40 are added at 0x37000800, 0x37001000 and 0x37001800.
            // The read then succeeds and fills the card instance, with one fine-gray coefficient
            // whose green data is 2048 bytes at 60 Hz.
            PutParameters();
            foreach (var address in new uint[] { 0x37000800, 0x37001000, 0x37001800 })
            {
                _card.SendData(new PackageRequestV3 { ScanboardAddr = address, DataThree = Enumerable.Repeat((byte)0x40, 2048).ToArray() });
            }

            var result = new ProtocolLibV3ReadCommand().ReadReceiverCardParam((AbstractEquipment)null);
            Assert.Equal(ReadFailType.None, result.ReadFailParamType);
            Assert.Equal(PackageResult.Success, result.State);
            var card = CommonConstValue.Instance.ReceiverCardInstance;
            Assert.Equal(1, card.Version);
            Assert.Equal(128, card.ConstData.CabinetConstructionInfo.Width);
            Assert.Equal(2, card.ConstData.CabinetConstructionInfo.ModuleInfos.Length);
            Assert.StartsWith("Cab", card.NcpSpace.CabinetName);
            var coef = card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Single().PreciseGrayscaleCoefsList.Single();
            Assert.Equal(2048, coef.GGrayCoefData.Length);
            Assert.Equal(60, coef.FixedValue);
        }

        [Fact]
        public void CardReadReportsAnAbsentCardAndAShortSoftwareSpace()
        {
            // With the software space cut to 400 bytes, the read fails as
            // ParsingAutoFreParamError. With the card disconnected, it fails at the 0x02000000
            // block and its state is Disconnect.
            PutParameters(400);
            Assert.Equal(ReadFailType.ParsingAutoFreParamError, new ProtocolLibV3ReadCommand().ReadReceiverCardParam((AbstractEquipment)null).ReadFailParamType);

            _card.Connected = false;
            var result = new ProtocolLibV3ReadCommand().ReadReceiverCardParam((AbstractEquipment)null);
            Assert.Equal(ReadFailType.Read02000000Error, result.ReadFailParamType);
            Assert.Equal(PackageResult.Disconnect, result.State);
        }

        [Fact]
        public void CardIsReadFromAnRcfgxFile()
        {
            // Builds an .rcfgx as XML: a ModuleName attribute, a Config element, and one Block per
            // address, holding the address as eight hex digits and the bytes as base64.
            var blocks = new Dictionary<uint, byte[]>
            {
                { 0x02000000, ReceiverCardOperate.Instance.Scanboard02Data(NewCard()) },
                { 0x01000000, new byte[0] },
                { 0x06000200, CovertOperate.ConvertSpacetoData(new NcPSoftSpaceMode { CabinetName = "Cab", ManufactureName = "Maker" }) },
            };
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rcfgx");
            new XElement("Rcfgx", new XAttribute("ModuleName", "M1"), new XElement("Config"),
                blocks.Select(block => new XElement("Block", new XAttribute("Address", block.Key.ToString("X8")), Convert.ToBase64String(block.Value)))).Save(path);
            CommonConstValue.Instance.ReceiverCardInstance = new ReceiverCard();

            // The read takes the module name M1 from the file's attribute. A path that does not
            // exist fails as ParsingReceiverCardBinFail.
            var result = new ProtocolLibV3ReadCommand().ReadReceiverCardParam(path);
            Assert.Equal(ReadFailType.None, result.ReadFailParamType);
            Assert.Equal("M1", CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos[0].Name);
            Assert.Equal(ReadFailType.ParsingReceiverCardBinFail, new ProtocolLibV3ReadCommand().ReadReceiverCardParam(path + ".missing").ReadFailParamType);
        }
    }
}
