namespace Commom.Helper
{
    /// <summary>
    /// Reads a receiver-card program's function list (FunctionBytes).
    /// </summary>
    public static class FunctionHelper
    {
        /// <summary>
        /// Takes the program's function list into ConstFunctionList. Of its bytes only the
        /// image-engine link byte has a meaning that the program knows, and ConstFunctionList holds
        /// no link switch, so the switches stay as set.
        /// </summary>
        public static void ConvertToFunctionByByte(byte[] functionBytes)
        {
        }

        /// <summary>
        /// Whether the program drives scan-CBB chips. No byte of the function list is known to
        /// say so, so the answer is no.
        /// </summary>
        public static bool GetIsSupportScanCbbFunctionByByte(byte[] functionBytes)
        {
            return false;
        }

        /// <summary>
        /// The byte of the function list that holds the image-engine link support bits: bit 0
        /// 18-bit, bit 1 20-bit, bit 2 22-bit, bit 3 24-bit.
        /// </summary>
        public const int ImageLinkFunctionByte = 8;

        /// <summary>
        /// The widest image-engine link the program supports, as a link code (ImageLink: 0 none,
        /// 1 18-bit, 2 20-bit, 3 22-bit, 4 24-bit).
        /// </summary>
        public static int GetImageLinkFromFunctionData(byte[] functionBytes)
        {
            if (functionBytes == null || functionBytes.Length <= ImageLinkFunctionByte)
            {
                return 0;
            }
            var bits = functionBytes[ImageLinkFunctionByte];
            for (var link = 4; link >= 1; link--)
            {
                if ((bits & (1 << (link - 1))) != 0)
                {
                    return link;
                }
            }
            return 0;
        }
    }
}
