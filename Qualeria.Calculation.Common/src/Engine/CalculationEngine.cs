/*
 * Manages the supplier and article catalogue and creates and opens calculations, with all reads
 * and writes going through the storage context in _dataContext. Catalogue edits write through that
 * context and then raise property-change notifications, so bound views re-read the getters, which
 * query storage on every access. Creating a calculation follows a fixed order: fill mandatory
 * fields, fill default settings, set a number format, register with storage, optionally
 * recalculate, then save. OpenCalculationFast switches the active calculation held in _calculation
 * and _project. It saves the previous calculation, opens the owner project, loads items, repairs
 * menus and settings, then saves again.
 */
using Qualeria.Calculation.Common.Data;
using Qualeria.Calculation.Common.Data.Extensions;
using Qualeria.Calculation.Common.Data.LINQ;
using Qualeria.Calculation.Common.Enums;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Fast.Mappers;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Legacy.Data.LINQ;
using Qualeria.Calculation.Common.Legacy.Utils;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Templates;
using Qualeria.Calculation.Common.UI.Dialogs;
using Qualeria.Calculation.Common.UI.Models;
using Qualeria.Calculation.Common.UI.Models.ModelItems;
using Qualeria.Calculation.Common.UI.Services;
using Qualeria.Calculation.Common.UI.Tools;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Calculation.Common.Utils.Exporters;
using Qualeria.Calculation.Common.Utils.Exporters.Qualeria.Export.V2;
using Qualeria.Integration.Registers;
using Qualeria.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Qualeria.Calculation.Common.Engine
{
        public abstract partial class CalculationEngine : ICalculationEngine, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Every storage read and write in these methods, including saves and defaults, goes
        /// through this context.
        /// </summary>
        protected IStorageContext _dataContext;
        /// <summary>
        /// The active calculation. OpenCalculationFast sets and clears it, and
        /// HaveActiveCalculation and SuppliersUsedInActiveCalculation read it.
        /// </summary>
        protected ICalculation _calculation;
        /// <summary>
        /// The open project. OpenCalculationFast compares it with a calculation's Owner to decide
        /// whether the owner project must be opened first.
        /// </summary>
        protected ICalculationProject _project;
        private ICalculationItemFilter _calculationItemFilter;
        /// <summary>
        /// When true, the async add, delete and create methods return early (null or nothing)
        /// without touching storage.
        /// </summary>
        protected bool _isReadOnly;
        private IEnumerable<IBuildingType> _buildingTypes;
        private ICalculation _calculationTemplate;
        private FastCalculation _fastCalculationTemplate;
        private CalculationRepository _fastCalculationTemplateRepository;
        private ICalculation _sharedCalculationTemplate;

        public bool CalculationShowAllBuildingParts
        {
            get { return _dataContext.CalculationShowAllBuildingParts; }
        }

        public IEnumerable<ISupplier> Suppliers
        {
            get { return _dataContext.GetSuppliers(); }
        }

        /// <summary>
        /// Queried from storage on every read, so it reflects whichever calculation is active at
        /// that moment.
        /// </summary>
        public IEnumerable<ISupplier> SuppliersUsedInActiveCalculation
        {
            get { return _dataContext.GetSuppliersFromCalculation(_calculation); }
        }

        public IQueryable<IArticleGroup> ArticleGroups
        {
            get { return _dataContext.GetArticleGroups(); }
        }

        public IQueryable<IArticle> Articles
        {
            get { return _dataContext.GetArticles(); }
        }

        /// <summary>
        /// Builds a deferred query of the distinct groups that hold at least one article from the
        /// given supplier; nothing runs until it is enumerated.
        /// </summary>
        public IQueryable<IArticleGroup> ArticleGroupsBySupplierID(Guid supplierID)
        {
            return Articles.Where(a => a.Supplier.ID == supplierID).Select(a => a.ArticleGroup).Distinct();
        }

        /// <summary>
        /// Only raises notifications; because both getters query storage on each read, listeners
        /// that re-read them get fresh data.
        /// </summary>
        public void RefreshSuppliersAndProducts()
        {
            SendPropertyChanged("Suppliers");
            SendPropertyChanged("Articles");
        }

        /// <summary>
        /// Returns the given instance unchanged if it already exists. Otherwise it rejects a name
        /// clash with a different supplier, creates the supplier and optionally notifies. Callers
        /// that batch several adds pass false and save or notify themselves.
        /// </summary>
        public ISupplier AddSupplier(ISupplier supplier, bool sendPropertyChanged = true)
        {

            if (supplier == null)
                throw new ArgumentNullException("supplier");

            if (_dataContext.SupplierExists(supplier))
                return supplier;

            // The name comparison ignores case and treats a null name as empty, so "ACME" clashes
            // with "acme" and a null name clashes with "". A match on the same ID is not a clash.
            if(_dataContext.GetSuppliers().Where(w => (w.Name?.ToLower() ?? "") == (supplier.Name?.ToLower() ?? "") && w.ID != supplier.ID).Any())
                throw new InvalidOperationException(string.Format(LocalizationResourceFactory.Get("Supplier0AlreadyExists"), supplier.Name));
            
            _dataContext.CreateSupplier(supplier);

            if(sendPropertyChanged)
                SendPropertyChanged("Suppliers");

            return supplier;
        }

        /// <summary>
        /// Notifies Articles and Suppliers before saving and ArticleGroups only after
        /// SubmitChanges, so group listeners re-read once the deletion is stored.
        /// </summary>
        public void DeleteSupplier(ISupplier supplier)
        {
            var supplierID = supplier.ID;

            _dataContext.DeleteSupplier(supplier);

            SendPropertyChanged("Articles");
            SendPropertyChanged("Suppliers");
            _dataContext.SubmitChanges();
            SendPropertyChanged("ArticleGroups");

        }

        /// <summary>
        /// The public overload always keeps the article group, even if it becomes empty.
        /// </summary>
        public void DeleteArticle(IArticle article)
        {
            DeleteArticle(article, false);
        }

        /// <param name="removeGroupIfEmpty">
        /// When true removes group if it's not used elsewhere,
        /// useful when replacing articles without much sense to keep the group.
        /// When false the group is never deleted.
        /// </param>
        private void DeleteArticle(IArticle article, bool removeGroupIfEmpty)
        {
            _dataContext.DeleteArticle(article, removeGroupIfEmpty);

            SendPropertyChanged("Articles");
        }

        public IArticleGroup AddArticleGroup(string number, string name)
        {
            return AddArticleGroup(number, name, true);
        }

        /// <summary>
        /// Whether storage commits immediately is decided by submitChanges; the notification is
        /// raised in both cases.
        /// </summary>
        public IArticleGroup AddArticleGroup(string number, string name, bool submitChanges)
        {
            var grp = _dataContext.AddArticleGroup(number, name, submitChanges);
            SendPropertyChanged("ArticleGroups");

            return grp;
        }

        /// <summary>
        /// The boolean returned by the storage context is passed through unchanged to the caller.
        /// </summary>
        public bool DeleteArticleGroup(IArticleGroup articleGroup, ISupplier supplier, bool submitChanges, bool doNotDeleteGroupIfEmpty = false)
        {
            var retVal = _dataContext.DeleteArticleGroup(articleGroup, supplier, submitChanges, doNotDeleteGroupIfEmpty);

            SendPropertyChanged("Articles");
            SendPropertyChanged("ArticleGroups");

            return retVal;
        }

        /// <summary>
        /// Returns null when no article has the ID; otherwise returns that article's Supplier.
        /// </summary>
        public ISupplier GetSupplierFromArticleID(Guid articleID)
        {
            var article = _dataContext.GetArticles().FirstOrDefault(a => a.ID == articleID);
            if (article != null)
                return article.Supplier;

            return null;
        }

        public IArticle GetArticleFromID(Guid articleID)
        {
            return _dataContext.GetArticles().FirstOrDefault(a => a.ID == articleID);
        }

        /// <summary>
        /// Calls AddSupplier with notifications off, so no Suppliers change is raised here. It
        /// saves only when submitChanges is true, and in read-only mode it returns null without
        /// adding anything.
        /// </summary>
        public virtual async Task<ISupplier> AddSupplierAsync(ISupplier supplier, bool submitChanges, CancellationToken ct = default)
        {

            if (_isReadOnly)
                return null;

            var result = AddSupplier(supplier, false);

            if(submitChanges)
                await SaveAsync(ct);

            return result;

        }

        /// <summary>
        /// Follows the same notify, save, notify order as DeleteSupplier but saves asynchronously;
        /// in read-only mode it does nothing.
        /// </summary>
        public virtual async Task DeleteSupplierAsync(ISupplier supplier, CancellationToken ct = default)
        {

            if (_isReadOnly)
                return;

            _dataContext.DeleteSupplier(supplier);

            SendPropertyChanged("Articles");
            SendPropertyChanged("Suppliers");
            await _dataContext.SubmitChangesAsync(ct);
            SendPropertyChanged("ArticleGroups");

        }

        /// <summary>
        /// Loads groups and their articles in rounds of Batch(1000), so each storage query's
        /// Contains list stays bounded. It then hands each group, and each given supplier, the
        /// articles from the collected set that belong to it.
        /// </summary>
        public void RefreshArticlesAndGroups(List<Guid> groupsToBeRefreshed, IEnumerable<ISupplier> suppliersToBeRefreshed)
        {
            var batches = groupsToBeRefreshed.Batch(1000);
            var allProducts = new List<IArticle>();
            var allGroups = new List<IArticleGroup>();

            foreach (var batch in batches)
            {
                allGroups.AddRange(_dataContext.GetArticleGroups().Where(g => batch.Contains(g.ID)));
                var products = _dataContext.GetArticles().Where(i => batch.Contains(i.ArticleGroup.ID)).ToList();
                allProducts.AddRange(products);
            }
            // Group articles are matched by GroupID against the articles loaded in every batch,
            // not just the batch where the group was found.
            foreach (var group in allGroups)
                group.SetArticlesFrom(allProducts.Where(i => i.GroupID == group.ID));

            // A supplier's article list is replaced with only the articles from the refreshed
            // groups; its articles in other groups are not part of this set.
            foreach (var sup in suppliersToBeRefreshed)
                _dataContext.SetSupplierArticles(sup, allProducts.Where(i => i.SupplierID == sup.ID));
        }



        /// <summary>
        /// True only when both ActiveProject and ActiveCalculation are non-null.
        /// </summary>
        public bool HaveActiveCalculation
        {
            get
            {
                if (ActiveProject == null)
                    return false;

                if (ActiveCalculation == null)
                    return false;

                return true;
            }
            set
            {
                // Assigning any value only raises the change notification; the getter recomputes
                // the state each time.
                SendPropertyChanged("HaveActiveCalculation");
            }
        }

        public Dictionary<string, string> Processes
        {
            get { return new Dictionary<string, string>(); }
        }

        public Dictionary<string, string> SubProcesses
        {
            get { return new Dictionary<string, string>(); }
        }



        /// <summary>
        /// Unless forced, a calculation already in Calculations is left untouched. Otherwise
        /// Created is reset to now, and CreatedBy, Salary and VAT are filled when forced or unset.
        /// IsTemplate is always cleared.
        /// </summary>
        public void AssignMandatoryVariablesToCalculation(ICalculation calculation, bool forceVariables)
        {
            if (calculation == null)
                return;


            // This early return also skips the Created timestamp below, so reopening a known
            // calculation keeps its original creation time.
            if (!forceVariables && Calculations.Contains(calculation))
                return;

            calculation.Created = DateTime.UtcNow;
            if (forceVariables || calculation.CreatedBy == null)
                calculation.CreatedBy = _dataContext.GetCurrentAuthentication()
                    .User;

            if (forceVariables || ((ICalculationSettings)calculation).Salary == 0)
                ((ICalculationSettings)calculation).Salary = _dataContext.DefaultSalary;

            if (forceVariables || ((ICalculationSettings)calculation).VAT == null)
                ((ICalculationSettings)calculation).VAT = _dataContext.DefaultVAT;

            ((ICalculationSettings)calculation).IsTemplate = false;

        }

        /// <summary>
        /// Forcera defaultvärden för parametrar i kalkylen
        /// </summary>
        public void AssignDefaultValuesToCalculation(ICalculation calculation, bool forceDefaultValues)
        {
            if (calculation == null)
                return;

            // The time-tariff additions are written only when forced; unlike the profits below,
            // they have no fill-when-null case.
            if (forceDefaultValues)
            {
                ((ICalculationSettings)calculation).TimeTariffAdditionShortLivedPieceWork =
                    _dataContext.DefaultTariffShortLivedPieceWork;
            
                ((ICalculationSettings)calculation).UseNewTimeTariff = true;
            }

            if (forceDefaultValues)
                ((ICalculationSettings)calculation).TimeTariffAdditionMissingSerialEffect =
                    _dataContext.DefaultTariffMissingSerialEffect;

            if (forceDefaultValues)
                ((ICalculationSettings)calculation).TimeTariffAdditionMissingRecurrence =
                    ((ICalculationSettings)calculation).UseNewTimeTariff
                        ? _dataContext.DefaultTariffNormalPreparation
                        : _dataContext.DefaultTariffMissingRecurrence;

            if (forceDefaultValues)
                ((ICalculationSettings)calculation).TimeTariffAdditionMissingStandardProduct =
                    _dataContext.DefaultTariffMissingStandardProduct;

            if (forceDefaultValues)
                ((ICalculationSettings)calculation).TimeTariffAdditionTransportLargeMaterials =
                    _dataContext.DefaultTariffTransportLargeMaterials;

            if (forceDefaultValues)
                ((ICalculationSettings)calculation).TimeTariffAdditionNonTariffWork =
                    ((ICalculationSettings)calculation).UseNewTimeTariff
                        ? _dataContext.DefaultTariffRehabilitate
                        : _dataContext.DefaultTariffNonTariffWork;

            // From here each setting is replaced when forced, or otherwise only when it is null
            // (or zero for Salary), so values the user has already set survive an unforced call.
            if (forceDefaultValues || ((ICalculationSettings)calculation).ProfitSubContractor == null)
                ((ICalculationSettings)calculation).ProfitSubContractor = _dataContext.DefaultProfitSubContractor;

            if (forceDefaultValues || ((ICalculationSettings)calculation).ProfitFastener == null)
                ((ICalculationSettings)calculation).ProfitFastener = _dataContext.DefaultProfitFastener;

            if (forceDefaultValues || ((ICalculationSettings)calculation).ProfitMachine == null)
                ((ICalculationSettings)calculation).ProfitMachine = _dataContext.DefaultProfitMachine;

            if (forceDefaultValues || ((ICalculationSettings)calculation).ProfitMaterial == null)
                ((ICalculationSettings)calculation).ProfitMaterial = _dataContext.DefaultProfitMaterial;

            if (forceDefaultValues || ((ICalculationSettings)calculation).ProfitMiscellaneous == null)
                ((ICalculationSettings)calculation).ProfitMiscellaneous = _dataContext.DefaultProfitMiscellaneous;

            if (forceDefaultValues || ((ICalculationSettings)calculation).ProfitSalary == null)
                ((ICalculationSettings)calculation).ProfitSalary = _dataContext.DefaultProfitSalary;

            if (forceDefaultValues || ((ICalculationSettings)calculation).ProfitSupportingMaterial == null)
                ((ICalculationSettings)calculation).ProfitSupportingMaterial = _dataContext.DefaultProfitSupportingMaterial;

            if (forceDefaultValues || ((ICalculationSettings)calculation).Salary == 0)
                ((ICalculationSettings)calculation).Salary = _dataContext.DefaultSalary;

            if (forceDefaultValues || ((ICalculationSettings)calculation).VAT == null)
                ((ICalculationSettings)calculation).VAT = _dataContext.DefaultVAT;

            if (forceDefaultValues || ((ICalculationSettings)calculation).PriceDecimalPrecision == null)
                ((ICalculationSettings)calculation).PriceDecimalPrecision = _dataContext.PriceDecimalPrecision;

            if (forceDefaultValues || ((ICalculationSettings)calculation).QuantityDecimalPrecision == null)
                ((ICalculationSettings)calculation).QuantityDecimalPrecision = _dataContext.QuantityDecimalPrecision;

            // Set on every call that gets past the null check, forced or not.
            calculation.UseRealProjectNumberForOrders = true;

        }


        /// <summary>
        /// Clearing the profits to null means a later unforced AssignDefaultValuesToCalculation
        /// fills them with the storage defaults again.
        /// </summary>
        public void ResetProfit(ICalculation calculation)
        {

            ((ICalculationSettings)calculation).ProfitSubContractor = null;
            ((ICalculationSettings)calculation).ProfitFastener = null;
            ((ICalculationSettings)calculation).ProfitMachine = null;
            ((ICalculationSettings)calculation).ProfitMaterial = null;
            ((ICalculationSettings)calculation).ProfitMiscellaneous = null;
            ((ICalculationSettings)calculation).ProfitSalary = null;
            ((ICalculationSettings)calculation).ProfitSupportingMaterial = null;

        }


        /// <summary>
        /// Creates a new calculation based on a template calculation
        /// Calling code must explicitly handle saving the calculation after creation.
        /// </summary>
        public virtual Task<ICalculation> NewCalculationFromTemplateAsync(ICalculationProject project, 
            ICalculation source, string newCalculationName, CancellationToken ct = default)
        {

            // Read-only mode yields a completed task with null. Otherwise the synchronous copy
            // runs on the caller's thread and its result is wrapped.
            if (_isReadOnly)
                return Task.FromResult<ICalculation>(null);

            return Task.FromResult(NewCalculationFromTemplate(project, source, newCalculationName));

        }
        

        public ICalculation NewCalculationFromTemplate(ICalculationProject project, ICalculation source, string newCalculationName)
        {

            // The copy gets new IDs throughout and a deep copy of its documentation; only the name
            // is changed afterwards.
            var result = _dataContext.BulkCopyCalculation(this, source, project,
                setNewIDOnAll: true, deepCopyDocumentation: true); //Wait to insertOnSubmit until after copy

            result.Name = newCalculationName;

            return result;

        }


        public ICalculation NewCalculation(ICalculationProject project, ICalculation calculation)
        {
            // Forces mandatory and default values and enables save, calculation, insert-on-submit
            // and last-calculation tracking.
            return NewCalculation(project, calculation, true, true, true, true, true);
        }

        /// <summary>
        /// Names longer than 200 characters are cut to their first 200 before the prefix. For
        /// example, a 250-character name gives a 206-character root name.
        /// </summary>
        public static string GetRootName(string calculationName)
        {
            if (calculationName.Length > 200)
                return "Root: " + calculationName.Substring(0, 200);

            return "Root: " + calculationName;
        }

        public ICalculation NewCalculation(ICalculationProject project, ICalculation calculation, bool forceDefaultMandatoryVariables, bool submitChanges = true, bool calculate = true, bool runInsertOnSubmit = true, bool setLastCalculationId = true)
        {
            // A missing project is replaced by a newly created one, so the calculation always has
            // an owner before it is registered.
            if (project == null)
                project = NewProject(true);

            // Defaults run after the mandatory values and write Salary and VAT again under the
            // same conditions, so in a forced call the default pass sets them last.
            AssignMandatoryVariablesToCalculation(calculation, forceDefaultMandatoryVariables);
            AssignDefaultValuesToCalculation(calculation, forceDefaultMandatoryVariables);

            // A missing building-part profit mode defaults to 2; OpenCalculationFast applies the
            // same default when opening.
            if(((ICalculationSettings)calculation).ProfitsAdvancedModeBuildingPart == null)
                ((ICalculationSettings)calculation).ProfitsAdvancedModeBuildingPart = 2;

            if (((ICalculationSettings)calculation).NumberFormat == null)
                SetNumberFormat(calculation, ((ICalculationSettings)calculation).SubType);

            _dataContext.NewCalculation(project, calculation, forceDefaultMandatoryVariables, runInsertOnSubmit, setLastCalculationId);

            // AutoCalculate and property notifications are switched on before the edges are
            // refreshed and the tree is calculated, so the computed values notify listeners.
            if (calculate)
            {
                ((ICalculationSettings)calculation).AutoCalculate = true;
                ((ICalculationSettings)calculation).AllowSendPropertyChanged = true;

                calculation.Root.RefreshCalculationEdges(true, true);

                Calculator.Calculate(calculation.Root, calculation);
            }

            ((ICalculationSettings)calculation).UseIndexAdjustments = this._dataContext.IsPriceIndexInUse;

            if (submitChanges)
                Save(project, calculation);

            return calculation;

        }

        /// <summary>
        /// Mirrors NewCalculation step for step, but awaits registration and saving, and returns
        /// null in read-only mode before creating a project.
        /// </summary>
        public virtual async Task<ICalculation> NewCalculationAsync(ICalculationProject project, ICalculation calculation,
            bool forceDefaultMandatoryVariables, bool submitChanges = true, bool calculate = true, bool runInsertOnSubmit = true, bool setLastCalculationId = true, CancellationToken ct = default)
        {

            if (_isReadOnly)
                return null;

            if (project == null)
                project = NewProject(true);

            AssignMandatoryVariablesToCalculation(calculation, forceDefaultMandatoryVariables);
            AssignDefaultValuesToCalculation(calculation, forceDefaultMandatoryVariables);

            if (((ICalculationSettings)calculation).ProfitsAdvancedModeBuildingPart == null)
                ((ICalculationSettings)calculation).ProfitsAdvancedModeBuildingPart = 2;

            if (((ICalculationSettings)calculation).NumberFormat == null)
                SetNumberFormat(calculation, ((ICalculationSettings)calculation).SubType);

            await _dataContext.NewCalculationAsync(project, calculation, forceDefaultMandatoryVariables,
                runInsertOnSubmit, setLastCalculationId, ct);

            if (calculate)
            {
                ((ICalculationSettings)calculation).AutoCalculate = true;
                ((ICalculationSettings)calculation).AllowSendPropertyChanged = true;

                calculation.Root.RefreshCalculationEdges(true, true);

                Calculator.Calculate(calculation.Root, calculation);
            }

            ((ICalculationSettings)calculation).UseIndexAdjustments = this._dataContext.IsPriceIndexInUse;

            if (submitChanges)
                await SaveAsync(project, calculation, false, ct);

            return calculation;

        }

        /// <summary>
        /// Uses GetDefaultTimeTariffTable, while opening a calculation with no table uses
        /// GetTimeTariffTableDefaults.
        /// </summary>
        public void SetDefaultTimeTariffTable(ICalculation calculation)
        {
            calculation.TimeAdittionTable = _dataContext.GetDefaultTimeTariffTable();
        }

        //quick open calculation
        public bool OpenCalculationFast(ICalculation calculation, bool sendPropertyChanged = true, bool addCurrentUserToCalculationUsers = true)
        {
            // A null argument clears the active calculation. It returns false only when there was
            // none to clear, and any other path returns true.
            if (calculation == null)
            {
                if(_calculation == null)
                    return false;

                _calculation = null;
            }
            else
            {

                // Reopening the same calculation skips loading and saving; it only opens the owner
                // project when the open one differs.
                if (_calculation != null && _calculation.Equals(calculation))
                {
                    if (_project == null || !_project.Equals(_calculation.Owner))
                    {
                        OpenProjectFast(_calculation.Owner, false);
                        // Reassigned after OpenProjectFast so the same calculation is still the
                        // active one once its owner project is open.
                        _calculation = calculation;
                    }
                    return true;
                }

                // The previous calculation is saved before the switch, while _calculation still
                // points to it.
                if (_calculation != null)
                    Save();

                if (_project == null || !_project.Equals(calculation.Owner))
                {
                    OpenProjectFast(calculation.Owner, false);
                }

                _calculation = calculation;

                // Records this calculation on its owner project as the last one opened.
                if (_calculation.Owner != null)
                    _calculation.Owner.LastCalculationID = _calculation.ID;

                _dataContext.QuickLoadItemsAndEdges(_calculation, true, false, false);

                ValidateRoot(_calculation);

                // The personal template calculation also gets the template properties, and below
                // it is flagged as holding item templates.
                if (_calculation.ID == MyCalculationTemplateID)
                {
                    SetTemplateCalculationProperties(_calculation);
                }

                var menuTool = new MenuTool(this);
                menuTool.ReCreateMenu(_calculation, null);

                // Compatibility is repaired without touching profits and without forcing changes.
                FixCompatibility(_calculation, fixProfits: false, forceChange: false);

                if (_calculation.TimeAdittionTable == null)
                {
                    _calculation.TimeAdittionTable = _dataContext.GetTimeTariffTableDefaults();
                }

                // Adds the "All" menu entry when the menu root is missing or has no item of that
                // type.
                if (!(_calculation?.MenuRoot?.Items.Any(i => i.Type == ZenvoriaMenuItemTypes.All) ?? false))
                {
                    var m = new MenuTool(this);
                    m.AddAllMenuItem();
                }

                // The active item filter is attached only when the calculation has a root, and is
                // bound to this calculation's menu root.
                if (ActiveCalculationItemFilter != null && _calculation.Root != null)
                {
                    _calculation.Root.Filter = ActiveCalculationItemFilter;
                    _calculation.Root.Filter.MenuRoot = _calculation.MenuRoot;
                }

                // calculation and _calculation are the same object here, so this is the same
                // default of 2 that NewCalculation applies.
                if (calculation.ProfitsAdvancedModeBuildingPart == null)
                    calculation.ProfitsAdvancedModeBuildingPart = 2;

                if (_calculation.ID == MyCalculationTemplateID)
                    _calculation.IsCalculationItemTemplates = true;
                else if (_calculation.ID == SharedCalculationTemplateId)
                    _calculation.IsSharedCalculationItemTemplates = true;

                // Only calculations owned by the project template count as templates; a
                // calculation without a ProjectId never does.
                _calculation.IsTemplate = _calculation.ProjectId != null && _calculation.ProjectId.Value == ProjectTemplateID;
                // Keeps a stored choice and falls back to the storage setting only when it is
                // unset.
                _calculation.UseIndexAdjustments = _calculation.UseIndexAdjustments ?? _dataContext.IsPriceIndexInUse;
                if(addCurrentUserToCalculationUsers)
                    _dataContext.AddCurrentUserToActiveUserForCalculation(_calculation);

                _calculation.AutoCalculate = true;
                _calculation.AllowSendPropertyChanged = true;

                // Saves the newly active calculation so the changes made while opening it, such as
                // LastCalculationID and the filled defaults, are stored.
                Save();
            }

            // Notifications are optional so a caller can open quietly. When raised, the
            // HaveActiveCalculation assignment triggers that property's notification.
            if (sendPropertyChanged)
            {
                SendPropertyChanged("ActiveCalculation");
                SendPropertyChanged("SubContractors");
                HaveActiveCalculation = _calculation != null;
            }

            return true;
        }
    }
}
