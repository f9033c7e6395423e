/*
 * Tests the GS1 location lookup and the article mapping integration against RegistersStandIn's
 * server, which the constructor starts first. The mapping test takes one mapping through its whole
 * life: add, find by article and by supplier, validate, report and delete. It uses a fresh article
 * number each run, so rows left by earlier runs cannot match.
 */
using Qualeria.Integration.Registers.Gs1;
using Qualeria.Integration.Registers.Mappers;
using Xunit;
using static Qualeria.Integration.Registers.Mappers.Dtos;

namespace Qualeria.Tests.Registers
{
    public class Gs1AndMappingTests
    {
        public Gs1AndMappingTests()
        {
            RegistersStandIn.Start();
        }

        private static Gs1Integrator CreateGs1()
        {
            // The integrator gets an API URL, a token URL, the scope "gln.read", and the client id
            // and secret as functions returning fixed strings.
            return new Gs1Integrator( new Gs1Config( RegistersStandIn.Url( "Gs1Api" ), RegistersStandIn.Url( "Gs1Token" ), "gln.read",
                () => "standin-client", () => "standin-secret" ) );
        }

        [Fact]
        public async Task Gs1_details_and_search_give_the_locations()
        {
            var gs1 = CreateGs1();

            var details = Assert.Single( ( await gs1.GetDetails( 7080001000014 ) ).Entries );
            // DisplayName joins name, street, postcode and city, then GLN, organisation number and
            // phone, into one line.
            Assert.Equal( "Fjordbygg AS Lager, Kaigaten 1, 5003 Bergen - GLN: 7080001000014 - OrgNo: 987654325 - Tlf: 55123456", details.DisplayName );

            // A name search with the other criteria null returns every matching location, here two
            // GLNs in this order.
            var byName = ( await gs1.Search( null, "fjordbygg", null, null ) ).Entries.Select( e => e.GLN );
            Assert.Equal( new[] { "7080001000014", "7080001000021" }, byName );

            // The short number 7080002 matches as a GLN prefix, while the full 13-digit GLN
            // matches exactly one location.
            var byPrefix = Assert.Single( ( await gs1.Search( 7080002, null, null, null ) ).Entries );
            Assert.Equal( "Vestland Rør og Varme AS", byPrefix.Name );

            var byFullGln = Assert.Single( ( await gs1.Search( 7080001000021, null, null, null ) ).Entries );
            Assert.Equal( "Oslo", byFullGln.City );
        }

        [Fact]
        public async Task Article_mapping_is_added_found_validated_reported_and_deleted()
        {
            // A random six-character suffix keeps each run's article number unique.
            var article = "GP13-" + Guid.NewGuid().ToString( "N" ).Substring( 0, 6 );
            // The unit is given as " M² " and looked up as "m2", and the source as "NOBB" but
            // looked up as "nobb". The lookup therefore matches across padding, case and the
            // superscript.
            var dto = ArticleMappingIntegrator.CreateMappingDto( RegistersStandIn.CustomerId, article, " M² ", "NOBB", "4711", "m2",
                "Gipsplate 13 mm", "7080001000014", "Fjordbygg AS" );
            Assert.True( ArticleMappingIntegrator.AddMapping( dto ) );

            // IsMyMapping is true because the mapping was added with the CustomerId that
            // RegistersStandIn configured.
            var mapping = Assert.Single( await ArticleMappingIntegrator.GetMappingsForArticleAsync( "nobb", article, "m2" ) );
            Assert.True( mapping.IsMyMapping );
            Assert.Equal( "4711", mapping.MappedNumber );
            Assert.Equal( mapping.Id, Assert.Single( ArticleMappingIntegrator.GetMappingsForSupplier( "nobb", "7080001000014", article ) ).Id );

            Assert.True( ArticleMappingIntegrator.ValidateMappings( new List<ValidateMappingDto> { new ValidateMappingDto { Id = mapping.Id, IsValidated = true } } ) );
            // A null unit still finds the mapping, which now reads as validated.
            Assert.True( Assert.Single( await ArticleMappingIntegrator.GetMappingsForArticleAsync( "nobb", article, null ) ).IsValidated );
            Assert.True( ArticleMappingIntegrator.ReportMappings( new List<CreateMappingReportDto>
            {
                new CreateMappingReportDto { MappingId = mapping.Id, CustomerId = RegistersStandIn.CustomerId, Reason = "Feil enhet" }
            } ) );

            // Deleting takes the customer id; afterwards the article lookup comes back empty.
            Assert.True( ArticleMappingIntegrator.DeleteMapping( RegistersStandIn.CustomerId, mapping.Id ) );
            Assert.Empty( await ArticleMappingIntegrator.GetMappingsForArticleAsync( "nobb", article, null ) );
        }
    }
}
