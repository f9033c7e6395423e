/*
 * Describes an invoice for a production, optionally linked to a contact, a change item or a
 * subcontractor. Its total is always derived from its lines and is never stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Production.Common.Dtos
{
    public class Invoice
    {
        public Guid Id { get; set; }

        public Guid ProductionId { get; set; }

        public Guid? ContactId { get; set; }

        public Guid? ChangeItemId { get; set; }

        public Guid? SubcontractorId { get; set; }

        public int Number { get; set; }

        public string RefNumber { get; set; }

       

        public bool IsTemporary { get; set; }

        public InvoiceTypes InvoiceType { get; set; }

        public InvoiceStatus InvoiceStatus { get; set; }

        public string Heading { get; set; }

        /// <summary>
        /// For example, heading "Rent" with lines of 100 and 50.5 gives "Rent - 150.5"; the decimal
        /// is formatted with the current culture.
        /// </summary>
        public string HeadingAndTotalAmount => $"{Heading} - {TotalAmount}";

        public string Description { get; set; }

        public DateTime? IssuedDate { get; set; }

        public DateTime? DueDate { get; set; }

        public string OwnerId { get; set; } = null;

        public List<InvoiceLine> Lines { get; set; }

        public InvoiceSource Source { get; set; }

        /// <summary>
        /// Recomputed on every read, and an empty Lines list gives 0. Production.TotalActualCost
        /// adds up this value over all invoices.
        /// </summary>
        public decimal TotalAmount => Lines.Sum(i => i.Amount);

        public Invoice()
        {
            Id = Guid.NewGuid();
            // New invoices default to the plain Invoice type with source Unknown and no lines.
            InvoiceType = InvoiceTypes.Invoice;
            Lines = new List<InvoiceLine>();
            Source = InvoiceSource.Unknown;
        }
    }
}
