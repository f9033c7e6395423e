/*
 * Entity row for a tag, with a Guid key, name, number and optional target type.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class Ca_Tag
    {
        public System.Guid ID { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public Nullable<int> TargetType { get; set; }
    }
}
