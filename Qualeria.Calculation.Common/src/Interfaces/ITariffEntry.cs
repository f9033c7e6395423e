/*
 * One row of a tariff table with code, name, unit and nullable cost figures. The display name,
 * display code and the header, information and title flags are read-only, so callers cannot set
 * them.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ITariffEntry
    {
        String A { get; set; }
        String Code { get; set; }
        double? Cost { get; set; }
        String DisplayCode { get; }
        String DisplayName { get; }
        String F { get; set; }
        bool IsHeader { get; }
        bool IsInformation { get; }
        bool IsTitle { get; }
        String Letter { get; set; }
        String Name { get; set; }
        double? Others { get; set; }
        double? SingleDwellingHouse { get; set; }
        String Unit { get; set; }
    }
}
