/*
 * Treats two selected tags as equal only when both their object ID and group-assigned tag ID
 * match, and hashes those same two values so that hash sets and dictionaries agree with Equals.
 */
using System.Collections.Generic;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Comparers
{
    public class UniqueSelectedTagComparer : IEqualityComparer<ISelectedTag>
    {
        public bool Equals(ISelectedTag x, ISelectedTag y)
        {
            if (x.ObjectID.Equals(y.ObjectID))
            {
                return x.GroupAssignedTagID.Equals(y.GroupAssignedTagID);
            }
            return false;
        }

        public int GetHashCode(ISelectedTag obj)
        {
            // Unchecked arithmetic lets the multiply-and-add wrap on overflow instead of throwing.
            unchecked
            {
                var hash = 17;

                hash = hash * 23 + obj.ObjectID.GetHashCode();
                hash = hash * 23 + obj.GroupAssignedTagID.GetHashCode();
                return hash;
            }
        }
    }
}
