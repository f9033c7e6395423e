/*
 * Holds one calculation line in a production with its quantity, unit prices and progress. Costs
 * are unit price times quantity, rounded to two decimals. Progress combines the amounts recorded
 * in earlier ProgressItems with the open ProgressInPeriod value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Production.Common.Dtos
{
    public class ProductionItem
    {
        public Guid Id { get; set; }

        public Guid ItemId { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public string Unit { get; set; }
        
        public double? ProgressInPeriod { get; set; }

        public bool IsFinished { get; set; }

        public double? OriginalQuantity { get; set; }

        public decimal? OriginalUnitFullCost { get; set; }

        public decimal? OriginalUnitSalesPrice { get; set; }
        
        public double Quantity { get; set; }

        public List<ProgressItem> ProgressItems { get; set; }

        /// <summary>
        /// Quantity is cast to decimal before multiplying. For example, 12.345 per unit times 3
        /// gives 37.035, which Math.Round's default to-even rounding turns into 37.04.
        /// </summary>
        public decimal FullCost => Math.Round(this.UnitFullCost * (decimal)Quantity, 2);

        public decimal SalesPrice => Math.Round(this.UnitSalesPrice * (decimal)Quantity, 2);

        public decimal UnitFullCost { get; set; }

        public decimal UnitSalesPrice { get; set; }

        public string Comment { get; set; }

        public bool IsLeaf { get; set; }

        public bool IsOptional { get; set; }

        public char OriginItemType { get; set; }

        /// <summary>
        /// Locked progress plus the current period value, with a null period value counted as 0.
        /// </summary>
        public double TotalProgress => ProgressLocked + (this.ProgressInPeriod ?? 0);

        public double ProgressLocked => ProgressItems.Sum(i => i.Progress);

        public double ProgressPercentage
        {
            get
            {
                if (Quantity > 0)
                {
                    // For example, 30 locked plus 10 in the period over a quantity of 80 gives 50.
                    // A zero or negative quantity returns 0 instead of dividing.
                    return TotalProgress / Quantity * 100;
                }

                return 0;
            }
        }

        public double ProgressInPeriodePercentage
        {
            get
            {
                if (Quantity > 0)
                {
                    // For example, 10 in the period over a quantity of 80 gives 12.5.
                    return (ProgressInPeriod ?? 0) / Quantity * 100;
                }

                return 0;
            }
        }

        public ProductionItem()
        {
            this.Id = Guid.NewGuid();
            this.ProgressItems = new List<ProgressItem>();
        }
    }
}
