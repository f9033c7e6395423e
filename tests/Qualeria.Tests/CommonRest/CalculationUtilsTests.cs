/*
 * Checks CostSplitter, ValueTransporter and ParameterParser against a NumberedCalculation fixture
 * created by the field initializer. xUnit makes a new instance for each test, so the Optional flag
 * set in one test does not reach the others.
 */
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Utils;
using Xunit;

namespace Qualeria.Tests.CommonRest
{
    public class CalculationUtilsTests
    {
        private readonly NumberedCalculation _c = new NumberedCalculation();

        [Fact]
        public void CostSplitter_splits_the_posts_costs_by_resource_kind()
        {
            // Splits the root's edges by resource kind: 1000 material, 2500 salary and 1500
            // subcontractor add up to the 5000 full cost. The markups come from the settings.
            var split = new CostSplitter().SplitCosts( _c.Root.OutEdges, "A" );

            Assert.Equal( "A", split.Prefix );
            Assert.Equal( 1000, split.MaterialCosts, 6 );
            Assert.Equal( 2500, split.SalaryCosts, 6 );
            Assert.Equal( 5, split.WorkHours, 6 );
            Assert.Equal( 1500, split.SubContractorCosts, 6 );
            Assert.Equal( 5000, split.FullCost, 6 );
            Assert.Equal( ( 10, 20 ), ( split.MarkupMaterial, split.MarkupSalary ) );
        }

        [Fact]
        public void CostSplitter_leaves_out_optional_posts()
        {
            _c.Wall.Optional = true;

            var split = new CostSplitter().SplitCosts( _c.Root.OutEdges, "A" );

            // With the wall optional, its 3500 (the wall edge's cost checked below) drops out,
            // leaving 1500 and no salary.
            Assert.Equal( 1500, split.FullCost, 6 );
            Assert.Equal( 0, split.SalaryCosts );
        }

        [Fact]
        public void ValueTransporter_copies_numbers_edges_and_chosen_settings()
        {
            var copy = new FastPost { ID = Guid.NewGuid(), CalculationSettings = _c.Settings };

            Assert.True( ValueTransporter.TransferNumberValues( _c.Partition, copy ) );
            // Changing the copy's series code afterwards leaves the copy's Number text and the
            // source's series part unchanged, as the two asserts show.
            copy.NumberDetails.Parts.Single( p => p.Type == NumberFormatType.Series ).Code = "9";
            Assert.Equal( "04.24.001", copy.Number );
            Assert.Equal( "1", NumberTool.GetPostNumberPartValue( _c.Partition, NumberFormatType.Series ) );

            var edge = new FastEdge { CalculationSettings = _c.Settings };
            ValueTransporter.TransferEdgeValues( _c.EdgeTo( _c.Wall ), edge );
            Assert.Equal( ( 10, 3500 ), ( edge.Quantity, edge.FullCost ) );

            var settings = new FastCalculationSettings();
            // Only the menu flag is set. The menu root and number format are passed on as the same
            // objects and Type is copied, while the material markup stays null.
            ValueTransporter.TransferCalculationSettings( _c.Settings, settings, updateMenu: true, updateTariff: false, updateIndex: false, updateMarkup: false );
            Assert.Same( _c.Settings.MenuRoot, settings.MenuRoot );
            Assert.Same( _c.Settings.NumberFormat, settings.NumberFormat );
            Assert.Equal( CalculationType.Post, settings.Type );
            Assert.Null( settings.ProfitMaterial );
        }

        [Fact]
        public void ParameterParser_reads_number_references_with_their_norwegian_names()
        {
            // The second argument is the number of the post whose formula is parsed. Mengde and
            // Selvkost read the same 10 and 3500 that the wall edge carries.
            var parser = new ParameterParser( _c.Calculation.AllItemsWithNumber, "04.24.001" );

            Assert.Equal( 10, parser.GetValue( "[04.23.001].Mengde" ), 6 );
            Assert.Equal( 3500, parser.GetValue( "[04.23.001].Selvkost" ), 6 );
            Assert.True( ParameterParser.PropertyIsPriceOrCost( "Pris" ) );
            Assert.False( ParameterParser.PropertyIsPriceOrCost( "Mengde" ) );
            // GetItemAndProperty pulls the referenced number and the property name out of a
            // formula, skipping the factor in front.
            Assert.Equal( Tuple.Create( "04.23.001", "T" ), ParameterParser.GetItemAndProperty( "2*[04.23.001].T" ) );
        }
    }
}
