/*
 * A settable string factor table ID and a graduation flag.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveFactorConnection
    {
        String FactorTableID { get; set; }
        bool IsGraduationEnabled { get; set; }
    }
}
