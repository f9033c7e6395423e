/*
 * Tests how NumberTool reads and writes post number parts, and how the compatibility fixer
 * renumbers posts that share a number. Each test starts from the NumberedCalculation fixture,
 * whose number format has chapter, building part and series parts. The tests also check how parts
 * outside that format are handled.
 */
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Utils;
using Xunit;

namespace Qualeria.Tests.CommonRest
{
    public class NumberingTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own fixture and changes
        /// such as renumbering don't carry over.
        /// </summary>
        private readonly NumberedCalculation _c = new NumberedCalculation();

        [Fact]
        public void NumberTool_gives_a_posts_number_parts_by_menu_level_and_the_formatted_number()
        {
            Assert.Equal( "4", _c.Wall.Level1Number );
            Assert.Equal( "23", NumberTool.GetPostNumberPartValue( _c.Wall, ZenvoriaMenuItemTypes.BuildingPart ) );
            // Floor is not in the format, so the invalid marker comes back; None gives null.
            Assert.Equal( NumberTool.INVALID_POSTNUMBER_PART, NumberTool.GetPostNumberPartValue( _c.Wall, ZenvoriaMenuItemTypes.Floor ) );
            Assert.Null( NumberTool.GetPostNumberPartValue( _c.Wall, ZenvoriaMenuItemTypes.None ) );
            Assert.Equal( "04.23.001", _c.Wall.NumberDetails.ToString( _c.Settings.NumberFormat ) );
            // The digits of 04.23.001 joined together give 423001.
            Assert.Equal( 423001L, NumberTool.GetNumberAsLong( _c.Wall ) );
        }

        [Fact]
        public void SetPostNumber_gives_a_new_post_its_parts_and_the_next_free_series()
        {
            var post = new FastPost { ID = Guid.NewGuid(), Name = "Door", CalculationSettings = _c.Settings };

            // Wall and Window hold series 1 in 04.23, so the new post gets series 2.
            var number = NumberTool.SetPostNumber( _c.Calculation, "4", "4", "23", null, "0", post, _c.Root.OutEdges.Select( e => e.Target ), false, true );

            Assert.Equal( "04.23.002", number );
            Assert.Equal( number, post.Number );
            Assert.Equal( 2, post.Counter );
            Assert.Equal( "23", post.Level2Number );
            // A post below another building part starts its own series
            var other = new FastPost { ID = Guid.NewGuid(), Name = "Roof", CalculationSettings = _c.Settings };
            // No post has building part 26, so the series starts at 001.
            Assert.Equal( "04.26.001", NumberTool.SetPostNumber( _c.Calculation, null, "4", "26", null, "0", other, _c.Root.OutEdges.Select( e => e.Target ), false, true ) );
        }

        [Fact]
        public void SetPostNumberPart_changes_a_part_adds_a_part_of_the_format_and_skips_others()
        {
            var post = new FastPost { ID = Guid.NewGuid(), CalculationSettings = _c.Settings };

            NumberTool.SetPostNumberPart( post, NumberFormatType.Series, "7", _c.Settings.NumberFormat );
            // Floor is not in the format and is skipped.
            NumberTool.SetPostNumberPart( post, NumberFormatType.Floor, "2", _c.Settings.NumberFormat );
            var number = NumberTool.SetPostNumberPart( post, NumberFormatType.Chapter, "5", _c.Settings.NumberFormat );

            // No building part was ever set, so the number has only chapter and series, in format
            // order.
            Assert.Equal( "05.007", number );
            Assert.Equal( "05.007", post.NumberDetails.ToString() );
            // Only Wall's series changes, from 001 to 003.
            Assert.Equal( "04.23.003", NumberTool.SetPostNumberPart( _c.Wall, NumberFormatType.Series, "3", _c.Settings.NumberFormat ) );
        }

        [Fact]
        public void CompatibilityFixer_127_renumbers_posts_sharing_a_number()
        {
            // Window shares Wall's number; the fixer gives the second of the two series 2 and
            // leaves Partition as it is.
            new CompatibilityFixer( null, _c.Calculation ).RunVersion127Fixes( _c.Calculation );

            Assert.Equal( "04.23.001", _c.Wall.Number );
            Assert.Equal( "04.23.002", _c.Window.Number );
            Assert.Equal( "2", NumberTool.GetPostNumberPartValue( _c.Window, NumberFormatType.Series ) );
            Assert.NotNull( _c.Window.NumberDetailsStorage );
            Assert.Equal( "04.24.001", _c.Partition.Number );

            var element = new FastElement { Number = "01.21.001" };
            // On a bare number string, the legacy setter replaces the first segment for Floor, so
            // 01 becomes 02.
            Assert.Equal( "02.21.001", new CompatibilityFixer( null, _c.Calculation ).SetPostNumberPartLegacy( element, NumberFormatType.Floor, "2" ) );
        }
    }
}
