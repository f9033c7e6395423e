/*
 * Maps a boolean to one of two configurable brushes and back. Invert is applied in both
 * directions, so inverting and converting back returns the original value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace WPF
{
    /// <summary>
    /// Converts a Brush to and from a boolean value.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Brush))]
    public class BoolToBrushConverter : BasicValueConverter
    {
        /// <summary>
        /// The defaults are black for true and white for false; bindings can replace either brush.
        /// </summary>
        public BoolToBrushConverter()
        {
            TrueBrush = Brushes.Black;
            FalseBrush = Brushes.White;
        }

        /// <summary>
        /// Brush to use when the input is <c>true</c>
        /// </summary>
        public Brush TrueBrush { get; set; }

        /// <summary>
        /// Brush to use when the input is <c>false</c>
        /// </summary>
        public Brush FalseBrush { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is cast directly, so a null or non-boolean input throws instead of
            // choosing a brush.
            var val = (bool)value;

            if (Invert)
                val = !val;

            if (!val)
                return FalseBrush;
            else
                return TrueBrush;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This comparison is by reference. Only the very TrueBrush instance counts as true;
            // any other brush, even one of the same colour, reads as false before inversion.
            var val = value == TrueBrush;

            if (Invert)
                val = !val;

            return val;
        }
    }
}
