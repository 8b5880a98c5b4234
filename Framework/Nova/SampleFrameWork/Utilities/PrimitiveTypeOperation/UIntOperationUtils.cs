namespace Nova.SampleFrameWork.Utilities.PrimitiveTypeOperation
{
    /// <summary>
    /// Bit fields of a 32-bit value.
    /// </summary>
    public static class UIntOperationUtils
    {
        /// <summary>
        /// The value with bits high..low replaced by bits (cut to the field's width); e.g. 0x04,
        /// 7, 7, 1 gives 0x84.
        /// </summary>
        public static uint SetBitsValue(uint value, int high, int low, uint bits)
        {
            int width = high - low + 1;
            uint mask = (width >= 32 ? uint.MaxValue : (1u << width) - 1) << low;
            return (value & ~mask) | ((bits << low) & mask);
        }
    }
}
