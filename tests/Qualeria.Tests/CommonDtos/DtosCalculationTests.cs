/*
 * Builds a Dtos.Calculation with consumption set directly on the edges and checks
 * OrderItemsFilter's order lists and Calculator's root totals. The constructor creates posts and
 * resources through NewPost and NewResource, which also store them in _items. It links them with
 * Link and records tag choices with Select. Only then does it hand _items, _edges and _tags to the
 * calculation, so every item and tag must exist before those three calls. Of the tests, only
 * RootTotals_FollowTheResources calls Calculator.
 */
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Calculation.Common.Utils.Tags;
using Xunit;

namespace Qualeria.Tests.CommonDtos
{
    /// <summary>
    /// A Dtos.Calculation built in code the way the API fills it: root -> posts -> resources, with the
    /// edges' consumption, post and edge tags and level numbers.
    /// Wall (21.02.1, x2): plank 3.3, carpenter 1. Roof (26.03.2): plank 4, screws 10. Extra (optional): screws 5.
    /// Post tags: facade on Wall and Roof, interior on Wall. Edge tag: delivery on both plank edges.
    /// </summary>
    public class DtosCalculationTests
    {
        /// <summary>
        /// The three menu levels come in the same order as the BuildingPart, Chapter and Floor
        /// parts that NewPost gives each post.
        /// </summary>
        private readonly CalculationSettings _settings = new CalculationSettings
        {
            MenuRoot = new MenuRoot { Level1 = ZenvoriaMenuItemTypes.BuildingPart, Level2 = ZenvoriaMenuItemTypes.Chapter, Level3 = ZenvoriaMenuItemTypes.Floor },
            ProfitMaterial = 10,
            ProfitSalary = 20,
            VAT = 25
        };
        private readonly Calculation.Common.Dtos.Calculation _calculation;
        private readonly Root _root;
        /// <summary>
        /// All posts and resources, keyed by ID; the root is not added.
        /// </summary>
        private readonly Dictionary<Guid, Item> _items = new Dictionary<Guid, Item>();
        private readonly List<Edge> _edges = new List<Edge>();
        private readonly List<TagAndObjectId> _tags = new List<TagAndObjectId>();
        private readonly Post _wall, _roof, _extra;
        private readonly Resource _plank, _carpenter, _screws;
        /// <summary>
        /// Facade and Interior are selected on posts, and Delivery on the two plank edges.
        /// </summary>
        private readonly Tag _facade = new Tag { Id = Guid.NewGuid(), Name = "Facade", Number = "F", TargetType = 8 };
        private readonly Tag _interior = new Tag { Id = Guid.NewGuid(), Name = "Interior", Number = "I", TargetType = 8 };
        private readonly Tag _delivery = new Tag { Id = Guid.NewGuid(), Name = "Delivery", Number = "D", TargetType = 16 };

        public DtosCalculationTests()
        {
            _root = new Root { ID = Guid.NewGuid(), Name = "Root", CalculationSettings = _settings };
            _calculation = new Calculation.Common.Dtos.Calculation { Id = Guid.NewGuid(), CalculationSettings = _settings, Root = _root };

            _wall = NewPost("Wall", "21", "02", "1");
            _roof = NewPost("Roof", "26", "03", "2");
            // Extra has the same level codes as Wall. The level and tag tests therefore show that
            // it is left out because of its Optional flag, not its numbers.
            _extra = NewPost("Extra", "21", "02", "1");
            _extra.Optional = true;
            _plank = NewResource("Plank 48x98", ResourceKind.Timber, "12345", "m", 10);
            _carpenter = NewResource("Carpenter", ResourceKind.Salary, null, "t", 500);
            _screws = NewResource("Screws", ResourceKind.FasteningMaterial, "777", "stk", 2);

            Link(_root, _wall, 2, 0);
            Link(_root, _roof, 1, 0);
            Link(_root, _extra, 1, 0);
            // Consumption is set by hand as the edge quantity times the post quantity: wall plank
            // 3.3 × 2 = 6.6, carpenter 1 × 2 = 2. The root edges carry 0.
            var wallPlank = Link(_wall, _plank, 3.3, 6.6);
            Link(_wall, _carpenter, 1, 2);
            var roofPlank = Link(_roof, _plank, 4, 4);
            Link(_roof, _screws, 10, 10);
            Link(_extra, _screws, 5, 5);

            Select(_facade, _wall.ID);
            Select(_facade, _roof.ID);
            Select(_interior, _wall.ID);
            Select(_delivery, wallPlank.ID);
            Select(_delivery, roofPlank.ID);

            _calculation.SetAllItems(_items);
            _calculation.SetAllEdges(_edges);
            _calculation.AllSelectedTags = _tags;
        }

