/*
 * Manages the template calculations that hold reusable elements, posts and resources: a "my
 * templates" calculation and an optional shared one, both loaded through the data context and
 * cached in engine fields. Each Add method takes the cached template (and for copies also its fast
 * form), finds or creates a fixed container node under the template root, adds or copies the item
 * there, submits the changes and raises PropertyChanged for the affected template lists. Loading a
 * template, whether found or newly created, always applies menu, code-type and number-format
 * defaults and runs version upgrades before it is handed out. The Update methods replace a
 * template ID and clear the matching cache so that the next Get call reloads from the data
 * context. The three template queries return one edge per target item from the template
 * calculation's edges of a given kind.
 */
using Qualeria.Calculation.Common.Contracts;
using Qualeria.Calculation.Common.Document;
using Qualeria.Calculation.Common.Fast;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Markup;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Ecommerce.SKUSearchContracts;
using Qualeria.Integration.Registers;
using Qualeria.Integration.Registers.ResPrice;
using Qualeria.Integration.Registers.ResPrice.Live;
using Qualeria.MiscellaneousObjects;
using Qualeria.Utilities;
using Newtonsoft.Json;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Calculation.Common.NS3453;
using Qualeria.Calculation.Common.Import;
using Qualeria.Calculation.Common.Types;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO.Compression;
using System.Xml.Serialization;
using Qualeria.PriceBank.Contracts;
using QuickGraph;
using Qualeria.PriceBank;
using System.Threading;
using System.Threading.Tasks;
using Qualeria.Calculation.Common.Exceptions;
using System.ComponentModel;
using Qualeria.Calculation.Common.Repository;
using Qualeria.Calculation.Common.Varieties;
using Qualeria.Ecommerce;
using Qualeria.Calculation.Common.MGTech;

