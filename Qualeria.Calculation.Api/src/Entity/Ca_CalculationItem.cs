/*
 * Entity row for one item of a calculation, with name, number, unit, an ItemType string, an
 * optional kind and a user description, plus a collection of direct edges.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    using System.Collections.Generic;
    
    public partial class Ca_CalculationItem
    {
        public Ca_CalculationItem()
        {
            // Starts as an empty set, so edges can be added to a new item at once.
            this.Ca_CalculationDirectEdge1 = new HashSet<Ca_CalculationDirectEdge>();
        }
    
        public System.Guid ID { get; set; }
        public System.Guid CalculationID { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string Unit { get; set; }
        public string ItemType { get; set; }
        public Nullable<int> Kind { get; set; }
        public string UserDescription { get; set; }
    
        public virtual ICollection<Ca_CalculationDirectEdge> Ca_CalculationDirectEdge1 { get; set; }
    }
}
