/*
 * Records a selected tag. The ObjectID and GroupAssignedTagID setters store the value and then
 * raise a change notification through the inherited SendPropertyChanged. ID and AssignedTag are
 * plain properties that raise no notification. Equality and hashing use ID only.
 */
namespace Qualeria.Calculation.Common.Fast.DTOs 
{
    using Qualeria.Calculation.Common.Interfaces;
    using Qualeria.Utilities;
    using System;

    public class FastSelectedTag : DirtyNotifier, ISelectedTag
    {
        public Guid ID { get; set; }
        public readonly System.Guid ObjectId;

        private Guid _objectId;
        private Guid _groupAssignedTagID;
        public Guid ObjectID
        {
            get { return _objectId; }
            set
            {
                _objectId = value;
                // The notification is raised on every set, even when the new value equals the old
                // one, because the setter does no comparison.
                SendPropertyChanged(nameof(ObjectID));
            }
        }
        public Guid GroupAssignedTagID
        {
            get { return _groupAssignedTagID; }
            set
            {
                _groupAssignedTagID = value;
                SendPropertyChanged(nameof(GroupAssignedTagID));
            }
        }
        public IAssignedTag AssignedTag { get; set; }

        public readonly ISelectedTag SelectedTag;

        public override bool Equals(object obj)
        {
            if (obj is FastSelectedTag)
            {
                return this.ID.Equals(((FastSelectedTag)obj).ID);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }
}
