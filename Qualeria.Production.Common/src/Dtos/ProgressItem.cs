/*
 * Records progress on one item within one period, with the cost, sales price and holdback
 * attributed to it. Period adds up these values per period, and ProductionItem adds up Progress
 * into its locked progress.
 */
using System;

namespace Qualeria.Production.Common.Dtos
{
    public class ProgressItem : ICloneable
    {
        public Guid Id { get; set; }

        public Guid ItemId { get; set; }

        public Guid PeriodId { get; set; }

        public double Progress { get; set; }

        public decimal FullCost { get; set; }

        public decimal SalesPrice { get; set; }

        public decimal HoldbackAmount { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Sales price minus holdback; for example, 1000 - 100 = 900.
        /// </summary>
        public decimal InvoicedSalesPrice => SalesPrice - HoldbackAmount;
        
        public double TotalQuantity { get; set; }

        public double ProgressPercentage
        {
            get
            {
                if (TotalQuantity > 0)
                {
                    return Progress / TotalQuantity * 100;
                }

                return 0;
            }
        }

        public Period Period { get; set; }

        public ProgressItem()
        {
            Id = Guid.NewGuid();
        }

        public object Clone()
        {
            // MemberwiseClone copies shallowly, so the clone keeps a new-looking copy of the
            // values but shares the same Period instance.
            return this.MemberwiseClone();
        }
    }
}
