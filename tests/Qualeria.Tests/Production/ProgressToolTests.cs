/*
 * Checks how ProgressTool spreads progress over production items. Progress already held in an
 * item's ProgressItems counts as locked, and ProgressInPeriod is only the part added on top of it.
 * The tests cover a percentage of the quantity, a fixed amount, a target total and the roll-up of
 * children into a parent. Negative quantities are clamped at the quantity just like positive ones.
 */
using Qualeria.Production.Common.Dtos;
using Qualeria.Production.Common.Utils;
using Xunit;

namespace Qualeria.Tests.Production
{
    public class ProgressToolTests
    {
        /// <summary>
        /// Gives a ProductionItem with the given quantity. When locked is not zero, it also gets
        /// one ProgressItem holding that locked progress; a zero locked value adds none.
        /// </summary>
        private static ProductionItem Item( double quantity, double locked )
        {
            var item = new ProductionItem { Quantity = quantity };
            if ( locked != 0 ) item.ProgressItems.Add( new ProgressItem { Progress = locked } );
            return item;
        }

        [Fact]
        public void DistributePercentage_SetsEachItemsProgressInPeriodAboveItsLockedProgress()
        {
            var positive = Item( 10, 2 );
            var negative = Item( -4, 0 );

            // 50 % of 10 is 5; minus the locked 2, that leaves 3 in the period and a total of 5.
            // For the negative item, 50 % of -4 is -2 with nothing locked.
            ProgressTool.DistributePercentage( 50, new[] { positive, negative } );

            Assert.Equal( 3, positive.ProgressInPeriod );
            Assert.Equal( 5, positive.TotalProgress );
            Assert.Equal( -2, negative.ProgressInPeriod );

            // 150 % is capped at the quantity: 10 - 2 = 8 for the first item and -4 for the
            // second. The earlier period values are replaced, not added to.
            ProgressTool.DistributePercentage( 150, new[] { positive, negative } );

            Assert.Equal( 8, positive.ProgressInPeriod );
            Assert.Equal( -4, negative.ProgressInPeriod );
        }

        [Theory]
        [InlineData( -4, -1, -10, -3 )]
        public void DistributeProgressInPeriod_ClampsTheTotalAtTheQuantity( double quantity, double locked, double inPeriod, double expected )
        {
            var item = Item( quantity, locked );

            // Adding -10 to the locked -1 would pass the quantity -4, so the period value stops at
            // -4 - (-1) = -3.
            ProgressTool.DistributeProgressInPeriod( inPeriod, new[] { item } );

            Assert.Equal( expected, item.ProgressInPeriod );
        }

        [Theory]
        [InlineData( 10, 2, 6, 4 )]
        [InlineData( 10, 2, 12, 8 )]
        [InlineData( 10, 2, 1, 0 )]
        [InlineData( -4, -1, -5, -3 )]
        [InlineData( -4, -1, 0, 0 )]
        public void SetProgressFromTotal_KeepsTheTotalBetweenLockedProgressAndQuantity( double quantity, double locked, double total, double expected )
        {
            var item = Item( quantity, locked );

            // A total of 6 gives 6 - 2 = 4, and 12 is capped at 10 - 2 = 8. A total of 1 is below
            // the locked 2, so the result is 0. In the negative rows, -5 stops at -4 + 1 = -3, and
            // 0 lies above the locked -1, which gives 0.
            ProgressTool.SetProgressFromTotal( item, total );

            Assert.Equal( expected, item.ProgressInPeriod );
        }

        [Fact]
        public void ParentRefreshYourValues_GivesTheParentTheAverageShareOfItsChildren()
        {
            var parent = Item( 100, 0 );
            var half = Item( 10, 0 );
            half.ProgressInPeriod = 5;
            var none = Item( 4, 0 );

            // The parent gets the unweighted average of its children's shares: 5/10 = 0.5 and 0/4
            // = 0 average 0.25, and 0.25 times the parent's 100 gives 25.
            ProgressTool.ParentRefreshYourValues( parent, new[] { half, none } );

            Assert.Equal( 25, parent.ProgressInPeriod );
        }
    }
}
