/*
 * Treats posts as equal when the chapter part of their post number matches, read through
 * GetPostNumberPartValue with the same two flag arguments.
 */
using System.Collections.Generic;
using Qualeria.Calculation.Common.Interfaces;
using static Qualeria.Calculation.Common.Utils.NumberTool;
using Qualeria.Calculation.Common.Menu;

namespace Qualeria.Calculation.Common.Comparers
{
    public class UniqueTradeOnPostComparer : IEqualityComparer<IPost>
    {
        public bool Equals(IPost x, IPost y)
        {
            return GetPostNumberPartValue(x, ZenvoriaMenuItemTypes.Chapter, true, false) ==
                   GetPostNumberPartValue(y, ZenvoriaMenuItemTypes.Chapter, true, false);
        }

        public int GetHashCode(IPost post)
        {
            // The hash is taken from that same chapter value, so posts that compare equal always
            // share a hash.
            return GetPostNumberPartValue(post, ZenvoriaMenuItemTypes.Chapter, true, false).GetHashCode();
        }
    }
}
