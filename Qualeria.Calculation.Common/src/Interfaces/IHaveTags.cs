/*
 * Extends IIdentifiable with read-only tag views: all Tags, the SelectedTags, and a NoSelectedTags
 * flag for the empty case.
 */
using Qualeria.Utilities.Interfaces;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveTags : IIdentifiable
    {
        public bool NoSelectedTags { get; }

        public IEnumerable<ISelectedTag> Tags { get; }

        IEnumerable<ISelectedTag> SelectedTags { get; }
    }
}
