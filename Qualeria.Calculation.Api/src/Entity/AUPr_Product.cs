/*
 * Entity row holding a product's Guid key and its name.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class AUPr_Product
    {
        public System.Guid AUPr_Id { get; set; }
        public string AUPr_Name { get; set; }
    }
}
