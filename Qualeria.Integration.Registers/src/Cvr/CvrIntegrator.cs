/*
 * Queries a company lookup API with a GET request and deserialises the JSON body into CvrResult.
 * The query string carries the country, plus the search term under the parameter named by the
 * search type. The request and response are kept in public properties on the instance, so each
 * Search call overwrites them. Number and phone checks are passed through to a private
 * CvrValidator.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace Qualeria.Integration.Registers.Cvr
{
    public class CvrIntegrator
    {
        private readonly CvrValidator _validator = new CvrValidator();
        public string BaseUri { get; set; } = "http://cvrapi.dk/api";
        private const string CompanyName = "Sample Vendor";
        private const string ProjectName = "SmartKalk";
        private const string ContactName = "Example Contact";
        private const string ContactInfo = "contact@vendor.example";

        public RestClient Client { get; set; } = new RestClient();
        public RestRequest Request { get; set; }
        public RestResponse Response { get; set; }

        public async Task<CvrResult> Search(string searchText, CvrCountry country, CvrSearchType searchtype = CvrSearchType.name)
        {
            if (string.IsNullOrWhiteSpace(searchText))
                return null;

            // Example: searchText "A/S Foo", DK and name give "?country=DK&name=A%2FS%20Foo" after
            // BaseUri.
            var requestUri = $"{BaseUri}?country={country}&{searchtype}={Uri.EscapeDataString(searchText)}";

            var userAgent = $"{CompanyName} - {ProjectName}";
            if (!string.IsNullOrWhiteSpace(ContactName) && !string.IsNullOrWhiteSpace(ContactInfo))
            {
                userAgent = $"{CompanyName} - {ProjectName} - {ContactName} {ContactInfo}";
            }

            Request = new RestRequest(requestUri, Method.Get);
            Request.AddHeader("User-Agent", userAgent);

            try
            {
                Response = await Client.ExecuteAsync(Request);

                // Status codes are not checked and whatever Content holds is deserialised; blank
                // input or any exception gives null.
                if (Response == null)
                    return null;

                return JsonConvert.DeserializeObject<CvrResult>(Response.Content);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool IsValidCompanyNumber(string orgNo, CvrCountry country)
        {
            return _validator.IsValidCompanyNumber(orgNo, country);
        }

        public bool IsValidPhoneNumber(string phone, CvrCountry country)
        {
            return _validator.IsValidPhoneNumber(phone, country);
        }
    }
}
