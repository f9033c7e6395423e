/*
 * Marks a pending invoice draft for a production, pointing by Reference at what it bills, with a
 * type, status and date.
 */
using System;

namespace Qualeria.Production.Common.Dtos
{
    public class InvoiceDraft
    {
        public Guid Id { get; set; }

        public Guid ProductionId { get; set; }

        /// <summary>
        /// Id of a Change or TemporaryCost
        /// </summary>
        public Guid Reference { get; set; }

        public InvoiceDraftType Type { get; set; }

        public InvoiceDraftStatus Status { get; set; }

        public DateTime Date { get; set; }
    }
}
