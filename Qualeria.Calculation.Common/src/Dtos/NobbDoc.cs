/*
 * Two change-notifying entities pair a document entry with the links that point to it. NobbDoc
 * holds a Document, identifying strings and a list of NobbLink, while each NobbLink carries an
 * owner id, a NobbId and a back reference to its NobbDoc. Each property with a backing field
 * stores the value and raises a change notification on every set, with no equality check. Explicit
 * interface members expose these entities through their interfaces and let callers attach entities
 * passed in as interface types.
 */
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Utilities;
using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Dtos
{
    public class NobbDoc : DirtyNotifier, INobbDoc
    {
        public Guid Id { get; set; }

        private Document _document;
        public Document Document
        {
            get => _document;
            set
            {
                _document = value;
                SendPropertyChanged("Document");
            }
        }

        /// <summary>
        /// Only replacing the whole list raises a notification, since List&lt;T&gt; gives no notice
        /// when items are added or removed.
        /// </summary>
        private List<NobbLink> _nobbLinks;
        public List<NobbLink> NobbLinks
        {
            get => _nobbLinks;
            set
            {
                _nobbLinks = value;
                SendPropertyChanged("NobbLinks");
            }
        }

        private string _nobbNumber;

        public string NobbNumber
        {
            get => _nobbNumber;
            set
            {
                _nobbNumber = value;
                SendPropertyChanged("NobbNumber");
            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                SendPropertyChanged("Name");
            }
        }

        private string _link;
        public string Link 
        {
            get => _link;
            set
            {
                _link = value;
                SendPropertyChanged("Link");
            }
        }

        private string _type;
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                SendPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Read-only alias of Id, so both names always return the same Guid.
        /// </summary>
        public Guid ID { get => Id; }
        /// <summary>
        /// Falls back to Guid.Empty when no Document is attached, so callers get a value instead of
        /// a null reference.
        /// </summary>
        public Guid DocumentID => Document?.ID ?? Guid.Empty;

        IDocument INobbDoc.Document => Document;

        /// <summary>
        /// Because of the 'as' cast, an IDocument that is not a Document clears Document to null
        /// instead of throwing.
        /// </summary>
        void INobbDoc.SetDocumentEntity(IDocument document) => Document = document as Document;
    }

    public class NobbLink : DirtyNotifier, INobbLink
    {
        public Guid ID { get; set; }

        private Guid _ownerId;
        public Guid OwnerID
        {
            get => _ownerId;
            set
            {
                _ownerId = value;
                SendPropertyChanged("OwnerID");
            }
        }

        private Guid _nobbId;

        public Guid NobbId
        {
            get => _nobbId;
            set
            {
                _nobbId = value;
                SendPropertyChanged("NobbId");
            }
        }

        public NobbDoc NobbDoc { get; set; }
        INobbDoc INobbLink.NobbDoc => NobbDoc;

        /// <summary>
        /// Because of the 'as' cast, an INobbDoc of another type sets NobbDoc to null instead of
        /// throwing.
        /// </summary>
        void INobbLink.SetNobbDocEntity(INobbDoc nobbDoc) => NobbDoc = nobbDoc as NobbDoc;
    }
}
