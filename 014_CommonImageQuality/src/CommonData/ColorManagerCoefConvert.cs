/*
 * Wraps native ColorManagerDLL routines that compute gamut conversion coefficients, gamut
 * coverage, color temperature and chromaticity conversions, and the white point mixed from red,
 * green and blue. Each public method copies gamut points from the Nova gamut objects into native
 * parameter structs, pins one-element arrays or locals so the native code can write results
 * through pointers, and packs the results into a tuple or a point. GetRGBLumFromColorTempture
 * calls RGBCxCyToWhiteCxCy first to get the white luminance it passes on, and GetICCMatrixCoef
 * uses IsNullLEDColorGamutInfo as its guard.
 */
using System;
using Nova.DMLayer.Object;

namespace Common.ImageQuality.CommonData
{
    public class ColorManagerCoefConvert
    {

        /// <summary>
        /// 计算ICC系数
        /// </summary>
        /// <param name="lEDColorGamutInfo"></param>
        /// <returns></returns>
        public static unsafe Tuple<short[], double> GetICCMatrixCoef(LEDColorGamutInfo lEDColorGamutInfo)
        {

            // Any missing gamut or color point yields null instead of a partial result, so callers
            // must check for null.
            if (IsNullLEDColorGamutInfo (lEDColorGamutInfo) )
            {
                return null;
            }
            var led_rgb = new ColorGamutPARM()
            {
                Red_x = lEDColorGamutInfo.LEDColorGamnut.RedPoint.X,
                Red_y = lEDColorGamutInfo.LEDColorGamnut.RedPoint.Y,
                Green_x = lEDColorGamutInfo.LEDColorGamnut.GreenPoint.X,
                Green_y = lEDColorGamutInfo.LEDColorGamnut.GreenPoint.Y,
                Blue_x = lEDColorGamutInfo.LEDColorGamnut.BluePoint.X,
                Blue_y = lEDColorGamutInfo.LEDColorGamnut.BluePoint.Y
            };

            var sRgb_rgb = new ColorGamutPARM()
            {
                Red_x = lEDColorGamutInfo.TargetColorGamnut.RedPoint.X,
                Red_y = lEDColorGamutInfo.TargetColorGamnut.RedPoint.Y,
                Green_x = lEDColorGamutInfo.TargetColorGamnut.GreenPoint.X,
                Green_y = lEDColorGamutInfo.TargetColorGamnut.GreenPoint.Y,
                Blue_x = lEDColorGamutInfo.TargetColorGamnut.BluePoint.X,
                Blue_y = lEDColorGamutInfo.TargetColorGamnut.BluePoint.Y
            };

            var ledWhiteLum = new OnePointLxy()
            {
                x= lEDColorGamutInfo.LEDColorGamnut.WhitePoint.X,
                y= lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Y,
                L= lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Lum
            };

            // Only x and y come from the target white point; the luminance is taken from the LED
            // white point, so both white inputs carry the same luminance.
            var sRgbWhiteLum = new OnePointLxy()
            {
                x = lEDColorGamutInfo.TargetColorGamnut.WhitePoint.X,
                y = lEDColorGamutInfo.TargetColorGamnut.WhitePoint.Y,
                L = lEDColorGamutInfo.LEDColorGamnut.WhitePoint.Lum

            };

            // The native routine writes nine short coefficients through one pointer; a 1 by 9
            // array is contiguous, so pinning its first element covers all nine.
            short[,] arr = new short[1, 9];
            double computeRGBCxCyToWhiteLum;

            fixed (short* ptr = &arr[0, 0])
            {
                ColorManagerDLL.ICCMatrixCoef(ptr, &computeRGBCxCyToWhiteLum, sRgb_rgb, led_rgb,sRgbWhiteLum,ledWhiteLum);             
            }

            // Flattens the coefficients into a one-dimensional array in the same order for the
            // returned tuple.
            short[] sArr = new short[9];
            for (var i=0;i< 9;i++)
            {
                sArr[i] = arr[0, i];
            }

            // Item1 holds the nine coefficients, and Item2 holds the double the native call wrote.
            return new Tuple<short[], double>(sArr, computeRGBCxCyToWhiteLum);
        }


