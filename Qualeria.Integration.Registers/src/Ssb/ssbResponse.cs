/*
 * Reads the list of available index sources from an embedded JSON resource. It fetches one dataset
 * per source over HTTP using SsbDeSerializer and turns it into one PriceIndexData per work-type
 * category, keyed by series name. Converted results go into a static cache keyed by source id. The
 * cache is shared by every instance and never cleared, so after the first successful fetch a
 * source is not requested again for the life of the process.
 */
using System;
using System.Collections.Generic;
using RestSharp;
using RestSharp.Serializers;
using System.Linq;
using System.Text.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Qualeria.Integration.Registers.Ssb
{
    /// <summary>
    /// One entry of the embedded source list. Id is both the cache key and the dataset file name
    /// requested by GetData.
    /// </summary>
    public class IndexSource
    {
        public string Name { get; set; }
        public string Table { get; set; }
        public string Url { get; set; }
        public int Id { get; set; }
    }

    public class PriceIndexRepository
    {
        public const int DefaultIndexId = 26944;
        public const string DefaultIndexName = "Byggjekostnadsindeks for bustader i alt (2015=100) - I alt";
        private string _datasetBaseUrl;
        
        /// <summary>
        /// Cache with indexId as key and a list of PriceIndexData. A new list is created for each indexsubject
        /// </summary>
        public static Dictionary<int, Dictionary<string, PriceIndexData>> _cache = new Dictionary<int, Dictionary<string, PriceIndexData>>();

        public PriceIndexRepository(string dateSetBaseUrl)
        {
            _datasetBaseUrl = dateSetBaseUrl;
        }

        public static List<IndexSource> GetSources()
        {
            // If no resource has this exact name, GetManifestResourceStream returns null and the
            // StreamReader constructor throws.
            using (var stream = typeof(PriceIndexRepository).Assembly.GetManifestResourceStream("Qualeria.Integration.Registers.Resources.AvailableIndices.json"))
            using (var reader = new System.IO.StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<List<IndexSource>>(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Returns null for a null source. A cache hit returns the same dictionary instance every
        /// time, so callers share and can mutate it.
        /// </summary>
        public Dictionary<string, PriceIndexData> GetData(IndexSource source, int timeOut = 5000)
        {
            if (source == null) return null;

            if (_cache.TryGetValue(source.Id, out var cachedResult))
            {
                return cachedResult;
            }

            // A new client is created and disposed on every uncached call. timeOut is in
            // milliseconds, for example 5000 gives a 5-second limit.
            using var client = new RestClient(
                new RestClientOptions
                {
                    BaseUrl = new Uri(_datasetBaseUrl),
                    Timeout = TimeSpan.FromMilliseconds(timeOut)
                },
                configureSerialization: c => c.UseSerializer(() => new SsbDeSerializer()));

            // Path relative to the base URL. For Id 26944 the request is "26944.json?lang=no".
            var request = new RestRequest($"{source.Id}.json?lang=no");
            var response = client.Execute<RootObject>(request);
            if (response != null && response.Data != null)
            {
                cachedResult = Convert(response.Data, source.Name);
                // If the id was already added, the existing entry is kept. This call still returns
                // its own freshly converted result.
                if (!_cache.ContainsKey(source.Id))
                {
                    _cache.Add(source.Id, cachedResult);
                }
                return cachedResult;
            }
            // Reached when no data was parsed. A transport or parse exception is wrapped and
            // rethrown; otherwise null is returned and nothing is cached, so a later call tries
            // again.
            if (response.ErrorException != null)
            {
                throw new InvalidOperationException("Could not fetch priceindex data", response.ErrorException);
            }
            return null;
        }

        private Dictionary<string, PriceIndexData> Convert(RootObject data, string baseName)
        {
            var result = new Dictionary<string, PriceIndexData>();
            // Value holds three measures per category-and-period cell, so stepping by 3 takes the
            // first of each triple. index is not reset between categories: with 4 periods, the
            // first category reads positions 0, 3, 6, 9 and the second continues at 12.
            var factor = 3;
            var index = 0;
            foreach (var subject in data.Dataset.Dimension.Arbeidstype.Category.Label)
            {
                var priceIndex = new PriceIndexData
                {
                    Name = baseName + " - " + subject.Value,

                };
                foreach (var monthAndYear in data.Dataset.Dimension.Tid.Category.Label.Values)
                {
                    var value = data.Dataset.Value[index];
                    // Empty cells are skipped, but index still advances below, so later periods
                    // stay aligned.
                    if (value.HasValue)
                    {
                        priceIndex.Indices.Add(
                        new IndexValue
                        {
                            MonthAndYear = monthAndYear,
                            Index = value.Value
                        });
                    }
                    index += factor;
                }
                // The list is reversed from label order, so periods labelled oldest first end up
                // newest first.
                priceIndex.Indices.Reverse();
                // Two categories with the same label would give the same key, and Add would throw.
                result.Add(priceIndex.Name, priceIndex);
            }

            return result;
        }
    }
}
