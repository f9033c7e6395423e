/*
 * Two converters turn a bound value into a bool that means "empty": null, a value whose ToString()
 * is empty, or a NotSelectedListItem when the converter parameter is the text
 * "NotSelectedListItem". IsNullConverter returns !Invert for an empty value and Invert otherwise;
 * IsNotNullConverter returns the opposite.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WPF
{
	[ValueConversion(typeof(object), typeof(bool))]
	public class IsNullConverter : OneWayValueConverter
	{
		public IsNullConverter()
		{
			Invert = false;
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return !Invert;
			}
			else
			{
				// A NotSelectedListItem is never judged by its text; it counts as empty only when
				// the parameter asks for it, so parameter "NotSelectedListItem" with Invert false
				// gives true.
				var noSelect = value as NotSelectedListItem;
				if (noSelect == null && string.IsNullOrEmpty(value.ToString()))
				{
					return !Invert;
				}
				if (noSelect != null && (parameter != null && parameter.ToString() == "NotSelectedListItem"))
				{
					return !Invert;
				}
			}

			return Invert;
		}
	}

	[Obsolete]
	public class IsNotNullConverter : OneWayValueConverter
	{
		public IsNotNullConverter()
		{
			Invert = false;
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return Invert;
			}
			else
			{
				var noSelect = value as NotSelectedListItem;
				if (noSelect == null && string.IsNullOrEmpty(value.ToString()))
				{
					return Invert;
				}
				if (noSelect != null && (parameter != null && parameter.ToString() == "NotSelectedListItem"))
				{
					return Invert;
				}		
			}

			return !Invert;
		}
	}
}
