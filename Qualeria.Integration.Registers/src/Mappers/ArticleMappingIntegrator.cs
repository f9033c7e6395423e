/*
 * Calls an article mapping REST service through RestSharp to read mappings for a supplier or an
 * article, and to add, delete, report and validate mappings. SetConfig must run before any call,
 * because every method builds a fresh client from the static URL and basic-auth credentials it
 * stores. The customer id it stores is sent as a header only by the two read calls. Each method
 * catches exceptions and turns them into null or false, so such a result covers both a network
 * error and a rejected request. Only AddMappingAsync logs the exception. The static fields are
 * shared by every caller in the process.
 */
using System;
using System.Collections.Generic;
using RestSharp;
using RestSharp.Authenticators;
using Qualeria.Utilities;
using static Qualeria.Integration.Registers.Mappers.Dtos;
using System.Net.Http;
using System.Threading.Tasks;

namespace Qualeria.Integration.Registers.Mappers
{
    public class ArticleMappingIntegrator
    {
        /// <summary>
        /// Static settings shared by all calls, null until SetConfig runs.
        /// </summary>
        private static string? _url = null;
        private static string? _username = null;
        private static string? _password = null;
        private static string? _customerId = null;
        /// <summary>
        /// Stores the base URL, the basic-auth user and password, and the customer id.
        /// </summary>
        public static void SetConfig(string url, string username, string password, string customerId)
        {
            _url = url;
            _username = username;
            _password = password;
            _customerId = customerId;
        }

        /// <summary>
        /// Changes only the customer id; the URL and credentials stay as SetConfig left them.
        /// </summary>
        public static void SetCustomerId(string customerId)
        {
            _customerId = customerId;
        }

        /// <summary>
        /// Builds a new client for each call, with basic authentication and a timeout in
        /// milliseconds that defaults to 10 s.
        /// </summary>
        private static RestClient GetClient(int timeout = 10000)
        {
            try
            {
                var mappingUrl = _url;
                var options = new RestClientOptions
                {
                    BaseUrl = new Uri(mappingUrl!),
                    Timeout = TimeSpan.FromMilliseconds(timeout),
                    Authenticator = new HttpBasicAuthenticator(_username, _password)
                };
                return new RestClient(options);

            }
            catch
            {
                // A null or malformed _url makes the Uri constructor throw. The caller then gets a
                // null client, fails inside its own try and returns null or false.
                return null;
            }
        }



