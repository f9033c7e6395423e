/*
 * Groups the progress items of one numbered period in a production and derives period totals from
 * them. Cost, revenue and produced totals are sums over ProgressItems, while holdback and
 * invoicable amounts are stored values. AccumulatedAmount and PaymentAmount read through the
 * Production reference and give 0 when it is unset.
 */
using Qualeria.Production.Common.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Production.Common.Dtos
{
    public class Period
    {
        public Guid Id { get; set; }

        public int Number { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public List<ProgressItem> ProgressItems { get; set; }

        public decimal TotalPlannedCost => ProgressItems.Sum(i => i.FullCost);

        public decimal TotalRevenue => ProgressItems.Sum(i => i.SalesPrice);

        /// <summary>
        /// A negative holdback is ignored: invoicable 1000 with holdback 50 gives 950, but with
        /// holdback -50 it gives 1000.
        /// </summary>
        public decimal TotalInvoicedAmount => TotalHoldbackAmount >= 0 ? TotalInvoicableAmount - TotalHoldbackAmount : TotalInvoicableAmount;

        public decimal TotalHoldbackAmount { get; set; }

        public decimal TotalInvoicableAmount { get; set; }

        public decimal TotalProducedAmount => ProgressItems.Sum(i => i.SalesPrice);

        private decimal? _accumulatedAmount;

        public decimal AccumulatedAmount
        {
            get
            {
                // Once a value has been assigned, it is returned as is instead of being recomputed
                // from the production.
                if (this._accumulatedAmount.HasValue) return this._accumulatedAmount ?? 0;

                // Adds TotalInvoicedAmount over this period and all lower-numbered ones. For
                // example, periods 1 to 3 at 100, 200 and 300 give 600 for period 3.
                return Production?.Periods
                            .OrderBy(i => i.Number)
                            .Where(i => i.Number <= this.Number)
                            .Sum(i => i.TotalInvoicedAmount) ?? 0;
            }
            set
            {
                this._accumulatedAmount = value;
            }
        }

        /// <summary>
        /// Uses the AmountToInvoice of the first plan payment whose Number equals this period's
        /// Number, or 0 when none matches.
        /// </summary>
        public decimal PaymentAmount => Production?.PaymentPlan.Payments.FirstOrDefault(i => i.Number == Number)?.AmountToInvoice ?? 0;

        public Production Production { get; set; }

        public Period()
        {
            Id = Guid.NewGuid();
            ProgressItems = new List<ProgressItem>();
        }

        /// <summary>
        /// If a payment is specified, the method calculates the Holdback for that specific Payment.
        /// Else, it calculates for the entire Period
        /// </summary>
        /// <param name="payment"></param>
        /// <returns></returns>
        private decimal GetHoldbackAmount(Payment payment)
        {
            // Without a payment, sums HoldbackAmount over this period's progress items.
            return payment != null ? PeriodizationTool.GetHoldbackAmountForPayment(Production, payment) : ProgressItems.Sum(i => i.HoldbackAmount);
        }
    }
}
