/*
 * Two settable string identifiers: BlueBeamID and GeometraID.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveQuantityConnection
    {
        String BlueBeamID { get; set; }
        String GeometraID { get; set; }
    }
}
