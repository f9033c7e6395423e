/*
 * Joins a tag to a tag group by their ids and also holds both objects. The explicit IAssignedTag
 * members map the interface's ID names onto Id, GroupId and TagId.
 */
using Qualeria.Calculation.Common.Interfaces;
using System;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     A <see cref="Tag"/> assigned to a <see cref="TagGroup"/> (twin of FastAssignedTag).
    /// </summary>
    public class AssignedTag : IAssignedTag
    {
        public Guid Id { get; set; }

        public Guid GroupId { get; set; }

        public Guid TagId { get; set; }

        public TagGroup Group { get; set; }

        public Tag Tag { get; set; }

        Guid IAssignedTag.ID
        {
            get => Id;
            set => Id = value;
        }

        Guid IAssignedTag.TagGroupID
        {
            get => GroupId;
            set => GroupId = value;
        }

        Guid IAssignedTag.TagID
        {
            get => TagId;
            set => TagId = value;
        }

        ITagGroup IAssignedTag.TagGroup
        {
            get => Group;
            // An ITagGroup that is not a TagGroup sets Group to null through the as cast instead
            // of throwing; the Tag setter below works the same way.
            set => Group = value as TagGroup;
        }

        ITag IAssignedTag.Tag
        {
            get => Tag;
            set => Tag = value as Tag;
        }
    }
}
