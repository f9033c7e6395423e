/*
 * Contract for a stored document: ids, owner, name, extension, keywords and the current version
 * id, plus version and tag collections.
 */
using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IDocument
    {
        Guid ID { get; set; }
        Guid OwnerID { get; set; }
        string Comment { get; set; }
        Guid CurrentversionID { get; set; }
        string Keywords { get; set; }
        string Name { get; set; }
        string Extension { get; set; }
        /// <summary>
        /// The version and tag collections are get-only here; they are replaced through
        /// SetDocumentVersions and SetDocumentTags.
        /// </summary>
        IEnumerable<IDocumentVersion> DocumentVersions { get; }
        IEnumerable<IDocumentTag> Tags { get; }
        void SetDocumentVersions(IEnumerable<IDocumentVersion> versions);
        void SetDocumentTags(IEnumerable<IDocumentTag> tags);
    }
}
