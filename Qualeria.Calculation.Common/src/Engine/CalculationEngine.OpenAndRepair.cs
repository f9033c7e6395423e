/*
 * Opens calculations, rescales rates when profit markups are folded in, repairs the item graph,
 * upgrades older stored data and deletes or copies calculations for the calculation engine. Most
 * work is handed to `_dataContext`, while this class keeps the active `_calculation` and
 * `_project` and raises property-change notifications so listeners refresh after a change. The
 * repair methods work on the active calculation and return how many edges they added or removed;
 * `IsConnectionOk` and `IsConnectedToRoot` supply the rules they check against. `FixCompatibility`
 * compares the stored database version with fixed thresholds and runs each upgrade step still
 * pending, then stamps the current version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Markup;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Integration.Registers;
using Qualeria.Utilities;
using Newtonsoft.Json;

namespace Qualeria.Calculation.Common.Engine
{
    public abstract partial class CalculationEngine : ICalculationEngine
    {
        public virtual async Task<bool> OpenCalculationFastAsync(
            ICalculation calculation,
            bool sendPropertyChanged = true,
            bool addCurrentUserToCalculationUsers = true,
            CancellationToken ct = default)
        {
            // ----- Delegate fast-open to DataContext -----
            bool success = await _dataContext.OpenCalculationFastAsync(
                calculation,
                options: Options.None,
                ct);

            if (!success)
                return false;

            // ----- Engine ownership -----
            _calculation = calculation;
            _project = calculation.Project;

            // An already set ProjectID is kept; it is filled from the opened calculation's project
            // only while empty, and stays empty if that project is null.
            if (ProjectID == Guid.Empty)
                ProjectID = _project?.ID ?? Guid.Empty;

            // ----- Optional user association -----
            if (addCurrentUserToCalculationUsers)
                _dataContext.AddUserToCurrentCalculation(this);

            // ----- Notify listeners -----
            if (sendPropertyChanged)
                SendActiveCalculationChanged();

            return true;
        }


        private IRoot GetDefaultRoot(ICalculation calculation)
        {
            return _dataContext.GetDefaultRoot(calculation);
        }

        /// <summary>
        /// Folds each profit percentage into the stored prices and rates, then zeroes the profits,
        /// so totals stay the same without a separate markup. As an example, a profit of 10 turns a
        /// rate of 200 into 200 × (10 / 100 + 1) = 220.
        /// </summary>
        public void RemoveMarkupsAndSetNewRate(ICalculation calculation)
        {
            var calculator = new Calculator
            {
                CalculationSettings = calculation,
            };

            var useAdvanced = calculation.ProfitsAdvancedModeIsEnabled;

            // Per-part markups exist only in advanced mode; otherwise markup stays null and the
            // calculator's profit is taken without a markup item.
            CalculationMarkup markup =
                useAdvanced
                    ? CalculationMarkup.Load(calculation.ProfitsAdvancedModeData)
                    : null;

            // Several resources can map to the same markup item, and this list makes sure each
            // item's price is raised once rather than compounded.
            var modifiedMarkupItems = new List<MarkupItem>();

            foreach (var item in _dataContext.GetResources(calculation))
            {
                var initialRate = item.Rate;

                // Salary resources in advanced mode are checked against every parent edge, because
                // each parent can fall under a different markup part.
                if (item.IsSalary() && useAdvanced)
                {
                    var rateApplied = false;

                    foreach (var edge in item.InEdges)
                    {
                        var source = edge.Source;

                        // With no markup loaded, every edge is skipped and the salary rate stays
                        // as it is.
                        if (markup == null)
                            continue;

                        // A missing building part becomes -1 before the cast to the menu item
                        // type.
                        var buildingpart = 
                            calculation.ProfitsAdvancedModeBuildingPart ?? -1;

                        var postNumberPart = 
                            NumberTool.GetPostNumberPartValueFromCalcItem(
                                source,
                                (ZenvoriaMenuItemTypes)buildingpart);

                        var markupItem = markup.GetMarkupItem(postNumberPart);

                        // Skipping a markup item that was already raised stops a second resource
                        // from multiplying its price again.
                        if (markupItem != null &&
                            modifiedMarkupItems.Contains(markupItem))
                            continue;

                        var profit = calculator.GetProfit(item, markupItem);

                        if (profit == 0)
                            continue;

                        // When a markup item matches, its price absorbs the profit and the
                        // resource rate is not touched.
                        if (markupItem != null)
                        {
                            var newPrice =
                                (double)markupItem.Price * (profit / 100 + 1);

                            markupItem.Price = (decimal)newPrice;
                            modifiedMarkupItems.Add(markupItem);
                        }
                        else if (!rateApplied)
                        {
                            // The new rate is always computed from initialRate, the value read
                            // before this loop.
                            var newRate = initialRate * (profit / 100 + 1);
                            item.Rate = newRate;
                            rateApplied = true;
                        }
                    }
                }
                else
                {
                    // Other resources use only their first parent edge to find the markup part.
                    var edge = item.InEdges.FirstOrDefault();

                    // Resources without a parent edge are skipped, as are all of them in advanced
                    // mode when no markup is loaded.
                    if (edge == null ||
                        (useAdvanced && markup == null))
                        continue;

                    var source = edge.Source;

                    var buildingpart = 
                       calculation.ProfitsAdvancedModeBuildingPart ?? -1;


                    var postNumberPart = 
                        NumberTool.GetPostNumberPartValueFromCalcItem(
                            source,
                            (ZenvoriaMenuItemTypes)buildingpart);

                    // Outside advanced mode markup is null, so the lookup is avoided and null is
                    // passed to the calculator.
                    var markupItem = useAdvanced
                        ? markup.GetMarkupItem(postNumberPart)
                        : null;

                    var profit = calculator.GetProfit(item, markupItem);

                    if (profit == 0)
                        continue;

                    var newRate = initialRate * (profit / 100 + 1);
                    item.Rate = newRate;
                }
            }

            // Post rates are held on their incoming edge, so the first in-edge is rescaled with
            // the profit the calculator gives for that edge.
            foreach (var item in _dataContext.GetPosts(calculation))
            {
                var edge = item.InEdges.FirstOrDefault();

                if (edge == null)
                    continue;

                var profit = calculator.ProfitPercentage(edge);

                if (profit == 0)
                    continue;

                var rate = edge.Rate;
                var newRate = rate * (profit / 100 + 1);

                edge.Rate = newRate;

                // Salary posts in advanced mode also get the new rate through SetRate, besides the
                // plain Rate assignment.
                if (item.IsSalary() && useAdvanced)
                    edge.SetRate(newRate);

                // RefreshRate runs last so it sees the rescaled value.
                edge.RefreshRate();
            }

            // After prices are raised every markup percentage is set to 0 and the markup is
            // written back, so the profit is not applied a second time.
            if (useAdvanced && markup != null)
            {
                var resetter = markup.ChapterMarkups
                    .SelectMany(markup => markup.Value.Markups);

                foreach (var resource in resetter)
                    resource.Value.Markup = 0;

                calculation.ProfitsAdvancedModeData = markup.Save();
            }

            // All seven profit fields are cleared only after every rate and price has been
            // rescaled, since the calculator was given this calculation as its settings.
            calculation.ProfitSubContractor = 0;
            calculation.ProfitFastener = 0;
            calculation.ProfitMachine = 0;
            calculation.ProfitMaterial = 0;
            calculation.ProfitMiscellaneous = 0;
            calculation.ProfitSalary = 0;
            calculation.ProfitSupportingMaterial = 0;
        }

        /// <summary>
        /// Validates the Root of the calculation
        /// - if no Root exists, a new Root is added
        /// - if one Root exists, nothing happens
        /// - if more than one Root exists, the Root with most outedges is kept, all outedges of the extra roots are moved to the master Root, all other Roots are deleted.
        /// </summary>
        /// <param name="calculation"></param>
        private void ValidateRoot(ICalculation calculation)
        {
            var roots = _dataContext.GetRoots(calculation);

            var rootCount = roots.Count;

            if (rootCount == 1)
            {
                // A single root is adopted as is, with no further changes.
                calculation.Root = (IRoot)roots.First();
                return;
            }

            if (rootCount == 0)
            {
                _dataContext.CreateRoot(calculation);
                return;
            }

            if (roots.Count > 1)
            {
                // The first root seen becomes master; a later one replaces it only if it has
                // strictly more out-edges, so for counts 3, 5, 5 the second root wins.
                IRoot master = null;

                foreach (var root in roots)
                {
                    var calculationRoot = (IRoot)root;

                    if (master == null)
                    {
                        master = calculationRoot;
                    }
                    else if (root.OutEdges.Count() > master.OutEdges.Count())
                    {
                        master = calculationRoot;
                    }
                }
                // The master is removed from the list so that the loop below moves edges only from
                // the other roots.
                roots.Remove(master);

                foreach (var root in roots)
                {
                    foreach (var edge in root.OutEdges)
                    {
                        // Each child is linked to the master with the same quantity, the old
                        // edge's fields are copied across, and then the old edge is deleted.
                        var newEdge = master.Add(edge.Target, edge.Quantity, updateRenameTexts: true);
                        edge.CopyFields(newEdge, false);
                        Delete(edge, updateRenameTexts: true);
                    }
                    root.ResetInAndOutEdges();
                }

                // The moved edges are submitted first; the root assignment is then submitted on
                // its own.
                _dataContext.SubmitChanges();

                calculation.Root = master;
                _dataContext.SubmitChanges();
            }
        }

        public ICalculation GetCalculation(Guid id)
        {
            return _dataContext.GetCalculation(id);
        }

        public void SendActiveCalculationChanged()
        {
            SendPropertyChanged("ActiveCalculation");
            SendPropertyChanged("SubContractors");
        }

        /// <summary>
        /// Fixes Level 1 RootGroups (not connected to root)
        /// Returns number of items fixed.
        /// </summary>
        /// <returns></returns>
        public int FixLevel1NotConnectedToRoot()
        {
            if (_calculation == null)
                return 0;

            var nrOfFixed = 0;
            try
            {
                // Elements are checked only for the default calculation sub type, while posts are
                // checked for every type.
                if (_calculation.Type == default(CalculationSubType))
                {
                    // A copy of the elements is walked because Root.Add adds edges while the loop
                    // runs.
                    var list = _calculation.Elements.ToList();
                    foreach (var element in list)
                    {
                        if (element.InEdges == null || element.InEdges.Any() == false)
                        {
                            _calculation.Root.Add(element, 0, true);
                            nrOfFixed++;
                        }
                    }
                }

                var posts = _calculation.Posts.ToList();
                foreach (var element in posts)
                {
                    if (element.InEdges == null || element.InEdges.Any() == false)
                    {
                        _calculation.Root.Add(element, 0, true);
                        nrOfFixed++;
                    }
                }
            }
            catch (Exception e)
            {
                FileUtils.LogError(e);
            }

            return nrOfFixed;
        }

        /// <summary>
        /// Resources are leaf items, since IsConnectionOk allows no child under a resource, so
        /// every out-edge of a resource is deleted and counted.
        /// </summary>
        public int FixResourcesWithChidren()
        {
            if (_calculation == null)
                return 0;

            var nrOfFixed = 0;
            try
            {
                var list = _calculation.Items
                    .OfType<IResource>()
                    .Where(a => a.OutEdges.Any())
                    .ToList();

                foreach (var element in list)
                {
                    var subItems = element.OutEdges.ToList();
                    foreach (var calculationEdge in subItems)
                    {
                        Delete(calculationEdge);
                        nrOfFixed++;
                    }
                }
            }
            catch (Exception e)
            {
                FileUtils.LogError(e);
            }

            return nrOfFixed;
        }

        /// <summary>
        /// Deletes each resource in-edge whose chain of parents does not reach a root within the
        /// hop limit of IsConnectedToRoot.
        /// </summary>
        public int FixBrokenResources()
        {
            if (_calculation == null)
                return 0;

            var nrOfFixed = 0;
            try
            {
                var resourceList = _calculation.Resources.ToList();
                // Both loops run from the last index down, so deletions do not shift the positions
                // still to be visited.
                for (var i = resourceList.Count - 1; i >= 0; i--)
                {
                    var resource = resourceList.ElementAt(i);
                    if (resource.InEdges.Any())
                    {
                        for (var j = resource.InEdges.Count() - 1; j >= 0; j--)
                        {
                            var inEdge = resource.InEdges.ElementAt(j);
                            // The counter starts at zero for each edge, so every edge gets the
                            // full hop limit.
                            var counter = 0;
                            var isConnected = IsConnectedToRoot(inEdge, ref counter);
                            if (!isConnected)
                            {
                                Delete(inEdge, true);
                                nrOfFixed++;
                            }
                        }
                    }
                    else
                    {
                        FileUtils.LogError(
                            $"FixBrokenResources: Orphan resource '{resource.Name}' (ID: {resource.ID}) has no edges and cannot be removed.");
                    }
                }

                // Save runs once after all deletions; if an exception is thrown first, Save is
                // skipped and the error is only logged.
                Save();
            }
            catch (Exception e)
            {
                FileUtils.LogError(e);
            }

            return nrOfFixed;
        }

        /// <summary>
        /// Deletes every parent-child edge whose pair of item kinds is not allowed by
        /// IsConnectionOk, and returns how many were removed.
        /// </summary>
        public int FixIncorrectChildren()
        {
            if (_calculation == null)
                return 0;

            var nrOfFixed = 0;
            try
            {
                var list = _calculation.Items.Where(a => a.OutEdges.Any()).ToList();
                foreach (var item in list)
                {
                    var connections = item.OutEdges.ToList();
                    foreach (var calculationEdge in connections)
                    {
                        if (IsConnectionOk(item, calculationEdge.Target) == false)
                        {
                            Delete(calculationEdge);
                            nrOfFixed++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FileUtils.LogError(e);
            }

            return nrOfFixed;
        }

        /// <summary>
        /// Lists the allowed parent-child pairs: the root may hold elements, posts, descriptions,
        /// groups and subcontractor resources; elements hold posts; posts hold resources; groups
        /// hold elements or posts. Any other pair returns false.
        /// </summary>
        public static bool IsConnectionOk(ICalculationItem item, ICalculationItem child)
        {
            // Because && binds tighter than ||, the resource cast is reached only after
            // IsResource() has returned true.
            if (item.IsRoot() && (child.IsElement() || child.IsPost() || child.IsCalculationItemDescription ||
                                  child.IsCalculationGroup || child.IsResource() && ((IResource)child).IsSubContractor()))
                return true;

            if (item.IsElement() && child.IsPost() ||
                item.IsPost() && child.IsResource() ||
                item.IsCalculationGroup && (child.IsElement() || child.IsPost()))
                return true;

            return false;
        }


        /// <summary>
        /// Climbs from an edge to its source and then through each source's first in-edge, and
        /// returns true once a source is a root. The counter counts non-root sources; past 5 the
        /// walk stops with false, which also ends a cycle. For an edge from a post to a resource,
        /// with root → element → post above it, the counter reaches 2 and the result is true.
        /// </summary>
        public bool IsConnectedToRoot(ICalculationEdge edge, ref int counter)
        {
            // A missing edge or source means the chain broke before reaching a root.
            if (edge == null || edge.Source == null)
                return false;
            
            if (edge.Source is IRoot)
                return true;

            counter++;
            if (counter > 5)
                return false;

            // Only the first parent is followed, so an item with several parents is judged by that
            // one alone.
            var sourceInEdge = edge.Source.InEdges.FirstOrDefault();
            return IsConnectedToRoot(sourceInEdge, ref counter);
        }

        private void FixCompatibility(
            ICalculation calculation,
            bool forceVersion32 = false,
            bool forceVersion39 = false,
            bool forceVersion40 = false,
            bool forceVersion41 = false,
            bool forceVersion42 = false)
        {
            // Read-only engines never change stored data, so no upgrade step runs and the stored
            // version stays as it is.
            if (_isReadOnly)
                return;

            var started = DateTime.Now;
            var compat = new CompatibilityFixer(this, calculation);
            int version;
            
            // If the stored version does not parse, version stays 0 and every upgrade step below
            // runs.
            int.TryParse(calculation.DatabaseVersion, out version);

            // The steps run in ascending order and each one runs when the stored version is below
            // its threshold; the first five can also be forced. For a stored version of 41, the
            // 42, IFC cleanup, 54, 57 and 127 steps run.
            if (version < 32 || forceVersion32)
            {
                compat.RunVersion32Fixes(calculation);
            }

            if (version < 39 || forceVersion39)
            {
                compat.RunVersion39Fixes(calculation);
            }

            if (version < 40 || forceVersion40)
            {
                compat.RunVersion40Fixes(calculation);
            }

            if (version < 41 || forceVersion41)
            {
                compat.RunVersion41Fixes(calculation);
            }

            if (version < 42 || forceVersion42)
            {
                compat.RunVersion42Fixes(calculation);
            }

            if (version < 51)
            {
                DeleteConvertedIfcFiles(calculation);
            }

            // This threshold uses <=, so a calculation already stored at version 54 still gets the
            // 54 fixes.
            if (version <= 54)
            {
                compat.RunVersion54Fixes(calculation);
            }

            if (version < 57)
            {
                compat.RunVersion57Fixes(calculation);
            }

            if (version < 127)
            {
                compat.RunVersion127Fixes(calculation);
            }

            // After upgrading, the calculation takes the application's database version, so these
            // steps are not run again on its next open; if no version is returned, the old value
            // is kept.
            var versionDatabase = _dataContext.GetApplicationVersion();
            if (versionDatabase != null)
            {
                calculation.DatabaseVersion = versionDatabase.DatabaseVersion.ToString();
            }

            var diff = DateTime.Now - started;
            var seconds = diff.TotalSeconds;
        }


        public void DeleteActiveCalculation()
        {
            DeleteCalculation(ActiveCalculation);
        }

        public void DeleteCalculation(Guid ID)
        {
            var calc = _dataContext.GetCalculation(ID);

            if (calc != null)
                DeleteCalculation(calc);
        }

        /// <summary>
        /// Removes the calculation
        /// </summary>
        public void DeleteCalculation(ICalculation calculation)
        {
            if (calculation == null) return;

            // Batch mode and suppressed notifications and auto calculation stop the calculation
            // from recalculating or notifying while it is torn down.
            calculation.IsPerformingBatchOperation = true;
            calculation.AllowSendPropertyChanged = false;
            calculation.AutoCalculate = false;

            DeleteConvertedIfcFiles(calculation);

            // These flags are read before the delete, because the calculation's data is gone
            // afterwards.
            var isTemplate = calculation.IsTemplate;
            var isSharedTemplate = calculation.ID == SharedCalculationTemplateId;
            var isActive = _calculation != null && _calculation.ID == calculation.ID;
            var isActiveProject = calculation?.Owner?.ID == _calculation?.Owner?.ID;
            // Pending changes are saved before the delete call.
            Save();
            _dataContext.DeleteCalculation(calculation);
            // Deleting the active calculation clears it and refreshes every view that depends on
            // it; otherwise only the list of its project's calculations is refreshed.
            if (isActive)
            {
                _calculation = null;
                SendPropertyChanged("ActiveCalculation");
                SendPropertyChanged("ActiveProjectCalculations");
                SendPropertyChanged("SubContractors");
            }
            else if (isActiveProject)
            {
                SendPropertyChanged("ActiveProjectCalculations");
            }

            if (isTemplate) SendPropertyChanged("CalculationTemplates");

            // Deleting the shared template also clears its cached object and id, so no removed
            // calculation is handed out as the template.
            if (isSharedTemplate)
            {
                _sharedCalculationTemplate = null;
                SharedCalculationTemplateId = Guid.Empty;
                SendPropertyChanged("HaveSharedCalculationTemplate");
            }
        }

        public bool DeleteConvertedIfcFiles(ICalculation calculation)
        {
            return _dataContext.DeleteConvertedIfcFiles(calculation);
        }

        public virtual async Task DeleteCalculationAsync(
            ICalculation calculation,
            CancellationToken ct = default)
        {
            if (calculation == null)
                return;

            // Unlike the synchronous overload, this version does nothing when the calculation
            // cannot be updated.
            if (!CanUpdate(calculation.ID))
                return;

            calculation.IsPerformingBatchOperation = true;
            calculation.AllowSendPropertyChanged = false;
            calculation.AutoCalculate = false;

            DeleteConvertedIfcFiles(calculation);

            var isTemplate = calculation.IsTemplate;
            var isSharedTemplate = calculation.ID == SharedCalculationTemplateId;
            var isActive = _calculation != null && _calculation.ID == calculation.ID;

            var isActiveProject =
                calculation?.Owner?.ID == _calculation?.Owner?.ID;

            // Saving finishes before the delete starts, matching the order in the synchronous
            // overload.
            await SaveAsync(ct);

            await _dataContext.DeleteCalculationAsync(
                calculation,
                ct);

            if (isActive)
            {
                _calculation = null;

                SendPropertyChanged("ActiveCalculation");
                SendPropertyChanged("ActiveProjectCalculations");
                SendPropertyChanged("SubContractors");
            }
            else if (isActiveProject)
            {
                SendPropertyChanged("ActiveProjectCalculations");
            }

            if (isTemplate)
                SendPropertyChanged("CalculationTemplates");

            if (isSharedTemplate)
            {
                _sharedCalculationTemplate = null;
                SharedCalculationTemplateId = Guid.Empty;
                SendPropertyChanged("HaveSharedCalculationTemplate");
            }
        }


        public virtual async Task DeleteActiveCalculationAsync(
            CancellationToken ct = default)
        {
            if (_calculation == null)
                return;

            // The active calculation is deleted only if it may be updated; otherwise the call
            // returns with no change.
            if (!CanUpdateActiveCalculation())
                return;

            await DeleteCalculationAsync(_calculation, ct);
        }





        public IEnumerable<ICalculationEdge> InsertCalculation(
            ICalculation source,
            FastCalculation target,
            bool calculateAndCreateMenu = true)
        {
 
            var retval = _dataContext.InsertCalculation(
                this,
                source,
                target,
                calculateAndCreateMenu);

            // The menu is rebuilt only when the insert also calculated, so callers that skip it
            // can rebuild once after several inserts.
            if (calculateAndCreateMenu)
            {
                var menuTool = new MenuTool(this);
                menuTool.ReCreateMenu(null);
            }

            return retval;
        }

        public void CalculateAndCreateMenu(ICalculation calculation)
        {
            // Edges and rates are refreshed and auto calculation is turned on before calculating,
            // then the result is saved before the menu is built from it.
            calculation.Root.RefreshCalculationEdges(refreshRate: true);
            calculation.AutoCalculate = true;
            Calculator.Calculate((ICalculationRoot)calculation.Root, calculation, false);
            Save(calculation.Project, calculation, false);

            var menuTool = new MenuTool(this);
            menuTool.ReCreateMenu(null);
        }


        public ICalculation CopyActiveCalculation()
        {
            return CopyActiveCalculation(_project);
        }

        public ICalculation CopyActiveCalculationToProject(Guid projectID)
        {
            var project = GetProjectByID(projectID);
            return CopyActiveCalculation(project);
        }

        public ICalculation CopyActiveCalculation(ICalculationProject project)
        {
            // The synchronous copy does not check the read-only flag that the async overload
            // checks.
            return _dataContext.BulkCopyCalculation(this, ActiveCalculation, project);
        }

        public virtual Task<ICalculation> CopyActiveCalculationAsync(CancellationToken ct = default)
        {
            return CopyActiveCalculationAsync(_project, ct);
        }

        public virtual Task<ICalculation> CopyActiveCalculationAsync(
            ICalculationProject targetProject,
            CancellationToken ct = default)
        {
            // A read-only engine returns null instead of copying.
            if (_isReadOnly)
                return Task.FromResult<ICalculation>(null);

            // The copy runs at once on the calling thread, and its result is wrapped in a finished
            // task.
            return Task.FromResult(
                _dataContext.BulkCopyCalculation(
                    this,
                    ActiveCalculation,
                    targetProject));
        }


        public void SetNumberFormat(ICalculation calculation, CalculationSubType calculationSubType)
        {
            // Simple and advanced post-number sub types choose one format for process-based
            // calculations and another otherwise; NS3459 quotations keep their current format, and
            // every other sub type gets format 4.
            switch (calculationSubType)
            {
                case CalculationSubType.PostCalcWithSimpleNumbers:
                    calculation.NumberFormat = calculation.IsProcessBased 
                        ? GetNumberFormat(5) 
                        : GetNumberFormat(1);
                    break;

                case CalculationSubType.PostCalcWithAdvancedNumbers:
                    calculation.NumberFormat = calculation.IsProcessBased 
                        ? GetNumberFormat(6) 
                        : GetNumberFormat(2);
                    break;

                case CalculationSubType.NS3459Quotation:
                    break;

                default:
                    calculation.NumberFormat = GetNumberFormat(4);
                    break;
            }
        }


        /// <summary>
        /// Reads the distinct floor entries from the given calculation's menu, while the two
        /// methods below read the active calculation's menu instead.
        /// </summary>
        public IEnumerable<MenuItem> GetFloorsInUse(ICalculation calculation)
        {
            return calculation.MenuRoot.GetItemsDistinct(ZenvoriaMenuItemTypes.Floor, false);
        }

        public IEnumerable<MenuItem> GetBuildingPartsInUse()
        {
            return ActiveCalculation.MenuRoot.GetItemsDistinct(ZenvoriaMenuItemTypes.BuildingPart, false);
        }

        public IEnumerable<MenuItem> GetChaptersInUse()
        {
            return ActiveCalculation.MenuRoot.GetItemsDistinct(ZenvoriaMenuItemTypes.Chapter, false);
        }
    }
}
