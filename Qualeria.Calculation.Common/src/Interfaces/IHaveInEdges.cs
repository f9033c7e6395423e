/*
 * Exposes the incoming calculation edges together with InEdgesSourceString, both read-only.
 */
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveInEdges
    {
        IEnumerable<ICalculationEdge> InEdges { get; }

        string InEdgesSourceString { get; }
    }
}