        /// <summary>
        /// 计算色域覆盖率
        /// </summary>
        /// <param name="lEDColorGamutInfo"></param>
        /// <returns></returns>
        public static unsafe Tuple<double, double> GetICCgamutCoverge(LEDColorGamutInfo lEDColorGamutInfo)
        {
            // The argument, both gamuts and their red, green and blue points must be non-null,
            // because CreateColorGamutParm dereferences them directly.
            double gamutCoverge;
            double gamutconvert;
            var led_rgb = CreateColorGamutParm(lEDColorGamutInfo.LEDColorGamnut);
            var sRgb_rgb = CreateColorGamutParm(lEDColorGamutInfo.TargetColorGamnut);
            ColorManagerDLL.ICCGamutCoverge(&gamutCoverge, &gamutconvert,led_rgb, sRgb_rgb);
            // Item1 is the value written to gamutCoverge and Item2 the one written to
            // gamutconvert, in the order the native call takes their addresses.
            return new Tuple<double, double>(gamutCoverge, gamutconvert);
        }

        /// <summary>
        /// 创建一个GamutParm
        /// </summary>
        /// <param name="gamut"></param>
        /// <returns></returns>
        private static ColorGamutPARM CreateColorGamutParm(ColorGamut gamut)
        {
            // Copies only the x and y of the three primaries; the white point and the luminances
            // are not part of this struct.
            return new ColorGamutPARM()
            {
                Red_x = gamut.RedPoint.X,
                Red_y = gamut.RedPoint.Y,
                Green_x = gamut.GreenPoint.X,
                Green_y = gamut.GreenPoint.Y,
                Blue_x = gamut.BluePoint.X,
                Blue_y = gamut.BluePoint.Y
            };
        }
        /// <summary>
        /// 获取x,y坐标,供计算色温记录Lum值用
        /// </summary>
        /// <param name="colorTempture"></param>
        /// <returns></returns>
        public static unsafe Tuple<double, double, double> GetXYFromTemperature(double colorTempture)
        {
            // One-element arrays give fixed a pinned address for the native routine to write each
            // coordinate into.
            double[] x = new double[1];
            double[] y = new double[1];
            double ret = 0;

            fixed (double* ptrX = &x[0], ptrY = &y[0])
            {
                ret = ColorManagerDLL.GetXYFromTemperature(colorTempture, ptrX, ptrY);
            }
            // Item1 is the native return value, and Item2 and Item3 are the x and y it wrote.
            return new Tuple<double, double, double>(ret, x[0], y[0]);

        }

        /// <summary>
        /// 根据Cx，Cy获取colorTempture
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static unsafe Tuple<double, double> GetTemperatureFromXY(double x, double y)
        {
            double[] temperature = new double[1];

            double value;

            fixed (double* ptr = &temperature[0])
            {
                value = ColorManagerDLL.GetColorTemperatureFromXY(x, y, ptr);
            }

            // Item1 is the native return value, and Item2 is the temperature written through the
            // pointer.
            return new Tuple<double, double>(value, temperature[0]);
        }

