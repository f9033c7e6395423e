/*
 * Serves as the engine's facade over a storage context (`_dataContext`) for the active project and
 * calculation. Most lookups, such as documents, tags, edges, items and identifier checks, are
 * passed straight to `_dataContext`. Copy and move go through a duplicator that the context
 * creates. Delete, the async wrappers, Calculate and the Save overloads add the rules around those
 * calls: checking write access, recalculating the affected parent or root, submitting changes, and
 * raising property-changed notifications. The engine state shared by these members is `_project`,
 * `_calculation`, `_calculationItemFilter`, the cached `_buildingTypes` list and the `_isReadOnly`
 * flag.
 */
using Qualeria.Calculation.Common.Format;
using IntegrationRegisters = Qualeria.Integration.Registers;
using Qualeria.Utilities.Collections;
using Qualeria.Utilities.Interfaces;
using Newtonsoft.Json;
using QuickGraph;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Tags;
using Qualeria.Calculation.Common.Structure.NOBB;
using Qualeria.Calculation.Common.Wrappers;
using Qualeria.Utilities;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.PriceBank.Contracts.TransferObjects;
using Qualeria.PriceBank.Contracts.Loader;
using Qualeria.Integration.Registers.Query;
using Qualeria.PriceBank.Contracts;
using Qualeria.Calculation.Common.Fast;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Calc;
using Qualeria.Calculation.Common.Utils;

namespace Qualeria.Calculation.Common.Engine
{
    public abstract partial class CalculationEngine : ICalculationEngine, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Casts the active calculation to `ICalculationSettings` and returns the distinct
        /// Place-type menu items under its menu root; it throws if there is no active calculation.
        /// </summary>
        public IEnumerable<MenuItem> GetPlacesInUse()
        {
            return ((ICalculationSettings)ActiveCalculation).MenuRoot.GetItemsDistinct(ZenvoriaMenuItemTypes.Place);
        }

        public IEnumerable<KeyValuePair<string, string>> GetSubProcesses(bool includeAll, bool useRailCodes)
        {
            throw new NotImplementedException("NS3420");
        }

        public IEnumerable<KeyValuePair<string, string>> GetProcesses(bool useRailCodes)
        {
            throw new NotImplementedException("NS3420");
        }

        /// <summary>
        /// Parses the embedded NumberFormatDefaults.xml on every call, with no caching, and returns
        /// the `NumberFormat` whose `ID` attribute equals `id`, or null when there is none.
        /// </summary>
        public static NumberFormat GetNumberFormat(int id)
        {
            var assembly = typeof(CalculationEngine).Assembly;
            // The `??` turns a missing manifest resource into an `InvalidOperationException`
            // naming the resource, instead of failing later inside `XDocument.Load`.
            using var stream = assembly.GetManifestResourceStream("Qualeria.Calculation.Common.Resources.NumberFormatDefaults.xml")
                               ?? throw new InvalidOperationException("Embedded resource 'Qualeria.Calculation.Common.Resources.NumberFormatDefaults.xml' was not found.");
            using var xmlReader = new XmlTextReader(stream);
            var doc = XDocument.Load(xmlReader);

            // Matches on the `ID` attribute text against `id.ToString()`, so "7" matches `id` 7
            // but "07" does not. Elements without an `ID` attribute are skipped through `?.`, and
            // two elements with the same ID make `SingleOrDefault` throw.
            var nf = doc.Descendants("NumberFormat").SingleOrDefault(el => el.Attribute("ID")?.Value == id.ToString());
            if (nf == null)
            {
                return null;
            }

            // Only the single matching element is serialized back to text and run through
            // `XmlSerializer`, so the rest of the document never has to fit the `NumberFormat`
            // shape.
            var xmlSerializer = new XmlSerializer(typeof(NumberFormat));
            object serializedValue;
            using (XmlReader reader = new XmlTextReader(new MemoryStream(Encoding.UTF8.GetBytes(nf.ToString()))))
            {
                serializedValue = xmlSerializer.Deserialize(reader);
            }

            return serializedValue as NumberFormat;
        }

