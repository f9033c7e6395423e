/*
 * Entity row describing a document by link, name, NobbNr and type, tied by DocumentID to an
 * FXDo_Document.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class Ca_NobbDoc
    {
        public System.Guid ID { get; set; }
        public System.Guid DocumentID { get; set; }
        public string Link { get; set; }
        public string Name { get; set; }
        public string NobbNr { get; set; }
        public string Type { get; set; }
    
        public virtual FXDo_Document FXDo_Document { get; set; }
    }
}
