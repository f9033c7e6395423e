/*
 * Entity row holding a user's Guid key, login string and SID string.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class AUUs_User
    {
        public System.Guid AUUs_Id { get; set; }
        public string AUUs_Login { get; set; }
        public string AUUs_SID { get; set; }
    }
}
