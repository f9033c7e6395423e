/*
 * Links a document to an owner, identified by OwnerID and an integer OwnerType, and can carry the
 * loaded FastDocument. Equality and hashing use the link's own ID, and byte release is passed on
 * to the attached document.
 */
using Qualeria.Utilities;
using Newtonsoft.Json;
using System;

namespace Qualeria.Calculation.Common.Fast.DTOs
{
    public class FastDocumentLink : DirtyNotifier
    {
        public Guid ID { get; set; }
        public Guid DocumentID { get; set; }
        public Guid OwnerID { get; set; }
        public int OwnerType { get; set; }

        public FastDocument? Document { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is FastDocumentLink)
            {
                return ID.Equals(((FastDocumentLink)obj).ID);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>
        /// Does nothing when no document is attached; otherwise it releases that document's loaded
        /// bytes.
        /// </summary>
        public void ResetBytes()
        {
            if (Document != null)
            {
                Document.ResetBytes();
            }
        }
    }
}
