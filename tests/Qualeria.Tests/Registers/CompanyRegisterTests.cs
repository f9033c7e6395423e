/*
 * Exercises the company register integrations against the local server that RegistersStandIn
 * starts in the constructor: BrReg lookup and search, CVR search and validation, and GeoNames zip
 * lookup. Start runs for every test instance, but only the first call creates the server and
 * writes the integrators' static base URLs. BrReg lookups also leave one JSON file per
 * organisation number in a temporary folder. The tests delete that file first, so no earlier run's
 * file can satisfy the lookup.
 */
using Qualeria.Integration.Registers.BrReg;
using Qualeria.Integration.Registers.Cvr;
using Qualeria.Integration.Registers.GeoNames;
using Qualeria.Utilities;
using Xunit;

namespace Qualeria.Tests.Registers
{
    public class CompanyRegisterTests
    {
        public CompanyRegisterTests()
        {
            RegistersStandIn.Start();
        }

        /// <summary>
        /// Builds the cache path for an organisation number under SKTemp/BrReg in the temporary
        /// folder. When delete is set, it removes an existing file; a missing file is left alone.
        /// </summary>
        private static string CacheFile( string orgNo, bool delete = false )
        {
            var file = Path.Combine( FileUtils.GetTemporaryFolder(), "SKTemp", "BrReg", orgNo + ".json" );
            if ( delete && File.Exists( file ) )
            {
                File.Delete( file );
            }

            return file;
        }

        [Fact]
        public void GetBrRegData_fetches_the_unit_and_caches_it()
        {
            CacheFile( "987654325", delete: true );

            var unit = BrRegIntegrator.GetBrRegData( "987654325" );

            Assert.Equal( "FJORDBYGG AS", unit.navn );
            Assert.Equal( "41.200", unit.naeringskode1.kode );
            // The file exists only because the lookup wrote it, since the test removed it before
            // fetching.
            Assert.True( File.Exists( CacheFile( "987654325" ) ) );
        }

        [Fact]
        public void GetBrRegData_of_an_unknown_number_is_null()
        {
            CacheFile( "111111111", delete: true );

            // An unknown number gives null, not an exception.
            Assert.Null( BrRegIntegrator.GetBrRegData( "111111111" ) );
        }

        [Fact]
        public void SearchBrReg_by_name_skips_bankrupt_units_and_wins_over_the_number()
        {
            // The lower-case name finds the upper-case unit, so the name match ignores case. When
            // both a name and a number are given, the single result matches the name, not the unit
            // that 987654325 returns.
            Assert.Equal( new[] { "FJORDBYGG AS" }, BrRegIntegrator.SearchBrReg( "fjordbygg", null ).Select( u => u.navn ) );
            Assert.Equal( "VESTLAND RØR OG VARME AS", Assert.Single( BrRegIntegrator.SearchBrReg( "vestland", "987654325" ) ).navn );
        }

        [Fact]
        public async Task Cvr_search_by_name_gives_the_company_and_its_owners()
        {
            // CvrIntegrator keeps its base URI per instance, so it is pointed at the server here
            // instead of through a static setting.
            var integrator = new CvrIntegrator { BaseUri = RegistersStandIn.Url( "Cvr" ) };

            var result = await integrator.Search( "nordhavn", CvrCountry.DK );

            Assert.Equal( 31415926, result.vat );
            Assert.Equal( new[] { "Karen Holm", "Jens Lund" }, result.owners.Select( o => o.Name ) );
        }

        [Fact]
        public void CvrValidator_checks_company_and_phone_numbers_by_country()
        {
            var cvr = new CvrIntegrator();

            // 987654325 and 987654326 differ only in the last digit, so that digit decides
            // validity. For Denmark, the letter in 3141592A is enough to refuse it.
            Assert.True( cvr.IsValidCompanyNumber( "987654325", CvrCountry.NO ) );
            Assert.True( cvr.IsValidCompanyNumber( "998877660", CvrCountry.NO ) );   // remainder 0 gives check digit 0
            Assert.False( cvr.IsValidCompanyNumber( "987654326", CvrCountry.NO ) );  // wrong check digit
            Assert.True( cvr.IsValidCompanyNumber( "31415926", CvrCountry.DK ) );
            Assert.False( cvr.IsValidCompanyNumber( "3141592A", CvrCountry.DK ) );
            // A phone number passes with or without the +47 prefix, but the Danish check refuses a
            // number carrying that Norwegian prefix.
            Assert.True( cvr.IsValidPhoneNumber( "+4755123456", CvrCountry.NO ) );
            Assert.True( cvr.IsValidPhoneNumber( "55004712", CvrCountry.NO ) );      // prefix digits inside the number stay
            Assert.True( cvr.IsValidPhoneNumber( "+4533221100", CvrCountry.DK ) );
            Assert.False( cvr.IsValidPhoneNumber( "+4733221100", CvrCountry.DK ) );  // the other country's prefix
        }

        [Fact]
        public void SearchZipCode_gives_the_place_or_null()
        {
            // An unknown zip code gives null rather than an empty place.
            Assert.Equal( "Oslo", GeoNamesIntegrator.SearchZipCode( "NO", "0150" ).placeName );
            Assert.Null( GeoNamesIntegrator.SearchZipCode( "NO", "9999" ) );
        }
    }
}
