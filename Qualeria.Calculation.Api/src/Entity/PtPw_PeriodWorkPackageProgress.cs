/*
 * Records the progress percent of one work package within one production period. PtPw_WP_ID and
 * PtPw_PP_ID are the foreign keys, and the adjusted quantity for the period is optional.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class PtPw_PeriodWorkPackageProgress
    {
        public System.Guid PtPw_ID { get; set; }
        public System.Guid PtPw_WP_ID { get; set; }
        public System.Guid PtPw_PP_ID { get; set; }
        public double PtPw_ProgressPercent { get; set; }
        public Nullable<double> PtPw_AdjustedQuantityInPeriod { get; set; }
    
        public virtual PtPp_ProductionPeriod PtPp_ProductionPeriod { get; set; }
        public virtual PtWp_WorkPackage PtWp_WorkPackage { get; set; }
    }
}
