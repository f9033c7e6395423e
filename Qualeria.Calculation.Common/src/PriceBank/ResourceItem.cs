/*
 * Holds one resource's price-bank data as plain properties with no logic.
 */
using System;

namespace Qualeria.Calculation.Common.PriceBank
{
    public class ResourceItem
    {
        public string ResourceTypeCode { get; set; }
        public decimal ResourcePrice { get; set; }
        public string ResourceName { get; set; }
        public string ResourceUnitName { get; set; }
        public Guid ResourceId { get; set; }
        public string ResourceNobbNumber { get; set; }
        public string ResourceDimension { get; set; }
        /// <summary>
        /// UnitPrice and AmountTariff can be null when unset, unlike ResourcePrice and Amount,
        /// which default to zero.
        /// </summary>
        public decimal? UnitPrice { get; set; }
        public double Amount { get; set; }
        public double? AmountTariff { get; set; }
    }
}
