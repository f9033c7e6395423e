/*
 * The root row of a production. It carries project, order and calculation references, name and
 * status, several tracking and contract settings stored as plain integers, provision percentages
 * and sync data. From it, navigation collections reach final invoices, labour assignments, periods
 * and work package dependencies. Work packages refer back to it by PtWp_Pr_ID, but this class has
 * no collection for them.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    using System.Collections.Generic;
    
    public partial class PtPr_Production
    {
        /// <summary>
        /// All four collections start as empty sets, so new child rows can be added before the
        /// production is attached to a context.
        /// </summary>
        public PtPr_Production()
        {
            this.PtFi_FinalInvoice = new HashSet<PtFi_FinalInvoice>();
            this.PtPl_ProductionLabour = new HashSet<PtPl_ProductionLabour>();
            this.PtPp_ProductionPeriod = new HashSet<PtPp_ProductionPeriod>();
            this.PtWW_WorkPackageDependency = new HashSet<PtWW_WorkPackageDependency>();
        }
    
        public System.Guid PtPr_ID { get; set; }
        public System.Guid PtPr_Project_ID { get; set; }
        public System.Guid PtPr_Fs_ID { get; set; }
        public System.Guid PtPr_MainOrder_ID { get; set; }
        public string PtPr_Name { get; set; }
        public string PtPr_Description { get; set; }
        /// <summary>
        /// Status and the mode and type fields below are raw integers; what each value means is not
        /// defined in this class, so write only values the consuming code recognises.
        /// </summary>
        public int PtPr_Status { get; set; }
        public int PtPr_TimeTrackingMode { get; set; }
        public int PtPr_TimeTrackingGroupMode { get; set; }
        public int PtPr_EconomyTrackingMode { get; set; }
        public int PtPr_ProgressTrackingMode { get; set; }
        public bool PtPr_IsSubInvoiceReportBasedOnTimeAndInvoice { get; set; }
        public int PtPr_ContractType { get; set; }
        /// <summary>
        /// Both provision percentages are non-nullable doubles, so an unset value reads as 0 rather
        /// than null.
        /// </summary>
        public double PtPr_ProvisionPercentTotal { get; set; }
        public double PtPr_ProvisionPercentPeriod { get; set; }
        public int PtPr_ChangeCount { get; set; }
        /// <summary>
        /// This is null when the production has no original calculation recorded.
        /// </summary>
        public Nullable<System.Guid> PtPr_OriginalCalculation_ID { get; set; }
        public int PtPr_InvoiceDateOption { get; set; }
        /// <summary>
        /// This stays null until a time sync date has been stored for the production.
        /// </summary>
        public Nullable<System.DateTime> PtPr_LastTimeSyncDate { get; set; }
        public Nullable<int> PtPr_AppVersion { get; set; }
    
        public virtual ICollection<PtFi_FinalInvoice> PtFi_FinalInvoice { get; set; }
        public virtual ICollection<PtPl_ProductionLabour> PtPl_ProductionLabour { get; set; }
        public virtual ICollection<PtPp_ProductionPeriod> PtPp_ProductionPeriod { get; set; }
        public virtual ICollection<PtWW_WorkPackageDependency> PtWW_WorkPackageDependency { get; set; }
    }
}
