using System;
using System.Text;
using Nova.DMLayer.Object.ScanBoard;

namespace Nova.DMLayer.Object.Helper
{
    /// <summary>
    /// The file id of a cabinet file: a GUID kept in the card as CabinetConfigGuid.
    /// </summary>
    public static class FileIdHelper
    {
        /// <summary>
        /// Gives the card a new file id when asked to, or when it has none.
        /// </summary>
        public static void SetCabinetFileId(ref ReceiverCard card, bool isNew = false)
        {
            if (card != null && (isNew || card.CabinetConfigGuid == null || card.CabinetConfigGuid.Length == 0))
            {
                card.CabinetConfigGuid = GenerateFileIDBytes();
            }
        }

        public static byte[] GenerateFileIDBytes()
        {
            return Guid.NewGuid().ToByteArray();
        }

        /// <summary>
        /// The bytes as upper-case hex without separators; "" for none.
        /// </summary>
        public static string ToHexStrFromByte(this byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            var text = new StringBuilder(data.Length * 2);
            foreach (var b in data)
            {
                text.Append(b.ToString("X2"));
            }
            return text.ToString();
        }
    }
}
