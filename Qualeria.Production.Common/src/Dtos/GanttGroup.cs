using System;
using System.Collections.Generic;

namespace Qualeria.Production.Common.Dtos
{
    public class GanttGroup
    {
        public Guid Id { get; set; }

        public GanttProject GanttProject { get; set; }

        public string Name { get; set; }

        public float Workers { get; set; }

        public float HoursPerDay { get; set; }

        /// <summary>
        /// If true, StartDate cannot be changed by outside forces
        /// Start date can be changed normally within the Gantt View
        /// </summary>
        public bool IsStartDateFixed { get; set; }

        public DateTime StartDate { get; set; }

        /// <summary>
        /// If true, EndDate cannot be changed by outside forces
        /// End date can be changed normally within the Gantt View
        /// </summary>
        public bool IsEndDateFixed { get; set; } = false;

        public DateTime EndDate { get; set; }

        public List<GanttGroup> InGroups { get; set; }

        public List<GanttGroup> OutGroups { get; set; }

        public List<GanttItem> Items { get; set; }

        /// <summary>
        /// A sorting attribute to indicate the display order of the GanttGroup in comparison to the it siblings
        /// </summary>
        public int Order { get; set; }

        public GanttProjectType Type { get; set; }

        public double TimeConsumption { get; set; }

        public double DaysRequired { get; set; }

        public GanttGroup()
        {
            this.Id = Guid.NewGuid();
            InGroups = new List<GanttGroup>();
            OutGroups = new List<GanttGroup>();
            Items = new List<GanttItem>();
        }
    }
}
