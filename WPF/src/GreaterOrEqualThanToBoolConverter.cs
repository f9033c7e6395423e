/*
 * Compares a value with the parameter by parsing both as text, trying Int64, then Double, then
 * Decimal. It returns the first successful comparison XORed with Invert. For example, 3 against 5
 * gives false, or true when Invert is set.
 */
using System;
using System.Windows;

namespace WPF
{
    /// <summary>
    /// Returns whether the value is greater than or equal to the parameter (optionally inverted).
    /// Returns null if either is null or cannot be compared as a number.
    /// </summary>
    public class GreaterOrEqualThanToBoolConverter : OneWayValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GreaterOrEqualThanToBoolConverter"/> class.
        /// </summary>
        public GreaterOrEqualThanToBoolConverter()
        {
            // set defaults
            Invert = false;
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
                return null;

            // Trying Int64 first keeps whole numbers exact. For example, "9007199254740993" and
            // "9007199254740992" would compare as equal once both were parsed as doubles.
            if (Int64.TryParse(value.ToString(), out Int64 v1Int) && Int64.TryParse(parameter.ToString(), out Int64 v2Int))
                return (v1Int >= v2Int) ^ Invert;
            if (Double.TryParse(value.ToString(), out Double v1Dbl) && Double.TryParse(parameter.ToString(), out Double v2Dbl))
                return (v1Dbl >= v2Dbl) ^ Invert;
            // Decimal is reached only when Double parsing fails for at least one side; if all
            // three parses fail, the result is null.
            if (Decimal.TryParse(value.ToString(), out Decimal v1Dec) && Decimal.TryParse(parameter.ToString(), out Decimal v2Dec))
                return (v1Dec >= v2Dec) ^ Invert;
            return null;
        }
    }
}
