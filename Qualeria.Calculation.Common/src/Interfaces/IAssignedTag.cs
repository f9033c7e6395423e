using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// A tag placed in a tag group; selected tags point at it.
    /// </summary>
    public interface IAssignedTag
    {
        Guid ID { get; set; }
        Guid TagGroupID { get; set; }
        Guid TagID { get; set; }
        ITagGroup TagGroup { get; set; }
        ITag Tag { get; set; }
    }
}
