/*
 * Entity row linking a calculation id to an optional project id, with navigation to that project.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class Ca_CalculationProject
    {
        public System.Guid ID { get; set; }
        public Nullable<System.Guid> ProjectID { get; set; }
    
        public virtual FXPr_Project FXPr_Project { get; set; }
    }
}
