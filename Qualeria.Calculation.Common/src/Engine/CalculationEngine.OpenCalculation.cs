/*
 * Makes a calculation the engine's active one, or clears it when given null. A null argument
 * clears the active calculation. The same calculation again only reopens its owner project if
 * needed. A different calculation first saves the previous one, then opens the new one's owner
 * project. It then loads the new calculation's items and edges, validates its root and rebuilds
 * its menu, and fills missing defaults and settings flags. Finally it saves and raises change
 * notifications. The state shared along this path is _calculation, _project and _dataContext.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using Qualeria.PriceBank;
using Qualeria.Ecommerce;
using Qualeria.Calculation.Common.Filters;
using System.Threading;
using Newtonsoft.Json;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Ecommerce.Utils;
using System.Transactions;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Integration.Registers.Models.GLN;
using Qualeria.Calculation.Common.Engine;
using Qualeria.Calculation.Common.Ed;
using static Qualeria.Calculation.Common.Engine.CalculationEngine;
using Qualeria.Calculation.Common.Project;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Ed.Filters;

namespace Qualeria.Calculation.Common.Engine {
    public abstract partial class CalculationEngine : ICalculationEngine, INotifyPropertyChanging, INotifyPropertyChanged {

        #region private async Task<bool> OpenCalculation_Internal(ICalculation calculation, bool addCurrentUserToCalculationUsers, bool sendPropertyChanged, CancellationToken ct) {
        private async Task<bool> OpenCalculation_Internal(ICalculation calculation, bool addCurrentUserToCalculationUsers, bool sendPropertyChanged, CancellationToken ct) {
            if (calculation == null) { // If given calculation is null, clear the active calculation
                // Nothing to clear, so false tells the caller that no change happened.
                if (_calculation == null)
                    return false;

                _calculation = null;

                if (sendPropertyChanged) {
                    SendPropertyChanged("ActiveCalculation");
                    SendPropertyChanged("SubContractors");
                    // Always false on this branch, because _calculation was just set to null.
                    HaveActiveCalculation = _calculation != null;
                }

                return true;
            }
            else if (_calculation != null && _calculation.Equals(calculation)) {
                // If this calculation is already opened, just return
                if (_project == null || !_project.Equals(_calculation.Owner)) {
                    OpenProjectFast(_calculation.Owner);
                    // Repoints _calculation at the passed instance, which compared equal but need
                    // not be the same object.
                    _calculation = calculation;
                }
                return true;
            } else {
                // Otherwise save the previous calculation
                if (_calculation != null) {
                    // The previous calculation is saved before _calculation is overwritten;
                    // without this, its pending changes would be replaced.
                    await SaveAsync(ct);
                }
            }

            if (_project == null || !_project.Equals(calculation.Owner))
                OpenProjectFast(calculation.Owner);

            _calculation = calculation;
            if (_calculation.Owner != null) {
                // Records this calculation on its owner, so the owner remembers the last
                // calculation opened.
                _calculation.Owner.LastCalculationID = _calculation.ID;
            }


            await _dataContext.QuickLoadItemsAndEdgesAsync(_calculation, true, false, false, ct);
            ValidateRoot(_calculation);


            if (_calculation.ID == MyCalculationTemplateID) {
                SetTemplateCalculationProperties(_calculation);
            }

            ICalculationItem x = null;
            MenuTool menuTool = new(this);
            // Rebuilds the menu from the freshly loaded items, with a null starting item.
            menuTool.ReCreateMenu(_calculation, x);

            FixCompatibility(_calculation, false, false, false, false, false);

            if (_calculation.TimeAdittionTable == null) {
                _calculation.TimeAdittionTable = _dataContext.GetTimeTariffTableDefaults();
            }

            // The `?.` chain together with `!= true` also treats a missing MenuRoot as having no
            // All item. In that case an All item is added.
            if (_calculation?.MenuRoot?.Items.Any(i => i.Type == ZenvoriaMenuItemTypes.All) != true) {
                new MenuTool(this).AddAllMenuItem();
            }

            if (ActiveCalculationItemFilter != null && _calculation.Root != null) {
                _calculation.Root.Filter = ActiveCalculationItemFilter;
                // The shared active filter is attached to the new root and pointed at this
                // calculation's menu.
                _calculation.Root.Filter.MenuRoot = ((ICalculationSettings)_calculation).MenuRoot;
            }

            // Defaults a missing building-part level to 2, while any stored value is kept.
            if (!((ICalculationSettings)calculation).ProfitsAdvancedModeBuildingPart.HasValue) {
                ((ICalculationSettings)calculation).ProfitsAdvancedModeBuildingPart = 2;
            }

            // These template flags are only ever set to true here and are never cleared.
            if (_calculation.ID == MyCalculationTemplateID) {
                ((ICalculationSettings)_calculation).IsCalculationItemTemplates = true;
            } else if (_calculation.ID == SharedCalculationTemplateId) {
                ((ICalculationSettings)_calculation).IsSharedCalculationItemTemplates = true;
            }

            ((ICalculationSettings)_calculation).IsTemplate = _calculation.ProjectId == ProjectTemplateID;
            ((ICalculationSettings)_calculation).UseIndexAdjustments = ((ICalculationSettings)_calculation).UseIndexAdjustments ?? _dataContext.IsPriceIndexInUse;

            if (addCurrentUserToCalculationUsers) {
                _dataContext.AddCurrentUserToActiveUserForCalculation(_calculation);
            }


            ((ICalculationSettings)_calculation).AutoCalculate = true;
            ((ICalculationSettings)_calculation).AllowSendPropertyChanged = true;

            // Saves again after the loaded data, defaults and flags above have been applied.
            await SaveAsync(ct);

            if (sendPropertyChanged) {
                SendPropertyChanged("ActiveCalculation");
                SendPropertyChanged("SubContractors");
                // Here the value becomes true, because _calculation was assigned above.
                HaveActiveCalculation = _calculation != null;
            }

            return true;
        }
        #endregion

    }
}
