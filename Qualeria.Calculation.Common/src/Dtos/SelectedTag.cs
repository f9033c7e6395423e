using Qualeria.Calculation.Common.Interfaces;
using System;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     An <see cref="AssignedTag"/> selected on one object, an item or an edge (twin of FastSelectedTag).
    /// </summary>
    public class SelectedTag : ISelectedTag
    {
        public Guid ID { get; set; }

        public Guid ObjectID { get; set; }

        public Guid GroupAssignedTagID { get; set; }

        public AssignedTag AssignedTag { get; set; }

        IAssignedTag ISelectedTag.AssignedTag => AssignedTag;

        public override bool Equals(object obj)
        {
            return obj is SelectedTag other && ID.Equals(other.ID);
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }
}
