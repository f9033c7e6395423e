/*
 * Represents a stored document together with its versions and tags, and exposes the bytes and size
 * of one current version. The current version is resolved lazily. The getter looks up
 * CurrentDocumentVersionID in DocumentVersions, falls back to the highest Version number, and
 * caches the result while keeping the ID field in step. Setting the ID drops the cache when it no
 * longer matches, so the next read resolves again. The IDocument members map onto the same
 * properties and convert incoming versions and tags to the Fast types. Equality rests on ID alone.
 */
using Qualeria.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Fast.DTOs
{
    public class FastDocument : DirtyNotifier, IDocument
    {
        /// <summary>
        /// Written by the public setter and also directly by the CurrentDocumentVersion getter and
        /// setter. Those direct writes raise no change notification for this property.
        /// </summary>
        private Guid _currentDocumentVersionID;

        private Guid _ownerId;

        /// <summary>
        /// Cached result of the version lookup. When it is null, the next read of
        /// CurrentDocumentVersion searches DocumentVersions again.
        /// </summary>
        private FastDocumentVersion? _currentVersion;

        private List<FastDocumentTag>? _tags;
        private string _keywords;
        private string _name;

        /// <summary>
        /// Both lists start empty, so a new instance has non-null Tags, and CurrentDocumentVersion
        /// returns null until versions are added.
        /// </summary>
        public FastDocument()
        {
            Tags = new();
            DocumentVersions = new();
        }

        public Guid ID { get; set; }

        public Guid CurrentDocumentVersionID
        {
            get { return _currentDocumentVersionID; }
            // The cache is kept only when it already points at the new ID. For example, switching
            // from version A's Id to version B's clears it, so the next read looks up B. Setting
            // Guid.Empty also clears it, and the getter then falls back to the latest version.
            set { if (_currentVersion?.Id != value) { _currentVersion = null; } _currentDocumentVersionID = value; SendPropertyChanged(nameof(CurrentDocumentVersionID)); }
        }

        public Guid OwnerID
        {
            get { return _ownerId; }
            set { _ownerId = value; SendPropertyChanged(nameof(OwnerID)); }
        }

        [JsonIgnore]
        public byte[]? Bytes { get { return CurrentDocumentVersion?.Bytes?.Value; } }

        /// <summary>
        /// Clears the lazy loaded bytes field to enable garbage collector to remove it, if referenced by any other variable.
        /// </summary>
        public void ResetBytes()
        {
            // Only a Lazy that has already produced its value is dropped; one that has not loaded
            // yet is left to load on demand. Afterwards Bytes returns null until a new Lazy is
            // assigned to the version.
            if (CurrentDocumentVersion?.Bytes != null && CurrentDocumentVersion.Bytes.IsValueCreated)
            {
                CurrentDocumentVersion.Bytes = null; // This makes it ready for garbage collection if referenced by any other variable.
            }
        }

        public string? Comment { get; set; }

        public string? FileName { get; set; }

        public string? Extension { get; set; }

        [JsonIgnore]
        public bool IsShared { get { return OwnerID == Qualeria.Calculation.Common.Dtos.Document.SharedDocumentOwnerId; } }

        public bool IsPicture { get; set; }

        [JsonIgnore]
        public FastDocumentVersion? CurrentDocumentVersion
        {
            get
            {
                // Resolution runs only when nothing is cached and at least one version exists.
                // With no versions, the property stays null.
                if (_currentVersion == null && DocumentVersions != null && DocumentVersions.Any())
                {
                    if (CurrentDocumentVersionID != Guid.Empty)
                    {
                        _currentVersion = DocumentVersions.FirstOrDefault(i => i.Id == CurrentDocumentVersionID);
                    }

                    // Runs when the ID is empty or matches no version. Ordering by Version and
                    // taking the last picks the highest number, so versions 1, 3 and 2 give
                    // version 3.
                    if (_currentVersion == null)
                    {
                        // Return with the latest version if current version not found
                        _currentVersion = DocumentVersions.OrderBy(i => i.Version).Last();
                    }

                    // The field is written directly, so the stored ID matches the chosen version
                    // without the getter raising a change notification.
                    _currentDocumentVersionID = _currentVersion.Id;
                }

                return _currentVersion;
            }
            set
            {
                _currentVersion = value;
                // Assigning null leaves the old ID in place, so the next read may resolve that
                // same ID again.
                if (value != null) { _currentDocumentVersionID = value.Id; }
                SendPropertyChanged(nameof(CurrentDocumentVersion));
            }
        }

        public List<FastDocumentVersion>? DocumentVersions { get; set; }

        [JsonIgnore]
        public int FileSize
        {
            get
            {
                // FileLength is a stored number, so reading the size does not load the bytes. The
                // size is 0 when no version resolves.
                if (CurrentDocumentVersion != null)
                {
                    return CurrentDocumentVersion.FileLength;
                }
                else
                {
                    return 0;
                }
            }
        }

        public List<FastDocumentTag> Tags
        {
            // The null-forgiving operator assumes the constructor's empty list has not been
            // replaced with null.
            get => _tags!;
            set { _tags = value; SendPropertyChanged(nameof(Tags)); }
        }

        public string KeyWords
        {
            get => _keywords;
            set { _keywords = value; SendPropertyChanged(nameof(KeyWords)); }
        }

        public string Name
        {
            get => _name;
            set { _name = value; SendPropertyChanged(nameof(Name)); }
        }

        [JsonIgnore]
        public string BitmapImage { get { return string.Empty; } }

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
            // Replaces the whole list with the results of FastLoadHelper.GetFastDocumentVersion.
            // _currentVersion is left as it was, so a version resolved earlier stays current until
            // the ID changes.
            DocumentVersions = versions.Select(FastLoadHelper.GetFastDocumentVersion).ToList();
        }

        void IDocument.SetDocumentTags(IEnumerable<IDocumentTag> tags)
        {
            // Copies ID, Name, Code and Order into new FastDocumentTag objects. The setter then
            // raises a Tags change notification.
            Tags = tags.Select(t => new FastDocumentTag { ID = t.ID, Name = t.Name, Code = t.Code, Order = t.Order }).ToList();
        }

        #endregion

        /// <summary>
        /// Two documents are equal when their IDs match, whatever their names, versions or tags.
        /// GetHashCode uses the same ID, so hashed collections agree with this test.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FastDocument)
            {
                return ID.Equals(((FastDocument)obj).ID);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

    }

    public class FastDocumentTag : IDocumentTag
    {
        /// <summary>
        /// These tags carry no back-reference to a document; the interface's Document is always
        /// null.
        /// </summary>
        IDocument IDocumentTag.Document => null;

        public Guid ID { get; set; }

        public int? Order { get; set; }

        public int Code { get; set; }

        public string? Name { get; set; }
    }
}
