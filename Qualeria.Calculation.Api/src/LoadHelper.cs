using Qualeria.Calculation.Api.Entity;
using Qualeria.Calculation.Common.Dtos;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Qualeria.Calculation.Api
{
    /// <summary>
    /// <para> WE HAVE A PROBLEM: THE FINAL VIEWMODELS
    /// (WPF calculationreview, Web Homepage detail)
    /// are reachable via 2 different object paths,
    /// and strangley they require the same derived
    /// objects to be loaded with different additional
    /// parameters.... (lol, now I lost track of our code)
    /// </para>
    /// <para>
    /// 1)  deliver ALL data required, nothing more (consistency)
    /// 2)  and each derived object should ALWAYS deliver all derived
    ///     data as well (navigation)
    /// 
    /// HOW? this needs decissions:
    /// 
    /// you want all OWNED data per aggregate. For 
    /// example the document with all related documents
    /// 
    /// Nobb Links: what does it mean to load all related DOCUMENTLINKS,
    /// or alle RELATED DOCUMENTLINKS FOR ALL DOCUMENTS (a construction for
    /// each element in that list) ... a cycle!
    /// 
    /// solution:
    /// 
    /// a) IGNORE VIEW MODELS! they will later be contained in these 
    /// dtos, and are just a problem of consequence (code in view models
    /// should be quite there own little thing)
    /// (ONLY THE TOP LEVEL ELEMENT GETS AN EXTRA PARENT OBJECT SO )
    /// </para>
    /// 
    /// </summary>
    class LoadHelper
    {
        Dictionary<Guid, Tag> _allTags;
        Dictionary<Guid, TagGroup> _allGroups;

        public LoadHelper()
        {
            _allTags = new Dictionary<Guid, Tag>();
            _allGroups = new Dictionary<Guid, TagGroup>();
        }
        
        /// <summary>
        /// load all nobb links to this calculation,
        /// only (not the nobb links of the documents or
        /// links)
        /// </summary>
        /// <param name="context"></param>
        /// <param name="calculation"></param>
        /// <returns></returns>
        public IDictionary<Guid, List<NobbLink>> GetNobbLinks(Entities context, Calculation.Common.Dtos.Calculation calculation)
        {

            var nobbLinks = context.Ca_NobbLink
                .Include(i=>i.Ca_NobbDoc.FXDo_Document.FXDv_DocumentVersion)
                .Include(i => i.Ca_NobbDoc.FXDo_Document.FXDt_DocumentTag.Select(x => x.FXLv_LookupValue));

            return nobbLinks.SelectMany(nl => context.Ca_CalculationDirectEdge.Where(e => e.TargetID == nl.OwnerID), (nl, e) => new { nl, e }).Where(h => h.e.CalculationID == calculation.Id).Select(h => h.nl).Distinct().ToList().Select(x=>this.GetNobbLink(calculation,x)).ToLookup(i=>i.OwnerID).ToDictionary(k=>k.Key, k=>k.ToList());
        }


        /// <summary>
        /// returns all documents, irrsepective of their ownertypes
        /// (ownetypes can also equal item type and katalog version)
        /// </summary>
        /// <param name="context"></param>
        /// <param name="calculation"></param>
        /// <returns></returns>
        public IDictionary<Guid, List<Document>> GetDocuments(Entities context, Calculation.Common.Dtos.Calculation calculation)
        {


            //the most expensive objects will be loaded directly from the db, together with all
            //the other stuff (so we do not need extra .include statements for these
            var documents = context.FXDo_Document
                .Include(i => i.FXDv_DocumentVersion)
                .Include(i => i.FXDt_DocumentTag.Select(x => x.FXLv_LookupValue));


            return documents.SelectMany(nl => context.Ca_CalculationDirectEdge.Where(e => e.TargetID == nl.FXDo_OwnerID), (nl, e) => new { d=nl, e }).Where(h => h.e.CalculationID == calculation.Id)
                .Select(h => h.d).Distinct().ToList().Select(x => this.GetDocument(calculation, x)).ToLookup(d=>d.OwnerID ).ToDictionary(k=>k.Key, k=>k.ToList());


                


        }

      

        /// <summary>
        /// returns all documentlinks (for all owner types)
        /// for a calculation (calculationDirectEdge)
        /// </summary>
        /// <param name="context"></param>
        /// <param name="calculation"></param>
        /// <returns></returns>
        public IDictionary<Guid, List<DocumentLink>> GetDocumentLinks(Entities context, Calculation.Common.Dtos.Calculation calculation)
        {
            List<DocumentLink> res = new List<DocumentLink>();

            var DocumentLinks = context.FXDl_DocumentLink.Include(i => i.FXDo_Document.FXDv_DocumentVersion);
                


            res.AddRange(DocumentLinks.SelectMany(l => context.Ca_CalculationDirectEdge.Where(e => e.TargetID == l.FXDl_Owner_ID), (l, e) => new { l, e }).Where(h=>h.e.CalculationID == calculation.Id).Select(h => h.l).Distinct().ToList().Select(x=>GetDocumentLink(calculation, x)));


            return res.ToLookup(i=>i.OwnerID).ToDictionary(k=>k.Key, k=>k.ToList());

        }



        /// <summary>
        /// load all document versions, and put them in the dto
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="fxDoc"></param>
        /// <returns></returns>
        public Document GetDocument(Calculation.Common.Dtos.Calculation calculation, FXDo_Document fxDoc)
        {
            Document doc = calculation?.AllDocuments.ContainsKey(fxDoc.FXDo_OwnerID)??false ? calculation.AllDocuments[fxDoc.FXDo_OwnerID].Find(i => i.ID == fxDoc.FXDo_ID) : null;

            if (doc == null)
            {
                doc = this.GetDocumentCore(calculation, fxDoc);
                if (calculation != null)
                {
                    if (!calculation.AllDocuments.ContainsKey(doc.OwnerID))
                    {
                        calculation.AllDocuments.Add(doc.OwnerID, new List<Document>());
                    }
                    calculation.AllDocuments[doc.OwnerID].Add(doc);
                }

               
            }
            return doc;
        }

        /// <summary>
        /// core crome of documents, without any additional or missing
        /// elements
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="fxDoc"></param>
        /// <returns></returns>
        public Document GetDocumentCore(Calculation.Common.Dtos.Calculation calculation, FXDo_Document fxDoc)
        {
            Document doc = null;
            if (calculation != null && calculation.AllDocuments.ContainsKey(fxDoc.FXDo_OwnerID))
            {
                doc = calculation.AllDocuments[fxDoc.FXDo_OwnerID].Find(i => i.ID == fxDoc.FXDo_ID);
            }
            if(doc == null)
            {
                doc = new Calculation.Common.Dtos.Document()
                {
                    ID = fxDoc.FXDo_ID,
                    OwnerID = fxDoc.FXDo_OwnerID,
                    Comment = fxDoc.FXDo_Comment,
                    CurrentDocumentVersionID = fxDoc.FXDo_CurrentversionID,
                    KeyWords = fxDoc.FXDo_Keywords,
                    Name = fxDoc.FXDo_Name,
                    Extension = fxDoc.FXDo_Extension,
                    IsPicture = fxDoc.FXDo_Type == 1
                };




                foreach (var dv in fxDoc.FXDv_DocumentVersion)
                {
                    doc.DocumentVersions.Add(new DocumentVersion()
                    {
                        Bytes = new Lazy<byte[]>(() => dv.FXDv_Data, System.Threading.LazyThreadSafetyMode.PublicationOnly),
                        Comment = dv.FXDv_Comment,
                        FileLength = dv.FXDv_Data.Length,
                        IsBlob = dv.FXDv_StorageType == 2,
                        Id = dv.FXDv_ID,
                        Version = dv.FXDv_Version,
                        VersionDate = dv.FXDv_VersionDate
                    });

                }

                doc.CurrentDocumentVersion = doc.DocumentVersions.FirstOrDefault(i => i.Id == fxDoc.FXDo_CurrentversionID);

                if(doc.CurrentDocumentVersion == null &&  doc.DocumentVersions.Any())
                {   //if for some reason this document version has been deleted
                    //we take the newest available
                    doc.CurrentDocumentVersion = doc.DocumentVersions.OrderByDescending(i => i.Version).First();
                }
                foreach (var docTag in fxDoc.FXDt_DocumentTag)
                {
                    doc.Tags.Add(new DocumentTag()
                    {
                        ID = docTag.FXDt_ID,
                        Name = docTag.FXLv_LookupValue.FXLv_Name,
                        Code = docTag.FXLv_LookupValue.FXLv_Code,
                        Order = docTag.FXLv_LookupValue.FXLv_Order
                    });
                }
            }

            return doc;
        }

        /// <summary>
        /// contains all document links for a given document
        /// (as owner or as document), do not repeat this for every owner or every
        /// default item as documents are often shared by multiple documentlinks
        /// and blow the data to be loaded out of all proportion
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="link"></param>
        /// <returns></returns>
        public DocumentLink GetDocumentLink(Calculation.Common.Dtos.Calculation calculation, FXDl_DocumentLink link)
        {
            DocumentLink dl = calculation?.AllDocumentLinks.ContainsKey(link.FXDl_Owner_ID)??false ? calculation.AllDocumentLinks[link.FXDl_Owner_ID].Find(i => i.ID == link.FXDl_ID) : null;
            if (dl == null)
            {
                dl = new DocumentLink()
                {
                    DocumentID = link.FXDl_Do_ID,
                    ID = link.FXDl_ID,
                    OwnerID = link.FXDl_Owner_ID,
                    OwnerType = link.FXDl_OwnerType,
                };
                dl.Document = this.GetDocument(calculation, link.FXDo_Document);
                if (calculation != null)
                {
                    if (!calculation.AllDocumentLinks.ContainsKey(link.FXDl_Owner_ID))
                    {
                        calculation.AllDocumentLinks.Add(link.FXDl_Owner_ID, new List<DocumentLink>());
                    }
                    calculation.AllDocumentLinks[link.FXDl_Owner_ID].Add(dl);
                }
            }
            return dl;
        }


        /// <summary>
        /// adds the icomplete link including the base (positional document)
        /// with all versions,
        /// also adds the book document and all book document versions to the nobbLink DTO
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="link"></param>
        /// <returns></returns>
        public NobbLink GetNobbLink(Calculation.Common.Dtos.Calculation calculation, Ca_NobbLink link)
        {

            NobbLink nl = calculation?.AllNobbLinks.ContainsKey(link.OwnerID) ?? false ? calculation.AllNobbLinks[link.OwnerID].Find(i => i.ID == link.ID) : null;
            if (nl == null)
            {
                nl = new NobbLink()
                {
                    ID = link.ID,
                    NobbDoc = new Calculation.Common.Dtos.NobbDoc()
                    {
                        Document = GetDocument(calculation, link.Ca_NobbDoc.FXDo_Document),
                        Id = link.Ca_NobbDoc.ID,
                        Link = link.Ca_NobbDoc.Link,
                        Name = link.Ca_NobbDoc.Name,
                        NobbNumber = link.Ca_NobbDoc.NobbNr,
                        Type = link.Ca_NobbDoc.Type
                    },
                    NobbId = link.NobbID,
                    OwnerID = link.OwnerID
                }; 
                
                if (calculation != null)
                {
                    if (!calculation.AllNobbLinks.ContainsKey(link.OwnerID))
                    {
                        calculation.AllNobbLinks.Add(link.OwnerID, new List<NobbLink>());
                    }
                    calculation.AllNobbLinks[link.OwnerID].Add(nl);
                }

            }
            return nl;
        }


        /// <summary>
        /// does not set the assignedTag property!, only sets the corresponding Id 
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        public Tag GetTag(Calculation.Common.Dtos.Calculation calculation, Ca_SelectedTag st)
        {

            _allTags.TryGetValue(st.Ca_AssignedTag.TagID, out var tg);
            if (tg == null)
            {
                tg = new Tag()
                {
                    Id = st.Ca_AssignedTag.TagID,
                    Name = st.Ca_AssignedTag.Ca_Tag.Name,
                    Number = st.Ca_AssignedTag.Ca_Tag.Number,
                    TargetType = st.Ca_AssignedTag.Ca_Tag.TargetType
                };
                _allTags.Add(tg.Id, tg);
            }



            return tg;
        }

        public Tag GetTag(Calculation.Common.Dtos.Calculation calculation, Common.Dtos.SelectedTag st)
        {

            _allTags.TryGetValue(st.AssignedTag.TagId, out var tg);
            if (tg == null)
            {
                tg = new Tag()
                {
                    Id = st.AssignedTag.TagId,
                    Name = st.AssignedTag.Tag.Name,
                    Number = st.AssignedTag.Tag.Number,
                    TargetType = st.AssignedTag.Tag.TargetType
                };
                _allTags.Add(tg.Id, tg);
            }

            return tg;
        }

        public TagGroup GetTagGroup(Calculation.Common.Dtos.Calculation calculation, Ca_AssignedTag at)
        {
            _allGroups.TryGetValue(at.TagGroupID, out var tg);
            if (tg == null)
            {
                tg = new TagGroup()
                {
                    Id = at.TagGroupID,
                    Name = at.Ca_TagGroup.Name,
                    Description = at.Ca_TagGroup.Description
                };
                _allGroups.Add(tg.Id, tg);
            }
            return tg;
        }


        public TagGroup GetTagGroup(Calculation.Common.Dtos.Calculation calculation, TagAndObjectId tao)
        {

            _allGroups.TryGetValue(tao.GroupId, out var tg);
            if (tg == null)
            {
                tg = new TagGroup()
                {
                    Id = tao.GroupId,
                    Name = tao.GroupName,
                    Description = tao.GroupDesc
                };
                _allGroups.Add(tg.Id, tg);
            }
            return tg;
        }


        public SelectedTag GetSelectedTag(Calculation.Common.Dtos.Calculation calculation, TagAndObjectId tag)
        {
            

            return new SelectedTag()
            {
                GroupAssignedTagID = tag.AssignedTagId,
                ID = tag.Tag.Id,
                ObjectID = tag.ObjectId,
                AssignedTag = new AssignedTag()
                {
                    Id = tag.AssignedTagId,
                    Group = GetTagGroup(calculation,tag),
                    Tag = GetTag(calculation, tag.SelectedTag),
                    GroupId = tag.GroupId,
                    TagId = tag.Tag.Id
                }
            };
        }

        public SelectedTag GetSelectedTag(Calculation.Common.Dtos.Calculation calculation, Ca_SelectedTag tag)
        {
            return new SelectedTag()
            {
                GroupAssignedTagID = tag.GroupAssignedTagID,
                ID = tag.ID,
                ObjectID = tag.ObjectID,
                AssignedTag = new AssignedTag() {
                            Id = tag.GroupAssignedTagID,
                            Group = this.GetTagGroup(calculation, tag.Ca_AssignedTag),
                            Tag = GetTag(calculation, tag),
                            GroupId = tag.Ca_AssignedTag.TagGroupID,
                            TagId = tag.Ca_AssignedTag.TagID
                }
            };
        }
    }
}
