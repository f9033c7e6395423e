/*
 * Part of the SQL Server stand-in (stubs/Sql): the in-memory tables behind its DbSets and the query
 * provider that runs LINQ over them. Each query is first translated to SQL through the real model
 * (SqlServerStandIn.ToSql), then run over the rows in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Qualeria.Stubs.Sql
{
    internal interface IInMemoryTable
    {
        IEnumerable Rows { get; }
        void Store(object row);
        void Commit();
    }

    internal interface IInMemoryQueryable
    {
        /// <summary>
        /// The same query over the model's sets, for translation to SQL.
        /// </summary>
        Expression ForEntityFramework(SqlServerStandIn database);

        /// <summary>
        /// The same query over the rows in memory.
        /// </summary>
        Expression ForObjects();
    }

    /// <summary>
    /// One table: its stored rows, and the rows added since the last save.
    /// </summary>
    internal class InMemorySet<T> : DbSet<T>, IQueryable<T>, IInMemoryTable, IInMemoryQueryable where T : class
    {
        private readonly SqlServerStandIn _database;
        private readonly List<T> _rows = new List<T>();
        private readonly List<T> _added = new List<T>();

        public InMemorySet(SqlServerStandIn database)
        {
            _database = database;
        }

        /// <summary>
        /// Unlike Entity Framework's DbSet.Add, which throws on null and also adds the untracked
        /// entities its navigation properties reach, this keeps only the given object, null
        /// included, until Commit.
        /// </summary>
        public override T Add(T entity)
        {
            _added.Add(entity);
            return entity;
        }

        IEnumerable IInMemoryTable.Rows => _rows;

        void IInMemoryTable.Store(object row)
        {
            _rows.Add((T)row);
        }

        void IInMemoryTable.Commit()
        {
            _rows.AddRange(_added);
            _added.Clear();
        }

        Expression IInMemoryQueryable.ForEntityFramework(SqlServerStandIn database)
        {
            return database.SetExpression(typeof(T));
        }

        Expression IInMemoryQueryable.ForObjects()
        {
            return Expression.Constant(_rows.AsQueryable());
        }

        Type IQueryable.ElementType => typeof(T);

        Expression IQueryable.Expression => Expression.Constant(this);

        IQueryProvider IQueryable.Provider => _database.Provider;

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return _rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _rows.GetEnumerator();
        }
    }

    internal class InMemoryQuery<T> : IOrderedQueryable<T>
    {
        private readonly InMemoryQueryProvider _provider;

        public InMemoryQuery(InMemoryQueryProvider provider, Expression expression)
        {
            _provider = provider;
            Expression = expression;
        }

        public Type ElementType => typeof(T);

        public Expression Expression { get; }

        public IQueryProvider Provider => _provider;

        public IEnumerator<T> GetEnumerator()
        {
            return _provider.Run<IEnumerable<T>>(Expression).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal class InMemoryQueryProvider : IQueryProvider
    {
        private readonly SqlServerStandIn _database;

        public InMemoryQueryProvider(SqlServerStandIn database)
        {
            _database = database;
        }

        public IQueryable CreateQuery(Expression expression)
        {
            var elementType = expression.Type.GetInterfaces().Concat(new[] { expression.Type })
                .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            return (IQueryable)Activator.CreateInstance(typeof(InMemoryQuery<>).MakeGenericType(elementType), this, expression);
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new InMemoryQuery<TElement>(this, expression);
        }

        public object Execute(Expression expression)
        {
            return Run<object>(expression);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            return Run<TResult>(expression);
        }

        internal TResult Run<TResult>(Expression expression)
        {
            _database.Sql.Add(_database.ToSql(expression));

            // The rows are then queried with LINQ to Objects, so .NET rules apply where the real
            // query would follow SQL Server's: string equality keeps case even where a collation
            // ignores it, and a null navigation property throws instead of giving null.
            var objects = new ToObjects().Visit(expression);
            var provider = Enumerable.Empty<object>().AsQueryable().Provider;
            if (typeof(IQueryable).IsAssignableFrom(objects.Type))
            {
                return (TResult)(object)provider.CreateQuery(objects);
            }
            return (TResult)provider.Execute(objects);
        }
    }

    /// <summary>
    /// Puts the model's sets in place of the in-memory ones, including those a lambda reaches
    /// through the context (Context.Ca_CalculationDirectEdge.Where(...) inside a SelectMany).
    /// </summary>
    internal class ToEntityFramework : ExpressionVisitor
    {
        private readonly SqlServerStandIn _database;

        public ToEntityFramework(SqlServerStandIn database)
        {
            _database = database;
        }

        protected override Expression VisitConstant(ConstantExpression node)
        {
            return node.Value is IInMemoryQueryable query ? Visit(query.ForEntityFramework(_database)) : node;
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            if (typeof(IQueryable).IsAssignableFrom(node.Type) && !new ParameterFinder().Finds(node)
                && Expression.Lambda(node).Compile().DynamicInvoke() is IInMemoryQueryable query)
            {
                return Visit(query.ForEntityFramework(_database));
            }
            return base.VisitMember(node);
        }
    }

    /// <summary>
    /// Puts the rows in place of the in-memory sets at the root of a query.
    /// </summary>
    internal class ToObjects : ExpressionVisitor
    {
        protected override Expression VisitConstant(ConstantExpression node)
        {
            return node.Value is IInMemoryQueryable query ? Visit(query.ForObjects()) : node;
        }
    }

    internal class ParameterFinder : ExpressionVisitor
    {
        private bool _found;

        public bool Finds(Expression expression)
        {
            Visit(expression);
            return _found;
        }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            _found = true;
            return node;
        }
    }
}
