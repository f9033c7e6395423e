/*
 * One version of a document. Bytes and FileLength are read-only, while the version number, comment
 * and optional date can be set.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IDocumentVersion
    {
        Guid ID { get; set; }

        Byte[] Bytes { get; }

        string Comment { get; set; }

        int FileLength { get; }

        int Version { get; set; }

        DateTime? VersionDate { get; set; }

        IDocument Document { get; }
    }
}
