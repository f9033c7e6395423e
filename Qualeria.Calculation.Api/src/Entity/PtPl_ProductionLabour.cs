/*
 * Links one labour resource to one production through PtPl_Lr_ID and PtPl_Pr_ID, with optional
 * per-production cost and sales rates that may be null.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class PtPl_ProductionLabour
    {
        public System.Guid PtPl_ID { get; set; }
        public Nullable<decimal> PtPl_Rate { get; set; }
        public Nullable<decimal> PtPl_SalesRate { get; set; }
        public System.Guid PtPl_Lr_ID { get; set; }
        public System.Guid PtPl_Pr_ID { get; set; }
    
        public virtual PtLr_LabourResource PtLr_LabourResource { get; set; }
        public virtual PtPr_Production PtPr_Production { get; set; }
    }
}
