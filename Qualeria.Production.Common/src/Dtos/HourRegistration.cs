/*
 * Records hours logged on a date against a production, optionally tied to an item and a user.
 * Number and name pairs for three levels, a chapter, a milestone and a post tag are kept as plain
 * strings. ExternalId and SyncDate hold an outside identifier and a nullable time.
 * Production.TotalHours adds up Hours over every registration in its list.
 */
using System;

namespace Qualeria.Production.Common.Dtos
{
    public class HourRegistration
    {
        public Guid Id { get; set; }

        public Guid ProductionId { get; set; }

        public float Hours { get; set; }

        public DateTime Date { get; set; }

        public Guid? ItemId { get; set; }

        public string Level1Number { get; set; }

        public string Level1Name { get; set; }

        public string Level2Number { get; set; }

        public string Level2Name { get; set; }

        public string Level3Number { get; set; }

        public string Level3Name { get; set; }

        public string ChapterName { get; set; }

        public string ChapterNumber { get; set; }

        public string MilestoneName { get; set; }

        public string MilestoneNumber { get; set; }

        public string PostTagName { get; set; }

        public string PostTagNumber { get; set; }

        public Guid? UserId { get; set; }

        public string UserName { get; set; }

        public string ExternalId { get; set; }

        public DateTime? SyncDate { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Gennemsnitspris inkl. tillæg pr. time
        /// </summary>
        public int? Multiplier { get; set; }
    }
}
