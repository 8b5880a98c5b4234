namespace Nova.SampleFrameWork.Utilities.PrimitiveTypeOperation
{
    /// <summary>
    /// Bit fields of a byte.
    /// </summary>
    public static class ByteOperation
    {
        /// <summary>
        /// Bits high..low of the value, shifted down; e.g. 0xB4, 7, 4 gives 0xB.
        /// </summary>
        public static uint GetBitsValue(byte value, int high, int low)
        {
            return ((uint)value >> low) & ((1u << (high - low + 1)) - 1);
        }

        /// <summary>
        /// The value with bits high..low replaced by bits (cut to the field's width).
        /// </summary>
        public static byte SetBitsValue(byte value, byte high, byte low, byte bits)
        {
            var mask = (uint)((1 << (high - low + 1)) - 1) << low;
            return (byte)((value & ~mask) | (((uint)bits << low) & mask));
        }
    }
}
