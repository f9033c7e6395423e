/*
 * Evaluates formula references of the form [member].Property to doubles, looking the member up
 * among the given items on behalf of the item whose number is _refToSelf. GetValue splits the
 * reference with GetItemAndProperty and maps alias names to real property names. It then reads
 * from the parent element when the member is "parent", or else from the item found by GUID or by
 * number. Edge properties are read by reflection from the item's first in-edge, and all others
 * from the item itself. References to self, and the circular cases detected here, throw
 * InvalidOperationException instead of returning a value.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Qualeria.Calculation.Common.Utils
{
    public class ParameterParser
    {
        /// <summary>
        /// The items that references are resolved against.
        /// </summary>
        private IEnumerable<ICalculationItemWithNumber> _items;
        /// <summary>
        /// Number of the item whose formula is being evaluated; used for self and circularity
        /// checks and to find the parent.
        /// </summary>
        private string _refToSelf;
        public ParameterParser(IEnumerable<ICalculationItemWithNumber> items, string refToSelf)
        {
            _items = items;
            _refToSelf = refToSelf;
        }

        public double GetValue(string expression)
        {
            // Example: "[01.02.003].Q" gives member "01.02.003" and property "Q", which becomes
            // "Quantity" below.
            var result = GetItemAndProperty(expression);
            if (result != null)
            {
                var member = result.Item1;
                string property = result.Item2;
                property = GetTranslatedPropertyName(property);
                if (member.Equals("parent"))
                {
                    return GetValueFromItem(GetParentItem(), property);
                }
                return GetValueFromPostNumber(member, property);
            }
            // An expression that GetItemAndProperty rejects evaluates to 0.0 rather than throwing.
            return 0.0;
        }
        /// <summary>
        /// Maps short and alternative names to property names, case-sensitively; "EP" becomes
        /// "UnitSalesPrice", and any unmatched name is returned unchanged.
        /// </summary>
        private static string GetTranslatedPropertyName(string property)
        {
            if (property == "Q" || property == "M" || property == "Mengde")
            {
                property = "Quantity";
            }
            else if (property == "QS" || property == "SumM" || property == "SumMengde")
            {
                property = "QuantitySum";
            }
            else if (property == "QA" || property == "Amendment" || property == "Tillegg" || property == "T")
            {
                property = "QuantityAmendment";
            }
            else if (property == "C" || property == "F" || property == "PF" || property == "Forbruk" || property == "PostForbruk")
            {
                property = "Consumption";
            }
            else if (property == "SK" || property == "Selvkost")
            {
                property = "FullCost";
            }
            else if (property == "ESK" || property == "Enhetskost")
            {
                property = "UnitFullCost";
            }
            else if (property == "P" || property == "Pris")
            {
                property = "SalesPrice";
            }
            else if (property == "EP" || property == "EnhetsPris")
            {
                property = "UnitSalesPrice";
            }
            else if (property == "TF" || property == "Tidsforbruk")
            {
                property = "TimeConsumption";
            }
            else if (property == "ETF" || property == "EnhetsTidsforbruk")
            {
                property = "UnitTimeConsumption";
            }
            return property;
        }

        public static Tuple<string, string> GetItemAndProperty(string expression)
        {
            Regex regex = new Regex(@"\[(([\w+\.?\-?])+)\]\.(\w+)");
            var match = (regex.Match(expression));
            if (match.Groups.Count == 4)
            {
                string member = match.Groups[1].Value;
                // A "guid." prefix is removed so the rest can be parsed as a Guid by
                // GetValueFromPostNumber.
                if (member.StartsWith("guid."))
                {
                    member = member.Substring(5);
                }
                return new Tuple<string, string>(member, match.Groups[3].Value);
            }
            return null;
        }

        public static bool PropertyIsPriceOrCost(string propertyName)
        {
            // Names are translated first, so aliases such as "P" or "TF" are recognized too.
            propertyName = GetTranslatedPropertyName(propertyName);
            if (propertyName == "FullCost"
                || propertyName == "UnitFullCost"
                || propertyName == "SalesPrice"
                || propertyName == "UnitSalesPrice"
                || propertyName == "TimeConsumption"
                || propertyName == "UnitTimeConsumption"
                )
                return true;
            else
                return false;
        }
        /// <summary>
        /// Finds the element that is the source of the first in-edge of the item numbered
        /// _refToSelf. Items whose first edge does not come from an element are passed over, and
        /// the result is null when none qualifies.
        /// </summary>
        private ICalculationItemWithNumber GetParentItem()
        {
            foreach (ICalculationItemWithNumber item in _items)
            {
                if (item.Number == _refToSelf)
                {
                    var edge = item.InEdges.FirstOrDefault();
                    if (edge?.Source is IElement)
                    {
                        return edge.Source as IElement;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns true when the bracketed item, looked up by number only, has an out-edge to the
        /// item numbered _refToSelf.
        /// </summary>
        public bool IsParentEdge(string expression)
        {
            Regex regex = new Regex(@"\[(([\w+\.?\-?])+)\]\.(\w+)");
            var match = (regex.Match(expression));
            if (match.Groups.Count == 4)
            {
                string postNumber = match.Groups[1].Value;
                var item = _items.FirstOrDefault(i => i.Number == postNumber);
                if (item != null)
                {
                    return (item.OutEdges.Any(edge => edge.Target is ICalculationItemWithNumber target && target.Number == _refToSelf));
                }
            }
            return false;
        }


        private double GetValueFromPostNumber(string postNumber, string property)
        {
            // The comparison is trimmed and case-insensitive, with null treated as empty text.
            if ((postNumber ?? "").Trim().ToLower() == (_refToSelf ?? "").Trim().ToLower())
            {
                throw new InvalidOperationException("Formula cannot contain a reference to self");
            }
            Guid g = Guid.Empty;
            bool IsGuid = false;
            if (postNumber?.StartsWith("guid.") == true)
            {
                postNumber = postNumber.Substring(5);
                IsGuid = true;
            }

            // Lookup is by ID only when the member is 32 or 36 characters long (or was
            // guid-prefixed) and parses as a Guid; any other text, including a 32-character number
            // that is not a Guid, is matched against Number.
            var item = (postNumber?.Length == 32 || postNumber?.Length == 36 || IsGuid == true) && (Guid.TryParse(postNumber, out g)) ? _items.FirstOrDefault(i => i.ID == g) : _items.FirstOrDefault(i => i.Number == postNumber);
            return GetValueFromItem(item, property);
        }

        /// <summary>
        /// Throws when the item is null, the property is not found, or an edge property is
        /// requested from an item with no in-edge. The value is unboxed with a (double) cast, so
        /// the property must hold a double.
        /// </summary>
        private double GetValueFromItem(ICalculationItemWithNumber item, string property)
        {
            if (item != null)
            {
                // The self check is repeated because the parent and GUID paths reach an item
                // without comparing the bracket text to _refToSelf.
                if ((item.Number ?? "").Trim().ToLower() == (_refToSelf ?? "").Trim().ToLower())
                {
                    throw new InvalidOperationException("Formula cannot contain a reference to self");
                }
                if (IsEdgeProperty(property))
                {
                    // Edge properties are found on the ICalculationEdge interface by
                    // case-insensitive name.
                    var pi = typeof(ICalculationEdge).GetProperties().FirstOrDefault(p => p.Name.ToLower() == property.ToLower());

                    var edge = item.InEdges.FirstOrDefault();
                    if (edge != null)
                    {
                        // Consumption is refused when the edge runs from the element being
                        // evaluated into a post.
                        if (property == "Consumption" && edge.Target.IsPost() && edge.Source.IsElement() && ((IElement)edge.Source).Number == _refToSelf)
                            throw new InvalidOperationException("Circular dependency in reference for consumption");
                        // Refused when the edge's own quantity formula refers back to the item
                        // being evaluated.
                        if (_refToSelf != null && edge.HaveQuantityString && edge.QuantityString.Contains("[" + _refToSelf + "]"))
                        {
                            throw new InvalidOperationException("Circular dependency in reference");
                        }
                        return (double)pi.GetValue(edge);
                    }
                }
                else
                {
                    // Other properties are looked up on the item's runtime type, ignoring case.
                    var pi = item.GetType().GetProperties().FirstOrDefault(p => p.Name.ToLower() == property.ToLower());
                    if (pi != null)
                    {
                        return (double)pi.GetValue(item);
                    }
                }
            }
            throw new InvalidOperationException("Could not get " + property + " value for " + item?.Number);
        }

        private bool IsEdgeProperty(string property)
        {
            // Exact-case match against translated names; "UnitFullCost", for example, is not in
            // the list and is read from the item.
            return "Quantity, QuantitySum, QuantityAmendment, QuantityDelta, Consumption, FullCost, SalesPrice, TimeConsumption".Split(new[] { ", " }, StringSplitOptions.None).Contains(property);
        }
    }

}
