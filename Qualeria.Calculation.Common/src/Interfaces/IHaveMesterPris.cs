/*
 * Gives an implementer one settable string, MesterPrisID.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveMesterPris
    {
        String MesterPrisID { get; set; }
    }
}
