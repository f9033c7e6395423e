/*
 * Works out an edge's quantity and its profit percentage, and answers connection questions by
 * walking the calculation graph upward. Every walk follows only the first in-edge of each source.
 * It stops with false at a null edge or source and stops at a source whose ItemType is 'C'. It
 * gives up after six edges, so a cycle or a deep chain cannot loop forever. CopyFields moves
 * quantity and tariff data from one edge to another.
 */
using Qualeria.Calculation.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Calculation.Common.Menu;

namespace Qualeria.Calculation.Common.Extensions
{
    public static class EdgeExtensions
    {
        public static bool IsTargetChange(this ICalculationEdge edge)
        {
            // A null edge counts as not targeting a change.
            if (edge == null) return false;
            return edge.Target.IsChange();
        }

        /// <summary>
        /// Adds the amendment and the delta to Quantity only when they are present; e.g. Quantity
        /// 10, amendment 2 and delta -1 give 11.
        /// </summary>
        public static double GetQuantitySum(this ICalculationEdge edge)
        {
            double result = edge.Quantity;
            if (edge.QuantityAmendment.HasValue)
            {
                result += edge.QuantityAmendment.Value;
            }
            if (edge.HaveQuantityDelta)
            {
                result += edge.QuantityDelta.Value;
            }
            return result;
        }

        public static double GetQuantitySumWithAddition(this ICalculationEdge edge)
        {
            // Starts from the edge's QuantitySum property; the time addition is a percentage
            // applied only to salary resources, so 8 with an addition of 25 gives 8 × 1.25 = 10.
            double quantitySum = edge.QuantitySum;
            double addition = edge.GetTimeAddition();
            // The && keeps the cast to IResource from running unless ItemType is 'R'.
            if (edge.Target.ItemType == 'R' && ((IResource)edge.Target).IsSalary && addition != 0)
            {
                quantitySum *= 1 + (addition / 100);
            }
            return quantitySum;
        }

        public static double GetTimeAddition(this ICalculationEdge edge)
        {
            // The table sum always applies; the tariff sum is added only when time tariff is on
            // and Calculator.IsConnectedToCarpenter holds for this edge.
            var addition = edge.CalculationSettings.TimeAdditionTableSum;
            if (edge.CalculationSettings.UseTimeTariff && Calculator.IsConnectedToCarpenter(edge))
            {
                addition += edge.CalculationSettings.TimeTariffAdditionSum;
            }
            return addition;
        }

        #region Markup

        public static double ProfitPercentage(this ICalculationEdge calculationEdge)
        {
	        ICalculationItemWithNumber post;
	        // Advanced mode needs both the setting and a post on the edge with a usable number
	        // part; otherwise the target's simple percentage is returned.
	        if (calculationEdge.CalculationSettings.ProfitsAdvancedModeIsEnabled && calculationEdge.IsItemAdvancedMarkupModeTarget(out post))
	        {
		        // The building part setting is read as an ZenvoriaMenuItemTypes value, which selects
		        // the part of the post number used to look up the markup item.
		        var menuIndex = (ZenvoriaMenuItemTypes)calculationEdge.CalculationSettings.ProfitsAdvancedModeBuildingPart.Value;
		        return calculationEdge.Target.ProfitPercentageAdvanced(
			        calculationEdge.Target.GetMarkupItem(post.GetPostNumberPartValue(menuIndex)));
	        }
	        return calculationEdge.Target.ProfitPercentageSimple();
        }

        public static bool IsItemAdvancedMarkupModeTarget(this ICalculationEdge calculationEdge,out ICalculationItemWithNumber post)
        {
	        post = null;
	        if (!calculationEdge.CalculationSettings.ProfitsAdvancedModeBuildingPart.HasValue)
	        {
		        return false;
	        }
	        var menuIndex = (ZenvoriaMenuItemTypes)calculationEdge.CalculationSettings.ProfitsAdvancedModeBuildingPart.Value;

	        // The source is preferred when it is a post; the target is checked only when the
	        // source is not.
	        var item = (calculationEdge.Source.IsPost()) ? calculationEdge.Source : calculationEdge.Target;
	        if (!item.IsPost())
	        {
		        return false;
	        }

	        post = item as ICalculationItemWithNumber;
	        
	        var code = post.GetPostNumberPartValue(menuIndex);
	        
	        // A blank code or the code "-9" returns false, which sends ProfitPercentage to the
	        // simple percentage.
	        if (!string.IsNullOrWhiteSpace(code) && code!="-9")
	        {
		        return true;
	        }
	        return false;
        }




        #endregion

        public static bool IsConnectedToOptional(this ICalculationItem item)
        {
	        // True when every in-edge leads to an optional source; an item with no in-edges also
	        // yields true, since All over an empty set is true.
	        return item.InEdges.All(i => IsConnectedToOptional(i));
        }
        public static bool IsConnectedToOptional(this ICalculationEdge edge)
        {
            int counter = 0;
	        return ConnectedToOptionalInternal(edge, ref counter);
        }

        /// <summary>
        /// Each call checks one edge and then raises the counter, so the sixth edge is still
        /// checked before the walk ends with false; a missing first in-edge ends it at the null
        /// check.
        /// </summary>
        private static bool ConnectedToOptionalInternal(this ICalculationEdge edge, ref int counter)
        {
	        if (edge?.Source==null)
	        {
		        return false;
	        }

	        if (edge.Source.Optional)
	        {
		        return true;
	        }
	        if (edge.Source.ItemType == 'C')
	        {
		        return false;
	        }
	        counter++;
	        if (counter > 5)
	        {
		        return false;
	        }
	        return edge.Source.InEdges.FirstOrDefault()
		        .ConnectedToOptionalInternal(ref counter);
        }