        /// <summary>
        /// Renames `calc` in place until no other calculation in `allCalculations`, excluding
        /// `calc` itself by ID, has the same name ignoring case. The sentinel default
        /// "InvalidValue" stands for the localized "Copy" text.
        /// </summary>
        public void MakeUniqueCalculationName(IEnumerable<ICalculation> allCalculations, ICalculation calc, string postFix = "InvalidValue")
        {
            if (postFix == "InvalidValue")
            {
                postFix = LocalizationResourceFactory.Get("Copy");
            }

            // Names are compared through `ToLower`, so a calculation whose `Name` is null makes
            // this throw.
            var matches = allCalculations.FirstOrDefault(c => c.ID != calc.ID && c.Name.ToLower() == calc.Name.ToLower()) != null;

            var number = 1;
            var origName = calc.Name;
            // Example: if "Foo" is taken, it first tries "Foo Copy"; if "foo copy" also exists,
            // the number is 2 and the next try is "Foo Copy 2", then "Foo Copy 3", and so on.
            // Every candidate is built from the original name, so suffixes never pile up.
            while (matches)
            {
                if (number == 1)
                {
                    calc.Name = origName + " " + postFix;
                }
                else
                {
                    calc.Name = origName + " " + postFix + " " + number;
                }

                matches = allCalculations.FirstOrDefault(c => c.ID != calc.ID && c.Name.ToLower() == calc.Name.ToLower()) != null;
                number++;
            }
        }

        /// <summary>
        /// Decides if the CustomIdentifier field is allowed to be edited.
        /// Hovedkalkulationen skal ha den låst. Eneste unntaket er i objektbiblioteket og felleskalkulasjonsbiblioteket.
        /// </summary>
        public bool AllowEditOfCustomIdentifierForCalculation(ICalculation calculation)
        {
            //Det er lov å være private i mine kalkulasjonsmaler
            if (((ICalculationSettings)calculation).IsCalculationItemTemplates)
            {
                // Calculation-item templates may always edit the identifier, before any project
                // check is made.
                return true;
            }

            //Det er ikke lov å være privat(kun leserettighet) i andre prosjekt enn riktig prosjektet.
            //Alle ikke-maler kalkulasjoner hadde tidligere status privat per automatikk. Men i det fjerkede denne egenskapen siden brukeren skal ha lov å lage dette selv
            if (calculation.Project == null || !calculation.Project.IsTemplateProject)
            {
                // Outside a template project, including a calculation without a project, editing
                // is refused.
                return false;
            }

            //Det er en felles kalkulasjon og dermed skal den være låst for editering av verdier i alle elementer
            if (calculation.ID != this.SharedCalculationTemplateId)
            {
                // Inside the template project, every calculation except the one whose ID equals
                // `SharedCalculationTemplateId` may edit; that shared one falls through to false.
                return true;
            }

            return false;
        }

        public IEnumerable<IEdgesAndItem> GetEdgesAndItems(Guid calculationId,
                                                           char? itemType = null)
        {
            return _dataContext.GetEdgesAndItems(calculationId, itemType);
        }

        public IEnumerable<IDocument> GetDocuments(Guid calculationId)
        {
            return _dataContext.GetDocuments(calculationId);
        }

        public IEnumerable<IDocumentVersion> GetDocumentVersions(Guid[] guids)
        {
            return _dataContext.GetDocumentVersions(guids);
        }

        public IEnumerable<IDocumentTag> GetDocumentTags(Guid[] documentIds)
        {
            return _dataContext.GetDocumentTags(documentIds);
        }

        public IEnumerable<DocumentWithLink> GetDocumentsWithLinks(Guid calculationId)
        {
            return _dataContext.GetDocumentsWithLinks(calculationId);
        }

        public IEnumerable<DocumentWithNobbLink> GetDocumentsWithNobbLinks(Guid calculationId)
        {
            return _dataContext.GetDocumentsWithNobbLinks(calculationId);
        }

        public IEnumerable<TagAndObjectId> GetCalculationTags(Guid calculationId)
        {
            return _dataContext.GetCalculationTags(calculationId);
        }

        public IEnumerable<TagAndObjectId> GetEdgeTags(Guid calculationId)
        {
            return _dataContext.GetEdgeTags(calculationId);
        }

        public IEnumerable<TagAndObjectId> GetTargetTags(Guid calculationId)
        {
            return _dataContext.GetTargetTags(calculationId);
        }

        public IEdgesAndItem CreateEdgesAndItem(Guid sourceID, string sourceName)
        {
            return _dataContext.CreateEdgesAndItem(sourceID, sourceName);
        }

        public ICalculationItem GetCalculationItem(Guid id)
        {
            return _dataContext.GetCalculationItem(id);
        }

