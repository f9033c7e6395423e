/*
 * Describes a read-only line for ordering a resource. It carries the product and resource
 * identity, dimension and unit, three consumption figures, rate, full cost and supplier. It also
 * holds the resource's and the post's tags, each given both as a collection and as number and name
 * strings.
 */
using Qualeria.Calculation.Common.Dtos;
using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IOrderItem
    {
        string ProductNumber { get; }

        bool ProductNumberHasvalue { get; }

        string Name { get; }

        Guid ResourceId { get; }

        string Dimension { get; }

        string Unit { get; }

        double ConsumptionToOrder { get; }

        double ConsumptionFiltered { get; }

        double ConsumptionTotal { get; }

        double Rate { get; }

        double FullCost { get; }

        string Supplier { get; }

        string ResourceTagNumbers { get; }

        string ResourceTagNames { get; }

        IEnumerable<Tag> ResourceTags { get; }

        string PostTagNames { get; }

        string PostTagNumbers { get; }

        IEnumerable<Tag> PostTags { get; }

        ResourceKind ResourceType { get; }
    }
}
