/*
 * Entity row linking one AUAu_Authentication, through AUAz_Authentication_Id, to an access id and
 * a target id, with navigation back to it.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class AUAz_Authorization
    {
        public System.Guid AUAz_Id { get; set; }
        public System.Guid AUAz_Authentication_Id { get; set; }
        public System.Guid AUAz_Access_Id { get; set; }
        public System.Guid AUAz_Target_Id { get; set; }
    
        public virtual AUAu_Authentication AUAu_Authentication { get; set; }
    }
}
