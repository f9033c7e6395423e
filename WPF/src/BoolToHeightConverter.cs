/*
 * Collapses an element's height to 0 when the flag is false and otherwise returns NaN, which WPF
 * treats as automatic sizing. Non-boolean input also gives NaN, and Invert is ignored.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace WPF
{
    /// <summary>
    /// Converts a height to and from a boolean value.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(double))]
    public class BoolToHeightConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return (bool)value ? Double.NaN : 0;
            }

            return Double.NaN;
        }
    }

}
