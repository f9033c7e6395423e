/*
 * An order with its resource lines. Status is read-only, while StatusInternal is a settable
 * nullable int kept alongside it.
 */
using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IOrder
    {
        OrderStatus Status { get; }
        IEnumerable<IOrderResource> OrderResources { get; }
        string DetailsStorage { get; }
        Guid ID { get; set; }
        int? StatusInternal { get; set; }
    }
}
