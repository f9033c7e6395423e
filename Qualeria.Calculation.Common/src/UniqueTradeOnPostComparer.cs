/*
 * Treats two posts as duplicates when NumberTool returns the same chapter number part for both,
 * with identical flags on each side.
 */
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common
{
    public class UniqueTradeOnPostComparer : IEqualityComparer<IPost>
    {
        public bool Equals(IPost x, IPost y)
        {
            return NumberTool.GetPostNumberPartValue(x, ZenvoriaMenuItemTypes.Chapter, true, false) == NumberTool.GetPostNumberPartValue(y, ZenvoriaMenuItemTypes.Chapter, true, false);
        }

        public int GetHashCode(IPost post)
        {
            // Hashes the same chapter value that Equals compares, so equal posts always share a
            // hash code.
            return NumberTool.GetPostNumberPartValue(post, ZenvoriaMenuItemTypes.Chapter, true, false).GetHashCode();
        }
    }
}
