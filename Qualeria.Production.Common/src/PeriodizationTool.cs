using Qualeria.Production.Common.Dtos;
using System;
using System.Linq;

namespace Qualeria.Production.Common
{
    public static class PeriodizationTool
    {
        /// <summary>
        /// The holdback of a payment in the payment plan: PeriodHoldbackPercent of the amount to invoice,
        /// until the holdback of all payments up to this one reaches TotalHoldbackPercent of the contract sum.
        /// </summary>
        public static decimal GetHoldbackAmountForPayment(Dtos.Production production, Payment payment)
        {
            var periodPercent = (decimal)production.PeriodHoldbackPercent / 100;
            var maxHoldback = production.PaymentPlan.ContractSum * (decimal)production.TotalHoldbackPercent / 100;

            var amountBefore = production.PaymentPlan.Payments.Where(i => i.Number < payment.Number).Sum(i => i.AmountToInvoice);

            var holdbackBefore = Math.Min(amountBefore * periodPercent, maxHoldback);
            var holdbackAfter = Math.Min((amountBefore + payment.AmountToInvoice) * periodPercent, maxHoldback);

            return holdbackAfter - holdbackBefore;
        }
    }
}
