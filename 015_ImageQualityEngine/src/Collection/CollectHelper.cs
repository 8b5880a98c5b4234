using System;

namespace ImageQualityEngine.Collection
{
    public static class CollectHelper
    {
        /// <summary>
        /// A meter reading (x, y, luminance) is usable when all three are finite numbers, not
        /// negative, and x and y lie in the chromaticity range.
        /// </summary>
        public static bool IsValidNum(Tuple<double, double, double> value)
        {
            return value != null
                && IsValid(value.Item1) && value.Item1 <= 1
                && IsValid(value.Item2) && value.Item2 <= 1
                && IsValid(value.Item3);
        }

        private static bool IsValid(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value) && value >= 0;
        }
    }
}
