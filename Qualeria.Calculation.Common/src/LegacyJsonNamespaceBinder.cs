/*
 * Json.NET binder that maps type names in the Zenvoria.Calculation.Fast namespace onto the Fast
 * DTO types imported here, so JSON carrying those embedded type names can still be deserialized.
 * Matching uses only the type name, and the assembly name is ignored for mapped types. Any other
 * name goes to DefaultSerializationBinder, which resolves it by assembly and type name. The binder
 * only comes into play when the serializer is set to read embedded type names.
 */
using Qualeria.Calculation.Common.Fast.DTOs;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Qualeria.Calculation.Common
{
    public class LegacyJsonNamespaceBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The string switch compares exactly and case-sensitively, so
            // "Zenvoria.Calculation.Fast.FastTag" binds to FastTag, while
            // "zenvoria.calculation.fast.FastTag" or an assembly-qualified form does not match and
            // falls through. Each case keeps the short type name and changes only the namespace,
            // so a newly stored Fast type needs its own case here.
            switch (typeName)
            {
                case "Zenvoria.Calculation.Fast.FastCalculation":
                    return typeof(FastCalculation);
                case "Zenvoria.Calculation.Fast.FastCalculationSettings":
                    return typeof(FastCalculationSettings);
                case "Zenvoria.Calculation.Fast.FastDocument":
                    return typeof(FastDocument);
                case "Zenvoria.Calculation.Fast.FastDocumentVersion":
                    return typeof(FastDocumentVersion);
                case "Zenvoria.Calculation.Fast.FastEdge":
                    return typeof(FastEdge);
                case "Zenvoria.Calculation.Fast.FastElement":
                    return typeof(FastElement);
                case "Zenvoria.Calculation.Fast.FastItem":
                    return typeof(FastItem);
                case "Zenvoria.Calculation.Fast.FastItemWithNumber":
                    return typeof(FastItemWithNumber);
                case "Zenvoria.Calculation.Fast.FastNobbDoc":
                    return typeof(FastNobbDoc);
                case "Zenvoria.Calculation.Fast.FastNobbLink":
                    return typeof(FastNobbLink);
                case "Zenvoria.Calculation.Fast.FastPost":
                    return typeof(FastPost);
                case "Zenvoria.Calculation.Fast.FastResource":
                    return typeof(FastResource);
                case "Zenvoria.Calculation.Fast.FastRoot":
                    return typeof(FastRoot);
                case "Zenvoria.Calculation.Fast.FastSelectedTag":
                    return typeof(FastSelectedTag);
                case "Zenvoria.Calculation.Fast.FastAssignedTag":
                    return typeof(FastAssignedTag);
                case "Zenvoria.Calculation.Fast.FastTag":
                    return typeof(FastTag);
                case "Zenvoria.Calculation.Fast.FastTagGroup":
                    return typeof(FastTagGroup);
                case "Zenvoria.Calculation.Fast.FastDescription":
                    return typeof(FastDescription);
                case "Zenvoria.Calculation.Fast.FastGroup":
                    return typeof(FastGroup);
                case "Zenvoria.Calculation.Fast.FastDocumentTag":
                    return typeof(FastDocumentTag);
                case "Zenvoria.Calculation.Fast.FastDocumentLink":
                    return typeof(FastDocumentLink);
            }
            // Unmapped names, including the current Qualeria type names, are resolved normally by
            // the base binder.
            return base.BindToType(assemblyName, typeName);
        }
    }
}
