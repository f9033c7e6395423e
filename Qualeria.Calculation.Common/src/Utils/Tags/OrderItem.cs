using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

// OrderItemsFilter imports this namespace for OrderItem; it lives here in 003 so that 003 does not depend on 002.
namespace Qualeria.Calculation.Api
{
    /// <summary>
    ///     One line to order: a resource with the consumption of the edges that were found for it, the total consumption
    ///     of the resource and the tags of the resource edges and of their posts.
    /// </summary>
    public class OrderItem : IOrderItem
    {
        private readonly IResource _resource;

        public OrderItem(IResource resource)
        {
            _resource = resource;
            ResourceTags = new List<Tag>();
            PostTags = new List<Tag>();
        }

        /// <summary>
        ///     When set, <see cref="ConsumptionToOrder"/> is rounded up to whole units for the resources that can be rounded up.
        /// </summary>
        public bool RoundUpQuantityToOrder { get; set; }

        public string ProductNumber => _resource.ArticleNumber;

        public bool ProductNumberHasvalue => _resource.ArticleNumberHasValue;

        public string Name => _resource.Name;

        public Guid ResourceId => _resource.ID;

        public string Dimension => _resource.Dimension;

        public string Unit => _resource.Unit;

        public double ConsumptionToOrder => RoundUpQuantityToOrder && _resource.CanRoundUp() ? Math.Ceiling(ConsumptionFiltered) : ConsumptionFiltered;

        public double ConsumptionFiltered { get; set; }

        public double ConsumptionTotal { get; set; }

        public double Rate => _resource.Rate;

        public double FullCost => ConsumptionToOrder * Rate;

        public string Supplier => _resource.SupplierName;

        public string ResourceTagNumbers => string.Join(", ", ResourceTags.Select(t => t.Number));

        public string ResourceTagNames => string.Join(", ", ResourceTags.Select(t => t.Name));

        public IEnumerable<Tag> ResourceTags { get; }

        public string PostTagNames => string.Join(", ", PostTags.Select(t => t.Name));

        public string PostTagNumbers => string.Join(", ", PostTags.Select(t => t.Number));

        public IEnumerable<Tag> PostTags { get; }

        public ResourceKind ResourceType => _resource.Kind;
    }
}
