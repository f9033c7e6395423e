/*
 * Looks up companies in the entity register API under BaseUrl, either by name or by organisation
 * number, and keeps one JSON cache file per organisation number in a temporary folder.
 * GetBrRegData reads that cache first, then calls SearchBrReg, whose number lookup writes the raw
 * response body back to the cache. When the remote lookup returns nothing, GetBrRegData falls back
 * to the cache. Every failure, including an unreadable cache file, is caught and turned into null.
 * The remaining classes mirror the JSON shape of the list response.
 */
using Qualeria.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Serializers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Qualeria.Integration.Registers.BrReg
{
    public class BrRegIntegrator
    {
        public static string BaseUrl { get; set; } = "https://data.brreg.no/enhetsregisteret/api/";

        /// <summary>
        /// With forceUpdate the cache is skipped only as the first choice; it still serves as the
        /// fallback below.
        /// </summary>
        public static Enhet GetBrRegData(string orgNo, bool forceUpdate = false)
        {
            try
            {
                var fileName = GetCacheFileName(orgNo);
                if (File.Exists(fileName) && !forceUpdate)
                {
                    return JsonConvert.DeserializeObject<Enhet>(File.ReadAllText(fileName));
                }

                var result = SearchBrReg(null, orgNo)?.FirstOrDefault();

                if (result == null && File.Exists(fileName))
                {
                    return JsonConvert.DeserializeObject<Enhet>(File.ReadAllText(fileName));
                }

                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the cache folder on first use; orgNo "123456789" maps to
        /// SKTemp/BrReg/123456789.json under the temporary folder.
        /// </summary>
        private static string GetCacheFileName(string orgNo)
        {
            var folder = Path.Combine(FileUtils.GetTemporaryFolder(), "SKTemp", "BrReg");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var fileName = orgNo + ".json";
            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// A non-empty name wins over orgNo; the result is null when both are empty, when a number
        /// lookup fails, or on any exception.
        /// </summary>
        public static IEnumerable<Enhet> SearchBrReg(string name, string orgNo)
        {
            try
            {
                var url = BaseUrl;
                var options = new RestClientOptions(url) { BaseUrl = new Uri(url) };
                using var client = new RestClient(options,
                    configureSerialization: c => c.UseSerializer(() => new BrRegSerializer()));

                var request = new RestRequest("enheter", Method.Get);

                if (!string.IsNullOrEmpty(name))
                {
                    request.AddQueryParameter("konkurs", "false");
                    request.AddQueryParameter("navn", name);

                    // Name results are returned as they come and are not cached.
                    return client.Execute<RootObject>(request).Data?._embedded?.enheter;
                }

                if (!string.IsNullOrEmpty(orgNo))
                {
                    request.Resource = "/enheter/{orgNo}";
                    request.AddUrlSegment("orgNo", orgNo);

                    var response = client.Execute<Enhet>(request);
                    if (response.IsSuccessful && response.Data != null)
                    {
                        // The raw response body is cached, so GetBrRegData later deserialises
                        // exactly what the service sent.
                        File.WriteAllText(GetCacheFileName(orgNo), response.Content);
                        return new[] { response.Data };
                    }

                }

                return null;
            }
            catch
            {
                return null;
            }
        }
    }

    public class Self
    {
        public string href { get; set; }
    }

    public class Links
    {
        public Self self { get; set; }
    }

    public class Naeringskode1
    {
        public string beskrivelse { get; set; }
        public string kode { get; set; }
    }

    public class InstitusjonellSektorkode
    {
        public string kode { get; set; }
        public string beskrivelse { get; set; }
    }



    public class Embedded
    {
        public List<Enhet> enheter { get; set; }
    }

    public class RootObject
    {
        public Embedded _embedded { get; set; }
    }
}
