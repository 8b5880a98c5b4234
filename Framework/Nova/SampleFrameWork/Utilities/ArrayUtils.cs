namespace Nova.SampleFrameWork.Utilities
{
    public static class ArrayUtils
    {
        /// <summary>
        /// The bytes of first followed by those of second; a null array counts as empty.
        /// </summary>
        public static byte[] Append(byte[] first, byte[] second)
        {
            first = first ?? new byte[0];
            second = second ?? new byte[0];
            var result = new byte[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }
    }
}
