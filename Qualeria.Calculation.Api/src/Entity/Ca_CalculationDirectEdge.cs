/*
 * Entity row for a directed edge within one calculation, from the SourceID item to the TargetID
 * item, carrying a quantity and a nullable full cost and sales price.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class Ca_CalculationDirectEdge
    {
        public System.Guid ID { get; set; }
        public System.Guid CalculationID { get; set; }
        public System.Guid SourceID { get; set; }
        public System.Guid TargetID { get; set; }
        public double Quantity { get; set; }
        public Nullable<double> FullCost { get; set; }
        public Nullable<double> SalesPrice { get; set; }
    
        public virtual Ca_CalculationItem Ca_CalculationItem { get; set; }
        public virtual Ca_CalculationItem Ca_CalculationItem1 { get; set; }
    }
}
