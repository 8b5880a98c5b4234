/*
 * Declares entry points into a native library, each bound with the C calling convention and called
 * from unsafe code. The results land in the pointer arguments; several methods also return a
 * double alongside them.
 */
using System.Runtime.InteropServices;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// Bindings to the native colour-management library (ICC matrix, gamut coverage, colour
    /// temperature). Pointer arguments are single output slots that the caller keeps pinned.
    /// </summary>
    public class ColorManagerDLL
    {
        /// <summary>
        /// The platform loader resolves this file name at the first call to any of these methods,
        /// so a missing library shows up there as a DllNotFoundException.
        /// </summary>
        private const string DllName = "ColorManager.dll";

        /// <summary>
        /// The target gamut and white come before the LED ones here, while ICCGamutCoverge takes
        /// the LED gamut first and the target second.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void ICCMatrixCoef(short* coef, double* whiteLum, ColorGamutPARM target, ColorGamutPARM led, OnePointLxy targetWhite, OnePointLxy ledWhite);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void ICCGamutCoverge(double* gamutCoverge, double* gamutConvert, ColorGamutPARM led, ColorGamutPARM target);

        /// <summary>
        /// The two temperature conversions run in opposite directions: one fills x and y from a
        /// temperature, the other fills a temperature from x and y.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe double GetXYFromTemperature(double temperature, double* x, double* y);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe double GetColorTemperatureFromXY(double x, double y, double* temperature);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe double GetRGBLumFromTemperature(double temperature, double redX, double redY, double greenX, double greenY, double blueX, double blueY, double whiteLum, double* redLum, double* greenLum, double* blueLum);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void RGBCxCyToWhiteCxCy(double redLum, double redX, double redY, double greenLum, double greenX, double greenY, double blueLum, double blueX, double blueY, double* whiteLum, double* whiteX, double* whiteY);
    }
}
