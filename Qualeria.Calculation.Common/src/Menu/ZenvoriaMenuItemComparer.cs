/*
 * Treats two menu items as equal when their Number strings match, and hashes on Number to agree
 * with that.
 */
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Menu
{
	public class ZenvoriaMenuItemComparer : IEqualityComparer<MenuItem>
	{
		public bool Equals(MenuItem x, MenuItem y)
		{
			return x.Number == y.Number;
		}

		public int GetHashCode(MenuItem obj)
		{
			return obj.Number.GetHashCode();
		}
	}

}
