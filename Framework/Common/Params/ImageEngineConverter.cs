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

        public static double ConvertLowGraySetKeyToDisplay(int lowGraySet)
        {
            return ConvertLowGraySetToValue(lowGraySet);
        }

        /// <summary>
        /// The setting (0 to 6) whose gray level is nearest the one shown.
        /// </summary>
        public static int ConvertLowGraySetDisplayToKey(double display)
        {
            int key = 0;
            for (int i = 1; i <= 6; i++)
            {
                if (Math.Abs(ConvertLowGraySetToValue(i) - display) < Math.Abs(ConvertLowGraySetToValue(key) - display))
                {
                    key = i;
                }
            }
            return key;
        }

        /// <summary>
        /// The nearest gray level a setting gives.
        /// </summary>
        public static double FixLowGraySetDisplay(double display)
        {
            return ConvertLowGraySetToValue(ConvertLowGraySetDisplayToKey(display));
        }
    }
}
