/*
 * Checks how ProductionUtil turns edges of a small item graph into quantities and unit prices, and
 * how it derives the cash margin ratio. Each test wires FastRoot, FastElement, FastGroup and
 * FastPost nodes together through Connect, then reads quantities from edges and nodes. The results
 * show that a post under an element is multiplied by the element's quantity. A group counts once
 * and leaves its post's quantity unchanged.
 */
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Production.Common.Utils;
using Xunit;

namespace Qualeria.Tests.Production
{
    public class ProductionUtilTests
    {
        /// <summary>
        /// Builds an edge and registers it on both ends: through AddOutEdge on the source and
        /// directly in the target's InEdges list. Quantity lookups in either direction then see the
        /// same edge.
        /// </summary>
        private static FastEdge Connect( FastItem source, FastItem target, double quantity, double fullCost = 0, double salesPrice = 0 )
        {
            var edge = new FastEdge { Source = source, Target = target, Quantity = quantity, FullCost = fullCost, SalesPrice = salesPrice };
            source.AddOutEdge( edge );
            target.InEdges.Add( edge );
            return edge;
        }

        [Fact]
        public void PostUnderAnElement_CountsPerElementAndPricesPerUnit()
        {
            var root = new FastRoot();
            var element = new FastElement();
            var post = new FastPost();
            var rootToElement = Connect( root, element, 2 );
            var elementToPost = Connect( element, post, 3, 600, 900 );

            // 3 posts per element times the root's 2 elements gives 6.
            var quantity = ProductionUtil.GetQuantity( elementToPost );

            Assert.Equal( 6, quantity );
            Assert.Equal( 6, ProductionUtil.GetQuantity( post ) );
            // The root-to-element edge has nothing above it, so its own quantity 2 comes back
            // unchanged.
            Assert.Equal( 2, ProductionUtil.GetQuantity( rootToElement ) );
            // Unit prices divide the edge totals by the derived quantity, returned as decimal: 600
            // / 6 = 100 and 900 / 6 = 150.
            Assert.Equal( 100m, ProductionUtil.GetUnitFullCost( elementToPost, quantity ) );
            Assert.Equal( 150m, ProductionUtil.GetUnitSalesPrice( elementToPost, quantity ) );
        }

        [Fact]
        public void PostUnderAGroup_KeepsItsOwnQuantity_AndAGroupCountsOnce()
        {
            var root = new FastRoot();
            var group = new FastGroup();
            var post = new FastPost();
            var rootToGroup = Connect( root, group, 5 );
            var groupToPost = Connect( group, post, 4, 10, 0 );

            // A group does not multiply. The post keeps its 4, and the group's own edge counts as
            // 1 even though it was given 5.
            Assert.Equal( 4, ProductionUtil.GetQuantity( groupToPost ) );
            Assert.Equal( 4, ProductionUtil.GetQuantity( post ) );
            Assert.Equal( 1, ProductionUtil.GetQuantity( rootToGroup ) );
            // With a quantity of 0 the unit full cost is the edge's full cost of 10 as it stands,
            // not a division by zero.
            Assert.Equal( 10m, ProductionUtil.GetUnitFullCost( Connect( group, new FastPost(), 0, 10 ), 0 ) );
        }

        [Theory]
        [InlineData( 80, 100.0, 0.2 )]
        [InlineData( 0, 100.0, null )]
        [InlineData( 80, null, null )]
        public void CalculateCashMarginRatio_IsTheMarginShareOfTheSalesPrice( double cost, double? sales, double? expected )
        {
            // The ratio is (sales - cost) / sales, so (100 - 80) / 100 = 0.2. A cost of 0 gives
            // null, and so does a null sales price.
            Assert.Equal( expected, ProductionUtil.CalculateCashMarginRatio( (decimal)cost, (decimal?)sales ) );
        }
    }
}
