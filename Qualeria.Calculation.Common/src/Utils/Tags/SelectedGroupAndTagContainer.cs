/*
 * Keeps selected tags grouped by tag group, keyed by TagGroup equality, with no duplicate tag
 * within a group. Adding a tag creates the group's list on first use, and queries return the
 * stored list, or an empty sequence for an unknown group.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Qualeria.Calculation.Common.Dtos;

namespace Qualeria.Calculation.Common.Utils.Tags
{
    public class SelectedGroupAndTagContainer
    {
        private Dictionary<TagGroup, List<Dtos.Tag>> _mapping;
        public IEnumerable<TagGroup> SelectedGroups => _mapping.Keys;
        /// <summary>
        /// Copied to an array on each read, so the result does not follow later additions.
        /// </summary>
        public IEnumerable<Guid> SelectedGroupIds => SelectedGroups.Select(g => g.Id).ToArray();

        /// <summary>
        /// Merges all groups' lists into a HashSet, so a tag chosen in several groups appears once;
        /// a new set is built on every read.
        /// </summary>
        public IEnumerable<Dtos.Tag> AllSelectedTags
        {
            get
            {
                HashSet<Dtos.Tag> set = new HashSet<Dtos.Tag>();
                foreach (var list in _mapping.Values)
                {
                    foreach (var tag in list)
                    {
                        set.Add(tag);
                    }
                }
                return set;
            }
        }
        public IEnumerable<Guid> AllSelectedTagIds => AllSelectedTags.Select(t => t.Id).ToArray();

        /// <summary>
        /// Returns the container's own list rather than a copy.
        /// </summary>
        public IEnumerable<Dtos.Tag> SelectedTags(TagGroup tagGroup)
        {
            if (_mapping.Keys.Contains(tagGroup))
            {
                return _mapping[tagGroup];
            }

            return Enumerable.Empty<Dtos.Tag>();
        }

        public IEnumerable<Dtos.Tag> SelectedTags(Guid tagGroupID)
        {
            // Finds the group by ID with a linear scan over the keys and takes the first match.
            var selectedGroup = _mapping.Keys.FirstOrDefault(a => a.Id == tagGroupID);
            if (selectedGroup != null)
            {
                return _mapping[selectedGroup];
            }

            return Enumerable.Empty<Dtos.Tag>();
        }

        public SelectedGroupAndTagContainer()
        {
            _mapping = new Dictionary<TagGroup, List<Dtos.Tag>>();
        }

        /// <summary>
        /// A tag already in the group's list is ignored; the check uses List.Contains, which relies
        /// on the tag's Equals.
        /// </summary>
        public void Add(TagGroup tagGroup, Dtos.Tag tag)
        {
            if (_mapping.Keys.Contains(tagGroup))
            {
                if (!_mapping[tagGroup].Contains(tag))
                {
                    _mapping[tagGroup].Add(tag);
                }
            }
            else
            {
                var list = new List<Dtos.Tag>();
                list.Add(tag);
                _mapping.Add(tagGroup,list);
            }
        }

        public void Add(TagGroup tagGroup, IEnumerable<Dtos.Tag> tags)
        {
            foreach (var tag in tags)
            {
                Add(tagGroup, tag);
            }
        }
    }
}
