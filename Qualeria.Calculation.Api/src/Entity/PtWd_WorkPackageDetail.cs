/*
 * One detail line of a work package, such as a resource or cost entry. It holds a name, a chapter,
 * a unit, a quantity, a time flag and optional kind, cost, sales price, factor and adjusted delta
 * quantity. PtWd_WP_ID ties it to its work package, and the optional OA, VA and original-resource
 * ids refer to rows not navigable from here.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class PtWd_WorkPackageDetail
    {
        public System.Guid PtWd_ID { get; set; }
        public System.Guid PtWd_WP_ID { get; set; }
        public Nullable<System.Guid> PtWd_OA_ID { get; set; }
        public Nullable<System.Guid> PtWd_VA_ID { get; set; }
        public string PtWd_UniqueResourceID { get; set; }
        public string PtWd_Name { get; set; }
        public bool PtWd_IsTime { get; set; }
        public string PtWd_Chapter { get; set; }
        public Nullable<int> PtWd_Kind { get; set; }
        public double PtWd_Quantity { get; set; }
        public string PtWd_Unit { get; set; }
        /// <summary>
        /// Cost, sales price and factor are nullable, so any total computed from them must decide
        /// how to treat a missing value.
        /// </summary>
        public Nullable<decimal> PtWd_FullCost { get; set; }
        public Nullable<decimal> PtWd_SalesPrice { get; set; }
        public Nullable<double> PtWd_Factor { get; set; }
        public Nullable<System.Guid> PtWd_ResourceOriginalID { get; set; }
        public Nullable<double> PtWd_AdjustedDeltaQuantity { get; set; }
    
        public virtual PtWp_WorkPackage PtWp_WorkPackage { get; set; }
    }
}
