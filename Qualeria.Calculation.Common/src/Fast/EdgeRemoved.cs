/*
 * Operation over a calculation edge with two options, defaulting to RemoveEdgeOnly off and
 * Calculate on.
 */
using Newtonsoft.Json;
using Qualeria.Calculation.Common.Interfaces;

// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Fast
{
    public  class EdgeRemoved : OperationBase<ICalculationEdge>
    {
        public bool RemoveEdgeOnly { get; set; } = false;
        public bool Calculate { get; set; } = true;
    }
}
