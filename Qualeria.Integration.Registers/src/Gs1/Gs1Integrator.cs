/*
 * Talks to the GS1 location API in two steps: a client-credentials token from TokenUrl is
 * exchanged at ApiBaseUrl for an access JWT, which is then sent as a bearer token on lookups. The
 * access token lives in a static field and is therefore shared by every instance, while the
 * client-credentials token and IsAuthenticated belong to one instance. GetDetails fetches a single
 * location by GLN. Search either delegates to GetDetails for a full 13-digit GLN or posts a
 * filtered list query, and both turn each Item into a GlnEntry. The classes at the top mirror the
 * JSON of those responses.
 */
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;

namespace Qualeria.Integration.Registers.Gs1
{
    public class Coordinates
    {
        public string srid { get; set; }
        public string y { get; set; }
        public string x { get; set; }
    }

    /// <summary>
    /// Paging data of the list response; Search reads only items, so at most one page comes back.
    /// </summary>
    public class Info
    {
        public List<Ordering> ordering { get; set; }
        public int pageSize { get; set; }
        public int count { get; set; }
        public bool canHaveMoreData { get; set; }
        public List<string> nextPageOffset { get; set; }
    }


    /// <summary>
    /// One GLN location record; GetEntry copies its id into GlnEntry.GLN.
    /// </summary>
    public class Item
    {
        public string id { get; set; }
        public string status { get; set; }
        public string stage { get; set; }
        public string companyPrefixId { get; set; }
        public int accountId { get; set; }
        public string accountName { get; set; }
        public OwnerCompany ownerCompany { get; set; }
        public DateTime createdAtTimeUtc { get; set; }
        public DateTime deactivatedDateTime { get; set; }
        public DateTime lastModifiedAtTimeUtc { get; set; }
        public bool isLocked { get; set; }
        public bool isVisible { get; set; }
        public LocationInfo locationInfo { get; set; }
        public string concurrencyToken { get; set; }
    }

    public class LocationInfo
    {
        public List<string> glnTypes { get; set; }
        public List<object> locationTypes { get; set; }
        public string name { get; set; }
        public Address address { get; set; }
        public string companyNum { get; set; }
        public string companyName { get; set; }
        public string organizationForm { get; set; }
        public bool isThirdPartyWarehouse { get; set; }
        public string phoneNumber { get; set; }
        public List<object> partyRoleCodes { get; set; }
        public int version { get; set; }
        public DateTime validFromTimeUtc { get; set; }
    }

    public class Ordering
    {
        public string by { get; set; }
        public string direction { get; set; }
    }

    public class OwnerCompany
    {
        public int id { get; set; }
        public string gln { get; set; }
        public string externalId { get; set; }
        public string name { get; set; }
        public string vat { get; set; }
        public string organizationForm { get; set; }
    }

    public class Result
    {
        public Info info { get; set; }
        public List<Item> items { get; set; }
    }

    /// <summary>
    /// Body of Location/get, holding the one location found.
    /// </summary>
    public class GetGlnResult
    {
        public Item location { get; set; }
    }

    /// <summary>
    /// Body of Location/list/public; the list sits under Result.
    /// </summary>
    public class SearchResult
    {
        public Result Result { get; set; }
    }


    public class Gs1Integrator
    {
        /// <summary>
        /// Per-instance client-credentials token, reused for exchanges until its Expires time
        /// passes.
        /// </summary>
        private Token _token;
        /// <summary>
        /// Static, so a token exchanged by one instance is reused by all others until its exp claim
        /// passes.
        /// </summary>
        private static string _accessToken;
        public bool IsAuthenticated { get; set; }

        public Gs1Config Config { get; set; }

        public Gs1Integrator(Gs1Config config)
        {
            Config = config;
        }

        /// <summary>
        /// Returns a still-valid cached access token as is. Otherwise it gets a new
        /// client-credentials token only if the current one is missing or expired, then always
        /// exchanges it for a new access token. Errors from either step are thrown to the caller.
        /// </summary>
        public async Task<string> Authenticate()
        {
            if (!string.IsNullOrEmpty(_accessToken))
            {
                // ValidTo comes from the JWT's exp claim in UTC; the token is only parsed here,
                // not verified.
                var jwt = new JwtSecurityToken(_accessToken);
                if (jwt.ValidTo > DateTime.UtcNow)
                {
                    return _accessToken;
                }
                else
                {
                    // Token has expired, need to re-authenticate
                    _accessToken = null;
                }
            }

            // Expires is local time set when the token was deserialised, so it is compared with
            // DateTime.Now rather than UtcNow.
            if (_token == null || _token.Expires.Value < DateTime.Now)
                _token = await GetToken();

            _accessToken = await GetAccessToken(_token);

            return _accessToken;
        }

        /// <summary>
        /// Posts the client-credentials token with purpose AccessToken and marks the instance
        /// authenticated on success. On failure it throws, so IsAuthenticated stays unchanged.
        /// </summary>
        private async Task<string> GetAccessToken(Token token)
        {
            using var client = new RestClient(Config.ApiBaseUrl);

            var req = new RestRequest($"Token/ExchangeToken", Method.Post)
                .AddJsonBody(new { token = token.access_token, purpose = "AccessToken" });

            var response = await client.ExecuteAsync<ExchangeToken>(req);

            if (response.IsSuccessful && response.Data != null)
            {
                IsAuthenticated = true;
                return response.Data.accessToken;
            }

            throw new Exception("Failed to exchange token with GS1");
        }

