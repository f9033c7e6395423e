/*
 * Entity row for a tag group, with a Guid key, name and description.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class Ca_TagGroup
    {
        public System.Guid ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
