// Stand-in for the article mapping service that 005 calls (mapping/...): HTTP Basic users from the
// "mappingUsers" entry of registers-data.json; the mappings posted to it are kept in memory.
using System.Text;
using System.Text.Json.Nodes;

namespace Qualeria.Registers.StandIn
{
    internal static class ArticleMappingService
    {
        public static void Map( WebApplication app, JsonArray users )
        {
            var mappings = new List<JsonObject>();
            var gate = new object();
            long lastId = 0;

            var group = app.MapGroup( "/articlemapping/mapping" );
            // A refused request gets a JSON error with status 401 but no WWW-Authenticate
            // challenge, which HTTP requires on every 401 response.
            group.AddEndpointFilter( async ( context, next ) =>
                IsUser( users, context.HttpContext.Request ) ? await next( context ) : StandInServer.Error( "unauthorized", 401 ) );

            IResult Find( HttpRequest request, Func<JsonObject, bool> match )
            {
                string customerId = request.Headers["customerId"];
                lock ( gate )
                {
                    var hits = mappings.Where( match ).Select( m =>
                    {
                        var copy = m.DeepClone().AsObject();
                        copy["isMyMapping"] = customerId != null && CompanyRegisters.Text( m, "customerId" ) == customerId;
                        copy.Remove( "customerId" );
                        return (JsonNode)copy;
                    } ).ToArray();
                    return StandInServer.Json( new JsonArray( hits ) );
                }
            }

            bool Same( JsonObject mapping, string name, string value )
            {
                return string.Equals( CompanyRegisters.Text( mapping, name ), value, StringComparison.OrdinalIgnoreCase );
            }

            group.MapGet( "source/{articleSource}/supplier/{supplierIdentifier}/article/{articleNumber}",
                ( string articleSource, string supplierIdentifier, string articleNumber, HttpRequest request ) =>
                    Find( request, m => Same( m, "articleSource", articleSource ) && Same( m, "mappedSupplierId", supplierIdentifier )
                        && Same( m, "articleNumber", articleNumber ) ) );

            group.MapGet( "source/{articleSource}/article/{articleNumber}",
                ( string articleSource, string articleNumber, HttpRequest request ) =>
                    Find( request, m => Same( m, "articleSource", articleSource ) && Same( m, "articleNumber", articleNumber ) ) );

            group.MapGet( "source/{articleSource}/article/{articleNumber}/unit/{articleUnit}",
                ( string articleSource, string articleNumber, string articleUnit, HttpRequest request ) =>
                    Find( request, m => Same( m, "articleSource", articleSource ) && Same( m, "articleNumber", articleNumber )
                        && Same( m, "articleUnit", articleUnit ) ) );

            IResult Add( IEnumerable<JsonNode> items )
            {
                var toAdd = items.Select( i => i.AsObject() ).ToList();
                lock ( gate )
                {
                    foreach ( var mapping in toAdd )
                    {
                        var stored = mapping.DeepClone().AsObject();
                        stored["id"] = ++lastId;
                        mappings.Add( stored );
                    }
                }

                return StandInServer.Json( new JsonObject { ["added"] = toAdd.Count } );
            }

            group.MapPost( "add", async ( HttpRequest request ) => Add( new[] { await JsonNode.ParseAsync( request.Body ) } ) );

            group.MapPost( "addMany", async ( HttpRequest request ) => Add( ( await JsonNode.ParseAsync( request.Body ) ).AsArray() ) );

            group.MapDelete( "{customerId}/{id:long}", ( string customerId, long id ) =>
            {
                lock ( gate )
                {
                    var mapping = mappings.FirstOrDefault( m => (long)m["id"] == id && CompanyRegisters.Text( m, "customerId" ) == customerId );
                    var deleted = mapping != null && mappings.Remove( mapping );
                    var result = new JsonObject { ["customerId"] = customerId, ["id"] = id, ["deleted"] = deleted, ["error"] = deleted ? null : "mapping not found" };
                    return StandInServer.Json( result, deleted ? 200 : 404 );
                }
            } );

            group.MapPost( "report", async ( HttpRequest request ) =>
            {
                var items = ( await JsonNode.ParseAsync( request.Body ) ).AsArray();
                lock ( gate )
                {
                    if ( items.Any( r => !mappings.Any( m => (long)m["id"] == (long)r["mappingId"] ) ) )
                    {
                        return StandInServer.Error( "mapping not found", 404 );
                    }

                    return StandInServer.Json( new JsonObject { ["reported"] = items.Count } );
                }
            } );

            group.MapPost( "validate", async ( HttpRequest request ) =>
            {
                var items = ( await JsonNode.ParseAsync( request.Body ) ).AsArray();
                lock ( gate )
                {
                    var targets = items.Select( v => ( v, m: mappings.FirstOrDefault( m => (long)m["id"] == (long)v["id"] ) ) ).ToList();
                    if ( targets.Any( t => t.m == null ) )
                    {
                        return StandInServer.Error( "mapping not found", 404 );
                    }

                    foreach ( var ( v, m ) in targets )
                    {
                        m["isValidated"] = (bool)v["isValidated"];
                        m["isAutoMapping"] = (bool)v["isAutoMapping"];
                    }

                    return StandInServer.Json( new JsonObject { ["validated"] = targets.Count } );
                }
            } );
        }

        private static bool IsUser( JsonArray users, HttpRequest request )
        {
            string authorization = request.Headers.Authorization;
            // The scheme is matched case-sensitively, so a header starting "basic " is refused,
            // though HTTP treats authentication scheme names as case-insensitive.
            if ( authorization == null || !authorization.StartsWith( "Basic " ) )
            {
                return false;
            }

            var pair = Encoding.UTF8.GetString( Convert.FromBase64String( authorization.Substring( 6 ) ) ).Split( ':', 2 );
            return pair.Length == 2 && users.Any( u => CompanyRegisters.Text( u, "username" ) == pair[0] && CompanyRegisters.Text( u, "password" ) == pair[1] );
        }
    }
}
