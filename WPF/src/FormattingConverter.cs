/*
 * Value converter that formats a bound value using the converter parameter as a composite format
 * string, and converts edited values back with the target type's TypeConverter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace WPF
{
    public class FormattingConverter : BasicValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                string format = parameter.ToString();
                if (!string.IsNullOrEmpty(format))
                {
                    // For example, the format "{0:N2}" with 1234.5 under the en-US culture gives
                    // "1,234.50"; a null or empty parameter falls back to ToString.
                    return string.Format(culture, format, value);
                }
            }
            return value != null ? value.ToString() : string.Empty;
        }

        public override object ConvertBack(object value,  Type targetType, object parameter, CultureInfo culture)
        {
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(targetType);
            object cnvValue = null;

            // Returns null when the target type's converter cannot read the value's type; "12"
            // bound back to an int yields 12 through Int32Converter.
            if (converter.CanConvertFrom(value.GetType()))
            {
                cnvValue = converter.ConvertFrom(value);
            }

            return cnvValue;
        }
    }
}
