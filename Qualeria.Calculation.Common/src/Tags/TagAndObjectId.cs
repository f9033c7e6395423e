/*
 * Links one assigned tag to one object, along with the tag and its group details. Two instances
 * are equal when both AssignedTagId and ObjectId match, whatever their Tag, SelectedTag or group
 * fields hold.
 */
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Utilities;

using System;

namespace Qualeria.Calculation.Common.Tags
{
	public class TagAndObjectId
    {
        public ITag Tag { get; set; }

		public ISelectedTag SelectedTag { get; set; }

	    public Guid AssignedTagId { get; set; }

	    public Guid ObjectId { get; set; }

        public Guid GroupId { get; set; }

        public string GroupName { get; set; }

        public string GroupDesc { get; set; }

        public override bool Equals(object obj)
            {
            var other = obj as TagAndObjectId;

            return other != null && AssignedTagId == other.AssignedTagId && ObjectId == other.ObjectId;
            }

        public override int GetHashCode()
            {
            // The hash is computed from only AssignedTagId and ObjectId, the two fields that
            // Equals compares.
            return AssignedTagId.GetCombinedHashCode(ObjectId);
            }
    }
}