        public virtual async Task<ICalculation> GetCalculationWithTreeAsync(Guid calculationId, System.Threading.CancellationToken ct = default)
        {
            var calc = await _dataContext.GetCalculationAsync(calculationId, ct);

            if (calc is null)
            {
                return null;
            }

            // The three `true` flags differ from the all-`false` load in
            // `GetCalculationRootAsync`; this call loads the tree regardless of whether `Root` is
            // already set.
            await _dataContext.QuickLoadItemsAndEdgesAsync(calc, true, true, true, ct);

            return calc;
        }

        public virtual async Task<IRoot> GetCalculationRootAsync(Guid calculationId, System.Threading.CancellationToken ct = default)
        {
            var calc = await _dataContext.GetCalculationAsync(calculationId, ct);

            if (calc is null)
            {
                return null;
            }
            // The items and edges are loaded only when `Root` is not populated yet, so a
            // calculation whose tree is already in memory is returned without another load.
            if (calc.Root == null)
            {
                await _dataContext.QuickLoadItemsAndEdgesAsync(calc, false, false, false, ct);
            }

            return calc.Root;
        }

        public bool CustomIdentifierExistForGenericElements(string newCustomIdentifier,
                                                            Guid guidToExclude)
        {
            return _dataContext.CustomIdentifierExistForGenericElements(newCustomIdentifier, guidToExclude);
        }

        public bool CustomIdentifierExistForGenericElementAdditons(string customIdentifier, int originType)
        {
            return _dataContext.CustomIdentifierExistForGenericElementAdditons(customIdentifier, originType);
        }

        public bool CustomIdentifierExist(string newCustomIdentifier,
                                          Guid calculationItemGuidToExclude,
                                          ICalculation calculationToSearchIn = null)
        {
            return _dataContext.CustomIdentifierExist(newCustomIdentifier, calculationItemGuidToExclude, calculationToSearchIn);
        }

        public bool CustomIdentifierIsInUse(string customIdentifier, ObjectSourceType sourceType, Guid guidToExclude)
        {
            return _dataContext.CustomIdentifierIsInUse(customIdentifier, sourceType, guidToExclude);
        }

        public ICalculationItem GetCalculationItemByIfcID(ICalculation calculation, string ifcID)
        {
            // Returns the first item whose `IfcDrawingID` contains `ifcID` as a substring, so "12"
            // also matches an ID such as "A123". Every item must implement `IHaveIfcConnection`,
            // or the cast throws.
            return calculation.Items.FirstOrDefault(e => ((IHaveIfcConnection)e).IfcDrawingID != null && ((IHaveIfcConnection)e).IfcDrawingID.Contains(ifcID));
        }

        private ICalculationEdge AddCalculationItem(FastCalculation fastCalculation, ObjectSourceType objectSourceType, string customIdentifier, bool createGroupIfElementExist, bool submitChanges, bool copyDocuments,
                                                     string ifcType, string ifcReference, int floor, bool isPrecut)
        {
            var calculation = _dataContext.GetCalculation(fastCalculation.Id);

            var sourceCalculation = GetCalculation(objectSourceType);

            if (sourceCalculation == null)
            {
                throw new NullReferenceException("Source calculation to find item does not exist");
            }

            // First looks for a case-insensitive match on `CustomIdentifier` in the source
            // calculation chosen by `objectSourceType`.
            var item = sourceCalculation.Items.FirstOrDefault(e =>
                String.Equals(e.CustomIdentifier, customIdentifier, StringComparison.OrdinalIgnoreCase));

            if (item == null)
            {
                // As a fallback, an identifier that parses as a GUID is matched against either the
                // item's own ID or its `OriginID`.
                if (Guid.TryParse(customIdentifier, out Guid itemId))
                {
                    item = sourceCalculation.Items.FirstOrDefault(e => e.ID == itemId || ((IOrigin)e).OriginID == itemId);
                }
            }

            if (item != null)
            {
                var firstInEgdeOfItem = ((IHaveInEdges)item).InEdges.FirstOrDefault();

                var buildingPartNumber = GetBuildingPartNumberFromIfcType(ifcType);

                string newParentNumber = item.IsResource() || ifcType == "IfcSpace"
                    ? buildingPartNumber
                    : item.GetPostNumberPartValue(ZenvoriaMenuItemTypes.BuildingPart);

                if (!item.IsResource() && newParentNumber == "-9")
                {
                    newParentNumber = buildingPartNumber;
                }

                var root = calculation.Root;
            }

            return null;
        }

