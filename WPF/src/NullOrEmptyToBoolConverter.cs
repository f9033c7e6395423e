/*
 * Converts a bound value to a bool that means "null or empty". Null or an IEnumerable with no
 * first element gives !Invert, and a non-empty IEnumerable gives Invert; other objects are judged
 * by a Count property read through Getter.GetPropertyOfObject.
 */
using System;
using System.Collections;
using System.Globalization;
using Qualeria.Utilities;

namespace WPF
{
	public class NullOrEmptyToBoolConverter : OneWayValueConverter
	{
		public NullOrEmptyToBoolConverter()
		{
			Invert = false;
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return !Invert;
			}
			if (value is IEnumerable)
			{
				var enumerator = (value as IEnumerable).GetEnumerator();
				if (!enumerator.MoveNext())
				{
					return !Invert;
				}

				return Invert;
			}
			else
			{
				var value2 = Getter.GetPropertyOfObject(value, "Count") as int?;

				if (value2.HasValue)
				{
					return (value2.Value == 0) != Invert;
				}
			}

			return !Invert;
		}
	}
}
