using Qualeria.Calculation.Api.Entity;
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Xml.Linq;

namespace Qualeria.Calculation.Api
{
    /// <summary>
    /// The calculation list and the loading of one calculation tree from the database, built on the
    /// edge and item helpers of Repository.cs and the document and tag helpers of LoadHelper.
    /// </summary>
    public partial class Repository
    {
        /// <summary>
        /// Lists the calculations of the projects the user may read, optionally of one project
        /// only, ordered by project number and name. Sales price and man-hours are the root sums:
        /// the root's out-edges without optional targets and changes.
        /// </summary>
        private IEnumerable<CalculationListItemDto> ListCalculationsCore(Guid? projectId, int? skip = null, int? take = null)
        {
            if (!LoginHelper.IsAuthenticated(LoginHelper.SmartKalkId)) throw new NotAuthenticationExeption("Logged in user is not authenticated to use SmartKalk");

            var skAuthId = LoginHelper.GetAuthentication(LoginHelper.SmartKalkId);
            var change = (int)ItemSubType.Change;
            var subcontractorChange = (int)ItemSubType.SubcontractorChange;

            var calculations = from c in Context.Ca_Calculation
                               let p = c.Ca_CalculationProject.FXPr_Project
                               where (projectId == null || p.FXPr_ID == projectId)
                                     && Context.CheckTargetAccess(skAuthId, p.FXPr_ID).Any(i => i.AUAc_Read == true)
                               let rootEdges = Context.EdgesAndItems.Where(e => e.CalculationID == c.ID && e.SourceItemType == "C" && !e.TargetOptional
                                                                             && !(e.TargetItemType == "G" && (e.TargetItemSubType == change || e.TargetItemSubType == subcontractorChange)))
                               orderby p.FXPr_Number, c.Name, c.ID
                               select new
                               {
                                   c.ID,
                                   c.Name,
                                   p.FXPr_ID,
                                   p.FXPr_Number,
                                   p.FXPr_Name,
                                   SalesPrice = rootEdges.Sum(e => e.SalesPrice),
                                   ManHours = rootEdges.Sum(e => e.TimeConsumptionGross)
                               };

            if (skip.HasValue) calculations = calculations.Skip(skip.Value);
            if (take.HasValue) calculations = calculations.Take(take.Value);

            return calculations.ToList().Select(c => new CalculationListItemDto
            {
                Id = c.ID,
                Name = c.Name,
                ProjectId = c.FXPr_ID,
                ProjectNumber = c.FXPr_Number,
                ProjectName = c.FXPr_Name,
                SalesPrice = (decimal)(c.SalesPrice ?? 0d),
                ManHours = c.ManHours ?? 0d
            }).ToList();
        }

        /// <summary>
        /// Loads a calculation with its tree, documents, document links, NOBB links and tags, or
        /// null when there is none with this id. The flags leave parts of the tree out, each with
        /// everything below it: includePosts the posts, nestedPosts posts under posts,
        /// nestedElements elements under elements, includeNestedAssemblies groups under groups.
        /// </summary>
        public Common.Dtos.Calculation LoadCalculation(Guid calculationId, bool includeNestedAssemblies, bool includePosts, bool nestedPosts, bool nestedElements)
        {
            if (!LoginHelper.IsAuthenticated(LoginHelper.SmartKalkId)) throw new NotAuthenticationExeption("Logged in user is not authenticated to use SmartKalk");

            var calc = Context.Ca_Calculation.FirstOrDefault(c => c.ID == calculationId);
            if (calc == null) return null;

            // The settings go in first: SetAllItems reads IsTemplate from them.
            var settings = GetCalculationSettingsFromCalculation(calc);
            var result = new Common.Dtos.Calculation
            {
                Id = calc.ID,
                Name = calc.Name,
                ProjectId = calc.Ca_CalculationProject.ProjectID ?? Guid.Empty,
                CalculationSettings = settings
            };

            var rows = Context.EdgesAndItems.Where(e => e.CalculationID == calculationId).ToList()
                .Where(e => (includePosts || e.TargetItemType != "P")
                            && (nestedPosts || !(e.SourceItemType == "P" && e.TargetItemType == "P"))
                            && (nestedElements || !(e.SourceItemType == "E" && e.TargetItemType == "E"))
                            && (includeNestedAssemblies || !(e.SourceItemType == "G" && e.TargetItemType == "G")))
                .ToList();

            var docs = LoadHelper.GetDocuments(Context, result);
            var links = LoadHelper.GetDocumentLinks(Context, result);
            var nobbLinks = LoadHelper.GetNobbLinks(Context, result);
            var tags = GetTags(result);

            var root = CreateRoot(rows.FirstOrDefault(r => r.SourceItemType == "C"), calc, settings);
            var allItems = new Dictionary<Guid, Item>();
            var edges = CreateEdges(root, root.ID, rows.ToLookup(r => r.SourceID), allItems, docs, links, nobbLinks, tags, settings);

            result.Root = root;
            result.AllSelectedTags = tags;
            result.SetAllEdges(edges);
            result.SetAllItems(allItems);

            return result;
        }

