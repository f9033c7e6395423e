/*
 * Maps an image path to the HoverImage of a new ImageButtonData whose Image is set to that path.
 * Null stays null, non-string values pass through, and ConvertBack returns its input unchanged.
 */
using System;
using System.Windows.Data;

namespace WPF
{
    [ValueConversion(typeof(object), typeof(string))]
    public class PngPathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            if (value is string)
                return new ImageButtonData { Image = value as string }.HoverImage;
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
