/*
 * Returns the member of the bound object named by the converter parameter's text, looked up
 * through Getter.GetPropertyOfObject, or null when no parameter is given.
 */
using System;
using System.Globalization;
using Qualeria.Utilities;

namespace WPF
{
	public class PropertyPathToObjectConverter : OneWayValueConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter is null) return null;

			return Getter.GetPropertyOfObject(value, parameter.ToString());
		}
	}
}
