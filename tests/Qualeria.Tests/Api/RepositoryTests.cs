using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Qualeria.Calculation.Api;
using Qualeria.Calculation.Api.Entity;
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils.Tags;
using Xunit;

namespace Qualeria.Tests.Api
{
    /// <summary>
    /// The calculation API's jobs. Login runs against a server that is not there; everything
    /// behind the licence check runs on a Repository handed a signed-in state over the SQL Server
    /// stand-in, which also translates each query to SQL Server SQL through the embedded model.
    /// </summary>
    public class RepositoryTests
    {
        private readonly ApiDatabase _data = new ApiDatabase();

        [Fact]
        public void Login_WithoutServer_IsRefusedWithTheMessage()
        {
            // A port on this machine where no SQL Server answers: each connection is closed at once.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The accept loop runs in the background and ends when Stop makes the pending accept
            // throw.
            _ = Task.Run(async () =>
            {
                while (true) (await listener.AcceptTcpClientAsync()).Close();
            });

            using var repository = new Repository();
            // The comma in the data source is SQL Server's host,port form, which points the
            // connection at the listener.
            var withUser = repository.Login($"127.0.0.1,{port}", "Qualeria", "ola", "secret");
            // The overload without user and password is only checked for a non-empty message.
            var integrated = repository.Login($"127.0.0.1,{port}", "Qualeria");

            // The model loaded and the provider was found: what fails is opening the connection.
            Assert.False(withUser.IsLoggedIn);
            // The exact text shows that the failure came from opening the connection, after the
            // model and provider were set up.
            Assert.Equal("The underlying provider failed on Open.", withUser.Message);
            Assert.Empty(withUser.Authentications);
            Assert.False(integrated.IsLoggedIn);
            Assert.False(string.IsNullOrEmpty(integrated.Message));
            // A failed login leaves the repository signed out, so any job throws.
            Assert.Throws<NotAuthenticationExeption>(() => repository.ListProjects());
            listener.Stop();
        }

        [Fact]
        public void ListCalculations_PagedAndPerProject_OnlyReadableProjects()
        {
            var repository = _data.SignedIn();

            // The calculation on project "3" is missing because that project's access row denies
            // reading, and project "4" has no calculation; results are sorted by name.
            var all = repository.ListCalculations().ToList();
            // Skip and take apply after the name order: skipping Anneks and taking one gives
            // Garasje.
            var page = repository.ListCalculations(skip: 1, take: 1);
            var hus = repository.ListCalculations(_data.Hus.FXPr_ID);

            Assert.Equal(new[] { "Anneks", "Garasje", "Hus" }, all.Select(c => c.Name));
            Assert.Equal(new[] { "Garasje" }, page.Select(c => c.Name));
            Assert.Equal(new[] { "Garasje", "Hus" }, hus.Select(c => c.Name));
            var house = all.Single(c => c.Name == "Hus");
            Assert.Equal(_data.Hus.FXPr_ID, house.ProjectId);
            Assert.Equal("2", house.ProjectNumber);
            // The root's out-edges without the change: 1000 + 500, 10 + 4 hours.
            Assert.Equal(1500m, house.SalesPrice);
            Assert.Equal(14d, house.ManHours);
            // Both the access function and the paging show up in the collected SQL, so both are
            // part of the query sent through the model.
            Assert.Contains(_data.Db.Sql, s => s.Contains("[dbo].[CheckTargetAccess](") && s.Contains("OFFSET"));
        }

        [Fact]
        public void ListProjects_LeavesOutProjectsWithoutReadAccess_SortedByNumber()
        {
            var projects = _data.SignedIn().ListProjects();

            // Project "3" has an authorization whose level denies reading and "4" has none at all;
            // "1" sorts before "2".
            Assert.Equal(new[] { "1 Anneks", "2 Hus" }, projects.Select(p => p.Number + " " + p.Name));
            Assert.Throws<NotAuthenticationExeption>(() => _data.SignedIn(_data.FrameworkAuthentication).ListProjects());
        }

