/*
 * A tag with a name, a number and an optional integer target type.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ITag
    {
        Guid ID { get; set; }

        string Name { get; set; }

        string Number { get; set; }

        int? TargetType { get; set; }
    }
}
