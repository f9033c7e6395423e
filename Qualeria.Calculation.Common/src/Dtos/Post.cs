/*
 * Represents a post item of type 'P' with milestone, discount and in/out code fields, and derives
 * its resource list and price source on each read.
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
    ///     A post ('P'), the work item that holds the resources (twin of FastPost).
    /// </summary>
    public class Post : ItemWithNumber, IPost
    {
        public int? InOutCode { get; set; }

        public double? DiscountPercentage { get; set; }

        public string MilestoneName { get; set; }

        public Guid? MilestoneId { get; set; }

        public Post() : base('P')
        {
        }

        /// <summary>
        /// Re-evaluated on each enumeration: the targets of out-edges that are resources, in
        /// OutEdges order.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<IResource> Resources => OutEdges.Where(e => e.Target.IsResource()).Select(e => e.Target).Cast<IResource>();

        [JsonIgnore]
        public string PriceSource => this.GetPriceSource();
    }
}
