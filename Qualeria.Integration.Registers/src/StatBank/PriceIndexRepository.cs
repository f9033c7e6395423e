/*
 * Posts a fixed query for table BYG42 to a base URL and turns the JSON-stat answer into one
 * PriceIndexData series. No custom serializer is configured, nothing is cached, and a new client
 * is built on every call. Failures come back as null rather than as exceptions.
 */
using Qualeria.Integration.Registers.Ssb;
using RestSharp;
using System;
using System.Collections.Generic;

namespace Qualeria.Integration.Registers.StatBank
{
    public class PriceIndexRepository
    {
        private string _dataBaseUrl;

        public PriceIndexRepository(string dataBaseUrl)
        {
            _dataBaseUrl = dataBaseUrl;
        }

        /// <summary>
        /// Henter prisindeks.
        /// </summary>
        public PriceIndexData GetData(int timeOut = 5000)
        {
            // Unlike the Ssb repository, no serializer is plugged in, so the client's default
            // serialization handles both the body and the response.
            using var client = new RestClient(
                new RestClientOptions
                {
                    BaseUrl = new Uri(_dataBaseUrl),
                    Timeout = TimeSpan.FromMilliseconds(timeOut)
                });
            // An empty resource path posts to the base URL itself.
            var request = new RestRequest("", Method.Post);

            // Each Variable restricts one table dimension to the listed codes. The codes used here
            // match the extra properties on StatBank.Dimension.
            var variables = new List<Variable>();
            variables.Add(new Variable
            {
                code = "HINDEKS",
                values = new List<string> { "01" }
            });

            variables.Add(new Variable
            {
                code = "ART",
                values = new List<string> { "1002" }
            });

            variables.Add(new Variable
            {
                code = "TAL",
                values = new List<string> { "100" }
            });

            //Time period
            variables.Add(new Variable
            {
                code = "Tid",
                values = new List<string> { "*" }
            });

            variables.Add(new Variable
            {
                code = "DINDEKS",
                values = new List<string> { "10000" }
            });

            // Ascending time order is requested, and Convert keeps the order it receives, so the
            // series is not reversed as in the Ssb repository.
            var settings = new Settings
            {
                lang = "en",
                table = "BYG42",
                format = "JSONSTAT",
                valuePresentation = "CodeAndValue",
                timeOrder = "Ascending",
                variables = variables
            };

            request.AddJsonBody(settings);

            var response = client.Execute<RootObject>(request);
            // A failed request or a body without data yields null; no exception from the response
            // is rethrown here.
            if (response != null && response.Data != null)
            {
                return Convert(response.Data);
            }

            return null;
        }

        /// <summary>
        /// Every variable except Tid is pinned to one code, so the query returns one value per
        /// period and the loop steps through Value one by one. Its Name is left unset.
        /// </summary>
        private PriceIndexData Convert(RootObject data)
        {
            var result = new PriceIndexData
            {
                Indices = new List<IndexValue>()
            };

            var index = 0;
            foreach (var monthAndYear in data.Dataset.Dimension.Tid.Category.Label.Values)
            {
                // Stops once periods outnumber values. For example, 10 period labels with 8 values
                // keep only the first 8.
                if (data.Dataset.Value.Count - 1 < index)
                {
                    break;
                }

                result.Indices.Add(
                    new IndexValue
                    {
                        MonthAndYear = monthAndYear,
                        Index = data.Dataset.Value[index].Value
                    }
                );

                index++;
            }

            return result;
        }
    }
}
