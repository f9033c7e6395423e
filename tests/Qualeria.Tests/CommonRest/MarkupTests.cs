/*
 * Tests chapter markups and the salary calculator settings that a markup item carries as saved
 * text. Markups round-trip through Save and Load. SetSalaryDataForMarkupItem writes the settings
 * into a markup item and derives the item's cost factor and piece-work price from them.
 */
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Markup;
using Xunit;

namespace Qualeria.Tests.CommonRest
{
    public class MarkupTests
    {
        [Fact]
        public void CalculationMarkup_saves_and_loads_its_chapter_markups()
        {
            var id = Guid.NewGuid();
            var markup = new CalculationMarkup( id );
            markup.AddMarkup( "21", 500m, new[] { new ResourceTypeMarkup( ResourceKind.Salary, 10 ), new ResourceTypeMarkup( ResourceKind.Material, 20 ) } );

            // Round-trips through the saved text, so every later assertion reads a loaded copy.
            var loaded = CalculationMarkup.Load( markup.Save() );

            Assert.Equal( id, loaded.CalculationID );
            Assert.Equal( 20, loaded.GetMarkup( "21", ResourceKind.Material ) );
            // A kind or chapter with no markup gives 0 rather than failing.
            Assert.Equal( 0, loaded.GetMarkup( "21", ResourceKind.Machine ) );
            Assert.Equal( 0, loaded.GetMarkup( "22", ResourceKind.Material ) );
            // 550 is the chapter price 500 raised by its 10 percent salary markup.
            Assert.Equal( 550m, loaded.GetSalaryRate( "21" ) );
            // A leading zero is ignored in the chapter lookup, so 021 finds 21.
            Assert.Same( loaded.ChapterMarkups["21"], loaded.GetMarkupItem( "021" ) );
            Assert.Null( loaded.GetMarkupItem( "22" ) );
            // Malformed text gives an empty markup instead of throwing.
            Assert.Empty( CalculationMarkup.Load( "{ not json" ).ChapterMarkups );
        }

        [Fact]
        public void SalaryCalculatorSettings_computes_the_salary_from_its_factors()
        {
            var item = new MarkupItem( "21" ) { Price = 300m };
            item.AddMarkup( new ResourceTypeMarkup( ResourceKind.Salary, 20 ) );

            Assert.True( SalaryCalculatorSettings.SetSalaryDataForMarkupItem( item ) );

            var settings = SalaryCalculatorSettings.Load( item.SalaryCalculatorData );
            var factor = settings.GetSocialAndDirecCostFactor();
            // The factor compounds direct and social costs, each given as a percentage.
            Assert.Equal( ( 1 + settings.DirectCosts / 100 ) * ( 1 + settings.SocialCosts / 100 ), factor, 10 );
            Assert.Equal( factor, item.SocialAndDirecCostFactor, 10 );
            // The piece-work price is the price 300 with both cost factors divided out.
            Assert.Equal( 300 / factor, (double)item.PricePieceWork, 6 );
            // 360 is the price 300 plus its 20 percent salary markup.
            Assert.Equal( 360m, settings.SumSalary );

            // A locked salary keeps its value and the direct costs follow instead
            settings.IsSalaryLocked = true;
            settings.Salary = 150;
            settings.UpdateBreakEvenCost( 0 );
            Assert.Equal( 150, settings.Salary );
            // The salary stays 150, and the costs are set so that salary times factor still gives
            // the price 300.
            Assert.Equal( 300, settings.Salary * settings.GetSocialAndDirecCostFactor(), 2 );

            // The break-even cost lowers the salary with costs, not the sum
            settings.IsBreakEvenCostEnabled = true;
            settings.UpdateBreakEvenCost( 50 );
            // With break-even enabled, 50 is taken off 300, giving 250.
            Assert.Equal( 250, settings.SalaryWithCosts );
            Assert.Equal( 360m, settings.SumSalary );

            // Settings without hours per day still give a salary that the markup item can take
            var noHours = new SalaryCalculatorSettings();
            noHours.SetDefaultValues( 300, 20, setPercentages: false );
            Assert.Equal( 300, noHours.Salary );
            Assert.True( SalaryCalculatorSettings.SetSalaryDataForMarkupItem( item, SalaryCalculatorSettings.Save( noHours ) ) );
            // These settings leave the piece-work price equal to the salary, 300.
            Assert.Equal( 300m, item.PricePieceWork );
        }

        [Fact]
        public void SalaryCalculatorSettings_load_of_nothing_or_garbage_gives_null_and_defaults_come_instead()
        {
            Assert.Null( SalaryCalculatorSettings.Load( null ) );
            Assert.Null( SalaryCalculatorSettings.Load( "{ not json" ) );
            // An empty string creates defaults from the price and the markup, with 7.5 hours per
            // day.
            Assert.Equal( 7.5, SalaryCalculatorSettings.LoadOrCreateIfEmpty( "", 300, 20 ).HoursPerDay );
            Assert.Equal( string.Empty, SalaryCalculatorSettings.Save( null ) );
        }
    }
}
