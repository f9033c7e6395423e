/*
 * Adds constructors and save overrides to the Entities context. The public SaveChanges writes
 * nothing and returns 0, and both async overloads return null. The internal SaveProject calls the
 * base DbContext SaveChanges to write tracked changes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Data.SqlClient;
using System.Data.Common;
using Qualeria.Production.Common;
using Qualeria.Calculation.Common;
using System.Linq.Expressions;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Api.Entity
{
    public partial class Entities
    {
        /// <summary>
        /// The true argument makes the context own the given connection, so disposing the context
        /// also disposes the connection.
        /// </summary>
        public Entities(SqlConnection conn) : base(conn, true)
        {

        }
        public Entities(string conStr) : base(conStr)
        {

        }
        public override Int32 SaveChanges()
        {
            return 0;
        }

        public override Task<int> SaveChangesAsync()
        {
            return null;
        }

        internal Int32 SaveProject()
        {
            return base.SaveChanges();
        }

        public override Task<int> SaveChangesAsync(System.Threading.CancellationToken cancellationToken)
        {
            return null;
        }
    }
}
