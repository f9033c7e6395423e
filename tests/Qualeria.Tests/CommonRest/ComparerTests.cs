/*
 * Checks the comparers that sort post numbers, calculation edges and numbered items. Apart from
 * the plain string cases, all of them run against the NumberedCalculation fixture. The edge tests
 * first change the fixture (a building part code, edge orders, an extra tariff edge) so that each
 * sort mode gives a different order.
 */
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Comparers;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Xunit;

namespace Qualeria.Tests.CommonRest
{
    public class ComparerTests
    {
        [Fact]
        public void PostNumberComparer_orders_dotted_numbers_segment_by_segment()
        {
            var numbers = new[] { "10.1", null, "2.10", "2.9", "2" };

            // Null sorts first and segments compare as numbers, so 2 precedes 2.9, which precedes
            // 2.10.
            Assert.Equal( new[] { null, "2", "2.9", "2.10", "10.1" }, numbers.OrderBy( n => n, new PostNumberComparer() ) );
            // Numeric segments come before letter segments: 1.2, then 1.10, then 1.B.
            Assert.Equal( new[] { "1.2", "1.10", "1.B" }, new[] { "1.10", "1.B", "1.2" }.OrderBy( n => n, new PostNumberComparerAlphaNumeric() ) );
        }

        [Theory]
        [InlineData( SortMode.ByNumber, "Window,Wall,Partition" )]
        [InlineData( SortMode.ByPrice, "Wall,Partition,Window" )]
        [InlineData( SortMode.ByOrder, "Partition,Window,Wall" )]
        public void CalculationEdgeComparer_sorts_by_the_calculations_sort_mode( SortMode sortMode, string expected )
        {
            var c = new NumberedCalculation();
            // Window becomes 04.22.001, ahead of Wall 04.23.001 and Partition 04.24.001, so
            // ByNumber gives Window, Wall, Partition.
            c.Window.NumberDetails.Parts.Single( p => p.Type == NumberFormatType.BuildingPart ).Code = "22";
            for ( int i = 0; i < 3; i++ )
            {
                // Root's edges were linked Wall, Window, Partition, so they get orders 2, 1, 0 and
                // ByOrder reverses them.
                c.Root.OutEdges.ElementAt( i ).Order = 2 - i;
            }
            c.Settings.SortMode = sortMode;

            // ByPrice expects Wall first (quantity 10 with timber and salary below it), then
            // Partition (5 × 300 subcontractor), then Window, which has no resources.
            var sorted = c.Root.OutEdges.OrderBy( e => e, new CalculationEdgeComparer() ).Select( e => e.Target.Name );

            Assert.Equal( expected, string.Join( ",", sorted ) );
        }

        [Fact]
        public void CalculationEdgeComparer_puts_a_tariff_edge_right_after_its_material()
        {
            var c = new NumberedCalculation();
            var wallEdges = c.Wall.OutEdges.ToList();
            var tariff = new FastResource { ID = Guid.NewGuid(), Name = "A tariff", Kind = ResourceKind.Salary, ItemSubType = ItemSubType.Tariff, CalculationSettings = c.Settings };
            var tariffEdge = c.Link( c.Wall, tariff, 1 );
            // Ties the tariff to Timber; the expected order puts it straight after Timber even
            // though it was added last.
            tariffEdge.ConnectedCalculationItemId = wallEdges.Single( e => e.Target.Name == "Timber" ).Target.ID;

            var sorted = c.Wall.OutEdges.OrderBy( e => e, new CalculationEdgeComparer() ).Select( e => e.Target.Name );

            Assert.Equal( new[] { "Carpenter", "Timber", "A tariff" }, sorted );
        }

        [Fact]
        public void CalculationItemComparer_orders_by_number_parts_and_puts_an_element_before_its_posts()
        {
            var c = new NumberedCalculation();
            // A copy of Partition's number parts with series 5, so its number is 04.24.005.
            var element = new FastElement { ID = Guid.NewGuid(), CalculationSettings = c.Settings, NumberDetails = new NumberDetails( c.Partition.NumberDetails.Parts.Select( p => new NumberPart { Type = p.Type, Code = p.Type == NumberFormatType.Series ? "5" : p.Code, Index = p.Index } ) ) };
            var items = new ICalculationItemWithNumber[] { c.Partition, element, c.Wall };

            // The element sorts before Partition (series 1) although both share chapter 4 and
            // building part 24, while Wall in building part 23 stays first.
            Assert.Equal( new ICalculationItemWithNumber[] { c.Wall, element, c.Partition }, items.OrderBy( i => i, new CalculationItemComparer() ) );
            // Wall and Partition differ only in building part and count as equal here.
            Assert.True( new UniqueTradeOnPostComparer().Equals( c.Wall, c.Partition ) );
            // Each root edge appears twice, and the comparer keeps a single edge per target.
            Assert.Single( c.Root.OutEdges.Concat( c.Root.OutEdges ).Distinct( new UniqueTargetEqualityComparer() ), e => e.Target == c.Wall );
        }
    }
}
