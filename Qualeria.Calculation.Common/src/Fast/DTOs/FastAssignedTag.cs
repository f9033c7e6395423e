/*
 * Links a tag to its tag group, with the JSON names GroupId, TagId and Group mapped onto
 * TagGroupID, TagID and TagGroup. Instances compare and hash by ID alone.
 */
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Utilities;
using Newtonsoft.Json;
using System;


namespace Qualeria.Calculation.Common.Fast.DTOs
{

    public class FastAssignedTag : DirtyNotifier, IAssignedTag
    {

        public System.Guid ID { get; set; }

        [JsonProperty("GroupId")]
        public Guid TagGroupID { get; set; }
        [JsonProperty("TagId")]
        public Guid TagID { get; set; }

        [JsonProperty("Group")]
        public ITagGroup TagGroup { get; set; }
        public ITag Tag { get; set; }

        public override bool Equals(object obj)
        {
            // Equality looks only at ID, so two assignments with the same ID but different tags or
            // groups are equal.
            if (obj is FastAssignedTag)
            {
                return this.ID.Equals(((FastAssignedTag)obj).ID);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }
}
