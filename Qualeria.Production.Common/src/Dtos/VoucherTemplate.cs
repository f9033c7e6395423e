using System;

namespace Qualeria.Production.Common.Dtos
{
    public class VoucherTemplate : SyncTemplate
    {
        /// <summary>
        /// Skabelon til omkontering af vouchers i QuickBooks
        /// </summary>
        public string Reference { get; set; }

        public VoucherTemplate(SyncTemplateType type)
        {
            Id = Guid.NewGuid();
            Type = type;
        }
    }
}
