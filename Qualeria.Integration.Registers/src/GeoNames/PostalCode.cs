/*
 * Data holder pairing a postal code with its place name.
 */
namespace Qualeria.Integration.Registers.GeoNames
{
    public class PostalCode
    {
        public string postalcode { get; set; }
        public string placeName { get; set; }
    }
}