        /// <summary>
        /// Is this edge connected to a group that has a ChangeStatus of added,deleted ,changed or rejected that is done
        /// </summary>
        public static bool IsConnectedToNotAcceptedChange(this ICalculationEdge edge)
        {
            int counter = 0;
            // OldVersionForChanged is in this list as well, so it also counts as not accepted.
            var connectedToStatusTypes = new List<int> { (int)ChangeStatus.Added, (int)ChangeStatus.Deleted, (int)ChangeStatus.Changed, (int)ChangeStatus.RejectedChange, (int)ChangeStatus.OldVersionForChanged };
            return edge.ConnectedToChangeInternal(connectedToStatusTypes,ref counter);
        }
        /// <summary>
        /// Is this edge connected to a group that has a ChangeStatus of rejected that is done
        /// </summary>
        public static bool IsConnectedToRejectedButDoneChange(this ICalculationEdge edge)
        {
            int counter = 0;
            // Only OldVersionForChanged matches here.
            var connectedToStatusTypes = new List<int> { (int)ChangeStatus.OldVersionForChanged };
            return edge.ConnectedToChangeInternal(connectedToStatusTypes, ref counter);
        }
        /// <summary>
        /// Is this edge connected to a group that has a ChangeStatus of done or done canceled
        /// </summary>
        public static bool IsConnectedToAcceptedChange(this ICalculationEdge edge)
        {
            int counter = 0;
            var connectedToStatusTypes = new List<int> { (int)ChangeStatus.Done, (int)ChangeStatus.DoneCanceled };
            return edge.ConnectedToChangeInternal(connectedToStatusTypes, ref counter);
        }

        /// <summary>
        /// Is this edge connected to any change
        /// </summary>
        public static bool IsConnectedToChange(this ICalculationEdge edge)
        {
            int counter = 0;
            // A null status list makes any change source count as a match.
            return edge.ConnectedToChangeInternal(null, ref counter);
        }


        private static bool ConnectedToChangeInternal(this ICalculationEdge edge, List<int> connectedToStatusTypes,ref int counter)
        {
	        if (edge?.Source==null)
	        {
		        return false;
	        }
	        if (edge.Source.IsChange())
	        {
		        // With a null or empty list any change matches; otherwise the source is read as
		        // IGroup and its ChangeStatus must be in the list.
		        return (connectedToStatusTypes == null || !connectedToStatusTypes.Any()) ? true : connectedToStatusTypes.Contains((edge.Source as IGroup).ChangeStatus);
	        }
            if (edge.Source.ItemType == 'C')
            {
                return false;
            }
	        counter++;
	        if (counter > 5)
	        {
		        return false;
	        }
	        return edge.Source.InEdges.FirstOrDefault()
		        .ConnectedToChangeInternal(connectedToStatusTypes,ref counter);
        }



        public static bool IsConnectedToItem(this ICalculationEdge edge, Guid id)
        {
            int counter = 0;
	        // The target of the starting edge is checked once; every later step checks only
	        // sources, up to six edges.
	        return (edge != null && edge.TargetID == id) || (ConnectedToItemInternal(edge, id, ref counter));
        }

        private static bool ConnectedToItemInternal(this ICalculationEdge edge, Guid id, ref int counter)
        {
	        if (edge?.Source==null)
	        {
		        return false;
	        }

	        if (edge.SourceID == id)
	        {
		        return true;
	        }
	        if (edge.Source.ItemType == 'C')
	        {
		        return false;
	        }
	        counter++;
	        if (counter > 5)
	        {
		        return false;
	        }
	        return edge.Source.InEdges.FirstOrDefault()
		        .ConnectedToItemInternal(id, ref counter);
        }

        public static ICalculationEdge GetMyRootEdge(this ICalculationEdge edge)
        {
            int counter = 0;
            return GetMyRootEdge(edge,ref counter);
        }
        private static ICalculationEdge GetMyRootEdge(this ICalculationEdge edge, ref int counter)
        {
            // Returns the first edge on the chain whose source has ItemType 'C', or null when a
            // source is missing or six edges pass without one.
            if (edge?.Source == null)
            {
                return null;
            }
            if (edge.Source.ItemType == 'C')
            {
                return edge;
            }
            counter++;
            if (counter > 5)
            {
                return null;
            }
	        return edge.Source.InEdges.FirstOrDefault()
		        .GetMyRootEdge(ref counter);
        }

        /// <summary>
        /// Copies Quantity, QuantityAmendment, QuantityZenvoria, QuantityTariff, Factor, Capasity,
        /// QuantityString and TariffData; skipQuantity keeps the target's own Quantity, and
        /// QuantityDelta is not copied.
        /// </summary>
        public static void CopyFields(this ICalculationEdge sourceEdge,ICalculationEdge targetEdge, bool skipQuantity=false)
        {
            if (!skipQuantity)
            {
                targetEdge.Quantity = sourceEdge.Quantity;
            }
            targetEdge.QuantityAmendment = sourceEdge.QuantityAmendment;

            targetEdge.QuantityZenvoria = sourceEdge.QuantityZenvoria;
            targetEdge.QuantityTariff = sourceEdge.QuantityTariff;

            targetEdge.Factor = sourceEdge.Factor;
            targetEdge.Capasity = sourceEdge.Capasity;
            targetEdge.QuantityString = sourceEdge.QuantityString;
            targetEdge.TariffData = sourceEdge.TariffData;
        }

    }
}
