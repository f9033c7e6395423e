using Qualeria.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    /// Order
    /// </summary>
    public class Order
    {
        /// <summary>
        /// Unique id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Order Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Order Number
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Order External Number
        /// </summary>
        public string ExternalOrderNumber { get; set; }

        /// <summary>
        /// Order creation date
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Order delivery date
        /// </summary>
        public DateTime? DeliveryDate { get; set; }

        /// <summary>
        /// Order confirmed date
        /// </summary>
        public DateTime? ConfirmedDate { get; set; }

        /// <summary>
        /// Order delivered date
        /// </summary>
        public DateTime? DeliveredDate { get; set; }

        /// <summary>
        /// Order status
        /// </summary>
        public OrderStatus Status { get; set; }

        /// <summary>
        /// Supplier id
        /// </summary>
        public Guid SupplierId { get; set; }

        /// <summary>
        /// Supplier Name
        /// </summary>
        public string SupplierName { get; set; }

        /// <summary>
        /// Supplier GLN
        /// </summary>
        public long? SupplierGln { get; set; }

        /// <summary>
        /// Pickup point name
        /// </summary>
        public string PickupPointName { get; set; }

        /// <summary>
        /// Orderlines
        /// </summary>
        public ObservableCollection<OrderLine> OrderLines { get; set; }

        /// <summary>
        /// Details
        /// </summary>
        public OrderDetails Details { get; set; }

        /// <summary>
        /// Exported contact
        /// </summary>
        public Contact ExportedContact { get; set; }

        /// <summary>
        /// Tags
        /// </summary>
        public List<Tag> Tags { get; set; }

        /// <summary>
        /// Order
        /// </summary>
        public Order()
        {
            OrderLines = new ObservableCollection<OrderLine>();
        }
    }
}
