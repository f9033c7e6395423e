/*
 * Declares the operations that create, load, save and maintain productions. A production is
 * created from calculation items, internal subcontractors, holdback percentages, a payment plan
 * and a price precision, and can later be refreshed or reset against calculation data. The
 * remaining members handle sync settings, voucher templates, invoice drafts, period removal, and
 * creating or deleting changes and Gantt projects.
 */
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Production.Common.Dtos;
using System;
using System.Collections.Generic;

namespace Qualeria.Production.Common
{
    public interface IProductionRepository
    {
        Production.Common.Dtos.Production InitializeNew(string name, Guid calculationId, IEnumerable<ICalculationItemWithNumber> items, IEnumerable<IResource> internalSubcontractors, ContractTypes contractType, double periodHoldbackPercent, double totalHoldbackPercent, PaymentPlan plan, int priceDecimalPrecision);

        /// <summary>
        /// Takes the same kind of calculation items and internal subcontractors as InitializeNew,
        /// plus a flag that states whether to save.
        /// </summary>
        void Refresh(Dtos.Production production, IEnumerable<ICalculationItemWithNumber> items, IEnumerable<IResource> internalSubcontractors, bool save);

        /// <summary>
        /// Generic over the calculation item type, so callers can pass their own item dictionary
        /// together with the root and settings.
        /// </summary>
        void Reset<T>(Dtos.Production prod, ICalculationRoot root, IDictionary<Guid, T> allItems, ICalculationSettings settings) where T : ICalculationItem;

        Dtos.Production Load(Guid id);

        SyncSettings LoadSyncSettings(Guid id);

        IEnumerable<VoucherTemplate> LoadVoucherTemplates(Guid id, SyncTemplateType type);

        void SaveVoucherTemplates(Guid id, IEnumerable<VoucherTemplate> templates);

        void SaveInvoiceDraft(Guid id, InvoiceDraft invoice);

        void RemovePeriod(Dtos.Production production, Period period);

        void Save(Dtos.Production production);

        void SaveSyncSettings(SyncSettings settings);

        /// <summary>
        /// Builds a ChangeItem for a calculation item and its incoming edge, with flags for cost
        /// increase and time delay and the selected notification values.
        /// </summary>
        ChangeItem CreateChange(Dtos.Production prod, ICalculationItemWithNumber item, ICalculationEdge inEdge, bool causesCostIncrease, bool causesTimeDelay, IEnumerable<ChangeNotificationValue> selections);

        /// <summary>
        /// Reports the outcome as a bool, as DeleteGanttProject does.
        /// </summary>
        bool DeleteChange(Dtos.Production prod, ChangeItem change);

        bool DeleteGanttProject(Dtos.Production prod, GanttProject project);
    }

}
