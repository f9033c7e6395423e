/*
 * Describes one instalment of a payment plan, with its number, optional period, dates, and the
 * percentage or amount to invoice. Period.PaymentAmount pairs a period with the payment that has
 * an equal Number.
 */
using System;

namespace Qualeria.Production.Common.Dtos
{
    public class Payment
    {
        public Guid Id { get; set; }

        public Guid? PeriodId { get; set; }

        public int Number { get; set; }

        public PaymentMode Mode { get; set; }

        public string Heading { get; set; }

        public string Milestone { get; set; }

        public string Comment { get; set; }

        public DateTime? PlannedDate { get; set; }

        public DateTime? InvoicedDate { get; set; }

        public double? PercentageToInvoice { get; set; }

        public decimal AmountToInvoice { get; set; }

        public Payment()
        {
            Id = Guid.NewGuid();
        }
    }
}
