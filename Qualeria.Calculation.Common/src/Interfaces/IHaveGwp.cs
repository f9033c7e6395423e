/*
 * GwpTotalValue is read-only and non-nullable. The other Gwp figures, the exclusion flag, the
 * source code and GwpEpdID are settable, and the numbers and flags are nullable.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveGwp
    {
        double GwpTotalValue { get; }

        double? GwpValue { get; set; }

        double? GwpHeatedValue { get; set; }

        double? GwpUnitFactor { get; set; }

        bool? GwpIsExcluded { get; set; }

        int? GwpSource { get; set; }

        String GwpEpdID { get; set; }
    }

}