        /// <summary>
        /// Copies into the root of the target calculation, which is looked up by the
        /// `FastCalculation`'s ID.
        /// </summary>
        public ICalculationEdge Copy(ICalculationEdge from, FastCalculation fastTarget, bool copyDocuments = false)
        {
            var calculation = _dataContext.GetCalculation(fastTarget.Id);

            return Copy(from, fastTarget, (ICalculationItem)calculation.Root, copyDocuments);
        }

        public ICalculationEdge Copy(ICalculationEdge from, FastCalculation fastTarget, ICalculationItem parent,
                                     bool copyDocuments = false, bool calculate = false, bool useCurrentMenuItem = true, bool submitChanges = true)
        {
            // Derives the item-templates flag from `IsPartOfOwnPriceBank(from)` and always asks
            // for source edges to be refreshed; no new name is given and no group is created when
            // the element already exists.
            return Copy(from.CalculationId, fastTarget, from, parent, null, false, submitChanges, copyDocuments, IsPartOfOwnPriceBank(from), true, calculate, useCurrentMenuItem);
        }

        public ICalculationEdge Copy(Guid sourceCalculationId, FastCalculation fastTarget, ICalculationEdge from, ICalculationItem parent,
                                     string newName, bool createGroupIfElementExist, bool submitChanges, bool copyDocuments, bool isSourceCalculationItemTemplates,
                                     bool refreshSourceEdges = true, bool calculate = false, bool useCurrentMenuItem = true)
        {
            // A new duplicator is requested from the storage context on every call. The copy
            // always respects the standard-copy rule and carries no quantity or quantity
            // expression.
            var duplicator = _dataContext.GetDuplicator(this);
            var copied = duplicator.Copy(
                sourceCalculationId,
                fastTarget,
                from,
                parent,
                newName,
                createGroupIfElementExist,
                submitChanges,
                respectStandardCopy: true,
                copyDocuments: copyDocuments,
                isSourceCalculationItemTemplates: isSourceCalculationItemTemplates,
                useCurrentMenuItem,
                refreshSourceEdges,
                ct: default,
                calculate: calculate,
                quantity: null,
                quantityExpr: null);

            return copied;
        }

        /// <summary>
        /// Keeps the edge's current target as the child and only changes the parent.
        /// </summary>
        public ICalculationEdge Move(ICalculationEdge from, ICalculationItem newParent)
        {
            var duplicator = _dataContext.GetDuplicator(this);
            return duplicator.Move(from, newParent, from.Target);
        }

        public ICalculationEdge Move(ICalculationEdge from, ICalculationItem newParent, ICalculationItem newChild)
        {
            var duplicator = _dataContext.GetDuplicator(this);
            return duplicator.Move(from, newParent, newChild);
        }

        /// <summary>
        /// Uses the defaults: the whole edge rather than the edge only, with recalculation and
        /// saving both on.
        /// </summary>
        public DeleteResult Delete(ICalculationEdge edge)
        {
            return Delete(edge, false, true, true);
        }

