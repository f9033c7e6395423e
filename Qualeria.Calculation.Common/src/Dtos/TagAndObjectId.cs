using Qualeria.Utilities;
using System;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     A tag selected on an object, with its group, as the API reads it for a <see cref="Calculation"/>
    ///     (the Dtos twin of Tags.TagAndObjectId). Two are equal when both the assigned tag and the object are.
    /// </summary>
    public class TagAndObjectId
    {
        public Tag Tag { get; set; }

        public SelectedTag SelectedTag { get; set; }

        public Guid AssignedTagId { get; set; }

        public Guid ObjectId { get; set; }

        public Guid GroupId { get; set; }

        public string GroupName { get; set; }

        public string GroupDesc { get; set; }

        public override bool Equals(object obj)
        {
            return obj is TagAndObjectId other && AssignedTagId == other.AssignedTagId && ObjectId == other.ObjectId;
        }

        public override int GetHashCode()
        {
            return AssignedTagId.GetCombinedHashCode(ObjectId);
        }
    }
}
