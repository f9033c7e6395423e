/*
 * Holds the settings that choose which calculation items are shown. These are the current menu
 * item and the name, number, code, trade, milestone, tag, kind and quantity criteria. It has no
 * logic of its own, so callers set only the members they need. Nullable and string members start
 * as null and flags as false.
 */
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using System;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// What the tree shows: the menu item chosen and the name, code, trade, milestone and kind
    /// filters that EdgeMatcher applies to an item's out-edges.
    /// </summary>
    public class CalculationItemFilter : ICalculationItemFilter
    {
        /// <summary>
        /// This leaves MenuRoot null, so a caller that reads the menu must set it afterwards.
        /// </summary>
        public CalculationItemFilter()
        {
        }

        /// <summary>
        /// Only the menu is set here. The current menu item and every criterion keep their
        /// defaults.
        /// </summary>
        public CalculationItemFilter(MenuRoot menuRoot)
        {
            MenuRoot = menuRoot;
        }

        /// <summary>
        /// This is always Guid.Empty and has no setter, so the value that marks "not assigned"
        /// cannot vary between filters.
        /// </summary>
        public Guid NotAssignedGuid => Guid.Empty;
        public MenuRoot MenuRoot { get; set; }
        public MenuItem CurrentMenuItem { get; set; }
        /// <summary>
        /// Each of the five level flags and the five level numbers below is an independent
        /// property. Nothing here keeps them consistent with each other.
        /// </summary>
        public bool Level1Unassigned { get; set; }
        public bool Level2Unassigned { get; set; }
        public bool Level3Unassigned { get; set; }
        public bool Level4Unassigned { get; set; }
        public bool Level5Unassigned { get; set; }
        public int? InOutCode { get; set; }
        public Guid? MilestoneId { get; set; }
        public bool MilestoneNotSet { get; set; }
        public string TradeNumber { get; set; }
        public bool TradeNumberNotSet { get; set; }
        public Guid? PostTagId { get; set; }
        public bool PostTagIdNotSet { get; set; }
        public Guid? BuildingTypeId { get; set; }
        public ResourceKind? Kind { get; set; }
        public string SearchName { get; set; }
        public string ElementName { get; set; }
        public string PostName { get; set; }
        public string ResourceName { get; set; }
        public bool ResourceCategoryNotSet { get; set; }
        public bool PostCategoryNotSet { get; set; }
        public bool ZeroItemsQuantities { get; set; }
        public string NSCode { get; set; }
        public string Level1Number { get; set; }
        public string Level2Number { get; set; }
        public string Level3Number { get; set; }
        public string Level4Number { get; set; }
        public string Level5Number { get; set; }
        public bool OnlyNotFinished { get; set; }
        public bool OnlyFamilyItems { get; set; }
        public bool OnlyOptionals { get; set; }
        public bool QuantityAmendmentSet { get; set; }
        public bool WeightNotSet { get; set; }
    }
}
