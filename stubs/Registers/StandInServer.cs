// Stand-in for the outside services that 005 calls (BrReg, CVR, GeoNames, GS1, article mapping, SSB, StatBank).
// Not the real services: one small HTTP server on 127.0.0.1 that answers their endpoints from registers-data.json.
using System.Text;
using System.Text.Json.Nodes;

namespace Qualeria.Registers.StandIn
{
    public sealed class StandInServer : IDisposable
    {
        private readonly WebApplication _app;

        public string BaseUrl { get; }

        /// <summary>
        /// The base URL to give each integrator, by service name.
        /// </summary>
        public IReadOnlyDictionary<string, string> ServiceUrls { get; }

        private StandInServer( WebApplication app, string baseUrl )
        {
            _app = app;
            BaseUrl = baseUrl;
            ServiceUrls = new Dictionary<string, string>
            {
                ["BrReg"] = baseUrl + "/brreg/enhetsregisteret/api/",
                ["Cvr"] = baseUrl + "/cvr/api",
                ["GeoNames"] = baseUrl + "/geonames",
                ["Gs1Token"] = baseUrl + "/gs1/token",
                ["Gs1Api"] = baseUrl + "/gs1/api/",
                ["ArticleMapping"] = baseUrl + "/articlemapping/",
                ["Ssb"] = baseUrl + "/ssb/api/v0/dataset",
                ["StatBank"] = baseUrl + "/statbank/data",
            };
        }

        /// <summary>
        /// Starts the server on 127.0.0.1 at the given port (0 picks a free one).
        /// </summary>
        public static StandInServer Start( int port )
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            var app = builder.Build();
            app.Urls.Add( $"http://127.0.0.1:{port}" );

            var data = LoadData();
            CompanyRegisters.Map( app, data );
            Gs1Service.Map( app, data["gs1"] );
            ArticleMappingService.Map( app, data["mappingUsers"].AsArray() );
            PriceIndexServices.Map( app, data );

            app.Start();
            return new StandInServer( app, app.Urls.First().TrimEnd( '/' ) );
        }

        public void WaitForShutdown()
        {
            _app.WaitForShutdown();
        }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ( (IDisposable)_app ).Dispose();
        }

        private static JsonNode LoadData()
        {
            using ( var stream = typeof( StandInServer ).Assembly.GetManifestResourceStream( "Qualeria.Registers.StandIn.registers-data.json" ) )
            {
                return JsonNode.Parse( stream );
            }
        }

        internal static IResult Json( JsonNode node, int status = 200 )
        {
            return Results.Text( node.ToJsonString(), "application/json", Encoding.UTF8, status );
        }

        internal static IResult Error( string message, int status )
        {
            return Json( new JsonObject { ["error"] = message }, status );
        }
    }
}