        /// <summary>
        /// Henter artikkelmappinger basert på valgte filtre
        /// </summary>
        public static List<ArticleMappingDto> GetMappingsForSupplier(string articleSource, string supplierIdentifier, string articleNumber)
        {
            try
            {
                using var client = GetClient();
                // The braced placeholders are filled by the AddUrlSegment calls below.
                var request = new RestRequest("mapping/source/{articleSource}/supplier/{supplierIdentifier}/article/{articleNumber}", Method.Get);
                request.AddUrlSegment("articleSource", articleSource);
                request.AddUrlSegment("supplierIdentifier", supplierIdentifier);
                request.AddUrlSegment("articleNumber", articleNumber);
                // Here the customer id travels in a header, whereas the add calls carry it in the
                // body built by CreateMappingDto.
                request.AddHeader("customerId", _customerId!);
                var response = client.Execute<List<ArticleMappingDto>>(request);
                // Any unsuccessful response gives null rather than an empty list.
                if (!response.IsSuccessful)
                {
                    return null;
                }
                return response.Data;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Henter artikkelmappinger basert på valgte filtre
        /// </summary>
        public static async Task<List<ArticleMappingDto>?> GetMappingsForArticleAsync(string articleSource, string articleNumber, string articleUnit)
        {
            try
            {
                using var client = GetClient();
                // An empty unit counts as no unit, so the shorter route is used and no unit
                // segment is added. For example, source "x", article "123" and unit "" request
                // mapping/source/x/article/123.
                var isUnitNull = string.IsNullOrEmpty(articleUnit);
                var request = new RestRequest(isUnitNull ? "mapping/source/{articleSource}/article/{articleNumber}" : "mapping/source/{articleSource}/article/{articleNumber}/unit/{articleUnit}", Method.Get);
                request.AddUrlSegment("articleSource", articleSource);
                request.AddUrlSegment("articleNumber", articleNumber);
                if (!isUnitNull)
                    request.AddUrlSegment("articleUnit", articleUnit);

                request.AddHeader("customerId", _customerId!);
                // Unlike in AddMappingAsync, an exception here is swallowed without being logged.
                var response = await client.ExecuteAsync<List<ArticleMappingDto>>(request);
                if (!response.IsSuccessful)
                {
                    return null;
                }
                return response.Data;
            }
            catch
            {
                return null;
            }
        }

        public static bool AddMapping(CreateArticleMappingDto mapping)
        {
            try
            {
                using var client = GetClient();
                var request = new RestRequest("mapping/add", Method.Post);
                // Stamps the creation time in UTC on the caller's object, replacing any value it
                // held.
                mapping.CreatedDate = System.DateTime.UtcNow;
                request.AddJsonBody(mapping);
                var response = client.Execute(request);
                return response.IsSuccessful;
            }
            catch
            {
                return false;
            }
        }

        public static async Task<bool> AddMappingAsync(CreateArticleMappingDto mapping)
        {
            try
            {
                using var client = GetClient();
                var request = new RestRequest("mapping/add", Method.Post);
                mapping.CreatedDate = System.DateTime.UtcNow;
                request.AddJsonBody(mapping);
                var response = await client.ExecutePostAsync(request);
                return response.IsSuccessful;
            }
            catch (Exception ex)
            {
                // Written to Error.log under the Qualeria folder before false is returned.
                FileUtils.LogError(ex, "Qualeria");
                return false;
            }
        }

        public static bool AddMappings(List<CreateArticleMappingDto> mappings)
        {
            try
            {
                using var client = GetClient();
                var request = new RestRequest("mapping/addMany", Method.Post);
                // Unlike the single adds, this does not stamp CreatedDate, so each DTO is sent as
                // given.
                request.AddJsonBody(mappings);
                var response = client.Execute(request);
                return response.IsSuccessful;
            }
            catch
            {
                return false;
            }
        }

        public static bool DeleteMapping(string customerId, long id)
        {
            try
            {
                using var client = GetClient();
                // The customer id comes from the argument, not from the configured one, and goes
                // in the path.
                var request = new RestRequest("mapping/{CustomerId}/{Id}", Method.Delete);
                request.AddUrlSegment("CustomerId", customerId);
                request.AddUrlSegment("Id", id);
                var response = client.Execute<DeleteResultDto>(request);
                // True only when the call succeeds and the body reports Deleted; a successful call
                // with no body gives false.
                return response.IsSuccessful ? (response.Data?.Deleted ?? false) : false;
            }
            catch
            {
                return false;
            }
        }

        public static bool ReportMappings(List<CreateMappingReportDto> reports)
        {
            try
            {
                // Reports get a 60 s timeout instead of the default 10 s.
                using var client = GetClient(60000);
                var request = new RestRequest("mapping/report", Method.Post);
                request.AddJsonBody(reports);
                var response = client.Execute(request);
                return response.IsSuccessful;
            }
            catch
            {
                return false;
            }
        }

        public static bool ValidateMappings(List<ValidateMappingDto> mappings)
        {
            try
            {
                // Validation gets a 30 s timeout.
                using var client = GetClient(30000);
                var request = new RestRequest("mapping/validate", Method.Post);
                request.AddJsonBody(mappings);
                var response = client.Execute(request);
                return response.IsSuccessful;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Lower-cases the source and normalises both units with TransformUnit, so "M²" becomes
        /// "m2". Numbers, names and supplier values pass unchanged, and CreatedDate is left for
        /// AddMapping to set.
        /// </summary>
        public static CreateArticleMappingDto CreateMappingDto(string customerId, string articleNumber, string articleUnit, string articleSource, string mappedNumber, string mappedUnit, string mappedName, string supplierIdentifier, string mappedSupplierName)
        {
            return new CreateArticleMappingDto
            {
                ArticleNumber = articleNumber,
                ArticleSource = articleSource?.ToLower(),
                ArticleUnit = articleUnit.TransformUnit(),
                MappedSupplierId = supplierIdentifier,
                MappedSupplierName = mappedSupplierName,
                MappedNumber = mappedNumber,
                MappedUnit = mappedUnit.TransformUnit(),
                MappedName = mappedName,
                CustomerId = customerId
            };
        }
    }
}
