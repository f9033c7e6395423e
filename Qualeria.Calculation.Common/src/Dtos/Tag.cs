using Qualeria.Calculation.Common.Interfaces;
using System;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     A tag that can be selected on calculation items and edges (twin of FastTag). Tags are equal when their ids are.
    /// </summary>
    public class Tag : ITag
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public int? TargetType { get; set; }

        Guid ITag.ID
        {
            get => Id;
            set => Id = value;
        }

        public override bool Equals(object obj)
        {
            return obj is Tag other && Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
