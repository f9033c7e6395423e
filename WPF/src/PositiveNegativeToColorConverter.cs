/*
 * Picks a color from a number's sign: negative values get NegativeColor (red by default), zero and
 * positive values get PositiveColor (black by default), and null or non-numeric input gets
 * Colors.Black.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace WPF
{
	public class PositiveNegativeToColorConverter : OneWayValueConverter
	{
		public Color PositiveColor { get; set; }
		public Color NegativeColor { get; set; }

		public PositiveNegativeToColorConverter()
			: base()
		{
			PositiveColor = Colors.Black;
			NegativeColor = Colors.Red;
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is null) return Colors.Black;

			if (value is long)
			{
				var aLong = (long)value;
				return (aLong < 0) ? NegativeColor : PositiveColor;
			}
			else if (value is double)
			{
				var aDouble = (double)value;
				return (aDouble < 0) ? NegativeColor : PositiveColor;
			}
			
			// Other types, such as a boxed int or decimal, are judged by their ToString() text
			// parsed in the current culture, so a boxed int -5 becomes "-5" and picks
			// NegativeColor.
			if(double.TryParse(value.ToString(), out double doubleValue))
			{
				return (doubleValue < 0) ? NegativeColor : PositiveColor;
			}
			else if(decimal.TryParse(value.ToString(), out decimal decimalValue))
			{
				return (decimalValue < 0) ? NegativeColor : PositiveColor;
			}
			else if(long.TryParse(value.ToString(), out long longValue))
			{
				return (longValue < 0) ? NegativeColor : PositiveColor;
			}

			return Colors.Black;
		}
	}
}
