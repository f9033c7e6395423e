/*
 * Exposes the outgoing calculation edges as plain, ordered and filtered views. The filtered view
 * is observable, and ResetFilteredEdges takes a flag for whether to recurse.
 */
using Qualeria.Utilities;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveOutEdges
    {
        IEnumerable<ICalculationEdge> OutEdges { get; }

        IEnumerable<ICalculationEdge> OrderedOutEdges { get; }

        ObservableEnumerable<ICalculationEdge> FilteredEdges { get; }

        void ResetFilteredEdges(bool recursive);
    }
}