        /// <summary>
        /// Returns `Success` false with reason `ConnectedToProgressItem` when a progress item uses
        /// the edge. It stays false when `Source` or `Target` is null, although the notification
        /// block below still runs for a non-null source. On success it recalculates and saves the
        /// parent's calculation according to the flags.
        /// </summary>
        public DeleteResult Delete(ICalculationEdge edge, bool removeEdgeOnly, bool calculate, bool submitChanges)
        {
            var result = new DeleteResult { Success = false };

            // Pending changes of the active project and calculation are saved before anything is
            // examined, which is a separate save from the parent-calculation save further down.
            if (submitChanges)
            {
                Save();
            }

            bool isSubContractor = false;
            bool edgeTargetIsTemplate = false;
            bool isResourceTemplate = false;
            bool isPostTemplate = false;
            if (edge.Source is { } parent &&
                edge.Target is not null)
            {
                if (IsConnectedToProgressItem(edge))
                {
                    result.Reason = DeleteResultReason.ConnectedToProgressItem;
                    return result;
                }

                // The edge counts as a subcontractor edge when its target is a resource that is
                // either of kind `InternalSubContractor` or hangs directly under the root. For
                // example, any resource directly under the root qualifies whatever its kind.
                isSubContractor = edge.Target.IsResource() && (((IResource)edge.Target).Kind == ResourceKind.InternalSubContractor ||
                    edge.Source.IsRoot());

                edgeTargetIsTemplate = edge.Target.IsTemplate.GetValueOrDefault();
                isResourceTemplate = edgeTargetIsTemplate && edge.Target.IsResource();
                isPostTemplate = edgeTargetIsTemplate && edge.Target.IsPost();

                // For a non-template resource or post under a non-root parent, the parent gets a
                // fresh `OriginID`.
                bool isElementTemplate = !edgeTargetIsTemplate && !edge.Source.IsRoot() && (edge.Target.IsResource() || edge.Target.IsPost());
                if (isElementTemplate)
                {
                    ((IOrigin)edge.Source).OriginID = Guid.NewGuid();
                }

                _dataContext.RemoveEdge(parent.Calculation, edge);

                // Subcontractor edges are not recalculated here. Otherwise the parent is
                // recalculated against its calculation's root through the `Calculator`.
                if (!isSubContractor && calculate)
                {
                    Calculator.Calculate(parent, (ICalculationRoot)parent.Calculation?.Root, (ICalculationSettings)parent.Calculation, false);
                }

                if (submitChanges)
                {
                    Save(parent.Calculation);
                }

                result.Success = true;
            }

            // The notifications are chosen by what was removed. Template targets raise
            // ResourceTemplates for posts and resources, PostTemplates for posts only, and
            // ElementTemplates always. Subcontractors raise SubContractors. Anything else makes
            // the parent raise CalculationEdges.
            if (edgeTargetIsTemplate)
            {
                if (isPostTemplate || isResourceTemplate)
                {
                    SendPropertyChanged("ResourceTemplates");
                }

                if (isPostTemplate)
                {
                    SendPropertyChanged("PostTemplates");
                }

                SendPropertyChanged("ElementTemplates");
            }
            else if (isSubContractor)
            {
                SendPropertyChanged("SubContractors");
            }
            else if (edge.Source != null)
            {
                edge.Source.SendPropertyChangedInternal("CalculationEdges");
            }
            return result;
        }

        public virtual async Task<DeleteResult> DeleteAsync(ICalculationEdge edge, bool removeEdgeOnly, bool calculate,
            bool submitChanges, System.Threading.CancellationToken ct = default)
        {
            // Gives up with `Success` false when there is no edge or `CanUpdate` refuses the
            // edge's calculation (read-only engine or no update access).
            if (edge == null || !CanUpdate(edge.CalculationId))
            {
                return new DeleteResult { Success = false };
            }

            // Runs the synchronous delete with calculation and saving both off, so that the save
            // below can be awaited instead of blocking.
            var result = Delete(edge, removeEdgeOnly, false, false);

            if (result.Success)
            {

                if (calculate)
                {
                    // Calls the parameterless `Calculate` overload and then `SaveAsync(ct)`, which
                    // saves the active project and calculation rather than the parent's
                    // calculation that the synchronous path saves.
                    Calculate();
                }

                if (submitChanges)
                {
                    await SaveAsync(ct);
                }
            }

            return result;
        }

        /// <summary>
        /// Move a calculation node
        /// </summary>
        /// <param name="from">the source edge to move</param>
        /// <param name="newParent">the new parent object the edge should point to</param>
        public virtual async Task<ICalculationEdge> MoveAsync(ICalculationEdge from, ICalculationItem newParent, System.Threading.CancellationToken ct = default)
        {
            // Returns null without moving anything when there is no edge or the edge's calculation
            // cannot be updated. A successful move is followed by an async save of the active
            // project and calculation.
            if (from == null || !CanUpdate(from.CalculationId))
            {
                return null;
            }

            var edge = Move(from, newParent);

            await SaveAsync(ct);

            return edge;
        }

        /// <summary>
        /// Check if the given item is used by a post that is connected to a progress
        /// </summary>
        public bool IsConnectedToProgressItem(ICalculationEdge edge)
        {
            return _dataContext.IsConnectedToProgressItem(edge);
        }

