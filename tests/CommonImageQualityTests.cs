/*
 * Checks the colour-management helpers of Common.ImageQuality. These cover the byte codecs that
 * pack chromaticities and matrix coefficients into register bytes, and the gamut maths that
 * derives a correction matrix, coverage, colour temperature and white balance from three primaries
 * and a white point. They also cover the deep copy of a low-gray record and the reading of
 * image-engine data off the receiver card held in CommonConstValue. All gamuts come from one
 * helper, so every test works with the same luminances. The last test swaps that process-wide card
 * and puts the old one back in a finally block, which is why the class joins the
 * ReceiverCardInstance collection.
 */
using System.Collections.Generic;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Helper;
using Newtonsoft.Json;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 014 Common.ImageQuality: the colour-management codecs and maths, and the engine data read
    /// from the current receiver card.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class CommonImageQualityTests
    {
        /// <summary>
        /// Builds a gamut with fixed luminances of red 200, green 700, blue 70 and white 970, so
        /// the white equals the sum of the three primaries; the white point defaults to the D65
        /// chromaticity.
        /// </summary>
        private static ColorGamut Gamut(string name, double rx, double ry, double gx, double gy, double bx, double by, double wx = 0.3127, double wy = 0.3290)
        {
            return new ColorGamut
            {
                Name = name,
                RedPoint = new OneColorPoint { X = rx, Y = ry, Lum = 200 },
                GreenPoint = new OneColorPoint { X = gx, Y = gy, Lum = 700 },
                BluePoint = new OneColorPoint { X = bx, Y = by, Lum = 70 },
                WhitePoint = new OneColorPoint { X = wx, Y = wy, Lum = 970 },
            };
        }

        /// <summary>
        /// sRGB primaries with a D65 white, used as the target wherever a test needs a standard
        /// gamut.
        /// </summary>
        private static ColorGamut Srgb() => Gamut("sRGB", 0.64, 0.33, 0.30, 0.60, 0.15, 0.06);

        [Fact]
        public void DataConvert_EncodesBase100AndTwosComplement()
        {
            // Base-100 packing: 0.3127 splits into the digit pairs 31 and 27, with the later pair
            // in byte 0 and the leading pair in byte 1.
            var bytes = ColorManagerDataConvert.CovertDoubleToBtye(0.3127);
            Assert.Equal(new byte[] { 27, 31 }, bytes);
            // Decoding takes the leading byte first, so the two bytes are passed in reverse order.
            Assert.Equal(0.3127, ColorManagerDataConvert.CovertToDouble(bytes[1], bytes[0]));
            Assert.Equal("0.3127%", ColorManagerDataConvert.CovertToDoubleStr(31, 27));

            // Each of the nine coefficients becomes a 16-bit two's-complement value, low bytes in
            // positions 0 to 8 and high bytes in 9 to 17: 4096 gives 0x00 and 0x10, -2 gives 0xFE
            // and 0xFF, and 1 in the last slot gives code[8] = 1.
            var code = ColorManagerDataConvert.ConvertComplementCode(new[] { 4096, -2, 0, 0, 0, 0, 0, 0, 1 });
            Assert.Equal(18, code.Length);
            Assert.Equal(0x00, code[0]);
            Assert.Equal(0x10, code[9]);
            Assert.Equal(0xFE, code[1]);
            Assert.Equal(0xFF, code[10]);
            Assert.Equal(1, code[8]);
            // Anything but nine coefficients gives eighteen zero bytes.
            Assert.All(ColorManagerDataConvert.ConvertComplementCode(new[] { 1, 2 }), b => Assert.Equal(0, b));
        }

        [Fact]
        public void DataConvert_GamutExtendMapsLedTypesToPoints()
        {
            // The fourth item carries LedType 3, which the converter puts into the white point, as
            // the 980 luminance asserted below shows.
            var extend = new ColorGamutExtend
            {
                ColorGamutName = "Panel",
                ColorItemList = new List<ColorItem>
                {
                    new ColorItem { ColLedType = LedType.ColLedType_R, LedCx = 0.69f, LedCy = 0.30f, LedLum = 210 },
                    new ColorItem { ColLedType = LedType.ColLedType_G, LedCx = 0.17f, LedCy = 0.72f, LedLum = 690 },
                    new ColorItem { ColLedType = LedType.ColLedType_B, LedCx = 0.13f, LedCy = 0.07f, LedLum = 80 },
                    new ColorItem { ColLedType = (LedType)3, LedCx = 0.31f, LedCy = 0.33f, LedLum = 980 },
                },
            };
            var gamut = ColorManagerDataConvert.ConvertGamutExtendToColorGamut(extend);
            Assert.Equal("Panel", gamut.Name);
            Assert.Equal(210, gamut.RedPoint.Lum);
            Assert.Equal(0.72f, (float)gamut.GreenPoint.Y);
            Assert.Equal(80, gamut.BluePoint.Lum);
            Assert.Equal(980, gamut.WhitePoint.Lum);

            // An empty item list and a null extend both give null rather than a partly filled
            // gamut.
            Assert.Null(ColorManagerDataConvert.ConvertGamutExtendToColorGamut(new ColorGamutExtend { ColorItemList = new List<ColorItem>() }));
            Assert.Null(ColorManagerDataConvert.ConvertGamutExtendToColorGamut(null));
        }

        [Fact]
        public void CoefConvert_MatrixIsIdentityForTheSameGamutAndNullWhenIncomplete()
        {
            // Mapping a gamut onto itself gives 4096 on the diagonal and zero elsewhere, so 4096
            // stands for a gain of 1; the second value is then exactly 1.
            var same = ColorManagerCoefConvert.GetICCMatrixCoef(new LEDColorGamutInfo { LEDColorGamnut = Srgb(), TargetColorGamnut = Srgb() });
            Assert.Equal(new short[] { 4096, 0, 0, 0, 4096, 0, 0, 0, 4096 }, same.Item1);
            Assert.Equal(1.0, same.Item2, 6);

            // A wider LED gamut drives each channel below full for the narrower target.
            var wide = Gamut("LED", 0.70, 0.29, 0.17, 0.72, 0.135, 0.05);
            var mapped = ColorManagerCoefConvert.GetICCMatrixCoef(new LEDColorGamutInfo { LEDColorGamnut = wide, TargetColorGamnut = Srgb() });
            Assert.InRange(mapped.Item1[0], 1, 4096);
            Assert.Contains(mapped.Item1, c => c != 0 && c != 4096);

            // Removing only the target's white point is enough for the pair to count as incomplete
            // and for the matrix to come back null.
            var noWhite = Srgb();
            noWhite.WhitePoint = null;
            Assert.True(ColorManagerCoefConvert.IsNullLEDColorGamutInfo(new LEDColorGamutInfo { LEDColorGamnut = Srgb(), TargetColorGamnut = noWhite }));
            Assert.Null(ColorManagerCoefConvert.GetICCMatrixCoef(new LEDColorGamutInfo { LEDColorGamnut = Srgb(), TargetColorGamnut = noWhite }));
        }

        [Fact]
        public void CoefConvert_CoverageTemperatureAndWhite()
        {
            // Both coverage values are 1 when the LED and target gamuts coincide.
            var full = ColorManagerCoefConvert.GetICCgamutCoverge(new LEDColorGamutInfo { LEDColorGamnut = Srgb(), TargetColorGamnut = Srgb() });
            Assert.Equal(1.0, full.Item1, 6);
            Assert.Equal(1.0, full.Item2, 6);
            var wide = Gamut("LED", 0.70, 0.29, 0.17, 0.72, 0.135, 0.05);
            // With the wider LED gamut the second value stays at 1 while the first drops into the
            // range 0.5 to 0.99.
            var cover = ColorManagerCoefConvert.GetICCgamutCoverge(new LEDColorGamutInfo { LEDColorGamnut = wide, TargetColorGamnut = Srgb() });
            Assert.Equal(1.0, cover.Item2, 6);
            Assert.InRange(cover.Item1, 0.5, 0.99);

            // The D65 chromaticity gives about 6500 K; the first item is a status that is
            // non-negative on success.
            var d65 = ColorManagerCoefConvert.GetTemperatureFromXY(0.3127, 0.3290);
            Assert.True(d65.Item1 >= 0);
            Assert.InRange(d65.Item2, 6450, 6550);
            var xy = ColorManagerCoefConvert.GetXYFromTemperature(6504);
            Assert.True(xy.Item1 >= 0);
            Assert.InRange(xy.Item2, 0.31, 0.315);
            // 500 K is outside what the conversion handles, so the status goes negative.
            Assert.True(ColorManagerCoefConvert.GetXYFromTemperature(500).Item1 < 0);

            // The white luminance comes out as 970, the sum 200 + 700 + 70 of the primaries.
            var white = ColorManagerCoefConvert.RGBCxCyToWhiteCxCy(Srgb());
            Assert.Equal(970, white.Lum, 6);
            // The per-channel luminances for 6504 K add up to that same white and rank green, then
            // red, then blue; a gamut without points gives null.
            var lum = ColorManagerCoefConvert.GetRGBLumFromColorTempture(6504, Srgb());
            Assert.True(lum.Item1 >= 0);
            Assert.Equal(white.Lum, lum.Item2 + lum.Item3 + lum.Item4, 3);
            Assert.True(lum.Item3 > lum.Item2 && lum.Item2 > lum.Item4);
            Assert.Null(ColorManagerCoefConvert.GetRGBLumFromColorTempture(6504, new ColorGamut()));
        }

        [Fact]
        public void LowGrayMGInfo_CloneHasItsOwnLuts()
        {
            // Only PWMLUT is set, so the clone shows that a set table is copied into a new array
            // and that an unset one stays null.
            var info = new LowGrayMGInfo { PWMLUT = new byte[] { 1, 2 } };
            var clone = info.Clone();

            clone.PWMLUT[0] = 9;
            Assert.Equal(new byte[] { 1, 2 }, info.PWMLUT);
            Assert.Null(clone.PAMLUT);
        }

        [Fact]
        public void ImageEngineHelper_ReadsTheCardsEngineDataInEveryShape()
        {
            // The card instance is process-wide, so it is saved here and restored in the finally
            // block whatever the asserts do.
            var saved = CommonConstValue.Instance.ReceiverCardInstance;
            try
            {
                var fallback = new ImageEngineCollectInfo { FineGrayInfo = new LEDFineGrayInfo { CollectLink = ImageLink.Image22bitLink } };
                CommonConstValue.Instance.ReceiverCardInstance = null;
                // Without a card, the helper returns just the fallback passed in, or an empty list
                // when none is given, and reports link 0.
                Assert.Same(fallback, Assert.Single(ImageEngineHelper.GetImageEngineCollectInfosFromCard(fallback)));
                Assert.Empty(ImageEngineHelper.GetImageEngineCollectInfosFromCard());
                Assert.Equal(0, ImageEngineHelper.GetCurrentImageLinkFromCard());

                var asText = new ImageEngineCollectInfo { FineGrayInfo = new LEDFineGrayInfo { CollectLink = ImageLink.Image24bitLink }, GrayExtendBit = 2 };
                var asObject = new ImageEngineCollectInfo { GrayExtendBit = 3 };
                // The three entries use three shapes the helper reads: a JSON string, the info
                // object itself, and an anonymous object with matching property names.
                CommonConstValue.Instance.ReceiverCardInstance = new ReceiverCard
                {
                    ChipListImageQuality = new Dictionary<object, object>
                    {
                        { "mode0", JsonConvert.SerializeObject(asText) },
                        { "mode1", asObject },
                        { "mode2", new { GrayExtendBit = 4 } },
                    },
                };
                var infos = ImageEngineHelper.GetImageEngineCollectInfosFromCard();
                Assert.Equal(new[] { 2, 3, 4 }, infos.ConvertAll(i => i.GrayExtendBit));
                // An entry that already has the right type is returned as it is.
                Assert.Same(asObject, infos[1]);
                // The 24-bit link recorded by one entry comes back as 4, and Is24bitLink agrees.
                Assert.Equal(4, ImageEngineHelper.GetCurrentImageLinkFromCard());
                Assert.True(ImageEngineHelper.Is24bitLink());

                // No link recorded but coefficients present: an old card, read as the 12-bit link.
                CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality = new Dictionary<object, object> { { "m", new ImageEngineCollectInfo { FineGrayInfo = new LEDFineGrayInfo() } } };
                // That case reports link 1.
                Assert.Equal(1, ImageEngineHelper.GetCurrentImageLinkFromCard());
                Assert.False(ImageEngineHelper.Is24bitLink());
            }
            finally
            {
                CommonConstValue.Instance.ReceiverCardInstance = saved;
            }
        }
    }
}