namespace Qualeria.Calculation.Common.Engine
{
    public abstract partial class CalculationEngine : ICalculationEngine,
        INotifyPropertyChanging, INotifyPropertyChanged
    {
        private static readonly Guid _projectTemplateID =
            new Guid("{79FC5A15-F282-43c2-841F-4C36C105F228}");

        /// <summary>
        /// Marks the element under the template root that holds post templates; lookups match it
        /// against a child's ID, its CustomIdentifier in "D" format, or its OriginID, and new
        /// containers get it as both OriginID and CustomIdentifier.
        /// </summary>
        private static readonly Guid _postTemplateElementID =
            new Guid("{569C8003-DEED-4388-92A6-B496D89EFE3A}");

        /// <summary>
        /// Marks the first-level element under the template root that holds resource templates.
        /// </summary>
        private static readonly Guid _resourceTemplateElementID =
            new Guid("{8504417C-DC0B-44bd-A3A1-ECD7BCB477B0}");

        /// <summary>
        /// Marks the post nested under the resource template element, which is the direct parent of
        /// resource templates.
        /// </summary>
        private static readonly Guid _resourceTemplatePostID =
            new Guid("{9B008B4B-C3A9-47A1-88F8-DB739F20E51C}");

        /// <summary>
        /// Gets the distinct shared element templates based on edges.
        /// </summary>
        public IQueryable<ICalculationEdge> SharedElementTemplates
        {
            get
            {
                // Takes edges of kind 'E' from the shared template calculation; grouping by
                // TargetID and keeping the first of each group yields one edge per target item
                // even when that item is linked more than once. The result is null when there is
                // no data context.
                return _dataContext?.GetTemplateEdges('E',
                    SharedCalculationTemplateId)
                    .GroupBy(i => i.TargetID).Select(i => i.First());
            }
        }

        /// <summary>
        /// Gets the distinct post templates based on edges.
        /// </summary>
        public IQueryable<ICalculationEdge> PostTemplates
        {
            get
            {
                // Same grouping as for elements, but with kind 'P' and the user's own template
                // calculation rather than the shared one.
                return _dataContext?.GetTemplateEdges('P',
                    MyCalculationTemplateID)
                    .GroupBy(i => i.TargetID).Select(i => i.First());
            }
        }

        /// <summary>
        /// Gets the resource templates.
        /// </summary>
        public IQueryable<ICalculationEdge> ResourceTemplates
        {
            get
            {
                // Kind 'R' edges from the user's own template calculation, reduced to one edge per
                // target item.
                return _dataContext?.GetTemplateEdges('R',
                    MyCalculationTemplateID)
                    .GroupBy(i => i.TargetID).Select(i => i.First());
            }
        }

        /// <summary>
        /// Gets the calculation.
        /// </summary>
        /// <param name="sourceType">Type of the source.</param>
        /// <returns></returns>
        public ICalculation GetCalculation(ObjectSourceType sourceType)
        {
            // Price-bank sources resolve to a template calculation (only SharedPricebank to the
            // shared one), user calculations, articles and tariffs to the engine's current
            // calculation, and NotDefined to null.
            switch (sourceType)
            {
                case ObjectSourceType.NotDefined:
                {
                    return null;
                }
                case ObjectSourceType.MyPricebank:
                {
                    return GetCalculationContainingTemplates();
                }
                case ObjectSourceType.SharedPricebank:
                {
                    return GetCalculationContainingSharedTemplates();
                }
                case ObjectSourceType.QualeriaPricebankOld:
                case ObjectSourceType.GenericElement:
                case ObjectSourceType.QualeriaPriceBank2:
                {
                    return GetCalculationContainingTemplates();
                }
                case ObjectSourceType.UserCalculation:
                {
                    return _calculation;
                }
                case ObjectSourceType.Article:
                case ObjectSourceType.Tariff:
                {
                    return _calculation;
                }
            }
            // Reached for enum values not listed in the switch, including integers cast to the
            // enum outside its defined range.
            throw new ArgumentOutOfRangeException("sourceType");
        }

        /// <summary>
        /// Gets the calculation containing shared templates.
        /// </summary>
        /// <param name="createIfNotExist">if set to <c>true</c> [create if not exist].</param>
        /// <returns></returns>
        public ICalculation GetCalculationContainingSharedTemplates(bool createIfNotExist = true)
        {
            // A cached shared template is returned at once, so createIfNotExist only matters while
            // nothing is cached.
            if (_sharedCalculationTemplate != null) return _sharedCalculationTemplate;

            // An empty ID means no shared template is assigned; null is returned without querying
            // the data context.
            if (SharedCalculationTemplateId == Guid.Empty) return null;

            // With createIfNotExist false a shared ID that has no stored calculation yields null
            // here.
            SharedCalculationTemplate = GetTemplateCalculation(SharedCalculationTemplateId,
                createIfNotExist);
            return SharedCalculationTemplate;
        }

        /// <summary>
        /// Returns the db calculation for my templates
        /// </summary>
        public ICalculation GetCalculationContainingTemplates(
            bool quickLoadItemsAndEdges = false)
        {
            // Loaded once and cached; quickLoadItemsAndEdges only affects the call that does the
            // loading, and later calls return the cached instance whatever the flag.
            if (_calculationTemplate == null)
            {
                _calculationTemplate = GetTemplateCalculation(
                    MyCalculationTemplateID, 
                    createIfNotExist: true, 
                    quickLoadItemsAndEdges: quickLoadItemsAndEdges);
            }
            return _calculationTemplate;
        }

        /// <summary>
        /// Gets the fast calculation containing templates.
        /// </summary>
        public FastCalculation GetFastCalculationContainingTemplates(
            bool forceLoadFastCalculation = false)
        {
            // Makes sure the database template exists, creating it if missing, before the fast
            // repository is asked to load the same ID.
            if (_calculationTemplate == null)
            {
                _calculationTemplate = GetTemplateCalculation(MyCalculationTemplateID, 
                    createIfNotExist: true, 
                    quickLoadItemsAndEdges: false);
            }

            // A new repository and fast calculation are built on first use or when forced;
            // UpdateMyCalculationTemplateAsync forces this after changing the template ID.
            if (_fastCalculationTemplate == null || forceLoadFastCalculation)
            {
                _fastCalculationTemplateRepository = _dataContext
                    .GetCalculationRepository(this);
                _fastCalculationTemplate = _fastCalculationTemplateRepository
                    .Load(MyCalculationTemplateID, 
                    loadProperties: true, loadProject: true, 
                    loadMarkups: true, loadCharacteristics: true);
            }
            return _fastCalculationTemplate;
        }

        /// <summary>
        /// Gets or creates the db template calculation.
        /// </summary>
        /// <param name="calculationToBeFoundID">The calculation to be found ID.</param>
        /// <param name="createIfNotExist">if set to <c>true</c> [create if not exist].</param>
        /// <param name="quickLoadItemsAndEdges"></param>
        /// <returns></returns>
        private ICalculation GetTemplateCalculation(Guid calculationToBeFoundID,
            bool createIfNotExist = true, bool quickLoadItemsAndEdges = false)
        {
            ICalculation calculation = _dataContext.GetCalculation(calculationToBeFoundID);

            // Null is returned only when the calculation is missing and creation was not
            // requested.
            if (calculation == null && !createIfNotExist)
            {
                return null;
            }

            if (calculation == null)
            {
                // A freshly created template skips root validation, edge validation and quick
                // loading, which run only on a calculation that was already stored.
                calculation = _dataContext.CreateCalculationTemplate(calculationToBeFoundID);
            }
            else
            {
                ValidateRoot(calculation);

                // Template edges are validated only for the user's own template, not for the
                // shared one.
                if (calculationToBeFoundID == MyCalculationTemplateID)
                {
                    _dataContext.ValidateTemplateEdges(calculation);
                }

                // The quick load brings in template data only; resources, posts and elements are
                // left out.
                if (quickLoadItemsAndEdges) 
                    _dataContext.QuickLoadItemsAndEdges(calculation, 
                        loadResources: false, 
                        loadPostsAndElements: false, 
                        loadTemplate: true);
            }

            // Both new and existing templates receive defaults and version upgrades, and both end
            // up with change notification and auto-calculation switched on.
            SetTemplateCalculationProperties(calculation);

            calculation.AllowSendPropertyChanged = true;
            calculation.AutoCalculate = true;

            return calculation;
        }

        /// <summary>
        /// Sets the template calculation properties.
        /// </summary>
        /// <param name="template">The template.</param>
        private void SetTemplateCalculationProperties(ICalculation template)
        {
            // Any failure while rebuilding the menu is swallowed; the check below then supplies a
            // default menu root if the rebuild left none or left a different first level.
            try
            {
                MenuTool menuTool =
                    new MenuTool(this, null);

                menuTool.ReCreateMenu(template, null);
            }
            catch
            {
            }

            // A default root of building part, floor and chapter replaces an existing root
            // whenever its first level is not building part.
            if ((template.MenuRoot == null) ||
                (template.MenuRoot.Level1 != ZenvoriaMenuItemTypes.BuildingPart))
            {
                template.MenuRoot = ZenvoriaMenuRootFactory.ZenvoriaMenuRoot(
                    ZenvoriaMenuItemTypes.BuildingPart, ZenvoriaMenuItemTypes.Floor,
                    ZenvoriaMenuItemTypes.Chapter);
            }

            // Templates without a standard code type get NS3420_2011; missing element and general
            // number formats are filled in the same way.
            if (template.StandardCodeType == CodeType.NotDefined)
            {
                template.StandardCodeType = CodeType.NS3420_2011;
            }

            if (template.NumberFormatElements == null)
            {
                template.NumberFormatElements = CompatibilityFixer.ElementNumberFormat;
            }

            if (template.NumberFormat == null)
            {
                template.NumberFormat = GetNumberFormat(7);
            }

            // DatabaseVersion is a numeric string parsed with int.Parse, so non-numeric text
            // throws. Example: "40" runs the version 41 fixes and is stored as "41", after which
            // the next block sees 41 < 76 and runs the version 76 fix; "76" or higher skips both,
            // and null or empty runs both.
            if (string.IsNullOrEmpty(template.DatabaseVersion) || 
                int.Parse(template.DatabaseVersion) < 41)
            {
                CompatibilityFixer compatibilityFixer =
                    new CompatibilityFixer(this, template);

                compatibilityFixer.RunVersion41Fixes(template);
                template.DatabaseVersion = "41";
                // Each upgrade step is submitted on its own, so the stored version matches the
                // fixes already applied even if a later step fails.
                this._dataContext.SubmitChanges();
            }

            if (string.IsNullOrEmpty(template.DatabaseVersion) || 
                int.Parse(template.DatabaseVersion) < 76)
            {
                CompatibilityFixer compatibilityFixer =
                    new CompatibilityFixer(this, template);

                compatibilityFixer.RunVersion76TemplateFix(template);
                template.DatabaseVersion = "76";
                this._dataContext.SubmitChanges();
            }

            // Only the user's own template is flagged as holding calculation item templates; the
            // shared one gets false.
            template.IsCalculationItemTemplates = template.ID == MyCalculationTemplateID;
        }

        /// <summary>
        /// Adds an element to element templates
        /// </summary>
        /// <param name="element"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public ICalculationEdge AddElementToTemplates(IElement element, double quantity)
        {
            // The element is marked as a template and added directly under the template root with
            // the given quantity, not under a container; the root's edges are refreshed and the
            // new target calculated before saving.
            element.IsTemplate = true;
            var calculation = GetCalculationContainingTemplates();
            var calculationEdge = calculation.Root.AddElement(element, quantity);
            calculation.Root.RefreshCalculationEdges(false, true);
            Calculator.Calculate(calculationEdge.Target, calculation.Root, calculation);
            this._dataContext.SubmitChanges();
            // Only the element template list is announced, since a new element adds no post or
            // resource templates.
            this.SendPropertyChanged("ElementTemplates");
            return calculationEdge;
        }

        /// <summary>
        /// Adds a copy of the existing calculationEdge to templates
        /// </summary>
        public ICalculationEdge AddElementToTemplates(
            ICalculationEdge calculationEdge, bool copyDocuments, bool loadRootEdges = false)
        {
            // The copy keeps the source target's name.
            string description = calculationEdge.Target.Name;
            return AddElementToTemplates(calculationEdge, description, copyDocuments, loadRootEdges);
        }

        /// <summary>
        /// Adds a copy of the existing calculationEdge to templates
        /// </summary>
        public ICalculationEdge AddElementToTemplates(ICalculationEdge calculationEdge,
            string name, bool copyDocuments, bool loadRootEdges = false)
        {
            var calculation = GetCalculationContainingTemplates();
            var fastCalculation = GetFastCalculationContainingTemplates();

            // Optionally loads the template root's items and edges first, so the copy is made into
            // a fully loaded root.
            if (loadRootEdges) _dataContext.QuickLoadItemsAndEdges(calculation, 
                false, false, false);
            // Auto-calculation is off while copying and switched back on afterwards, then the new
            // edge is calculated once explicitly before saving.
            DisableAutoCalculate(calculation, false, false);

            // The copy goes directly under the template root; the source's
            // IsCalculationItemTemplates flag is passed on, or false when the source has no
            // calculation settings.
            ICalculationEdge newEdge = Copy(
                calculationEdge.CalculationId, fastCalculation, calculationEdge,
                calculation.Root, name, false, false, copyDocuments,
                calculationEdge.CalculationSettings?.IsCalculationItemTemplates ?? false,
                true, false, false);
            calculation.Root.RefreshCalculationEdges(true, false);
            EnableAutoCalculate(calculation, true, true);

            Calculator.Calculate(
                newEdge.Target, calculation.Root, newEdge.CalculationSettings);
            _dataContext.SubmitChanges();

            // All three template lists are announced after an element copy, not only the element
            // list.
            SendPropertyChanged("ElementTemplates");
            SendPropertyChanged("PostTemplates");
            SendPropertyChanged("ResourceTemplates");

            return newEdge;
        }

        /// <summary>
        /// Adds a post to templates
        /// </summary>
        /// <param name="post"></param>
        /// <param name="quantity"></param>
        public ICalculationEdge AddPostToTemplates(IPost post, double quantity)
        {
            // Unlike elements, posts go under the post container element, which
            // GetEdgeContainingPostTemplates creates and saves if it is missing.
            post.IsTemplate = true;
            var calculation = GetCalculationContainingTemplates();
            var postEdge = GetEdgeContainingPostTemplates(calculation);
            var calculationEdge = postEdge.Target.Add(post, quantity, true);
            _dataContext.SubmitChanges();

            SendPropertyChanged("PostTemplates");
            return calculationEdge;
        }

        /// <summary>
        /// Adds a copy of the existing calculationEdge to post templates
        /// </summary>
        public ICalculationEdge AddPostToTemplates(ICalculationEdge calculationEdge,
            bool copyDocuments, bool loadRootEdges = false)
        {
            string description = calculationEdge.Target.Name;
            return AddPostToTemplates(calculationEdge, description, copyDocuments, loadRootEdges);
        }

        /// <summary>
        /// Adds a copy of the existing calculationEdge to post templates
        /// </summary>
        public ICalculationEdge AddPostToTemplates(ICalculationEdge calculationEdge, 
            string newName, bool copyDocuments, bool loadRootEdges = false)
        {
            var calculation = GetCalculationContainingTemplates();
            var fastCalculation = GetFastCalculationContainingTemplates();
            if (loadRootEdges) _dataContext.QuickLoadItemsAndEdges(calculation, 
                false, false, false);

            var postEdge = GetEdgeContainingPostTemplates(calculation);
            // Falls back to the template root if no container edge comes back.
            var parent = postEdge?.Target ?? calculation.Root;

            ICalculationEdge newEdge = Copy(
                calculationEdge.CalculationId, fastCalculation, calculationEdge,
                parent, newName, false, false, copyDocuments,
                calculationEdge.CalculationSettings?.IsCalculationItemTemplates ?? false,
                true, false, false);

            _dataContext.SubmitChanges();

            SendPropertyChanged("PostTemplates");
            SendPropertyChanged("ResourceTemplates");

            return newEdge;
        }

        /// <summary>
        /// Gets the edge containing post templates.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <returns></returns>
        public ICalculationEdge GetEdgeContainingPostTemplates(ICalculation template)
        {
            // Only the root's direct children are searched, and the first child matching the
            // container identifier by ID, CustomIdentifier or OriginID wins.
            ICalculationEdge ownerEdge = null;

            if (template.Root?.OutEdges != null)
            {
                ownerEdge = template.Root.OutEdges.FirstOrDefault(
                    e => e.Target.ID == _postTemplateElementID ||
                    e.Target.CustomIdentifier == _postTemplateElementID.ToString("D") ||
                    e.Target.OriginID == _postTemplateElementID);
            }

            if (ownerEdge != null) return ownerEdge;

            // No container was found, so one is created with a localized name, stamped with the
            // container identifier so later lookups find it, and linked under the root with
            // quantity 1.
            IElement element =
                _dataContext.CreateElement(
                    LocalizationResourceFactory.Get("ElementForWPTemplates"), string.Empty, 0d);

            element.Unit = LocalizationResourceFactory.Get("Common_Pc");
            element.OriginID = _postTemplateElementID;
            element.CustomIdentifier = _postTemplateElementID.ToString("D");
            element.IsTemplate = true;

            ownerEdge =
                _dataContext.AddEdgeToCalculation(template, template.Root, element, 1d);

            // The new container is saved at once, so merely looking up the container on a template
            // that lacks one changes stored data.
            _dataContext.SubmitChanges();

            return ownerEdge;
        }

        /// <summary>
        /// Adds a resource to templates
        /// </summary>
        /// <param name="resource"></param>
        public ICalculationEdge AddResourceToTemplates(IResource resource)
        {
            // A resource added without a quantity gets quantity 1.
            return AddResourceToTemplates(resource, 1d);
        }

        /// <summary>
        /// Adds a resource to templates
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="quantity"></param>
        public ICalculationEdge AddResourceToTemplates(IResource resource, double quantity)
        {
            resource.IsTemplate = true;
            var calculation = GetCalculationContainingTemplates();
            var resourceEdge = GetEdgeContainingResourceTemplates(calculation);
            // The container target is cast to IPost; a container this engine created is a post,
            // while a matched existing target that is not one throws InvalidCastException.
            var calculationEdge = AddResource((IPost)resourceEdge.Target, resource, quantity, true);
            _dataContext.SubmitChanges();

            SendPropertyChanged("ResourceTemplates");
            return calculationEdge;
        }

        /// <summary>
        /// Adds a copy of the existing calculationEdge to resource templates
        /// </summary>
        public ICalculationEdge AddResourceToTemplates(
            ICalculationEdge calculationEdge, bool copyDocuments)
        {
            // An empty name is passed on to the copying overload rather than the source's own
            // name.
            return AddResourceToTemplates(calculationEdge, "", copyDocuments);
        }

        /// <summary>
        /// Adds a copy of the existing calculationEdge to resource templates
        /// </summary>
        public ICalculationEdge AddResourceToTemplates(
            ICalculationEdge calculationEdge, string newName, bool copyDocuments)
        {
            var calculation = GetCalculationContainingTemplates();
            var fastCalculation = GetFastCalculationContainingTemplates();

            var resourceEdge = GetEdgeContainingResourceTemplates(calculation);

            // The copy is placed under the resource container post, and the source's
            // IsCalculationItemTemplates flag is passed on, or false when it has no settings.
            ICalculationEdge newEdge = Copy(
                calculationEdge.CalculationId, fastCalculation, calculationEdge,
                resourceEdge.Target, newName, false, false, copyDocuments,
                calculationEdge.CalculationSettings?.IsCalculationItemTemplates ?? false,
                true, false, true);

            _dataContext.SubmitChanges();

            SendPropertyChanged("ResourceTemplates");
            return newEdge;
        }

        /// <summary>
        /// Gets the edge containing resource templates.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <returns></returns>
        public ICalculationEdge GetEdgeContainingResourceTemplates(ICalculation template)
        {
            // Resource templates sit two levels down: root, then a container element, then a
            // container post; each level is looked up by its identifier and created if absent.
            ICalculationEdge rootEdge = null;

            if (template.Root?.OutEdges != null)
            {
                rootEdge = template.Root.OutEdges.FirstOrDefault(e =>
                    e.Target.ID == _resourceTemplateElementID ||
                    e.Target.CustomIdentifier == _resourceTemplateElementID.ToString("D") ||
                    e.Target.OriginID == _resourceTemplateElementID);
            }

            // Either the element just created or the matched existing one; the post lookup below
            // searches only this element's children.
            ICalculationItem ownerElement;
            if (rootEdge == null)
            {
                var element =
                    _dataContext.CreateElement(
                        LocalizationResourceFactory.Get("ElementForResourceTemplates"), string.Empty, 0d);

                element.Unit = LocalizationResourceFactory.Get("Common_Pc");
                element.OriginID = _resourceTemplateElementID;
                element.CustomIdentifier = _resourceTemplateElementID.ToString("D");
                element.IsTemplate = true;

                rootEdge =
                    _dataContext.AddEdgeToCalculation(template, template.Root, element, 1d);

                _dataContext.SubmitChanges();

                ownerElement = element;
            }
            else ownerElement = rootEdge.Target;

            ICalculationEdge ownerEdge = null;

            if (ownerElement.OutEdges != null)
            {
                ownerEdge = ownerElement.OutEdges.FirstOrDefault(e => 
                    e.Target.ID == _resourceTemplatePostID ||
                    e.Target.CustomIdentifier == _resourceTemplatePostID.ToString("D") ||
                    e.Target.OriginID == _resourceTemplatePostID);
            }

            // A missing container post is created with a localized name, stamped with its
            // identifier, linked under the container element with quantity 1 and saved
            // immediately.
            if (ownerEdge == null)
            {
                var wp =
                    _dataContext.CreatePost(
                        LocalizationResourceFactory.Get("WPForResourceTemplates"), string.Empty);

                wp.Unit = LocalizationResourceFactory.Get("Common_Pc");
                wp.OriginID = _resourceTemplatePostID;
                wp.CustomIdentifier = _resourceTemplatePostID.ToString("D");
                wp.IsTemplate = true;

                ownerEdge =
                    _dataContext.AddEdgeToCalculation(template, ownerElement, wp, 1d);

                _dataContext.SubmitChanges();
            }

            return ownerEdge;
        }

        /// <summary>
        /// Gets the calculation containing templates wrapped in a completed task.
        /// </summary>
        public virtual Task<ICalculation> GetCalculationContainingTemplatesAsync(
            bool quickLoadItemsAndEdges = false, CancellationToken ct = default(CancellationToken))
        {
            // Runs synchronously and wraps the result in a completed task; the cancellation token
            // is not used.
            return Task.FromResult(GetCalculationContainingTemplates(quickLoadItemsAndEdges));
        }

        /// <summary>
        /// Updates the calculation containing the shared templates.
        /// Sets the SharedCalculationTemplateId
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="ct"></param>
        public virtual async Task UpdateSharedCalculationTemplateAsync(Guid templateId, 
            CancellationToken ct = default(CancellationToken))
        {
            // A read-only engine leaves the shared template ID and its cache unchanged.
            if (_isReadOnly) return;

            SharedCalculationTemplateId = templateId;
            await _dataContext.SubmitChangesAsync(ct);
            // The cached shared template is cleared and reloaded with createIfNotExist false, so
            // an ID with no stored calculation is never created here and an empty ID leaves
            // nothing loaded.
            _sharedCalculationTemplate = null;
            GetCalculationContainingSharedTemplates(false);
        }

        /// <summary>
        /// Updates my calculation template id and sends PropertyChanged if sendPropertyChanged is provided.
        /// Reloads the fast calculation containing the templates.
        /// Sets the MyCalculationTemplateID
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="submitChanges">Submits changes.</param>
        /// <param name="sendPropertyChanged">Sends property changed event.</param>
        /// <param name="ct"></param>
        public virtual async Task UpdateMyCalculationTemplateAsync(Guid templateId, 
            bool submitChanges, bool sendPropertyChanged = true, 
            CancellationToken ct = default(CancellationToken))
        {
            if (_isReadOnly) return;

            // Nothing is reloaded when the ID is unchanged. Otherwise the database template cache
            // is cleared and the fast template is force-reloaded, which also reloads the database
            // template and creates it if missing; with submitChanges false the new ID is not
            // saved.
            if (MyCalculationTemplateID != templateId)
            {
                MyCalculationTemplateID = templateId;
                if (submitChanges) await _dataContext.SubmitChangesAsync(ct);
                _calculationTemplate = null;
                GetFastCalculationContainingTemplates(true);
            }

            // Notifications are raised even when the ID did not change, so callers can use this
            // call just to refresh the template lists.
            if (sendPropertyChanged)
            {
                SendPropertyChanged("ElementTemplates");
                SendPropertyChanged("PostTemplates");
                SendPropertyChanged("ResourceTemplates");
            }
        }

        /// <summary>
        /// Compares resources by their id.
        /// </summary>
        private class DistinctResourceComparer : IEqualityComparer<IResource>
        {
            /// <summary>
            /// A null on either side gives false, even for two nulls; otherwise two resources are
            /// equal exactly when their IDs match.
            /// </summary>
            public bool Equals(IResource x, IResource y)
            {
                if (x == null || y == null) return false;

                return x.ID == y.ID;
            }

            /// <summary>
            /// The hash comes from the ID alone, matching Equals, so resources with the same ID
            /// fall into the same bucket.
            /// </summary>
            public int GetHashCode(IResource obj)
            {
                return obj.ID.GetHashCode();
            }
        }
    }
}
