/*
 * Sets and clamps each production item's progress for the current period on top of its locked
 * progress, given as a percentage, a total or a period amount. The batch methods apply one value
 * to every item. A parent's period progress is rebuilt from the average fraction of its children.
 */
using Qualeria.Production.Common.Dtos;

namespace Qualeria.Production.Common.Utils;

public static class ProgressTool
{
	public static void DistributePercentage(double progressPercentage, IEnumerable<ProductionItem>? items)
	{
		if (items is null) return;

		foreach (var item in items)
		{
			SetProgressFromPercentage(progressPercentage, item);
		}
	}

	public static void DistributeProgressInPeriod(double progressInPeriod, IEnumerable<ProductionItem>? items)
	{
		if (items is null) return;

		foreach (var item in items)
		{
			SetProgressInPeriod(item, progressInPeriod);
		}
	}

	public static void SetProgressFromPercentage(double progressPercentage, ProductionItem item)
	{
		// Example: quantity 200 at 30% gives a total of 60; minus 20 locked leaves 40, which
		// SetProgressInPeriod then caps.
		var newProgressInPeriod = item.Quantity / 100 * progressPercentage - item.ProgressLocked;

		SetProgressInPeriod(item, newProgressInPeriod);
	}

	public static void SetProgressFromTotal(ProductionItem item, double totalProgress)
	{
		// Negative quantities flip the bounds, so the total stays between locked progress and
		// quantity; quantity 10, locked 4 and total 12 give 6 in the period.
		if (item.Quantity < 0)
		{
			if (totalProgress < item.Quantity) totalProgress = item.Quantity;
			if (totalProgress > item.ProgressLocked) totalProgress = item.ProgressLocked;
		}
		else
		{
			if (totalProgress > item.Quantity) totalProgress = item.Quantity;
			if (totalProgress < item.ProgressLocked) totalProgress = item.ProgressLocked;
		}

		item.ProgressInPeriod = totalProgress - item.ProgressLocked;
	}

	public static void SetProgressInPeriod(ProductionItem item, double progressInPeriod)
	{
		// Only the quantity side is enforced: locked plus period progress may not pass the
		// quantity, but a negative period amount is kept.
		if (item.Quantity < 0)
		{
			if (item.ProgressLocked + progressInPeriod < item.Quantity) progressInPeriod = item.Quantity - item.ProgressLocked;
		}
		else
		{
			if (item.ProgressLocked + progressInPeriod > item.Quantity) progressInPeriod = item.Quantity - item.ProgressLocked;
		}

		item.ProgressInPeriod = progressInPeriod;
	}

	public static double? GetPercentageFromProgress(double progress, double quantity)
	{
		// A zero quantity yields null instead of dividing by zero.
		if (quantity != 0)
			return progress / quantity * 100;

		return null;
	}

	public static void ParentRefreshYourValues(ProductionItem parent, IEnumerable<ProductionItem>? children)
	{
		if (parent is null) return;

		if (children is null || !children.Any()) return;

		var percentInPeriodAverage = 0d;

		var childrenCount = 0;

		foreach (var child in children)
		{
			if (child.Quantity != 0)
			{
				var childProgressInPeriod = child.ProgressInPeriod ?? 0;

				percentInPeriodAverage += childProgressInPeriod / child.Quantity;
			}
			// Zero-quantity children add nothing but still count, which lowers the average; a
			// parent of 10 with children at half and at full gives 7.5.
			childrenCount++;
		}

		if (childrenCount > 0)
		{
			var totalInPeriod = parent.Quantity * percentInPeriodAverage / childrenCount;

			parent.ProgressInPeriod = totalInPeriod;
		}
	}
}
