/*
 * Entity row linking an owner id to a Ca_NobbDoc through NobbID, with navigation to that document.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class Ca_NobbLink
    {
        public System.Guid ID { get; set; }
        public System.Guid OwnerID { get; set; }
        public System.Guid NobbID { get; set; }
    
        public virtual Ca_NobbDoc Ca_NobbDoc { get; set; }
    }
}
