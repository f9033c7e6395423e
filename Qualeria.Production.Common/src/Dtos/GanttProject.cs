/*
 * Collects the GanttGroup entries of one project for a production, with scheduling defaults such
 * as hours per day and workers per group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Production.Common.Dtos
{
    public class GanttProject
    {
        public Guid Id { get; set; }

        public Guid ProductionId { get; set; }

		public string Name { get; set; }

		public GanttProjectType Type { get; set; }
		

		public List<GanttGroup> Groups { get; set; }

		public double HoursPerDay { get; set; }

        public double WorkersPerGroup { get; set; }

		public DateTime? StartDate { get; set; }

		public GanttProject()
		{
			this.Id = Guid.NewGuid();
			this.Groups = new List<GanttGroup>();
		}

		public GanttGroup GetGroup(Guid id)
		{
			// Scans Groups in order. Returns null when no group has the id, and the first match
			// when ids repeat.
			return this.Groups.FirstOrDefault(g => g.Id.Equals(id));
		}
	}
}
