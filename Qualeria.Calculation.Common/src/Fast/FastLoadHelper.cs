/*
 * Converts document, document-link, Nobb-link and tag entities into Fast DTOs, using a
 * FastCalculation's dictionaries keyed by owner ID as a cache when a calculation is given.
 * GetFastDocument, GetFastDocumentLink and GetFastNobbLink first look for a DTO with the same ID
 * in the owner's list, and they build and add a new one only on a miss, so repeated calls return
 * the same instance. The link helpers reach their documents through GetFastDocument. Optional
 * version, tag or entity arguments are pushed onto the source entities before those entities are
 * read. Tag conversion builds a fresh object graph on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Qualeria.Utilities;
using Newtonsoft.Json;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Interfaces;

// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Fast
{
    public class FastLoadHelper
    {
        /// <summary>
        /// Returns the DTO cached in calculation.AllDocuments under doc.OwnerID with a matching ID,
        /// or builds one through GetFastDocumentCore and caches it; a null doc gives null, and a
        /// null calculation means nothing is cached.
        /// </summary>
        public static FastDocument GetFastDocument(FastCalculation calculation, IDocument doc,
            IEnumerable<IDocumentVersion> allVersions = null,
            IEnumerable<IDocumentTag> allTags = null)
        {
            if (doc == null)
            {
                return  null;
            }

            // The key is the document's own OwnerID, so the same document ID under another owner
            // is a separate entry; each owner's list is searched linearly by ID.
            FastDocument res = (calculation == null) || 
                !calculation.AllDocuments.ContainsKey(doc.OwnerID) ? 
                null : calculation.AllDocuments[doc.OwnerID].Find(
                i => i.ID == doc.ID);
            if (res == null)
            {
                res = GetFastDocumentCore(calculation, doc, allVersions, allTags);
                if (calculation != null)
                {
                    if (!calculation.AllDocuments.ContainsKey(doc.OwnerID))
                    {
                        calculation.AllDocuments.Add(doc.OwnerID, new List<FastDocument>());
                    }

                    calculation.AllDocuments[doc.OwnerID].Add(res);
                }
            }

            return res;
        }

        /// <summary>
        /// Builds a FastDocument from doc, or returns the one the calculation already holds, and
        /// adds nothing to any cache itself; doc must not be null.
        /// </summary>
        public static FastDocument GetFastDocumentCore(FastCalculation calculation, IDocument doc,
            IEnumerable<IDocumentVersion> allVersions = null,
            IEnumerable<IDocumentTag> allTags = null)
        {
            FastDocument fastDoc = null;
            if (calculation != null && calculation.AllDocuments.ContainsKey(doc.OwnerID))
            {
                fastDoc = calculation.AllDocuments[doc.OwnerID].Find(i => i.ID == doc.ID);
            }

            if (fastDoc == null)
            {
                fastDoc = new FastDocument
                {
                    ID = doc.ID,
                    OwnerID = doc.OwnerID,
                    Comment = doc.Comment,
                    CurrentDocumentVersionID = doc.CurrentversionID,
                    KeyWords = doc.Keywords,
                    Name = doc.Name,
                    Extension = doc.Extension,
                    IsPicture = false
                };

                // Any supplied versions are handed to doc before DocumentVersions is enumerated
                // below.
                if (allVersions != null)
                {
                    doc.SetDocumentVersions(allVersions);
                }

                foreach (var dv in doc.DocumentVersions)
                {
                    fastDoc.DocumentVersions.Add(GetFastDocumentVersion(dv));
                }

                // The current version is the one whose Id equals CurrentDocumentVersionID; if none
                // matches, the highest Version wins, so versions 1, 2 and 3 with an unknown
                // current ID give version 3; with no versions it stays unset.
                if (fastDoc.DocumentVersions.Any())
                {
                    fastDoc.CurrentDocumentVersion = fastDoc.DocumentVersions.
                        FirstOrDefault(i => i.Id == fastDoc.CurrentDocumentVersionID);
                    if (fastDoc.CurrentDocumentVersion == null && fastDoc.DocumentVersions.Any())
                    {
                        fastDoc.CurrentDocumentVersion = fastDoc.DocumentVersions.OrderByDescending(i => i.Version).First();
                    }
                }

                // Tags are likewise handed to doc before Tags is enumerated, and each becomes a
                // FastDocumentTag keeping its ID, name, code and order.
                if (allTags != null)
                {
                    doc.SetDocumentTags(allTags);
                }

                foreach (var dt in doc.Tags)
                {
                    fastDoc.Tags.Add(new FastDocumentTag
                    {
                        ID = dt.ID,
                        Name = dt.Name,
                        Code = dt.Code,
                        Order = dt.Order
                    });
                }
            }

            return fastDoc;
        }

        /// <summary>
        /// Copies the version metadata at once but wraps Bytes in a Lazy, so dv.Bytes is read only
        /// on first access; with PublicationOnly, concurrent first reads may each call dv.Bytes,
        /// but all of them see the first stored result.
        /// </summary>
        public static FastDocumentVersion GetFastDocumentVersion(IDocumentVersion dv)
        {
            return new FastDocumentVersion
            {
                Bytes = new Lazy<byte[]>(() => dv.Bytes, LazyThreadSafetyMode.PublicationOnly),
                Comment = dv.Comment,
                FileLength = dv.FileLength,
                IsBlob = dv is IBinaryVersion,
                Id = dv.ID,
                Version = dv.Version,
                VersionDate = dv.VersionDate
            };
        }

        /// <summary>
        /// Returns the link cached under link.OwnerID with a matching ID, or builds one and
        /// attaches its document through GetFastDocument, so that document is cached as well.
        /// </summary>
        public static FastDocumentLink GetFastDocumentLink(FastCalculation calculation, IDocumentLink link,
            IDocument doc = null, IEnumerable<IDocumentVersion> versions = null,
            IEnumerable<IDocumentTag> tags = null)
        {
            FastDocumentLink res = (calculation == null) || !calculation.AllDocumentLinks.ContainsKey(
                link.OwnerID) ? null : calculation.AllDocumentLinks[link.OwnerID].Find(
                    i => i.ID == link.ID);
            if (res == null)
            {
                res = new FastDocumentLink
                {
                    DocumentID = link.DocumentID,
                    ID = link.ID,
                    OwnerID = link.OwnerID,
                    OwnerType = link.OwnerType
                };
               
                // An explicit doc is attached before link.Document is read; versions and tags go
                // on to GetFastDocument, which uses them only when it builds a new document.
                if (doc != null)
                {
                    link.SetDocumentEntity(doc);
                }
                res.Document = GetFastDocument(calculation, link.Document, versions, tags);
                if (calculation != null)
                {
                    if (!calculation.AllDocumentLinks.ContainsKey(link.OwnerID))
                    {
                        calculation.AllDocumentLinks.Add(link.OwnerID, new List<FastDocumentLink>());
                    }

                    calculation.AllDocumentLinks[link.OwnerID].Add(res);
                }
            }

            return res;
        }

        /// <summary>
        /// Unlike the other helpers, this one attaches the supplied nobbDoc, doc, versions and tags
        /// to the link's entities before checking the cache, so they are set even on a cache hit;
        /// each of these steps needs the link to already reach the object it is set on.
        /// </summary>
        public static FastNobbLink GetFastNobbLink(FastCalculation calculation, INobbLink link,
            INobbDoc nobbDoc = null, IDocument doc = null, IEnumerable<IDocumentVersion> versions = null,
            IEnumerable<IDocumentTag> tags = null)
        {
            FastNobbLink res = (calculation != null) && calculation.AllNobbLinks.ContainsKey(link.OwnerID) ? calculation.AllNobbLinks[link.OwnerID].Find(
                    i => i.ID == link.ID) : null;
            if (nobbDoc != null)
            {
                link.SetNobbDocEntity(nobbDoc);
            }

            if (doc != null)
            {
                link.NobbDoc.SetDocumentEntity(doc);
            }

            if (versions != null)
            {
                link.NobbDoc.Document.SetDocumentVersions(versions);
            }

            if (tags != null)
            {
                link.NobbDoc.Document.SetDocumentTags(tags);
            }

            if (res == null)
            {
                // The nested document is resolved without versions or tags because these were
                // already set on the entity above.
                res = new FastNobbLink
                {
                    ID = link.ID,
                    NobbDoc = new FastNobbDoc
                    {
                        Document = GetFastDocument(calculation, link.NobbDoc.Document, null, null),
                        ID = link.NobbDoc.ID,
                        Link = link.NobbDoc.Link,
                        Name = link.NobbDoc.Name,
                        NobbNumber = link.NobbDoc.NobbNumber,
                        Type = link.NobbDoc.Type
                    },
                    NobbId = link.NobbId,
                    OwnerID = link.OwnerID
                };

                if (calculation != null)
                {
                    if (!calculation.AllNobbLinks.ContainsKey(link.OwnerID))
                    {
                        calculation.AllNobbLinks.Add(link.OwnerID, new List<FastNobbLink>());
                    }

                    calculation.AllNobbLinks[link.OwnerID].Add(res);
                }
            }

            return res;
        }

        /// <summary>
        /// Builds a selected tag from a flattened TagAndObjectId, taking the group ID, name and
        /// description from flat fields but the group type from tag.SelectedTag; both ID and
        /// GroupAssignedTagID of the assigned tag come from AssignedTagId.
        /// </summary>
        public static FastSelectedTag GetFastTag(FastCalculation calculation, Calculation.Common.Tags.TagAndObjectId tag)
        {
            FastSelectedTag res = new FastSelectedTag
            {
                GroupAssignedTagID = tag.AssignedTagId,
                ID = tag.SelectedTag.ID,
                ObjectID = tag.ObjectId,
                AssignedTag = new FastAssignedTag
                {
                    ID = tag.AssignedTagId,
                    TagGroup = new FastTagGroup
                    {
                        ID = tag.GroupId,
                        Name = tag.GroupName,
                        Description = tag.GroupDesc,
                        TagGroupType = tag.SelectedTag.AssignedTag.TagGroup.TagGroupType
                    },
                    Tag = new FastTag
                    {
                        ID = tag.Tag.ID,
                        Name = tag.Tag.Name,
                        Number = tag.Tag.Number,
                        TargetType = tag.Tag.TargetType
                    },
                    TagGroupID = tag.GroupId,
                    TagID = tag.Tag.ID
                }
            };

            return res;
        }

        /// <summary>
        /// Produces the same DTO shape as the overload above, here from an ISelectedTag, by
        /// following AssignedTag to its TagGroup and Tag, which must all be non-null.
        /// </summary>
        public static FastSelectedTag GetFastTag(FastCalculation calculation, ISelectedTag tag)
        {
            FastSelectedTag res = new FastSelectedTag
            {
                GroupAssignedTagID = tag.GroupAssignedTagID,
                ID = tag.ID,
                ObjectID = tag.ObjectID,
                AssignedTag = new FastAssignedTag
                {
                    ID = tag.GroupAssignedTagID,
                    TagGroup = new FastTagGroup
                    {
                        ID = tag.AssignedTag.TagGroupID,
                        Name = tag.AssignedTag.TagGroup.Name,
                        Description = tag.AssignedTag.TagGroup.Description,
                        TagGroupType = tag.AssignedTag.TagGroup.TagGroupType
                    },
                    Tag = new FastTag
                    {
                        ID = tag.AssignedTag.TagID,
                        Name = tag.AssignedTag.Tag.Name,
                        Number = tag.AssignedTag.Tag.Number,
                        TargetType = tag.AssignedTag.Tag.TargetType
                    },
                    TagGroupID = tag.AssignedTag.TagGroupID,
                    TagID = tag.AssignedTag.TagID
                }
            };

            return res;
        }
    }
}
