/*
 * Converts color-management values between program objects and byte layouts: nine signed
 * coefficients into an 18-byte block, a four-decimal fraction into two base-100 digit bytes and
 * back, and a gamut item list keyed by LED type into a ColorGamut.
 */
using System;
using Nova.DMLayer.Object;
using LedType = Nova.DMLayer.Object.LedType;
using Nova.SampleFrameWork.Common;
using System.Linq;

namespace Common.ImageQuality.CommonData
{
    public class ColorManagerDataConvert
    {
        /// <summary>
        /// 把系数转为补码
        /// </summary>
        /// <param name="OriginalCode"></param>
        /// <returns></returns>
        public static byte[] ConvertComplementCode(int[] OriginalCode)
        {
            // Any length other than nine returns 18 zero bytes rather than failing, while a null
            // array throws on Length.
            var tempArr = new byte[18];
            if (OriginalCode.Length != 9) return tempArr;
            byte[] bytes ;
            for (var i = 0; i < OriginalCode.Length; i++)
            {
                bytes = ConvertCoef(OriginalCode[i]);
                // On a little-endian machine, low bytes fill indexes 0 to 8 and high bytes fill 9
                // to 17; for example, -2 becomes FE at i and FF at i+9.
                tempArr[i] = bytes[0];
                tempArr[i + 9] = bytes[1];
            }
            return tempArr;
        }


        /// <summary>
        /// ICC系数转为补码由上面函数调用
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private static byte[] ConvertCoef(int code)
        {
            // The cast keeps only the low 16 bits of each coefficient.
            var shortCode = (short) code;
            return BitConverter.GetBytes(shortCode);
        }


        /// <summary>
        /// Double换算Byte数组（以小端排序返回）
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static byte[] CovertDoubleToBtye(double d)
        {
            var array = new byte[2];
            // Scales to four decimals and splits into base-100 digits: 0.3127 gives 3127, so high
            // is 31 and low is 27, stored as [27, 31].
            int dinttem = (int)Math.Round(d * 10000, 0);
            // The byte cast keeps only the low eight bits, so values from 2.56 upward no longer
            // round-trip.
            var highByte = (byte)(dinttem / 100);
            var lowByte = (byte)(dinttem % 100);
            array[0] = lowByte;
            array[1] = highByte;
            return array;
        }

        /// <summary>
        /// 把高位下位数读为double的格式
        /// </summary>
        /// <param name="highData"></param>
        /// <param name="lowData"></param>
        /// <returns></returns>
        public static double CovertToDouble(byte highData, byte lowData)
        {
            // This reverses CovertDoubleToBtye: 31 and 27 give 0.3127.
            var lineIntervalUint = highData * 100 + lowData;
            return Math.Round(lineIntervalUint/10000.0, 4);
        }

        /// <summary>
        /// 把高位下位数读为string的格式
        /// </summary>
        /// <param name="highData"></param>
        /// <param name="lowData"></param>
        /// <returns></returns>
        public static string CovertToDoubleStr(byte highData, byte lowData)
        {
            // Appends a percent sign to the decoded number without rescaling, so 0.3127 shows as
            // 0.3127%.
            return CovertToDouble(highData, lowData) + "%";
        }



        /// <summary>
        /// 把接收卡格式色域信息转换为原V3格式
        /// </summary>
        /// <param name="colorGamutExtend"></param>
        /// <returns></returns>
        public static ColorGamut ConvertGamutExtendToColorGamut(ColorGamutExtend colorGamutExtend)
        {
            if (colorGamutExtend == null)
            {
                return null;

            }
            var colorGamut = new ColorGamut();
            // A null or empty item list gives null, not an empty gamut.
            if (colorGamutExtend.ColorItemList == null || !((colorGamutExtend.ColorItemList.Count) > 0))
            {
                return null;
            }
            foreach (var i in colorGamutExtend.ColorItemList)
            {

                if (i.ColLedType == LedType.ColLedType_R)
                {
                    colorGamut.RedPoint = new OneColorPoint() { X = i.LedCx, Y = i.LedCy, Lum = i.LedLum };
                }
                else if (i.ColLedType == LedType.ColLedType_G)
                {
                    colorGamut.GreenPoint = new OneColorPoint() { X = i.LedCx, Y = i.LedCy, Lum = i.LedLum };
                }
                else if (i.ColLedType == LedType.ColLedType_B)
                {
                    colorGamut.BluePoint = new OneColorPoint() { X = i.LedCx, Y = i.LedCy, Lum = i.LedLum };
                }
                else
                {
                    // Any type other than R, G or B is treated as white; if a type repeats, the
                    // last entry wins, and absent colors leave their point unset.
                    colorGamut.WhitePoint = new OneColorPoint() { X = i.LedCx, Y = i.LedCy, Lum = i.LedLum };
                }
            }
            colorGamut.Name = colorGamutExtend.ColorGamutName;
            return colorGamut;

        }






    }
}
