/*
 * Formats a decimal as text in the thread's current culture and parses edited text back; the
 * converter parameter is used as format string, as in DoubleToStringConverter.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Data;

namespace WPF
{
    [ValueConversion(typeof(decimal), typeof(string))]
    public class DecimalToStringConverter : BasicValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value.ToString() == "")
                return null;
            culture = Thread.CurrentThread.CurrentCulture;
            if (value is decimal d)
                return parameter != null ? d.ToString(parameter.ToString(), culture) : d.ToString(culture);
            return value.ToString();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Blank or unparsable text gives null.
            if (string.IsNullOrWhiteSpace((string)value))
                return null;
            if (decimal.TryParse(value.ToString(), NumberStyles.Number, Thread.CurrentThread.CurrentCulture, out decimal result))
                return result;
            return null;
        }
    }
}
