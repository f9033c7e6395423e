/*
 * Builds new MenuItem objects through a chain of overloads. Each overload fills in one default and
 * passes on to the four-argument version, which is the only one that creates the item.
 */
using Qualeria.Calculation.Common.Menu;

using System.Collections.ObjectModel;

namespace Qualeria.Calculation.Common.Menu
{
	public class ZenvoriaMenuItemFactory
	{
		public static MenuItem ZenvoriaMenuItem()
		{
			return ZenvoriaMenuItem(ZenvoriaMenuItemTypes.Generic);
		}

		public static MenuItem ZenvoriaMenuItem(ZenvoriaMenuItemTypes type)
		{
			return ZenvoriaMenuItem(type, null);
		}

		public static MenuItem ZenvoriaMenuItem(ZenvoriaMenuItemTypes type, string name)
		{
			return ZenvoriaMenuItem(type, name, null);
		}

		/// <summary>
		/// Every item starts expanded with an empty SubItems collection, so children can be added
		/// without a null check. The level defaults to 1.
		/// </summary>
		public static MenuItem ZenvoriaMenuItem(ZenvoriaMenuItemTypes type, string name, string number, int level = 1)
		{
			return new MenuItem
			{
				Type = type,
				Name = name,
				Number = number,
				IsExpanded = true,
				Level = level,
				SubItems = new ObservableCollection<MenuItem>()
			};
		}
	}
}
