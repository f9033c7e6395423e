/*
 * Same RestSharp serializer pattern as BrRegSerializer: System.Text.Json writes request bodies and
 * Newtonsoft.Json reads responses. Reading is more tolerant: a null body becomes an empty string,
 * and a leading byte-order mark is removed before parsing. It also accepts a wider set of
 * JSON-like media types.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers;
using System.Linq;
using System.Text.Json;

namespace Qualeria.Integration.Registers.Ssb
{
    class SsbDeSerializer : IRestSerializer, ISerializer, IDeserializer
    {
        public string ContentType { get; set; } = "application/json";
        private JsonSerializerOptions _options;
        public SsbDeSerializer()
        {
            _options = new JsonSerializerOptions();
        }

        public string Serialize(object obj)
        {
            return System.Text.Json.JsonSerializer.Serialize(obj, _options);
        }

        public string Serialize(Parameter bodyParameter)
        {
            return Serialize(bodyParameter.Value);
        }

        public T Deserialize<T>(RestResponse response)
        {
            // The body is null-coalesced and then stripped of any leading U+FEFF byte-order mark,
            // so the text handed to Newtonsoft starts at the JSON itself.
            return JsonConvert.DeserializeObject<T>((response.Content ?? "").TrimStart('\uFEFF'));
        }

        public string[] SupportedContentTypes
        {
            get
            {
                return new string[] { ContentType };
            }
        }

        public DataFormat DataFormat { get; }
        public ISerializer Serializer => this;

        public IDeserializer Deserializer => this;

        /// <summary>
        /// "*+json" is matched literally, not as a wildcard, because SupportsContentType uses a
        /// plain Contains on this array.
        /// </summary>
        public string[] AcceptedContentTypes { get => new string[] { "application/json", "text/json", "text/x-json", "text/javascript", "*+json" }; }

        /// <summary>
        /// The lower-cased media type must equal one of the accepted entries exactly.
        /// </summary>
        public SupportsContentType SupportsContentType { get => x => AcceptedContentTypes.Contains(x.Value.ToLower()); }

        ContentType ISerializer.ContentType { get => RestSharp.ContentType.Json; set { } }
    }
}
