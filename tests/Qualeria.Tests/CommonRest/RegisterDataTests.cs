/*
 * Tests the readers of fixed register data: the tariff register of each trade, the building part
 * lists and the names of lookup value types. The expected codes, names and prices are values of
 * that data, and the building part tests also check what the cached list returns for each flag.
 */
using Qualeria.Calculation.Common.LookupValue;
using Qualeria.Calculation.Common.Tariff;
using Qualeria.Calculation.Common.Utils;
using Xunit;

namespace Qualeria.Tests.CommonRest
{
    public class RegisterDataTests
    {
        [Theory]
        [InlineData( TariffTrade.Carpenter, "1001", 12.5 )]
        [InlineData( TariffTrade.Electro, "3101", 4.2 )]
        [InlineData( TariffTrade.Vvs, "4101", 210.0 )]
        public void TariffRegisterReader_reads_the_register_of_each_trade( TariffTrade trade, string code, double singleDwellingHouse )
        {
            var entries = TariffRegisterReader.Read( trade );

            // The first row of each register here is both title and header.
            Assert.True( entries[0].IsTitle );
            Assert.True( entries[0].IsHeader );
            // Each code occurs once, and its single-dwelling-house value is read as a number.
            var entry = Assert.Single( entries, e => e.Code == code );
            Assert.Equal( singleDwellingHouse, entry.SingleDwellingHouse );
            Assert.False( entry.IsHeader );
        }

        [Fact]
        public void TariffRegisterReader_reads_letter_information_rows_and_missing_prices()
        {
            var entries = TariffRegisterReader.Read( TariffTrade.Carpenter );

            // A code containing letters marks an information row.
            Assert.True( entries.Single( e => e.Code == "10AI" ).IsInformation );
            // The display name carries a letter and a text that the code itself lacks.
            Assert.Equal( "1001a - Legging av bjelker", entries.Single( e => e.Code == "1001" ).DisplayName );
            // A row without a price gives null, not 0.
            Assert.Null( entries.Single( e => e.Code == "2001" ).Cost );
        }

        [Fact]
        public void BuildingPartUtil_gives_the_extended_list_with_nested_parts_and_the_simple_list_without_them()
        {
            var extended = BuildingPartUtil.GetBuildingPartsFromEmbeddedXml( true );
            // The simple list drops the "all" entry, nested parts such as 216 and some top-level
            // parts such as 27.
            var simple = BuildingPartUtil.GetBuildingPartsFromEmbeddedXml( false, false );

            Assert.Equal( "Alle bygningsdeler", extended["-1"].Text );
            Assert.Equal( "Fundamenter", extended["216"].Text );
            Assert.Contains( "27", extended.Keys );
            Assert.DoesNotContain( "-1", simple.Keys );
            Assert.DoesNotContain( "216", simple.Keys );
            Assert.DoesNotContain( "27", simple.Keys );
            Assert.Equal( "Grunn og fundamenter", simple["21"].Text );
            // The cached list keeps its "all" entry when a caller asks for the list without it
            Assert.DoesNotContain( "-1", BuildingPartUtil.GetBuildingPartsFromEmbeddedXml( false ).Keys );
            Assert.Contains( "-1", BuildingPartUtil.GetBuildingPartsFromEmbeddedXml( true ).Keys );
        }

        [Fact]
        public void LookupValueTypeBase_finds_names_by_id()
        {
            var names = LookupValueTypeBase.GetAllLookupValueNames( typeof( LookupValueTypeBase ) );

            // Ten names are found for the base type; an unknown id gives null instead of throwing.
            Assert.Equal( 10, names.Count );
            Assert.Equal( "Chapter", LookupValueTypeBase.GetLookupValueNameFromGuid( new Guid( "6dca10ac-28f8-43ff-ae38-dd7a86500e92" ), typeof( LookupValueTypeBase ) ) );
            Assert.Null( LookupValueTypeBase.GetLookupValueNameFromGuid( Guid.NewGuid(), typeof( LookupValueTypeBase ) ) );
        }
    }
}
