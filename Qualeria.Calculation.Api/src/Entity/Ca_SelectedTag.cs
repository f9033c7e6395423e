/*
 * Entity row marking that the object with ObjectID has an assigned tag; GetTags in Repository
 * reads these rows.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class Ca_SelectedTag
    {
        public System.Guid ID { get; set; }
        public System.Guid ObjectID { get; set; }
        public System.Guid GroupAssignedTagID { get; set; }
    
        public virtual Ca_AssignedTag Ca_AssignedTag { get; set; }
    }
}
