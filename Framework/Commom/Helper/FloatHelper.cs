using System;
using System.Globalization;

namespace Commom.Helper
{
    public static class FloatHelper
    {
        /// <summary>
        /// The hundredths of the value, which the card keeps in the byte after the whole part.
        /// </summary>
        public static byte DecimalToByte(float value)
        {
            return (byte)Math.Round((value - Math.Truncate(value)) * 100);
        }

        /// <summary>
        /// The number text with its decimal point written as the current culture writes it, so
        /// that double.Parse reads it whatever the culture.
        /// </summary>
        public static string ChangePointDotation(string text)
        {
            if (text == null)
            {
                return null;
            }
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return text.Trim().Replace(".", separator).Replace(",", separator);
        }
    }
}
