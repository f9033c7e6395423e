/*
 * Treats calculation edges as equal when they share a TargetID, whatever their other members, so
 * one edge is kept per target.
 */
using System.Collections.Generic;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Comparers
{
    public class UniqueTargetEqualityComparer : IEqualityComparer<ICalculationEdge>
    {
        public bool Equals(ICalculationEdge x, ICalculationEdge y)
        {
            return x.TargetID == y.TargetID;
        }

        public int GetHashCode(ICalculationEdge obj)
        {
            // The hash uses only TargetID, matching Equals.
            return obj.TargetID.GetHashCode();
        }
    }
}
