/*
 * Newtonsoft.Json converter that reads INobbDoc values as FastNobbDoc instances and never writes.
 * A $ref object is resolved through the serializer's reference resolver. Otherwise the new
 * instance is registered under its $id and populated from the buffered JSON object.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Fast.Json
{
    public class NobbDocConverter : JsonConverter<INobbDoc>
    {
        public override bool CanWrite => false;

        public override INobbDoc ReadJson(JsonReader reader, Type objectType, INobbDoc existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            INobbDoc nobbDoc;
            if (reader.TokenType == JsonToken.StartObject)
            {
                JObject jo = JObject.Load(reader);

                if (jo.TryGetValue("$ref", out var reference))
                {
                    // reference preexistujiciho
                    string referenceId = reference.ToString();
                    // Returns null when the serializer has no reference resolver, without reading
                    // the object's other properties.
                    return serializer.ReferenceResolver?.ResolveReference(serializer, referenceId) as INobbDoc;
                }

                var fastNobbDoc = new FastNobbDoc();

                // Registering before Populate lets nested $ref values pointing back to this
                // document resolve to the same instance.
                if (jo.TryGetValue("$id", out var objectId) && serializer.ReferenceResolver != null)
                {
                    serializer.ReferenceResolver.AddReference(serializer, objectId.ToString(), fastNobbDoc);
                    jo.Remove("$id");
                }

                using JsonReader jr = jo.CreateReader();
                // Populate goes through the same serializer, so nested members use its registered
                // converters too.
                serializer.Populate(jr, fastNobbDoc); 
                
                nobbDoc = fastNobbDoc;
            }
            else
            {
                return null;
            }

            return nobbDoc;
        }

        public override void WriteJson(JsonWriter writer, INobbDoc value, JsonSerializer serializer) => 
            throw new NotImplementedException("CanWrite is false");
    }

}
