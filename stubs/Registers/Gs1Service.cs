// Stand-in for the GS1 GLN register that 005 calls: its OAuth token endpoint, the token exchange and the
// location lookups. Answers from the "gs1" entry of registers-data.json; tokens it issues are kept in memory
// and checked on each call.
using System.Buffers.Text;
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json.Nodes;

namespace Qualeria.Registers.StandIn
{
    internal static class Gs1Service
    {
        public static void Map( WebApplication app, JsonNode data )
        {
            var clients = data["clients"].AsArray();
            var locations = data["locations"].AsArray().Select( l => l.AsObject() ).ToList();
            var clientTokens = new ConcurrentDictionary<string, string>();
            var accessTokens = new ConcurrentDictionary<string, DateTimeOffset>();

            app.MapPost( "/gs1/token", async ( HttpRequest request ) =>
            {
                // Only client_id, client_secret and scope are read and grant_type is ignored, so a
                // request with any grant type, or none, gets a token; an OAuth 2.0 token endpoint
                // refuses a missing or unsupported grant type.
                var form = await request.ReadFormAsync();
                var client = clients.FirstOrDefault( c => CompanyRegisters.Text( c, "clientId" ) == form["client_id"]
                    && CompanyRegisters.Text( c, "clientSecret" ) == form["client_secret"] );
                if ( client == null )
                {
                    return StandInServer.Error( "invalid_client", 401 );
                }

                if ( CompanyRegisters.Text( client, "scope" ) != form["scope"] )
                {
                    return StandInServer.Error( "invalid_scope", 400 );
                }

                var token = Guid.NewGuid().ToString( "N" );
                // This token never lapses here, although expires_in announces 3600 seconds; an
                // OAuth 2.0 access token is no longer accepted once that time has passed.
                clientTokens[token] = form["client_id"];
                return StandInServer.Json( new JsonObject
                {
                    ["token_type"] = "Bearer",
                    ["expires_in"] = 3600,
                    ["ext_expires_in"] = 3600,
                    ["access_token"] = token,
                } );
            } );

            app.MapPost( "/gs1/api/Token/ExchangeToken", async ( HttpRequest request ) =>
            {
                var body = await JsonNode.ParseAsync( request.Body );
                var token = body?["token"]?.GetValue<string>() ?? "";
                if ( !clientTokens.TryGetValue( token, out var clientId ) )
                {
                    return StandInServer.Error( "invalid_token", 401 );
                }

                // An unsigned JWT: the client only reads its expiry.
                var expires = DateTimeOffset.UtcNow.AddHours( 1 );
                var header = new JsonObject { ["alg"] = "none", ["typ"] = "JWT" };
                var payload = new JsonObject { ["sub"] = clientId, ["exp"] = expires.ToUnixTimeSeconds() };
                var jwt = Encode( header ) + "." + Encode( payload ) + ".";
                accessTokens[jwt] = expires;
                return StandInServer.Json( new JsonObject { ["accessToken"] = jwt } );
            } );

            bool IsAuthorized( HttpRequest request )
            {
                string authorization = request.Headers.Authorization;
                // The scheme is matched case-sensitively, so a header starting "bearer " is
                // refused, though HTTP treats the scheme name as case-insensitive.
                return authorization != null && authorization.StartsWith( "Bearer " )
                    && accessTokens.TryGetValue( authorization.Substring( 7 ), out var expires ) && expires > DateTimeOffset.UtcNow;
            }

            app.MapGet( "/gs1/api/Location/get/{gln}", ( string gln, HttpRequest request ) =>
            {
                if ( !IsAuthorized( request ) )
                {
                    return StandInServer.Error( "unauthorized", 401 );
                }

                var location = locations.FirstOrDefault( l => CompanyRegisters.Text( l, "gln" ) == gln );
                return location == null
                    ? StandInServer.Error( "not found", 404 )
                    : StandInServer.Json( new JsonObject { ["location"] = ToItem( location ) } );
            } );

            app.MapPost( "/gs1/api/Location/list/public", async ( HttpRequest request ) =>
            {
                if ( !IsAuthorized( request ) )
                {
                    return StandInServer.Error( "unauthorized", 401 );
                }

                var body = await JsonNode.ParseAsync( request.Body );
                var filters = body?["filters"];
                var fields = new Dictionary<string, string>
                {
                    ["companyPrefixId"] = "companyPrefixId",
                    ["externalId"] = "orgNo",
                    ["name"] = "name",
                    ["city"] = "city",
                };

                IEnumerable<JsonObject> hits = locations;
                foreach ( var field in fields )
                {
                    var filter = filters?[field.Key];
                    if ( filter == null )
                    {
                        continue;
                    }

                    // The integrator filters with the StartsWith operator only.
                    var value = filter["value"].ToString();
                    hits = hits.Where( l => CompanyRegisters.Text( l, field.Value ).StartsWith( value, StringComparison.OrdinalIgnoreCase ) );
                }

                var pageSize = (int)body["pageSize"];
                var all = hits.OrderBy( l => CompanyRegisters.Text( l, "companyPrefixId" ) ).ThenBy( l => CompanyRegisters.Text( l, "gln" ) ).ToList();
                var page = all.Take( pageSize ).Select( ToItem ).ToArray();
                return StandInServer.Json( new JsonObject
                {
                    ["result"] = new JsonObject
                    {
                        ["info"] = new JsonObject { ["pageSize"] = pageSize, ["count"] = page.Length, ["canHaveMoreData"] = all.Count > pageSize },
                        ["items"] = new JsonArray( page ),
                    }
                } );
            } );
        }

        private static JsonNode ToItem( JsonObject location )
        {
            string Text( string name ) => CompanyRegisters.Text( location, name );
            return new JsonObject
            {
                ["id"] = Text( "gln" ),
                ["companyPrefixId"] = Text( "companyPrefixId" ),
                ["locationInfo"] = new JsonObject
                {
                    ["name"] = Text( "name" ),
                    ["address"] = new JsonObject
                    {
                        ["streetAddress"] = Text( "streetAddress" ),
                        ["postalCode"] = Text( "postalCode" ),
                        ["city"] = Text( "city" ),
                    },
                    ["companyNum"] = Text( "orgNo" ),
                    ["phoneNumber"] = Text( "phone" ),
                },
            };
        }

        private static string Encode( JsonNode node )
        {
            return Base64Url.EncodeToString( Encoding.UTF8.GetBytes( node.ToJsonString() ) );
        }
    }
}
