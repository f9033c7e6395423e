using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Fast
{
    public  class EdgeAdded : OperationBase<DTOs.FastEdge>
    {
    }
}