        /// <summary>
        /// Number and NumberDetails carry the same three codes, level1 at index 0 through level3 at
        /// index 2. OrderItemsByLevels_FollowThePostsLevelNumbers filters on these codes.
        /// </summary>
        private Post NewPost(string name, string level1, string level2, string level3)
        {
            var post = new Post
            {
                ID = Guid.NewGuid(),
                Name = name,
                Number = $"{level1}.{level2}.{level3}",
                CalculationSettings = _settings,
                NumberDetails = new NumberDetails(new[]
                {
                    new NumberPart { Type = NumberFormatType.BuildingPart, Index = 0, Code = level1 },
                    new NumberPart { Type = NumberFormatType.Chapter, Index = 1, Code = level2 },
                    new NumberPart { Type = NumberFormatType.Floor, Index = 2, Code = level3 }
                })
            };
            _items.Add(post.ID, post);
            return post;
        }

        private Resource NewResource(string name, ResourceKind kind, string articleNumber, string unit, double rate)
        {
            var resource = new Resource { ID = Guid.NewGuid(), Name = name, Kind = kind, ArticleNumber = articleNumber, Unit = unit, Rate = rate, CalculationSettings = _settings };
            _items.Add(resource.ID, resource);
            return resource;
        }

        /// <summary>
        /// The target takes the edge through InEdges and the source through AddOutEdge. Consumption
        /// is stored as given, not derived from the quantity.
        /// </summary>
        private Edge Link(Item source, Item target, double quantity, double consumption)
        {
            var edge = new Edge { ID = Guid.NewGuid(), CalculationSettings = _settings, Quantity = quantity, Consumption = consumption, Source = source, Target = target };
            target.InEdges.Add(edge);
            source.AddOutEdge(edge);
            _edges.Add(edge);
            return edge;
        }

        /// <summary>
        /// Each selection gets its own AssignedTag with a fresh group ID and one TagAndObjectId
        /// entry pointing at the post or edge ID. The same tag can be selected on several objects.
        /// </summary>
        private void Select(Tag tag, Guid objectId)
        {
            var assigned = new AssignedTag { Id = Guid.NewGuid(), GroupId = Guid.NewGuid(), TagId = tag.Id, Tag = tag };
            var selected = new SelectedTag { ID = Guid.NewGuid(), GroupAssignedTagID = assigned.Id, ObjectID = objectId, AssignedTag = assigned };
            _tags.Add(new TagAndObjectId { Tag = tag, SelectedTag = selected, AssignedTagId = assigned.Id, GroupId = assigned.GroupId, ObjectId = objectId });
        }

        /// <summary>
        /// ToDictionary throws on a repeated name, so these calls also assert that each resource
        /// comes out as a single line.
        /// </summary>
        private static Dictionary<string, IOrderItem> ByName(IEnumerable<IOrderItem> items) => items.ToDictionary(i => i.Name);

        [Fact]
        public void AllOrderItems_OneLinePerResource_OptionalPostLeftOut_RoundedUpToOrder()
        {
            // Consumption is summed per resource over the non-optional posts.
            var items = ByName(new OrderItemsFilter(_calculation).GetAllOrderItems());

            Assert.Equal(new[] { "Carpenter", "Plank 48x98", "Screws" }, items.Keys.OrderBy(n => n));
            // Plank is 6.6 + 4 = 10.6, ordered as 11 whole units. FullCost 110 = 11 × rate 10, so
            // the cost follows the ordered amount.
            Assert.Equal(10.6, items["Plank 48x98"].ConsumptionFiltered, 6);
            Assert.Equal(11, items["Plank 48x98"].ConsumptionToOrder);
            Assert.Equal(110, items["Plank 48x98"].FullCost, 6);
            Assert.Equal("12345", items["Plank 48x98"].ProductNumber);
            // Screws count only the roof's 10; the optional Extra's 5 would make 15.
            Assert.Equal(10, items["Screws"].ConsumptionFiltered);
            Assert.Equal(10, items["Screws"].ConsumptionTotal);
            Assert.Equal(2, items["Carpenter"].ConsumptionToOrder);
            Assert.Equal(ResourceKind.Salary, items["Carpenter"].ResourceType);
            // Resource tag names come from tags on the edges, and post tag names from the posts
            // above, joined with a comma and a space.
            Assert.Equal("Delivery", items["Plank 48x98"].ResourceTagNames);
            Assert.Equal("Facade, Interior", items["Carpenter"].PostTagNames);
        }

