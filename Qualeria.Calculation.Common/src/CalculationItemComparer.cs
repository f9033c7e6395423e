/*
 * Orders numbered calculation items by walking the parts of the first item's number and matching
 * each one to the second item's part of the same type, stopping at the first part that differs.
 * Parts compare as integers when both codes parse and as zero-padded strings otherwise. When a
 * post meets an item of another type, the series parts compare by tree level instead of by code.
 * If every matched part ties, the item with fewer parts comes first.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Calculation.Common
{
    public class CalculationItemComparer : IComparer<ICalculationItemWithNumber>
    {
        public int Compare(ICalculationItemWithNumber x, ICalculationItemWithNumber y)
        {
            return CompareItems(x, y);
        }

        private int CompareItems(ICalculationItemWithNumber x, ICalculationItemWithNumber y)
        {
            int result = 0;

            // Only x's parts drive the loop, so a part that y has and x lacks counts only through
            // the part count check after the loop.
            foreach (var part in x.NumberDetails.Parts)
            {
                if (result != 0)
                {
                    break;
                }

                // A missing y part counts as code "0": x with Floor "3" against y with no Floor
                // gives 3 against 0, so x sorts after.
                var matching = y.NumberDetails.Parts.FirstOrDefault(p => p.Type == part.Type);
                if (matching == null)
                {
                    matching = new NumberPart() { Code = "0" };
                }
                // Items of type 'D' never take this level path.
                if (x.ItemType != y.ItemType && x.ItemType != 'D' && y.ItemType != 'D')
                {


                    // If compared items are a Post and a Series
                    if (x.ItemType == 'P' || y.ItemType == 'P')
                    {
                        if (part.Type == NumberFormatType.Series || part.Type == NumberFormatType.SubSeries)
                        {
                            result = CompareItemType(x, y);
                            // The continue skips the code comparison for this part, and a non-zero
                            // level result ends the loop on the next pass.
                            continue;
                        }
                    }
                }

                // An empty code sorts before a filled one, and two empty codes tie, so the loop
                // moves on to the next part.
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
                    // Parsing keeps "9" before "10", which plain string order would reverse.
                    if (int.TryParse(part.Code, out int numCode) && int.TryParse(matching.Code, out int numMatchCode))
                    {
                        result = numCode.CompareTo(numMatchCode);
                    }
                    else
                    {
                        // Padding to three characters lines up codes of different length, e.g.
                        // "2B" becomes "02B" and sorts before "12B".
                        var code = part.Code.PadLeft(3, '0');
                        var matchingCode = matching.Code.PadLeft(3, '0');
                        result = code.CompareTo(matchingCode);
                    }
                }
            }

            // X item has fewer parts than Y
            if (result == 0 && x.NumberDetails.Parts.Count < y.NumberDetails.Parts.Count)
            {
                result = -1;
            }
            // X item has more parts than Y
            else if (result == 0 && x.NumberDetails.Parts.Count > y.NumberDetails.Parts.Count)
            {
                result = 1;
            }

            return result;
        }

        private int CompareItemType(ICalculationItem x, ICalculationItem y)
        {
            var typeX = GetLevelNumber(x);
            var typeY = GetLevelNumber(y);
            return typeX.CompareTo(typeY);
        }

        /// <summary>
        /// Levels run root 0, group 1, element 2, post 3, resource 4 and any other item 5. The
        /// tests run in that order, so the first one that matches decides the level.
        /// </summary>
        private int GetLevelNumber(ICalculationItem item)
        {
            if (item.IsRoot())
            {
                return 0;
            }
            else if (item.IsGroup())
            {
                return 1;
            }
            else if (item.IsElement())
            {
                return 2;
            }
            else if (item.IsPost())
            {
                return 3;
            }
            else if (item.IsResource())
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
