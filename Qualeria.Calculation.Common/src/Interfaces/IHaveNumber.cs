/*
 * Exposes an item's number as a string together with structured NumberDetails, an optional
 * building type ID, building part and trade numbers, and read-only numbers for levels one to
 * three.
 */
using System;
using Qualeria.Calculation.Common.Format;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveNumber
    {
        string Number { get; set; }

        NumberDetails NumberDetails { get; set; }

        Guid? BuildingTypeID { get; set; }

        string BuildingPartNumber { get; set; }

        string TradeNr { get; set; }

        public string Level1Number { get; }

        public string Level2Number { get; }

        public string Level3Number { get; }
    }
}
