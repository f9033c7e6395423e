/*
 * Tag lookups over a calculation and over grouped filter results. TagFilter reads a calculation's
 * selected tags and resources directly, giving selected tags per object id and tags split by their
 * TargetType code. SimpleTagFilterResultSet indexes per-tag results in a dictionary and keeps a
 * set of all object ids for membership checks. SimpleTagFilterResult pairs one tag with its
 * tag/object pairs.
 */
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Calculation.Common.Utils.Tags
{
    public class TagFilter
    {
        public FilterAction FilterAction { get => _filterAction; set => _filterAction = value; }

        private FilterAction _filterAction;
        private readonly Dtos.Calculation _calculation;

        public TagFilter(Dtos.Calculation calculation, FilterAction filterAction)
        {
            _calculation = calculation;
            _filterAction = filterAction;
        }

        public IEnumerable<SelectedTag> GetSelectedTagsForObjectId(Guid id)
        {
            // The query is lazy, so it reflects the calculation's selected tags as they are when
            // enumerated.
            return _calculation.AllSelectedTags.Where(i => i.SelectedTag.ObjectID == id).Select(i => i.SelectedTag);
        }

        /// <summary>
        /// A null TargetType becomes -1, so tags without a target type match neither this property
        /// nor the next.
        /// </summary>
        public IEnumerable<Tag> SelectedPostTags => _calculation.AllSelectedTags.Select(t => t.Tag).Where(t => (t.TargetType ?? -1) == 8);
        public IEnumerable<Tag> SelectedResourceTags => _calculation.AllSelectedTags.Select(t => t.Tag).Where(t => (t.TargetType ?? -1) == 16);

        public IEnumerable<IResource> GetResources()
        {
            return _calculation.Resources;
        }
    }

    public class SimpleTagFilterResultSet
    {
        public SimpleTagFilterResultSet(IEnumerable<SimpleTagFilterResult> results, IEnumerable<Guid> allObjectIds)
        {
            Results = new Dictionary<Tag, SimpleTagFilterResult>();
            foreach (SimpleTagFilterResult r in results)
            {
                // Add throws if two results share a Tag under the dictionary's key equality.
                Results.Add(r.Tag, r);
            }
            // Duplicate ids collapse here, so Contains is a set lookup.
            AllObjectIds = new HashSet<Guid>(allObjectIds);
        }

        public IDictionary<Tag, SimpleTagFilterResult> Results { get; set; }
        public HashSet<Guid> AllObjectIds { get; set; }

        public bool Contains(Guid id)
        {
            return AllObjectIds.Contains(id);
        }

        public IEnumerable<Tag> GetTagsForObjectId(Guid id)
        {
            return Results.Where(i => i.Value.ObjectIds.Contains(id)).Select(g => g.Key).Distinct();
        }

        public IEnumerable<SelectedTag> GetSelectedTagsForObjectId(Guid id)
        {
            // This scans every detail of every result, so the cost grows with the total number of
            // tag/object pairs.
            return Results.SelectMany(r => r.Value.Details).Where(i => i.SelectedTag.ObjectID == id).Select(i => i.SelectedTag);
        }
        public IEnumerable<TagAndObjectId> GetTagsAndObjectId(Guid id)
        {
            // Distinct uses TagAndObjectId's default equality to drop repeats.
            return Results.SelectMany(r => r.Value.Details).Where(i => i.ObjectId == id).Distinct();
        }
    }

    public class SimpleTagFilterResult
    {
        public SimpleTagFilterResult(Tag tag, IEnumerable<TagAndObjectId> tags)
        {
            Tag = tag;
            // The object ids are copied into a list now, while Details keeps the given sequence
            // and is enumerated again on each read.
            ObjectIds = new List<Guid>(tags.Select(t => t.ObjectId));
            Details = tags;
        }
        public Tag Tag { get; set; }
        public IEnumerable<TagAndObjectId> Details { get; set; }
        public IEnumerable<Guid> ObjectIds { get; set; }
        public override bool Equals(object obj)
        {
            // Two results are equal when their Tags are equal; the hash below uses Tag.Id.
            return Tag.Equals(((SimpleTagFilterResult)obj).Tag);
        }

        public override int GetHashCode()
        {
            return Tag.Id.GetHashCode();
        }
    }
}
