/*
 * Exercises the chip-common helpers through their static entry points. Register lists are packed
 * into byte blocks and wrapped in protocol packages whose type and address follow the selected
 * connection mode and the chip's frequency version. Calibration packages are imported from zip
 * files and from the default coefficient files, colour-management blocks are encoded and decoded,
 * and image-link widths are converted and matched against programs and devices. The tests touch
 * process-wide state: the connection mode, the receiver-card instance and files at the default
 * coefficient paths. Each test that changes one of these restores it in a finally block, and the
 * shared collection keeps xUnit from running these tests in parallel with the others in that
 * collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using ChipCommon.Helper;
using ChipCommon.Model;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.Public.Enums;
using FourthGenProtocolLib;
using Newtonsoft.Json;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using ProtocalLibComomon;
using ThirdGenProtocolLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 012 ChipCommon: register packing, package builders, calibration-file import and the
    /// image-link rules.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipCommonTests
    {
        /// <summary>
        /// Builds a TestChip whose SelectIndex picks an entry of FrequencyDefaults; the address
        /// tests below depend on the order of the rates given. The frequency version is set on the
        /// plug-in, which is where the package builders read it.
        /// </summary>
        private static TestChip NewChip(FreVerionEnum version, int selectIndex, params float[] frequencies)
        {
            var chip = new TestChip { SelectIndex = selectIndex, FrequencyDefaults = frequencies.Select(f => new AddFrequencyModel { FixedValue = f }).ToList() };
            chip.ChipPlugin.VsFreqVersion = version;
            return chip;
        }

        /// <summary>
        /// Register i gets R 0x1100+i, G 0x2200+i, B 0x3300+i and V 0x4400+i, so each packed 16-bit
        /// word shows the register index in its low byte and the channel in its high byte. For
        /// example, register 1's R packs as 0x01, 0x11, low byte first.
        /// </summary>
        private static List<Register> Registers(int count)
        {
            return Enumerable.Range(0, count).Select(i => new Register { R = (uint)(0x1100 + i), G = (uint)(0x2200 + i), B = (uint)(0x3300 + i), V = (uint)(0x4400 + i) }).ToList();
        }

        /// <summary>
        /// The connection mode is a process-wide setting that the package builders read, so every
        /// test that sets it resets it to None in a finally block.
        /// </summary>
        private static void Mode(EquipmentConnectionMode mode)
        {
            SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode = mode;
        }

        [Fact]
        public void RegisterGroups_PackIntoEightAndSixByteBlocks()
        {
            var regs = Registers(2);
            // Each register packs as four little-endian words R, G, B, V, giving eight bytes;
            // register 0 yields 00 11 00 22 00 33 00 44 and register 1 follows at offset 8.
            Assert.Equal(new byte[] { 0x00, 0x11, 0x00, 0x22, 0x00, 0x33, 0x00, 0x44, 0x01, 0x11, 0x01, 0x22, 0x01, 0x33, 0x01, 0x44 }, ChipRegisterHelper.GetSpecialGroupBytes(regs));
            // The six-register form drops the V word, so each register takes six bytes and
            // register 1 starts at offset 6.
            Assert.Equal(new byte[] { 0x00, 0x11, 0x00, 0x22, 0x00, 0x33, 0x01, 0x11, 0x01, 0x22, 0x01, 0x33 }, ChipRegisterHelper.GetSpecialGroupBytesOfSixRegister(regs));
            // GetOneGroupBytes(1) equals bytes 8..15 of the full packing, so it uses the same
            // layout for a single index.
            Assert.Equal(ChipRegisterHelper.GetOneGroupBytes(1, regs), ChipRegisterHelper.GetSpecialGroupBytes(regs).Skip(8).ToArray());
            var groups = new[] { new RegValueGroup { Red = 0x1234, Green = 1, Blue = 2, VRed = 3 } };
            // Red, Green, Blue and VRed of a RegValueGroup land in the same word slots as R, G, B
            // and V, so both converters give identical bytes.
            Assert.Equal(ChipRegisterHelper.GetOneGroupBytes(0, groups), Converters.RegValueGroupsToBytes(groups));

            // The range form fills only the chosen registers (without V); a bad range gives null.
            var part = ChipRegisterHelper.GetSpecialGroupBytes(Registers(3), 1, 2);
            // With arguments 1 and 2, the full 3 x 8 = 24-byte block is still returned. Only
            // register 1 is written, at bytes 8..15, and its V word stays zero.
            Assert.Equal(24, part.Length);
            Assert.Equal(new byte[] { 0x01, 0x11, 0x01, 0x22, 0x01, 0x33, 0, 0 }, part.Skip(8).Take(8).ToArray());
            Assert.All(part.Take(8).Concat(part.Skip(16)), b => Assert.Equal(0, b));
            // An end past the list (3 with two registers), a single index past the list, and an
            // empty group array each return null rather than an empty array.
            Assert.Null(ChipRegisterHelper.GetSpecialGroupBytes(regs, 1, 3));
            Assert.Null(ChipRegisterHelper.GetOneGroupBytes(2, regs));
            Assert.Null(Converters.RegValueGroupsToBytes(new RegValueGroup[0]));
        }

        [Fact]
        public void PackageBuilders_FollowConnectionModeAndFrequencyVersion()
        {
            var regs = Registers(1);
            try
            {
                // In UDP mode the builder returns V4 requests. With V3_1 and frequency index 2,
                // the offset is 0x400 + 2 x 0x10000 = 0x20400 and the tag is 0xa2; with V4 the tag
                // becomes 0x1c.
                Mode(EquipmentConnectionMode.Udp);
                var v4 = Assert.IsType<PackageRequestV4>(ChipRegisterHelper.GetSpecialGroupPackage(regs, NewChip(FreVerionEnum.V3_1, 2, 60)));
                Assert.Equal(0xa2u, v4.TagAddr);
                Assert.Equal(0x400 + 2 * 0x10000, v4.Offset);
                Assert.Equal(0x1cu, Assert.IsType<PackageRequestV4>(ChipRegisterHelper.GetSpecialGroupPackage(regs, NewChip(FreVerionEnum.V4, 0, 60))).TagAddr);
                // The frame-change request is also a V4 request in UDP mode and carries a 1200
                // sleep time.
                var frame = Assert.IsType<PackageRequestV4>(ChipRegisterHelper.GetFramChage());
                Assert.Equal(1200, frame.SleepTime);

                // USB mode switches the builders to V3 requests addressed by scan-board address.
                Mode(EquipmentConnectionMode.USB);
                // 50 Hz is in the slot table at 0xa000; the V2 slots start at 0x37000800.
                var v3 = Assert.IsType<PackageRequestV3>(ChipRegisterHelper.GetSpecialGroupPackage(regs, NewChip(FreVerionEnum.CPN, 1, 60, 50)));
                // Index 1 selects 50 Hz, so its slot offset 0xa000 is added to the V2 base, and
                // the payload is the plain eight-byte packing.
                Assert.Equal(0x37000800u + 0xa000u, v3.ScanboardAddr);
                Assert.Equal(ChipRegisterHelper.GetSpecialGroupBytes(regs), v3.DataThree);

                // More than 128 registers go to a V3 slot in two writes, after the two fixed areas.
                var list = ChipRegisterHelper.GetSpecialNormalGroupPackages(Registers(130), NewChip(FreVerionEnum.V3, 1, 60, 120));
                // 130 registers x 8 bytes = 1040 bytes, sent whole to both fixed areas. For slot 1
                // the data is split into 1024 + 16 bytes, and the second write lands 0x2000 after
                // the first (0x37010400, then 0x37012400).
                Assert.Equal(new uint[] { 0x1b000000, 0x37200e80, 0x37010400, 0x37012400 }, list.Cast<PackageRequestV3>().Select(p => p.ScanboardAddr).ToArray());
                Assert.Equal(new[] { 1040, 1040, 1024, 16 }, list.Cast<PackageRequestV3>().Select(p => p.DataThree.Length).ToArray());

                // The six-register package list for V4 at index 3 puts its third package at
                // 0x37000400 + 3 x 0x2000 = 0x37006400 and ends with a package at 0x01000090.
                var six = ChipRegisterHelper.GetSpecialGroupPackages(regs, NewChip(FreVerionEnum.V4, 3, 60));
                Assert.Equal(0x37000400u + 3 * 0x2000u, ((PackageRequestV3)six[2]).ScanboardAddr);
                Assert.Equal(0x01000090u, ((PackageRequestV3)six.Last()).ScanboardAddr);

                // Connection modes without a protocol get no package.
                Mode(EquipmentConnectionMode.Serial);
                // A single-package call returns null and a list call returns an empty list, so
                // callers must handle both forms of "nothing to send".
                Assert.Null(ChipRegisterHelper.GetSpecialGroupPackage(regs, NewChip(FreVerionEnum.V3, 0, 60)));
                Assert.Empty(ChipRegisterHelper.GetSpecialNormalGroupPackages(regs, NewChip(FreVerionEnum.V3, 0, 60)));
            }
            finally
            {
                Mode(EquipmentConnectionMode.None);
            }
        }

        [Fact]
        public void ChipAddressEncodings()
        {
            // Listed rates use the table; unlisted ones are ranked among themselves after 0x1e000.
            Assert.Equal(0x0000c800u, ChipRegisterHelper.GetScanAddr2(NewChip(FreVerionEnum.V2, 0, 60, 59.94f, 3840)));
            // With rates 60, 59.94 and 3840, index 0 (60 Hz) maps to 0xc800 and index 2 (3840)
            // maps to 0x1e000 + 0x2800. Index 5, past a one-entry list, gives 0.
            Assert.Equal(0x1e000u + 0x2800u, ChipRegisterHelper.GetScanAddr2(NewChip(FreVerionEnum.V2, 2, 60, 59.94f, 3840)));
            Assert.Equal(0u, ChipRegisterHelper.GetScanAddr2(NewChip(FreVerionEnum.V2, 5, 60)));

            try
            {
                // In MultCard mode the 0x02-area start address decides the package size. Starts
                // 0x8d and 0xf5 give eight bytes; start 0x158 gives six bytes written at
                // 0x02000000 + 0x158. A null register gives null.
                Mode(EquipmentConnectionMode.MultCard);
                var reg = Registers(1)[0];
                Assert.Equal(8, ((PackageRequestV3)ChipRegisterHelper.Get02AddressGroupPackage(reg, 0x8d)).DataThree.Length);
                Assert.Equal(8, ((PackageRequestV3)ChipRegisterHelper.Get02AddressGroupPackage(reg, 0xf5)).DataThree.Length);
                var late = (PackageRequestV3)ChipRegisterHelper.Get02AddressGroupPackage(reg, 0x158);
                Assert.Equal(0x02000158u, late.ScanboardAddr);
                Assert.Equal(6, late.DataThree.Length);
                Assert.Null(ChipRegisterHelper.Get02AddressGroupPackage(null, 0x8d));
            }
            finally
            {
                Mode(EquipmentConnectionMode.None);
            }

            // Six registers placed in the 0x02 area read back the same.
            var data = new byte[0x200];
            var written = new List<RegisterModel> { new RegisterModel { Registers = Registers(4) } };
            ChipRegisterHelper.RegisterTo02Address(ref data, written, 4);
            var read = new List<RegisterModel> { new RegisterModel { Registers = Enumerable.Range(0, 4).Select(_ => new Register()).ToList() } };
            ChipRegisterHelper.AnalysisChipRelatedDataToRegister(new CabinetConvertHelper.RecviverCardReadParam { Address200Data = data }, read, 4);
            // Four registers are written and then read into fresh Register objects with the same
            // count. Comparing the JSON of both lists checks every channel of every register in
            // one assertion.
            Assert.Equal(JsonConvert.SerializeObject(written[0].Registers), JsonConvert.SerializeObject(read[0].Registers));

            // Chip-specific layouts read from the card's register groups.
            var card = new ReceiverCard();
            // Seventeen groups with Red equal to their index and VRed 0x99 make each source
            // visible in the packed layouts.
            card.ConstData.ChipRegisterGroups = Enumerable.Range(0, 17).Select(i => new RegValueGroup { Red = (uint)i, VRed = 0x99 }).ToArray();
            var cfd = ChipRegisterHelper.GetCFD656AGroupBytes(card);
            // The CFD656A layout packs Red words three to an eight-byte row, ending each row with
            // the 0x99 word. Seventeen groups fill six rows (48 bytes); the last row holds groups
            // 15 and 16 and then zeros.
            Assert.Equal(new byte[] { 0, 0, 1, 0, 2, 0, 0x99, 0 }, cfd.Take(8).ToArray());
            Assert.Equal(new byte[] { 15, 0, 16, 0, 0, 0, 0, 0 }, cfd.Skip(40).ToArray());
            var tbs = ChipRegisterHelper.GetTBS5268ACroupsBytes(card);
            // The TBS5268A and SM16719 layouts mix fixed words with group values; these assertions
            // pin bytes 16..31 and 24..31 respectively.
            Assert.Equal(new byte[] { 0x59, 1, 0x59, 1, 0x59, 1, 0x59, 1, 1, 0, 0, 0, 0, 0, 0x99, 0 }, tbs.Skip(16).Take(16).ToArray());
            var sm = ChipRegisterHelper.GetSM16719CroupsBytes(card);
            Assert.Equal(new byte[] { 3, 0, 0xfc, 0xff, 0, 0, 0x99, 0 }, sm.Skip(24).Take(8).ToArray());
            card.ConstData.ChipRegisterGroups = new RegValueGroup[16];
            // Sixteen groups are fewer than the CFD656A layout reads, so it returns null.
            Assert.Null(ChipRegisterHelper.GetCFD656AGroupBytes(card));
        }

        private static string WriteZip(string name, Dictionary<string, string> entries)
        {
            // A fresh GUID-named temp folder per call means repeated runs never find an earlier
            // package at the same path. Each dictionary entry becomes one zip entry holding its
            // text.
            var folder = Path.Combine(Path.GetTempPath(), "iq-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var entry in entries)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(entry.Key).Open()))
                    {
                        writer.Write(entry.Value);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Formats one colour point as the JSON object, keyed lum, x and y, used inside the gamut
        /// entry.
        /// </summary>
        private static string Point(double lum, double x, double y) => $"{{\"lum\":{lum},\"x\":{x},\"y\":{y}}}";

        [Fact]
        public void LoadImageQualityFile_ImportsAVglcxPackage()
        {
            // The gray entry carries three 2048-value coefficient arrays and nine magnitudes. The
            // importer copies them so that, for example, index 100 of red reads 7 and index 2047
            // of blue reads 9.
            var gray = new
            {
                rGrayCoeffs = Enumerable.Repeat(7, 2048),
                gGrayCoeffs = Enumerable.Repeat(8, 2048),
                bGrayCoeffs = Enumerable.Repeat(9, 2048),
                magnitudes = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 },
            };
            // The gamut entry turns colour-gamut handling on and gives measured LED and target
            // points; each side is imported as four colour items with white last.
            var gamut = "{\"IsOpen\":true,"
                + $"\"LEDColorGamnut\":{{\"redpoint\":{Point(210, 0.69, 0.3)},\"greenpoint\":{Point(690, 0.17, 0.72)},\"bluepoint\":{Point(80, 0.13, 0.07)},\"whitepoint\":{Point(980, 0.31, 0.33)},\"name\":\"LED\"}},"
                + $"\"TargetColorGamnut\":{{\"redpoint\":{Point(200, 0.64, 0.33)},\"greenpoint\":{Point(700, 0.3, 0.6)},\"bluepoint\":{Point(70, 0.15, 0.06)},\"whitepoint\":{Point(970, 0.3127, 0.329)},\"name\":\"sRGB\"}}}}";
            var path = WriteZip("panel.vglcx", new Dictionary<string, string>
            {
                { "panel.gray", JsonConvert.SerializeObject(gray) },
                { "panel.nicc", gamut },
                { "panel.extend", "2" },
                { "panel.bright", "{\"PeakBrightness\":800}" },
            });

            // The extend entry "2" becomes GrayExtendBit 2, and the gamut is stored as a
            // colour-management block whose first byte 0x05 matches the header checked in
            // ColorManagementBlock_EncodesAndDecodes.
            Assert.True(ImageQualityHelper.LoadImageQualityFile(path, out var coef, out var fineGray));
            Assert.True(coef.IsHavePreciseGray);
            Assert.Equal(7, coef.RGrayCoefData[100]);
            Assert.Equal(9, coef.BGrayCoefData[2047]);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, coef.Magnitude);
            Assert.Equal(1, coef.ImageLink);
            Assert.Equal(8, fineGray.GGrayCoeffs[0]);
            Assert.True(coef.IsHaveColorGamut && coef.IsOpenColorGamut);
            Assert.Equal(4, coef.LEDColorGamnut.ColorItemList.Count);
            Assert.Equal(LedType.WColor, coef.TargetColorGamnut.ColorItemList[3].ColLedType);
            Assert.Equal(0x05, coef.ColorManageData[0]);
            Assert.Equal("原始色域", Assert.Single(coef.ColourGamut_ItemSource).DispalyName);
            Assert.Equal(2, coef.GrayExtendBit);
            Assert.Contains("800", coef.LEDBrightInfo);
            // Decoding the stored block returns the imported points, such as LED red x 0.69 and
            // target white x 0.3127, to four decimals.
            Assert.True(ImageQualityHelper.GetColorGamutFromCoefficient(coef.ColorManageData, out var led, out var target));
            Assert.Equal(0.69, led.RedPoint.X, 4);
            Assert.Equal(0.3127, target.WhitePoint.X, 4);

            // Not a package of a known kind, or not a zip at all: nothing is imported.
            Assert.False(ImageQualityHelper.LoadImageQualityFile(Path.ChangeExtension(path, ".txt"), out _, out _));
            var broken = Path.Combine(Path.GetDirectoryName(path), "broken.nrf");
            File.WriteAllText(broken, "not a zip");
            Assert.False(ImageQualityHelper.LoadImageQualityFile(broken, out _, out _));
        }

        [Fact]
        public void DefaultCoefficientFiles_AreReadOrReportedMissing()
        {
            var files = new[] { ApplicationConstants.RED_GRAYCOEF_FILENAME, ApplicationConstants.GREEN_GRAYCOEF_FILENAME, ApplicationConstants.BLUE_GRAYCOEF_FILENAME, ApplicationConstants.MAGNITUDE_FILENAME };
            var text = new[] { ApplicationConstants.RED_22BIT_GRAYCOEF_FILENAME, ApplicationConstants.GREEN_22BIT_GRAYCOEF_FILENAME, ApplicationConstants.BLUE_22BIT_GRAYCOEF_FILENAME, ApplicationConstants.MAGNITUDE22BIT_FILENAME };
            try
            {
                PreciseGrayscaleCoef coef = null;
                // Before any default file is written the binary loader returns false and leaves
                // coef null.
                Assert.False(ImageQualityHelper.GetDefaulePreciseGrayCoef(ref coef));
                Assert.Null(coef);

                Directory.CreateDirectory(Path.GetDirectoryName(files[0]));
                for (var i = 0; i < files.Length; i++)
                {
                    // File i holds bytes i and 0x80, so blue (i = 2) reads 2, 0x80 and the
                    // magnitude file (i = 3) reads 3, 0x80.
                    File.WriteAllBytes(files[i], new byte[] { (byte)i, 0x80 });
                    // Text file i holds "12", "x", "300" and i+1. For green (i = 1) the values
                    // read as 12, 0, 0 and 2, with 300 also left at 0, and then zeros up to 4096.
                    File.WriteAllLines(text[i], new[] { "12", "x", "300", (i + 1).ToString() });
                }
                Assert.True(ImageQualityHelper.GetDefaulePreciseGrayCoef(ref coef));
                Assert.Equal(new byte[] { 2, 0x80 }, coef.BGrayCoefData);
                Assert.Equal(new byte[] { 3, 0x80 }, coef.Magnitude);

                // Text files: one value a line, padded to the size; unreadable values stay 0.
                Assert.True(ImageQualityHelper.Get22bitDefaulePreciseGrayCoef(out var link22));
                Assert.Equal(4096, link22.GGray24bitCoefData.Length);
                Assert.Equal(new byte[] { 12, 0, 0, 2, 0 }, link22.GGray24bitCoefData.Take(5).ToArray());
                // The 22-bit text set reports ImageLink 3 with the 24-bit flag set. No 24-bit
                // files are written, so that loader returns false and null.
                Assert.Equal(3, link22.ImageLink);
                Assert.True(link22.Is24BitLink);
                Assert.False(ImageQualityHelper.Get24BitDefaulePreciseGrayCoef(out var link24));
                Assert.Null(link24);
            }
            finally
            {
                // Only the files that exist are deleted, so a failure partway through the writes
                // still cleans up.
                foreach (var file in files.Concat(text).Where(File.Exists))
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void ColorManagementBlock_EncodesAndDecodes()
        {
            // Fractional luminances such as 210.25 and 980.5 check that the block keeps more than
            // whole numbers on the round trip.
            var led = new ColorGamut { RedPoint = new OneColorPoint { X = 0.69, Y = 0.3, Lum = 210.25 }, GreenPoint = new OneColorPoint { X = 0.17, Y = 0.72, Lum = 690 }, BluePoint = new OneColorPoint { X = 0.13, Y = 0.07, Lum = 80 }, WhitePoint = new OneColorPoint { X = 0.3127, Y = 0.329, Lum = 980.5 } };
            var target = new ColorGamut { Name = "DCI-P3", RedPoint = new OneColorPoint { X = 0.68, Y = 0.32, Lum = 200 }, GreenPoint = new OneColorPoint { X = 0.265, Y = 0.69, Lum = 700 }, BluePoint = new OneColorPoint { X = 0.15, Y = 0.06, Lum = 70 }, WhitePoint = new OneColorPoint { X = 0.314, Y = 0.351, Lum = 970 } };
            // The block is always 256 bytes and starts 5, 5, 0 for these flags.
            var data = ImageQualityHelper.GetColorGamutCoefficient(led, target, true, true, false);

            Assert.Equal(256, data.Length);
            Assert.Equal(new byte[] { 5, 5, 0 }, data.Take(3).ToArray());
            // Bytes 48..63 hold the target name as UTF-8 with a suffix added, zero-padded, which
            // is why trailing nulls are trimmed.
            Assert.Equal("DCI-P3(D63)", System.Text.Encoding.UTF8.GetString(data, 48, 16).TrimEnd('\0'));
            // The LED white's colour temperature, little-endian at 98.
            Assert.InRange(data[98] | (data[99] << 8), 6450, 6550);

            Assert.True(ImageQualityHelper.GetColorGamutFromCoefficient(data, out var ledBack, out var targetBack));
            Assert.Equal(210.25, ledBack.RedPoint.Lum, 4);
            Assert.Equal(0.72, ledBack.GreenPoint.Y, 4);
            Assert.Equal(980.5, ledBack.WhitePoint.Lum, 4);
            Assert.Equal(0.265, targetBack.GreenPoint.X, 4);
            Assert.Equal(970, targetBack.WhitePoint.Lum, 4);

            // Clearing the first header byte makes decoding fail, as does a 100-byte array that is
            // shorter than the block.
            data[0] = 0;
            Assert.False(ImageQualityHelper.GetColorGamutFromCoefficient(data, out _, out _));
            Assert.False(ImageQualityHelper.GetColorGamutFromCoefficient(new byte[100], out _, out _));
        }

        [Fact]
        public void ImageLinks_ConvertAndCheckCompatibility()
        {
            // The number 22 maps to Image22bitLink, 16 maps to no link, and Invalid converts back
            // to 0 bits.
            Assert.Equal(ImageLink.Image22bitLink, ImageQualityHelper.GetImageLinkFromBit(22));
            Assert.Equal(ImageLink.NoImageLink, ImageQualityHelper.GetImageLinkFromBit(16));
            Assert.Equal(24, ImageLink.Tx24bit.GetIntImageLinkBit());
            Assert.Equal(0, ImageQualityHelper.GetIntImageLinkBit(ImageLink.Invalid));

            // 18-bit data runs on 18-, 20- and 22-bit programs; wider data needs its own link.
            Assert.Equal(new[] { false, true, true, true, false }, Enumerable.Range(0, 5).Select(p => ImageQualityHelper.IsImageLinkCompatible(ImageLink.Link18, p)).ToArray());
            Assert.Equal(new[] { false, false, false, false, true }, Enumerable.Range(0, 5).Select(p => ImageQualityHelper.IsImageLinkCompatible(ImageLink.Link24, p)).ToArray());
            Assert.True(ImageQualityHelper.IsImageLinkCompatible(ImageLink.Link20, 2));
            Assert.False(ImageQualityHelper.IsImageLinkCompatible(ImageLink.Link22, 2));
            Assert.True(ImageQualityHelper.IsImageLinkCompatible(ImageLink.Normal, 1));
            Assert.False(ImageQualityHelper.IsImageLinkCompatible((ImageLink)9, 4));

            // Byte 8 of the device's function table is the part the match reads here. A successful
            // read with program link 3 reports device link 3; a failed read returns false with
            // device link 0.
            var functions = new byte[16];
            functions[8] = 0b0101;
            Assert.True(ImageQualityHelper.CheckProgramMatchDevice(3, Tuple.Create(PackageResult.Success, functions), out var deviceLink));
            Assert.Equal(3, deviceLink);
            Assert.False(ImageQualityHelper.CheckProgramMatchDevice(3, Tuple.Create(PackageResult.Failed, functions), out deviceLink));
            Assert.Equal(0, deviceLink);
        }

        [Fact]
        public void CheckImageEngineParam_RebuildsTheModeMapFromMultiModeCalibration()
        {
            // The global receiver-card instance is saved, cleared for the test and restored in the
            // finally block whatever the outcome.
            var saved = CommonConstValue.Instance.ReceiverCardInstance;
            try
            {
                CommonConstValue.Instance.ReceiverCardInstance = null;
                var card = new ReceiverCard();
                // A gamut block with only LED red x 0.7 set and no target gives the first
                // coefficient gamut data to carry into the map.
                var gamut = ImageQualityHelper.GetColorGamutCoefficient(
                    new ColorGamut { RedPoint = new OneColorPoint { X = 0.7 }, GreenPoint = new OneColorPoint(), BluePoint = new OneColorPoint(), WhitePoint = new OneColorPoint() },
                    null, true, true, false);
                // One mode holds two coefficients: a fixed 60 Hz entry with gray data, link 4 and
                // gamut, and a range entry up to 120 Hz with link 1 only.
                card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Add(new OneMutiModePreciseGrayscaleCoef
                {
                    ModeName = "Day",
                    PreciseGrayscaleCoefsList = new List<PreciseGrayscaleCoef>
                    {
                        new PreciseGrayscaleCoef { FixedValue = 60, RGrayCoefData = new byte[] { 1 }, ImageLink = 4, ColorManageData = gamut },
                        new PreciseGrayscaleCoef { FrequencyType = FrequencyTypeEnum.Range, RangeValueMax = 120, ImageLink = 1 },
                    },
                });
                // An old map without IsComplete is replaced by the rebuilt one.
                card.ChipListImageQuality = new Dictionary<object, object> { { "{\"ModeName\":\"Day\",\"CollectHz\":60}", "{}" } };

                // Rebuilds ChipListImageQuality, whose keys are CollectModelParent JSON and whose
                // values are ImageEngineCollectInfo JSON.
                ImageQualityHelper.CheckImageEngineParam(card);

                var map = card.ChipListImageQuality.ToDictionary(e => JsonConvert.DeserializeObject<CollectModelParent>((string)e.Key), e => JsonConvert.DeserializeObject<ImageEngineCollectInfo>((string)e.Value));
                // There is one entry per coefficient, in list order, keyed by the fixed value (60)
                // or the range maximum (120).
                Assert.Equal(new float[] { 60, 120 }, map.Keys.Select(k => k.CollectHz).ToArray());
                var first = map.First();
                Assert.True(first.Key.IsComplete);
                // The 60 Hz entry is complete, its link 4 becomes Image24bitLink with the 24-bit
                // flag, and its gamut keeps red x 0.7; the 120 Hz entry is not complete.
                Assert.Equal(ImageLink.Image24bitLink, first.Value.FineGrayInfo.CollectLink);
                Assert.True(first.Value.FineGrayInfo.Is24BitLink);
                Assert.Equal(0.7, first.Value.ColorGamutInfo.LEDColorGamnut.RedPoint.X, 4);
                Assert.False(map.Last().Key.IsComplete);
            }
            finally
            {
                CommonConstValue.Instance.ReceiverCardInstance = saved;
            }
        }
    }
}

