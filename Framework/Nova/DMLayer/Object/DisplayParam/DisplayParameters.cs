using System;

namespace Nova.DMLayer.Object.DisplayParam
{
    /// <summary>
    /// What the receiver card shows with: brightness, gamma and the colour gains.
    /// </summary>
    [Serializable]
    public class DisplayParameters
    {
        /// <summary>
        /// Brightness in percent.
        /// </summary>
        public float BrightPercent { get; set; } = 100;

        public double GammaLumRatio { get; set; } = 1;

        public RGBGamma Gamma { get; set; } = new RGBGamma();

        public RGBBrightness RGBBrightness { get; set; } = new RGBBrightness();
    }

    [Serializable]
    public class RGBGamma
    {
        /// <summary>
        /// The tables were given by the user, not computed from a gamma value.
        /// </summary>
        public bool IsCustomGamma { get; set; }

        public GammaInfo RGammaInfo { get; set; }

        public GammaInfo GGammaInfo { get; set; }

        public GammaInfo BGammaInfo { get; set; }
    }

    [Serializable]
    public class RGBBrightness
    {
        /// <summary>
        /// Red brightness in percent.
        /// </summary>
        public int RBrightpercent { get; set; } = 100;
    }

    /// <summary>
    /// A gamma value and its table.
    /// </summary>
    [Serializable]
    public class GammaInfo
    {
        public float Value { get; set; }

        public uint[] GammaTable { get; set; }

        /// <summary>
        /// The table with byteCount bytes an entry, low byte first.
        /// </summary>
        public byte[] TwoToByte(int byteCount)
        {
            var data = new byte[GammaTable.Length * byteCount];
            for (int i = 0; i < GammaTable.Length; i++)
            {
                for (int j = 0; j < byteCount; j++)
                {
                    data[i * byteCount + j] = (byte)(GammaTable[i] >> (8 * j));
                }
            }
            return data;
        }
    }
}
