/*
 * Stand-in for SQL Server (stubs/Sql), the database of the calculation API (002). It is an Entities
 * context on the real embedded model (Entity.SimpleEntities.csdl/ssdl/msl, provider
 * System.Data.SqlClient): making one loads that model and checks its mapping, every query run on it
 * is also translated to SQL Server SQL through the model (collected in Sql), and navigation
 * properties are joined from the model's foreign keys. Its DbSets are in-memory tables: Load puts rows
 * in them, rows added through a set are stored when the context saves. CheckTargetAccess computes the
 * access rows from the authorization rows it holds. It never opens a connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Qualeria.Calculation.Api.Entity;

namespace Qualeria.Stubs.Sql
{
    public class SqlServerStandIn : Entities
    {
        private const string ConnectionString = "metadata=res://*/Entity.SimpleEntities.csdl|res://*/Entity.SimpleEntities.ssdl|res://*/Entity.SimpleEntities.msl;"
            + "provider=System.Data.SqlClient;provider connection string=\"Data Source=127.0.0.1;Initial Catalog=StandIn\"";

        private readonly Dictionary<Type, IInMemoryTable> _tables = new Dictionary<Type, IInMemoryTable>();
        private readonly List<Relation> _relations = new List<Relation>();

        /// <summary>
        /// The SQL Server text of every query run on the stand-in, in order.
        /// </summary>
        public List<string> Sql { get; } = new List<string>();

        /// <summary>
        /// The access levels (the rows dbo.CheckTargetAccess returns for an authorization's access id).
        /// </summary>
        public List<CheckTargetAccess_Result> Accesses { get; } = new List<CheckTargetAccess_Result>();

        internal InMemoryQueryProvider Provider { get; }

        public SqlServerStandIn() : base(ConnectionString)
        {
            var objectContext = ((IObjectContextAdapter)this).ObjectContext;
            var mapping = (StorageMappingItemCollection)objectContext.MetadataWorkspace.GetItemCollection(DataSpace.CSSpace);
            var errors = new List<EdmSchemaError>();
            mapping.GenerateViews(errors);
            if (errors.Any()) throw new InvalidOperationException("The model's mapping is invalid: " + string.Join("; ", errors.Select(e => e.Message)));

            objectContext.SavingChanges += (sender, e) => Commit();
            Provider = new InMemoryQueryProvider(this);

            foreach (var property in typeof(Entities).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
            {
                var type = property.PropertyType.GetGenericArguments()[0];
                var table = (IInMemoryTable)Activator.CreateInstance(typeof(InMemorySet<>).MakeGenericType(type), this);
                _tables.Add(type, table);
                property.SetValue(this, table);
            }

            foreach (var association in objectContext.MetadataWorkspace.GetItems<AssociationType>(DataSpace.CSpace))
            {
                _relations.Add(new Relation(association));
            }
        }

        /// <summary>
        /// Stores rows as if the database held them, and joins the navigation properties.
        /// </summary>
        public void Load(params object[] rows)
        {
            foreach (var row in rows)
            {
                _tables[row.GetType()].Store(row);
            }
            Relate();
        }

        public override IQueryable<CheckTargetAccess_Result> CheckTargetAccess(Guid? authenticationId, Guid? targetId)
        {
            // The rights of an authentication are those of its user: the user's own authorizations on
            // the target, and the role authorizations on it for the role and product of each of the
            // user's authentications.
            var authentications = Rows<AUAu_Authentication>().ToList();
            var user = authentications.FirstOrDefault(a => a.AUAu_Id == authenticationId)?.AUAu_User_Id;
            var userAuthentications = authentications.Where(a => a.AUAu_User_Id == user).ToList();

            var accessIds = Rows<AUAz_Authorization>()
                .Where(z => z.AUAz_Target_Id == targetId && userAuthentications.Any(a => a.AUAu_Id == z.AUAz_Authentication_Id))
                .Select(z => z.AUAz_Access_Id)
                .Concat(Rows<AURa_RoleAuthorization>()
                    .Where(r => r.AURa_Target_ID == targetId && userAuthentications.Any(a => a.AUAu_Role_Id == r.AURa_Ro_ID && a.AUAu_Product_Id == r.AURa_Product_ID))
                    .Select(r => r.AURa_Ac_ID))
                .ToList();

            return Accesses.Where(a => accessIds.Contains(a.AUAc_ID)).ToList().AsQueryable();
        }

        /// <summary>
        /// The stored rows of one table.
        /// </summary>
        public IEnumerable<T> Rows<T>()
        {
            return _tables[typeof(T)].Rows.Cast<T>();
        }

        /// <summary>
        /// The SQL Server text of a query through the embedded model; a query the model cannot take
        /// throws here, as it would on the server.
        /// </summary>
        internal string ToSql(Expression expression)
        {
            if (!typeof(IQueryable).IsAssignableFrom(expression.Type))
            {
                expression = AsSequence((MethodCallExpression)expression);
            }
            var entityFrameworkExpression = new ToEntityFramework(this).Visit(expression);
            var provider = ((IQueryable)Set<AUUs_User>()).Provider;
            return provider.CreateQuery(entityFrameworkExpression).ToString();
        }

        internal Expression SetExpression(Type type)
        {
            return ((IQueryable)Set(type)).Expression;
        }

        /// <summary>
        /// A single-result query (First, Any, Count...) as the sequence it reads: its source, filtered
        /// by its predicate when it has one.
        /// </summary>
        private static Expression AsSequence(MethodCallExpression call)
        {
            var source = call.Arguments[0];
            if (call.Arguments.Count == 2 && call.Arguments[1] is UnaryExpression quote && quote.Operand is LambdaExpression predicate && predicate.ReturnType == typeof(bool))
            {
                var where = typeof(Queryable).GetMethods().First(m => m.Name == nameof(Queryable.Where) && m.GetParameters()[1].ParameterType.GetGenericArguments()[0].GetGenericArguments().Length == 2);
                return Expression.Call(where.MakeGenericMethod(predicate.Parameters[0].Type), source, quote);
            }
            return source;
        }

        private void Commit()
        {
            foreach (var table in _tables.Values)
            {
                table.Commit();
            }
            Relate();
        }

        private void Relate()
        {
            foreach (var relation in _relations)
            {
                relation.Join(_tables[relation.Principal].Rows, _tables[relation.Dependent].Rows);
            }
        }

        /// <summary>
        /// One foreign-key association of the model, with the CLR properties on both sides.
        /// </summary>
        private class Relation
        {
            public Type Principal { get; }
            public Type Dependent { get; }
            private readonly PropertyInfo _key;
            private readonly PropertyInfo _foreignKey;
            private readonly PropertyInfo _toPrincipal;
            private readonly PropertyInfo _toDependents;
            private readonly MethodInfo _contains;
            private readonly MethodInfo _add;

            public Relation(AssociationType association)
            {
                var constraint = association.ReferentialConstraints.Single();
                var principalType = ((RefType)constraint.FromRole.TypeUsage.EdmType).ElementType;
                var dependentType = ((RefType)constraint.ToRole.TypeUsage.EdmType).ElementType;
                Principal = ClrType(principalType);
                Dependent = ClrType(dependentType);
                _key = Principal.GetProperty(constraint.FromProperties.Single().Name);
                _foreignKey = Dependent.GetProperty(constraint.ToProperties.Single().Name);
                var toPrincipal = ((EntityType)dependentType).NavigationProperties.FirstOrDefault(n => n.RelationshipType == association);
                var toDependents = ((EntityType)principalType).NavigationProperties.FirstOrDefault(n => n.RelationshipType == association);
                _toPrincipal = toPrincipal == null ? null : Dependent.GetProperty(toPrincipal.Name);
                _toDependents = toDependents == null ? null : Principal.GetProperty(toDependents.Name);
                var collection = typeof(ICollection<>).MakeGenericType(Dependent);
                _contains = collection.GetMethod("Contains");
                _add = collection.GetMethod("Add");
            }

            private static Type ClrType(EdmType type)
            {
                return typeof(Entities).Assembly.GetType(typeof(Entities).Namespace + "." + type.Name, true);
            }

            public void Join(IEnumerable principals, IEnumerable dependents)
            {
                var byKey = principals.Cast<object>().ToDictionary(p => _key.GetValue(p));
                foreach (var dependent in dependents)
                {
                    var linked = _toPrincipal?.GetValue(dependent);
                    var foreignKey = _foreignKey.GetValue(dependent);
                    if (linked != null && (foreignKey == null || foreignKey.Equals(Guid.Empty)))
                    {
                        foreignKey = _key.GetValue(linked);
                        _foreignKey.SetValue(dependent, foreignKey);
                    }

                    object principal = null;
                    if (foreignKey != null) byKey.TryGetValue(foreignKey, out principal);
                    _toPrincipal?.SetValue(dependent, principal);
                    if (principal != null && _toDependents != null)
                    {
                        var collection = _toDependents.GetValue(principal);
                        if (!(bool)_contains.Invoke(collection, new[] { dependent })) _add.Invoke(collection, new[] { dependent });
                    }
                }
            }
        }
    }
}
