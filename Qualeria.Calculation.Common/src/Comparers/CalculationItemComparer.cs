/*
 * Orders numbered calculation items by the parts of their numbers. It runs the part-by-part walk
 * in both directions and compares the two results. Each walk follows the first item's parts,
 * counts a missing part of the second item as "0" and compares codes as integers or as zero-padded
 * strings. Series parts compare by tree level when a post meets an item of another type. The walk
 * ends at the first part that differs and gives -1 when x has fewer parts and everything else
 * ties.
 */
using System.Collections.Generic;
using System.Linq;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Extensions;

namespace Qualeria.Calculation.Common.Comparers
{
    public class CalculationItemComparer : IComparer<ICalculationItemWithNumber>
    {
        public int Compare(ICalculationItemWithNumber x, ICalculationItemWithNumber y)
        {
            // Both directions are run because each walk only visits its first item's parts. If x
            // against y gives -1 and y against x gives 1, the result is -1. If both walks tie, the
            // result is 0.
            return CompareItems(x, y).CompareTo(CompareItems(y, x));
        }

        private int CompareItems(ICalculationItemWithNumber x, ICalculationItemWithNumber y)
        {
            int compareResult = 0;

            foreach (var part in x.NumberDetails.Parts)
            {
                if (compareResult != 0)
                {
                    break;
                }
                // For example, x with a Floor code "3" against y with no Floor compares 3 with 0,
                // and x sorts after.
                var yPart = y.NumberDetails.Parts.FirstOrDefault(p => p.Type == part.Type);
                if (yPart == null)
                {
                    yPart = new NumberPart();
                    yPart.Code = "0";
                }

                if (x.ItemType != y.ItemType && x.ItemType != 'D' && y.ItemType != 'D')
                {
                    if (x.ItemType == 'P' || y.ItemType == 'P')
                    {
                        if (part.Type == NumberFormatType.Series || part.Type == NumberFormatType.SubSeries)
                        {
                            compareResult = CompareItemType(x, y);
                            continue;
                        }
                    }
                }

                // An empty code sorts before a filled one, and two empty codes tie.
                if (string.IsNullOrEmpty(part.Code) || string.IsNullOrEmpty(yPart.Code))
                {
                    if (!string.IsNullOrEmpty(part.Code))
                    {
                        compareResult = 1;
                    }
                    else if (!string.IsNullOrEmpty(yPart.Code))
                    {
                        compareResult = -1;
                    }
                    else
                    {
                        compareResult = 0;
                    }
                    continue;
                }

                int num;
                int yNum;
                // Integer parsing puts "9" before "10".
                if (int.TryParse(part.Code, out num) && int.TryParse(yPart.Code, out yNum))
                {
                    compareResult = num.CompareTo(yNum);
                    continue;
                }

                var codeX = part.Code.PadLeft(3, '0');
                var codeY = yPart.Code.PadLeft(3, '0');
                compareResult = codeX.CompareTo(codeY);
            }

            // With all parts tied, only a shorter x is marked lower. The reverse walk in Compare
            // gives the mirror result for a shorter y.
            if (compareResult == 0 && x.NumberDetails.Parts.Count < y.NumberDetails.Parts.Count)
            {
                compareResult = -1;
            }

            return compareResult;
        }

        private int CompareItemType(ICalculationItem x, ICalculationItem y)
        {
            int xlevel = GetLevelNumber(x);
            int ylevel = GetLevelNumber(y);

            return xlevel.CompareTo(ylevel);
        }

        /// <summary>
        /// The levels are root 0, group 1, element 2, post 3, resource 4 and any other item 5. The
        /// first test that matches decides the level.
        /// </summary>
        private int GetLevelNumber(ICalculationItem item)
        {
            if (item.IsRoot())
            {
                return 0;
            }

            if (item.IsGroup())
            {
                return 1;
            }

            if (item.IsElement())
            {
                return 2;
            }

            if (item.IsPost())
            {
                return 3;
            }

            if (item.IsResource())
            {
                return 4;
            }

            if (item != null)
            {
                return 5;
            }

            return -1;
        }
    }
}
