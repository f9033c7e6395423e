/*
 * Holds a tag group with an ID read from JSON under "Id", a name, a description and a nullable
 * group type. Each of the three setters stores its value and raises a change notification by
 * property name. Groups compare and hash by ID only.
 */
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Utilities;
using Newtonsoft.Json;
using System;

namespace Qualeria.Calculation.Common.Fast.DTOs
{

    public class FastTagGroup : DirtyNotifier, ITagGroup
    {
        [JsonProperty("Id")]
        public Guid ID { get; set; }
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // The notification fires on every assignment, even of an unchanged value, because
                // the setters do not compare old and new values.
                SendPropertyChanged("Name");
            }
        }
        private string _desc;
        public string Description
        {
            get
            {
                return _desc;
            }
            set
            {
                _desc = value;
                SendPropertyChanged("Description");
            }
        }
        private int? _tagGroupType;
        public int? TagGroupType
        {
            get
            {
                return _tagGroupType;
            }
            set
            {
                _tagGroupType = value;
                SendPropertyChanged("TagGroupType");
            }
        }

        public override bool Equals(object obj)
        {
            // Only ID decides equality, so a renamed copy of a group still equals the original.
            if (obj is FastTagGroup)
            {
                return this.ID.Equals(((FastTagGroup)obj).ID);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }
}
