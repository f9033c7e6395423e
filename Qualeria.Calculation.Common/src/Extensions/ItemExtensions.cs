using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Markup;
using System;
using System.Linq;
using System.Text;

namespace Qualeria.Calculation.Common.Extensions
{
    /// <summary>
    /// Questions asked of calculation items: what kind an item is ('C' root, 'G' group, 'E' element,
    /// 'P' post, 'D' description, 'R' resource), a resource's kind and consumption, its profit
    /// percentage, and the display texts of numbered items.
    /// </summary>
    public static class ItemExtensions
    {
        public static bool IsRoot(this ICalculationItem item) => item?.ItemType == 'C';

        public static bool IsGroup(this ICalculationItem item) => item?.ItemType == 'G';

        public static bool IsElement(this ICalculationItem item) => item?.ItemType == 'E';

        public static bool IsPost(this ICalculationItem item) => item?.ItemType == 'P';

        public static bool IsDescription(this ICalculationItem item) => item?.ItemType == 'D';

        public static bool IsResource(this ICalculationItem item) => item?.ItemType == 'R';

        public static bool IsSalary(this ICalculationItem item) => item is IResource resource && resource.IsSalary;

        /// <summary>
        /// A change is a group marked as a change or a subcontractor change.
        /// </summary>
        public static bool IsChange(this ICalculationItem item)
        {
            return item is IGroup && (item.ItemSubType == ItemSubType.Change || item.ItemSubType == ItemSubType.SubcontractorChange);
        }

        /// <summary>
        /// An element that carries a code of its own, so it can stand for its posts as one item.
        /// </summary>
        public static bool IsBeElement(this ICalculationItem item)
        {
            return item.IsElement() && item is IHaveCode withCode && !string.IsNullOrEmpty(withCode.Code);
        }

        public static bool IsPercentageKind(IResource resource)
        {
            return resource.Kind == ResourceKind.Percentage || resource.Kind == ResourceKind.PercentageMaterial;
        }

        public static bool IsPercentageTimeKind(IResource resource)
        {
            return resource.Kind == ResourceKind.PercentageTime;
        }

        public static bool IsSubContractor(this IResource resource)
        {
            return resource.Kind == ResourceKind.SubContractor || resource.Kind == ResourceKind.InternalSubContractor;
        }

        /// <summary>
        /// Whether a resource is bought in whole units: not salary, a percentage or a subcontractor.
        /// </summary>
        public static bool CanRoundUp(this IResource resource)
        {
            return !resource.IsSalary && !IsPercentageKind(resource) && !IsPercentageTimeKind(resource) && !resource.IsSubContractor();
        }

        /// <summary>
        /// The resource's consumption in the whole calculation: the consumption of its in-edges that
        /// are not optional and not below an optional item.
        /// </summary>
        public static double GetConsumptionCalculated(IResource resource)
        {
            return resource.InEdges?.Where(e => !e.IsOptional && !e.IsConnectedToOptional()).Sum(e => e.Consumption) ?? 0;
        }

        /// <summary>
        /// The quantity to order: the one set by hand, else the calculated consumption.
        /// </summary>
        public static double GetConsumptionToOrder(IResource resource)
        {
            return resource.QuantityToOrder ?? GetConsumptionCalculated(resource);
        }

        public static string GetInEdgesSourceString(this ICalculationItem item)
        {
            if (item.InEdges == null)
            {
                return string.Empty;
            }

            return string.Join(", ", item.InEdges.Where(e => e.Source != null && !e.Source.IsRoot())
                                                 .Select(e => e.Source is IHaveNumber withNumber && !string.IsNullOrEmpty(withNumber.Number) ? withNumber.Number : e.Source.Name));
        }

