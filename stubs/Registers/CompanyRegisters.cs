// Stand-in for the company and place registers that 005 calls: BrReg (Enhetsregisteret), CVR (cvrapi) and GeoNames.
// Answers from the "brreg", "cvr" and "postalcodes" entries of registers-data.json.
using System.Text.Json.Nodes;

namespace Qualeria.Registers.StandIn
{
    internal static class CompanyRegisters
    {
        private const string BrRegPath = "/brreg/enhetsregisteret/api/enheter";

        public static void Map( WebApplication app, JsonNode data )
        {
            var units = data["brreg"].AsArray().Select( u => u.AsObject() ).ToList();
            var companies = data["cvr"].AsArray().Select( c => c.AsObject() ).ToList();
            var postalCodes = data["postalcodes"].AsArray().Select( p => p.AsObject() ).ToList();

            app.MapGet( BrRegPath, ( HttpRequest request ) =>
            {
                string name = request.Query["navn"];
                // Here navn and konkurs must both be given, or the request ends in an exception,
                // and every hit comes back in one unpaged answer; Enhetsregisteret treats both as
                // optional filters and pages its results.
                var bankrupt = bool.Parse( request.Query["konkurs"] );
                var hits = units
                    .Where( u => Text( u, "navn" ).Contains( name, StringComparison.OrdinalIgnoreCase ) && (bool)u["konkurs"] == bankrupt )
                    .Select( u => WithLink( request, u ) )
                    .ToArray();
                return StandInServer.Json( new JsonObject
                {
                    ["_embedded"] = new JsonObject { ["enheter"] = new JsonArray( hits ) },
                } );
            } );

            app.MapGet( BrRegPath + "/{orgNo}", ( string orgNo, HttpRequest request ) =>
            {
                var unit = units.FirstOrDefault( u => Text( u, "organisasjonsnummer" ) == orgNo );
                return unit == null
                    ? StandInServer.Error( $"Enhet med organisasjonsnummer {orgNo} finnes ikke", 404 )
                    : StandInServer.Json( WithLink( request, unit ) );
            } );

            app.MapGet( "/cvr/api", ( HttpRequest request ) =>
            {
                string country = request.Query["country"];
                string name = request.Query["name"];
                var hit = companies.FirstOrDefault( c => Text( c, "country" ) == country && Text( c, "name" ).Contains( name, StringComparison.OrdinalIgnoreCase ) );
                return hit == null ? StandInServer.Error( "NOT_FOUND", 404 ) : StandInServer.Json( hit.DeepClone() );
            } );

            // GeoNames requires a username parameter on each call, but this stub reads none.
            app.MapGet( "/geonames/postalCodeLookupJSON", ( HttpRequest request ) =>
            {
                string country = request.Query["country"];
                string postalCode = request.Query["postalcode"];
                var hits = postalCodes
                    .Where( p => string.Equals( Text( p, "countryCode" ), country, StringComparison.OrdinalIgnoreCase ) && Text( p, "postalcode" ) == postalCode )
                    .Select( p => p.DeepClone() )
                    .ToArray();
                return StandInServer.Json( new JsonObject { ["postalcodes"] = new JsonArray( hits ) } );
            } );
        }

        private static JsonNode WithLink( HttpRequest request, JsonObject unit )
        {
            var copy = unit.DeepClone().AsObject();
            copy["_links"] = new JsonObject
            {
                ["self"] = new JsonObject { ["href"] = $"{request.Scheme}://{request.Host}{BrRegPath}/{Text( unit, "organisasjonsnummer" )}" }
            };
            return copy;
        }

        internal static string Text( JsonNode node, string name )
        {
            return node?[name]?.GetValue<string>() ?? "";
        }
    }
}
