using System;

namespace Qualeria.Production.Common.Dtos
{
    public class GanttItem
    {
        public Guid Id { get; set; }

        /// <summary>
        /// The Id of the calculation item placed in the group
        /// </summary>
        public Guid ItemId { get; set; }

        public GanttGroup Group { get; set; }

        public DateTime? StartTime { get; set; }
    }
}
