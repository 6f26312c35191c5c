/*
 * Sorts int and double arrays in place into ascending order with a recursive quicksort that
 * partitions around the middle element, swapping elements through the Exchange overloads. A bound
 * equal to int.MaxValue, the default, is replaced by the array's own lower or upper bound, so
 * callers normally pass just the array. The recursive calls always pass explicit bounds.
 */
namespace Braletor.Common
{
    public class GrandSortUtils
    {
        /// <summary>
        /// Swaps the two variables through ref, so passing two array elements swaps them inside the
        /// array itself.
        /// </summary>
        public static void Exchange(ref double AItem1, ref double AItem2)
        {
            double num = AItem1;
            AItem1 = AItem2;
            AItem2 = num;
        }

        public static void Exchange(ref int AItem1, ref int AItem2)
        {
            int num = AItem1;
            AItem1 = AItem2;
            AItem2 = num;
        }

        public static void QuickSort(ref double[] ADoubleArr, int ALow = 0x7fffffff, int AHigh = 0x7fffffff)
        {
            // An upper bound of -1 marks an empty range, and the method returns at once.
            if (AHigh != -1)
            {
                if (ALow == 0x7fffffff)
                {
                    ALow = ADoubleArr.GetLowerBound(0);
                }
                int low = ALow;
                if (AHigh == 0x7fffffff)
                {
                    AHigh = ADoubleArr.GetUpperBound(0);
                    // GetUpperBound returns -1 for an empty array, so there is nothing to sort.
                    if (AHigh == -1)
                    {
                        return;
                    }
                }
                int high = AHigh;
                // The pivot is read once by value. Both scans stop on any element equal to it,
                // which keeps low and high inside the range.
                double num3 = ADoubleArr[(low + high) / 2];
                // For example, with [3, 1, 2] the pivot is 1. low stays at 0 and high moves to 1,
                // and the swap gives [1, 3, 2] with low 1 and high 0. Only the right part 1..2 is
                // then sorted, which swaps 3 and 2.
                do
                {
                    while (ADoubleArr[low] < num3)
                    {
                        low++;
                    }
                    while (ADoubleArr[high] > num3)
                    {
                        high--;
                    }
                    if (low <= high)
                    {
                        Exchange(ref ADoubleArr[low], ref ADoubleArr[high]);
                        low++;
                        high--;
                    }
                }
                while (low <= high);
                // After the loop, ALow..high holds values not above the pivot and low..AHigh holds
                // values not below it. Each side is recursed into only when it has at least two
                // elements.
                if (high > ALow)
                {
                    QuickSort(ref ADoubleArr, ALow, high);
                }
                if (low < AHigh)
                {
                    QuickSort(ref ADoubleArr, low, AHigh);
                }
            }
        }

        /// <summary>
        /// Uses the same algorithm as the double overload, applied to int arrays.
        /// </summary>
        public static void QuickSort(ref int[] AIntArr, int ALow = 0x7fffffff, int AHigh = 0x7fffffff)
        {
            if (AHigh != -1)
            {
                if (ALow == 0x7fffffff)
                {
                    ALow = AIntArr.GetLowerBound(0);
                }
                int low = ALow;
                if (AHigh == 0x7fffffff)
                {
                    AHigh = AIntArr.GetUpperBound(0);
                    if (AHigh == -1)
                    {
                        return;
                    }
                }
                int high = AHigh;
                int num3 = AIntArr[(low + high) / 2];
                do
                {
                    while (AIntArr[low] < num3)
                    {
                        low++;
                    }
                    while (AIntArr[high] > num3)
                    {
                        high--;
                    }
                    if (low <= high)
                    {
                        Exchange(ref AIntArr[low], ref AIntArr[high]);
                        low++;
                        high--;
                    }
                }
                while (low <= high);
                if (high > ALow)
                {
                    QuickSort(ref AIntArr, ALow, high);
                }
                if (low < AHigh)
                {
                    QuickSort(ref AIntArr, low, AHigh);
                }
            }
        }
    }
}
