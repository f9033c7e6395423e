/*
 * Records an origin ID together with a nullable OriginIDIsPriceBank flag.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IOrigin
    {
        Guid OriginID { get; set; }

        bool? OriginIDIsPriceBank { get; set; }
    }
}
