/*
 * One period of a production, with start, end and invoiced dates, a voucher id, a price index
 * factor and an optional number. PtPp_Pr_ID ties it to its production. It owns the work package
 * progress entries and work-hour rows recorded for the period.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    using System.Collections.Generic;
    
    public partial class PtPp_ProductionPeriod
    {
        /// <summary>
        /// The collections start empty so that progress and hour rows can be added to a new period
        /// before it is saved.
        /// </summary>
        public PtPp_ProductionPeriod()
        {
            this.PtPw_PeriodWorkPackageProgress = new HashSet<PtPw_PeriodWorkPackageProgress>();
            this.PtWh_WorkHoursPerDay = new HashSet<PtWh_WorkHoursPerDay>();
        }
    
        public System.Guid PtPp_ID { get; set; }
        public System.Guid PtPp_Pr_ID { get; set; }
        public System.DateTime PtPp_InvoicedDate { get; set; }
        public System.DateTime PtPp_StartDate { get; set; }
        public System.DateTime PtPp_EndDate { get; set; }
        public string PtPp_Description { get; set; }
        public System.Guid PtPp_Voucher_ID { get; set; }
        public double PtPp_PriceIndexFactor { get; set; }
        /// <summary>
        /// The period number is nullable, so code that sorts or displays by number must handle
        /// periods that have none.
        /// </summary>
        public Nullable<int> PtPp_Number { get; set; }
    
        public virtual PtPr_Production PtPr_Production { get; set; }
        public virtual ICollection<PtPw_PeriodWorkPackageProgress> PtPw_PeriodWorkPackageProgress { get; set; }
        public virtual ICollection<PtWh_WorkHoursPerDay> PtWh_WorkHoursPerDay { get; set; }
    }
}
