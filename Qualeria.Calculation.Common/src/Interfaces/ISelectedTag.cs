/*
 * Links an assigned tag to an object; only ObjectID can be set here.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ISelectedTag
    {
        Guid GroupAssignedTagID { get; }

        Guid ID { get; }

        Guid ObjectID { get; set; }

        IAssignedTag AssignedTag { get; }
    }
}
