/*
 * Pairs one resource with its selected tags and its edges. The constructor creates both lists
 * empty, so callers can add to them straight away without null checks.
 */
using Qualeria.Calculation.Common.Interfaces;

using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Tags
{
    public class ResourceWithTags
    {
        public IResource Item { get; set; }
        public List<ISelectedTag> Tags { get; set; }
        public List<ICalculationEdge> Edges { get; set; }

        public ResourceWithTags()
        {
            Tags = new List<ISelectedTag>();
            Edges = new();
        }
    }
}