        /// <summary>
        /// Works on snapshot lists of the elements, their posts and each post's edges, so removing
        /// edges through `_dataContext` does not change a collection that is being enumerated. Only
        /// the edges into and out of each post are removed; the resource items they pointed to are
        /// kept.
        /// </summary>
        private void DeleteElementsAndPostButKeepResources(ICalculation calculation, ICalculationItem parent, IEnumerable<IElement> elements)
        {
            var elementsCpy = elements.ToList();

            // Elements and posts are walked from last to first. Because the loops run over copies,
            // the order does not change which edges are removed.
            for (var eIndex = elementsCpy.Count - 1; eIndex >= 0; eIndex--)
            {
                var element = elementsCpy[eIndex];
                var posts = element.Posts.ToList();
                for (var postIndex = posts.Count - 1; postIndex >= 0; postIndex--)
                {
                    var post = posts[postIndex];

                    foreach (ICalculationEdge res in ((IHaveOutEdges)post).OutEdges.ToList())
                    {
                        _dataContext.RemoveEdge(calculation, res);
                    }

                    foreach (ICalculationEdge res in ((IHaveInEdges)post).InEdges.ToList())
                    {
                        _dataContext.RemoveEdge(calculation, res);
                    }
                }
            }
        }

        /// <summary>
        /// Maps only `ConnectedToProgressItem` to a specific localized text; every other reason,
        /// including none, gets the generic "unknown reasons" text.
        /// </summary>
        public string GetReason((ICalculationItem, DeleteResult) result)
        {
            if (result.Item2.Reason == DeleteResultReason.ConnectedToProgressItem)
            {
                return LocalizationResourceFactory.Get("BecauseOfConnectionToInstallmentNota");
            }
            return LocalizationResourceFactory.Get("OfUnknownReasons");
        }

        /// <summary>
        /// Get the stored context. Some services are performed with higher speed through direct calls to DB. Poor mans solution, but we do not have time
        /// to do the "proper" one at this time
        /// </summary>
        public IStorageContext StorageContext
        {
            // Hands out the engine's own `_dataContext`, so callers that use it directly skip the
            // read-only and access checks that `Save` and `CanUpdate` apply.
            get
            {
                return _dataContext;
            }
        }

        #region Static methods

        /// <summary>
        /// Each of these GUID properties builds a new `Guid` from a fixed literal on every access.
        /// </summary>
        public static Guid BuildingTypeAll => new Guid("{00000000-0000-0000-0000-000000000000}");

        public static Guid BuildingTypeNew => new Guid("{265871F3-5A72-42BA-A086-417B8B8B9B0D}");

        public static Guid BuildingTypeRehab => new Guid("{5BFAC14A-2248-4AE4-8712-8F9AFFB19132}");

        public static Guid BuildingTypeDemo => new Guid("{0C7C0B60-8037-4232-A1E8-C42017DBB340}");

        public static Guid IfcMappingDDS => new Guid("{d5f2de77-e55b-4c8c-84fc-6aa769a2034b}");

        public static Guid IfcMappingArchiCad => new Guid("{3b9736e9-e088-4293-acf0-b510edadd6d6}");

        public static Guid IfcMappingRevit => new Guid("{ee87d10d-c7f7-4c87-81d3-808238693dc0}");

        /// <summary>
        /// True only for the three fixed IFC mapping GUIDs above.
        /// </summary>
        public static bool IsSystemIfcTemplate(Guid guid)
        {
            return guid == IfcMappingDDS || guid == IfcMappingArchiCad || guid == IfcMappingRevit;
        }


        #endregion

        #region Helpers (basic properties)

        /// <summary>
        /// Gets the active project
        /// </summary>
        public ICalculationProject ActiveProject
        {
            get
            {
                return this._project;
            }
        }

        /// <summary>
        /// Returns the localized unknown-project text when there is no active project, and the
        /// localized "my calculation templates" text for a template project; otherwise it returns
        /// the underlying project's name.
        /// </summary>
        public string ActiveProjectName
        {
            get
            {
                if (ActiveProject == null)
                {
                    return LocalizationResourceFactory.Get("Common_UnknownProject");
                }
                else
                {
                    if (!ActiveProject.IsTemplateProject)
                    {
                        return ActiveProject.Project.Name;
                    }
                    else
                    {
                        return LocalizationResourceFactory.Get("Common_MYCALCULATIONTEMPLATES");
                    }
                }
            }
        }

        /// <summary>
        /// Raises `PropertyChanged` for `ActiveProjectName`, since that property is computed on
        /// each read and raises nothing by itself.
        /// </summary>
        public void RefreshActiveProjectName()
        {
            SendPropertyChanged("ActiveProjectName");
        }

