/*
 * Entity row of five Guid columns relating an access id, a role id, a target id and a product id,
 * with no navigation properties.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class AURa_RoleAuthorization
    {
        public System.Guid AURa_ID { get; set; }
        public System.Guid AURa_Ac_ID { get; set; }
        public System.Guid AURa_Ro_ID { get; set; }
        public System.Guid AURa_Target_ID { get; set; }
        public System.Guid AURa_Product_ID { get; set; }
    }
}
