/*
 * Holds one version's metadata and a Lazy over its bytes; the bytes are kept out of JSON and
 * equality uses Id alone.
 */
using Qualeria.Calculation.Common.Interfaces;
using Newtonsoft.Json;
using System;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     One stored version of a <see cref="Document"/>; its bytes are read when first asked for (twin of FastDocumentVersion).
    /// </summary>
    public class DocumentVersion : IDocumentVersion
    {
        public Guid Id { get; set; }

        public bool IsBlob { get; set; }

        public int FileLength { get; set; }

        public string Comment { get; set; }

        [JsonIgnore]
        public Lazy<byte[]> Bytes { get; set; }

        public int Version { get; set; }

        public DateTime? VersionDate { get; set; }

        Guid IDocumentVersion.ID
        {
            get => Id;
            set => Id = value;
        }

        /// <summary>
        /// Reading this forces the Lazy to load its bytes; it returns null once Document.ResetBytes
        /// has cleared Bytes.
        /// </summary>
        byte[] IDocumentVersion.Bytes => Bytes?.Value;

        /// <summary>
        /// Always null, so a version gives no way back to its document.
        /// </summary>
        IDocument IDocumentVersion.Document => null;

        public override bool Equals(object obj)
        {
            return obj is DocumentVersion other && Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
