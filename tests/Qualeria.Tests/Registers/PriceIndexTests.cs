/*
 * Reads SSB price index series through a PriceIndexRepository pointed at RegistersStandIn's
 * server. It checks the parsed result for the default source and the refusal of an unknown one.
 * The Collection attribute puts the class in "Price index services", so xUnit does not run it in
 * parallel with other classes in that collection.
 */
using Qualeria.Integration.Registers.Ssb;
using Xunit;

namespace Qualeria.Tests.Registers
{
    [Collection( "Price index services" )]
    public class PriceIndexTests
    {
        public PriceIndexTests()
        {
            RegistersStandIn.Start();
        }

        [Fact]
        public void Ssb_default_index_comes_newest_first_per_work_type()
        {
            var source = PriceIndexRepository.GetSources().Single( s => s.Id == PriceIndexRepository.DefaultIndexId );

            var data = new PriceIndexRepository( RegistersStandIn.Url( "Ssb" ) ).GetData( source );

            // GetData gives a dictionary keyed by series name. The total series holds 14 months,
            // newest first, so index 0 is February 2024 and index 13 is January 2023.
            var total = data[PriceIndexRepository.DefaultIndexName].Indices;
            Assert.Equal( 14, total.Count );
            Assert.Equal( ( 2024, 2, 134.2 ), ( total[0].Year, total[0].Month, total[0].Index ) );
            Assert.Equal( ( 2023, 1, 128.4 ), ( total[13].Year, total[13].Month, total[13].Index ) );
            // Series are keyed by their full titles, and this one starts a month earlier than the
            // total.
            var plumbing = data["Byggjekostnadsindeks for bustader i alt (2015=100) - Røyrleggjararbeid"].Indices;
            Assert.Equal( ( 2024, 1, 140.6 ), ( plumbing[0].Year, plumbing[0].Month, plumbing[0].Index ) );
        }

        [Fact]
        public void Ssb_unknown_dataset_throws()
        {
            var source = new IndexSource { Id = 1, Name = "Unknown" };

            // A source id the repository does not know throws InvalidOperationException instead of
            // returning empty data.
            Assert.Throws<InvalidOperationException>( () => new PriceIndexRepository( RegistersStandIn.Url( "Ssb" ) ).GetData( source ) );
        }
    }
}
