using System;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    /// Contact
    /// </summary>
    public class Contact
    {
        /// <summary>
        /// Unique id
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Number
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// Primary name
        /// </summary>
        public string PrimaryName { get; set; }
        /// <summary>
        /// Secondary name
        /// </summary>
        public string SecondaryName { get; set; }
        /// <summary>
        /// Phone
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Global location number
        /// </summary>
        public string GlnNumber { get; set; }
        /// <summary>
        /// True if its a company
        /// </summary>
        public bool IsCompany { get; set; }
        /// <summary>
        /// Address
        /// </summary>
        public Address Address { get; set; }
    }
}
