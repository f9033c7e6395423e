using Qualeria.Calculation.Common.Interfaces;
using System;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     The group a <see cref="Tag"/> is assigned to (twin of FastTagGroup). Groups are equal when their ids are.
    /// </summary>
    public class TagGroup : ITagGroup
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int? TagGroupType { get; set; }

        Guid ITagGroup.ID
        {
            get => Id;
            set => Id = value;
        }

        public override bool Equals(object obj)
        {
            return obj is TagGroup other && Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
