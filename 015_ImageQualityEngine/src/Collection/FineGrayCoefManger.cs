using System;
using System.Linq;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Nova.DMLayer.Object.Model;

namespace ImageQualityEngine.Collection
{
    /// <summary>
    /// Computes the fine-gray coefficients from the collections' measurements. A coefficient is
    /// the gain one gray level needs (1.0 = 4096): its target luminance over the measured one,
    /// where the target is the colour's peak times the level's share of the top level shown.
    /// Each table holds one entry per level shown: 16 bits in R/G/BGrayCoeffs, 32 bits in the
    /// 24-bit tables, the plain number in Coef_Cali_*22bit. OrgMagbits marks (1) each tenth of a
    /// colour's levels (R 0-9, G 10-19, B 20-29) where a gain did not fit 16 bits.
    /// </summary>
    public static class FineGrayCoefManger
    {
        private const double One = 4096;

        public static bool GetFineGrayCoefExtendBit(ref LEDFineGrayInfo fineGrayInfo, int[] gammaArray, ImageLink link, byte grayDepth, bool isLowEffective)
        {
            var measures = new[] { fineGrayInfo?.RMeasure, fineGrayInfo?.GMeasure, fineGrayInfo?.BMeasure };
            if (gammaArray == null || gammaArray.Length == 0 || measures.Any(x => x == null || x.Length < gammaArray.Length || x[gammaArray.Length - 1].Lum <= 0))
            {
                return false;
            }
            var targets = new[] { fineGrayInfo.Red_Lum_Target, fineGrayInfo.Green_Lum_Target, fineGrayInfo.Blue_Lum_Target };
            double top = gammaArray.Last();
            Array.Clear(fineGrayInfo.OrgMagbits, 0, fineGrayInfo.OrgMagbits.Length);
            for (int c = 0; c < 3; c++)
            {
                double peak = measures[c][gammaArray.Length - 1].Lum;
                for (int i = 0; i < gammaArray.Length; i++)
                {
                    double target = peak * gammaArray[i] / top;
                    if (i < targets[c].Length)
                    {
                        targets[c][i] = target;
                    }
                    double gain = measures[c][i].Lum > 0 ? target / measures[c][i].Lum : 1;
                    if (SetCoefficient(fineGrayInfo, c, i, (int)Math.Round(gain * One)))
                    {
                        fineGrayInfo.OrgMagbits[c * 10 + i * 10 / gammaArray.Length] = 1;
                    }
                }
            }
            fineGrayInfo.CollectLink = link;
            fineGrayInfo.CollectGrayDepth = grayDepth;
            return true;
        }

        /// <summary>
        /// The 22bit effect settings' recomputation: the coefficients again from the measures the
        /// fine gray kept, over the first levels of its gray list (the gray list given, cut at the
        /// gamma compensation). Both the 16-bit and the 24-bit tables are written, whichever the
        /// link takes; the link stays the collected one.
        /// </summary>
        public static bool GetFineGrayCoefNew(ref LEDFineGrayInfo fineGrayInfo, int[] gammaArray, bool isNewGammaLink, byte grayDepth, bool isExtendGray)
        {
            return fineGrayInfo != null && GetFineGrayCoefExtendBit(ref fineGrayInfo, gammaArray, fineGrayInfo.CollectLink, grayDepth, isExtendGray);
        }