        [Fact]
        public void OrderItemsByTags_Include_KeepsTheItemsCarryingATag()
        {
            var byInterior = new OrderItemsFilter(_calculation, FilterAction.Include).GetOrderItemsByTags(new[] { _interior });
            var byDelivery = new OrderItemsFilter(_calculation, FilterAction.Include).GetOrderItemsByTags(new[] { _delivery });

            // Interior is only on the wall, so both of the wall's resources come back. Delivery
            // sits only on the plank edges. Passing no tags gives an empty list.
            Assert.Equal(new[] { "Carpenter", "Plank 48x98" }, byInterior.Select(i => i.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Plank 48x98" }, byDelivery.Select(i => i.Name));
            Assert.Empty(new OrderItemsFilter(_calculation, FilterAction.Include).GetOrderItemsByTags(Enumerable.Empty<Tag>()));

            // Union keeps every item under a post with the tag; intersection also wants the post's
            // and edge's other tags in use, which only the wall's plank carries
            var union = new OrderItemsFilter(_calculation, FilterAction.Union).GetOrderItemsByTags(new[] { _facade });
            var intersection = new OrderItemsFilter(_calculation, FilterAction.Intersection).GetOrderItemsByTags(new[] { _facade });
            Assert.Equal(new[] { "Carpenter", "Plank 48x98", "Screws" }, union.Select(i => i.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Plank 48x98" }, intersection.Select(i => i.Name));

            // The post tags asked for are only the searched ones
            Assert.Equal(new[] { _wall.ID }, new OrderItemsFilter(_calculation).GetPostTags(new[] { _interior }).Select(t => t.ObjectId));
        }

        [Fact]
        public void OrderItemsByLevels_FollowThePostsLevelNumbers()
        {
            var filter = new OrderItemsFilter(_calculation);

            // Null leaves a level unfiltered. Level 1 code 21 picks the wall (Extra shares the
            // code but is optional), while level 2 code 03 with level 3 code 2 picks the roof.
            var wall = ByName(filter.GetOrderItemsByLevels(new[] { "21" }, null, null));
            var roof = ByName(filter.GetOrderItemsByLevels(null, new[] { "03" }, new[] { "2" }));

            Assert.Equal(new[] { "Carpenter", "Plank 48x98" }, wall.Keys.OrderBy(n => n));
            // Only the wall's 6.6 of plank is counted, not the roof's 4.
            Assert.Equal(6.6, wall["Plank 48x98"].ConsumptionFiltered, 6);
            Assert.Equal(new[] { "Plank 48x98", "Screws" }, roof.Keys.OrderBy(n => n));
            Assert.Equal(4, roof["Plank 48x98"].ConsumptionFiltered);
            // A code that matches no post gives an empty list.
            Assert.Empty(filter.GetOrderItemsByLevels(new[] { "99" }, null, null));
        }

        [Fact]
        public void OrderItemsByKind_PostTagsOfSeveralPostsListedOnce()
        {
            var filter = new OrderItemsFilter(_calculation);
            var resources = new IResource[] { _plank };

            // The plank is used under both the wall and the roof, and both posts are tagged
            // Facade. Facade is listed once beside the wall's Interior, and the total is 6.6 + 4.
            var plank = filter.GetResourcesListCore(resources, filter.AddAllResourceTags(resources)).Single();

            Assert.Equal(new[] { "Facade", "Interior" }, plank.PostTags.Select(t => t.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Delivery" }, plank.ResourceTags.Select(t => t.Name));
            Assert.Equal(10.6, plank.ConsumptionTotal, 6);
        }

        [Fact]
        public void RootTotals_FollowTheResources()
        {
            _settings.AutoCalculate = true;
            // AutoCalculate is turned on before the run, so the rate change below recalculates
            // without another call.
            Calculator.Calculate(_root, _root, _settings);

            // Wall x2: 3.3 x 10 + 1 x 500, Roof: 4 x 10 + 10 x 2; Extra is optional. Markups: material 10 %, salary 20 %, fasteners none.
            Assert.Equal(2 * 533 + 60, _root.FullCost, 6);
            Assert.Equal(2 * (33 * 1.1 + 500 * 1.2) + 40 * 1.1 + 20, _root.SalesPrice, 6);
            // The time is the carpenter's consumption: 1 hour × 2 walls.
            Assert.Equal(2, _root.TimeConsumption, 6);

            _plank.Rate = 20;

            // Plank at 20: wall 3.3 × 20 + 500 = 566, roof 4 × 20 + 20 = 100.
            Assert.Equal(2 * 566 + 100, _root.FullCost, 6);
            // SumTotal adds the VAT to the sales price last read, as the views read SalesPrice first.
            Assert.Equal(2 * (66 * 1.1 + 600) + 80 * 1.1 + 20, _root.SalesPrice, 6);
            Assert.Equal((2 * (66 * 1.1 + 600) + 80 * 1.1 + 20) * 1.25, _root.SumTotal, 6);
        }
    }
}
