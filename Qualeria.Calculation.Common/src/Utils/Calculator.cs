/*
 * The calculation rules. Every edge carries totals for the whole calculation: its target's unit
 * values (UnitFullCost, UnitSalesPrice, UnitTimeConsumption) times its quantity times the
 * quantities above its source. The quantities above an item are those of its first in-edges,
 * up to the root or a group, which do not multiply (as FastCalculation.GetResourceQuantity
 * divides them out again). Example: root -> element (10) -> post (2) -> resource (3, rate 5)
 * gives the resource edge a consumption of 60 and a full cost of 300, and the post and element
 * edges a full cost of 300 each.
 * A resource's unit cost is its rate less its discount; a percentage resource takes its rate in
 * percent of the cost of the other resources beside it (all of them, the material or the salary
 * ones, with the salary hours for the time kind). A post without children is priced by its own
 * rate. Any other item's unit values are the sums of its children's unit values times their
 * quantities; optional children are worked out but left out of the sums. The sales price is the
 * full cost with the edge's profit percentage added. Salary resources counted in hours give the
 * time consumption; the salary, subcontractor and the other (material) kinds split the full cost.
 * Calculate works out the items below the root edges that lead to the changed item (along first
 * in-edges), so the edges above it follow as well.
 */
using Qualeria.Calculation.Common.CalculationBuilder;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Qualeria.Calculation.Common.Utils
{
    public class Calculator
    {
        /// <summary>
        /// The values of one unit of an item, or of an edge's share per unit of its source.
        /// </summary>
        private struct Values
        {
            public double Cost;
            public double SalesPrice;
            public double Time;
            public double TimeGross;
            public double Salary;
            public double Material;
            public double Subcontractor;
            public double Gwp;
            public double GwpHeated;
            public double Weight;

            public static Values operator +(Values a, Values b) => new Values
            {
                Cost = a.Cost + b.Cost,
                SalesPrice = a.SalesPrice + b.SalesPrice,
                Time = a.Time + b.Time,
                TimeGross = a.TimeGross + b.TimeGross,
                Salary = a.Salary + b.Salary,
                Material = a.Material + b.Material,
                Subcontractor = a.Subcontractor + b.Subcontractor,
                Gwp = a.Gwp + b.Gwp,
                GwpHeated = a.GwpHeated + b.GwpHeated,
                Weight = a.Weight + b.Weight
            };

            public static Values operator *(Values a, double f) => new Values
            {
                Cost = a.Cost * f,
                SalesPrice = a.SalesPrice * f,
                Time = a.Time * f,
                TimeGross = a.TimeGross * f,
                Salary = a.Salary * f,
                Material = a.Material * f,
                Subcontractor = a.Subcontractor * f,
                Gwp = a.Gwp * f,
                GwpHeated = a.GwpHeated * f,
                Weight = a.Weight * f
            };
        }

        public static bool IsDanishUser => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "da";

        public static bool IsNotEqual(double a, double b)
        {
            return IsNotEqual(a, b, 10);
        }

        /// <summary>
        /// Whether two values differ once rounded to the given number of decimals.
        /// </summary>
        public static bool IsNotEqual(double a, double b, int decimals)
        {
            return Math.Round(a, decimals) != Math.Round(b, decimals);
        }

        /// <summary>
        /// Whether the edge belongs to a carpenter's post: a post marked as carpenter or numbered in
        /// chapter 12 to 15, the chapters the carpenter's time tariff covers.
        /// </summary>
        public static bool IsConnectedToCarpenter(ICalculationEdge edge)
        {
            var post = edge.Source.IsPost() ? edge.Source : edge.Target.IsPost() ? edge.Target : null;
            if (post == null)
            {
                return false;
            }
            if (post.IsCarpenter)
            {
                return true;
            }

            var chapter = post.GetPostNumberPartValue(NumberFormatType.Chapter, true)?.TrimStart('0');
            return chapter == "12" || chapter == "13" || chapter == "14" || chapter == "15";
        }

        /// <summary>
        /// The value of a quantity formula; its item references are read from the given items. Throws
        /// when the formula is wrong, refers to the item itself or to an unknown item.
        /// </summary>
        public static double GetCalculatedValueFromFormula(IEnumerable<ICalculationItemWithNumber> items, string formula, string refToSelf)
        {
            var lambda = new ExpressionBuilder().Create(formula);
            var parser = new ParameterParser(items, refToSelf);
            var values = lambda.Parameters.Select(p => (object)parser.GetValue(p.Name)).ToArray();

            return Convert.ToDouble(lambda.Compile().DynamicInvoke(values), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Calculates the whole tree of a root.
        /// </summary>
        public static void Calculate(ICalculationRoot root, ICalculationSettings settings)
        {
            Calculate(root, root, settings, true);
        }

        /// <summary>
        /// Calculates the edges of the item and everything below and above it. A regular calculation
        /// then tells the root's sums to the views.
        /// </summary>
        public static void Calculate(ICalculationItem item, ICalculationRoot root, ICalculationSettings settings, bool isRegularCalculation = true)
        {
            if (item == null || settings == null)
            {
                return;
            }

            bool wasCalculating = settings.IsCalculating;
            settings.IsCalculating = true;
            try
            {
                foreach (var (edge, multiplier) in GetEdgesToCalculate(item))
                {
                    CalculateEdge(edge, multiplier, settings);
                }
            }
            finally
            {
                settings.IsCalculating = wasCalculating;
            }

            if (isRegularCalculation)
            {
                root?.UpdateSums();
            }
        }

        /// <summary>
        /// The root's out-edges for the root; otherwise the root edges above each in-edge of the item,
        /// or the in-edge itself when it leads to no root.
        /// </summary>
        private static IEnumerable<(ICalculationEdge, double)> GetEdgesToCalculate(ICalculationItem item)
        {
            var inEdges = item.IsRoot() ? null : item.InEdges?.ToList();
            if (inEdges == null || inEdges.Count == 0)
            {
                return item.OutEdges?.ToList().Select(e => (e, 1d)) ?? Enumerable.Empty<(ICalculationEdge, double)>();
            }

            var result = new List<(ICalculationEdge, double)>();
            foreach (var inEdge in inEdges)
            {
                var topEdge = GetTopEdge(inEdge);
                if (!result.Any(r => r.Item1 == topEdge))
                {
                    result.Add((topEdge, GetMultiplier(topEdge.Source)));
                }
            }
            return result;
        }

        /// <summary>
        /// The edge from the root (or from the topmost item) that leads down to the edge along first in-edges.
        /// </summary>
        private static ICalculationEdge GetTopEdge(ICalculationEdge edge)
        {
            for (int level = 0; level < 10 && edge.Source != null && !edge.Source.IsRoot(); level++)
            {
                var parentEdge = edge.Source.InEdges?.FirstOrDefault();
                if (parentEdge == null)
                {
                    break;
                }
                edge = parentEdge;
            }
            return edge;
        }

        /// <summary>
        /// How many times an item is used: the quantity sums of its first in-edges up to a root or group.
        /// </summary>
        private static double GetMultiplier(ICalculationItem item)
        {
            double multiplier = 1;
            for (int level = 0; item != null && !item.IsRoot() && !item.IsGroup() && level < 10; level++)
            {
                var inEdge = item.InEdges?.FirstOrDefault();
                if (inEdge == null)
                {
                    break;
                }
                multiplier *= inEdge.QuantitySum;
                item = inEdge.Source;
            }
            return multiplier;
        }

        /// <summary>
        /// Works out the edge and the tree below it; the source is used multiplier times. Returns the
        /// edge's share per unit of its source.
        /// </summary>
        private static Values CalculateEdge(ICalculationEdge edge, double multiplier, ICalculationSettings settings, Values? percentageBase = null)
        {
            var target = edge.Target;
            if (target == null)
            {
                return default;
            }

            double factor = edge.Factor ?? 1;
            if (target.IsSalary() && edge.Source is Fast.DTOs.FastPost post && post.TariffFactor.HasValue)
            {
                factor *= post.TariffFactor.Value;
            }
            double quantity = edge.GetQuantitySumWithAddition() * factor;
            double quantityGross = edge.QuantitySum * factor;

            Values unit;
            if (target is IResource resource)
            {
                unit = GetResourceValues(edge, resource, percentageBase ?? default);
            }
            else if (target.OutEdges != null && target.OutEdges.Any())
            {
                unit = CalculateChildren(target, target.IsRoot() || target.IsGroup() ? 1 : multiplier * edge.QuantitySum, settings);
            }
            else if (target.IsPost())
            {
                double cost = target.Rate * (1 - ((target as IPost)?.DiscountPercentage ?? 0) / 100);
                unit = new Values { Cost = cost, Material = cost, SalesPrice = cost * (1 + edge.ProfitPercentage() / 100) };
            }
            else
            {
                unit = default;
            }

            double consumption = quantity * multiplier;
            double consumptionGross = quantityGross * multiplier;
            if (edge.ConsumptionIsLocked && target.IsResource())
            {
                consumptionGross = quantity.Equals(0) ? edge.Consumption : edge.Consumption * quantityGross / quantity;
                consumption = edge.Consumption;
            }
            else
            {
                edge.Consumption = consumption;
            }

            edge.UnitFullCost = unit.Cost;
            edge.UnitSalesPrice = unit.SalesPrice;
            edge.UnitTimeConsumption = unit.Time;
            edge.FullCost = unit.Cost * consumption;
            edge.SalesPrice = unit.SalesPrice * consumption;
            edge.TimeConsumption = unit.Time * consumption;
            edge.TimeConsumptionGross = unit.TimeGross * consumptionGross;
            edge.SalaryCost = unit.Salary * consumption;
            edge.MaterialCost = unit.Material * consumption;
            edge.SubcontractorCost = unit.Subcontractor * consumption;
            edge.Gwp = unit.Gwp * consumption;
            edge.Weight = unit.Weight * consumption;
            if (edge is Fast.DTOs.FastEdge fastEdge)
            {
                fastEdge.GwpHeated = unit.GwpHeated * consumption;
            }

            var share = unit * (multiplier.Equals(0) ? quantity : consumption / multiplier);
            share.TimeGross = unit.TimeGross * (multiplier.Equals(0) ? quantityGross : consumptionGross / multiplier);
            return share;
        }

        /// <summary>
        /// Works out the out-edges of an item used multiplier times and sums the shares of those that
        /// are not optional: the unit values of the item. Percentage resources come last, as they
        /// take the others' sums as their base.
        /// </summary>
        private static Values CalculateChildren(ICalculationItem item, double multiplier, ICalculationSettings settings)
        {
            var children = item.OutEdges.ToList();
            var sum = default(Values);
            foreach (var child in children.Where(c => !IsPercentage(c.Target)))
            {
                var share = CalculateEdge(child, multiplier, settings);
                if (!child.IsOptional)
                {
                    sum += share;
                }
            }

            var percentageBase = sum;
            foreach (var child in children.Where(c => IsPercentage(c.Target)))
            {
                var share = CalculateEdge(child, multiplier, settings, percentageBase);
                if (!child.IsOptional)
                {
                    sum += share;
                }
            }
            return sum;
        }

        private static bool IsPercentage(ICalculationItem item)
        {
            return item is IResource resource && (ItemExtensions.IsPercentageKind(resource) || ItemExtensions.IsPercentageTimeKind(resource));
        }

        /// <summary>
        /// The values of one unit of a resource on this edge.
        /// </summary>
        private static Values GetResourceValues(ICalculationEdge edge, IResource resource, Values percentageBase)
        {
            double cost;
            double time = 0;
            if (ItemExtensions.IsPercentageTimeKind(resource))
            {
                cost = percentageBase.Salary * resource.Rate / 100;
                time = percentageBase.Time * resource.Rate / 100;
            }
            else if (resource.Kind == ResourceKind.PercentageMaterial)
            {
                cost = percentageBase.Material * resource.Rate / 100;
            }
            else if (resource.Kind == ResourceKind.Percentage)
            {
                cost = percentageBase.Cost * resource.Rate / 100;
            }
            else
            {
                cost = resource.Rate * (1 - (resource.DiscountPercentage ?? 0) / 100);
                time = resource.IsSalary && resource.Unit.UnitIsHours() ? 1 : 0;
            }

            var values = new Values
            {
                Cost = cost,
                SalesPrice = cost * (1 + edge.ProfitPercentage() / 100),
                Time = time,
                TimeGross = time
            };

            if (resource.IsSalary || ItemExtensions.IsPercentageTimeKind(resource))
            {
                values.Salary = cost;
            }
            else if (resource.IsSubContractor())
            {
                values.Subcontractor = cost;
            }
            else
            {
                values.Material = cost;
            }

            if (resource is IHaveGwp gwp && gwp.GwpIsExcluded != true)
            {
                values.Gwp = (gwp.GwpValue ?? 0) * (gwp.GwpUnitFactor ?? 1);
                values.GwpHeated = (gwp.GwpHeatedValue ?? 0) * (gwp.GwpUnitFactor ?? 1);
            }
            if (resource is IHaveDimensions dimensions)
            {
                values.Weight = dimensions.Weight ?? 0;
            }
            return values;
        }
    }
}