        [Fact]
        public void CreateProject_AddsTheProjectWithRoleAndUserAuthorizations()
        {
            var repository = _data.SignedIn();

            Assert.True(repository.CreateProject("Nytt bygg", "5"));

            var project = _data.Db.Rows<FXPr_Project>().Single(p => p.FXPr_Name == "Nytt bygg");
            Assert.Equal("5", project.FXPr_Number);
            Assert.Equal(_data.SmartKalkAuthentication.AUAu_User_Id, project.FXPr_CreatedBy);
            var roles = _data.Db.Rows<AURa_RoleAuthorization>().Where(r => r.AURa_Target_ID == project.FXPr_ID).ToList();
            Assert.Equal(4, roles.Count);
            Assert.All(roles, r => Assert.Equal(ApiDatabase.Framework, r.AURa_Product_ID));
            Assert.Equal(new[] { ApiDatabase.FullAccess, ApiDatabase.FullAccess, ApiDatabase.ModifyAccess, ApiDatabase.ReadAccess }, roles.Select(r => r.AURa_Ac_ID));
            // Full access for the creating user and for the Zenvoria admin, on their Framework authentications.
            var users = _data.Db.Rows<AUAz_Authorization>().Where(z => z.AUAz_Target_Id == project.FXPr_ID).ToList();
            Assert.Equal(2, users.Count);
            Assert.Contains(users, z => z.AUAz_Authentication_Id == _data.FrameworkAuthentication.AUAu_Id && z.AUAz_Access_Id == ApiDatabase.FullAccess);
            Assert.Contains(users, z => z.AUAu_Authentication.AUAu_User_Id == ApiDatabase.ZenvoriaAdmin);
            // The new project is listed because of the user's own full-access authorization on the
            // Framework authentication.
            Assert.Contains(repository.ListProjects(), p => p.Id == project.FXPr_ID);
        }

        [Fact]
        public void CreateProject_NeedsNameNumberAndSignIn()
        {
            // Each call uses a fresh signed-in repository; an empty name and a null number are
            // both refused.
            Assert.Throws<ArgumentException>(() => _data.SignedIn().CreateProject("", "5"));
            Assert.Throws<ArgumentException>(() => _data.SignedIn().CreateProject("Nytt bygg", null));
            Assert.Throws<NotAuthenticationExeption>(() => new Repository().CreateProject("Nytt bygg", "5"));
            // Only the four fixture projects remain, so none of the refused calls stored a
            // project.
            Assert.Equal(4, _data.Db.Rows<FXPr_Project>().Count());
        }

        [Fact]
        public void LoadCalculation_GivesTheTreeWithTagsAndDocuments()
        {
            // All four include flags are on here; the second load below turns only posts off.
            var calculation = _data.SignedIn().LoadCalculation(_data.House.ID, includeNestedAssemblies: true, includePosts: true, nestedPosts: true, nestedElements: true);

            Assert.Equal("Hus", calculation.Name);
            Assert.Equal(_data.Hus.FXPr_ID, calculation.ProjectId);
            Assert.True(calculation.CalculationSettings.IsPostCalculation);
            Assert.Equal(550, calculation.CalculationSettings.Salary);
            Assert.Equal(_data.Root, calculation.Root.ID);
            // Out-edges keep the order in which the edges were loaded.
            Assert.Equal(new[] { "Walls", "Roof", "Change 1" }, calculation.Root.OutEdges.Select(e => e.Target.Name));
            var wall = Assert.IsType<Post>(calculation.AllItems[_data.Wall]);
            Assert.IsType<Group>(calculation.AllItems[_data.Walls]);
            Assert.Equal("21.02.1", wall.Number);
            // Level1Number is the building-part part of 21.02.1.
            Assert.Equal("21", wall.Level1Number);
            var plank = Assert.IsType<Resource>(calculation.AllItems[_data.Plank]);
            Assert.Equal(ResourceKind.Timber, plank.Kind);
            // One in-edge comes from Wall and one from Roof.
            Assert.Equal(2, plank.InEdges.Count);
            Assert.Equal(6, calculation.AllItems.Count);
            // Seven edges, one for each Edge call in the fixture.
            Assert.Equal(7, calculation.AllEdges.Count());
            Assert.Equal("Facade", wall.SelectedTags.Single().AssignedTag.Tag.Name);
            Assert.Equal("Phase", calculation.AllEdges.Single(e => e.ID == _data.WallPlankEdge).SelectedTags.Single().AssignedTag.Group.Name);
            // The selected tag on an id outside the tree is not counted.
            Assert.Equal(2, calculation.AllSelectedTags.Count());
            Assert.Equal(new byte[] { 1, 2, 3 }, plank.Documents.Single().CurrentDocumentVersion.Bytes.Value);
            Assert.Equal("Drawing", plank.Documents.Single().Tags.Single().Name);
            Assert.Equal("drawing", calculation.AllItems[_data.Roof].DocumentLinks.Single().Document.Name);
            // The nobb number is reached through Plank's nobb link to the nobb document.
            Assert.Equal("4711", calculation.AllNobbLinks[_data.Plank].Single().NobbDoc.NobbNumber);

            var withoutPosts = _data.SignedIn().LoadCalculation(_data.House.ID, true, includePosts: false, true, true);
            // Without posts, only Walls and Change 1 remain; the posts and the resources below
            // them are left out.
            Assert.Equal(new[] { "Walls", "Change 1" }, withoutPosts.AllItems.Values.Select(i => i.Name));
            // An unknown calculation id gives null rather than throwing.
            Assert.Null(_data.SignedIn().LoadCalculation(Guid.NewGuid(), true, true, true, true));
        }