        /// <summary>
        /// Moves white towards the target white point (ColorCoordinateSet): for each white
        /// measurement, the R, G and B luminances of the measured white and of a white of the
        /// same luminance at the target give each colour's gain (from the primaries measured by
        /// fine gray); each level's coefficients take the mean gain of its whites to the power
        /// CaliStep. The next round measures as many whites: CaliLength and the white table's
        /// length (LutWhiteLength) are the number measured.
        /// </summary>
        public static bool ColorTemptureCompsentionExtendBit(ref ColorTemptureCompsention compsention, int[] gammaArray, ImageLink link, int grayDepth, bool isLowEffective)
        {
            var info = compsention?.FineGrayInfo;
            var primaries = new[] { info?.RMeasure?.LastOrDefault(), info?.GMeasure?.LastOrDefault(), info?.BMeasure?.LastOrDefault() };
            var white = compsention?.WhiteData;
            if (white == null || white.Count == 0 || primaries.Any(x => x == null || x.Lum <= 0 || x.Y <= 0)
                || compsention.ColorCoordinateSet == null || compsention.ColorCoordinateSet.Length < 2)
            {
                return false;
            }
            int levels = info.RMeasure.Length;
            double step = compsention.CaliStep > 0 ? compsention.CaliStep : 1;
            var targets = new[] { new double[white.Count], new double[white.Count], new double[white.Count] };
            // Each level takes the mean gain of the whites that fall on it.
            var gains = new double[3, levels];
            var counts = new int[levels];
            for (int j = 0; j < white.Count; j++)
            {
                var measured = ChannelLuminances(primaries, white[j].X, white[j].Y, white[j].Lum);
                var wanted = ChannelLuminances(primaries, compsention.ColorCoordinateSet[0], compsention.ColorCoordinateSet[1], white[j].Lum);
                if (measured == null || wanted == null)
                {
                    // A white that gives no light (the black level) has no colour to correct.
                    continue;
                }
                int level = Math.Min(levels - 1, j * levels / white.Count);
                counts[level]++;
                for (int c = 0; c < 3; c++)
                {
                    targets[c][j] = wanted[c];
                    gains[c, level] += measured[c] > 0 && wanted[c] > 0 ? wanted[c] / measured[c] : 1;
                }
            }
            for (int level = 0; level < levels; level++)
            {
                for (int c = 0; c < 3 && counts[level] > 0; c++)
                {
                    double gain = Math.Pow(gains[c, level] / counts[level], step);
                    SetCoefficient(info, c, level, (int)Math.Round(GetCoefficient(info, c, level) * gain));
                }
            }
            compsention.Red_Lum_Target = targets[0];
            compsention.Green_Lum_Target = targets[1];
            compsention.Blue_Lum_Target = targets[2];
            compsention.CaliLength = white.Count;
            info.LutWhiteLength = new[] { white.Count };
            info.CollectLink = link;
            return true;
        }

        /// <summary>
        /// The R, G and B luminances that mix to (x, y, lum) with these primaries; null when the
        /// point has no chromaticity or the primaries span no gamut.
        /// </summary>
        internal static double[] ChannelLuminances(MeasureInfo[] primaries, double x, double y, double lum)
        {
            if (y <= 0)
            {
                return null;
            }
            // Columns: XYZ of one cd/m² of each primary.
            var m = new double[3, 3];
            for (int c = 0; c < 3; c++)
            {
                m[0, c] = primaries[c].X / primaries[c].Y;
                m[1, c] = 1;
                m[2, c] = (1 - primaries[c].X - primaries[c].Y) / primaries[c].Y;
            }
            var v = new[] { x / y * lum, lum, (1 - x - y) / y * lum };
            double det = Det(m);
            if (Math.Abs(det) < 1e-12)
            {
                return null;
            }
            var result = new double[3];
            for (int c = 0; c < 3; c++)
            {
                var mc = (double[,])m.Clone();
                for (int r = 0; r < 3; r++)
                {
                    mc[r, c] = v[r];
                }
                result[c] = Det(mc) / det;
            }
            return result;
        }

        private static double Det(double[,] m)
        {
            return m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
                - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
                + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
        }

        private static int GetCoefficient(LEDFineGrayInfo info, int color, int level)
        {
            return new[] { info.Coef_Cali_Red22bit, info.Coef_Cali_Green22bit, info.Coef_Cali_Blue22bit }[color][level];
        }

        /// <summary>
        /// Writes one coefficient into the colour's tables; true when it had to be cut to 16 bits.
        /// </summary>
        private static bool SetCoefficient(LEDFineGrayInfo info, int color, int level, int coefficient)
        {
            new[] { info.Coef_Cali_Red22bit, info.Coef_Cali_Green22bit, info.Coef_Cali_Blue22bit }[color][level] = coefficient;
            var table24 = new[] { info.RGray24bitCoeffs, info.GGray24bitCoeffs, info.BGray24bitCoeffs }[color];
            Array.Copy(BitConverter.GetBytes(coefficient), 0, table24, level * 4, 4);
            int cut = Math.Min(ushort.MaxValue, Math.Max(0, coefficient));
            var table = new[] { info.RGrayCoeffs, info.GGrayCoeffs, info.BGrayCoeffs }[color];
            table[level * 2] = (byte)cut;
            table[level * 2 + 1] = (byte)(cut >> 8);
            return cut != coefficient;
        }
    }
}
