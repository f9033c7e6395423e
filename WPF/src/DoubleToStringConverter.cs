/*
 * Formats numbers as text and parses edited text back to a double. Both directions replace the
 * binding's culture with the thread's current culture. When SeparatorIndependent is set, parsing
 * can also accept the other of comma and dot as the decimal separator.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Data;

namespace WPF
{
    /// <summary>
    /// Converts a double to and from a string value. The converter parameter is used as format string.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleToStringConverter : BasicValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleToStringConverter"/> class.
        /// </summary>
        public DoubleToStringConverter()
        {
            // set defaults
            SeparatorIndependent = true;
        }

        /// <summary>
        /// Gets or sets whether 0 instead of null is returned for an empty value
        /// </summary>
        public bool IsNotNull { get; set; }

        /// <summary>
        /// Gets of sets whether the user can use either '.' or ',' in the value.
        /// </summary>
        public bool SeparatorIndependent { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or an empty string gives null, so a cleared value shows nothing.
            if (value == null || value.ToString() == "")
                return null;
            string format = null;
            if (parameter != null)
            {
                // The parameter is used as a standard or custom numeric format string.
                format = parameter.ToString();                
            }
            culture = Thread.CurrentThread.CurrentCulture; // Use the language pack's culture.
            // A non-double value is tried as a number first; if parsing fails, its own text is
            // shown unchanged.
            if(value is double)
            {
                var d = (double)value;
                // For example, 1234.5 with format "N1" under an English (United States) culture
                // gives "1,234.5".
                if (!string.IsNullOrEmpty(format))
                    return d.ToString(format, culture);
                return d.ToString(culture);
            }
            else if(double.TryParse(value.ToString(), out double result))
            {
                if (!string.IsNullOrEmpty(format))
                    return result.ToString(format, culture);
                return result.ToString(culture);
            }
            return value.ToString();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Blank or whitespace text becomes 0 when IsNotNull is set and null otherwise, which
            // suits non-nullable and nullable targets respectively.
            if (string.IsNullOrWhiteSpace((string)value))
            {
                if (IsNotNull)
                    return 0.0;
                return null;
            }


            double result;
            culture = Thread.CurrentThread.CurrentCulture;

            var stringValue = value.ToString();
            // The first attempt uses the culture's own separators and allows group separators and
            // surrounding spaces. With SeparatorIndependent, a group separator not followed by
            // exactly three digits, as in "1,5" under en-US, is read as a decimal one by the retry.
            var groupStyle = SeparatorIndependent && Regex.IsMatch(stringValue, Regex.Escape(culture.NumberFormat.NumberGroupSeparator) + @"(?!\d{3}(\D|$))") ? NumberStyles.None : NumberStyles.AllowThousands;
            if (double.TryParse(stringValue, NumberStyles.Float | groupStyle | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, culture, out result))
                return result;
            if (SeparatorIndependent)
            {
                string[] sepCandidates = new[] { ",", "." };
                string currSep = culture.NumberFormat.NumberDecimalSeparator;
                // The new culture object is a separate copy, so changing its separator leaves the
                // thread's culture untouched.
                var newCulture = new CultureInfo(culture.Name, true);
                // The retry uses whichever of "," and "." is not the current separator. If the
                // culture's separator is ",", the retry uses "."; if it is neither character, ","
                // is chosen.
                newCulture.NumberFormat.NumberDecimalSeparator = sepCandidates.Except(new[] { currSep }).First();
                culture = newCulture;                
                if (double.TryParse(stringValue, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, culture, out result))
                    return result;
            }
            // Text that fails both attempts gives null instead of throwing.
            return null;
        }
    }
}
