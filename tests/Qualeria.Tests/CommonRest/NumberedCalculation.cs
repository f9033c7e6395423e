/*
 * Builds one small calculation graph that the comparer, menu and numbering tests share. The
 * constructor sets post-calculation settings with a three-part number format, creates the posts
 * and resources, and joins them through Link. Link records each edge on its source, on its target
 * and in the Edges list. The items and edges then go to the FastCalculation, and
 * Calculator.Calculate runs last, so sums are in place before any test sorts or reads them. Tests
 * may add edges later through Link and find one with EdgeTo.
 */
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Utils;

namespace Qualeria.Tests.CommonRest
{
    /// <summary>
    /// A post calculation numbered chapter.buildingpart.series: root -> post 04.23.001 "Wall" (timber 10 x 2 m at 50, salary
    /// 10 x 0.5 t at 500), post 04.23.001 "Window" (same number), post 04.24.001 "Partition" (subcontractor 5 x 1 at 300).
    /// </summary>
    internal class NumberedCalculation
    {
        public readonly FastCalculationSettings Settings;
        public readonly FastCalculation Calculation;
        public readonly FastRoot Root;
        public readonly FastPost Wall;
        public readonly FastPost Window;
        public readonly FastPost Partition;
        /// <summary>
        /// Every edge Link creates, in creation order; SetAllEdges receives this list and EdgeTo
        /// searches it.
        /// </summary>
        public readonly List<FastEdge> Edges = new List<FastEdge>();

        public NumberedCalculation()
        {
            Settings = new FastCalculationSettings { Type = CalculationType.Post, SubType = CalculationSubType.PostCalcWithAdvancedNumbers, StandardCodeType = CodeType.NS3420_2011, ProfitMaterial = 10, ProfitSalary = 20, Salary = 500 };
            // The menu levels follow from the type and sub type set above: chapter, then building
            // part.
            Settings.MenuRoot = ZenvoriaMenuRootFactory.ZenvoriaMenuRoot( Settings );
            Settings.NumberFormat = new NumberFormat { ID = 2 };
            // The parts are listed in number order: chapter, building part, series. When
            // formatted, each is padded to its maximum length, as 04.23.001 in NumberingTests
            // shows.
            Settings.NumberFormat.Parts.Add( new NumberFormatPart { Type = NumberFormatType.Chapter, IsNumeric = true, MinLength = 1, MaxLength = 2 } );
            Settings.NumberFormat.Parts.Add( new NumberFormatPart { Type = NumberFormatType.BuildingPart, IsNumeric = true, MinLength = 1, MaxLength = 3 } );
            Settings.NumberFormat.Parts.Add( new NumberFormatPart { Type = NumberFormatType.Series, IsNumeric = true, MinLength = 1, MaxLength = 3 } );

            Root = new FastRoot { ID = Guid.NewGuid(), Name = "Root", CalculationSettings = Settings };
            Wall = Post( "Wall", "4", "23", "1" );
            // Window takes the same number as Wall, which the renumbering test needs.
            Window = Post( "Window", "4", "23", "1" );
            Partition = Post( "Partition", "4", "24", "1" );
            var timber = new FastResource { ID = Guid.NewGuid(), Name = "Timber", Kind = ResourceKind.Timber, Rate = 50, CalculationSettings = Settings };
            var salary = new FastResource { ID = Guid.NewGuid(), Name = "Carpenter", Kind = ResourceKind.Salary, Rate = 500, CalculationSettings = Settings };
            var subcontractor = new FastResource { ID = Guid.NewGuid(), Name = "Drywall company", Kind = ResourceKind.SubContractor, Rate = 300, CalculationSettings = Settings };

            // The order of these calls sets the order of each OutEdges list, which ComparerTests
            // reads by position.
            Link( Root, Wall, 10 );
            Link( Wall, timber, 2 );
            Link( Wall, salary, 0.5 );
            Link( Root, Window, 1 );
            Link( Root, Partition, 5 );
            Link( Partition, subcontractor, 1 );

            Calculation = new FastCalculation { Id = Guid.NewGuid(), Name = "Numbered", CalculationSettings = Settings, Root = Root };
            // Root is not among these items; it is set on the calculation directly.
            Calculation.SetAllItems( new FastItem[] { Wall, Window, Partition, timber, salary, subcontractor }.ToDictionary( i => i.ID ) );
            Calculation.SetAllEdges( Edges );
            // Runs after all links, so prices and sums cover the whole tree.
            Calculator.Calculate( Root, Settings );
        }

        private FastPost Post( string name, string chapter, string buildingPart, string series )
        {
            var post = new FastPost { ID = Guid.NewGuid(), Name = name, CalculationSettings = Settings };
            // Each part's index matches its position in the number format.
            post.NumberDetails = new NumberDetails( new[]
            {
                new NumberPart { Type = NumberFormatType.Chapter, Code = chapter, Index = 0 },
                new NumberPart { Type = NumberFormatType.BuildingPart, Code = buildingPart, Index = 1 },
                new NumberPart { Type = NumberFormatType.Series, Code = series, Index = 2 },
            } );
            // Keeps Number in step with the parts.
            post.Number = post.NumberDetails.ToString();
            return post;
        }

        /// <summary>
        /// Registers the edge at both ends and in Edges, and returns it so callers can set more
        /// fields.
        /// </summary>
        public FastEdge Link( FastItem source, FastItem target, double quantity )
        {
            var edge = new FastEdge { ID = Guid.NewGuid(), CalculationSettings = Settings, Source = source, Target = target, Quantity = quantity };
            source.OutEdges.Add( edge );
            target.InEdges.Add( edge );
            Edges.Add( edge );
            return edge;
        }

        public FastEdge EdgeTo( FastItem target )
        {
            // Takes the first edge, in creation order, that ends at the target; throws if there is
            // none.
            return Edges.First( e => e.Target == target );
        }
    }
}
