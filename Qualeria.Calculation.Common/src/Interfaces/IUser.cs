/*
 * A user reduced to a nullable Guid, so ID may be missing.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IUser
    {
        Guid? ID { get; set; }
    }
}
