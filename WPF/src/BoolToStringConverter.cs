/*
 * Turns a boolean into one of two labels and parses those labels back. The default labels are
 * looked up by resource key when the converter is constructed. The inherited Invert flag is never
 * consulted here.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WPF
{
    /// <summary>
    /// Converts a string to and from a boolean value.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(string))]
    public class BoolToStringConverter : BasicValueConverter
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="BoolToStringConverter"/> class.
        /// </summary>
        public BoolToStringConverter()
        {
            // set defaults
            this.TrueString = Localization.LocalizationResourceFactory.Get("Common_Yes");// "Yes";
            // Both defaults are fetched once, in the constructor, so they reflect the language
            // active when the converter is created.
            this.FalseString = Localization.LocalizationResourceFactory.Get("Common_No_1");// "No";
        }

        /// <summary>
        /// String to use when the input is <c>true</c>
        /// </summary>
        public string TrueString { get; set; }

        /// <summary>
        /// String to use when the input is <c>false</c>
        /// </summary>
        public string FalseString { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-boolean input, including null, gives null rather than a label.
            if (value is bool)
            {
                if (!(bool)value)
                    return FalseString;
                else
                    return TrueString;
            }
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsing back needs two distinct, non-empty labels; if the labels were equal the text
            // could not tell which value it came from, so null is returned. Matching is exact, so
            // "yes" does not match "Yes", and unmatched text also gives null.
            if (value != null && !string.IsNullOrEmpty(TrueString) && !string.IsNullOrEmpty(FalseString) && TrueString != FalseString)
            {
                if (FalseString == value.ToString())
                    return false;
                else if (TrueString == value.ToString())
                    return true;
            }
            return null;
        }
    }
}
