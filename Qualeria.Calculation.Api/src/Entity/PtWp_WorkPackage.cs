/*
 * A work package of a production. It holds scheduling dates, progress, Gantt ids, an optional
 * parent, quantities, change-order data, contract option flags and invoicing flags. PtWp_Pr_ID
 * ties it to its production. Its collections reach period progress entries, detail lines, daily
 * work hours and dependency rows. Dependencies appear twice because a package can be on either end
 * of a PtWW_WorkPackageDependency.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    using System.Collections.Generic;
    
    public partial class PtWp_WorkPackage
    {
        /// <summary>
        /// Each of the five collections starts empty, so related rows can be added to a new package
        /// before it is saved.
        /// </summary>
        public PtWp_WorkPackage()
        {
            this.PtPw_PeriodWorkPackageProgress = new HashSet<PtPw_PeriodWorkPackageProgress>();
            this.PtWd_WorkPackageDetail = new HashSet<PtWd_WorkPackageDetail>();
            this.PtWh_WorkHoursPerDay = new HashSet<PtWh_WorkHoursPerDay>();
            this.PtWW_WorkPackageDependency = new HashSet<PtWW_WorkPackageDependency>();
            // This second dependency collection matches the second work package navigation on
            // PtWW_WorkPackageDependency. Which end it holds is set by the mapping, not by its
            // name.
            this.PtWW_WorkPackageDependency1 = new HashSet<PtWW_WorkPackageDependency>();
        }
    
        public System.Guid PtWp_ID { get; set; }
        public System.Guid PtWp_Pr_ID { get; set; }
        public System.Guid PtWp_Ac_ID { get; set; }
        public Nullable<System.Guid> PtWp_Or_ID { get; set; }
        public string PtWp_Name { get; set; }
        public string PtWp_Number { get; set; }
        public string PtWp_Description { get; set; }
        public string PtWp_Code { get; set; }
        /// <summary>
        /// Progress is a non-nullable double; per-period progress is stored separately in
        /// PtPw_PeriodWorkPackageProgress.
        /// </summary>
        public double PtWp_Progress { get; set; }
        public System.DateTime PtWp_StartDate { get; set; }
        /// <summary>
        /// The Gantt ids are integers, separate from the Guid key, and the sort id orders packages
        /// independently of them.
        /// </summary>
        public int PtWp_Gantt_ID { get; set; }
        public int PtWp_Gantt_Sort_ID { get; set; }
        /// <summary>
        /// The parent is only a nullable Guid with no navigation property, so building a hierarchy
        /// needs a lookup by PtWp_ID.
        /// </summary>
        public Nullable<System.Guid> PtWp_Parent_ID { get; set; }
        /// <summary>
        /// The end date and the initial dates are optional; only the start date always has a value.
        /// </summary>
        public Nullable<System.DateTime> PtWp_EndDate { get; set; }
        public Nullable<System.DateTime> PtWp_InitialStartDate { get; set; }
        public Nullable<System.DateTime> PtWp_InitialEndDate { get; set; }
        public bool PtWp_Finished { get; set; }
        public int PtWp_WorkPackageType { get; set; }
        /// <summary>
        /// Status, contract selection, change number and the cost calculation option are raw
        /// integers whose meanings are not defined here.
        /// </summary>
        public int PtWp_ChangeStatus { get; set; }
        public int PtWp_SelectedContract { get; set; }
        public int PtWp_ChangeNumber { get; set; }
        public Nullable<System.DateTime> PtWp_ChangeWarningDate { get; set; }
        public Nullable<System.DateTime> PtWp_ChangeReplyExpieryDate { get; set; }
        public Nullable<System.DateTime> PtWp_ChangeAcceptedDate { get; set; }
        public string PtWp_RequisitionNumber { get; set; }
        public Nullable<System.Guid> PtWp_ChangedBy_ID { get; set; }
        public string PtWp_ChangeDescription { get; set; }
        public int PtWp_ChangeCostCalculationOption { get; set; }
        public bool PtWp_IsDelayedWorkPackageContractOption { get; set; }
        public bool PtWp_IsIncreasedCostWorkPackageContractOption { get; set; }
        /// <summary>
        /// The five case flags are independent booleans, so nothing in this class stops more than
        /// one from being true.
        /// </summary>
        public bool PtWp_IsDelayedWorkPackageCase1Option { get; set; }
        public bool PtWp_IsDelayedWorkPackageCase2Option { get; set; }
        public bool PtWp_IsDelayedWorkPackageCase3Option { get; set; }
        public bool PtWp_IsDelayedWorkPackageCase4Option { get; set; }
        public bool PtWp_IsDelayedWorkPackageCase5Option { get; set; }
        public string PtWp_Unit { get; set; }
        /// <summary>
        /// Original and current quantity are both nullable, so comparing them must handle either
        /// being missing.
        /// </summary>
        public Nullable<double> PtWp_OriginalQuantity { get; set; }
        public Nullable<double> PtWp_Quantity { get; set; }
        public Nullable<System.Guid> PtWp_MaterialAccount_ID { get; set; }
        public Nullable<System.Guid> PtWp_Contact_ID { get; set; }
        public bool PtWp_IsSubcontractor { get; set; }
        public string PtWp_UserChangeNumber { get; set; }
        public bool PtWp_IsAdjustable { get; set; }
        public bool PtWp_IsInvoiced { get; set; }
        /// <summary>
        /// The change data is free text; this class neither parses nor checks its format.
        /// </summary>
        public string PtWp_ChangeData { get; set; }
        /// <summary>
        /// As a nullable bool this has three states, and null is distinct from false.
        /// </summary>
        public Nullable<bool> PtWp_IsPeriodizedManually { get; set; }
        /// <summary>
        /// This is optional and is not derived from PtWp_Progress anywhere in this class.
        /// </summary>
        public Nullable<double> PtWp_ProgressSinceLastPeriod { get; set; }
    
        public virtual ICollection<PtPw_PeriodWorkPackageProgress> PtPw_PeriodWorkPackageProgress { get; set; }
        public virtual ICollection<PtWd_WorkPackageDetail> PtWd_WorkPackageDetail { get; set; }
        public virtual ICollection<PtWh_WorkHoursPerDay> PtWh_WorkHoursPerDay { get; set; }
        public virtual ICollection<PtWW_WorkPackageDependency> PtWW_WorkPackageDependency { get; set; }
        public virtual ICollection<PtWW_WorkPackageDependency> PtWW_WorkPackageDependency1 { get; set; }
    }
}
