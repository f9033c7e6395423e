/*
 * Entity row holding a role's Guid key and its name.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class AURo_Role
    {
        public System.Guid AURo_Id { get; set; }
        public string AURo_Name { get; set; }
    }
}
