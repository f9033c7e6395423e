/*
 * One stored version of a document, holding its number, date, comment, size and content. The
 * content sits behind a Lazy, so the bytes load only when first read. LiveData offers the bytes as
 * a plain array and wraps any assigned array in a new Lazy. Equality and hashing use Id only.
 */
using Qualeria.Utilities;
using Newtonsoft.Json;
using System;
using System.Threading;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Fast.DTOs
{
    public class FastDocumentVersion : DirtyNotifier, IDocumentVersion
    {
        private string _comment;
        /// <summary>
        /// Null until assigned. FastDocument.ResetBytes sets it back to null to release content
        /// that has already loaded.
        /// </summary>
        private Lazy<byte[]> _bytes;
        private int _version;

        private DateTime? _versionDate;

        public Guid Id { get; set; }

        public bool IsBlob { get; set; }

        /// <summary>
        /// Stored length, readable without loading the bytes.
        /// </summary>
        public int FileLength { get; set; }

        public string Comment { get { return _comment; } set { _comment = value; SendPropertyChanged(nameof(Comment)); } }

        [JsonIgnore]
        public Lazy<byte[]> Bytes { get { return _bytes; } set { _bytes = value; SendPropertyChanged(nameof(Bytes)); } }

        public byte[]? LiveData
        {
            get => Bytes?.Value;
            // PublicationOnly lets several threads run the factory, but it only returns the
            // captured array, so each thread yields the same array. Assigning null stores a Lazy
            // that yields null rather than clearing Bytes.
            set => Bytes = new Lazy<byte[]>(() => value!, LazyThreadSafetyMode.PublicationOnly);
        }

        public int Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
                SendPropertyChanged(nameof(Version));
            }
        }

        public DateTime? VersionDate
        {
            get
            {
                return _versionDate;
            }
            set
            {
                _versionDate = value;
                SendPropertyChanged(nameof(VersionDate));
            }
        }

        Guid IDocumentVersion.ID
        {
            get => Id;
            set => Id = value;
        }

        /// <summary>
        /// Reading forces the Lazy to load. It returns null when no Lazy is set.
        /// </summary>
        byte[] IDocumentVersion.Bytes => Bytes?.Value;

        IDocument IDocumentVersion.Document => null;

        public override bool Equals(object obj)
        {
            if (obj is FastDocumentVersion)
            {
                return Id.Equals(((FastDocumentVersion)obj).Id);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
