using System;
using System.Linq;
using System.Threading;
using BRARARIO.ControllerMode.Equipment;
using CA410;
using Common.ImageQuality.CommonData;
using Common.Log;
using ImageQuality;
using ImageQualityEngine.Collection;

namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// 色彩评估: each reference tone (sRGB) is shown on the screen as linear R/G/B grays, measured
    /// with the colour adjustment off (before) and with the chosen gamut's matrix (after), and
    /// compared (CIE76 ΔE in L*a*b*, white: the target gamut's white, luminance: the measured
    /// white) with the tone in the target gamut.
    /// </summary>
    public partial class ColorAssess_VM
    {
        private void RunAssessment()
        {
            var command = ImageQualityCommon.Instance.ImageQualityCommand;
            var target = SelectColourGamut?.Value as ColorGamut;
            Tuple<short[], double> matrix = null;
            try
            {
                Stop = false;
                var equipment = SelectedEquipmentManager.Instance.SelectedEquipmentList.FirstOrDefault();
                if (target != null && LedColorGamutInfo?.LEDColorGamnut != null)
                    matrix = ColorManagerCoefConvert.GetICCMatrixCoef(new LEDColorGamutInfo() { LEDColorGamnut = LedColorGamutInfo.LEDColorGamnut, TargetColorGamnut = target });
                var capability = equipment == null ? null : command.ReadScanBoardCapabilityParamData(equipment);
                if (matrix == null || matrix.Item1 == null || capability == null || !capability.Item1)
                {
                    LogHelper.WriteLog(new MsgInfo() { Content = "色彩评估: 无色域转换矩阵或读取接收卡失败", ErrLevel = ErrLevel.Error });
                    return;
                }
                _backUpData = capability.Item2;
                var rgbToXyz = RgbToXyz(target);
                command.SetFineGrayHitScreenSwitch(true, false, null, false);
                foreach (bool isAfter in new[] { false, true })
                {
                    command.UpLoadColorAdjustCoefficient(isAfter, isAfter ? matrix.Item1 : new short[9], null, false);
                    var white = Measure(255, 255, 255);
                    if (white == null)
                        return;
                    for (int i = 0; i < ColorAss.Count && !Stop; i++)
                    {
                        var row = ColorAss[i];
                        row.ProIndex = i;
                        var rgb = Tone(row.Tone);
                        var measured = Measure(rgb[0], rgb[1], rgb[2]);
                        if (measured == null)
                            return;
                        var linear = rgb.Select(Linear).ToArray();
                        var standard = Enumerable.Range(0, 3).Select(r => Enumerable.Range(0, 3).Sum(c => rgbToXyz[r, c] * linear[c])).ToArray();
                        double sum = standard.Sum();
                        row.CIE31 = sum > 0 ? $"{standard[0] / sum:F4},{standard[1] / sum:F4}" : "0,0";
                        row.TargeColor = target.Name;
                        string value = $"{measured.Item1:F4},{measured.Item2:F4},{measured.Item3:F2}";
                        double deltaE = Math.Round(DeltaE(standard, Xyz(measured, white.Item3), rgbToXyz), 2);
                        if (isAfter)
                        {
                            row.AfterMeasuredValue = value;
                            row.AfterDeltaE = deltaE;
                        }
                        else
                        {
                            row.BeforeMeasuredValue = value;
                            row.BeforeDeltaE = deltaE;
                        }
                        row.Percent = (isAfter ? 50 : 0) + (i + 1) * 50 / ColorAss.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ColorAssess", ex);
            }
            finally
            {
                // The screen goes back to its picture with the chosen gamut's matrix on.
                command.SetFineGrayHitScreenSwitch(false, false, null, false);
                if (matrix != null && matrix.Item1 != null)
                    command.UpLoadColorAdjustCoefficient(true, matrix.Item1, null, false);
                IsClose = true;
                ExprotIsEnable = true;
                StartIsEnable = true;
                CheckIsEnable = true;
            }
        }

        /// <summary>
        /// 演示: shows the tones one after the other (each for a second) with the chosen gamut's
        /// matrix on, times rounds (0: until stopped).
        /// </summary>
        private void Circulation(int times)
        {
            var target = SelectColourGamut?.Value as ColorGamut;
            if (target == null || LedColorGamutInfo?.LEDColorGamnut == null)
                return;
            var matrix = ColorManagerCoefConvert.GetICCMatrixCoef(new LEDColorGamutInfo() { LEDColorGamnut = LedColorGamutInfo.LEDColorGamnut, TargetColorGamnut = target });
            if (matrix == null || matrix.Item1 == null)
                return;
            Stop = false;
            DemonstrationEnable = false;
            System.Threading.Tasks.Task.Run(() =>
            {
                var command = ImageQualityCommon.Instance.ImageQualityCommand;
                try
                {
                    command.UpLoadColorAdjustCoefficient(true, matrix.Item1, null, false);
                    command.SetFineGrayHitScreenSwitch(true, false, null, false);
                    for (int round = 0; (times <= 0 || round < times) && !Stop; round++)
                    {
                        for (int i = 0; i < ColorAss.Count && !Stop; i++)
                        {
                            ColorAss[i].ProIndex = i;
                            var rgb = Tone(ColorAss[i].Tone);
                            command.ForceToScreen(Tuple.Create(Gray(rgb[0]), Gray(rgb[1]), Gray(rgb[2])), null, false);
                            Thread.Sleep(1000);
                        }
                    }
                }
                finally
                {
                    command.SetFineGrayHitScreenSwitch(false, false, null, false);
                    DemonstrationEnable = IsChecked;
                }
            });
        }

        /// <summary>
        /// Shows R/G/B (sRGB codes 0-255) and reads the meter: x, y, luminance; null without a reading.
        /// </summary>
        private Tuple<double, double, double> Measure(int red, int green, int blue)
        {
            ImageQualityCommon.Instance.ImageQualityCommand.ForceToScreen(Tuple.Create(Gray(red), Gray(green), Gray(blue)), null, false);
            Thread.Sleep(ImageQualityConstConfigValue.Instance.LightGunThreadTime);
            return LightGunCommon.Instance.LightGunCommand.Read(out Tuple<double, double, double> xyLum) ? xyLum : null;
        }

        /// <summary>
        /// The card's gray for an sRGB code: its linear light at the card's gray depth (8 to 16 bits).
        /// </summary>
        private int Gray(int code)
        {
            int depth = _backUpData == null || _backUpData.Length <= 473 ? 8 : Math.Min(16, Math.Max(8, _backUpData[473] & 0x7F));
            return (int)Math.Round(Linear(code) * ((1 << depth) - 1));
        }

        private static int[] Tone(string tone)
        {
            int value = Convert.ToInt32(tone.TrimStart('#'), 16);
            return new[] { (value >> 16) & 0xFF, (value >> 8) & 0xFF, value & 0xFF };
        }

        private static double Linear(int code)
        {
            double v = code / 255.0;
            return v <= 0.04045 ? v / 12.92 : Math.Pow((v + 0.055) / 1.055, 2.4);
        }

        private static double[] Xyz(Tuple<double, double, double> xyLum, double whiteLum)
        {
            if (xyLum.Item2 <= 0 || whiteLum <= 0)
                return new double[3];
            double y = xyLum.Item3 / whiteLum;
            return new[] { xyLum.Item1 / xyLum.Item2 * y, y, (1 - xyLum.Item1 - xyLum.Item2) / xyLum.Item2 * y };
        }

        /// <summary>
        /// The gamut's RGB to XYZ matrix (columns: the primaries), its white (1,1,1) at Y = 1.
        /// </summary>
        private static double[,] RgbToXyz(ColorGamut gamut)
        {
            var points = new[] { gamut.RedPoint, gamut.GreenPoint, gamut.BluePoint };
            var p = new double[3, 3];
            for (int c = 0; c < 3; c++)
            {
                p[0, c] = points[c].X / points[c].Y;
                p[1, c] = 1;
                p[2, c] = (1 - points[c].X - points[c].Y) / points[c].Y;
            }
            var white = new[] { gamut.WhitePoint.X / gamut.WhitePoint.Y, 1, (1 - gamut.WhitePoint.X - gamut.WhitePoint.Y) / gamut.WhitePoint.Y };
            double det = p[0, 0] * (p[1, 1] * p[2, 2] - p[1, 2] * p[2, 1]) - p[0, 1] * (p[1, 0] * p[2, 2] - p[1, 2] * p[2, 0]) + p[0, 2] * (p[1, 0] * p[2, 1] - p[1, 1] * p[2, 0]);
            var scale = new double[3];
            for (int c = 0; c < 3; c++)
            {
                // Cramer's rule: column c replaced by the white.
                var m = (double[,])p.Clone();
                for (int r = 0; r < 3; r++)
                    m[r, c] = white[r];
                scale[c] = (m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1]) - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0]) + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0])) / det;
            }
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    p[r, c] *= scale[c];
            return p;
        }

        private static double DeltaE(double[] standard, double[] measured, double[,] rgbToXyz)
        {
            var white = Enumerable.Range(0, 3).Select(r => rgbToXyz[r, 0] + rgbToXyz[r, 1] + rgbToXyz[r, 2]).ToArray();
            var a = Lab(standard, white);
            var b = Lab(measured, white);
            return Math.Sqrt(Enumerable.Range(0, 3).Sum(i => (a[i] - b[i]) * (a[i] - b[i])));
        }

        private static double[] Lab(double[] xyz, double[] white)
        {
            Func<double, double> f = t => t > 216.0 / 24389 ? Math.Pow(t, 1.0 / 3) : (24389.0 / 27 * t + 16) / 116;
            double fx = f(xyz[0] / white[0]), fy = f(xyz[1] / white[1]), fz = f(xyz[2] / white[2]);
            return new[] { 116 * fy - 16, 500 * (fx - fy), 200 * (fy - fz) };
        }
    }
}
