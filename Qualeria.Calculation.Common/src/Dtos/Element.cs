/*
 * Represents an element item of type 'E' with a U-value and fire class, lists the posts it links
 * to through its out-edges, and refuses post changes made through IElement.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     An element ('E') holding posts (twin of FastElement).
    /// </summary>
    public class Element : ItemWithNumber, IElement
    {
        public double? UValue { get; set; }

        public string FireClass { get; set; }

        public Element() : base('E')
        {
        }

        /// <summary>
        /// Evaluated anew on each enumeration; only out-edges whose target is a post are kept.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<IPost> Posts => OutEdges.Where(e => e.Target.IsPost()).Select(e => e.Target).Cast<IPost>();

        ICalculationEdge IElement.AddPost(IPost post, double quantity)
        {
            // Both IElement mutators throw NotSupportedException on every call.
            throw new NotSupportedException("Element does not support direct post mutation.");
        }

        void IElement.Remove(IPost post)
        {
            throw new NotSupportedException("Element does not support direct post mutation.");
        }
    }
}
