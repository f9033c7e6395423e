/*
 * Two comparisons against an integer parameter: one on the length of the value's text, the other
 * on the value itself read as an Int32. A null or unparsable argument is caught and yields false,
 * so the binding always receives a boolean.
 */
using System;

namespace WPF
{
    public class LongerThanConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value != null)
            {
                try
                {
                    // For example, "hello" with parameter "3" gives 5 > 3, which is true.
                    int actualLength = value.ToString().Length;
                    int compareValue = System.Convert.ToInt32(parameter.ToString());
                    return (actualLength > compareValue);
                }
                catch
                {
                    ;
                }
            }
            return false;
        }
    }

    public class LargerThanConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Only whole numbers convert: "2.5" throws and gives false, and a null value also
                // ends in the catch with false.
                int actualLength = System.Convert.ToInt32(value.ToString());
                int compareValue = System.Convert.ToInt32(parameter.ToString());
                return (actualLength > compareValue);
            }
            catch
            {
                ;
            }
            return false;
        }
    }
}
