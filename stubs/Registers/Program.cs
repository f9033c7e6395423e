// Stand-in for the outside services that 005 calls (BrReg, CVR, GeoNames, GS1, article mapping, SSB, StatBank).
// Start: dotnet run --project stubs/Registers -- 5080   (the port; 0 picks a free one)
using Qualeria.Registers.StandIn;

var port = args.Length > 0 ? int.Parse( args[0] ) : 5080;
using var server = StandInServer.Start( port );
Console.WriteLine( $"Registers stand-in listening on {server.BaseUrl}" );
foreach ( var service in server.ServiceUrls )
{
    Console.WriteLine( $"  {service.Key,-15} {service.Value}" );
}
server.WaitForShutdown();
