namespace Nova.SampleFrameWork.Utilities.Converter
{
    public static class ConvertsUtils
    {
        /// <summary>
        /// The colour arrangement of a virtual pixel as one byte: the colour index (0 R, 1 G, 2 B,
        /// 3 V) of each of its first four lamps, two bits each, the first lamp in the low bits.
        /// </summary>
        public static byte ConvertRGBV(int virtualMode, int indexVirtualColor, byte[] virtualModeRGB)
        {
            int value = 0;
            for (int i = 0; i < virtualModeRGB.Length && i < 4; i++)
            {
                value |= (virtualModeRGB[i] & 0x3) << (2 * i);
            }
            return (byte)value;
        }
    }
}