        public static bool NsCodeContains(this ICalculationItem item, string code)
        {
            string itemCode = item is IHaveCode withCode ? withCode.Code : (item as IResource)?.Code;
            return !string.IsNullOrEmpty(itemCode) && !string.IsNullOrEmpty(code) && itemCode.IndexOf(code, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        #region Markup

        /// <summary>
        /// The markup item of the advanced markups (ProfitsAdvancedModeData) for a number part, or null.
        /// </summary>
        public static MarkupItem GetMarkupItem(this ICalculationItem item, string number)
        {
            var data = item?.CalculationSettings?.ProfitsAdvancedModeData;
            if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(number))
            {
                return null;
            }

            return CalculationMarkup.Load(data).GetMarkupItem(number);
        }

        /// <summary>
        /// The markup of the item's resource kind in the markup item; the simple percentage when the
        /// markup item has none for it.
        /// </summary>
        public static double ProfitPercentageAdvanced(this ICalculationItem item, MarkupItem markupItem)
        {
            if (markupItem != null && item is IResource resource)
            {
                var markup = markupItem.GetMarkup(resource.Kind);
                if (markup.HasValue)
                {
                    return markup.Value;
                }
            }

            return item.ProfitPercentageSimple();
        }

        /// <summary>
        /// The item's own profit, else for a resource the settings' profit for its kind, else 0.
        /// </summary>
        public static double ProfitPercentageSimple(this ICalculationItem item)
        {
            if (item.Profit.HasValue)
            {
                return item.Profit.Value;
            }

            var settings = item.CalculationSettings;
            if (!(item is IResource resource) || settings == null)
            {
                return 0;
            }

            switch (resource.Kind)
            {
                case ResourceKind.Salary:
                case ResourceKind.PercentageTime:
                    return settings.ProfitSalary ?? 0;
                case ResourceKind.SubContractor:
                case ResourceKind.InternalSubContractor:
                    return settings.ProfitSubContractor ?? 0;
                case ResourceKind.Machine:
                    return settings.ProfitMachine ?? 0;
                case ResourceKind.Miscellaneous:
                    return settings.ProfitMiscellaneous ?? 0;
                case ResourceKind.SupportingMaterial:
                    return settings.ProfitSupportingMaterial ?? 0;
                case ResourceKind.FasteningMaterial:
                    return settings.ProfitFastener ?? 0;
                default:
                    return settings.ProfitMaterial ?? 0;
            }
        }

        #endregion

        /// <summary>
        /// Whether a unit means hours (t, h, time, timer, tim, hour, hours).
        /// </summary>
        public static bool UnitIsHours(this string unit)
        {
            switch (unit?.Trim().TrimEnd('.').ToLowerInvariant())
            {
                case "t":
                case "h":
                case "time":
                case "timer":
                case "tim":
                case "hour":
                case "hours":
                    return true;
                default:
                    return false;
            }
        }

        public static double GetRate(this ICalculationEdge edge)
        {
            return edge.Target?.Rate ?? 0;
        }

        /// <summary>
        /// Where a post's price comes from: its origin, or nothing for a post priced in the calculation.
        /// </summary>
        public static string GetPriceSource(this IPost post)
        {
            return post.OriginType == OriginType.None ? string.Empty : post.OriginType.ToString();
        }

        #region Display descriptions

        /// <summary>
        /// Builds the item's description as plain text and as RTF: the description and/or the user
        /// description, one paragraph each.
        /// </summary>
        public static void SetDisplayDescription(this ICalculationItemWithNumber item, ref string rtf, ref string text, bool includeDescription, bool includeUserDescription)
        {
            var parts = new[]
            {
                includeDescription ? item.Description : null,
                includeUserDescription ? item.UserDescription : null
            };

            text = string.Join(Environment.NewLine, parts.Where(p => !string.IsNullOrWhiteSpace(p)));
            rtf = ToRtf(text);
        }

        /// <summary>
        /// Builds the display description (when missing or when forced) and the same text followed by
        /// the external comment.
        /// </summary>
        public static void SetDisplayDescriptionWithExternalComment(this ICalculationItemWithNumber item, ref string rtfWithComment, ref string textWithComment, ref string rtf, ref string text, bool force)
        {
            if (force || string.IsNullOrEmpty(text))
            {
                item.SetDisplayDescription(ref rtf, ref text, true, true);
            }

            textWithComment = string.IsNullOrWhiteSpace(item.ExternalComment)
                ? text
                : string.IsNullOrEmpty(text) ? item.ExternalComment : text + Environment.NewLine + item.ExternalComment;
            rtfWithComment = ToRtf(textWithComment);
        }

        private static string ToRtf(string text)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi ");
            foreach (char c in text.Replace("\r\n", "\n"))
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    rtf.Append('\\').Append(c);
                }
                else if (c == '\n')
                {
                    rtf.Append(@"\par ");
                }
                else if (c > 127)
                {
                    rtf.Append(@"\u").Append((int)c).Append('?');
                }
                else
                {
                    rtf.Append(c);
                }
            }

            return rtf.Append('}').ToString();
        }

        #endregion
    }
}
