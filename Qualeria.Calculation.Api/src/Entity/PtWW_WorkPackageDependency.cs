/*
 * A dependency between two work packages of one production, with a dependency type and an optional
 * time offset. It has two work package navigations, one for each key PtWW_Source_ID and
 * PtWW_Target_ID. Their names do not show which key each one follows.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class PtWW_WorkPackageDependency
    {
        public System.Guid PtWW_ID { get; set; }
        public System.Guid PtWW_Pr_ID { get; set; }
        public System.Guid PtWW_Source_ID { get; set; }
        public System.Guid PtWW_Target_ID { get; set; }
        public int PtWW_DependencyType { get; set; }
        public Nullable<long> PtWW_TimeOffset { get; set; }
    
        public virtual PtPr_Production PtPr_Production { get; set; }
        public virtual PtWp_WorkPackage PtWp_WorkPackage { get; set; }
        public virtual PtWp_WorkPackage PtWp_WorkPackage1 { get; set; }
    }
}
