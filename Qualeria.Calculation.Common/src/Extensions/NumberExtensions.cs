/*
 * Converts between the menu level enum ZenvoriaMenuItemTypes and the number part enum
 * NumberFormatType in both directions, and passes post number part updates straight to NumberTool.
 * The two switch methods do not undo each other for every value: Custom3 goes to Name and comes
 * back as Custom, and All goes to ZenvoriaMenuItemType and comes back as IsUnassigned.
 */
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Utils;

namespace Qualeria.Calculation.Common.Extensions
{
    /// <summary>
    /// Number parts of items, and the conversions between the menu level types and the number part types: the types both know map
    /// to each other, the custom menu levels to the named number part.
    /// </summary>
    public static class NumberExtensions
    {
        /// <summary>
        /// Adds nothing of its own: the item, type, value and format go unchanged to
        /// NumberTool.SetPostNumberPart, and that call's string is returned.
        /// </summary>
        public static string SetPostNumberPart(this IHaveNumber item, NumberFormatType type, string value, NumberFormat format)
        {
            return NumberTool.SetPostNumberPart(item, type, value, format);
        }

        public static NumberFormatType ConvertToNumberFormatType(this ZenvoriaMenuItemTypes type)
        {
            switch (type)
            {
                case ZenvoriaMenuItemTypes.BuildingPart:
                    return NumberFormatType.BuildingPart;
                case ZenvoriaMenuItemTypes.Chapter:
                    return NumberFormatType.Chapter;
                case ZenvoriaMenuItemTypes.Floor:
                    return NumberFormatType.Floor;
                case ZenvoriaMenuItemTypes.Place:
                    return NumberFormatType.Place;
                case ZenvoriaMenuItemTypes.Process:
                    return NumberFormatType.Process;
                case ZenvoriaMenuItemTypes.MainGroup:
                    return NumberFormatType.MainGroup;
                case ZenvoriaMenuItemTypes.Element:
                    return NumberFormatType.Element;
                // All six custom levels share the Name part, so once converted it can no longer be
                // told which custom level an item came from.
                case ZenvoriaMenuItemTypes.Custom:
                case ZenvoriaMenuItemTypes.Custom2:
                case ZenvoriaMenuItemTypes.Custom3:
                case ZenvoriaMenuItemTypes.Custom4:
                case ZenvoriaMenuItemTypes.Custom5:
                case ZenvoriaMenuItemTypes.Custom6:
                    return NumberFormatType.Name;
                // Every other menu type, for example All, Generic or IsUnassigned, lands here and
                // gets ZenvoriaMenuItemType rather than an exception.
                default:
                    return NumberFormatType.ZenvoriaMenuItemType;
            }
        }

        public static ZenvoriaMenuItemTypes ConvertToMenuItemType(this NumberFormatType type)
        {
            switch (type)
            {
                case NumberFormatType.BuildingPart:
                    return ZenvoriaMenuItemTypes.BuildingPart;
                case NumberFormatType.Chapter:
                    return ZenvoriaMenuItemTypes.Chapter;
                case NumberFormatType.Floor:
                    return ZenvoriaMenuItemTypes.Floor;
                case NumberFormatType.Place:
                    return ZenvoriaMenuItemTypes.Place;
                case NumberFormatType.Process:
                    return ZenvoriaMenuItemTypes.Process;
                case NumberFormatType.MainGroup:
                    return ZenvoriaMenuItemTypes.MainGroup;
                case NumberFormatType.Element:
                    return ZenvoriaMenuItemTypes.Element;
                // Name always maps back to the first custom level, Custom, never to Custom2
                // through Custom6.
                case NumberFormatType.Name:
                    return ZenvoriaMenuItemTypes.Custom;
                // Any format type without a menu level, including ZenvoriaMenuItemType, returns
                // IsUnassigned.
                default:
                    return ZenvoriaMenuItemTypes.IsUnassigned;
            }
        }
    }
}
