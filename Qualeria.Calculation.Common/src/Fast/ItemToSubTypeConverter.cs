/*
 * Newtonsoft.Json converter that reads calculation items into concrete Fast item subclasses chosen
 * by the ItemType property, and never writes. Instead of the serializer's reference resolver, it
 * keeps its own map from $id strings to created items, which lives as long as the converter
 * instance. As a result, $ref lookups succeed only for objects read earlier by the same instance.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Interfaces;

// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Fast
{
    public  class ItemToSubTypeConverter : JsonConverter
    {
        /// <summary>
        /// Created lazily on the first read and kept for the converter's lifetime, so ids from one
        /// document stay visible to later reads.
        /// </summary>
        private Dictionary<string, object> _objects;

        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            // Accepts the interface, FastItem and any FastItem subclass, so it also runs for
            // properties typed as a concrete Fast item.
            return objectType == typeof(ICalculationItem) ||
                objectType == typeof(FastItem) || objectType.IsSubclassOf(typeof(FastItem));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            if (_objects == null)
            {
                _objects = new Dictionary<string, object>();
            }

            FastItem fi = null;

            JObject jo = JObject.Load(reader);
            var @ref = jo.Property("$ref");
            if (@ref != null)
            {
                var r = @ref.ToObject<string>();
                if (r != null)
                {
                    // The referenced id must have been read earlier by this instance, otherwise
                    // the dictionary indexer throws KeyNotFoundException.
                    fi = _objects[r] as FastItem;
                }
            }
            else
            {
                var pit = jo.Property("ItemType");
                if (pit != null)
                {
                    // Unknown ItemType values throw NotSupportedException, while an object without
                    // ItemType leaves fi null and the method returns null.
                    switch (pit.Value.ToObject<string>())
                    {
                        case "C":
                            fi = new FastRoot();
                            break;
                        case "G":
                            fi = new FastGroup();
                            break;
                        case "E":
                            fi = new FastElement();
                            break;
                        case "P":
                            fi = new FastPost();
                            break;
                        case "D":
                            fi = new FastDescription();
                            break;
                        case "R":
                            fi = new FastResource();
                            break;
                        default:
                            throw new NotSupportedException($"ItemType '{pit.Value.ToObject<string>()}' is not supported");
                    }
                }

                var id = jo.Property("$id");
                if (id != null)
                {
                    var guid = id.ToObject<string>();
                    if (guid != null)
                    {
                        // The id is stored before Populate so nested $ref values pointing back to
                        // this item resolve to it; a repeated id overwrites the earlier entry.
                        _objects[guid] = fi;
                    }
                }

                if (fi != null)
                {
                    serializer.Populate(jo.CreateReader(), fi);
                }
            }
            
            return fi;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
