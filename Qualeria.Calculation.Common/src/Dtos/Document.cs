/*
 * Holds a document's metadata with its version and tag lists, and copies interface-typed versions
 * and tags into these concrete types. Lists start empty in the constructor, the current version is
 * kept out of JSON, and equality and hashing use ID alone.
 */
using Qualeria.Calculation.Common.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     A document attached to an item, with its versions and tags, as the API loads it (twin of FastDocument).
    /// </summary>
    public class Document : IDocument
    {
        /// <summary>
        ///     The owner id of documents that belong to no item: those are the shared documents.
        /// </summary>
        public static readonly Guid SharedDocumentOwnerId = Guid.Empty;

        public Document()
        {
            // Both lists start empty, so readers and the IDocument views never see null after
            // construction.
            Tags = new List<DocumentTag>();
            DocumentVersions = new List<DocumentVersion>();
        }

        public Guid ID { get; set; }

        public Guid CurrentDocumentVersionID { get; set; }

        public Guid OwnerID { get; set; }

        public string Comment { get; set; }

        public string Extension { get; set; }

        public string KeyWords { get; set; }

        public string Name { get; set; }

        public bool IsPicture { get; set; }

        public List<DocumentVersion> DocumentVersions { get; set; }

        public List<DocumentTag> Tags { get; set; }

        /// <summary>
        /// Excluded from JSON, so only CurrentDocumentVersionID survives serialization and this
        /// reference is not restored by deserializing.
        /// </summary>
        [JsonIgnore]
        public DocumentVersion CurrentDocumentVersion { get; set; }

        /// <summary>
        ///     Clears the lazy loaded bytes of the current version so the garbage collector can remove them.
        /// </summary>
        public void ResetBytes()
        {
            // Only bytes already loaded are dropped; a Lazy that was never read is kept so it can
            // still load later. After this, IDocumentVersion.Bytes on that version returns null.
            if (CurrentDocumentVersion?.Bytes != null && CurrentDocumentVersion.Bytes.IsValueCreated)
            {
                CurrentDocumentVersion.Bytes = null;
            }
        }

        #region IDocument

        Guid IDocument.CurrentversionID
        {
            get => CurrentDocumentVersionID;
            set => CurrentDocumentVersionID = value;
        }

        string IDocument.Keywords
        {
            get => KeyWords;
            set => KeyWords = value;
        }

        IEnumerable<IDocumentVersion> IDocument.DocumentVersions => DocumentVersions;

        IEnumerable<IDocumentTag> IDocument.Tags => Tags;

        void IDocument.SetDocumentVersions(IEnumerable<IDocumentVersion> versions)
        {
            // A DocumentVersion is reused as it is; any other version is copied, and its bytes are
            // read from the source object only when the Lazy is first asked for them.
            DocumentVersions = versions.Select(v => v as DocumentVersion ?? new DocumentVersion
            {
                Id = v.ID,
                Comment = v.Comment,
                FileLength = v.FileLength,
                Version = v.Version,
                VersionDate = v.VersionDate,
                Bytes = new Lazy<byte[]>(() => v.Bytes)
            }).ToList();
        }

        void IDocument.SetDocumentTags(IEnumerable<IDocumentTag> tags)
        {
            // Every tag is copied into a new DocumentTag, even when it already is one.
            Tags = tags.Select(t => new DocumentTag { ID = t.ID, Name = t.Name, Code = t.Code, Order = t.Order }).ToList();
        }

        #endregion

        public override bool Equals(object obj)
        {
            // Two documents with the same ID are equal whatever their names, versions or tags.
            return obj is Document other && ID.Equals(other.ID);
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }

    public class DocumentTag : IDocumentTag
    {
        /// <summary>
        /// Always null, so a tag gives no way back to its document.
        /// </summary>
        IDocument IDocumentTag.Document => null;

        public Guid ID { get; set; }

        public int? Order { get; set; }

        public int Code { get; set; }

        public string Name { get; set; }
    }
}
