/*
 * Carries a document link's ids and owner type, passes ResetBytes on to its document, and compares
 * links by ID only.
 */
using System;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     Links a <see cref="Document"/> to an owner item (twin of FastDocumentLink).
    /// </summary>
    public class DocumentLink
    {
        public Guid ID { get; set; }

        public Guid DocumentID { get; set; }

        public Guid OwnerID { get; set; }

        public int OwnerType { get; set; }

        public Document Document { get; set; }

        public void ResetBytes()
        {
            // A link without a Document has nothing to release, so the call does nothing.
            if (Document != null)
            {
                Document.ResetBytes();
            }
        }

        public override bool Equals(object obj)
        {
            return obj is DocumentLink other && ID.Equals(other.ID);
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }
}
