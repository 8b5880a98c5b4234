using System;
using System.Runtime.InteropServices;

namespace ImageQualityEngine.Collection
{
    /// <summary>
    /// The fast colour-temperature algorithm of the native colour-management library.
    /// screen is the working LED_parameters block the calls update; bind grays are indices into
    /// its white gray table (standerlutwhite); measurements are x, y, Lum triples.
    /// </summary>
    public static unsafe class FineGrayDLL_SpeedUp
    {
        private const string DllName = "ColorManager.dll";

        /// <summary>The first gradient of white grays from startIndex on.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ColTemComGetBindnGray(int startIndex, int* bindGray, ref int bindGraySize);

        /// <summary>Smooths the coefficients at the top of the white table against the fine-gray ones.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ColTemComRepair(IntPtr screen, IntPtr fineGrayScreen, int startIndex);

        /// <summary>An even gradient of white grays between bottom and top.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ColTemComGenerator(int bottom, int top, int* bindGray, ref int bindGraySize);

        /// <summary>A pre-training round: corrects the coefficients at the measured grays.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ColTemComPreColTemCom(IntPtr screen, int isOverWriteWhite, double[] whitePoint, double* whitePeak, int caliNum,
            int* bindGray, ref int bindGraySize, int* firstBindGray, int firstBindGraySize, int reserved, double* measures, int measuresLength,
            double judgeX, double judgeY, double judgeZ);

        /// <summary>A main round: corrects the coefficients at the measured grays and keeps in the
        /// gradient only the grays still out of the allowed error.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ColTemComColTemCom(IntPtr screen, int isOverWriteWhite, double[] whitePoint, double judgeX, double judgeY, double judgeZ,
            int bottom, int top, int lowGrayPassTime, int lowGray, int* bindGray2, int bindGray2Size, double* whitePeak, int caliNum,
            int* bindGray, ref int bindGraySize, double* measures);
    }
}
