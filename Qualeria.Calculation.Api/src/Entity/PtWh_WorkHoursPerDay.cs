/*
 * Hours that one labour resource worked on one work package on a given date. PtWh_PP_ID is
 * nullable, so hours can be recorded before they are assigned to a production period. PtWh_IsSync
 * is a plain flag stored with the row.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class PtWh_WorkHoursPerDay
    {
        public System.Guid PtWh_ID { get; set; }
        public System.Guid PtWh_LR_ID { get; set; }
        public System.Guid PtWh_WP_ID { get; set; }
        public Nullable<System.Guid> PtWh_PP_ID { get; set; }
        public System.DateTime PtWh_Date { get; set; }
        public double PtWh_WorkHours { get; set; }
        public string PtWh_Description { get; set; }
        public bool PtWh_IsSync { get; set; }
    
        public virtual PtLr_LabourResource PtLr_LabourResource { get; set; }
        public virtual PtPp_ProductionPeriod PtPp_ProductionPeriod { get; set; }
        public virtual PtWp_WorkPackage PtWp_WorkPackage { get; set; }
    }
}
