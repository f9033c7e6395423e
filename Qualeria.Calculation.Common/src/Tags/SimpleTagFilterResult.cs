/*
 * Indexes tag filter results by tag and answers lookups by object id. Each SimpleTagFilterResult
 * holds one tag, its tag-and-object details, and the object ids taken from those details. The set
 * keys the results by tag and keeps a separate id set for membership checks. Every query except
 * Contains scans all results.
 */
using Qualeria.Calculation.Common.Interfaces;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Calculation.Common.Tags
{
	public class SimpleTagFilterResultSet
    {
		public IDictionary<ITag, SimpleTagFilterResult> Results { get; set; }
		public HashSet<Guid> AllObjectIds { get; set; }

		public SimpleTagFilterResultSet(IEnumerable<SimpleTagFilterResult> results, IEnumerable<Guid> allObjectIds)
        {
			Results = new Dictionary<ITag, SimpleTagFilterResult>();
			foreach (var r in results)
            {
				// Add throws ArgumentException when two results have equal tags, so each tag may
				// appear only once.
				Results.Add(r.Tag, r);
            }
            // The caller supplies AllObjectIds rather than it being collected from the results, so
            // Contains can be true for an id that has no tags.
            AllObjectIds = new HashSet<Guid>(allObjectIds);
		}

		public bool Contains(Guid id)
        {
			return AllObjectIds.Contains(id);
        }

		public IEnumerable<ITag> GetTagsForObjectId(Guid id)
        {
			return Results.Where(i => i.Value.ObjectIds.Contains(id)).Select(g => g.Key).Distinct();
        }

		public IEnumerable<ISelectedTag> GetSelectedTagsForObjectId(Guid id)
		{
			return Results.SelectMany(r => r.Value.Details).Where(i => i.SelectedTag.ObjectID == id).Select(i => i.SelectedTag);
		}

		public IEnumerable<TagAndObjectId> GetTagsAndObjectId(Guid id)
        {
			// Distinct uses TagAndObjectId equality. Details with the same AssignedTagId and
			// ObjectId collapse to one, even when they come from different tags.
			return Results.SelectMany(r => r.Value.Details).Where(i => i.ObjectId == id).Distinct();
        }
	}

	public class SimpleTagFilterResult
    {
		public ITag Tag { get; set; }
        public IEnumerable<TagAndObjectId> Details { get; set; }
        public IEnumerable<Guid> ObjectIds { get; set; }

        public SimpleTagFilterResult(ITag tag, IEnumerable<TagAndObjectId> tags)
        {
            Tag = tag;
            // ObjectIds is copied into a list once, but Details keeps the sequence as passed. A
            // lazy query given here is therefore enumerated again on each later use.
            ObjectIds = new List<Guid>(tags.Select(t => t.ObjectId));
            Details = tags;
        }

        public override bool Equals(object obj)
        {
            return Tag.Equals(((SimpleTagFilterResult)obj).Tag);
        }

        public override int GetHashCode()
        {
            return Tag.ID.GetHashCode();
        }
    }
}
