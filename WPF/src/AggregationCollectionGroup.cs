using System.Collections.Generic;

namespace WPF
{
    /// <summary>
    /// A group of a grouped list together with the aggregates computed over it (sums, counts),
    /// in the order they were defined; AggregateGroupTotalConverter picks one of them.
    /// </summary>
    public class AggregationCollectionGroup
    {
        public IList<object> AggregateResults { get; set; }
    }
}
