/*
 * Holds one dated calendar entry for a production, linked by ProductionId and typed as either a
 * public holiday or a custom event.
 */
using System;

namespace Qualeria.Production.Common.Dtos
{
    public class CalendarEvent
    {
        public Guid Id { get; set; }

        public CalendarEventType Type { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public Guid ProductionId { get; set; }
    }

    public enum CalendarEventType
    {
        PublicHoliday,
        Custom
    }
}
