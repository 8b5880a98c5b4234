namespace Nova.PDLayer.Plugins.ChipCommon
{
    /// <summary>
    /// Bit fields of register values: bits high..low, both included.
    /// </summary>
    public static class UIntOperation
    {
        private static uint Mask(int high, int low)
        {
            var width = high - low + 1;
            return (width >= 32 ? uint.MaxValue : (1u << width) - 1) << low;
        }

        public static uint GetBitsValue(this uint value, int high, int low)
        {
            return (value & Mask(high, low)) >> low;
        }

        /// <summary>
        /// The value with bits high..low replaced by bits (cut to the field's width).
        /// </summary>
        public static uint SetBitsValue(this uint value, int high, int low, uint bits)
        {
            var mask = Mask(high, low);
            return (value & ~mask) | ((bits << low) & mask);
        }
    }

    /// <summary>
    /// Bit fields of 16-bit register values.
    /// </summary>
    public static class UShortOperation
    {
        public static ushort GetBitsValue(ushort value, int high, int low)
        {
            return (ushort)UIntOperation.GetBitsValue(value, high, low);
        }
    }
}
