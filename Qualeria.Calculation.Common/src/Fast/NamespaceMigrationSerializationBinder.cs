/*
 * Serialization binder that redirects the listed assembly and type name pairs to replacement
 * types, and otherwise falls back to Newtonsoft's default binding.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Linq;

namespace Qualeria.Calculation.Common.Fast
{
    public class NamespaceMigrationSerializationBinder : DefaultSerializationBinder
    {
        private readonly NamespaceMigration[] _migrations;

        public NamespaceMigrationSerializationBinder(params NamespaceMigration[] migrations)
        {
            _migrations = migrations;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Both names must match exactly, and SingleOrDefault throws if two migrations share
            // the same pair.
            var migration = _migrations.SingleOrDefault(p => p.FromAssembly == assemblyName && p.FromType == typeName);
            if (migration != null) return migration.ToType;

            return base.BindToType(assemblyName, typeName);
        }
    }

}
