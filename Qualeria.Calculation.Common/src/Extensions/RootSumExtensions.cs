/*
 * Extension methods on ICalculationRoot that total edge values for a calculation and derive key
 * figures from those totals. The subtotal methods sum over FilteredEdges, and the other totals sum
 * over OutEdges. Most of them skip edges whose target is optional or a change, while the change
 * totals keep only non-optional change targets. GetSumTotal adds VAT to a sales price passed in by
 * the caller, and the cost addition, its percentage and DG are worked out from sales price and
 * full cost values passed in. No state is kept, so each call enumerates the edges again.
 */
using Qualeria.Calculation.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Calculation.Common.Extensions
{
    public static class RootSumExtensions
    {
        #region Subtotaler

        //Totaler for alle elementer - mengde kostnad, salgspris, fullkostnad, tidsforbruk.
        public static Double GetQuantitySubTotal(this ICalculationRoot root)
        {
            // Sums over FilteredEdges rather than OutEdges and drops edges whose target is
            // optional or a change. An empty sequence gives 0, and every subtotal below uses this
            // same filter, differing only in the edge value summed.
            return root.FilteredEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.QuantitySum);
        }

        public static Double GetSalesPriceSubTotal(this ICalculationRoot root)
        {
            return root.FilteredEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.SalesPrice);
        }

        public static Double GetFullCostSubTotal(this ICalculationRoot root)
        {
            return root.FilteredEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.FullCost);
        }

        public static Double GetUnitFullCostSubTotal(this ICalculationRoot root)
        {
            return root.FilteredEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.UnitFullCost);
        }

        public static Double GetTimeConsumptionSubTotal(this ICalculationRoot root)
        {
            return root.FilteredEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.TimeConsumption);
        }

        public static Double GetUnitTimeConsumptionSubTotal(this ICalculationRoot root)
        {
            return root.FilteredEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.UnitTimeConsumption);
        }

        public static Double GetSalaryFullCostSubTotal(this ICalculationRoot root)
        {
            return root.FilteredEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.SalaryCost);
        }

        public static Double GetMaterialFullCostSubTotal(this ICalculationRoot root)
        {
            return root.FilteredEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.MaterialCost);
        }

        public static Double GetSubcontractorFullCostSubTotal(this ICalculationRoot root)
        {
            return root.FilteredEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.SubcontractorCost);
        }

        public static Double GetGwpSubTotal(this ICalculationRoot root)
        {
            return root.FilteredEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.Gwp);
        }

        public static Double GetWeightSubTotal(this ICalculationRoot root)
        {
            return root.FilteredEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.Weight);
        }

        #endregion

        #region EndreMerkostnad

        //Totaler for endring av merkostnad og salgspris.
        public static Double GetFullCostChanges(this ICalculationRoot root)
        {
            // The opposite of the subtotal filter on change: only non-optional change targets
            // count. For non-optional out-edges, GetFullCost plus GetFullCostChanges therefore
            // covers all of them; for example, 900 ordinary plus 100 change makes 1000.
            return
            root.OutEdges
            .Where(e => e.Target.IsChange() && !e.Target.Optional)
            .Sum
            (
                edge => edge.FullCost
            );
        }
        public static Double GetSalesPriceChanges(this ICalculationRoot root)
        {
            return
            root.OutEdges
            .Where(e => e.Target.IsChange() && !e.Target.Optional)
            .Sum
            (
                edge => edge.SalesPrice
            );
        }
        #endregion

        #region Underentreprenør

        //Resultat Tab - underentreprenører poster.
        public static Double GetSalesPriceSubContractors(this ICalculationRoot root)
        {
            // Selects targets whose ItemType is 'R' without excluding optional or change targets,
            // so these totals can overlap with both the change totals and the ordinary totals.
            return root.OutEdges.Where(e => e.Target.ItemType == 'R').ToList().Sum
            (
                edge => edge.SalesPrice
            );
        }
        public static Double GetFullCostSubContractors(this ICalculationRoot root)
        {
            return root.OutEdges.Where(e => e.Target.ItemType == 'R').ToList().Sum
            (
                edge => edge.FullCost
            );
        }

        #endregion

        /// <summary>
        /// Bruker denne i stedet for linjene over til beregning av Sum kalkyle - unngår at linjer som ligger skjult blir med.
        /// </summary>
        public static Double GetFullCost(this ICalculationRoot root)
        {
            // Uses the same optional and change filter as the subtotals, but over OutEdges instead
            // of FilteredEdges.
            return
            root.OutEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum
            (
                edge => edge.FullCost
            );
        }
        public static Double GetSalesPrice(this ICalculationRoot root)
        {
            return
            root.OutEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum
            (
                edge => edge.SalesPrice
            );
        }
        public static Double GetTimeConsumption(this ICalculationRoot root)
        {
            return
            root.OutEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum
            (
                edge => edge.TimeConsumption
            );
        }
        public static Double GetSalaryCost(this ICalculationRoot root)
        {
            // The salary, material and subcontractor totals below share the OutEdges filter, so
            // they split the same edges that GetFullCost sums, by cost kind.
            return root.OutEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.SalaryCost);
        }
        public static Double GetMaterialCost(this ICalculationRoot root)
        {
            return root.OutEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.MaterialCost);
        }
        public static Double GetSubcontractorCost(this ICalculationRoot root)
        {
            return root.OutEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.SubcontractorCost);
        }
        public static Double GetGwp(this ICalculationRoot root)
        {
            return root.OutEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.Gwp);
        }
        /// <summary>
        /// The as-cast gives null for any edge that is not a FastEdge, and ?? 0 makes such edges
        /// count as zero, so a root without FastEdge edges returns 0.
        /// </summary>
        public static Double GetGwpHeated(this ICalculationRoot root)
        {
            // The heated share is kept on the Fast edges only.
            return root.OutEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => (edge as Fast.DTOs.FastEdge)?.GwpHeated ?? 0);
        }
        public static Double GetWeight(this ICalculationRoot root)
        {
            return root.OutEdges
            .Where(e => !e.Target.Optional && !e.Target.IsChange())
            .Sum(edge => edge.Weight);
        }
        /// <summary>
        /// The hours of the given post edges without time additions.
        /// </summary>
        public static Double GetBasicTimeConsumption(this ICalculationRoot root, IEnumerable<ICalculationEdge> postEdges)
        {
            // A null postEdges gives 0 through ?. and ?? 0. An edge is left out when its own
            // target is optional or when it is connected to an optional item, and gross time
            // consumption is summed for the rest.
            return postEdges?
            .Where(e => !e.Target.Optional && !e.IsConnectedToOptional())
            .Sum(edge => edge.TimeConsumptionGross) ?? 0;
        }
        public static Double GetSumTotal(this ICalculationRoot root, IEnumerable<IResource> allResources, double salesPrice)
        {
            Double totalSalesPrice = 0;
            // Collects the sales price that is exempt from VAT: only resources with VATExemption
            // true that are not optional take part.
            foreach (var resource in allResources
            .Where(r => (r.VATExemption == true) && !r.Optional)
            )
            {
                // Each exempt resource adds the sales price of its incoming edges, leaving out
                // edges connected to an optional item or to a change.
                totalSalesPrice += resource.InEdges
                .Where(e => !e.IsConnectedToOptional() && !e.IsConnectedToChange())
                .Sum
                (
                    edge => edge.SalesPrice
                );
            }

            var sumtotal = salesPrice;
            // VAT is held as a percentage and a missing value counts as 0. For example, a sales
            // price of 1000 with 200 exempt and VAT 25 gives a rate of 0.25, a VAT amount of (1000
            // - 200) * 0.25 = 200, and a result of 1200.
            double vat = (root.CalculationSettings.VAT ?? 0) / 100;
            double vatVolume = (sumtotal - totalSalesPrice) * vat;
            return sumtotal + vatVolume;
        }
        public static Double GetSumCostAddition(this ICalculationRoot root, double salesPrice, double fullCost)
        {
            var sumtotal = salesPrice;
            // Cost addition is the sales price minus the full cost; for example, 1200 - 1000 =
            // 200. A negative result means the sales price is below cost.
            return sumtotal - fullCost;
        }

        /// <summary>
        /// The cost addition in percent of the full cost; 0 without a full cost.
        /// </summary>
        public static Double GetSumCostAdditionPercentage(this ICalculationRoot root, double salesPrice, double fullCost)
        {
            // Divides by the full cost and rounds to two decimals; for example, an addition of 200
            // on a full cost of 1000 gives 20. Only an exact 0.0 full cost is caught.
            return fullCost.Equals(0.0) ? 0.0 : Math.Round(root.GetSumCostAddition(salesPrice, fullCost) / fullCost * 100.0, 2);
        }

        /// <summary>
        /// The coverage ratio (DG): the cost addition in percent of the sales price; 0 without a sales price.
        /// </summary>
        public static double? CalculateDG(this ICalculationRoot root, double fullCost, double salesPrice)
        {
            // Same cost addition, but divided by the sales price; for example, 200 / 1200 * 100 =
            // 16.666…, which rounds to 16.67. A sales price of exactly 0.0 returns 0.
            return salesPrice.Equals(0.0) ? 0.0 : Math.Round(root.GetSumCostAddition(salesPrice, fullCost) / salesPrice * 100.0, 2);
        }

        public static double? GetGwpEstimatePerM2(this ICalculationRoot root)
        {
            double? gfa = root.CalculationSettings.GrossFloorArea;

            // Divides the GWP total over OutEdges by the gross floor area, and a missing area
            // gives 0.
            return gfa != null ? root.GetGwp() / gfa : 0;
        }

        public static double? GetSumEstimatePerM2(this ICalculationRoot root)
        {
            double? gfa = root.CalculationSettings.GrossFloorArea;
            // Reads the stored SumTotal on the root instead of calling GetSumTotal, so the value
            // depends on what has been assigned there. Both a missing and a zero floor area give
            // 0.
            double sumtotal = root.SumTotal;

            return gfa != null && gfa != 0 ? sumtotal / gfa : 0;
        }
    }
}
