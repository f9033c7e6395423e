/*
 * Links a document to an owner given by OwnerID and an integer OwnerType. Document is nullable and
 * is assigned only through SetDocumentEntity, separately from DocumentID.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IDocumentLink
    {
        Guid ID { get; set; }
        Guid OwnerID { get; set; }
        Guid DocumentID { get; set; }
        Int32 OwnerType { get; set; }

        void SetDocumentEntity(IDocument document);
        IDocument? Document { get; }
    }
}