        /// <summary>
        /// The tags selected on the calculation, on its edges and on their targets.
        /// </summary>
        private IEnumerable<TagAndObjectId> GetTags(Common.Dtos.Calculation calculation)
        {
            var calculationId = calculation.Id;
            var selectedTags = Context.Ca_SelectedTag
                .Include(i => i.Ca_AssignedTag.Ca_Tag)
                .Include(i => i.Ca_AssignedTag.Ca_TagGroup)
                .Where(s => s.ObjectID == calculationId
                            || Context.EdgesAndItems.Any(e => e.CalculationID == calculationId && (e.ID == s.ObjectID || e.TargetID == s.ObjectID)))
                .ToList();

            return selectedTags.Select(st => new TagAndObjectId
            {
                AssignedTagId = st.GroupAssignedTagID,
                ObjectId = st.ObjectID,
                GroupId = st.Ca_AssignedTag.TagGroupID,
                GroupName = st.Ca_AssignedTag.Ca_TagGroup.Name,
                GroupDesc = st.Ca_AssignedTag.Ca_TagGroup.Description,
                Tag = LoadHelper.GetTag(calculation, st),
                SelectedTag = LoadHelper.GetSelectedTag(calculation, st)
            }).Distinct().ToList();
        }

        /// <summary>
        /// Returns the item already made for this id, or makes it from the record's target columns
        /// with its documents, document links and tags, as CreateResource does for resources.
        /// </summary>
        private Item CreateItemWithNumber<T>(EdgesAndItem edge, CreateMode mode, IDictionary<Guid, Item> allItems, IDictionary<Guid, List<Document>> docs, IDictionary<Guid, List<DocumentLink>> links, IEnumerable<TagAndObjectId> tags, CalculationSettings settings) where T : ItemWithNumber, new()
        {
            var id = mode == CreateMode.Source ? edge.SourceID : edge.TargetID;
            if (allItems.ContainsKey(id)) return allItems[id] as T;

            var item = new T() { CalculationSettings = settings };
            SetBasicProperties(item, edge, mode);
            SetPostAndElementProperties(item, edge, mode);
            allItems.Add(id, item);

            if (docs.ContainsKey(item.ID)) item.AddRange(item.Documents, docs[item.ID]);
            if (links.ContainsKey(item.ID)) item.AddRange(item.DocumentLinks, links[item.ID]);
            if (tags.Any(i => i.ObjectId == item.ID)) item.AddRange(item.SelectedTags, tags.Where(i => i.ObjectId == item.ID).Distinct().Select(i => LoadHelper.GetSelectedTag(null, i)));

            return item;
        }

        /// <summary>
        /// Copies the numbering, code and comment columns shared by groups, elements, posts and
        /// descriptions, and the post and element columns.
        /// </summary>
        private void SetPostAndElementProperties(ItemWithNumber item, EdgesAndItem edge, CreateMode mode)
        {
            item.Code = edge.TargetCode;
            item.CodeType = (CodeType)Enum.Parse(typeof(CodeType), edge.TargetCodeType ?? "Unknown");
            item.CodeUserSelection = CodeUserSelection.Load(string.IsNullOrEmpty(edge.TargetCodeUserSelection) ? null : XElement.Parse(edge.TargetCodeUserSelection), item is IPost);
            item.Number = edge.TargetNumber;
            if (!string.IsNullOrEmpty(edge.TargetNumberDetails)) item.NumberDetails = NumberDetails.Load(XElement.Parse(edge.TargetNumberDetails));
            item.UserDescription = edge.TargetUserDescription;
            item.ExternalComment = edge.TargetExternalComment;
            item.InternalComment = edge.TargetInternalComment;

            if (item is Post post)
            {
                post.InOutCode = edge.TargetInOutCode;
                post.MilestoneId = edge.TargetMilestoneId;
                post.MilestoneName = edge.TargetMilestoneName;
            }

            if (item is Element element)
            {
                element.FireClass = edge.TargetFireClass;
                element.UValue = edge.TargetUValue;
            }

            item.ItemSubType = (ItemSubType)(edge.TargetItemSubType ?? 0);
            item.NS3459ID = edge.TargetNS3459ID;
            item.NS3459Number = edge.TargetNS3459Number;
            item.NS8360ID = edge.TargetNS8360ID;
            item.CodeRevision = edge.TargetCodeRevision;
            item.CodeName = edge.TargetCodeName;
            item.CandidateID = edge.TargetCandidateId;
            item.CandidateContactID = edge.TargetCandidateContactID;
            item.BuildingTypeID = edge.TargetBuildingTypeID;
            item.BuildingPartNumber = edge.TargetBuildingPartNumber;
            item.TradeNr = edge.TargetTradeNr;
            item.IsFinished = edge.TargetIsFinished;
        }
    }
}
