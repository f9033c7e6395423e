/*
 * Tests the menu tree that groups a calculation's posts by the levels of their numbers.
 * ZenvoriaMenuRootFactory picks the levels from the calculation type, sub type and code type.
 * MenuTool.ReCreateMenu then fills those levels from the posts' number parts, keeping only numbers
 * that the given name tables know. The resulting menu offers lookups and suggests the next sub
 * item number.
 */
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Utils;
using Xunit;

namespace Qualeria.Tests.CommonRest
{
    public class MenuTests
    {
        [Theory]
        [InlineData( CalculationType.BuildingBased, CalculationSubType.Default, CodeType.NS3420_2011, ZenvoriaMenuItemTypes.BuildingPart, ZenvoriaMenuItemTypes.Floor )]
        [InlineData( CalculationType.Post, CalculationSubType.PostCalcWithAdvancedNumbers, CodeType.NS3420_2011, ZenvoriaMenuItemTypes.Chapter, ZenvoriaMenuItemTypes.BuildingPart )]
        [InlineData( CalculationType.Post, CalculationSubType.PostCalcWithSimpleNumbers, CodeType.NS3420_2011, ZenvoriaMenuItemTypes.Chapter, ZenvoriaMenuItemTypes.None )]
        [InlineData( CalculationType.Post, CalculationSubType.PostCalcWithAdvancedNumbers, CodeType.ProcessCodeRoad, ZenvoriaMenuItemTypes.Place, ZenvoriaMenuItemTypes.Process )]
        public void ZenvoriaMenuRootFactory_gives_the_levels_of_a_calculation_type( CalculationType type, CalculationSubType subType, CodeType codeType, ZenvoriaMenuItemTypes level1, ZenvoriaMenuItemTypes level2 )
        {
            var menu = ZenvoriaMenuRootFactory.ZenvoriaMenuRoot( type, subType, codeType );

            // In every case here the third level stays IsUnassigned, and simple post numbers get
            // no second level.
            Assert.Equal( ( level1, level2, ZenvoriaMenuItemTypes.IsUnassigned ), ( menu.Level1, menu.Level2, menu.Level3 ) );
        }

        [Fact]
        public void MenuTool_rebuilds_the_menu_from_the_calculations_posts()
        {
            var c = new NumberedCalculation();
            var chapters = new Dictionary<string, string> { ["04"] = "Tømrerarbeid" };
            // Building part names keyed by number, read without the "all" entry.
            var buildingParts = BuildingPartUtil.GetBuildingPartsFromEmbeddedXml( false ).ToDictionary( p => p.Key, p => p.Value.Text );

            MenuTool.ReCreateMenu( c.Calculation, chapters, buildingParts );

            var menu = c.Settings.MenuRoot;
            var chapter = Assert.Single( menu.Items );
            // The chapter number loses its leading zero, counts all three root edges and is
            // selected.
            Assert.Equal( ( "4", "Tømrerarbeid", 3, true ), ( chapter.Number, chapter.Name, chapter.EdgeCount, chapter.IsSelected ) );
            // Wall and Window share building part 23 and count 2; Partition alone is in 24.
            Assert.Equal( new[] { ( "23", "Yttervegger", 2 ), ( "24", "Innervegger", 1 ) }, chapter.SubItems.Select( i => ( i.Number, i.Name, i.EdgeCount ) ) );
            // Lookup by number strings matches despite the zero padding in 04 and 023.
            Assert.Same( chapter.SubItems[0], menu.GetZenvoriaMenuItem( "04", "023" ) );
            Assert.Same( chapter.SubItems[1], menu.GetZenvoriaMenuItem( ZenvoriaMenuItemTypes.BuildingPart, "24", "4" ) );
            Assert.Equal( new[] { "23", "24" }, menu.GetItemsDistinct( ZenvoriaMenuItemTypes.BuildingPart ).Select( i => i.Number ) );
            // With sub items 23 and 24, the suggestion is 25, one past the highest.
            Assert.Equal( 25, menu.SuggestNextSubItemNumber( chapter, true ) );
            // Window's number 04.23.001 matches sub item 23 but not 24.
            Assert.True( AccountPlanMatch.LevelMatch( chapter.SubItems[0], c.EdgeTo( c.Window ) ) );
            Assert.False( AccountPlanMatch.LevelMatch( chapter.SubItems[1], c.EdgeTo( c.Window ) ) );
        }

        [Fact]
        public void MenuTool_leaves_out_posts_whose_level_number_has_no_name()
        {
            var c = new NumberedCalculation();

            // Only chapter 05 has a name, so the posts in chapter 04 are left out and no menu item
            // is made.
            MenuTool.ReCreateMenu( c.Calculation, new Dictionary<string, string> { ["05"] = "Murarbeid" }, null );

            Assert.Empty( c.Settings.MenuRoot.Items );
        }

        [Fact]
        public void SuggestNextSubItemNumber_fills_the_first_gap()
        {
            var menu = ZenvoriaMenuRootFactory.ZenvoriaMenuRoot( ZenvoriaMenuItemTypes.Chapter, ZenvoriaMenuItemTypes.Floor );
            var chapter = ZenvoriaMenuItemFactory.ZenvoriaMenuItem( ZenvoriaMenuItemTypes.Chapter, "Mur", "5" );
            foreach ( var floor in new[] { "1", "2", "4" } )
            {
                chapter.AddSubItem( ZenvoriaMenuItemFactory.ZenvoriaMenuItem( ZenvoriaMenuItemTypes.Floor, "Etasje", floor, 2 ) );
            }

            // Floors 1, 2 and 4 leave 3 free; with no chapter given, the suggestion is 1.
            Assert.Equal( 3, menu.SuggestNextSubItemNumber( chapter, true ) );
            Assert.Equal( 1, menu.SuggestNextSubItemNumber( null, true ) );
        }
    }
}
