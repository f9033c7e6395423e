/*
 * Builds a small post calculation in code and checks that the Calculator, the formula parser and
 * CalculationRepository give the expected sums. The constructor links items through Link, which
 * records each edge on both of its ends and in _edges. It then hands the items and edges to the
 * FastCalculation and runs one full calculation. Only after that does it turn AutoCalculate on, so
 * later edits to rates and quantities recalculate without explicit calls. xUnit builds a new
 * instance for every test, so edits made in one test never reach another.
 */
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Qualeria.Tests.Common
{
    /// <summary>
    /// A small calculation: root -> group "1" -> post "1.1" (10 m2) -> timber (2.5 m, rate 50)
    /// and salary (0.5 t, rate 500); group -> post "1.2" with the quantity formula "[1.1].Quantity*2".
    /// Profits: material 10 %, salary 20 %.
    /// </summary>
    public class FastCalculationTests
    {
        private readonly FastCalculation _calc;
        private readonly FastCalculationSettings _settings;
        /// <summary>
        /// Every edge in creation order. Edge() and _edges.Last() depend on this order: the floor's
        /// timber edge is last unless a test links more.
        /// </summary>
        private readonly List<FastEdge> _edges = new List<FastEdge>();
        private readonly FastRoot _root;
        private readonly FastPost _wall;
        private readonly FastPost _floor;
        private readonly FastResource _timber;
        private readonly FastResource _salary;

        public FastCalculationTests()
        {
            // Profits are percentages added to material and salary costs (1250 becomes 1375 at 10
            // %), and VAT 25 gives the 1.25 factor in SumTotal. The same settings object is given
            // to every item and edge.
            _settings = new FastCalculationSettings { ProfitMaterial = 10, ProfitSalary = 20, VAT = 25, Salary = 500, SortMode = SortMode.ByNumber, Type = CalculationType.Post };
            _root = new FastRoot { ID = Guid.NewGuid(), Name = "Root", CalculationSettings = _settings };
            var group = new FastGroup { ID = Guid.NewGuid(), Name = "Walls", Number = "1", CalculationSettings = _settings };
            _wall = new FastPost { ID = Guid.NewGuid(), Name = "Wall", Number = "1.1", Unit = "m2", CalculationSettings = _settings };
            _floor = new FastPost { ID = Guid.NewGuid(), Name = "Floor", Number = "1.2", Unit = "m2", CalculationSettings = _settings };
            _timber = new FastResource { ID = Guid.NewGuid(), Name = "Timber", Kind = ResourceKind.Timber, Unit = "m", Rate = 50, CalculationSettings = _settings };
            _salary = new FastResource { ID = Guid.NewGuid(), Name = "Carpenter", Kind = ResourceKind.Salary, Unit = "t", Rate = 500, CalculationSettings = _settings };

            Link(_root, group, 1);
            Link(group, _wall, 10);
            Link(_wall, _timber, 2.5);
            Link(_wall, _salary, 0.5);
            // The quantity 20 already equals the formula's 10 × 2, so the first calculation starts
            // consistent. QuantityChange_FollowsFormulaReference shows the formula taking over
            // once the wall quantity moves.
            Link(group, _floor, 20).QuantityString = "[1.1].Quantity*2";
            Link(_floor, _timber, 1);

            _calc = new FastCalculation { Id = Guid.NewGuid(), Name = "House", CalculationSettings = _settings, Root = _root };
            // The root is held in Root and not in the item dictionary. The dictionary is keyed by
            // ID, which is how GetItem finds items after a load.
            _calc.SetAllItems(new FastItem[] { group, _wall, _floor, _timber, _salary }.ToDictionary(i => i.ID));
            _calc.SetAllEdges(_edges);
            _wall.SelectedTags.Add(new FastSelectedTag
            {
                ID = Guid.NewGuid(),
                ObjectID = _wall.ID,
                AssignedTag = new FastAssignedTag { ID = Guid.NewGuid(), Tag = new FastTag { ID = Guid.NewGuid(), Name = "Outer wall", Number = "01" }, TagGroup = new FastTagGroup { ID = Guid.NewGuid(), Name = "Parts" } }
            });

            // Runs once while AutoCalculate is still off. Switching it on afterwards lets rate and
            // quantity changes in the tests recalculate without a Calculate call, as
            // RateChange_UpdatesEdgePostAndRoot shows.
            Calculator.Calculate(_root, _settings);
            _settings.AutoCalculate = true;
        }

        /// <summary>
        /// Registers the edge on the source's OutEdges, the target's InEdges and _edges. It returns
        /// the edge so callers can put a quantity formula on it.
        /// </summary>
        private FastEdge Link(FastItem source, FastItem target, double quantity)
        {
            var edge = new FastEdge { ID = Guid.NewGuid(), CalculationSettings = _settings, Source = source, Target = target, Quantity = quantity };
            source.OutEdges.Add(edge);
            target.InEdges.Add(edge);
            _edges.Add(edge);
            return edge;
        }

        /// <summary>
        /// Returns the first edge into target. Timber has two in-edges and the wall's was linked
        /// first, so Edge(_timber) is the wall's 2.5 m edge, not the floor's.
        /// </summary>
        private FastEdge Edge(ICalculationItem target) => _edges.First(e => e.Target == target);

        [Fact]
        public void SaveAndLoad_GivesBackGraphTagsAndSettings()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".calc");
            var repository = new CalculationRepository(null);
            // Puts a formula on the floor's timber edge that reads the wall's SK value. The end of
            // the try block uses it to check that references still work after the round trip.
            _edges.Last().QuantityString = "[1.1].SK/100";
            try
            {
                repository.Save(_calc, file);
                var loaded = repository.Load(file);

                Assert.Equal("House", loaded.Name);
                Assert.Equal(10, loaded.CalculationSettings.ProfitMaterial);
                Assert.Equal(SortMode.ByNumber, loaded.CalculationSettings.SortMode);
                var wall = (FastPost)loaded.GetItem(_wall.ID);
                Assert.Equal("1.1", wall.Number);
                Assert.Equal(10, wall.InEdges.Single().Quantity);
                Assert.Equal("Outer wall", wall.SelectedTags.Single().AssignedTag.Tag.Name);
                var timber = (FastResource)loaded.GetItem(_timber.ID);
                Assert.Equal(ResourceKind.Timber, timber.Kind);
                Assert.Equal(2, timber.InEdges.Count);
                // After a load, items share the calculation's own settings instance rather than
                // each holding a separate copy.
                Assert.Same(loaded.CalculationSettings, timber.CalculationSettings);
                Assert.Equal("[1.1].Quantity*2", loaded.GetItem(_floor.ID).InEdges.Single().QuantityString);
                Assert.Equal(_calc.Root.FullCost, loaded.Root.FullCost, 6);
                // A formula that refers to a price still follows it after the load.
                loaded.GetItem(_wall.ID).InEdges.Single().Quantity = 12;
                // With the wall at 12, the wall costs 12 × 2.5 × 50 + 12 × 0.5 × 500 = 4500, and
                // 4500 / 100 gives the 45 read here. So SK follows the wall's full cost.
                Assert.Equal(45, loaded.GetItem(_timber.ID).InEdges.Single(e => e.Source.ID == _floor.ID).Quantity, 6);
            }
            finally
            {
                // Runs even when an assertion fails, so no temp file is left behind.
                File.Delete(file);
            }
        }

        [Fact]
        public void Load_ReadsFilesWithTheLegacyTypeNames()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".calc");
            var repository = new CalculationRepository(null);
            try
            {
                repository.Save(_calc, file);
                string json;
                // The saved file is GZip-compressed JSON text that names the settings type by its
                // assembly-qualified name, as the next assert shows.
                using (var reader = new StreamReader(new GZipStream(File.OpenRead(file), CompressionMode.Decompress)))
                {
                    json = reader.ReadToEnd();
                }
                Assert.Contains("Qualeria.Calculation.Common.Fast.DTOs.FastCalculationSettings, Qualeria.Calculation.Common", json);
                using (var writer = new StreamWriter(new GZipStream(File.Create(file), CompressionMode.Compress)))
                {
                    // Rewrites that name to the legacy type name and recompresses it over the same
                    // file. Load must map the old name back, and reading VAT 25 proves it did.
                    writer.Write(json.Replace("Qualeria.Calculation.Common.Fast.DTOs.FastCalculationSettings, Qualeria.Calculation.Common", "Zenvoria.Calculation.Fast.FastCalculationSettings, Zenvoria.Calculation"));
                }

                var loaded = repository.Load(file);

                Assert.Equal(25, loaded.GetItem(_wall.ID).CalculationSettings.VAT);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Calculate_GivesEdgeAndRootSums()
        {
            var timberEdge = Edge(_timber);
            // Consumption 25 = wall quantity 10 × 2.5 m; FullCost 1250 = 25 × rate 50; SalesPrice
            // 1375 = 1250 plus the 10 % material profit.
            Assert.Equal(25, timberEdge.Consumption, 6);
            Assert.Equal(1250, timberEdge.FullCost, 6);
            Assert.Equal(1375, timberEdge.SalesPrice, 6);
            // 10 m2 × 0.5 gives 5 hours, costing 5 × 500 = 2500. The wall therefore totals 1250 +
            // 2500 = 3750, which is 375 per m2.
            Assert.Equal(5, Edge(_salary).TimeConsumption, 6);
            Assert.Equal(3750, Edge(_wall).FullCost, 6);
            Assert.Equal(375, Edge(_wall).UnitFullCost, 6);
            // The floor (20 m2, 1 m timber each) adds 20 m timber.
            Assert.Equal(3750 + 1000, _root.FullCost, 6);
            // Sales: wall 1375 + 2500 × 1.2 = 4375, floor 1000 × 1.1 = 1100.
            Assert.Equal(4375 + 1100, _root.SalesPrice, 6);
            // DG is the margin in percent, rounded to two decimals: (5475 − 4750) / 5475 × 100.
            Assert.Equal(Math.Round(725.0 / 5475.0 * 100, 2), _root.DG);
            Assert.Equal(5475 * 1.25, _root.SumTotal, 6);
        }

        [Fact]
        public void RateChange_UpdatesEdgePostAndRoot()
        {
            // No Calculate call follows, because AutoCalculate carries the rate change to the
            // edges, post and root. Timber under the wall becomes 25 × 60 = 1500, and under the
            // floor 20 × 60 = 1200.
            _timber.Rate = 60;

            Assert.Equal(1500, Edge(_timber).FullCost, 6);
            Assert.Equal(4000, Edge(_wall).FullCost, 6);
            Assert.Equal(4000 + 1200, _root.FullCost, 6);
            // Sales: 1500 × 1.1 + 2500 × 1.2 = 4650 for the wall, and 1200 × 1.1 = 1320 for the
            // floor.
            Assert.Equal(4650 + 1320, _root.SalesPrice, 6);

            _settings.AutoCalculate = false;
            // CalculateSalary sets the salary resource's rate and, as checked, leaves
            // AutoCalculate as it found it.
            _calc.CalculateSalary(600);
            Assert.Equal(600, _salary.Rate);
            Assert.False(_settings.AutoCalculate);
        }

        [Fact]
        public void QuantityChange_FollowsFormulaReference()
        {
            Edge(_wall).Quantity = 12;

            // The floor edge's formula [1.1].Quantity*2 is evaluated again: 12 × 2 = 24. The
            // floor's timber edge then costs 24 × 50.
            Assert.Equal(24, Edge(_floor).Quantity, 6);
            Assert.Equal(24 * 50, _edges.Last().FullCost, 6);
            // The wall keeps its unit cost of 375, so 12 m2 cost 4500.
            Assert.Equal(12 * 375 + 24 * 50, _root.FullCost, 6);
        }

        [Fact]
        public void QuantityDeltas_RoundResourcesUpAndReset()
        {
            Edge(_wall).Quantity = 10.3;
            // Timber over both edges: 10.3 × 2.5 = 25.75, plus the floor's 20.6 × 1 (the formula
            // doubles 10.3), giving 46.35.
            Assert.Equal(10.3 * 2.5 + 20.6, _timber.ConsumptionCalculated, 6);

            FastCalculation.SetQuantityDeltas(_calc);
            Calculator.Calculate(_root, _settings);

            // With deltas set, the timber total of 46.35 is rounded up to 47. The salary edge gets
            // no delta.
            Assert.Equal(47, _timber.ConsumptionCalculated, 6);
            Assert.Null(Edge(_salary).QuantityDelta);

            FastCalculation.ResetQuantityDeltas(_calc);
            Calculator.Calculate(_root, _settings);

            // Resetting removes the deltas, and the exact 46.35 returns.
            Assert.Equal(46.35, _timber.ConsumptionCalculated, 6);
        }

        [Theory]
        [InlineData("2+3*4", 14)]
        [InlineData("(2+3)*4", 20)]
        [InlineData("1,5*2 - 0.5", 2.5)]
        [InlineData("-2^2", -4)]
        [InlineData("[1.1].Quantity/4+[1.1].Q", 12.5)]
        public void Formula_FollowsPrecedenceAndReadsReferences(string formula, double expected)
        {
            // Evaluated as if inside post 1.2. A comma reads as a decimal point (1,5 × 2 − 0.5 =
            // 2.5), and unary minus applies after the power (−(2²) = −4). Quantity and Q both read
            // the wall's 10, so 10 / 4 + 10 = 12.5.
            Assert.Equal(expected, Calculator.GetCalculatedValueFromFormula(_calc.AllItemsWithNumber, formula, "1.2"), 6);
        }

        [Fact]
        public void Formula_WithIdReferences_ReadsTheSameItem()
        {
            var byId = _calc.FormatQuantityStringToIds("[1.1].Quantity*2");

            // Number references are rewritten to guid plus the ID in N format. That form evaluates
            // to the same 20 and converts back to the numbered form.
            Assert.Equal("[guid." + _wall.ID.ToString("N") + "].Quantity*2", byId);
            Assert.Equal(20, Calculator.GetCalculatedValueFromFormula(_calc.AllItemsWithNumber, byId, "1.2"), 6);
            Assert.Equal("[1.1].Quantity*2", _calc.FormatQuantityStringToNumbers(byId));
        }

        [Theory]
        [InlineData("[1.2].Quantity*2", typeof(InvalidOperationException))]
        [InlineData("[9.9].Quantity", typeof(InvalidOperationException))]
        [InlineData("2*(3+", typeof(FormatException))]
        [InlineData("[1.1]*2", typeof(FormatException))]
        public void Formula_RefusesSelfUnknownAndBrokenReferences(string formula, Type exception)
        {
            // A reference to the post being evaluated (1.2) or to an unknown number throws
            // InvalidOperationException. An unclosed bracket or a reference without a property
            // throws FormatException.
            Assert.Throws(exception, () => Calculator.GetCalculatedValueFromFormula(_calc.AllItemsWithNumber, formula, "1.2"));
        }

        [Fact]
        public void OptionalResource_IsCalculatedButLeftOutOfThePost()
        {
            Edge(_salary).IsOptional = true;
            Calculator.Calculate(_root, _settings);

            // The optional salary edge still prices its 5 hours at 2500, but the wall sums only
            // the timber's 1250 and no time.
            Assert.Equal(2500, Edge(_salary).FullCost, 6);
            Assert.Equal(1250, Edge(_wall).FullCost, 6);
            Assert.Equal(0, Edge(_wall).TimeConsumption, 6);
        }

        [Fact]
        public void PercentageResource_TakesItsRateOfTheOtherResources()
        {
            var waste = new FastResource { ID = Guid.NewGuid(), Name = "Waste", Kind = ResourceKind.PercentageMaterial, Unit = "%", Rate = 10, CalculationSettings = _settings };
            Link(_wall, waste, 1);
            Calculator.Calculate(_root, _settings);

            // Waste is 10 % of the timber's 1250; the salary's 2500 is not in its base.
            // _edges.Last() is now the waste edge, and the wall rises from 3750 to 3875.
            Assert.Equal(125, _edges.Last().FullCost, 6);
            Assert.Equal(3875, Edge(_wall).FullCost, 6);
        }
    }
}
