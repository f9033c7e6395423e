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

        #endregion

        #region EndreMerkostnad

        //Totaler for endring av merkostnad og salgspris.
        public static Double GetFullCostChanges(this ICalculationRoot root)
        {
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
        public static Double GetSumTotal(this ICalculationRoot root, IEnumerable<IResource> allResources, double salesPrice)
        {
            Double totalSalesPrice = 0;
            foreach (var resource in allResources
            .Where(r => (r.VATExemption == true) && !r.Optional)
            )
            {
                totalSalesPrice += resource.InEdges
                .Where(e => !e.IsConnectedToOptional() && !e.IsConnectedToChange())
                .Sum
                (
                    edge => edge.SalesPrice
                );
            }

            var sumtotal = salesPrice;
            double vat = (root.CalculationSettings.VAT ?? 0) / 100;
            double vatVolume = (sumtotal - totalSalesPrice) * vat;
            return sumtotal + vatVolume;
        }
        public static Double GetSumCostAddition(this ICalculationRoot root, double salesPrice, double fullCost)
        {
            var sumtotal = salesPrice;
            return sumtotal - fullCost;
        }

        public static double? GetSumEstimatePerM2(this ICalculationRoot root)
        {
            double? gfa = root.CalculationSettings.GrossFloorArea;
            double sumtotal = root.SumTotal;

            return gfa != null ? sumtotal / gfa : 0;
        }
    }
}
