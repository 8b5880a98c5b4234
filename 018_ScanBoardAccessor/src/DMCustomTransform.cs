/*
 * Turns a real data group number into a logical group size by rounding it up into fixed buckets.
 * The bucket table depends on whether the screen driver type is ShowDriver or any other value.
 */
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Common;

namespace ScanBoardAccessor
{
    public class DMCustomTransform
    {
        public static int RealDataGroupToLogicalFourthGeneration(int realDataGroup, ModuleScreenDriverType scrDriverType)
        {
            if (scrDriverType == ModuleScreenDriverType.ShowDriver)
            {
                // Under ShowDriver, the ranges 1–4 and 5–8 both give 8, so 8 is the smallest
                // result; for example, 12 falls in 9–16 and returns 16.
                if (realDataGroup >= 1 && realDataGroup <= 4)
                {
                    return 8;
                }
                else if (realDataGroup >= 5 && realDataGroup <= 8)
                {
                    return 8;
                }
                else if (realDataGroup >= 9 && realDataGroup <= 16)
                {
                    return 16;
                }
                else if (realDataGroup >= 17 && realDataGroup <= 32)
                {
                    return 32;
                }
                else
                {
                    // Anything outside 1–32 lands here and returns 64, including zero, negatives
                    // and values above 64.
                    return 64;
                }
            }
            else
            {
                if (realDataGroup >= 1 && realDataGroup <= 16)
                {
                    return 16;
                }
                else if (realDataGroup >= 17 && realDataGroup <= 32)
                {
                    return 32;
                }
                else if (realDataGroup >= 33 && realDataGroup <= 64)
                {
                    return 64;
                }
                else if (realDataGroup >= 65 && realDataGroup <= 128)
                {
                    return 128;
                }
                else
                {
                    // Outside 1–128, including zero or negatives, this branch returns 0 rather
                    // than a bucket size.
                    return 0;
                }
            }
        }
    }
}
