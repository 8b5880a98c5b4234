namespace Commom.Helper
{
    /// <summary>
    /// Reads a receiver-card program's function list (FunctionBytes).
    /// </summary>
    public static class FunctionHelper
    {
        /// <summary>
        /// Takes the program's function list into ConstFunctionList. Of its bytes only the
        /// image-engine link byte has a meaning that the program knows: it sets the 20-, 22- and
        /// 24-bit link switches; the other switches stay as set.
        /// </summary>
        public static void ConvertToFunctionByByte(byte[] functionBytes)
        {
            int bits = LinkBits(functionBytes);
            Common.Params.ConstFunctionList.Instance.IsSupport20BitLink = (bits & 0x02) != 0;
            Common.Params.ConstFunctionList.Instance.IsSupport22BitLink = (bits & 0x04) != 0;
            Common.Params.ConstFunctionList.Instance.IsSupport24BitLink = (bits & 0x08) != 0;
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
            var bits = LinkBits(functionBytes);
            for (var link = 4; link >= 1; link--)
            {
                if ((bits & (1 << (link - 1))) != 0)
                {
                    return link;
                }
            }
            return 0;
        }

        /// <summary>
        /// The link support bits of a function list (none when the list is too short).
        /// </summary>
        private static int LinkBits(byte[] functionBytes)
        {
            return functionBytes != null && functionBytes.Length > ImageLinkFunctionByte ? functionBytes[ImageLinkFunctionByte] : 0;
        }

        /// <summary>
        /// The widest image-engine link of the bound program (the receiver card's program).
        /// </summary>
        public static int GetIntImageLink()
        {
            return GetImageLinkFromFunctionData(Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance?.Program?.IniInfo?.FunctionBytes);
        }

        /// <summary>
        /// Every link width the bound program supports, widest first: "22/18".
        /// </summary>
        public static string GetALLImageLinkBitStr()
        {
            int bits = LinkBits(Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance?.Program?.IniInfo?.FunctionBytes);
            var widths = new System.Collections.Generic.List<string>();
            for (var link = 4; link >= 1; link--)
            {
                if ((bits & (1 << (link - 1))) != 0)
                {
                    widths.Add(Nova.PDLayer.Plugins.ChipCommon.Helper.ImageQualityHelper.GetIntImageLinkBit((Common.ImageQuality.Enum.ImageLink)link).ToString());
                }
            }
            return string.Join("/", widths);
        }
    }
}
