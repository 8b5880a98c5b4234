using ChipCommon.Model;

namespace ChipCommon.Helper
{
    /// <summary>
    /// Turns what is read from a receiver card into the model.
    /// </summary>
    public static class ReadScanBoardParamHelper
    {
        // Beyond the gray-coefficient tables, the image-engine and auto-frequency areas of a card
        // are laid out by the chip plug-ins and the engine; their layout is not known here, so the
        // helpers below read nothing more from them.
        public static void RCFGXCommonParamsToReceiverCard(Nova.DMLayer.Object.Cabinet.CabinetConvertHelper.RecviverCardReadParam p, Nova.DMLayer.Object.ScanBoard.ReceiverCard card)
        {
        }

        public static void HandleImageLinkData(Nova.DMLayer.Object.Cabinet.CabinetConvertHelper.RecviverCardReadParam p, ref Common.ImageQuality.Enum.ImageLink link)
        {
        }

        /// <summary>
        /// The coefficient set of one frequency as the card holds it: its gray coefficient tables,
        /// magnitudes and colour-management block; null when the card holds no gray coefficients.
        /// </summary>
        public static Nova.DMLayer.Object.PreciseGrayscaleCoef ConvertImageEngineData(AddFrequencyModel fre, byte[] r, byte[] g, byte[] b, byte[] magnitude, byte[] colorGamut, int imageLink = 0)
        {
            if (r == null || g == null || b == null)
            {
                return null;
            }
            return new Nova.DMLayer.Object.PreciseGrayscaleCoef
            {
                FrequencyType = fre.FrequencyType,
                FixedValue = fre.FixedValue,
                RangeValueMin = fre.RangeValueMin,
                RangeValueMax = fre.RangeValueMax,
                RGrayCoefData = r,
                GGrayCoefData = g,
                BGrayCoefData = b,
                Magnitude = magnitude,
                ColorManageData = colorGamut,
                ImageLink = imageLink,
                IsHavePreciseGray = true,
                IsHaveColorGamut = colorGamut?.Length > 0 && colorGamut[0] == ColorManageValidTag,
            };
        }

        /// <summary>
        /// The first byte of a valid colour-management block.
        /// </summary>
        private const byte ColorManageValidTag = 0x05;

        public static bool VerifyHead(byte[] head, Common.Public.Enums.FreVerionEnum? v)
        {
            return false;
        }

        public static void HandleImageDataV2_1(Nova.DMLayer.Object.Cabinet.CabinetConvertHelper.RecviverCardReadParam p, int fre, ref byte[] r, ref byte[] g, ref byte[] b, ref int imageLink)
        {
        }

        /// <summary>
        /// The mark of a 2.1 frame-rate block head (byte 3; ours: the tree gives no head layout
        /// beyond the period in bytes 0-2).
        /// </summary>
        public const byte AutoFre2_1Mark = 0x21;

        /// <summary>
        /// Whether the 8 bytes head a 2.1 frame-rate block (as the capability writes it,
        /// CbbHeadToArray): a period and the 2.1 mark.
        /// </summary>
        public static bool VertifyAutoFre2_1Head(byte[] head)
        {
            return head != null && head.Length >= 8 && (head[0] | head[1] | head[2]) != 0 && head[3] == AutoFre2_1Mark;
        }

        public static bool VertifyAutoFre2Head(byte[] head)
        {
            return false;
        }

        public static Common.ImageQuality.Enum.ImageLink GetImageLinkFromCoefData(byte[] magnitude, byte[] coeffcientOfCompress)
        {
            return 0;
        }

        public static System.Tuple<byte[], byte[], byte[], byte[], byte[], byte[], byte[]> ParseFre3OneFrequencyData(byte[] data)
        {
            return null;
        }

        public static bool VertifyAutoFre3Head(byte[] head, out AddFrequencyModel fre)
        {
            fre = null;
            return false;
        }

        public static void MergeGrayData(Common.ImageQuality.Enum.ImageLink link, byte[] r, byte[] g, byte[] b, ref byte[] rOut, ref byte[] gOut, ref byte[] bOut)
        {
        }

        public static void ConvertImageEngineInfoToReceiverCard(Nova.DMLayer.Object.Cabinet.CabinetConvertHelper.RecviverCardReadParam p, Nova.DMLayer.Object.ScanBoard.ReceiverCard card)
        {
        }

        public static void ConvertModelCommonParamsToReceiverCard(Nova.DMLayer.Object.Cabinet.CabinetConvertHelper.RecviverCardReadParam p, Nova.DMLayer.Object.ScanBoard.ReceiverCard card)
        {
        }

        /// <summary>
        /// Reads one register from its bytes: R, G, B and V, 16 bits each, low byte first; a
        /// 6-byte block leaves V as it is.
        /// </summary>
        public static void BytesToRegister(byte[] data, Register register)
        {
            if (data == null || register == null || data.Length < 6)
            {
                return;
            }
            register.R = (uint)(data[0] | (data[1] << 8));
            register.G = (uint)(data[2] | (data[3] << 8));
            register.B = (uint)(data[4] | (data[5] << 8));
            if (data.Length >= 8)
            {
                register.V = (uint)(data[6] | (data[7] << 8));
            }
        }
    }
}
