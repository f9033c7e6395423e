using Qualeria.Integration.Registers.BrReg;
using Qualeria.Integration.Registers.GeoNames;
using Qualeria.Integration.Registers.Mappers;
using Qualeria.Registers.StandIn;

namespace Qualeria.Tests.Registers
{
    /// <summary>
    /// Starts the registers stand-in once, on a free loopback port, and points the integrators that keep
    /// their base URL in a static setting at it.
    /// </summary>
    internal static class RegistersStandIn
    {
        public const string CustomerId = "customer-1";

        private static readonly Lazy<StandInServer> _server = new Lazy<StandInServer>( () =>
        {
            var server = StandInServer.Start( 0 );
            BrRegIntegrator.BaseUrl = server.ServiceUrls["BrReg"];
            GeoNamesIntegrator.BaseUrl = server.ServiceUrls["GeoNames"];
            ArticleMappingIntegrator.SetConfig( server.ServiceUrls["ArticleMapping"], "standin-user", "standin-password", CustomerId );
            return server;
        } );

        public static string Url( string service )
        {
            return _server.Value.ServiceUrls[service];
        }

        public static void Start()
        {
            _ = _server.Value;
        }
    }
}
