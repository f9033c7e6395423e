namespace Qualeria.Integration.Registers.GeoNames
{
    public class PostalCode
    {
        public string postalcode { get; set; }
        public string placeName { get; set; }
        public string countryCode { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
    }
}
