/*
 * Orders the out-edges of a calculation item by their targets for display. Invalid edges go last
 * and resource targets follow all other targets. Resources are grouped by the material they show.
 * Other targets follow the element-to-post order or the sort mode in x's calculation settings:
 * order, number, price, dimension, quantity or code. Target name is the fallback. Number order
 * uses the same part-by-part walk as the item comparer: integer or padded string codes, and level
 * order for series parts when a post meets another type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Format;

namespace Qualeria.Calculation.Common.Comparers
{
    public class CalculationEdgeComparer : IComparer<ICalculationEdge>
    {
        public int Compare(ICalculationEdge x, ICalculationEdge y)
        {
            var xInvalid = x == null || x.Target == null || x.Source == null;
            var yInvalid = y == null || y.Target == null || y.Source == null;
            if (xInvalid || yInvalid)
            {
                // Two invalid edges tie. Otherwise the invalid one sorts after, e.g. x invalid and
                // y valid gives 1.
                return xInvalid == yInvalid ? 0 : (xInvalid ? 1 : -1);
            }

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
                return CompareResources(x, y);
            }

            var xItem = x.Target as ICalculationItemWithNumber;
            var yItem = y.Target as ICalculationItemWithNumber;


            // Posts directly under elements always use their stored order, whatever the sort mode.
            // Only x's settings are read, so y's sort mode never affects the result.
            if ((x.Source.ItemType == 'E' && x.Target.ItemType == 'P') && (y.Source.ItemType == 'E' && y.Target.ItemType == 'P') ||
                x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByOrder)
            {
                // A missing order counts as 99, so an edge with order 5 comes before one with no
                // order.
                return x.Order.GetValueOrDefault(99).CompareTo(y.Order.GetValueOrDefault(99));
            }

            if (x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByNumber)
            {
                return Compare(xItem, yItem);
            }

            if (x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByPrice)
            {
                // The arguments are swapped, so the higher sales price comes first.
                return y.SalesPrice.CompareTo(x.SalesPrice);
            }

            if (x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByDimension)
            {
                // If both have a dimension, those decide. If neither has one, the number order
                // decides. Otherwise the item that has a dimension goes first.
                if (xItem != null && yItem != null && xItem.Dimension != null && yItem.Dimension != null)
                {
                    return xItem.Dimension.CompareTo(yItem.Dimension);
                }

                if ((xItem == null || xItem.Dimension == null) && (yItem == null || yItem.Dimension == null))
                {
                    return Compare(xItem, yItem);
                }

                if ((xItem != null && yItem == null) || xItem != null && xItem.Dimension != null && (yItem == null || yItem.Dimension == null))
                {
                    return -1;
                }

                return 1;
            }

            if (x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByQuantity)
            {
                // Quantity sorts ascending, and a numbered item goes before a target that is not
                // numbered.
                if (xItem != null && yItem != null)
                {
                    return xItem.SumQuantity.CompareTo(yItem.SumQuantity);
                }

                if (xItem != null && yItem == null)
                {
                    return -1;
                }

                if (xItem == null && yItem == null)
                {
                    return 0;
                }

                return 1;
            }

            if (x.CalculationSettings != null && x.CalculationSettings.SortMode == SortMode.ByCode)
            {
                // This follows the same pattern as the dimension branch, using the code instead of
                // the dimension.
                if (xItem != null && yItem != null && xItem.Code != null && yItem.Code != null)
                {
                    return xItem.Code.CompareTo(yItem.Code);
                }

                if ((xItem == null || xItem.Code == null) && (yItem == null || yItem.Code == null))
                {
                    return Compare(xItem, yItem);
                }

                if ((xItem != null && yItem == null) || xItem != null && xItem.Code != null && (yItem == null || yItem.Code == null))
                {
                    return -1;
                }

                return 1;
            }

            return x.Target.Name.CompareTo(y.Target.Name);
        }

        private static int CompareResources(ICalculationEdge x, ICalculationEdge y)
        {
            // A tariff edge is shown through its connected material, so it sorts next to that
            // material rather than under its own name.
            var xShowItem = GetTariffMaterial(x) ?? x.Target;
            var yShowItem = GetTariffMaterial(y) ?? y.Target;

            // If the items have different IDs, sort by name and ID
            if (xShowItem.ID != yShowItem.ID)
            {
                int nameComparison = string.Compare(xShowItem.Name, yShowItem.Name, StringComparison.CurrentCulture);
                // Equal names fall back to ID order, so two different items never compare equal
                // here.
                return nameComparison == 0 ? xShowItem.ID.CompareTo(yShowItem.ID) : nameComparison;
            }

            // If the IDs are the same, sort by whether it's the tariff material
            var xIsTariff = x.Target.ID == xShowItem.ID;
            // This is true when the edge's own target is the shown item. The material's own edge
            // therefore goes before the tariff edges that point at it.
            var yIsTariff = y.Target.ID == yShowItem.ID;
            if (xIsTariff != yIsTariff)
            {
                return xIsTariff ? -1 : 1;
            }

            // If everything else is the same, sort by the Target's name
            return string.Compare(x.Target.Name, y.Target.Name, StringComparison.CurrentCulture);
        }
        private static ICalculationItem GetTariffMaterial(ICalculationEdge edge)
        {
            // The connected material is searched among the other out-edges of the same source. The
            // result is null when the edge is not a tariff edge or no sibling target has the
            // connected ID.
            return edge.IsTariffEdge ? edge.Source.OutEdges.FirstOrDefault(e => e.Target != null && e.Target.ID == edge.ConnectedCalculationItemId)
                ?.Target : null;
        }

        /// <summary>
        /// Null items and items without number details sort after those that have them, and two
        /// such items tie.
        /// </summary>
        private int Compare(ICalculationItemWithNumber x, ICalculationItemWithNumber y)
        {
            int compareResult = 0;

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
                if (compareResult != 0)
                {
                    break;
                }
                // When y has no part of this type, the part counts as "0", so x with a code "4"
                // sorts after.
                var yPart = y.NumberDetails.Parts.FirstOrDefault(p => p.Type == part.Type);
                if (yPart == null)
                {
                    yPart = new NumberPart();
                    yPart.Code = "0";
                }

                // Items of type 'D' are excluded from the level comparison.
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
                if (int.TryParse(part.Code, out num) && int.TryParse(yPart.Code, out yNum))
                {
                    compareResult = num.CompareTo(yNum);
                    continue;
                }

                // Padding to three characters lets "2B" become "02B" and sort before "12B", which
                // it would not do unpadded.
                var codeX = part.Code.PadLeft(3, '0');
                var codeY = yPart.Code.PadLeft(3, '0');
                compareResult = codeX.CompareTo(codeY);
            }

            // When the parts tie, only the case of x having fewer parts is decided here. If x has
            // more parts, the result stays 0.
            if (compareResult == 0 && x.NumberDetails != null && y.NumberDetails != null && x.NumberDetails.Parts.Count < y.NumberDetails.Parts.Count)
            {
                compareResult = -1;
            }

            return compareResult;
        }

        private int CompareItemType(ICalculationItemWithNumber x, ICalculationItemWithNumber y)
        {
            int xlevel = GetLevelNumber(x);
            int ylevel = GetLevelNumber(y);

            return xlevel.CompareTo(ylevel);
        }

        /// <summary>
        /// Type letters map to levels: 'C' 0, 'G' 1, 'E' 2, 'P' 3, 'R' 4, and any other letter 5.
        /// </summary>
        private int GetLevelNumber(ICalculationItemWithNumber item)
        {
            if (item.ItemType == 'C')
            {
                return 0;
            }

            if (item.ItemType == 'G')
            {
                return 1;
            }

            if (item.ItemType == 'E')
            {
                return 2;
            }

            if (item.ItemType == 'P')
            {
                return 3;
            }

            if (item.ItemType == 'R')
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
