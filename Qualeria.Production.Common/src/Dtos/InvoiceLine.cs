using System;

namespace Qualeria.Production.Common.Dtos
{
    /// <summary>
    /// Representerer en fakturalinje i QuickBooks.
    /// </summary>
    public class InvoiceLine
    {
        public Guid Id { get; set; }

        /// <summary>
        /// The Id of the ProductionItem on which the costs was incurred
        /// </summary>
        public Guid? ItemId { get; set; }

        /// <summary>
        /// Beskrivelse af ordrelinjen. Svarer til Name i QuickBooks.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Fakturabeløb.
        /// </summary>
        public decimal Amount { get; set; }

        public string Level1Number { get; set; }

        public string Level2Number { get; set; }

        public string Level3Number { get; set; }

        public Invoice Invoice { get; set; }

        public InvoiceLine()
        {
            Id = Guid.NewGuid();
        }
    }
}
