/*
 * Describes one type remapping: an assembly and type name pair as written in serialized data, and
 * the Type to bind in its place.
 */
namespace Qualeria.Calculation.Common.Fast
{
    using System;

    using Json;

    public class NamespaceMigration
    {
        public string FromAssembly { get; set; }
        public string FromType { get; set; }
        public Type ToType { get; set; }
        public NamespaceMigration(string assembly, string typeName, Type target)
        {
   
            FromAssembly = assembly;
            FromType = typeName;
            ToType = target;
        }
    }
}
