/*
 * Describes a subcontractor with its contract type, items and invoices, and splits those invoices
 * into change invoices and normal ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Production.Common.Dtos
{
    public class Subcontractor
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Guid? ContactId { get; set; }

        public ContractTypes ContractType { get; set; }

        public string Notes { get; set; }
        
        /// <summary>
        /// SubContractorChange invoices form Changes and all others form NormalInvoices, so each
        /// invoice lands in exactly one of the two. A null Invoices list yields empty sequences.
        /// </summary>
        public IEnumerable<Invoice> Changes => this.Invoices?.Where(i => i.InvoiceType == InvoiceTypes.SubContractorChange) ?? Enumerable.Empty<Invoice>();

        public IEnumerable<Invoice> NormalInvoices => this.Invoices?.Where(i => i.InvoiceType != InvoiceTypes.SubContractorChange) ?? Enumerable.Empty<Invoice>();

        public List<ProductionItem> Items { get; set; }

        public List<Invoice> Invoices { get; set; }

        public Subcontractor()
        {
            Id = Guid.NewGuid();
            Items = new List<ProductionItem>();
            Invoices = new List<Invoice>();
        }
    }
}
