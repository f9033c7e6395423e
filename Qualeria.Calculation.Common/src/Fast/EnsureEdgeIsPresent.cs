/*
 * Operation over a calculation edge whose Calculate option, unlike EdgeRemoved's, defaults to
 * false.
 */
using Newtonsoft.Json;
using Qualeria.Calculation.Common.Interfaces;

// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Fast
{
    public  class EnsureEdgeIsPresent : OperationBase<ICalculationEdge>
    {
        public bool Calculate { get; set; } = false;
    }
}
