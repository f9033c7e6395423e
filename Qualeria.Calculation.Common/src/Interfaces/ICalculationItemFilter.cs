/*
 * Gathers criteria for selecting calculation items, tied to a menu tree through MenuRoot and
 * CurrentMenuItem. Many criteria come as a value plus a separate NotSet or Unassigned flag, so
 * "nothing chosen" and "items that lack a value" can be told apart.
 */
using System;
using Qualeria.Calculation.Common.Menu;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ICalculationItemFilter
    {
        System.Guid NotAssignedGuid { get; }

        MenuRoot MenuRoot { get; set; }

        MenuItem CurrentMenuItem { get; set; }

        /// <summary>
        /// Each of the five LevelNUnassigned flags pairs with the LevelNNumber string of the same
        /// level further down.
        /// </summary>
        bool Level1Unassigned { get; set; }

        bool Level2Unassigned { get; set; }

        bool Level3Unassigned { get; set; }

        bool Level4Unassigned { get; set; }

        bool Level5Unassigned { get; set; }

        int? InOutCode { get; set; }

        Guid? MilestoneId { get; set; }

        bool MilestoneNotSet { get; set; }

        String TradeNumber { get; set; }

        bool TradeNumberNotSet { get; set; }

        Guid? PostTagId { get; set; }

        bool PostTagIdNotSet { get; set; }

        Guid? BuildingTypeId { get; set; }

        /// <summary>
        /// Kind is a nullable ResourceKind, so the filter can hold no resource kind at all.
        /// </summary>
        ResourceKind? Kind { get; set; }

        String SearchName { get; set; }

        String ElementName { get; set; }

        String PostName { get; set; }

        String ResourceName { get; set; }

        bool ResourceCategoryNotSet { get; set; }

        bool PostCategoryNotSet { get; set; }

        bool ZeroItemsQuantities { get; set; }

        String NSCode { get; set; }

        String Level1Number { get; set; }

        String Level2Number { get; set; }

        String Level3Number { get; set; }

        String Level4Number { get; set; }

        String Level5Number { get; set; }

        bool OnlyNotFinished { get; set; }

        bool OnlyFamilyItems { get; set; }

        bool OnlyOptionals { get; set; }

        bool QuantityAmendmentSet { get; set; }

        bool WeightNotSet { get; set; }
    }
}
