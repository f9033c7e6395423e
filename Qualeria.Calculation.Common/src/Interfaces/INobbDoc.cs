/*
 * Describes a read-only document record with IDs, a link, a type, a number and a name; Document
 * has no setter and is attached through SetDocumentEntity.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface INobbDoc
    {
        Guid ID { get; }

        Guid DocumentID { get; }

        string Link { get; }

        string Type { get; }

        string NobbNumber { get; }

        string Name { get; }

        IDocument Document { get; }

        void SetDocumentEntity(IDocument document);
    }
}
