/*
 * Gathers everything tracked for one production built from a calculation: items keyed by Guid,
 * periods, changes, invoices, temporary costs, hour registrations, subcontractors and Gantt data.
 * Totals are recomputed on each read. Cost and sales figures come from leaf, non-optional items,
 * actual cost comes from invoices, and revenue, holdback and invoiced amounts come from periods.
 * The constructor creates every collection and sub-object, so these sums work on a fresh instance,
 * and it starts the payment plan in ByProgress mode.
 */
using Qualeria.Calculation.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Production.Common.Dtos
{
    public class Production
    {
        public Guid Id { get; set; }

        public Guid CalculationId { get; set; }

        public string Name { get; set; }

        public ContractTypes ContractType { get; set; }

        public double PeriodHoldbackPercent { get; set; }

        public double TotalHoldbackPercent { get; set; }

        public List<Period> Periods { get; set; }

        public Dictionary<Guid, ProductionItem> Items { get; set; }

        public List<ChangeItem> Changes { get; set; }

        public List<Invoice> Invoices { get; set; }

        public List<TemporaryCost> TemporaryCosts { get; set; }

        public List<HourRegistration> HourRegistrations { get; set; }

        public List<Subcontractor> Subcontractors { get; set; }

        public List<GanttGroup> GanttGroups { get; set; }

        public List<GanttItem> GanttItems { get; set; }

        public List<GanttProject> GanttProjects { get; set; }

        public List<CalendarEvent> CalendarEvents { get; set; }  
        
        /// <summary>
        /// Only leaf, non-optional items carry cost, so parent rows and optional items are left out
        /// of TotalFullCost and TotalSalesPrice.
        /// </summary>
        public IEnumerable<ProductionItem> CostBearingItems => Items.Values.Where(i => i.IsLeaf && !i.IsOptional);

        #region Summation properties

        public decimal TotalFullCost => CostBearingItems.Sum(i => i.FullCost);

        public decimal TotalSalesPrice => CostBearingItems.Sum(i => i.SalesPrice);
        
        /// <summary>
        /// Each invoice contributes the sum of its lines.
        /// </summary>
        public decimal TotalActualCost => Invoices.Sum(i => i.TotalAmount);

        public decimal TotalPlannedCost => Periods.Sum(i => i.TotalPlannedCost);

        public decimal TotalRevenue => Periods.Sum(i => i.TotalRevenue);

        /// <summary>
        /// Period revenue minus invoice totals; for example, revenue 5000 with invoices of 3200
        /// gives 1800.
        /// </summary>
        public decimal TotalProfit => TotalRevenue - TotalActualCost;

        public decimal TotalHoldbackAmounts => Periods.Sum(i => i.TotalHoldbackAmount);

        public decimal TotalActualInvoicedAmount => Periods.Sum(i => i.TotalInvoicedAmount);

        public float TotalHours => HourRegistrations.Sum(i => i.Hours);

        #endregion

        #region Finalisation

        public FinalInvoice FinalInvoice { get; set; }

        /// <summary>
        /// Progress stays editable until the final invoice is marked as invoiced. A null
        /// FinalInvoice also counts as not invoiced.
        /// </summary>
        public bool CanUpdateProgress => !(FinalInvoice?.IsInvoiced ?? false);

        #endregion



        public PaymentPlan PaymentPlan { get; set; }

        public CloudSettings CloudSettings { get; set; }

        public Production()
        {
            Id = Guid.NewGuid();
            Periods = new List<Period>();
            Items = new Dictionary<Guid, ProductionItem>();
            Invoices = new List<Invoice>();
            TemporaryCosts = new List<TemporaryCost>();
            Changes = new List<ChangeItem>();
            HourRegistrations = new List<HourRegistration>();
            Subcontractors = new List<Subcontractor>();
            FinalInvoice = new FinalInvoice();
            CloudSettings = new CloudSettings();
            // In ByProgress mode, PaymentPlan.IsValid is true even with no payments.
            PaymentPlan = new PaymentPlan
            {
                Mode = PaymentMode.ByProgress
            }; 
            GanttItems = new List<GanttItem>();
            GanttGroups = new List<GanttGroup>();
            GanttProjects = new List<GanttProject>();
            CalendarEvents = new List<CalendarEvent>();
        }
    }
}
