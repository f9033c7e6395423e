/*
 * Records an amount with text and an optional date, optionally linked to a contact. Production
 * keeps these in its TemporaryCosts list.
 */
using System;

namespace Qualeria.Production.Common.Dtos
{
    public class TemporaryCost
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Contact of a trusted subcontractor
        /// </summary>
        public Guid? ContactId { get; set; }

        public string Text { get; set; }

        public decimal Amount { get; set; }

        public DateTime? Date { get; set; }
    }
}
