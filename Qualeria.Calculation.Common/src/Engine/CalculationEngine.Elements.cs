/*
 * Builds and edits the elements, groups, posts, resources and edges of a calculation, and copies
 * an element's posts into a fast calculation. The async edit methods share one sequence of steps.
 * First they check the read-only flag, the active calculation and the data context's CanUpdate
 * access. Then they mutate, optionally recalculate and optionally save, and they return silently
 * or with null when a guard fails. Property edits arrive as name/value pairs and go through
 * case-insensitive switch dispatchers. Names that match no case are skipped, and values that fail
 * a case's type test are skipped too, except where a case clears the property instead. Price-bank
 * elements are numbered through the calculation and may be placed inside the group that already
 * holds the same price-bank element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Fast;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Fast.Fast;
using Qualeria.Calculation.Common.Fast.Fast.DTOs;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Formula;
using Qualeria.Calculation.Common.Identification.AccountPlan;
using Qualeria.Calculation.Common.Identification.AccountPlan.ByCustomIdentifier;
using Qualeria.Calculation.Common.Identification.AccountPlan.ByNumberReference;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.LockedMode;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Models;
using Qualeria.Calculation.Common.Report;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Integration.Registers.BSAB;
using Qualeria.Integration.Registers.BSAB.SimplifiedStringified;
using Qualeria.PriceBank;
using Qualeria.PriceBank.Contracts;
using Qualeria.PriceBank.Contracts.GlobalEvents;
using Qualeria.Utilities.Interfaces;
using Newtonsoft.Json.Linq;

namespace Qualeria.Calculation.Common.Engine
{
    public abstract partial class CalculationEngine : ICalculationEngine
    {
        /// <summary>
        /// Creates an element from a price-bank item and attaches it to the calculation, returning
        /// the new edge. The element is not recalculated and not saved here. A null parent, or a
        /// parent that is a post, a resource or a description item, is replaced by the calculation
        /// root, so elements only hang under numbered containers.
        /// </summary>
        private ICalculationEdge AddElementFromQualeriaPriceBankCore(Qualeria.PriceBank.ElementItem elementItem, ICalculationItem parent, double quantity, string level1Number = null, string level2Number = null, string level3Number = null, bool createGroupIfElementExist = true)
        {
            if (parent == null || parent.IsPost() || parent.IsResource() || parent.IsCalculationItemDescription)
            {
                parent = _calculation.Root;
            }
            var calc = parent.Calculation;

            // The item is initialized lazily, because its Element data is read in the lines that
            // follow.
            if (!elementItem.IsInitialized)
                elementItem.Initialize();

            // A null unit name is replaced by a single space, so the element always gets a
            // non-null unit.
            var element = _dataContext.CreateElement(elementItem.Element.Name, elementItem.Element.UnitName ?? " ", quantity);
            element.IsTemplate = calc.IsTemplate;
            SetEntitySetSources(element);
            if (calc.IsCalculationItemTemplates)
            {
                // Template calculations have no price-bank origin, so the element uses its own ID
                // in "D" format as its custom identifier.
                element.CustomIdentifier = element.ID.ToString("D");
            }
            element.NS8360ID = elementItem.Element.NS8360Code;
            element.BuildingType = GetBuildingTypeFromPriceBankCode(elementItem.BuildingType);
            // The parent is cast to ICalculationItemWithNumber, so after the root fallback above
            // it must implement that interface. The three level numbers are passed through
            // unchanged.
            calc.SetElementNumber(element, (ICalculationItemWithNumber)parent, level1Number, level2Number, level3Number);
            ICalculationEdge returnEdge = null;

            if (calc.IsCalculationItemTemplates)
            {
                // Templates never join an existing group and are always added directly under the
                // parent.
                returnEdge = parent.Add(element, quantity, true);
                // The building part from the price bank is used when no level-1 number was given,
                // or when numbering left the template building part empty.
                if (string.IsNullOrEmpty(level1Number) || string.IsNullOrEmpty(element.BuildingPartNumberForTemplates))
                {
                    element.BuildingPartNumberForTemplates = elementItem.Element.BuildingPart.Code;
                }
            }
            else
            {
                element.OriginIDIsPriceBank = true;
                element.OriginID = elementItem.Element.Id;
                element.OriginType = OriginType.QualeriaPriceBank;

                // The custom identifier is the price-bank element ID, so every copy of the same
                // price-bank element shares it.
                element.CustomIdentifier = elementItem.Element.Id.ToString("D");
                if (createGroupIfElementExist)
                {
                    // Looks for an element with the same price-bank ID at the same level-1/level-2
                    // position. When the first incoming edge of that element comes from a group,
                    // the new element is added to that group instead of the parent. In every other
                    // case the given parent is used.
                    var existingElement = GetElement(calc, elementItem.Element.Id, level1Number, level2Number);
                    if (existingElement != null)
                    {
                        var inEdge = existingElement.InEdges.FirstOrDefault();
                        if (inEdge != null && inEdge.Source is ICalculationItemGroup)
                        {
                            returnEdge = inEdge.Source.Add(element, quantity, true);
                        }
                        else
                        {
                            returnEdge = parent.Add(element, quantity, true);
                        }
                    }
                    else
                    {
                        returnEdge = parent.Add(element, quantity, true);
                    }
                }
                else
                {
                    returnEdge = parent.Add(element, quantity, true);
                }
            }

            return returnEdge;
        }

        private void SetEntitySetSources(ICalculationItem item)
        {
        }

        // Element
        public ICalculationEdge AddElement(ICalculation calculation, IElement element, double quantity)
        {
            // Adds under the root of the given calculation and nothing more: it does not
            // recalculate and does not save.
            return calculation.Root.AddElement(element, quantity);
        }

        public ICalculationEdge AddElement(IElement element, double quantity, bool submitChanges)
        {
            // Auto-calculation is switched off while the edge is added and switched back on
            // afterwards. The element is then calculated once from the root, with submitChanges
            // passed through.
            DisableAutoCalculate(_calculation, false, false);
            var edge = AddElement(_calculation, element, quantity);
            EnableAutoCalculate(_calculation, true, true);

            Calculate(element, _calculation.Root, submitChanges);

            return edge;
        }

        public IElement GetElement(ICalculation calculation, Guid originID, string level1Number, string level2Number, bool ignoreLevel1IfEmpty = false, string ifcReference = null)
        {
            return _dataContext.GetElement(calculation, originID, level1Number, level2Number, ignoreLevel1IfEmpty, ifcReference);
        }

        // Element Async
        public virtual async Task<ICalculationEdge> AddElementAsync(ICalculation calc, IElement element, double quantity, CancellationToken ct = default)
        {
            // Returns null without adding when the calculation is missing or CanUpdate refuses its
            // ID. On success the data is saved but not recalculated.
            if (calc is null || !CanUpdate(calc.ID)) return null;
            var edge = AddElement(calc, element, quantity);
            await SaveAsync(ct);
            return edge;
        }

        public virtual async Task<IElement> GetElementAsync(ICalculation calc, Guid originID, string level1Number, string level2Number, bool ignoreLevel1IfEmpty = false, string ifcReference = null, CancellationToken ct = default)
        {
            return await _dataContext.GetElementAsync(calc, originID, level1Number, level2Number, ignoreLevel1IfEmpty, ifcReference, ct);
        }

        /// <summary>
        /// Matches the custom identifier case-insensitively, then narrows by floor and by IFC
        /// reference. Returns the first remaining match, or null.
        /// </summary>
        public IElement GetElementByCustomIdentifier(ICalculation calculation, string customIdentifier, string ifcReference, int? floor)
        {
            var elements = calculation.Items.OfType<IElement>()
                .Where(e => string.Equals(e.CustomIdentifier, customIdentifier, StringComparison.OrdinalIgnoreCase));

            if (floor.HasValue)
            {
                // The floor is compared as level-1 account-plan data of the element's first
                // incoming edge. While a floor is given, each candidate must have at least one
                // incoming edge, because First throws on an empty sequence.
                elements = elements.Where(e => AccountPlanMatch.Level1Match.Invoke(ZenvoriaMenuItemTypes.Floor, floor.ToString(), e.InEdges.First()));
            }

            if (!string.IsNullOrEmpty(ifcReference))
            {
                // The IFC reference is compared with ==, so this match is exact and
                // case-sensitive, unlike the identifier match.
                elements = elements.Where(e => e.IfcReference == ifcReference);
            }

            if (!elements.Any())
                return null;

            return elements.FirstOrDefault();
        }

        /// <summary>
        /// Applies named property changes to one item of the active calculation, in the
        /// dictionary's enumeration order. A read-only engine, missing access or an unknown item ID
        /// returns silently. Only a missing active calculation throws.
        /// </summary>
        public virtual async Task ModifyItemAsync(Guid itemId, IDictionary<string, object> propertyChanges, bool calculate = true, bool submitChanges = true, CancellationToken ct = default)
        {
            if (_isReadOnly) return;
            if (_calculation is null) throw new System.InvalidOperationException("No active calculation");

            var access = _dataContext.GetAccess(_calculation.ID, false);

            if (access is null || !access.CanUpdate) return;

            var item = _calculation.Items.FirstOrDefault(i => i.ID == itemId);

            if (item is null) return;

            foreach (var kvp in propertyChanges)
            {
                ApplyItemPropertyChange(item, kvp.Key, kvp.Value);
            }

            if (calculate)
            {
                // Only the modified item is passed to Calculate, with the root and the calculation
                // as context.
                item.Calculate(_calculation.Root, _calculation);
            }

            if (submitChanges)
            {
                await SaveAsync(ct);
            }
        }

        /// <summary>
        /// Works like ModifyItemAsync but for an edge. The calculation step runs on the edge's
        /// target and is skipped when the edge has no target.
        /// </summary>
        public virtual async Task ModifyEdgeAsync(Guid edgeId, IDictionary<string, object> propertyChanges, bool calculate = true, bool submitChanges = true, CancellationToken ct = default)
        {
            if (_isReadOnly) return;
            if (_calculation is null) throw new System.InvalidOperationException("No active calculation");

            var access = _dataContext.GetAccess(_calculation.ID, false);

            if (access is null || !access.CanUpdate) return;

            var edge = _calculation.CalculationEdges.FirstOrDefault(e => e.ID == edgeId);

            if (edge is null) return;

            foreach (var kvp in propertyChanges)
            {
                ApplyEdgePropertyChange(edge, kvp.Key, kvp.Value);
            }

            if (calculate && edge.Target is not null)
            {
                edge.Target.Calculate(_calculation.Root, _calculation);
            }

            if (submitChanges)
            {
                await SaveAsync(ct);
            }
        }

        /// <summary>
        /// Upper-cases the name with the invariant culture, so "rate", "Rate" and "RATE" all match.
        /// Typed cases use exact pattern tests, so a boxed int 5 sent for RATE is ignored, because
        /// it is not a boxed double. Cases behind an interface test do nothing for items without
        /// that interface.
        /// </summary>
        private void ApplyItemPropertyChange(ICalculationItem item, string propertyName, object newValue)
        {
            switch (propertyName.ToUpperInvariant())
            {
                case "NAME":
                    item.Name = newValue?.ToString();
                    break;
                case "UNIT":
                    item.Unit = newValue?.ToString();
                    break;
                case "RATE":
                    if (newValue is double d1) item.Rate = d1;
                    break;
                case "DIMENSION":
                    item.Dimension = newValue?.ToString();
                    break;
                case "MARKUP":
                    // MARKUP writes to Profit. Null clears it, a double sets it, and any other
                    // type leaves it unchanged.
                    if (newValue is double d2) item.Profit = d2; else if (newValue is null) item.Profit = null;
                    break;
                case "DESCRIPTION":
                    item.Description = newValue?.ToString();
                    break;
                case "USERDESCRIPTION":
                    if (item is IHaveDescription descItem)
                        descItem.UserDescription = newValue?.ToString();
                    break;
                case "USERDESCRIPTIONHTML":
                    item.UserDescriptionHtml = newValue?.ToString();
                    break;
                case "DESCRIPTIONHTML":
                    item.DescriptionHtml = newValue?.ToString();
                    break;
                case "DISCOUNT":
                    // DISCOUNT uses "as double?", so a value of another type, such as an int 10,
                    // clears the discount instead of being ignored. The resource test and the post
                    // test run independently.
                    if (item is IResource res) res.DiscountPercentage = newValue as double?;
                    if (item is IPost post) post.DiscountPercentage = newValue as double?;
                    break;
                case "CODE":
                    if (item is IHaveCode haveCode) haveCode.Code = newValue?.ToString();
                    break;
                case "INTERNALCOMMENT":
                    if (item is IHaveDescription internalDesc) internalDesc.InternalComment = newValue?.ToString();
                    break;
                case "EXTERNALCOMMENT":
                    if (item is IHaveDescription externalDesc) externalDesc.ExternalComment = newValue?.ToString();
                    break;
                case "ISFINISHED":
                    if (item is ICanFinish canFinish && newValue is bool b1) canFinish.IsFinished = b1;
                    break;
                case "ARTICLENUMBER":
                    if (item is IResource res2) res2.ArticleNumber = newValue?.ToString();
                    break;
                case "ARTICLENUMBERTYPE":
                    if (item is IResource res3 && newValue is ArticleNumberType ant) res3.ArticleNumberType = ant;
                    break;
                case "GTINNUMBER":
                    // GTINNUMBER also uses "as", so anything that is not a boxed long, including
                    // an int, sets the number to null.
                    if (item is IResource res4) res4.GtinNumber = newValue as long?;
                    break;
                case "WEIGHT":
                    // WEIGHT likewise sets null for anything that is not a boxed double.
                    if (item is IHaveDimensions hd) hd.Weight = newValue as double?;
                    break;
                case "KIND":
                    if (item is IResource res5 && newValue is ResourceKind rk) res5.Kind = rk;
                    break;
                case "NUMBER":
                    // NUMBER does not set a property directly but renumbers the item through the
                    // calculation.
                    ApplyNumberChange(item, newValue?.ToString());
                    break;
                case "ISEXPIRED":
                    if (newValue is bool b2) item.IsExpired = b2;
                    break;
            }
        }

        /// <summary>
        /// Renumbers a post or an element from a dotted string. An empty string, or no active
        /// calculation, does nothing, and items that are neither posts nor elements are ignored.
        /// </summary>
        private void ApplyNumberChange(ICalculationItem item, string newNumber)
        {
            if (string.IsNullOrEmpty(newNumber) || _calculation is null) return;

            if (item is IPost post)
            {
                if (post.NumberDetails is null) return;

                // Parse the number string to extract components
                var pieces = newNumber.Split('.');
                // At least three dot-separated pieces are required, because pieces 0 to 2 are
                // always passed to SetPostNumber. Shorter numbers are ignored.
                if (pieces.Length < 3) return;

                int chapterIndex = post.NumberDetails.Parts.FindIndex(p => p.Type == NumberFormatType.Chapter);
                string chapter1 = (chapterIndex > -1 && chapterIndex < pieces.Length) ? pieces[chapterIndex] : "0";

                int seriesIndex = post.NumberDetails.Parts.FindIndex(p => p.Type == NumberFormatType.Series);
                string series1 = (seriesIndex > -1 && seriesIndex < pieces.Length) ? pieces[seriesIndex] : "0";

                // Collects the root's direct children whose ItemType is not 'R' and that carry a
                // number, and passes them to SetPostNumber.
                var existingTemplates = _calculation.Root.OutEdges
                    .Where(i => i.Target.ItemType != 'R')
                    .Select(p => p.Target)
                    .OfType<ICalculationItemWithNumber>();

                _calculation.SetPostNumber(chapter1, pieces[0], pieces[1], pieces[2], series1, post, existingTemplates, false);
            }
            else if (item is IElement element)
            {
                // For an element, the whole string becomes the level-1 number, and the source of
                // its first incoming edge becomes the parent. An element without incoming edges
                // passes a null parent.
                var parentItem = element.InEdges.FirstOrDefault()?.Source as ICalculationItemWithNumber;
                _calculation.SetElementNumber(element, parentItem, newNumber, null, null);
            }
        }

        public virtual async Task<ICalculationEdge> AddGroupAsync(Guid parentItemId, string name, string unit = "", double quantity = 1, bool calculate = true, bool submitChanges = true, CancellationToken ct = default)
        {
            if (_isReadOnly) return null;
            if (_calculation is null) throw new System.InvalidOperationException("No active calculation");

            var access = _dataContext.GetAccess(_calculation.ID, false);

            if (access is null || !access.CanUpdate) return null;

            ICalculationItem parent;
            // Guid.Empty or the root's own ID selects the root. Any other ID is searched in Items,
            // and an unknown ID returns null before anything is created.
            if (parentItemId == Guid.Empty || parentItemId == _calculation.Root.ID)
            {
                parent = _calculation.Root;
            }
            else
            {
                parent = _calculation.Items.FirstOrDefault(i => i.ID == parentItemId);
            }

            if (parent is null) return null;

            var group = await _dataContext.CreateGroupAsync(name, unit, ct);
            // The group is added with the given quantity, and then the parent, not the group, is
            // recalculated.
            var edge = parent.Add(group, quantity, true);

            if (calculate)
            {
                parent.Calculate(_calculation.Root, _calculation);
            }

            if (submitChanges)
            {
                await SaveAsync(ct);
            }

            return edge;
        }

        /// <summary>
        /// Creates a post holding a single resource under the chosen parent, and returns the edge
        /// from the parent to the post, not to the resource. The parent is resolved as in
        /// AddGroupAsync.
        /// </summary>
        public virtual async Task<ICalculationEdge> AddPostAndResourceAsync(Guid parentItemId, string name, string unit, double rate, double quantity = 1, ResourceKind resourceKind = ResourceKind.Material, double markup = 0, string description = null, string articleNumber = null, bool calculate = true, bool submitChanges = true, CancellationToken ct = default)
        {
            if (_isReadOnly) return null;
            if (_calculation is null) throw new System.InvalidOperationException("No active calculation");

            var access = _dataContext.GetAccess(_calculation.ID, false);

            if (access is null || !access.CanUpdate) return null;

            ICalculationItem parent;
            if (parentItemId == Guid.Empty || parentItemId == _calculation.Root.ID)
            {
                parent = _calculation.Root;
            }
            else
            {
                parent = _calculation.Items.FirstOrDefault(i => i.ID == parentItemId);
            }

            if (parent is null) return null;

            // The post is given the item name and an empty string as its second argument, while
            // the unit and rate go only to the resource.
            var post = await _dataContext.CreatePostAsync(name, string.Empty, ct);
            var postEdge = parent.Add(post, quantity, true);

            var resource = await _dataContext.CreateResourceAsync(name, unit, rate, resourceKind, ct);
            // The markup is always written to Profit, defaulting to 0. Description and article
            // number only overwrite the resource's values when they are supplied.
            resource.Profit = markup;
            if (description is not null) resource.Description = description;
            if (articleNumber is not null) resource.ArticleNumber = articleNumber;

            // The resource is linked with quantity 1, so the post's amount follows from the
            // resource rate and the post edge quantity.
            post.Add(resource, 1, true);

            if (calculate)
            {
                parent.Calculate(_calculation.Root, _calculation);
            }

            if (submitChanges)
            {
                await SaveAsync(ct);
            }

            return postEdge;
        }

        /// <summary>
        /// Acts on any calculation by ID, not on the active one, so it needs no active calculation.
        /// It saves the calculation through its owner right away. The read-only flag and missing
        /// access return silently, as does an unknown ID.
        /// </summary>
        public virtual async Task LockCalculationAsync(Guid calculationId, bool isLocked, CancellationToken ct = default)
        {
            if (_isReadOnly) return;

            var access = _dataContext.GetAccess(calculationId, false);

            if (access is null || !access.CanUpdate) return;

            var calculation = await _dataContext.GetCalculationAsync(calculationId, ct);

            if (calculation is null) return;

            calculation.LockStatus = isLocked ? LockStatus.Locked : LockStatus.Unlocked;
            await _dataContext.SubmitChangesAsync(calculation.Owner, calculation, false, ct);
        }

        /// <summary>
        /// Same dispatch rules as for items. FACTOR needs a boxed float, so a boxed double such as
        /// 1.5 is ignored. ORDER needs a boxed int. Only QUANTITYAMENDMENT and FACTOR accept null
        /// to clear.
        /// </summary>
        private static void ApplyEdgePropertyChange(ICalculationEdge edge, string propertyName, object newValue)
        {
            switch (propertyName.ToUpperInvariant())
            {
                case "QUANTITY":
                    if (newValue is double d1) edge.Quantity = d1;
                    break;
                case "QUANTITYAMENDMENT":
                    if (newValue is double d2) edge.QuantityAmendment = d2; else if (newValue is null) edge.QuantityAmendment = null;
                    break;
                case "QUANTITYDELTA":
                    if (newValue is double d3) edge.QuantityDelta = d3;
                    break;
                case "FACTOR":
                    if (newValue is float f1) edge.Factor = f1; else if (newValue is null) edge.Factor = null;
                    break;
                case "ORDER":
                    if (newValue is int i1) edge.Order = i1;
                    break;
                case "OPTIONAL":
                    if (newValue is bool b1) edge.IsOptional = b1;
                    break;
            }
        }

        public bool UseNS3420Description => _dataContext.UseNS3420Description;

        public bool CopyQualeriaNameToInternalComment => _dataContext.CopyQualeriaNameToInternalComment;

        /// <summary>
        /// Shorthand with no target edge, so copies get no target parent. It also takes the
        /// multiplier from the source edge and does not copy documents.
        /// </summary>
        public IEnumerable<ICalculationEdge> AddPostsFromElement(
            ICalculationEdge sourceEdge,
            FastCalculation fastTarget) =>
                AddPostsFromElement(sourceEdge, null, fastTarget, null, copyDocuments: false);

        public IEnumerable<ICalculationEdge> AddPostsFromElement(
            ICalculationEdge sourceEdge,
            ICalculationEdge targetEdge,
            FastCalculation fastTarget,
            double? quantity,
            bool copyDocuments = false)
        {
            // The element may sit at either end of the edge: the target is tried first, then the
            // source. When neither end is an element, the method returns null instead of an empty
            // list.
            var source = sourceEdge.Target as IElement ?? sourceEdge.Source as IElement;

            if (source == null)
                return null;

            var list = new List<ICalculationEdge>();
            foreach (var fromEdge in source.OutEdges)
            {
                // Every outgoing edge of the element is copied into the fast target under the
                // target edge's item, and copies for which Copy returns null are left out of the
                // result.
                var edge = Copy(fromEdge, fastTarget, targetEdge?.Target, copyDocuments);
                if (edge != null)
                {
                    list.Add(edge);
                    // A missing or zero quantity falls back to the source edge quantity. For
                    // example, with a copied edge quantity of 2, passing null with a source edge
                    // quantity of 3 gives 6, and passing 5 gives 10.
                    var q = quantity.HasValue && quantity.Value != 0 ? quantity.Value : sourceEdge.Quantity;
                    edge.Quantity *= q;
                    // Each copy is announced to the GUI as a code-originated change with
                    // AutoCalculate off, so no recalculation is triggered by the event.
                    _dataContext.SendEvent(new EdgeChanged { CalculationId = edge.CalculationId, Edge = edge, Source = ChangeOrigin.Code, Target = ChangeDirection.ToGui, AutoCalculate = false });
                }
            }
            return list;
        }
    }
}
