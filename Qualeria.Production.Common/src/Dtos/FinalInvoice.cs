using System;

namespace Qualeria.Production.Common.Dtos
{
    public class FinalInvoice
    {
        public decimal ContractSum { get; set; }
        public decimal ChangesSum { get; set; }
        public decimal PriceIncreaseSum { get; set; }
        public decimal DeniedChangesSum { get; set; }
        public decimal OtherSum { get; set; }
        public decimal HoldbackSum { get; set; }
        public decimal FinalSum { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Sum that has been invoiced
        /// </summary>
        public decimal InvoicedSum { get; set; }

        /// <summary>
        /// Total amount has been invoiced
        /// </summary>
        public bool IsInvoiced { get; set; }

        /// <summary>
        /// Date updated
        /// </summary>
        public DateTime? InvoicedDate { get; set; }
    }
}
