/*
 * Operation targeting an object with outgoing edges, carrying a Reset option that defaults to
 * false.
 */
using Newtonsoft.Json;
using Qualeria.Calculation.Common.Interfaces;

// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Fast
{
    public class RefreshFilteredEdges : OperationBase<IHaveOutEdges>
    {
        public bool Reset { get; set; } = false;
    }
}
