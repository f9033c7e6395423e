using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Dtos
{
    public class GroupedMarkupData
    {
        /// <summary>
        /// Markups för Kapitel
        /// </summary>
        public Dictionary<string, MarkupItemDto> Chapters { get; set; }

        /// <summary>
        /// Markups för Bygg-delar
        /// </summary>
        public Dictionary<string, MarkupItemDto> BuildingParts { get; set; }

        /// <summary>
        /// Markups för Vånings-nivåer
        /// </summary>
        public Dictionary<string, MarkupItemDto> Floors { get; set; }

        /// <summary>
        /// Konstruktor som initierar listorna
        /// </summary>
        public GroupedMarkupData()
        {
            Chapters = new Dictionary<string, MarkupItemDto>();
            BuildingParts = new Dictionary<string, MarkupItemDto>();
            Floors = new Dictionary<string, MarkupItemDto>();
        }
    }
}
