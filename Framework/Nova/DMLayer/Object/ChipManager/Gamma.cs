using System;
using Nova.DMLayer.Object.RegValue;

namespace Nova.DMLayer.Object.ChipManager
{
    /// <summary>
    /// The depth of the video source a gamma table is built for.
    /// </summary>
    public enum SourceBitDepth
    {
        Unlimited,
        Bit8,
        Bit22,
    }

    /// <summary>
    /// What a gamma table is computed from.
    /// </summary>
    public class GammaParameter
    {
        public double Gamma { get; set; }

        public uint RefNumPerVs { get; set; }

        public int SubFields { get; set; }

        public SourceBitDepth Bit { get; set; }

        /// <summary>
        /// A 22-bit table: entries of GrayScale bits, sent as a low and a high half.
        /// </summary>
        public bool IsXBit { get; set; }

        public double lumRatio { get; set; }

        public int GrayScale { get; set; }

        public int CellScale { get; set; }

        public double LowGraySet { get; set; }

        public RegValueGroup[] ChipRegisterGroups { get; set; }

        public bool LowEffect { get; set; }

        public uint MaxGammaValue { get; set; }

        public int gamma_comp { get; set; }
    }

    /// <summary>
    /// The gamma settings that the last 22-bit send used, shared by the table builders.
    /// </summary>
    public static class NewGammaParam
    {
        public static int lowgray_set { get; set; }

        public static int gamma_comp { get; set; }

        public static int data_path_bit_depth { get; set; }

        public static bool is24bitGamma { get; set; }
    }

    public class GammaTableParam
    {
        public GammaParameter Parameter { get; set; }
    }

    public class GammaTableResult
    {
        public uint[] Gamma { get; set; }
    }

    public static class GammaConverter
    {
        /// <summary>
        /// The options choose table variants that no caller varies; the table is built from the
        /// parameter alone.
        /// </summary>
        public static GammaTableParam ConvertToGammaTableParam(GammaParameter parameter, params int[] options)
        {
            return new GammaTableParam { Parameter = parameter };
        }
    }

    /// <summary>
    /// Builds the 256-entry gamma table: entry i is top · lumRatio · (i / 255)^gamma, where top is
    /// the largest GrayScale-bit value for a 22-bit table and MaxGammaValue (at most 65535, 65535
    /// when unset) otherwise.
    /// </summary>
    public class Gamma
    {
        public const int TableLength = 256;

        public GammaTableResult GetNewGammaTable(GammaTableParam tableParam)
        {
            var param = tableParam.Parameter;
            double top;
            if (param.IsXBit && param.GrayScale > 0 && param.GrayScale < 32)
            {
                top = (1u << param.GrayScale) - 1;
            }
            else
            {
                top = param.MaxGammaValue == 0 || param.MaxGammaValue > 65535 ? 65535 : param.MaxGammaValue;
            }
            double lum = param.lumRatio > 0 ? Math.Min(param.lumRatio, 1) : 1;
            var table = new uint[TableLength];
            for (int i = 0; i < TableLength; i++)
            {
                table[i] = (uint)Math.Round(top * lum * Math.Pow(i / (double)(TableLength - 1), param.Gamma));
            }
            return new GammaTableResult { Gamma = table };
        }
    }
}
