/*
 * Derives quantities, unit prices and margin ratios from calculation graph items and edges. A post
 * whose parent is neither root nor group gets the product of its own and its parent's quantity,
 * and unit prices divide edge totals by that quantity.
 */
using QuickGraph;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Production.Common.Utils;

public class ProductionUtil
{
	public static double GetQuantity(ICalculationItem item)
	{
		var edge = item.InEdges.FirstOrDefault();
		return
			item.IsPost()
			&&
			edge != null
			&&
			edge.Source != null
			&&
			!edge.Source.IsRoot()
			&&
			!edge.Source.IsGroup()
			?
			edge.Source.SumQuantity * item.SumQuantity
			:
			item.SumQuantity;
	}

	/// <summary>
	/// Unlike the item overload, a group target counts as quantity 1.
	/// </summary>
	public static double GetQuantity(ICalculationEdge edge)
	{
		return
			edge.Target.IsPost()
			&&
			edge.Source != null
			&&
			!edge.Source.IsRoot()
			&&
			!edge.Source.IsGroup()
			?
			edge.Source.SumQuantity * edge.Target.SumQuantity
			:
			edge.Target.IsGroup() ? 1 : edge.Target.SumQuantity;
	}

	public static decimal GetUnitFullCost(ICalculationEdge edge, double quantity)
	{
		// A zero quantity divides by 1, so the unit value equals the edge total; the result is
		// rounded to six decimals.
		return (decimal)Math.Round(edge.FullCost / (quantity.Equals(0) ? 1 : quantity), 6);
	}

	public static decimal GetUnitSalesPrice(ICalculationEdge edge, double quantity)
	{
		return (decimal)Math.Round(edge.SalesPrice / (quantity.Equals(0) ? 1 : quantity), 6);
	}

	public static double? CalculateCashMarginRatio(decimal? costPrice, decimal? salesPrice)
	{
		var cost = costPrice ?? 0;
		var sale = salesPrice ?? 0;

		if (cost == 0 || sale == 0)
			return null;

		// Null when either price is missing or zero; a cost of 80 and a sale of 100 give 0.2.
		return Convert.ToDouble((sale - cost) / sale);
	}
}
