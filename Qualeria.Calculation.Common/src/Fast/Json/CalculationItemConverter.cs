/*
 * Newtonsoft.Json converter that reads ICalculationItem values into concrete Fast item classes,
 * and never writes. A $ref object is resolved through the serializer's reference resolver. Any
 * other object is registered under its $id as the chosen instance and then populated from the
 * buffered JSON object. Null tokens, non-object tokens and unrecognised items yield null.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Fast.Json
{
    /// <summary>
    /// Serializer konvertuje rozhrani polozkovych typu na jejich schemove odpovidajici
    /// typy identifikovane atributem ItemType
    /// </summary>
    public class CalculationItemConverter : JsonConverter<ICalculationItem>
    {
        public override bool CanWrite => false;

        public override ICalculationItem ReadJson(JsonReader reader, Type objectType,
            ICalculationItem existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            ICalculationItem res;
            if (reader.TokenType == JsonToken.StartObject)
            {
                JObject jo = JObject.Load(reader);

                if (jo.TryGetValue("$ref", out var reference))
                {
                    // reference preexistujiciho
                    string referenceId = reference.ToString();
                    return serializer.ReferenceResolver?.ResolveReference(serializer, referenceId) as ICalculationItem;
                }

                // A missing or unknown ItemType gives null here rather than an exception;
                // {"ItemType":"E"}, for example, yields an empty FastElement that Populate then
                // fills.
                string type = jo["ItemType"]?.Value<string>();
                res = type switch
                {
                    "C" => new FastRoot(),
                    "E" => new FastElement(),
                    "P" => new FastPost(),
                    "R" => new FastResource(),
                    "G" => new FastGroup(),
                    "D" => new FastDescription(),
                    _ => null
                };

                // Fallback: check for Root-specific properties if ItemType is missing
                if (res == null)
                {
                    // Without a known ItemType, an object having both OutEdges and Resources is
                    // taken as a root, and any other object returns null without registering its
                    // $id.
                    if (jo["OutEdges"] != null && jo["Resources"] != null)
                    {
                        res = new FastRoot();
                    }
                    else
                    {
                        return null;
                    }
                }

                // Registration happens before Populate, so nested $ref values pointing back to
                // this item resolve to the same instance.
                if (jo.TryGetValue("$id", out var objectId) && serializer.ReferenceResolver != null)
                {
                    serializer.ReferenceResolver.AddReference(serializer, objectId.ToString(), res);
                    jo.Remove("$id");
                }
                
                using JsonReader jr = jo.CreateReader();
                serializer.Populate(jr, res);
            }
            else
            {
                return null;
            }

            return res;
        }

        public override void WriteJson(JsonWriter writer, ICalculationItem value, JsonSerializer serializer) => 
            throw new NotImplementedException("CanWrite is false");
    }
}
