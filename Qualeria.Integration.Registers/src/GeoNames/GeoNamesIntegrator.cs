/*
 * Looks up one postal code through the GeoNames postalCodeLookupJSON endpoint with a five-second
 * timeout and returns the first match. Any failure, an unsuccessful response or an empty zip code
 * yields null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using RestSharp;
using System.Collections.Generic;

namespace Qualeria.Integration.Registers.GeoNames
{
    public class GeoNamesIntegrator
    {
        public static string BaseUrl { get; set; } = "http://api.geonames.org";

        public static PostalCode SearchZipCode(string country, string zipCode)
        {
            try
            {
                var url = BaseUrl;
                var options = new RestClientOptions(url) { BaseUrl = new Uri(url), Timeout = TimeSpan.FromMilliseconds(5000) };
                using var client = new RestClient(options);

                var request = new RestRequest("/postalCodeLookupJSON", Method.Get)
                        .AddQueryParameter("username", "GEONAMES_USERNAME");

                // An empty country falls back to the machine's current region code, such as "DK"
                // when the region is Denmark.
                if (string.IsNullOrEmpty(country))
                {
                    country = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                }

                // No request is sent without a zip code.
                if (!string.IsNullOrEmpty(zipCode))
                {
                    request.AddQueryParameter("country", country);
                    request.AddQueryParameter("postalcode", zipCode);

                    var response = client.Execute<RootObject>(request);

                    if (!response.IsSuccessful)
                        return null;

                    return response?.Data?.postalcodes?.FirstOrDefault();
                }

                return null;
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Wraps the postalcodes array of the response; it is a separate type from the BrReg RootObject
    /// of the same name.
    /// </summary>
    public class RootObject
    {
        public List<PostalCode> postalcodes { get; set; }
    }

}
