using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Production.Common.Dtos
{
    public class PaymentPlan
    {
        public PaymentMode Mode { get; set; }

        public List<Payment> Payments { get; set; }

        /// <summary>
        /// The total Sales price of all leafs in the calculation
        /// </summary>
        public decimal ContractSum { get; set; }

        /// <summary>
        /// ByProgress plans are always valid. Any other mode needs at least one payment whose
        /// amounts, rounded to whole units, equal the rounded ContractSum: 600.4 + 399.7 = 1000.1
        /// rounds to 1000 and matches 999.6, which also rounds to 1000.
        /// </summary>
        public bool IsValid => Mode == PaymentMode.ByProgress || Payments != null && Payments.Any() && Math.Round(Payments.Sum(i => i.AmountToInvoice), 0) == Math.Round(ContractSum, 0);

        public PaymentPlan()
        {
            this.Payments = new List<Payment>();
        }
    }
}
