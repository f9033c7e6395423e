using System;
using System.Linq;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Models;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Common.Utils
{
    public class NumberTool
    {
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

        public static string GetPostNumberPartValue(IHaveNumber item, ZenvoriaMenuItemTypes type, bool trimZeros = false, bool ignoreIfTemplate = false)
        {
            if (type == ZenvoriaMenuItemTypes.noce)
                return null;
            NumberFormatType typ = type.ConvertToNumberFormatType();
            return GetPostNumberPartValue(item, typ, trimZeros, ignoreIfTemplate);
        }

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
            if (Int32.TryParse(part.Code, out int numPart))
            {
                return string.Format((part.Type == NumberFormatType.Series) ? "{0:D3}" : "{0:D2}", numPart);
            }
            else
            {
                return part.Code;
            }
        }

        #endregion Postnummer
    }
}
