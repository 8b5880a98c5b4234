// Stand-in for the colour meter (CA-410 "light gun"), a device outside the program: it measures
// the simulated screen, i.e. the receiver card behind SendScanBoardParameters.Instance.Accessor.
// It reads back from the card what the engine last wrote (self-test frame colour, the gray shown
// on R/G/B, global and RGB brightness, correction switch, colour-adjust switch and matrix,
// fine-gray coefficient switch and tables) and computes x, y and luminance from a
// fixed set of primaries, adding the three channels in XYZ; a gray level lights its LEDs a
// little below linear in the gray code (level to the power 1.1). A card that does not answer,
// or Connected false, gives no reading.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using ImageQuality;
using Nova.DMLayer.Common;
using Nova.SILayer.CommunicationProtocol;
using ProtocalLibComomon;
using ScanBoardAccessor;
using ThirdGenProtocolLib;

namespace CA410
{
    public class LightGunCommon
    {
        public static LightGunCommon Instance
        {
            get { return Singleton.NormalSingleton<LightGunCommon>.Instance; }
        }

        public ILingtGunable LightGunCommand { get; } = new SimulatedScreenMeter();

        /// <summary>
        /// Syncs the meter to the screen's frame rate; the simulated screen does not flicker, so
        /// only a meter that answers succeeds.
        /// </summary>
        public bool SwitchHz(float hz)
        {
            return LightGunCommand.IsConnected;
        }
    }

    public class SimulatedScreenMeter : ILingtGunable
    {
        /// <summary>
        /// x, y and full luminance (cd/m²) of the red, green and blue LEDs.
        /// </summary>
        public static readonly double[][] Primaries =
        {
            new[] { 0.690, 0.305, 180.0 },
            new[] { 0.170, 0.720, 560.0 },
            new[] { 0.135, 0.060, 60.0 },
        };

        /// <summary>
        /// The share of light left when correction is on.
        /// </summary>
        public const double CorrectionLoss = 0.9;

        /// <summary>
        /// Light out of a gray level: (level / top) to this power.
        /// </summary>
        public const double ScreenGamma = 1.1;

        public bool Connected { get; set; } = true;

        public bool IsConnected
        {
            get { return Connected; }
        }

        public bool Read(out Tuple<double, double, double> xyLum)
        {
            xyLum = null;
            var capability = ReadCard(ThirdGenerationAddressMappingScanBoard.ScannerCapabilityParamAddr, 512);
            if (!Connected || capability == null)
            {
                return false;
            }
            var levels = ColorAdjusted(capability, ChannelLevels(capability));
            double global = Brightness(capability, 1, 486);
            var correction = ReadCard(ImageQualityCommand.CorrectionSwitchAddr, 1);
            double loss = correction != null && (correction[0] & 0x03) != 0 ? CorrectionLoss : 1.0;
            double sumX = 0, sumY = 0, sumZ = 0;
            for (int c = 0; c < 3; c++)
            {
                double lum = Primaries[c][2] * levels[c] * global * Brightness(capability, 2 + c, 483 + c) * loss;
                double x = Primaries[c][0], y = Primaries[c][1];
                sumX += lum * x / y;
                sumY += lum;
                sumZ += lum * (1 - x - y) / y;
            }
            double total = sumX + sumY + sumZ;
            xyLum = total > 0 ? new Tuple<double, double, double>(sumX / total, sumY / total, sumY) : new Tuple<double, double, double>(0, 0, 0);
            return true;
        }

