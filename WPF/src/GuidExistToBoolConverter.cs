/*
 * Multi-binding converter that reports whether the first bound value is in the second bound
 * collection. A Guid paired with a HashSet<Guid> uses the typed set lookup, any other pairing
 * falls back to IList.Contains, and everything else yields false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace WPF
{
	public class GuidExistToBoolConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values != null && values.Length >= 2)
			{
				if (values[0] is Guid && values[1] is HashSet<Guid>)
				{
					return (values[1] as HashSet<Guid>).Contains((Guid)values[0]);
				}
				else if (values[1] is IList)
				{
					return (values[1] as IList).Contains(values[0]);
				}
			}

			return false;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
