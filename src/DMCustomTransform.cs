/*
 * Rounds a real data-group count up to the logical group size the hardware uses. Fourth-generation
 * drivers use buckets of 8, 16, 32 and 64, and every other driver type uses buckets of 16, 32, 64
 * and 128.
 */
using Nova.DMLayer.Common;

namespace ScanBoardAccessor
{
    public class DMCustomTransform
    {
        #region ChipTranferLib
        /// <summary>
        /// Both the 1–4 and 5–8 ranges give 8. Counts of 0 or less, or above 32, fall to the final
        /// branch and give 64, so 20 becomes 32 and 40 becomes 64.
        /// </summary>
        public static int RealDataGroupToLogicalFourthGeneration(int realDataGroup, ModuleScreenDriverType scrDriverType)
        {
            //FourthGeneration logical Data Group = 64/ 32 / 16/ 8
            if (scrDriverType == ModuleScreenDriverType.FourthGeneration)
            {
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
                    return 64;
                }
            }
            else
            {
                // A count outside 1–128, including 0, gives 0 rather than a bucket. For example,
                // 40 becomes 64 and 129 becomes 0.
                if (realDataGroup >= 1 && realDataGroup <= 16)        //DriverH DataGroup is 1---128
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
                    return 0;
                }

            }
        }
        #endregion
    }
}
