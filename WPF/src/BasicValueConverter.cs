/*
 * Abstract base for the two-way converters here. Subclasses supply both directions and decide for
 * themselves whether to honour the shared Invert flag, because this class never applies it.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WPF
{
    /// <summary>
    /// Base class for value converters that can optionally invert their result.
    /// </summary>
    public abstract class BasicValueConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Gets or sets whether the conversion result is inverted.
        /// </summary>
        public bool Invert { get; set; }
    }
}
