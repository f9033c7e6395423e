/*
 * Carries a project's id, name and number as plain settable properties.
 */
using System;

namespace Qualeria.Calculation.Common.Dtos
{
    public class ProjectListItemDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
    }
}
