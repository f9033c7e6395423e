using System;
using System.Linq;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    /// Order line
    /// </summary>
    public class OrderLine
    {
        /// <summary>
        /// Unique Id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Resource Id
        /// </summary>
        public Guid ResourceId { get; set; }

        /// <summary>
        /// Line number
        /// </summary>
        public int LineNumber { get; set; }

        /// <summary>
        /// Resource name
        /// </summary>
        public string ResourceName { get; set; }

        /// <summary>
        /// Article number
        /// </summary>
        public string ArticleNumber { get; set; }

        /// <summary>
        /// Ordered amount
        /// </summary>
        public double OrderedAmount { get; set; }

        /// <summary>
        /// Ordered unit price
        /// </summary>
        public decimal OrderedUnitPrice { get; set; }

        /// <summary>
        /// Ordered unit
        /// </summary>
        public string OrderedUnit { get; set; }

        /// <summary>
        /// Confirmed amount
        /// </summary>
        public double? ConfirmedAmount { get; set; }

        /// <summary>
        /// Confirmed unit price
        /// </summary>
        public decimal? ConfirmedUnitPrice { get; set; }

        /// <summary>
        /// Confirmed unit
        /// </summary>
        public string ConfirmedUnit { get; set; }

        /// <summary>
        /// Delivered amount
        /// </summary>
        public double? DeliveredAmount { get; set; }

        /// <summary>
        /// Orderline delivery date
        /// </summary>
        public DateTime? DeliveryDate { get; set; }

        /// <summary>
        /// Delivered date
        /// </summary>
        public DateTime? DeliveredDate { get; set; }

        /// <summary>
        /// Orderline status
        /// </summary>
        public OrderLineStatus Status { get; set; }

        /// <summary>
        /// DeliveryGroupId
        /// </summary>
        public Guid? DeliveryGroupId { get; set; }

        /// <summary>
        /// DeliveryGroup Name
        /// </summary>
        public string DeliveryGroupName { get; set; }

        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Message from shop
        /// </summary>
        public string MessageFromShop { get; set; }

        /// <summary>
        /// Id of orderline that item was replaced with.
        /// </summary>
        public Guid? ReplacementOrderlineId { get; set; }
    }
}