        /// <summary>
        /// Requests a token as a form-encoded POST to TokenUrl with the client-credentials grant,
        /// invoking the credential delegates here.
        /// </summary>
        private async Task<Token> GetToken()
        {
            using var client = new RestClient(Config.TokenUrl);

            var req = new RestRequest("", Method.Post);
            req.AddHeader("Content-Type", @"application/x-www-form-urlencoded");
            req.AddParameter("grant_type", "client_credentials", true);
            req.AddParameter("client_id", Config.ClientId(), true);
            req.AddParameter("client_secret", Config.ClientSecret(), true);
            req.AddParameter("scope", Config.Scope, true);

            var response = await client.ExecuteAsync<Token>(req);

            if (response.IsSuccessful && response.Data != null)
            {
                return response.Data;
            }

            throw new Exception("Failed to authenticate with GS1");
        }

        public async Task<GlnSearchResult> GetDetails(long gln)
        {
            // While IsAuthenticated is false this runs on every call, and Authenticate may just
            // return the shared cached token without setting the flag.
            if (!IsAuthenticated || string.IsNullOrEmpty(_accessToken) || new JwtSecurityToken(_accessToken).ValidTo <= DateTime.UtcNow)
            {
                await Authenticate();
            }

            using var client = new RestClient(new RestClientOptions(Config.ApiBaseUrl)
            {
                Authenticator = new JwtAuthenticator(_accessToken)
            });

            // The GLN is written in decimal with no padding, so 7080000000001 gives the path
            // Location/get/7080000000001.
            var req = new RestRequest("Location/get/{gln}", Method.Get)
                .AddUrlSegment("gln", gln.ToString(), true);

            var response = await client.ExecuteAsync<GetGlnResult>(req);

            if (response.IsSuccessful)
            {
                if (response.Data?.location != null)
                {
                    var location = response.Data.location;
                    return new GlnSearchResult
                    {
                        Entries = new List<GlnEntry> { GetEntry(location) }
                    };
                }
            }

            return new GlnSearchResult();
        }

        /// <summary>
        /// Requires locationInfo to be present; a missing address leaves street, zip code and city
        /// null.
        /// </summary>
        private static GlnEntry GetEntry(Item location)
        {
            return new GlnEntry
            {
                GLN = location.id,
                Name = location.locationInfo.name,
                OrgNo = location.locationInfo.companyNum,
                StreetAddress = location.locationInfo.address?.streetAddress,
                ZipCode = location.locationInfo.address?.postalCode,
                City = location.locationInfo.address?.city,
                Phone = location.locationInfo.phoneNumber,
            };
        }

        /// <summary>
        /// Only a GLN of exactly 13 digits, such as 7080000000001, becomes a detail lookup; a
        /// shorter number such as 708000 becomes a StartsWith filter on CompanyPrefixId. Name, org
        /// number and city become StartsWith filters when non-empty, and empty ones are sent as
        /// null.
        /// </summary>
        public async Task<GlnSearchResult> Search(long? gln, string name, string orgNo, string city)
        {
            if (!IsAuthenticated || string.IsNullOrEmpty(_accessToken) || new JwtSecurityToken(_accessToken).ValidTo <= DateTime.UtcNow)
            {
                await Authenticate();
            }

            using var client = new RestClient(new RestClientOptions(Config.ApiBaseUrl)
            {
                Authenticator = new JwtAuthenticator(_accessToken)
            });

            if (gln.HasValue && gln.Value.ToString().Length == 13)
            {
                return await GetDetails(gln.Value);
            }

            var req = new RestRequest("Location/list/public", Method.Post)
                .AddJsonBody(new
                {
                    filters = new
                    {
                        CompanyPrefixId = (gln == null) ? null : new { value = gln.Value, @operator = "StartsWith" },
                        ExternalId = (!string.IsNullOrEmpty(orgNo)) ? new { value = orgNo, @operator = "StartsWith" } : null,
                        Name = (!string.IsNullOrEmpty(name)) ? new { value = name, @operator = "StartsWith" } : null,
                        City = (!string.IsNullOrEmpty(city)) ? new { value = city, @operator = "StartsWith" } : null,
                    },
                    PageSize = 100,
                    sortOptions = new object[]
                    {
                        new { by = "CompanyPrefixId", direction = "ASC" }
                    }
                });

            var response = await client.ExecuteAsync<SearchResult>(req);

            // Every returned item becomes an entry, in response order; on failure or a missing
            // Result, Entries is null.
            if (response.IsSuccessful)
            {
                if (response.Data?.Result != null)
                {
                    return new GlnSearchResult
                    {
                        Entries = response.Data.Result.items.Select(l => GetEntry(l)).ToList()
                    };
                }
            }

            return new GlnSearchResult();
        }
    }
}
