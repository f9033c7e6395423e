/*
 * Formats an integer as text in the thread's current culture and parses edited text back; the
 * converter parameter is used as format string, as in DoubleToStringConverter.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Data;

namespace WPF
{
    [ValueConversion(typeof(int), typeof(string))]
    public class IntToStringConverter : BasicValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value.ToString() == "")
                return null;
            culture = Thread.CurrentThread.CurrentCulture;
            if (value is int i)
                return parameter != null ? i.ToString(parameter.ToString(), culture) : i.ToString(culture);
            return value.ToString();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Blank or unparsable text gives null.
            if (string.IsNullOrWhiteSpace((string)value))
                return null;
            if (int.TryParse(value.ToString(), NumberStyles.Integer | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, Thread.CurrentThread.CurrentCulture, out int result))
                return result;
            return null;
        }
    }
}