        /// <summary>
        /// How far each channel is lit (0..1): in self-test mode 11 without the fine-gray hit
        /// screen the colour frame at full level, otherwise the gray shown on each channel over
        /// the gray depth's range, to the power of the LEDs' gamma, times the gray's fine-gray
        /// coefficient while the coefficient switch is on.
        /// </summary>
        private static double[] ChannelLevels(byte[] capability)
        {
            var levels = new double[3];
            bool isHitScreen = (capability[Offset(ImageQualityCommand.HitScreenSwitchAddr)] & 1) != 0;
            if (!isHitScreen && capability[Offset(ImageQualityCommand.SelfTestModeAddr)] == 11)
            {
                int color = capability[Offset(ImageQualityCommand.ColorFrameAddr)];
                for (int c = 0; c < 3; c++)
                {
                    levels[c] = color == c + 1 || color == 4 ? 1 : 0;
                }
                return levels;
            }
            int offset = Offset(ImageQualityCommand.ScreenGrayAddr);
            int depth = capability[Offset(ImageQualityCommand.GrayDepthAddr)] & 0x7F;
            double max = (1 << Math.Max(8, Math.Min(depth, 22))) - 1;
            bool isCoefficientOn = capability[Offset(ImageQualityCommand.GrayCoefficientENAddr)] != 0;
            for (int c = 0; c < 3; c++)
            {
                int gray = BitConverter.ToUInt16(capability, offset + c * 2);
                levels[c] = Math.Pow(Math.Min(1, gray / max), ScreenGamma) * (isCoefficientOn ? Coefficient(c, Math.Min(depth, 16), gray) : 1);
            }
            return levels;
        }

        private static readonly ConcurrentDictionary<int, int[]> _grayLevels = new ConcurrentDictionary<int, int[]>();

        /// <summary>
        /// The gain (1.0 = 4096) the card's fine-gray table of a colour gives a gray: the entry of
        /// the level nearest the gray, the levels being the engine's gray list for the gray depth
        /// (nGray_&lt;depth&gt;bit.txt, one entry a level; at most 16 bits, the gray shown being a
        /// 16-bit code); 1 without a list or an entry.
        /// </summary>
        private static double Coefficient(int color, int depth, int gray)
        {
            var grays = _grayLevels.GetOrAdd(depth, d =>
            {
                string path = Path.Combine(ApplicationConstants.GrayGammaFilePath, $"nGray_{d}bit.txt");
                return File.Exists(path) ? File.ReadAllText(path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray() : new int[0];
            });
            int level = 0;
            for (int i = 1; i < grays.Length; i++)
            {
                if (Math.Abs(grays[i] - gray) < Math.Abs(grays[level] - gray))
                {
                    level = i;
                }
            }
            uint table = ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr + (uint)color * (ThirdGenerationAddressMappingScanBoard.GGrayScaleCoefAddr - ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr);
            var entry = grays.Length == 0 ? null : ReadCard(table + (uint)level * 2, 2);
            return entry == null ? 1 : BitConverter.ToUInt16(entry, 0) / 4096.0;
        }

        /// <summary>
        /// With the colour-adjust switch on (capability byte 304), the card drives each LED channel
        /// from the matrix (target RGB to LED RGB, 1.0 = 4096, row-major) applied to the linear
        /// levels.
        /// </summary>
        private static double[] ColorAdjusted(byte[] capability, double[] levels)
        {
            var block = ReadCard(ImageQualityCommand.ColorAdjustCoefficientAddr, 19);
            if (block == null || capability[Offset(ImageQualityCommand.ColorAdjustEnableAddr)] == 0)
            {
                return levels;
            }
            var adjusted = new double[3];
            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    adjusted[r] += BitConverter.ToInt16(block, 1 + (r * 3 + c) * 2) / 4096.0 * levels[c];
                }
                adjusted[r] = Math.Max(0, Math.Min(1, adjusted[r]));
            }
            return adjusted;
        }

        /// <summary>
        /// A 12-bit brightness (4095 full) stored as value &lt;&lt; 4, high and low bytes apart.
        /// </summary>
        private static double Brightness(byte[] capability, int high, int low)
        {
            return (((capability[high] << 8) | capability[low]) >> 4) / 4095.0;
        }

        /// <summary>
        /// Where a capability-block address lies in the block.
        /// </summary>
        private static int Offset(uint address)
        {
            return (int)(address - ThirdGenerationAddressMappingScanBoard.ScannerCapabilityParamAddr);
        }

        private static byte[] ReadCard(uint address, int length)
        {
            var accessor = SendScanBoardParameters.Instance.Accessor;
            var result = accessor?.ReadData(new PackageRequestV3 { ScanboardAddr = address, Length = length }, true);
            return result != null && result.State == PackageResult.Success && result.Data != null && result.Data.Length == length ? result.Data : null;
        }
    }
}
