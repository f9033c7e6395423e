/*
 * Opens an Entity Framework context on a SQL Server database, using either a SQL login or the
 * current Windows account, then finds the matching user, checks a license stored in that database
 * and loads the user's product and role authentications. Login returns the open context with a
 * LoginResult on success; on any failure it disposes the context and returns null with a message.
 * The loaded authentications are kept on the instance, so IsAuthenticated, GetAuthentication and
 * GetUserId answer from the last successful login and see an empty list before one.
 */
using Qualeria.Calculation.Api.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Linq;
using System.Security.Principal;
using Qualeria.Calculation.Common.Dtos;
using System.Data.SqlClient;

namespace Qualeria.Calculation.Api
{
    internal class LoginHelper
    {
        /// <summary>
        /// Assigned only by a successful Login, so a failed login leaves the previous list in
        /// place.
        /// </summary>
        private IEnumerable<AUAu_Authentication> _currentAuthentications;

        internal static Guid SmartKalkId= new Guid("88C9F74F-4CE6-41ea-9ED0-D590D2E76386");
        internal static Guid FrameworkId = new Guid("B4707FB6-BA9B-453F-BCC8-C21F35716C27");

        public LoginHelper()
        {
            _currentAuthentications = Enumerable.Empty<AUAu_Authentication>();
        }

        /// <summary>
        /// On success the caller receives the still-open context and is responsible for disposing
        /// it.
        /// </summary>
        public Tuple<Entities, LoginResult> Login(string server, string database, string userName, string password)
        {
            string message=null;
            Entities ctx = null;

            try
            {
                bool integratedSecurity;
                var connectionStringBuilder = GetConnectionStringBuilder(server, database, userName, password, out integratedSecurity);
                ctx = new Entities(connectionStringBuilder.ConnectionString);
                // The connection is opened with read-only intent, so change detection is turned
                // off; proxies with lazy loading let navigation properties load on first access.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                ctx.Configuration.LazyLoadingEnabled = true;
                ctx.Configuration.ProxyCreationEnabled = true;

                AUUs_User user=null;
                if (integratedSecurity)
                {
                    // The security identifier of the account running the process is compared with
                    // the stored AUUs_SID.
                    string sID = WindowsIdentity.GetCurrent().User.Value;

                    user = ctx.AUUs_User.FirstOrDefault(i => i.AUUs_SID == sID);
                }
                else
                {
                    // The comparison ignores case by lowering both sides, and treats a null login
                    // on either side as an empty string.
                    user = ctx.AUUs_User.FirstOrDefault(
                        i => (i.AUUs_Login ?? "").ToLower() == (userName ?? "").ToLower());
                }


                // An unknown user is a normal failed result rather than an exception.
                if (user == null)
                {
                    ctx.Dispose();
                    return new Tuple<Entities, LoginResult>(null, new LoginResult(false, "Invalid user", Enumerable.Empty<AuthenticationInfo>()));
                }


                // The license is read through the plain SQL connection string, not the entity one;
                // a full license or a trial passes, and the exception thrown otherwise is turned
                // into a failed result by the catch below.
                var verifier = new ZendaRa.Tools.ZenvoriaDbLicenseClient(connectionStringBuilder.ProviderConnectionString);
                var licstatus =verifier.GetLicenseStatus("9820", DateTime.Now);

                if (licstatus == null || !(licstatus.LicenseOk || licstatus.IsTrialVersion))
                {
                    throw new NotLicensedExeption("No valid license for SmartKalk found");
                }
                
                // Including product and role lets the projection below read their names without
                // further queries.
                var authentications = ctx.AUAu_Authentication.Include(i => i.AURo_Role).Include(i=>i.AUPr_Product)
                                         .Where(i => i.AUUs_User.AUUs_Id == user.AUUs_Id).ToList();

                _currentAuthentications = authentications;

                return new Tuple<Entities, LoginResult>(ctx, new LoginResult(true, null, authentications.Select(a => new AuthenticationInfo() { Name = a.AUPr_Product.AUPr_Name, Role = a.AURo_Role.AURo_Name })));
            }
            catch (Exception ex)
            {
                // Disposal happens for every failure after the context was created, including the
                // license check.
                ctx?.Dispose();
                message = ex.Message;
            }

            return new Tuple<Entities, LoginResult>(null, new LoginResult(false, message, Enumerable.Empty<AuthenticationInfo>()));
        }

        /// <summary>
        /// A null or empty userName selects Windows authentication and ignores the password; the
        /// out flag tells Login which lookup to use.
        /// </summary>
        private static EntityConnectionStringBuilder GetConnectionStringBuilder(string server, string database, string userName, string password, out bool integratedSecurity)
        {
            var entityBuilder = new EntityConnectionStringBuilder();

            var sqlBuilder = new SqlConnectionStringBuilder();
            sqlBuilder.ConnectTimeout = 30;
            sqlBuilder.DataSource = server;
            sqlBuilder.InitialCatalog = database;
            sqlBuilder.MultipleActiveResultSets = true;
            sqlBuilder.ApplicationIntent = ApplicationIntent.ReadOnly;
            sqlBuilder.ApplicationName = "EntityFramework";

            if (!string.IsNullOrEmpty(userName))
            {
                sqlBuilder.UserID = userName;
                sqlBuilder.Password = password;
                integratedSecurity = false;
            }
            else
            {
                sqlBuilder.IntegratedSecurity = true;
                integratedSecurity = true;
            }


            // The model's mapping files are loaded as resources embedded in the loaded assemblies.
            entityBuilder.Metadata = "res://*/Entity.SimpleEntities.csdl|res://*/Entity.SimpleEntities.ssdl|res://*/Entity.SimpleEntities.msl";
            entityBuilder.Provider = "System.Data.SqlClient";
            entityBuilder.ProviderConnectionString = sqlBuilder.ConnectionString;
            return entityBuilder;
        }

        public bool IsAuthenticated(Guid productId)
        {
            return _currentAuthentications.Any(i => i.AUAu_Product_Id == productId);
        }
        /// <summary>
        /// Returns the AUAu_Id of the first matching authentication, or Guid.Empty when none
        /// matches.
        /// </summary>
        public Guid GetAuthentication(Guid productId)
        {
            var auth= _currentAuthentications.FirstOrDefault(i => i.AUAu_Product_Id == productId);

            if(auth==null)
                return Guid.Empty;

            return auth.AUAu_Id;
        }

        /// <summary>
        /// Takes the user id from the first loaded authentication; a user with no authentications,
        /// or no login yet, gives Guid.Empty.
        /// </summary>
        public Guid GetUserId()
        {
            var auth = _currentAuthentications.FirstOrDefault();

            return auth?.AUAu_User_Id ?? Guid.Empty;
        }
    }

}
