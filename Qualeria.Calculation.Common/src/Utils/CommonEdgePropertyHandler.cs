/*
 * Reacts to a property change on a calculation edge by re-evaluating formula quantities that
 * depend on it and rerunning the calculator. For Quantity, Factor or QuantityAmendment changes,
 * and Consumption changes on a post or element target, it works only while AutoCalculate is on and
 * no calculation is running. It first re-evaluates the QuantityString formulas of other edges that
 * mention the changed target's Number or "parent". Except for Consumption, it then recalculates
 * the edge's side of the tree and walks price references up from the source and down from the
 * target. An Order change instead resets the source's filtered edges unless a batch operation is
 * running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Utilities.Interfaces;

namespace Qualeria.Calculation.Common.Utils
{
    /// <summary>
    /// Holds only static methods and no fields, so all shared state lives in the passed settings,
    /// edge collections and reference dictionaries.
    /// </summary>
    public class CommonEdgePropertyHandler
    {
        /// <summary>
        /// Entry point for edge property changes; e.PropertyName selects the branch, and any other
        /// property name does nothing.
        /// </summary>
        public static void HandleEdgePropertyChanged(
            ICalculationSettings settings,
            ICalculationRoot root,
            IEnumerable<ICalculationEdge> allEdges,
            IEnumerable<ICalculationItemWithNumber> allItemsWithNumber,
            IDictionary<string, List<Guid>> allReferencesToQuantities,
            IDictionary<string, List<Guid>> allReferencesToPrices,
            ICalculationEdge edge,
            PropertyChangedEventArgs e)
        {
            // Kolla om är en edge som har ändrats
            var changedEdge = edge;

            // Returns silently when any required input is null; the reference dictionaries are not
            // checked here, and the price dictionary is checked later in CalculateReferencedEdges.
            if (changedEdge == null || settings == null || root == null || allEdges == null || allItemsWithNumber == null)
            {
                return;
            }

            // Since && binds tighter than ||, the post-or-element condition applies only to
            // Consumption; Quantity, Factor and QuantityAmendment pass for any target.
            if (e.PropertyName == "Quantity" ||
                e.PropertyName == "Factor" ||
                e.PropertyName == "QuantityAmendment" ||
                e.PropertyName == "Consumption" && (changedEdge.Target.IsPost() || changedEdge.Target.IsElement()))
            {
                // Om vi har ändrat antalet så kan vi behöva uppdatera antalet vi har angett med Ref
                // Ändrar vi antal för arbetsmoment så kan det påverka Förbrukningen vi har angett med Ref på resursen
                if (settings.AutoCalculate && !settings.IsCalculating)
                {
                    // Only a target with a Number can be named in another edge's formula, so
                    // targets without one skip the formula pass.
                    if (changedEdge.Target is IHaveNumber)
                    {
                        // A lazy query that is evaluated again by Any and by the foreach. It keeps
                        // other edges with a formula when the changed target is not of type 'R' or
                        // 'G' and has a Number. The formula must contain that Number as a plain
                        // substring, or contain "parent" while the edge's source is the changed
                        // target.
                        var affectedEdges = allEdges
                            .Where(i => i.ID != changedEdge.ID && i.HaveQuantityString && changedEdge.Target != null && changedEdge.Target.ItemType != 'R' && changedEdge.Target.ItemType != 'G' &&
                                        (changedEdge.Target as IHaveNumber).Number != null &&
                                        (
                                            i.QuantityString.Contains((changedEdge.Target as IHaveNumber).Number) ||
                                            i.QuantityString.Contains("parent") && i.Source.ID == changedEdge.Target.ID
                                        )
                            );
                        if (affectedEdges.Any())
                        {
                            // Recalculation is deferred until every affected quantity has been
                            // assigned, so each Calculate call sees all the new values.
                            var edgesToUpdate = new List<ICalculationEdge>();

                            // Before evaluation, "parent" in the formula is replaced by the source
                            // ID in "N" format, which is 32 hex digits without hyphens, so the
                            // formula names that item directly.
                            foreach (var re in affectedEdges)
                            {
                                // Special för parent i QuantityString
                                string quantityString = re.QuantityString.Contains("parent") ? re.QuantityString.Replace("parent", re.Source.ID.ToString("N")) : re.QuantityString; 

                                var quantity = 0d;
                                // If evaluation throws, including when the target is not
                                // IHaveNumber and the cast yields null, the edge keeps its old
                                // quantity and is not recalculated.
                                try
                                {
                                    // Group items ('G') are excluded from the lookup set, and the
                                    // edge's own target number is passed as the third argument.
                                    quantity = Calculator.GetCalculatedValueFromFormula(allItemsWithNumber.Where(i => i.ItemType != 'G'), quantityString, (re.Target as IHaveNumber).Number);
                                } catch
                                {
                                    continue;
                                }

                                // An assignment and a later recalculation happen only when
                                // IsNotEqual reports a difference at precision 6.
                                if (Calculator.IsNotEqual(re.Quantity, quantity, 6))
                                {
                                    re.Quantity = quantity;

                                    // Om target i en resurs med ett nr, ska vi uppdatera target i förbrukningen med en Ref
                                    if ((re.Target as IHaveNumber).Number != null && re.Target.IsElement() && re.Target.OutEdges.Any(a => a.HaveQuantityString))
                                    {
                                        // When the updated edge points to a numbered element, that
                                        // element's out-edges to 'P' items are re-evaluated if
                                        // their formula names the element's number or "parent".
                                        // Here "parent" becomes the element's ID.
                                        foreach (var a in re.Target.OutEdges.Where(a => a.Target != null && a.Target.ItemType == 'P' && a.HaveQuantityString && (a.QuantityString.Contains((re.Target as IHaveNumber).Number) || a.QuantityString.Contains("parent"))))
                                        {
                                            // Special för parent i QuantityString
                                            string quantityStringNested = a.QuantityString.Contains("parent") ? a.QuantityString.Replace("parent", re.Target.ID.ToString("N")) : a.QuantityString; 

                                            var quantityForNested = 0d;
                                            try
                                            {
                                                // A failure here, such as a nested target without
                                                // IHaveNumber, skips just that nested edge and
                                                // leaves its quantity unchanged.
                                                quantityForNested = Calculator.GetCalculatedValueFromFormula(allItemsWithNumber.Where(i => i.ItemType != 'G'), quantityStringNested, (a.Target as IHaveNumber).Number);
                                            }
                                            catch
                                            {
                                                continue;
                                            }

                                            if (Calculator.IsNotEqual(a.Quantity, quantityForNested, 6))
                                            {
                                                a.Quantity = quantityForNested;
                                            }
                                        }
                                    }
                                    // Only edges whose quantity actually changed are queued;
                                    // nested element edges are not added themselves.
                                    edgesToUpdate.Add(re);
                                }
                            }

                            foreach (var re in edgesToUpdate)
                            {
                                Calculator.Calculate(re.Target, root, settings, true);
                            }
                        }
                    }

                    // A Consumption change stops after the formula pass; it neither recalculates
                    // the source nor walks price references.
                    if (e.PropertyName != "Consumption")
                    {
                        // Speciellt vid ändring av Consumption behöver vi inte uppdatera källan
                        Calculator.Calculate(changedEdge.Source.IsRoot() || changedEdge.Source.IsGroup() ? changedEdge.Target : changedEdge.Source, root, settings, false);
                        // Runs after the local recalculation, so price formulas are evaluated
                        // against the updated values.
                        CalculateReferencedEdges(settings, root, allEdges, allItemsWithNumber, allReferencesToQuantities, allReferencesToPrices, changedEdge);
                    }
                }
            }
            else if (e.PropertyName == "Order")
            {
                // Ändrade ordenring för en utkant
                if (!settings.IsPerformingBatchOperation) // Att ändra ordning för många är en seg operation, ingen idé att göra detta för varje gång ordningen ändras då vid lyfta rader
                {
                    // Runs once per edge whose Order changed, which is why batch operations skip
                    // it.
                    changedEdge.Source.ResetFilteredEdges(false);
                }
            }
        }

        /// <summary>
        /// Collects root edges whose price formulas changed, then recalculates each of them once.
        /// It returns at once when there are no price references.
        /// </summary>
        private static void CalculateReferencedEdges(
                            ICalculationSettings settings,
                            ICalculationRoot root, 
                            IEnumerable<ICalculationEdge> allEdges, 
                            IEnumerable<ICalculationItemWithNumber> allItemsWithNumber, 
                            IDictionary<string, List<Guid>> allReferencesToQuantities, 
                            IDictionary<string, List<Guid>> allReferencesToPrices, 
                            ICalculationEdge changedEdge)
        {
            if(allReferencesToPrices == null || !allReferencesToPrices.Any())
            {
                return;
            }

            var edgesToCalculate = new List<ICalculationEdge>();

            try
            {
                // While AutoCalculate is false, any handler call triggered by the Quantity
                // assignments below skips the recalculation branch, which requires AutoCalculate.
                // Restoring it to true matches its earlier value, because the only caller reaches
                // this method inside that branch.
                settings.AutoCalculate = false;
                // The changed edge itself checks both its source and target numbers.
                CheckAndUpdateQuantityForAffectedEdges(changedEdge, allEdges, allItemsWithNumber, allReferencesToQuantities, allReferencesToPrices, edgesToCalculate);
                // Walks upward from the source, checking source numbers only.
                CalculateReferencedEdgesUpOrDown(changedEdge.Source, allEdges, allItemsWithNumber, allReferencesToQuantities, allReferencesToPrices, edgesToCalculate);
                // Walks downward from the target, checking target numbers only.
                CalculateReferencedEdgesUpOrDown(changedEdge.Target, allEdges, allItemsWithNumber, allReferencesToQuantities, allReferencesToPrices, edgesToCalculate, false);
            }
            finally
            {
                settings.AutoCalculate = true;
            }

            // Runs after AutoCalculate is restored, using the same root/group rule as the handler:
            // the target is recalculated when the source is root or group, otherwise the source.
            foreach (var edge in edgesToCalculate)
            {
                Calculator.Calculate(edge.Source.IsRoot() || edge.Source.IsGroup() ? edge.Target : edge.Source, root, settings, false);
            }
        }
        
        /// <summary>
        /// Recursively follows a single chain of first edges. Going up, it takes the first in-edge
        /// and moves to its source, stopping at root, group or description items. Going down, it
        /// takes the first out-edge and moves to its target, stopping at resources. Either
        /// direction ends when no edge exists.
        /// </summary>
        private static void CalculateReferencedEdgesUpOrDown(
                    ICalculationItem item, 
                    IEnumerable<ICalculationEdge> allEdges, 
                    IEnumerable<ICalculationItemWithNumber> allItemsWithNumber, 
                    IDictionary<string, List<Guid>> allReferencesToQuantities, 
                    IDictionary<string, List<Guid>> allReferencesToPrices, 
                    List<ICalculationEdge> edgesToCalculate, 
                    bool goUp = true)
        {
            if (item == null)
            {
                return;
            }

            if (goUp)
            {
                if (item.IsRoot())
                {
                    return;
                }

                if (item.IsGroup())
                {
                    return;
                }

                if(item.IsDescription())
                {
                    return;
                }
            }

            if(!goUp && item.IsResource())
            {
                return;
            }

            // Resursen är alltid bara i en utkant åt sidan upp.
            var edge = goUp ? 
                        item.InEdges.FirstOrDefault() :
                        item.OutEdges.FirstOrDefault();
            // An item without edges in the walking direction ends the recursion.
            if (edge == null)
            {
                return;
            }

            // Going up only the source number is checked; going down only the target number.
            CheckAndUpdateQuantityForAffectedEdges(edge, allEdges, allItemsWithNumber, allReferencesToQuantities, allReferencesToPrices, edgesToCalculate, goUp, !goUp);

            // Fortsätt uppåt eller neråt
            // Vi behöver bara fortsätta uppåt/neråt för redan berörda items
            // En ändring på suffixet påverkar rent topologiskt sätt alla resurser i alla recept oavsett ändring av antal.
            // Av denna anledning stannar vi nu när vi kommer till listan med arbetsmoment, som då ser om vi ska göra en uppdatering på suffixet i en utkant eller ej.
            // Ett möjligt undantag är om man matar in suffix i en info utkant, för att sedan återanvända denna i ett antal utkanter till arbetsmoment
            CalculateReferencedEdgesUpOrDown(goUp ? edge.Source : edge.Target, allEdges, allItemsWithNumber, allReferencesToQuantities, allReferencesToPrices, edgesToCalculate, goUp);
        }

        /// <summary>
        /// Looks up price references for the edge's source number, unless the source is root, and
        /// for its target number, unless the target is a resource.
        /// </summary>
        private static void CheckAndUpdateQuantityForAffectedEdges(ICalculationEdge edge,
            IEnumerable<ICalculationEdge> allEdges,
            IEnumerable<ICalculationItemWithNumber> allItemsWithNumber,
            IDictionary<string, List<Guid>> allReferencesToQuantities,
            IDictionary<string, List<Guid>> allReferencesToPrices,
            List<ICalculationEdge> edgesToCalculate,
            bool checkSource = true,
            bool checkTarget = true)
        {
            // Vi kollar endast på Price referenser.
            // Vi väljer att inte kolla på mängder. Mängderna kommer vara i samma utkant
            // till skillnad från priser, som kan ligga i en källa till en knutpunkt och målet
            // till en annan. De ligger alltid i samma utkant.
            if(checkSource && !edge.Source.IsRoot())
            {
                CheckAndUpdateQuantityForAffectedItems((edge?.Source as IHaveNumber)?.Number, edge, allEdges, allItemsWithNumber, allReferencesToQuantities, allReferencesToPrices, edgesToCalculate);
            }

            if(checkTarget && !edge.Target.IsResource())
            {
                CheckAndUpdateQuantityForAffectedItems((edge?.Target as IHaveNumber)?.Number, edge, allEdges, allItemsWithNumber, allReferencesToQuantities, allReferencesToPrices, edgesToCalculate);
            }
        }

        /// <summary>
        /// For every edge whose price formula references number, re-evaluates that formula and
        /// queues the edge's root edge when the value changed. A null number does nothing.
        /// </summary>
        private static void CheckAndUpdateQuantityForAffectedItems(
            string number, 
            ICalculationEdge edge, 
            IEnumerable<ICalculationEdge> allEdges, 
            IEnumerable<ICalculationItemWithNumber> allItemsWithNumber, 
            IDictionary<string, List<Guid>> allReferencesToQuantities, 
            IDictionary<string, List<Guid>> allReferencesToPrices,
            List<ICalculationEdge> edgesToCalculate)
        {
            if(number != null)
            {
                if (allReferencesToPrices.ContainsKey(number))
                {
                    // Iterates over a copy, so stale IDs can be removed from the live list inside
                    // the loop.
                    foreach (var edgeId in allReferencesToPrices[number].ToList())
                    {
                        // A linear search over allEdges for each referenced ID.
                        var edgeWithChangedPrice = allEdges.FirstOrDefault(e => e.ID == edgeId);
                        // IDs that no longer resolve to an edge are pruned, so later lookups skip
                        // them.
                        if (edgeWithChangedPrice == null)
                        {
                            // Edgen kan ha flyttats eller returnerade null 
                            allReferencesToPrices[number].Remove(edgeId);

                            continue;
                        }

                        // Unlike the handler's formula pass, an exception here is not caught; it
                        // propagates out of CalculateReferencedEdges, whose finally still restores
                        // AutoCalculate.
                        var newPrice = Calculator.GetCalculatedValueFromFormula(allItemsWithNumber.Where(i => i.ItemType != 'G'), edgeWithChangedPrice.QuantityString, edgeWithChangedPrice.Source is IHaveNumber ? (edgeWithChangedPrice.Source as IHaveNumber)?.Number : null);

                        if (Calculator.IsNotEqual(edgeWithChangedPrice.Quantity, newPrice, 6))
                        {
                            edgeWithChangedPrice.Quantity = newPrice;
                            // The root edge is what gets recalculated, so several changed prices
                            // under one root lead to a single calculation.
                            var edgePostWithChangedPrice = edgeWithChangedPrice.GetMyRootEdge();

                            // Keeps edgesToCalculate free of duplicates across the whole walk.
                            if (!edgesToCalculate.Contains(edgePostWithChangedPrice))
                            {
                                edgesToCalculate.Add(edgePostWithChangedPrice);
                            }
                        }
                    }
                }
            }
        }
    }
}
