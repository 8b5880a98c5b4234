using System;

namespace Common.Params
{
    public static class ImageEngineConverter
    {
        /// <summary>
        /// The low-gray setting (0 off, 1 to 6) as the gray level where the low-gray range ends:
        /// 1/32, 1/16, 1/8, 1/4, 1/2 and 1.
        /// </summary>
        public static double ConvertLowGraySetToValue(int lowGraySet)
        {
            return lowGraySet <= 0 ? 0 : Math.Pow(2, lowGraySet - 6);
        }
    }
}
