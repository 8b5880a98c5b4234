using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.ImageQuality.CommonData;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ChipManager;
using Nova.DMLayer.Object.Model;
using Nova.DMLayer.Object.RegValue;
using Nova.PDLayer.Plugins.ChipCommon.Helper;

namespace ImageQualityEngine.Collection
{
    /// <summary>
    /// The collections' shared work: gamma tables, gamut coefficients, the gray tables they show
    /// and the measurement files they write.
    /// </summary>
    public class Helper
    {
        public static Helper Instance
        {
            get { return Singleton.NormalSingleton<Helper>.Instance; }
        }

        /// <summary>
        /// The card's 22-bit gamma table, each entry scaled by lumRatio.
        /// </summary>
        public uint[] Get22BitGammaTable(bool isLowEffective, uint maxGammaValue, int grayDepth, float gammaValue, int driverChipType, double lumRatio = 1.0)
        {
            var table = ScanBoardAccessor.Helper.Get22BitGammaTable(isLowEffective, maxGammaValue, grayDepth, gammaValue, driverChipType);
            return table?.Select(x => (uint)Math.Round(x * lumRatio)).ToArray();
        }

        /// <summary>
        /// The card's 16-bit gamma table (18bit+): the same calculation as the 22-bit one over
        /// 16 cells, not as a 22-bit (XBit) table.
        /// </summary>
        public uint[] Get16BitGammaTable(bool isLowEffective, uint maxGammaValue, int grayDepth, float gammaValue, int driverChipType)
        {
            var param = new GammaParameter()
            {
                Bit = SourceBitDepth.Unlimited,
                LowEffect = isLowEffective,
                MaxGammaValue = maxGammaValue,
                GrayScale = grayDepth,
                lumRatio = 1,
                CellScale = 16,
                LowGraySet = 0.0625,
                Gamma = gammaValue,
                ChipRegisterGroups = Enumerable.Range(0, 16).Select(i => new RegValueGroup()).ToArray(),
            };
            return ScanBoardAccessor.Opration.GammaOperate.GetGammaTable((ModuleChipType)driverChipType, param);
        }

        public byte[] GetColorGamutCoefficient(ColorGamut led, ColorGamut target, bool haveColorGamut, bool haveGray, bool haveMG, bool isCustom = false)
        {
            return ImageQualityHelper.GetColorGamutCoefficient(led, target, haveColorGamut, haveGray, haveMG, isCustom);
        }

        /// <summary>
        /// The gray levels a fine-gray collection shows for a gray depth: the file
        /// nGray_{depth}bit.txt of the gray-gamma folder, numbers separated by white space;
        /// null when there is none.
        /// </summary>
        public int[] GetGammaArrayFromFile(byte grayDepth, bool isLowEffective)
        {
            var values = ReadNumbers(Path.Combine(ApplicationConstants.GrayGammaFilePath, $"nGray_{grayDepth}bit.txt"));
            return values?.Select(x => (int)x).ToArray();
        }

        /// <summary>
        /// The white gray levels of a colour-temperature collection; null when the file is missing.
        /// </summary>
        public uint[] GetWhiteGrayFromFile(string path)
        {
            return ReadNumbers(path)?.Select(x => (uint)x).ToArray();
        }

        public void SaveMeasureValuesToFile(string path, List<MeasureInfo> measures)
        {
            WriteLines(path, measures.Select(x => $"{x.X} {x.Y} {x.Lum}"));
        }

        public void WriteMeasureValueToCSVFile(string path, List<MeasureInfo> measures)
        {
            WriteLines(path, new[] { "X,Y,Lum" }.Concat(measures.Select(x => $"{x.X},{x.Y},{x.Lum}")));
        }

        public void SaveResultValuesToFile<T>(string path, T[] values)
        {
            WriteLines(path, values.Select(x => x.ToString()));
        }

        private static long[] ReadNumbers(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            return File.ReadAllText(path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();
        }

        private static void WriteLines(string path, IEnumerable<string> lines)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
        }
    }
}
