/*
 * ANDs several bound values into one visibility. Booleans count as themselves, visibilities count
 * as true only when Visible, and any other value, including null, is skipped. An empty array
 * therefore gives Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WPF
{
    public class MultiBoolToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = true;
            foreach (object val in values)
            {
                if (val is Boolean)
                    result = result && ((Boolean)val);
                if (val is Visibility)
                    result = result && ((Visibility)val) == Visibility.Visible;
            }
            return result ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
