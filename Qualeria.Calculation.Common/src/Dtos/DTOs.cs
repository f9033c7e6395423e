/*
 * Plain data shapes for a project: identifying and status fields, a customer and contact name, a
 * building address, and summaries of the calculations under it. Only the project constructor holds
 * any logic.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Dtos
{
    public class Project
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string CustomerName { get; set; }
        public string ContactName { get; set; }
        public Address BuildingAddress { get; set; }
        public List<CalculationListItemDto> Calculations { get; set; }

        public Project()
        {
            // The address and list start out empty so callers can fill them without null checks.
            // The setters are public, so either can still be replaced with null later.
            BuildingAddress = new Address();
            Calculations = new List<CalculationListItemDto>();
        }
    }

    public class Address
    {
        public string StreetAddress { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
    }

    public class CalculationListItemDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The project id is nullable, so a list item may carry no project id.
        /// </summary>
        public Guid? ProjectId { get; set; }
        public string ProjectNumber { get; set; }
        public string ProjectName { get; set; }
        public decimal SalesPrice { get; set; }
        public double ManHours { get; set; }
    }

}
