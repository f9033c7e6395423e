/*
 * Holds a tag that has an ID read from JSON under "Id", a name, a number and a nullable target
 * type, and each setter raises a change notification. DisplayName is computed from Number and
 * Name, so setting either of those also notifies DisplayName. Equality and hashing use ID only.
 */
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Utilities;
using Newtonsoft.Json;
using System;

namespace Qualeria.Calculation.Common.Fast.DTOs
{


    public class FastTag : DirtyNotifier, ITag
    {
        private string _name;
        private string _number;
        private int? _targetType;
        [JsonProperty("Id")]
        public Guid ID { get; set; }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                SendPropertyChanged("Name");
                // DisplayName has no setter of its own, so its notification is raised here;
                // without it, listeners would not learn that the combined text changed.
                RaisePropertyChanged(() => DisplayName);
            }
        }

        public string Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
                SendPropertyChanged("Number");
                RaisePropertyChanged(() => DisplayName);
            }
        }
        public int? TargetType
        {
            get { return _targetType; }
            set
            {
                _targetType = value;
                SendPropertyChanged("TargetType");
            }
        }

        public string DisplayName
        {
            get
            {
                // Number "12" and Name "Rent" give "12-Rent"; a null or empty Number gives Name
                // alone, which may itself be null.
                if (!string.IsNullOrEmpty(_number))
                {
                    return _number + "-" + _name;
                }
                else
                {
                    return _name;
                }
            }
        }
        public override bool Equals(object obj)
        {
            if (obj is FastTag)
            {
                return this.ID.Equals(((FastTag)obj).ID);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }
}
