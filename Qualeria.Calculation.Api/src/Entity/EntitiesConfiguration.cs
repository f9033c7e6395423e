using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;

namespace Qualeria.Calculation.Api.Entity
{
    /// <summary>
    /// Registers EF6's SQL Server provider in code: on .NET there is no machine.config or app.config
    /// to name it, and the embedded model (Entity.SimpleEntities.*) asks for System.Data.SqlClient.
    /// </summary>
    public class EntitiesConfiguration : DbConfiguration
    {
        public EntitiesConfiguration()
        {
            SetProviderFactory("System.Data.SqlClient", SqlClientFactory.Instance);
            SetProviderServices("System.Data.SqlClient", SqlProviderServices.Instance);
        }
    }

    [DbConfigurationType(typeof(EntitiesConfiguration))]
    public partial class Entities
    {
    }
}
