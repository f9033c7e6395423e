/*
 * Tests how PriceIndexHelper loads price index series from index services and falls back to
 * built-in data when nothing answers. The helper keeps its endpoints, country code and loaded
 * indices in static state, so each test sets that state first. The collection attribute keeps
 * these tests from running in parallel with other tests in the same collection.
 */
using System.Net;
using System.Net.Sockets;
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Integration.Registers.Ssb;
using Qualeria.Registers.StandIn;
using Xunit;

namespace Qualeria.Tests.CommonRest
{
    [Collection( "Price index services" )]
    public class PriceIndexHelperTests
    {
        [Fact]
        public void Initialize_takes_the_index_series_from_the_ssb_service()
        {
            using var server = StandInServer.Start( 0 );
            PriceIndexHelper.Setup( server.ServiceUrls["Ssb"], server.ServiceUrls["StatBank"], 5000 );
            // Clears state an earlier test may have left, so the list comes only from this call.
            PriceIndexHelper.CountryCode = null;
            PriceIndexHelper.PriceIndices = new List<IndexItem>();

            PriceIndexHelper.InitializeDefault();

            Assert.Equal( PriceIndexRepository.DefaultIndexId, PriceIndexHelper.CurrentSource.Id );
            Assert.Equal( 14, PriceIndexHelper.PriceIndices.Count );
            var newest = PriceIndexHelper.PriceIndices[0];
            Assert.Equal( ( 2024, 2, 134.2 ), ( newest.Year, newest.Month, newest.Index ) );

            // The Danish series comes from StatBank by quarter; a quarter counts as its last month.
            PriceIndexHelper.CountryCode = "da";
            PriceIndexHelper.PriceIndices = new List<IndexItem>();
            PriceIndexHelper.InitializeDefault();
            // Reset straight away so later tests read the default series.
            PriceIndexHelper.CountryCode = null;

            Assert.Equal( new[] { 124.0, 123.1, 122.4, 122.0, 121.3 }, PriceIndexHelper.PriceIndices.Select( i => i.Index ) );
            // The first quarter is stored as month 3 and the fourth quarter of the year before as
            // month 12.
            Assert.Equal( ( 2024, 3 ), ( PriceIndexHelper.PriceIndices[0].Year, PriceIndexHelper.PriceIndices[0].Month ) );
            Assert.Equal( ( 2023, 12 ), ( PriceIndexHelper.PriceIndices[1].Year, PriceIndexHelper.PriceIndices[1].Month ) );
        }

        [Fact]
        public void Initialize_with_nothing_listening_falls_back_to_the_embedded_indices()
        {
            // Port 0 lets the system pick a free port; stopping the listener leaves that port with
            // nothing listening.
            var listener = new TcpListener( IPAddress.Loopback, 0 );
            listener.Start();
            var deadUrl = $"http://127.0.0.1:{( (IPEndPoint)listener.LocalEndpoint ).Port}/ssb";
            listener.Stop();
            PriceIndexHelper.Setup( deadUrl, deadUrl, 2000 );
            PriceIndexHelper.CountryCode = null;
            PriceIndexHelper.PriceIndices = new List<IndexItem>();

            // This source id is not cached, so with the service unreachable the fallback indices
            // are used.
            PriceIndexHelper.Initialize( new IndexSource { Id = 424242, Name = "Not cached" }, "Any" );

            Assert.Equal( 6, PriceIndexHelper.PriceIndices.Count );
            var newest = PriceIndexHelper.PriceIndices[0];
            Assert.Equal( ( 2023, 6, 134.1 ), ( newest.Year, newest.Month, newest.Index ) );
            // Six months, newest first, with the oldest at month 1 of the same year.
            Assert.Equal( ( 2023, 1 ), ( PriceIndexHelper.PriceIndices[5].Year, PriceIndexHelper.PriceIndices[5].Month ) );

            // The older static list, first read here with the same dead service and nothing cached,
            // falls back to the indices.txt copied beside the assembly.
            PriceIndexRepository._cache.Remove( PriceIndexRepository.DefaultIndexId );
            Assert.Equal( 6, PriceIndex.PriceIndices.Count );
            Assert.Equal( ( 2023, 6, 134.1 ), ( PriceIndex.PriceIndices[0].Year, PriceIndex.PriceIndices[0].Month, PriceIndex.PriceIndices[0].Index ) );
        }
    }
}