        /// <summary>
        /// Returns the ordered enumerable with calculation for active project
        /// </summary>
        public IEnumerable<ICalculation> ActiveProjectCalculations
        {
            // A lazy iterator: each enumeration queries the storage context again, sorts by name
            // with null names treated as "", and yields nothing when there is no active project.
            get
            {
                if (this._project != null)
                {
                    var calculations = _dataContext.GetProjectCalculations(this._project);

                    foreach (var calc in calculations.OrderBy(c => c.Name ?? ""))
                    {
                        // In the template project, the calculations matching
                        // `MyCalculationTemplateID` and `SharedCalculationTemplateId` get their
                        // template flags set on the objects as they are yielded.
                        if (this._project.IsTemplateProject)
                        {
                            if (calc.ID == this.MyCalculationTemplateID)
                            {
                                ((ICalculationSettings)calc).IsCalculationItemTemplates = true;
                            }
                            else if (calc.ID == this.SharedCalculationTemplateId)
                            {
                                ((ICalculationSettings)calc).IsSharedCalculationItemTemplates = true;
                            }
                        }

                        yield return calc;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the active calculation
        /// </summary>
        public ICalculation ActiveCalculation
        {
            get
            {
                return _calculation;
            }
        }

        /// <summary>
        /// Gets or sets the active calculation item filter
        /// </summary>
        public ICalculationItemFilter ActiveCalculationItemFilter
        {
            get
            {
                return _calculationItemFilter;
            }
            // Besides storing the filter, pushes it onto the active calculation's root and sends a
            // settings-changed event toward the GUI with `MenuChanged` set. Without an active
            // calculation, the filter is only stored.
            set
            {
                _calculationItemFilter = value;
                if (_calculation != null)
                {
                    _calculation.Root.Filter = _calculationItemFilter;
                    _dataContext.SendEvent(new CalculationSettingsChanged { Calculation = _calculation, Source = ChangeOrigin.Database, Target = ChangeDirection.ToGui, MenuChanged = true });
                }
            }
        }

        /// <summary>
        /// Return a list of all building types.
        /// </summary>
        public IEnumerable<IBuildingType> BuildingTypes
        {
            // Built once and cached in `_buildingTypes`. After the first read, later changes in
            // storage are not seen.
            get
            {
                if (_buildingTypes == null)
                {
                    // Sorted by name. The entry whose ID is `Guid.Empty`, if present, is then
                    // moved to index 0 ahead of the alphabetical order.
                    var types = _dataContext.GetBuildingTypes()
                                            .OrderBy(c => c.Name)
                                            .ToList();


                    //Put the ID.Empty type at position 0
                    var idEmpty = types.FirstOrDefault(i => i.ID == Guid.Empty);
                    if (idEmpty != null)
                    {
                        types.Remove(idEmpty);
                        types.Insert(0, idEmpty);
                    }


                    _buildingTypes = types;
                }

                return _buildingTypes;
            }
        }

        /// <summary>
        /// Returns the all calculations. Be VERY aware that converting to a list might result in worst performance than without.
        /// Use of this method should only be made with precausions and tests on performance.
        /// </summary>
        public IEnumerable<ICalculation> Calculations
        {
            // Queries the storage context on every read; nothing is cached.
            get
            {
                var result = _dataContext.GetCalculations();
                return result;
            }
        }
        #endregion
        #region INotifyPropertyChanged Members


        /// <summary>
        /// Occurs when property is changing.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Occurs when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        public void SendPropertyChanging(string propertyName)
        {
            if (this.PropertyChanging != null)
                this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }

        public void SendPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Methods

        /// <summary>
        /// Save
        /// </summary>
        public void Save()
        {
            // Saves the active project and calculation through the three-argument overload, so the
            // same permission checks apply.
            Save(this._project, this._calculation);
        }

        /// <summary>
        /// Save (will only save if the engine has permission to save)
        /// </summary>
        /// <param name="calculation">The calculation that should be saved</param>
        public void Save(ICalculation calculation)
        {
            // Uses the calculation's `Owner` as the project, so a null `calculation` throws here,
            // whereas `SaveAsync(ICalculation)` turns it into a no-op.
            Save(calculation.Owner, calculation);
        }

        /// <summary>
        /// Call each time it happens to save the changes to serializeable state.
        /// </summary>
        /// <param name="calculation">The calculation that should be saved</param>
        public void Save(ICalculationProject project, ICalculation calculation, bool skipSerializeMenu = false)
        {
            // Every refusal returns silently: no project, a read-only engine, or a calculation
            // without update access. Callers get no signal that nothing was saved.
            if (project == null)
            {
                return;
            }

            if (_isReadOnly)
            {
                return;
            }

            // With a null calculation, no access check is made and the project alone is submitted.
            if (calculation != null)
            {
                var access = _dataContext.GetAccess(calculation.ID);
                if (access == null || !access.CanUpdate)
                {
                    return;
                }
            }

            _dataContext.SubmitChanges(project, calculation, skipSerializeMenu);
        }

        public virtual async Task SaveAsync(CancellationToken ct = default)
        {
            await SaveAsync(_project, _calculation, false, ct);
        }

        /// <summary>
        /// Save (will only save if the engine has permission to save)
        /// </summary>
        /// <param name="calculation">The calculation that should be saved</param>
        public virtual async Task SaveAsync(ICalculation calculation, CancellationToken ct = default)
        {
            // The `?.` makes a null calculation produce a null project, which the overload below
            // treats as nothing to save.
            await SaveAsync(calculation?.Owner, calculation, false, ct);
        }

        /// <summary>
        /// Applies the same rules as the synchronous three-argument `Save`, but submits through
        /// `SubmitChangesAsync` with the cancellation token.
        /// </summary>
        public virtual async Task SaveAsync(ICalculationProject project, ICalculation calculation,
            bool skipSerializeMenu = false, CancellationToken ct = default)
        {
            if (project == null)
            {
                return;
            }

            if (_isReadOnly)
            {
                return;
            }

            if (calculation != null)
            {
                var access = _dataContext.GetAccess(calculation.ID);
                if (access == null || !access.CanUpdate)
                {
                    return;
                }
            }

            await _dataContext.SubmitChangesAsync(project, calculation, skipSerializeMenu, ct);
        }

        /// <summary>
        /// A read-only engine refuses before the storage context is asked. A missing access record
        /// counts as no update access.
        /// </summary>
        protected bool CanUpdate(Guid calculationId)
        {
            if (_isReadOnly)
            {
                return false;
            }

            var access = _dataContext.GetAccess(calculationId);
            return access != null && access.CanUpdate;
        }

        /// <summary>
        /// False when there is no active calculation; otherwise `CanUpdate` on its ID.
        /// </summary>
        protected bool CanUpdateActiveCalculation()
        {
            if (_calculation == null)
            {
                return false;
            }

            return CanUpdate(_calculation.ID);
        }

        /// <summary>
        /// Defaults to no save and, through the next overload, to refreshing root sums.
        /// </summary>
        public void Calculate(ICalculationItem calculationItem, ICalculationRoot root)
        {
            Calculate(calculationItem, root, false);
        }

        public void Calculate(ICalculationItem calculationItem, ICalculationRoot root, bool submitChanges)
        {
            Calculate(calculationItem, root, submitChanges, true);
        }

        /// <summary>
        /// Calculates outEdges that are affected by a change in the underlying graph
        /// </summary>
        /// <param name="calculationItem">The calculationItem that have been changed and that probably should have the root node recalculated</param>
        /// <param name="root">The calcualtion Root</param>
        /// <param name="submitChanges">Submit to db after calcualtion is finished</param>
        public void Calculate(ICalculationItem calculationItem, ICalculationRoot root, bool submitChanges, bool ifRootRefreshSum)
        {
            // Nothing is recalculated unless the item and its settings exist and `AutoCalculate`
            // is on. The save step below still runs when `submitChanges` is true.
            if (calculationItem != null && calculationItem.CalculationSettings != null)
            {
                if (calculationItem.CalculationSettings.AutoCalculate)
                {
                    // ===================================================================
                    // For ROOT calculations (toppsum) the algorithm differ alot from the nomal one
                    // further down we use the calculator calculate method. This one is for root object parenting the entire graph.
                    if (ifRootRefreshSum && calculationItem.IsRoot())
                    {
                        ((ICalculationRoot)calculationItem).UpdateSums();
                    }
                    else
                    {
                        // Non-root items, or a root when `ifRootRefreshSum` is false, are
                        // recalculated by the `Calculator` with the item's own settings against
                        // `root`.
                        Calculator.Calculate(calculationItem, root, (ICalculationSettings)calculationItem.CalculationSettings, false);
                    }
                    // ===================================================================
                }
            }

            // Saves the engine's active calculation, not necessarily the one that owns
            // `calculationItem`, and requires an active calculation to be set, since
            // `_calculation.Owner` is read.
            if (submitChanges)
            {
                Save(_calculation.Owner, _calculation);
            }
        }

        #endregion

    }
}
