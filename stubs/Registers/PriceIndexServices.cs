// Stand-in for the price index services that 005 calls: SSB's dataset API (JSON-stat by dataset id) and
// Statistics Denmark's StatBank data API (POST of a table query). Answers from the "ssb" and "statbank"
// entries of registers-data.json; the change columns are computed from the index values.
using System.Text.Json.Nodes;

namespace Qualeria.Registers.StandIn
{
    internal static class PriceIndexServices
    {
        public static void Map( WebApplication app, JsonNode data )
        {
            var ssb = data["ssb"].AsObject();
            var statbank = data["statbank"].AsObject();

            app.MapGet( "/ssb/api/v0/dataset/{id}.json", ( string id ) =>
            {
                var dataset = ssb[id];
                if ( dataset == null )
                {
                    return Results.Text( $"Dataset {id} not found", "text/plain", statusCode: 404 );
                }

                var subjects = dataset["subjects"].AsArray();
                var times = subjects.SelectMany( s => s["values"].AsObject().Select( v => v.Key ) ).Distinct().Order( StringComparer.Ordinal ).ToList();

                // Layout Arbeidstype x Tid x ContentsCode: the index, the change from the month before and from a year before.
                var values = new JsonArray();
                foreach ( var subject in subjects )
                {
                    var series = subject["values"];
                    double? At( int i ) => i >= 0 ? (double?)series[times[i]] : null;
                    for ( var i = 0; i < times.Count; i++ )
                    {
                        values.Add( At( i ) );
                        values.Add( Change( At( i ), At( i - 1 ) ) );
                        values.Add( Change( At( i ), At( i - 12 ) ) );
                    }
                }

                var contents = new[] { ( "Byggindeks", "Byggjekostnadsindeks" ), ( "EndrForrMnd", "Endring frå månaden før (prosent)" ), ( "EndrForrAar", "Endring frå same månad året før (prosent)" ) };
                var dimension = new JsonObject
                {
                    ["Arbeidstype"] = Dimension( "arbeidstype", subjects.Select( s => ( CompanyRegisters.Text( s, "code" ), CompanyRegisters.Text( s, "label" ) ) ) ),
                    ["Tid"] = Dimension( "tid", times.Select( t => ( t, t ) ) ),
                    ["ContentsCode"] = Dimension( "statistikkvariabel", contents ),
                    ["id"] = new JsonArray( "Arbeidstype", "Tid", "ContentsCode" ),
                    ["size"] = new JsonArray( subjects.Count, times.Count, contents.Length ),
                    ["role"] = new JsonObject { ["time"] = new JsonArray( "Tid" ), ["metric"] = new JsonArray( "ContentsCode" ) },
                };
                // In this stub, updated is the time of the request, while SSB reports when the
                // table was last updated.
                return StandInServer.Json( new JsonObject
                {
                    ["dataset"] = new JsonObject
                    {
                        ["dimension"] = dimension,
                        ["label"] = dataset["label"].DeepClone(),
                        ["source"] = "Statistisk sentralbyrå (stand-in)",
                        ["updated"] = DateTimeOffset.UtcNow.ToString( "o" ),
                        ["value"] = values,
                    }
                } );
            } );

            app.MapPost( "/statbank/data", async ( HttpRequest request ) =>
            {
                var query = await JsonNode.ParseAsync( request.Body );
                // A table that is missing from the data ends in an exception here, and the query's
                // format field is not read; Statistics Denmark answers an unknown table with an
                // error and returns data in the format asked for.
                var table = statbank[query["table"].GetValue<string>()];
                var variables = table["variables"].AsObject();
                var series = table["values"].AsObject();
                var asked = query["variables"].AsArray()
                    .ToDictionary( v => CompanyRegisters.Text( v, "code" ), v => v["values"].AsArray().Select( x => x.GetValue<string>() ).ToList() );

                // Each variable with the values asked for; the time ("Tid", asked as "*") with all of the table's periods, oldest first.
                var dimension = new JsonObject();
                var ids = new JsonArray();
                var sizes = new JsonArray();
                foreach ( var variable in variables )
                {
                    var labels = variable.Value.AsObject();
                    var codes = asked[variable.Key];
                    dimension[variable.Key] = Dimension( variable.Key, codes.Select( c => ( c, labels[c].GetValue<string>() ) ) );
                    ids.Add( variable.Key );
                    sizes.Add( codes.Count );
                }

                var times = series.Select( s => s.Key ).Order( StringComparer.Ordinal ).ToList();
                dimension["Tid"] = Dimension( "time", times.Select( t => ( t, t ) ) );
                ids.Add( "Tid" );
                sizes.Add( times.Count );
                dimension["id"] = ids;
                dimension["size"] = sizes;
                dimension["role"] = new JsonObject { ["time"] = new JsonArray( "Tid" ) };

                return StandInServer.Json( new JsonObject
                {
                    ["dataset"] = new JsonObject
                    {
                        ["dimension"] = dimension,
                        ["label"] = table["label"].DeepClone(),
                        ["source"] = "Statistics Denmark (stand-in)",
                        ["updated"] = DateTimeOffset.UtcNow.ToString( "o" ),
                        ["value"] = new JsonArray( times.Select( t => series[t].DeepClone() ).ToArray() ),
                    }
                } );
            } );
        }

        private static double? Change( double? value, double? before )
        {
            return value.HasValue && before.HasValue ? Math.Round( ( value.Value / before.Value - 1 ) * 100, 1 ) : null;
        }

        private static JsonObject Dimension( string label, IEnumerable<(string Code, string Label)> categories )
        {
            var index = new JsonObject();
            var labels = new JsonObject();
            foreach ( var category in categories )
            {
                index[category.Code] = index.Count;
                labels[category.Code] = category.Label;
            }

            return new JsonObject { ["label"] = label, ["category"] = new JsonObject { ["index"] = index, ["label"] = labels } };
        }
    }
}
