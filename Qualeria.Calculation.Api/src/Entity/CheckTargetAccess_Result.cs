/*
 * One row returned by CheckTargetAccess; ListCalculationsCore lets a project through only when
 * some row has AUAc_Read true.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class CheckTargetAccess_Result
    {
        public System.Guid AUAc_ID { get; set; }
        public Nullable<bool> AUAc_Read { get; set; }
    }
}
