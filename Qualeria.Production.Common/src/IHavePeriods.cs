/*
 * Contract for entities that hold periods, production items keyed by Guid, cost-bearing items and
 * an optional payment plan.
 */
using Qualeria.Production.Common.Dtos;

namespace Qualeria.Production.Common;

public interface IHavePeriods
{
	Guid Id { get; }

	List<Period>? Periods { get; set; }

	Dictionary<Guid, ProductionItem>? Items { get; set; }

	IEnumerable<ProductionItem>? CostBearingItems { get; }

	PaymentPlan? PaymentPlan { get; set; }
}
