/*
 * Newtonsoft.Json converter that reads ICalculationSettings values into FastCalculationSettings
 * and never writes. Object tokens carrying $ref are resolved through the serializer's reference
 * resolver. Other objects are registered under their $id before being populated. Null and
 * non-object tokens yield null.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Fast.Json
{
    /// <summary>
    /// Serializer konvertuje rozhrani nastaveni kalkulace na fastDTO objekty
    /// </summary>
    public class CalculationSettingsConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            bool res = typeof(ICalculationSettings).IsAssignableFrom(objectType);
            // Types implementing both interfaces are refused, so this converter claims only
            // settings types and not whole calculations.
            if (res && typeof(ICalculation).IsAssignableFrom(objectType))
            {
                res = false;
            }

            return res;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            object res;
            if (reader.TokenType == JsonToken.StartObject)
            {
                JObject jo = JObject.Load(reader);

                if (jo.TryGetValue("$ref", out var reference))
                {
                    // reference preexistujiciho
                    string referenceId = reference.ToString();
                    // A $ref resolves to the already registered object, or to null when there is
                    // no resolver or that object is not settings.
                    return serializer.ReferenceResolver?.ResolveReference(serializer, referenceId) as ICalculationSettings;
                }

                // Whatever settings type was requested, the instance created is always
                // FastCalculationSettings.
                FastCalculationSettings calcSettings = new FastCalculationSettings();

                // Registering before Populate lets nested $ref values that point back to these
                // settings resolve to the same instance.
                if (jo.TryGetValue("$id", out var objectId) && serializer.ReferenceResolver != null)
                {
                    serializer.ReferenceResolver.AddReference(serializer, objectId.ToString(), calcSettings);
                    jo.Remove("$id");
                }
                
                using JsonReader jr = jo.CreateReader();
                serializer.Populate(jr, calcSettings);

                res = calcSettings;
            }
            else
            {
                return null;
            }

            return res;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => 
            throw new NotImplementedException("CanWrite is false");


     
    }

}
