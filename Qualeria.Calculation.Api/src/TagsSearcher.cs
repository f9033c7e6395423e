using System.Collections.Generic;
using System.Linq;
using Qualeria.Calculation.Common.Dtos;

namespace Qualeria.Calculation.Api
{
    public class TagsSearcher
    {
        /// <summary>
        /// The calculation whose tags are listed
        /// </summary>
        public Qualeria.Calculation.Common.Dtos.Calculation Calculation { get; set; }

        public TagsSearcher(Qualeria.Calculation.Common.Dtos.Calculation calculation)
        {
            Calculation = calculation;
        }

        /// <summary>
        /// Gets every tag selected somewhere in the calculation, once each, ordered by number
        /// </summary>
        public IEnumerable<Tag> GetAllUsedTags()
        {
            return Calculation.AllSelectedTags.Select(t => t.Tag).Distinct().OrderBy(t => t.Number).ToList();
        }
    }
}