        [Fact]
        public void Searchers_OverALoadedCalculation()
        {
            var calculation = _data.SignedIn().LoadCalculation(_data.House.ID, true, true, true, true);
            var searcher = new OrderItemsSearcher(calculation);
            // Flattens the groups, then sorts and joins the names, so the assertions do not depend
            // on group or item order.
            string Names(IEnumerable<IGrouping<object, IOrderItem>> groups) => string.Join("|", groups.SelectMany(g => g).Select(i => i.Name).OrderBy(n => n));

            var tags = new TagsSearcher(calculation).GetAllUsedTags().ToList();

            Assert.Equal("Facade", tags.Single().Name);
            // Only the resources are order items, and the plank appears once although two edges
            // reach it.
            Assert.Equal("Carpenter|Plank 48x98", Names(searcher.GetAllOrderItems()));
            Assert.Equal(new object[] { ResourceKind.Salary, ResourceKind.Timber }, searcher.GetAllOrderItems().Select(g => g.Key).OrderBy(k => k));
            Assert.Equal("Plank 48x98", Names(searcher.GetOrderItemsByName("Plank")));
            Assert.Equal("Carpenter", Names(searcher.GetOrderItemsByKind(new[] { ResourceKind.Salary })));
            // The test expects Undefined to select every kind.
            Assert.Equal("Carpenter|Plank 48x98", Names(searcher.GetOrderItemsByKind(new[] { ResourceKind.Undefined })));
            // Both resources count: Carpenter sits under the tagged Wall, and the plank also has
            // its own tagged edge from Wall.
            Assert.Equal("Carpenter|Plank 48x98", Names(searcher.GetOrderItemsByTag(tags, FilterAction.Include)));
            // 234 matches inside the plank's article number 12345.
            Assert.Equal("Plank 48x98", Names(searcher.GetOrderItemsByArticleNumber("234")));
            // Only the second level is filtered: 03 matches Roof's 26.03.2, whose only resource is
            // the plank, while Wall's 02 does not match.
            Assert.Equal("Plank 48x98", Names(searcher.GetOrderItemsByLevel(null, new[] { "03" }, null)));
            // The stored consumption of both plank edges.
            Assert.Equal(7.3, searcher.GetOrderItemsByName("Plank").Single().Single().ConsumptionTotal, 6);
        }

        [Fact]
        public void ChaptersAndBuildingParts()
        {
            var chapters = _data.SignedIn().GetChapters();
            var buildingParts = Repository.GetBuildingParts();

            // The chapters come back in code order, although the fixture loaded code 2 first.
            Assert.Equal(new[] { "1 Rigg", "2 Tømrer" }, chapters.Select(c => c.Code + " " + c.Text));
            // The owner id is compared as lower-case text in the generated SQL.
            Assert.Contains(_data.Db.Sql, s => s.Contains("LOWER( CAST( [Extent1].[FXLv_Owner_ID] AS nvarchar(max)))"));
            // Building parts come from a static call that needs neither sign-in nor the database.
            Assert.Equal("Grunn og fundamenter", buildingParts["21"].Text);
            Assert.Throws<NotAuthenticationExeption>(() => new Repository().GetChapters());
        }

        [Fact]
        public void GetProduction_BuildsTheProductionGraph()
        {
            var repository = _data.SignedIn();

            Assert.Equal(_data.Production, repository.GetProductionGuid(_data.House.ID));
            // Garage has no production row, so its production id is Guid.Empty and GetProduction
            // gives null.
            Assert.Equal(Guid.Empty, repository.GetProductionGuid(_data.Garage.ID));
            Assert.Null(repository.GetProduction(_data.Garage.ID));

            var production = repository.GetProduction(_data.House.ID);

            // The production takes the calculation's name.
            Assert.Equal("Hus", production.Name);
            Assert.Equal(10d, production.PeriodHoldbackPercent);
            var wall = production.Items[_data.Wall];
            // The wall's edge (2) under Walls (1); full cost 640 over 2.
            Assert.Equal(2d, wall.Quantity);
            // A full cost of 640 over quantity 2 gives 320.
            Assert.Equal(320m, wall.UnitFullCost);
            Assert.True(wall.IsLeaf);
            // Progress items point at the same period object that the production lists.
            Assert.Same(production.Periods.Single(), wall.ProgressItems.Single().Period);
            // Items come from the two production item rows, Wall and Roof.
            Assert.Equal(2, production.Items.Count);
            Assert.Equal("Change 1", production.Changes.Single().Name);
            Assert.Equal(1000m, production.Invoices.Single().Lines.Single().Amount);
            // The invoice object is shared with the subcontractor through its subcontractor id.
            Assert.Same(production.Invoices.Single(), production.Subcontractors.Single().Invoices.Single());
            // Sorted by date, which is the reverse of the load order.
            Assert.Equal(new[] { "first", "second" }, production.HourRegistrations.Select(h => h.Comment));
            var groups = production.GanttProjects.Single().Groups;
            // The Gantt reference makes group 0 the in-group of group 1.
            Assert.Same(groups[0], groups[1].InGroups.Single());
            Assert.Equal(_data.Wall, production.GanttItems.Single().ItemId);
        }

