/*
 * Pairs an article number with a list of resources; both constructors create the list, but the
 * setter still lets callers replace it.
 */
using Qualeria.Calculation.Common.Interfaces;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common
{
    public class GroupedResources
    {
        public string ArticleNumber { get; set; }
        public List<IResource> Items { get; set; }

        public GroupedResources()
        {
            Items = new List<IResource>();
        }

        /// <summary>
        /// Chaining to the parameterless constructor creates Items, so this one only sets the
        /// article number.
        /// </summary>
        public GroupedResources(string articleNumber)
            : this()
        {
            ArticleNumber = articleNumber;
        }
    }
}
