/*
 * Newtonsoft.Json converters that build the concrete Dtos object for an interface-typed value
 * while reading. ReadJson loads the token as a JObject and answers a "$ref" from the serializer's
 * reference resolver. Otherwise it asks the subclass's Create for an empty instance, registers it
 * under its "$id", and lets the serializer populate it from the same JSON. Subclasses only choose
 * the type to make: ItemToSubTypeConverter picks it from the "ItemType" string, and
 * SettingsTypeConverter always makes CalculationSettings.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Api
{
    /// <summary>
    /// Makes the Dtos type for a value read from JSON written from the Dtos model; "$id" and
    /// "$ref" go through the serializer's reference resolver, so shared objects stay shared.
    /// </summary>
    public abstract class DtoCreationConverter<T> : JsonConverter
    {
        /// <summary>
        /// With CanWrite false, Json.NET serializes these types with its default logic, so the
        /// serializer never calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            // Matches T and any type assignable to it, so a property declared as the interface and
            // one declared as a concrete subtype both come through here.
            return typeof(T).IsAssignableFrom(objectType);
        }

        protected abstract T Create(JObject json);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null gives null without calling Create; JObject.Load below throws on any
            // token that is not an object.
            if (reader.TokenType == JsonToken.Null) return null;

            var json = JObject.Load(reader);
            var reference = (string)json["$ref"];
            if (reference != null) return serializer.ReferenceResolver.ResolveReference(serializer, reference);

            // The instance is registered before Populate, so a "$ref" to this "$id" inside its own
            // properties resolves to this same object; "$id" is removed first so Populate sees
            // only data properties.
            var value = Create(json);
            var id = (string)json["$id"];
            if (id != null)
            {
                json.Remove("$id");
                serializer.ReferenceResolver.AddReference(serializer, id, value);
            }
            // Populate fills the existing instance rather than creating one, so the type chosen by
            // Create is kept.
            serializer.Populate(json.CreateReader(), value);
            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Makes the Dtos item subtype its ItemType names.
    /// </summary>
    public class ItemToSubTypeConverter : DtoCreationConverter<ICalculationItem>
    {
        protected override ICalculationItem Create(JObject json)
        {
            // A missing ItemType casts to null and, like any code not listed, reaches the default
            // and throws.
            switch ((string)json["ItemType"])
            {
                case "C": return new Root();
                case "G": return new Group();
                case "E": return new Element();
                case "P": return new Post();
                case "D": return new Description();
                case "R": return new Resource();
                default: throw new NotSupportedException($"ItemType '{json["ItemType"]}' is not supported");
            }
        }
    }

    public class SettingsTypeConverter : DtoCreationConverter<ICalculationSettings>
    {
        protected override ICalculationSettings Create(JObject json)
        {
            // The JSON content never changes the type: every settings value becomes a new
            // CalculationSettings.
            return new CalculationSettings();
        }
    }
}
