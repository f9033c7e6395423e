/*
 * Two-way converter between byte counts and whole megabytes, where 1 MB is 1048576 bytes. It
 * accepts a boxed int or long, or text parsed with thousands separators in the current culture,
 * and returns 0 for null or unparsable input.
 */
using System;
using System.Globalization;

namespace WPF
{
	public class BytestoMBConverter : BasicValueConverter
	{
		private const int MB = 1048576;

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is null) return (int)0;

			if (value is int)
			{
				var intValue = (int)value;
				// Integer division truncates, so 1572864 bytes gives 1 and anything under 1048576
				// gives 0.
				return intValue / MB;
			}
			else if (value is long)
			{
				var longValue = (long)value;
				return longValue / MB;
			}
			else if (int.TryParse(value.ToString(), NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out int intValue))
			{
				return intValue / MB;
			}
			else if (long.TryParse(value.ToString(), NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out long longValue))
			{
				return longValue / MB;
			}

			return (int)0;
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is null) return (int)0;

			if (value is int)
			{
				var intValue = (int)value;
				var bytes = (long)intValue * MB;
				return bytes >= int.MinValue && bytes <= int.MaxValue ? (object)(int)bytes : bytes;
			}
			else if (value is long)
			{
				var longValue = (long)value;
				return longValue * MB;
			}
			else if (int.TryParse(value.ToString(), NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out int intValue))
			{
				var bytes = (long)intValue * MB;
				return bytes >= int.MinValue && bytes <= int.MaxValue ? (object)(int)bytes : bytes;
			}
			else if (long.TryParse(value.ToString(), NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out long longValue))
			{
				return longValue * MB;
			}

			return (int)0;
		}
	}
}
