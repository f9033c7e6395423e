/*
 * Holds a single settable calculation identifier and nothing else.
 */
#region

using System;

#endregion

namespace Qualeria.Calculation.Common.Dtos
{
    public class RootSumsUpdated
    {
        public Guid CalculationId { get; set; }
    }
}
