using System.Text;

namespace Nova.SampleFrameWork.Utilities.Win
{
    public static class TextHelper
    {
        // First GB2312 code of each pinyin initial among the level-1 Chinese characters (which are
        // sorted by pinyin); the last entry ends the range.
        private static readonly int[] InitialStarts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        private const string Initials = "ABCDEFGHJKLMNOPQRSTWXYZ";

        /// <summary>
        /// The initials of a name: letters and digits as they are (letters in upper case), the
        /// pinyin initial of each common Chinese character, and '?' for anything else.
        /// </summary>
        public static string ConvertChineseNameToInitials(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            var gb2312 = Encoding.GetEncoding("GB2312");
            var initials = new StringBuilder();
            foreach (var c in name)
            {
                if (c < 128)
                {
                    initials.Append(char.IsLetterOrDigit(c) ? char.ToUpperInvariant(c) : '?');
                    continue;
                }
                var bytes = gb2312.GetBytes(c.ToString());
                var code = bytes.Length == 2 ? (bytes[0] << 8) | bytes[1] : 0;
                var initial = '?';
                for (var i = 0; i < Initials.Length; i++)
                {
                    if (code >= InitialStarts[i] && code < InitialStarts[i + 1])
                    {
                        initial = Initials[i];
                        break;
                    }
                }
                initials.Append(initial);
            }
            return initials.ToString();
        }
    }
}
