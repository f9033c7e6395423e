/*
 * Orders calculation edges by their target items. The main Compare applies its rules in a fixed
 * order: invalid edges go last, resource targets go after all others and are ranked by name among
 * themselves, then come the element-to-post or by-order rule and the SortMode of x's settings, and
 * finally the target name. The private Compare of two numbered items walks x's NumberDetails parts
 * and compares each one with y's part of the same type. CompareItemType and GetLevelNumber decide
 * series parts between a post and another type. Only x's CalculationSettings are read, so the
 * result depends on x's settings alone.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Calculation.Common
{
    public class CalculationEdgeComparer : IComparer<ICalculationEdge>
    {
        public int Compare(ICalculationEdge x, ICalculationEdge y)
        {
            // Handle null or invalid edges first
            bool xInvalid = x == null || x.Target == null || x.Source == null;
            bool yInvalid = y == null || y.Target == null || y.Source == null;
            if (xInvalid || yInvalid)
            {
                // Two invalid edges tie. If only x is invalid the result is 1, so invalid edges
                // end up after valid ones in an ascending sort.
                return xInvalid == yInvalid ? 0 : (xInvalid ? 1 : -1); // Treat invalid edges as the lowest priority
            }

            // Prioritize resource edges (ItemType 'R') to the end
            if (x.Target.ItemType == 'R' && y.Target.ItemType != 'R')
            {
                return 1;
            }
            if (x.Target.ItemType != 'R' && y.Target.ItemType == 'R')
            {
                return -1;
            }
            if (x.Target.ItemType == 'R' && y.Target.ItemType == 'R')
            {
                // string.CompareTo uses the current culture, so the order of resources can differ
                // between cultures.
                return x.Target.Name.CompareTo(y.Target.Name); // Compare resources by name
            }

            // Either cast is null when the target is not a numbered item; each SortMode branch
            // below handles that case.
            var xNumber = x.Target as ICalculationItemWithNumber;
            var yNumber = y.Target as ICalculationItemWithNumber;

            // Sorting based on order, only if both edges are from element to post
            if ((x.Source.ItemType == 'E' && x.Target.ItemType == 'P') && (y.Source.ItemType == 'E' && y.Target.ItemType == 'P') ||
                (x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByOrder))
            {
                // Reached when both edges run from an element to a post, whatever SortMode is, or
                // when x sorts ByOrder. A missing Order counts as 99, so Order 3 comes before an
                // unset one and two unset Orders tie.
                return (x.Order ?? 99).CompareTo(y.Order ?? 99);
            }

            // Sorting based on number
            if (x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByNumber)
            {
                return Compare(xNumber, yNumber);
            }

            // Sorting by price
            if (x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByPrice)
            {
                // The arguments are swapped for descending order: with prices 200 and 50 the
                // result is 50.CompareTo(200) = -1, so the 200 edge comes first.
                return y.SalesPrice.CompareTo(x.SalesPrice); // Sort higher prices first
            }

            // Sorting by dimension
            if (x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByDimension)
            {
                // Items with a Dimension come before items without one; when neither has one,
                // number order decides.
                if (xNumber != null && yNumber != null && xNumber.Dimension != null && yNumber.Dimension != null)
                {
                    return xNumber.Dimension.CompareTo(yNumber.Dimension);
                }
                if ((xNumber == null || xNumber.Dimension == null) && (yNumber == null || yNumber.Dimension == null))
                {
                    return Compare(xNumber, yNumber);
                }
                if (xNumber != null && xNumber.Dimension != null)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }

            }
            // Sorting by quantity
            if (x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByQuantity)
            {
                // Ascending SumQuantity. A numbered target comes before an unnumbered one, and two
                // unnumbered targets tie at 0 instead of falling back to the name.
                if (xNumber != null && yNumber != null)
                {
                    return xNumber.SumQuantity.CompareTo(yNumber.SumQuantity);
                }
                else if (xNumber != null && yNumber == null)
                {
                    return -1;
                }
                else if (xNumber == null && yNumber == null)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }

            //sorting by code
            if (x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByCode)
            {
                // Same scheme as dimension, with Code: items with a code come first and compare by
                // code, and items without one fall back to number order.
                if (xNumber != null && yNumber != null && xNumber.Code != null && yNumber.Code != null)
                {
                    return xNumber.Code.CompareTo(yNumber.Code);
                }
                else if ((xNumber == null || xNumber.Code == null) && (yNumber == null || yNumber.Code == null))
                {
                    return Compare(xNumber, yNumber);
                }
                else if (xNumber != null && xNumber.Code != null)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            // Fallback comparison by name
            return x.Target.Name.CompareTo(y.Target.Name);
        }

        /// <summary>
        /// Items that are unnumbered or lack NumberDetails sort after the others, and two such
        /// items tie.
        /// </summary>
        private int Compare(ICalculationItemWithNumber x, ICalculationItemWithNumber y)
        {
            int result = 0;
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return 1;
            }

            if (y == null)
            {
                return -1;
            }

            if (x.NumberDetails == null && y.NumberDetails == null)
            {
                return 0;
            }
            if (x.NumberDetails == null)
            {
                return 1;
            }

            if (y.NumberDetails == null)
            {
                return -1;
            }
            foreach (var part in x.NumberDetails.Parts)
            {
                // The loop stops at the first part that gives a nonzero result, which is checked
                // at the top of the next iteration, so that result is final.
                if (result != 0)
                {
                    break;
                }

                // Parts are matched by Type, not by position. A type that y lacks counts as code
                // "0", so an x code of "5" sorts after it and "0" ties.
                var matching = y.NumberDetails.Parts.FirstOrDefault(p => p.Type == part.Type);
                if (matching == null)
                {
                    matching = new NumberPart() { Code = "0" };
                }
                // When a post is compared with a different type that is not a description, a
                // Series or SubSeries part is decided by level, not by code: a group (1) sorts
                // before a post (3).
                if (x.ItemType != y.ItemType && x.ItemType != 'D' && y.ItemType != 'D')
                {


                    // If compared items are a Post and a Series
                    if (x.ItemType == 'P' || y.ItemType == 'P')
                    {
                        if (part.Type == NumberFormatType.Series || part.Type == NumberFormatType.SubSeries)
                        {
                            result = CompareItemType(x, y);
                            continue;
                        }
                    }
                }
                // An empty code sorts before a non-empty one: x "" against y "4" gives -1.
                if (string.IsNullOrEmpty(part.Code) || string.IsNullOrEmpty(matching.Code))
                {
                    if (!string.IsNullOrEmpty(part.Code))
                    {
                        result = 1;
                    }
                    else if (!string.IsNullOrEmpty(matching.Code))
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                else
                {
                    // Integer codes compare by value, so "10" comes after "9".
                    if (int.TryParse(part.Code, out int numCode) && int.TryParse(matching.Code, out int numMatchCode))
                    {
                        result = numCode.CompareTo(numMatchCode);
                    }
                    else
                    {
                        // Other codes are padded on the left to three characters and compared as
                        // strings: "2a" becomes "02a" and sorts before "10b". Longer codes are not
                        // cut.
                        var code = part.Code.PadLeft(3, '0');
                        var matchingCode = matching.Code.PadLeft(3, '0');
                        result = code.CompareTo(matchingCode);
                    }
                }
            }

            // X item has fewer parts than Y
            if (result == 0 && x.NumberDetails != null && y.NumberDetails != null &&
                x.NumberDetails.Parts.Count < y.NumberDetails.Parts.Count)
            {
                // When every part of x ties and x has fewer parts, x comes first: parts 1,2 sort
                // before parts 1,2,3.
                result = -1;
            }

            return result;
        }
        private int CompareItemType(ICalculationItemWithNumber x, ICalculationItemWithNumber y)
        {
            var typeX = GetLevelNumber(x);
            var typeY = GetLevelNumber(y);
            return typeX.CompareTo(typeY);
        }

        private int GetLevelNumber(ICalculationItemWithNumber item)
        {
            // Levels run C 0, G 1, E 2, P 3 and R 4; any other ItemType gives 5.
            if (item.ItemType == 'C')
            {
                return 0;
            }
            else if (item.ItemType == 'G')
            {
                return 1;
            }
            else if (item.ItemType == 'E')
            {
                return 2;
            }
            else if (item.ItemType == 'P')
            {
                return 3;
            }
            else if (item.ItemType == 'R')
            {
                return 4;
            }
            else
            {
                return item == null ? -1 : 5;
            }

        }
    }
}