        /// <summary>
        /// 根据色域信息、色温信息、计算透出的RGB亮度值
        /// </summary>
        /// <param name="colorTempture"></param>
        /// <param name="colorGamut"></param>
        /// <returns></returns>
        public static unsafe Tuple<double, double, double, double> GetRGBLumFromColorTempture(double colorTempture,
            ColorGamut colorGamut)
        {
            // The white point is required here too, though only the red, green and blue points are
            // read below.
            if (colorGamut == null || colorGamut.RedPoint == null || colorGamut.GreenPoint == null ||
                colorGamut.BluePoint == null || colorGamut.WhitePoint == null)
            {
                return null;
            }

            double ret = 0;
            var red_Lum = new double[1];
            var green_Lum = new double[1];
            var blue_Lum = new double[1];
            // The luminance passed to the native call is the white luminance mixed from the three
            // primaries, not colorGamut.WhitePoint.Lum.
            var rgbWhitepoint = RGBCxCyToWhiteCxCy(colorGamut);
            if(rgbWhitepoint==null)return null;
            fixed (double* ptrRed = &red_Lum[0], ptrGreen = &green_Lum[0], ptrBlue = &blue_Lum[0])
            {
                ret = ColorManagerDLL.GetRGBLumFromTemperature(colorTempture,
                    colorGamut.RedPoint.X, colorGamut.RedPoint.Y,
                    colorGamut.GreenPoint.X, colorGamut.GreenPoint.Y,
                    colorGamut.BluePoint.X, colorGamut.BluePoint.Y,
                    rgbWhitepoint.Lum,
                    ptrRed, ptrGreen, ptrBlue);
            }

            // Item1 is the native return value; Item2 to Item4 are the red, green and blue
            // luminances it wrote.
            return new Tuple<double, double, double, double>(ret, red_Lum[0], green_Lum[0], blue_Lum[0]);
        }

        /// <summary>
        /// 根据透出的RGB亮度值计算出白点
        /// </summary>
        /// <param name="colorGamut"></param>
        /// <returns></returns>
        public static unsafe OneColorPoint RGBCxCyToWhiteCxCy(ColorGamut colorGamut)
        {
            // No white point is needed: the result is computed from the luminance and x/y of the
            // three primaries alone.
            if (colorGamut == null || colorGamut.RedPoint == null || colorGamut.GreenPoint == null ||
                colorGamut.BluePoint == null)
            {
                return null;
            }
            var whiteCx = new double[1];
            var whiteCy = new double[1];
            var lum = new double[1];
            fixed (double* ptrWhiteCx = &whiteCx[0], ptrWhiteCy = &whiteCy[0], ptrlum = &lum[0])
            {
                ColorManagerDLL.RGBCxCyToWhiteCxCy(
                    colorGamut.RedPoint.Lum,
                    colorGamut.RedPoint.X,
                    colorGamut.RedPoint.Y,
                    colorGamut.GreenPoint.Lum,
                    colorGamut.GreenPoint.X,
                    colorGamut.GreenPoint.Y,
                    colorGamut.BluePoint.Lum,
                    colorGamut.BluePoint.X,
                    colorGamut.BluePoint.Y,
                    ptrlum, ptrWhiteCx, ptrWhiteCy);
            }
            // Packs the native outputs as a point: X and Y are the white chromaticity, and Lum is
            // the combined luminance.
            return new OneColorPoint() { X = whiteCx[0], Y = whiteCy[0], Lum = lum[0] };
        }


        /// <summary>
        /// 检查空值
        /// </summary>
        /// <param name="lEDColorGamutInfo"></param>
        /// <returns></returns>
        public static bool IsNullLEDColorGamutInfo (LEDColorGamutInfo lEDColorGamutInfo)
        {
            // Checks the info object, both gamuts and all four points of each; luminance values
            // are not checked.
            if (lEDColorGamutInfo == null || lEDColorGamutInfo.LEDColorGamnut == null 
                ||lEDColorGamutInfo.TargetColorGamnut==null
                || lEDColorGamutInfo.TargetColorGamnut.RedPoint == null || lEDColorGamutInfo.TargetColorGamnut.BluePoint == null
                || lEDColorGamutInfo.TargetColorGamnut.GreenPoint == null || lEDColorGamutInfo.TargetColorGamnut.WhitePoint == null
                || lEDColorGamutInfo.LEDColorGamnut.BluePoint == null || lEDColorGamutInfo.LEDColorGamnut.RedPoint == null
                || lEDColorGamutInfo.LEDColorGamnut.GreenPoint == null || lEDColorGamutInfo.LEDColorGamnut.WhitePoint == null)
            {
                return true;
            }
            else
                return false;




        }

    }
}
