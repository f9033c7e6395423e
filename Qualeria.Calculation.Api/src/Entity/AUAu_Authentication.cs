/*
 * Entity row tying a user, a product and a role together by Guid keys, with navigation properties
 * to each and to the authorizations that point at this row.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    using System.Collections.Generic;
    
    public partial class AUAu_Authentication
    {
        public AUAu_Authentication()
        {
            // Starts as an empty set, so authorizations can be added to a new entity without a
            // null check.
            this.AUAz_Authorization = new HashSet<AUAz_Authorization>();
        }
    
        public System.Guid AUAu_Id { get; set; }
        public System.Guid AUAu_User_Id { get; set; }
        public System.Guid AUAu_Product_Id { get; set; }
        public System.Guid AUAu_Role_Id { get; set; }
    
        public virtual AUUs_User AUUs_User { get; set; }
        public virtual AUPr_Product AUPr_Product { get; set; }
        public virtual AURo_Role AURo_Role { get; set; }
        public virtual ICollection<AUAz_Authorization> AUAz_Authorization { get; set; }
    }
}
