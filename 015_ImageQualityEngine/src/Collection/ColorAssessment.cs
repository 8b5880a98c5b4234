using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRARARIO.ControllerMode.Equipment;
using CA410;
using Common.ImageQuality.CommonData;
using Common.Log;
using ImageQuality;
using ImageQualityEngine.MVVM;
using Nova.DMLayer.Object.Model;

namespace ImageQualityEngine.Collection
{
    /// <summary>
    /// 色彩评估 on the screen: each reference tone (sRGB) is shown as linear R/G/B grays through
    /// the hit screen, measured with the colour adjustment off (before) and with the chosen
    /// gamut's matrix (after), and compared (CIE76 ΔE in L*a*b*, white: the target gamut's white,
    /// luminance: the white measured in the same state) with the tone in the target gamut.
    /// </summary>
    public class ColorAssessment
    {
        private readonly ImageQualityCommand _command = ImageQualityCommon.Instance.ImageQualityCommand;
        private short[] _matrix;
        private int _grayDepth = 8;

        /// <summary>
        /// Reads the card's gray depth, computes the matrix from the measured LED gamut to the
        /// target, turns it on and shows the hit screen; false (nothing sent) without a card or a
        /// matrix.
        /// </summary>
        public bool Begin(ColorGamut led, ColorGamut target)
        {
            var equipment = SelectedEquipmentManager.Instance.SelectedEquipmentList.FirstOrDefault();
            var matrix = led == null || target == null ? null : ColorManagerCoefConvert.GetICCMatrixCoef(new LEDColorGamutInfo() { LEDColorGamnut = led, TargetColorGamnut = target });
            var capability = equipment == null ? null : _command.ReadScanBoardCapabilityParamData(equipment);
            if (matrix == null || matrix.Item1 == null || capability == null || !capability.Item1)
            {
                LogHelper.WriteLog(new MsgInfo() { Content = "色彩评估: 无色域转换矩阵或读取接收卡失败", ErrLevel = ErrLevel.Error });
                return false;
            }
            _matrix = matrix.Item1;
            _grayDepth = Math.Min(16, Math.Max(8, capability.Item2[473] & 0x7F));
            _command.UpLoadColorAdjustCoefficient(true, _matrix, null, false);
            _command.SetFineGrayHitScreenSwitch(true, false, null, false);
            return true;
        }

        /// <summary>
        /// The screen back to its picture, with the chosen gamut's matrix on.
        /// </summary>
        public void End()
        {
            _command.SetFineGrayHitScreenSwitch(false, false, null, false);
            if (_matrix != null)
                _command.UpLoadColorAdjustCoefficient(true, _matrix, null, false);
        }

        /// <summary>
        /// Measures every row's tone before and after; false when it could not start or the meter
        /// gave no reading. Stops between tones when asked.
        /// </summary>
        public bool Run(IList<ColorAssessMode> rows, ColorGamut led, ColorGamut target, Func<bool> isStopped)
        {
            if (!Begin(led, target))
                return false;
            try
            {
                var rgbToXyz = RgbToXyz(target);
                foreach (bool isAfter in new[] { false, true })
                {
                    _command.UpLoadColorAdjustCoefficient(isAfter, isAfter ? _matrix : new short[9], null, false);
                    var white = Measure("#FFFFFF");
                    if (white == null)
                        return false;
                    for (int i = 0; i < rows.Count && !isStopped(); i++)
                    {
                        var row = rows[i];
                        row.ProIndex = i;
                        var measured = Measure(row.Tone);
                        if (measured == null)
                            return false;
                        var linear = Tone(row.Tone).Select(Linear).ToArray();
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
                        row.Percent = (isAfter ? 50 : 0) + (i + 1) * 50 / rows.Count;
                    }
                }
                return true;
            }
            finally
            {
                End();
            }
        }

        /// <summary>
        /// Shows a tone ("#RRGGBB") as the card's grays: its linear light at the card's gray depth.
        /// </summary>
        public void Show(string tone)
        {
            int top = (1 << _grayDepth) - 1;
            var grays = Tone(tone).Select(code => (int)Math.Round(Linear(code) * top)).ToArray();
            _command.ForceToScreen(Tuple.Create(grays[0], grays[1], grays[2]), null, false);
        }

        /// <summary>
        /// Shows a tone and reads the meter: x, y, luminance; null without a reading.
        /// </summary>
        private Tuple<double, double, double> Measure(string tone)
        {
            Show(tone);
            Thread.Sleep(ImageQualityConstConfigValue.Instance.LightGunThreadTime);
            return LightGunCommon.Instance.LightGunCommand.Read(out Tuple<double, double, double> xyLum) ? xyLum : null;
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
            var scale = FineGrayCoefManger.ChannelLuminances(points.Select(p => new MeasureInfo() { X = p.X, Y = p.Y }).ToArray(), gamut.WhitePoint.X, gamut.WhitePoint.Y, 1);
            var m = new double[3, 3];
            for (int c = 0; c < 3; c++)
            {
                m[0, c] = points[c].X / points[c].Y * scale[c];
                m[1, c] = scale[c];
                m[2, c] = (1 - points[c].X - points[c].Y) / points[c].Y * scale[c];
            }
            return m;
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