        [Fact]
        public void LoadCalculationFromFile_GivesTheDtosItemTypes_EmptyFileGivesNull()
        {
            var loaded = _data.SignedIn().LoadCalculation(_data.House.ID, true, true, true, true);
            var file = Path.GetTempFileName();
            try
            {
                // PreserveReferencesHandling.All keeps the shared plank as one object in the JSON.
                File.WriteAllText(file, JsonConvert.SerializeObject(loaded, new JsonSerializerSettings { PreserveReferencesHandling = PreserveReferencesHandling.All }));

                // Reading from a file needs no sign-in.
                var calculation = new Repository().LoadCalculation(file);

                Assert.Equal("Hus", calculation.Name);
                Assert.IsType<Root>(calculation.Root);
                // OutEdges[0] is Walls, and its single out-edge leads to Wall.
                var walls = Assert.IsType<Group>(calculation.Root.OutEdges[0].Target);
                var wall = Assert.IsType<Post>(walls.OutEdges.Single().Target);
                Assert.Equal("21.02.1", wall.Number);
                var plank = Assert.IsType<Resource>(wall.OutEdges[0].Target);
                // Root.OutEdges[1] is Roof, and its plank is the same instance as Wall's, so the
                // shared reference survived.
                Assert.Same(plank, calculation.Root.OutEdges[1].Target.OutEdges.Single().Target);
                Assert.IsType<CalculationSettings>(plank.CalculationSettings);

                File.WriteAllText(file, "");
                // An empty file gives null.
                Assert.Null(new Repository().LoadCalculation(file));
            }
            finally
            {
                // GetTempFileName created the file, so it is removed here whatever the outcome.
                File.Delete(file);
            }
        }

        /// <summary>
        /// In the first case, a post under a group is multiplied by the group's in-edge quantity, 3
        /// x 4 = 12; a post under a C item and a resource under a post both keep 3.
        /// </summary>
        [Theory]
        [InlineData("P", "G", 3, 4, 12)]
        [InlineData("P", "C", 3, 4, 3)]
        [InlineData("R", "P", 3, 4, 3)]
        public void GetQuantity_MultipliesAPostUnderAnItemByItsQuantity(string type, string parentType, double quantity, double parentQuantity, double expected)
        {
            var parent = new Ca_CalculationItem { ItemType = parentType };
            // The parent's quantity comes from the edge added to its Ca_CalculationDirectEdge1
            // collection.
            parent.Ca_CalculationDirectEdge1.Add(new Ca_CalculationDirectEdge { Quantity = parentQuantity });
            var edge = new Ca_CalculationDirectEdge { Quantity = quantity, Ca_CalculationItem = parent, Ca_CalculationItem1 = new Ca_CalculationItem { ItemType = type } };

            Assert.Equal(expected, Repository.GetQuantity(edge));
        }

        /// <summary>
        /// A zero quantity gives the total unchanged (150), 100 over 3 must equal 33.333333 exactly
        /// as a decimal, so the result carries six decimals, and a null total gives 0.
        /// </summary>
        [Theory]
        [InlineData(150d, 0d, 150)]
        [InlineData(100d, 3d, 33.333333)]
        [InlineData(null, 4d, 0)]
        public void UnitCostAndPrice_DivideByTheQuantity(double? total, double quantity, double expected)
        {
            var edge = new Ca_CalculationDirectEdge { FullCost = total, SalesPrice = total };

            // Both helpers are checked on the same edge, since cost and price hold the same total.
            Assert.Equal((decimal)expected, Repository.GetUnitFullCost(edge, quantity));
            Assert.Equal((decimal)expected, Repository.GetUnitSalesPrice(edge, quantity));
        }
    }
}
