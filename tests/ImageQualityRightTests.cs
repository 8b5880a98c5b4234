using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRARARIO.ControllerMode.Equipment;
using CA410;
using Common.ImageQuality.CommonData;
using ImageQuality;
using ImageQualityEngine.Collection;
using ImageQualityEngine.MVVM;
using Nova.Base.Helper;
using Nova.SILayer.CommunicationProtocol;
using NPOI.XSSF.UserModel;
using ScanBoardAccessor;
using StandIns;
using ThirdGenProtocolLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 015 right panel: the colour assessment that ColorAssess_VM runs (ColorAssessment) on the
    /// simulated card and meter, and its xlsx report. The view models of the right panel, the
    /// assessment window and the custom-gamut dialog hold WPF types (Visibility, Window, Point), so
    /// they load only where WPF runs.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ImageQualityRightTests : IDisposable
    {
        private const uint Capability = ThirdGenerationAddressMappingScanBoard.ScannerCapabilityParamAddr;
        private readonly SimulatedReceiverCard _card = new SimulatedReceiverCard();
        private readonly string _report = Path.Combine(Path.GetTempPath(), "iq-right-" + Guid.NewGuid().ToString("N") + ".xlsx");

        public ImageQualityRightTests()
        {
            SendScanBoardParameters.Instance.Accessor = _card;
            SelectedEquipmentManager.Instance.SelectedEquipmentList = new List<AbstractEquipment> { new ImageQualityEngineTests.Controller() };
            ImageQualityConstConfigValue.Instance.LightGunThreadTime = 0;
            // Full global and RGB brightness, 16-bit gray depth.
            var capability = new byte[512];
            for (int i = 0; i < 4; i++)
            {
                capability[1 + i] = 0xFF;
                capability[483 + i] = 0xF0;
            }
            capability[473] = 0x80 | 16;
            _card.SendData(new PackageRequestV3 { ScanboardAddr = Capability, DataThree = capability });
        }

        public void Dispose()
        {
            SendScanBoardParameters.Instance.Accessor = null;
            SelectedEquipmentManager.Instance.SelectedEquipmentList = new List<AbstractEquipment>();
            File.Delete(_report);
        }

        private byte[] Read(uint address, int length)
        {
            return _card.ReadData(new PackageRequestV3 { ScanboardAddr = address, Length = length }, true).Data;
        }

        /// <summary>
        /// What the assessment window gets from the right panel: the measured LED gamut (the
        /// simulated screen's primaries) and Rec.709 chosen; the 24 rows the window builds.
        /// </summary>
        internal static ColorGamut MeasuredGamut()
        {
            var points = SimulatedScreenMeter.Primaries.Select(p => new OneColorPoint { X = p[0], Y = p[1], Lum = p[2] }).ToArray();
            var led = new ColorGamut { Name = "LED", RedPoint = points[0], GreenPoint = points[1], BluePoint = points[2] };
            led.WhitePoint = ColorManagerCoefConvert.RGBCxCyToWhiteCxCy(led);
            return led;
        }

        private static readonly ColorGamut Rec709 = new ColorGamut
        {
            Name = "Rec.709",
            RedPoint = new OneColorPoint { X = 0.64, Y = 0.33, Lum = 692.57 },
            GreenPoint = new OneColorPoint { X = 0.3, Y = 0.6, Lum = 2194.31 },
            BluePoint = new OneColorPoint { X = 0.15, Y = 0.06, Lum = 233.11 },
            WhitePoint = new OneColorPoint { X = 0.3127, Y = 0.329, Lum = 3120 },
        };

        private static List<ColorAssessMode> Rows()
        {
            var tones = new[] { "#745244", "#D9792F", "#2E3E95", "#F9F3ED", "#C49582", "#455CA3", "#45924A", "#C8C8C7", "#5C799B", "#C65562", "#B12D38", "#9E9E9F", "#5B6B45", "#5A3D67", "#EBC32F", "#777978", "#827FAC", "#9DB848", "#BD5290", "#535454", "#5DBAA8", "#E39E34", "#0083A2", "#363637" };
            return tones.Select((tone, i) => new ColorAssessMode { Tone = tone, StardColor = i, ProIndex = -1 }).ToList();
        }

        [Fact]
        public void AssessmentMeasuresEveryToneBeforeAndAfterTheGamutMatrixAndReportsIt()
        {
            var rows = Rows();
            var led = MeasuredGamut();

            Assert.True(new ColorAssessment().Run(rows, led, Rec709, () => false));

            Assert.All(rows, row =>
            {
                Assert.NotNull(row.BeforeMeasuredValue);
                Assert.NotNull(row.AfterMeasuredValue);
                Assert.Equal("Rec.709", row.TargeColor);
            });
            Assert.Equal(100, rows.Last().Percent);
            // The wide LED primaries show the tones off their Rec.709 colours until the matrix maps them.
            Assert.True(rows.Average(x => x.AfterDeltaE) < rows.Average(x => x.BeforeDeltaE) / 2);
            // The screen is left with the chosen gamut's matrix on and its picture back.
            var matrix = ColorManagerCoefConvert.GetICCMatrixCoef(new LEDColorGamutInfo { LEDColorGamnut = led, TargetColorGamnut = Rec709 }).Item1;
            var block = Read(ImageQualityCommand.ColorAdjustCoefficientAddr, 19);
            Assert.Equal(1, block[0]);
            Assert.Equal(matrix, Enumerable.Range(0, 9).Select(i => BitConverter.ToInt16(block, 1 + i * 2)));
            Assert.Equal(0, Read(ImageQualityCommand.HitScreenSwitchAddr, 1)[0] & 1);

            // The report the window exports.
            NpoiHelper.Test(_report, rows.ToDataTable());
            using (var stream = File.OpenRead(_report))
            {
                var sheet = new XSSFWorkbook(stream).GetSheetAt(0);
                Assert.Equal(rows.Count, sheet.LastRowNum);
                var header = sheet.GetRow(0).Cells.Select(c => c.StringCellValue).ToList();
                Assert.Equal(rows[0].Tone, sheet.GetRow(1).GetCell(header.IndexOf("Tone")).StringCellValue);
                Assert.Equal(rows[0].AfterDeltaE, sheet.GetRow(1).GetCell(header.IndexOf("AfterDeltaE")).NumericCellValue);
            }
        }
    }
}
