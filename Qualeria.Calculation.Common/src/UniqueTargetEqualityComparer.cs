using Qualeria.Calculation.Common.Interfaces;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// This class is needed after function GetAllDescendantGroupEdges()
    /// where same Tag might have repeated same Posts appearing
    /// </summary>
    public class UniqueTargetEqualityComparer : IEqualityComparer<ICalculationEdge>
    {
        public bool Equals(ICalculationEdge x, ICalculationEdge y)
        {
            return x.TargetID == y.TargetID;
        }

        public int GetHashCode(ICalculationEdge obj)
        {
            return obj.TargetID.GetHashCode();
        }
    }
}
