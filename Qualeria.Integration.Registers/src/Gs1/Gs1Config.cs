/*
 * Holds the GS1 endpoints, scope and client credentials that Gs1Integrator reads, plus the result
 * types its lookups return. The credentials are delegates, so their values are produced only when
 * a token is requested.
 */
using System;
using System.Collections.Generic;

namespace Qualeria.Integration.Registers.Gs1
{
    public class Gs1Config
    {
        private string _apiBaseUrl;
        private string _gs1TokenUrl;
        private string _gs1Scope;
        /// <summary>
        /// GetToken invokes these on every new client-credentials request, so they must be set
        /// before the first authentication.
        /// </summary>
        private Func<String> _clientId;
        private Func<String> _clientSecret;
        public string ApiBaseUrl { get { return _apiBaseUrl; } set { _apiBaseUrl = value; } }
        public string TokenUrl { get { return _gs1TokenUrl; } set { _gs1TokenUrl = value; } }
        public string Scope { get { return _gs1Scope; } set { _gs1Scope = value; } }
        public Func<String> ClientId { get { return _clientId; } set { _clientId = value; } }
        public Func<String> ClientSecret { get { return _clientSecret; } set { _clientSecret = value; } }

        public Gs1Config(string apiBaseUrl, string gs1TokenUrl, string gs1Scope, Func<string> clientId, Func<string> clientSecret)
        {
            _apiBaseUrl = apiBaseUrl;
            _gs1TokenUrl = gs1TokenUrl;
            _gs1Scope = gs1Scope;
            _clientId = clientId;
            _clientSecret = clientSecret;
        }
    }

    public class GlnSearchResult
    {
        /// <summary>
        /// Left null when Gs1Integrator finds nothing or the request fails.
        /// </summary>
        public IEnumerable<GlnEntry> Entries { get; set; }
        public bool TooManyEntries { get; set; }
    }

    public class GlnEntry
    {
        public string Name { get; set; }
        public string GLN { get; set; }
        public string StreetAddress { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string OrgNo { get; set; }
        public string Phone { get; set; }

        /// <summary>
        /// Joins the non-empty parts in a fixed order. Name "Acme", StreetAddress "Main St 1",
        /// ZipCode "0150", City "Town", GLN "7080000000001" and Phone "12345678" give "Acme, Main
        /// St 1, 0150 Town - GLN: 7080000000001 - Tlf: 12345678".
        /// </summary>
        public string DisplayName
        {
            get
            {
                var s = Name ?? "";
                if (!string.IsNullOrEmpty(StreetAddress))
                    s += ", " + StreetAddress;

                // Zip code and city appear only as a pair; if either is missing, both are left
                // out.
                if (!string.IsNullOrEmpty(ZipCode) && !string.IsNullOrEmpty(City))
                    s += $", {ZipCode} {City}";

                if (!string.IsNullOrEmpty(GLN))
                    s += " - GLN: " + GLN;

                if (!string.IsNullOrEmpty(OrgNo))
                    s += " - OrgNo: " + OrgNo;

                if (!string.IsNullOrEmpty(Phone))
                    s += " - Tlf: " + Phone;

                return s;
            }
        }
    }
}
