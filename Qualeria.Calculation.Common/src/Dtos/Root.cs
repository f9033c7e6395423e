/*
 * Represents the root item (type 'C') of a calculation graph, whose out-edges lead to child items
 * and resources. Totals are computed on each property read by helper methods; FullCost, SalesPrice
 * and TimeConsumption also keep their last result in private fields, which SumTotal and
 * SumCostAddition reuse when nonzero. UpdateSums and UpdateSubTotalSum raise change notifications
 * so that listeners re-read the computed values.
 */
#region

using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Utilities.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Qualeria.Calculation.Common.Extensions;
using Newtonsoft.Json;

#endregion

namespace Qualeria.Calculation.Common.Dtos
{
    public class Root : Item, ICalculationRoot, IIdentifiable, IOrigin
    {
        /// <summary>
        /// Last values read through the matching getters; zero means not yet read or truly zero, so
        /// the sum properties recompute in that case.
        /// </summary>
        private double _fullCost;
        private double _salesPrice;
        private double _timeConsumption;

        /// <summary>
        /// Depth-first search for resources reachable from the root. Internal subcontractors are
        /// not collected, but their own out-edges are still searched. Distinct drops a resource
        /// reached along two paths.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<Resource> Resources =>
            GetResources(this, e => e.Target.ItemType == 'R' && ((Resource)e.Target).Kind != ResourceKind.InternalSubContractor).Distinct().ToList();

        /// <summary>
        /// Only the root's direct out-edges that do not point to resources, copied to an array.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ICalculationEdge> OrderedEdges =>
            ((IHaveOutEdges)this).OutEdges.Where(e => e.Target.ItemType != 'R').ToArray();

        public Root() : base('C')
        {
        }

        [JsonIgnore] public double QuantitySubTotal => this.GetQuantitySubTotal();

        [JsonIgnore] public double SalesPriceSubTotal => this.GetSalesPriceSubTotal();

        [JsonIgnore] public double FullCostSubTotal => this.GetFullCostSubTotal();

        [JsonIgnore] public double UnitFullCostSubTotal => this.GetUnitFullCostSubTotal();

        [JsonIgnore] public double TimeConsumptionSubTotal => this.GetTimeConsumptionSubTotal();

        [JsonIgnore] public double UnitTimeConsumptionSubTotal => this.GetUnitTimeConsumptionSubTotal();

        [JsonIgnore] public double SalesPriceSubContractors => this.GetSalesPriceSubContractors();

        [JsonIgnore] public double FullCostSubContractors => this.GetFullCostSubContractors();

        [JsonIgnore] public double FullCost
        {
            get { _fullCost = this.GetFullCost(); return _fullCost; }
        }

        [JsonIgnore] public double SalesPrice
        {
            get
            {
                _salesPrice = this.GetSalesPrice();

                // _fullCost is set only by the FullCost getter, so this one-time rerun of the
                // calculator happens only if FullCost was read earlier and was positive.
                if (_salesPrice == 0 && _fullCost > 0)
                {
                    Calculator.Calculate((ICalculationItem)this, (ICalculationRoot)this, CalculationSettings, false);
                    _salesPrice = this.GetSalesPrice();
                }
                return _salesPrice;
            }
        }

        [JsonIgnore] public double TimeConsumption
        {
            get { _timeConsumption = this.GetTimeConsumption(); return _timeConsumption;}
        }

        [JsonIgnore] public double SumTotal
        {
            get
            {
                // Uses the cached price if there is one; a zero cache triggers the SalesPrice
                // getter, and with it a possible recalculation.
                var salesPrice = _salesPrice == 0 ? SalesPrice : _salesPrice;
                return this.GetSumTotal(Resources, salesPrice);
            }
        }

        [JsonIgnore] public double SumCostAddition {
            get
            {
                var salesPrice = _salesPrice == 0 ? SalesPrice : _salesPrice;
                var fullCost = _fullCost == 0 ? FullCost : _fullCost;
                return this.GetSumCostAddition(salesPrice, fullCost);
            }
        }

        [JsonIgnore] public double? SumEstimatePerM2 => this.GetSumEstimatePerM2();

        /// <summary>
        /// Notifies only the three monetary and time subtotals, not quantity or subcontractor sums.
        /// </summary>
        public void UpdateSubTotalSum()
        {
            RaisePropertyChanged(() => SalesPriceSubTotal);
            RaisePropertyChanged(() => FullCostSubTotal);
            RaisePropertyChanged(() => TimeConsumptionSubTotal);
        }

        public void UpdateSums()
        {
            RaisePropertyChanged(() => QuantitySubTotal);
            RaisePropertyChanged(() => SalesPriceSubTotal);
            RaisePropertyChanged(() => FullCostSubTotal);
            RaisePropertyChanged(() => TimeConsumptionSubTotal);
            RaisePropertyChanged(() => SalesPriceSubContractors);
            RaisePropertyChanged(() => FullCostSubContractors);
            RaisePropertyChanged(() => FullCost);
            RaisePropertyChanged(() => SalesPrice);
            RaisePropertyChanged(() => TimeConsumption);
            RaisePropertyChanged(() => SumTotal);
            RaisePropertyChanged(() => SumCostAddition);
            RaisePropertyChanged(() => SumEstimatePerM2);
        }

        /// <summary>
        /// Stops at the first matching edge on each path; otherwise it descends into the edge
        /// target and adds whatever it finds there.
        /// </summary>
        private IEnumerable<Resource> GetResources(Item item, Func<Edge, bool> predicate)
        {
            var toReturn = new List<Resource>();

            foreach (Edge edge in item.OutEdges)
            {
                if (predicate(edge))
                {
                    toReturn.Add(edge.Target as Resource);
                    continue;
                }

                toReturn.AddRange(GetResources(edge.Target, predicate));
            }

            return toReturn;
        }
    }
}
