using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Calculation.Common
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Splits a sequence into parts of at most size items, e.g. to query ids in batches.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Batch<T>(this IEnumerable<T> source, int size)
        {
            return source.Chunk(size);
        }
    }
}
