/*
 * Entity row assigning a Ca_Tag to a Ca_TagGroup by their Guid keys, with navigation properties to
 * both.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class Ca_AssignedTag
    {
        public System.Guid ID { get; set; }
        public System.Guid TagID { get; set; }
        public System.Guid TagGroupID { get; set; }
    
        public virtual Ca_Tag Ca_Tag { get; set; }
        public virtual Ca_TagGroup Ca_TagGroup { get; set; }
    }
}
