/*
 * Data holder for a street address, postal code and city.
 */
namespace Qualeria.Integration.Registers.Gs1
{
    public class Address
    {
        public string streetAddress { get; set; }
        public string postalCode { get; set; }
        public string city { get; set; }
    }
}
