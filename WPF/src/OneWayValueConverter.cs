/*
 * Base classes for converters that only work from source to target. Both throw on ConvertBack, so
 * a two-way binding fails with an exception rather than writing back a value.
 */
using System;
using System.Windows.Data;

namespace WPF
{
    /// <summary>
    /// Provides safety by being able to explicitly declare that a converter is unable to convert back.
    /// </summary>
    public abstract class OneWayValueConverter : BasicValueConverter
    {
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("This is a one-way value converter. ConvertBack method is not supported.");
        }
    }

    /// <summary>
    /// Unlike OneWayValueConverter, this class does not derive from BasicValueConverter, so
    /// multi-value subclasses get no Invert flag.
    /// </summary>
    public abstract class OneWayMultiValueConverter : IMultiValueConverter
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("This is a one-way value converter. ConvertBack method is not supported.");
        }
    }
}
