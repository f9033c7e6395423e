using Qualeria.Calculation.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// This class is needed after function GetAllDescendantGroupEdges()
    /// where same Tag might have repeated same Posts appearing
    /// </summary>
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
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + obj.ObjectID.GetHashCode();
                hash = hash * 23 + obj.GroupAssignedTagID.GetHashCode();
                return hash;
            }

        }
    }
}
