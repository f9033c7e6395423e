/*
 * A tag group record with a name, a description and an optional integer type.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ITagGroup
    {
        Guid ID { get; set; }

        string Name { get; set; }

        string Description { get; set; }

        int? TagGroupType { get; set; }
    }
}
