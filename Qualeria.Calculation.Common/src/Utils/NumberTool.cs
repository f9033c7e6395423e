/*
 * Reads and writes the typed parts (Type, Code, Index) of a post number kept in
 * NumberDetails.Parts, and builds the formatted number from them. The read methods return the
 * first part of a requested type, and menu item types are first converted to number format types.
 * SetPostNumberPart is the single writer: it updates or adds a part and then re-indexes every part
 * to its position in the NumberFormat. SetPostNumber adds the chapter part and hands over to
 * SetNumberSeriesPartForPost. That method sets the level and element parts, then picks the series
 * counter from siblings that share every part before the series, and formats the result.
 */
using System;
using System.Linq;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Common.Utils
{
    public class NumberTool
    {
        /// <summary>
        /// Sentinel returned by GetPostNumberPartValue when the item has number details but no part
        /// of the requested type; SetNumberSeriesPartForPost and SetLevelPart skip values equal to
        /// it.
        /// </summary>
        public const string INVALID_POSTNUMBER_PART = "-9";
        #region Postnummer

        public static NumberPart GetPostNumberPart(IHaveNumber item, NumberFormatType type)
        {
            return GetPostNumberPart(item, type, out _);
        }

        public static NumberPart GetPostNumberPart(IHaveNumber item, ZenvoriaMenuItemTypes type, out int index)
        {
            NumberFormatType typ = type.ConvertToNumberFormatType();
            return GetPostNumberPart(item, typ, out index);
        }
        /// <summary>
        /// Returns null with index -1 when the item or its details are null or no part has the
        /// type; otherwise returns the first matching part and its stored Index.
        /// </summary>
        public static NumberPart GetPostNumberPart(IHaveNumber item, NumberFormatType type, out int index)
        {
            index = -1;
            if (item == null)
            {
                return null;
            }
            if (item.NumberDetails == null)
            {
                return null;
            }

            NumberPart part = item.NumberDetails.Parts.FirstOrDefault(p => p.Type == type);
            if (part != null)
                index = part.Index;
            return part;
        }

        /// <summary>
        /// A None menu type gives null here, not INVALID_POSTNUMBER_PART.
        /// </summary>
        public static string GetPostNumberPartValue(IHaveNumber item, ZenvoriaMenuItemTypes type, bool trimZeros = false, bool ignoreIfTemplate = false)
        {
            if (type == ZenvoriaMenuItemTypes.None)
                return null;
            NumberFormatType typ = type.ConvertToNumberFormatType();
            return GetPostNumberPartValue(item, typ, trimZeros, ignoreIfTemplate);
        }

        /// <summary>
        /// Null means there is no item or no details; INVALID_POSTNUMBER_PART means the details
        /// lack this type. With trimZeros the code goes through StringUtils.TrimZeros, which lets
        /// parts compare equal whatever their padding.
        /// </summary>
        public static string GetPostNumberPartValue(IHaveNumber item, NumberFormatType type, bool trimZeros = false, bool ignoreIfTemplate = false)
        {
            if (item == null || item.NumberDetails == null)
            {
                return null;
            }
            NumberPart part = item.NumberDetails.Parts.FirstOrDefault(i => i.Type == type);
            if (part != null)
            {
                if (trimZeros)
                    return StringUtils.TrimZeros(part.Code);
                else
                    return part.Code;
            }
            return INVALID_POSTNUMBER_PART;
        }

        /// <summary>
        /// Fills the three level numbers from the menu item's depth. A root item sets only level 1,
        /// a child sets level 2 and its parent's level 1, and any deeper item is treated as level
        /// 3, reading only its two nearest ancestors. A null item leaves the refs unchanged.
        /// </summary>
        private static void GetNumberPartsFromMenuItem(MenuItem selectedMenuItem, ref string level1Number, ref string level2Number, ref string level3Number)
        {
            if (selectedMenuItem == null)
                return;
            if (selectedMenuItem.Parent == null)
            {
                level1Number = selectedMenuItem.Number;
                level2Number = null;
                level3Number = null;
            }
            else if (selectedMenuItem.Parent.Parent == null)
            {
                level3Number = null;
                level2Number = selectedMenuItem.Number;
                level1Number = selectedMenuItem.Parent.Number;
            }
            else
            {
                level3Number = selectedMenuItem.Number;
                level2Number = selectedMenuItem.Parent.Number;
                level1Number = selectedMenuItem.Parent.Parent.Number;
            }

        }

        /// <summary>
        /// Concatenates the parts in Index order, writing "0" for an empty code and padding numeric
        /// codes through GetNumberString, then parses the result. Example: Chapter "1", Level "5"
        /// and Series "7" give "0105007", which parses to 105007. Returns null when there are no
        /// details, no parts (the empty string does not parse), a non-numeric code, or a result
        /// beyond the range of long.
        /// </summary>
        public static long? GetNumberAsLong(ICalculationItemWithNumber item)
        {
            if (item.NumberDetails != null)
            {
                string postNo = "";
                int count = item.NumberDetails.Parts.Count();
                foreach (NumberPart part in item.NumberDetails.Parts.OrderBy(a => a.Index))
                {
                    if (String.IsNullOrEmpty(part.Code))
                        postNo += "0";
                    else
                        postNo += GetNumberString(part);
                }
                long numAsLong = 0;
                if (long.TryParse(postNo, out numAsLong))
                {
                    return numAsLong;
                }
            }
            return null;
        }

        public static string GetNumberString(NumberPart part)
        {
            // D2 and D3 set minimum widths: "7" becomes "007" for Series and "07" otherwise, and
            // "123" stays "123". Codes that do not parse as int are returned unchanged.
            if (Int32.TryParse(part.Code, out int numPart))
            {
                return string.Format((part.Type == NumberFormatType.Series) ? "{0:D3}" : "{0:D2}", numPart);
            }
            else
            {
                return part.Code;
            }
        }

        /// <summary>
        /// Sets one part of the number details: an existing part gets the new code, a missing part is added when the format has its type.
        /// The parts get the positions of the format. Returns the number formatted by the format.
        /// </summary>
        public static string SetPostNumberPart(IHaveNumber item, NumberFormatType type, string value, NumberFormat format)
        {
            if (item.NumberDetails == null)
                item.NumberDetails = new NumberDetails();

            NumberPart part = item.NumberDetails.Parts.FirstOrDefault(p => p.Type == type);
            // An existing part is updated even when the format lacks its type; a new part is only
            // added when the format has that type.
            if (part != null)
                part.Code = value;
            else if (format.Parts.Any(p => p.Type == type))
                item.NumberDetails.Parts.Add(new NumberPart() { Type = type, Code = value });

            // Each part's Index becomes the position of its type in format.Parts, so insertion
            // order does not matter; a part whose type is absent from the format keeps its old
            // Index.
            foreach (NumberPart p in item.NumberDetails.Parts)
            {
                int index = format.Parts.FindIndex(f => f.Type == p.Type);
                if (index >= 0)
                    p.Index = index;
            }
            return item.NumberDetails.ToString(format);
        }

        /// <summary>
        /// Gives a post its level parts, its element part (the series of the element it belongs to, "0" when none) and the next free
        /// series number among its siblings with the same number before the series part.
        /// </summary>
        public static string SetNumberSeriesPartForPost(ICalculation calculation, NumberFormat format, ICalculationItemWithNumber item, string level1Number, string level2Number, string level3Number, string series, IEnumerable<ICalculationItem> siblings, bool useExistingCounter, bool setNumber)
        {
            // Level parts are only written when a menu root exists; SetLevelPart also skips None
            // levels and empty or sentinel values.
            if (calculation.MenuRoot != null)
            {
                SetLevelPart(item, calculation.MenuRoot.Level1, level1Number, format);
                SetLevelPart(item, calculation.MenuRoot.Level2, level2Number, format);
                SetLevelPart(item, calculation.MenuRoot.Level3, level3Number, format);
            }
            if (!string.IsNullOrEmpty(series) && series != INVALID_POSTNUMBER_PART)
                SetPostNumberPart(item, NumberFormatType.Element, series, format);

            int counter;
            NumberPart seriesPart = GetPostNumberPart(item, NumberFormatType.Series);
            // The counter is recomputed unless reuse is requested and the current series part
            // holds a positive integer.
            if (!useExistingCounter || seriesPart?.CodeInt == null || seriesPart.CodeInt <= 0)
            {
                // The parts before the series part make the prefix the series counts within
                var prefixTypes = format.Parts.TakeWhile(p => p.Type != NumberFormatType.Series).Select(p => p.Type).ToList();
                // Only siblings that implement IHaveNumber and have details count, and the item
                // itself is excluded. Prefix parts are compared after zero trimming, and a prefix
                // part missing on both sides matches through the sentinel. A sibling without a
                // series part counts as 0.
                var numbers = siblings
                    .OfType<IHaveNumber>()
                    .Where(s => s != item && s.NumberDetails != null && prefixTypes.All(t => GetPostNumberPartValue(s, t, true) == GetPostNumberPartValue(item, t, true)))
                    .Select(s => GetPostNumberPart(s, NumberFormatType.Series)?.CodeInt ?? 0);
                // Takes the highest sibling series plus one, without filling gaps. Siblings at 1,
                // 2 and 4 give 5, and no matching sibling gives 1.
                counter = numbers.Any() ? numbers.Max() + 1 : 1;
                SetPostNumberPart(item, NumberFormatType.Series, counter.ToString(), format);
            }
            else
            {
                counter = seriesPart.CodeInt.Value;
            }
            // Counter is stored in both branches, so it always mirrors the series part used for
            // the number.
            item.Counter = counter;

            string number = item.NumberDetails.ToString(format);
            // The formatted number is returned even when it is not written to the item.
            if (setNumber)
                item.Number = number;
            return number;
        }

        /// <summary>
        /// Numbers a post outside an element: its chapter, its menu level parts and its series among the siblings
        /// </summary>
        public static string SetPostNumber(ICalculation calculation, string chapterCode, string level1Number, string level2Number, string level3Number, string series, IPost post, IEnumerable<ICalculationItem> siblings, bool useExistingCounter, bool setNumber)
        {
            // The chapter is set first so it is already in place when the siblings' prefixes are
            // compared.
            if (!string.IsNullOrEmpty(chapterCode))
                SetPostNumberPart(post, NumberFormatType.Chapter, chapterCode, calculation.NumberFormat);
            return SetNumberSeriesPartForPost(calculation, calculation.NumberFormat, post, level1Number, level2Number, level3Number, series, siblings, useExistingCounter, setNumber);
        }

        /// <summary>
        /// Turns a menu level value into its number part, ignoring unset levels and empty or
        /// sentinel values.
        /// </summary>
        private static void SetLevelPart(IHaveNumber item, ZenvoriaMenuItemTypes levelType, string value, NumberFormat format)
        {
            if (levelType == ZenvoriaMenuItemTypes.None || string.IsNullOrEmpty(value) || value == INVALID_POSTNUMBER_PART)
                return;
            SetPostNumberPart(item, levelType.ConvertToNumberFormatType(), value, format);
        }

        #endregion Postnummer
    }
}
