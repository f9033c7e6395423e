using System.Reflection;
using Qualeria.Calculation.Api;
using Qualeria.Calculation.Api.Entity;
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.LookupValue;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Stubs.Sql;
using Qualeria.Utilities;

namespace Qualeria.Tests.Api
{
    /// <summary>
    /// The SQL Server stand-in holding one user (SmartKalk and Framework authentications, role admin),
    /// four projects and one calculation tree with its tags, documents and production:
    /// root -> Walls (G) -> Wall 21.02.1 (P, x2) -> Plank (R, 3.3), Carpenter (R, 1);
    /// root -> Roof 26.03.2 (P) -> Plank (R, 4); root -> Change 1 (G, a change).
    /// Projects: "2" Hus (role access: Hus, Garasje), "1" Anneks (own read access), "3" (no read), "4" (nothing).
    /// </summary>
    public class ApiDatabase
    {
        /// <summary>
        /// Fixed ids that the tests also use in their assertions; NoAccess alone is new for each
        /// instance, so only this fixture's access row and authorization carry it.
        /// </summary>
        public static readonly Guid SmartKalk = new Guid("88C9F74F-4CE6-41ea-9ED0-D590D2E76386"), Framework = new Guid("B4707FB6-BA9B-453F-BCC8-C21F35716C27");
        public static readonly Guid Admin = new Guid("f8812781-d0eb-4c3c-9a3e-c7818d69d4fa"), ZenvoriaAdmin = new Guid("DC813E8C-4292-4FCF-8DF5-613953E803CF");
        public static readonly Guid FullAccess = new Guid("3cb8015b-d27b-4c44-996e-a764a0cb9375"), ModifyAccess = new Guid("c5ea2842-099d-40b9-b1db-cc884e2a8602"), ReadAccess = new Guid("7f35684b-28cb-44f4-8c77-78062830ba89"), NoAccess = Guid.NewGuid();

        public SqlServerStandIn Db { get; } = new SqlServerStandIn();
        public AUAu_Authentication SmartKalkAuthentication, FrameworkAuthentication;
        public FXPr_Project Hus, Anneks, Hidden, Unlisted;
        public Ca_Calculation House, Garage;
        /// <summary>
        /// Node ids are new per instance; Edge uses the same id for an item wherever it appears, so
        /// Plank under both Wall and Roof is one item with two in-edges.
        /// </summary>
        public Guid Root = Guid.NewGuid(), Walls = Guid.NewGuid(), Wall = Guid.NewGuid(), Roof = Guid.NewGuid(), Plank = Guid.NewGuid(), Carpenter = Guid.NewGuid(), Change = Guid.NewGuid();
        /// <summary>
        /// WallPlankEdge is set by the constructor from Edge's return value, and it is the edge
        /// that gets a selected tag.
        /// </summary>
        public Guid WallPlankEdge, Production = Guid.NewGuid();

        public ApiDatabase()
        {
            // Access rows that CheckTargetAccess filters by the access ids of matching
            // authorizations; all three known levels allow reading.
            Db.Accesses.AddRange(new[] { FullAccess, ModifyAccess, ReadAccess }.Select(a => new CheckTargetAccess_Result { AUAc_ID = a, AUAc_Read = true }));
            // A level that exists but denies reading: the authorization on project "3" points at
            // it, so that project is found by the access check yet still left out of listings.
            Db.Accesses.Add(new CheckTargetAccess_Result { AUAc_ID = NoAccess, AUAc_Read = false });

            var user = new AUUs_User { AUUs_Id = Guid.NewGuid(), AUUs_Login = "ola" };
            // Both authentications belong to the same user and carry the admin role; they are
            // stored by the Load below.
            SmartKalkAuthentication = Authentication(user.AUUs_Id, SmartKalk);
            FrameworkAuthentication = Authentication(user.AUUs_Id, Framework);
            // Load stores all rows first and joins them afterwards, so the order of rows within
            // one call does not matter.
            Db.Load(user, new AUUs_User { AUUs_Id = ZenvoriaAdmin, AUUs_Login = "admin" }, Authentication(ZenvoriaAdmin, Framework),
                new AUPr_Product { AUPr_Id = SmartKalk, AUPr_Name = "SmartKalk" }, new AUPr_Product { AUPr_Id = Framework, AUPr_Name = "Framework" },
                new AURo_Role { AURo_Id = Admin, AURo_Name = "Admin" }, SmartKalkAuthentication, FrameworkAuthentication);

            // Projects must exist before Calculation runs, because it looks up each project's
            // calculation-project row with Single.
            Hus = Project("Hus", "2");
            Anneks = Project("Anneks", "1");
            Hidden = Project("Hidden", "3");
            Unlisted = Project("Unlisted", "4");
            // Access per project for the user: "2" through the role row, which matches the first
            // authentication's role and product; "1" through an own read authorization; "3"
            // through an own authorization whose level denies reading; "4" through nothing.
            Db.Load(new AURa_RoleAuthorization { AURa_ID = Guid.NewGuid(), AURa_Ro_ID = Admin, AURa_Product_ID = SmartKalk, AURa_Target_ID = Hus.FXPr_ID, AURa_Ac_ID = FullAccess },
                new AUAz_Authorization { AUAz_Id = Guid.NewGuid(), AUAz_Authentication_Id = SmartKalkAuthentication.AUAu_Id, AUAz_Target_Id = Anneks.FXPr_ID, AUAz_Access_Id = ReadAccess },
                new AUAz_Authorization { AUAz_Id = Guid.NewGuid(), AUAz_Authentication_Id = SmartKalkAuthentication.AUAu_Id, AUAz_Target_Id = Hidden.FXPr_ID, AUAz_Access_Id = NoAccess });

            // Three menu levels, matching the three number parts that Edge builds: building part,
            // chapter, floor.
            var menu = new MenuRoot { Level1 = ZenvoriaMenuItemTypes.BuildingPart, Level2 = ZenvoriaMenuItemTypes.Chapter, Level3 = ZenvoriaMenuItemTypes.Floor };
            // House is assigned before any Edge call, since every edge and item row takes
            // House.ID; settings are stored as serialized XML text.
            House = Calculation(Hus, "Hus");
            House.BuildingPartMenu = XmlUtils.SerializeXml(menu).ToString();
            House.NumberFormat = XmlUtils.SerializeXml(new NumberFormat { Name = "Post" }).ToString();
            House.Type = 1;
            House.Salary = 550;
            // Garage shares project "2" with House but gets no tree and no production, which the
            // tests use for the empty cases.
            Garage = Calculation(Hus, "Garasje");
            Calculation(Anneks, "Anneks");
            // The calculation on project "3" must stay out of ListCalculations because its access
            // level denies reading.
            Calculation(Hidden, "Hemmelig");

            // Arguments are the source id, type and name, the target id, type and name, quantity,
            // sales price and hours, then an optional number, resource kind and article number.
            Edge(Root, "C", "Hus", Walls, "G", "Walls", 1, 1000, 10);
            // The number 21.02.1 becomes Wall's item number and its three number parts.
            Edge(Walls, "G", "Walls", Wall, "P", "Wall", 2, 800, 8, "21.02.1");
            // The plank is reached from Wall with quantity 3.3 and from Roof with quantity 4,
            // giving a stored consumption of 7.3 across its two edges.
            WallPlankEdge = Edge(Wall, "P", "Wall", Plank, "R", "Plank 48x98", 3.3, 300, 0, kind: ResourceKind.Timber, article: "12345");
            Edge(Wall, "P", "Wall", Carpenter, "R", "Carpenter", 1, 500, 8, kind: ResourceKind.Salary);
            Edge(Root, "C", "Hus", Roof, "P", "Roof", 1, 500, 4, "26.03.2");
            Edge(Roof, "P", "Roof", Plank, "R", "Plank 48x98", 4, 400, 0, kind: ResourceKind.Timber, article: "12345");
            // Edge has no subtype parameter, so the change flag is set afterwards on the edge row
            // found by its id.
            var change = Edge(Root, "C", "Hus", Change, "G", "Change 1", 1, 99, 1);
            Db.Rows<EdgesAndItem>().Single(e => e.ID == change).TargetItemSubType = (int)ItemSubType.Change;

            var group = new Ca_TagGroup { ID = Guid.NewGuid(), Name = "Phase", Description = "Building phase" };
            var tag = new Ca_Tag { ID = Guid.NewGuid(), Name = "Facade", Number = "F", TargetType = 8 };
            var assigned = new Ca_AssignedTag { ID = Guid.NewGuid(), TagID = tag.ID, TagGroupID = group.ID };
            // The third selected tag points at an id outside the calculation, so only the tags on
            // the wall and on the wall-plank edge belong to it.
            Db.Load(group, tag, assigned, new Ca_SelectedTag { ID = Guid.NewGuid(), ObjectID = Wall, GroupAssignedTagID = assigned.ID },
                new Ca_SelectedTag { ID = Guid.NewGuid(), ObjectID = WallPlankEdge, GroupAssignedTagID = assigned.ID },
                new Ca_SelectedTag { ID = Guid.NewGuid(), ObjectID = Guid.NewGuid(), GroupAssignedTagID = assigned.ID });

            var lookup = new FXLv_LookupValue { FXLv_ID = Guid.NewGuid(), FXLv_Name = "Drawing", FXLv_Code = 7 };
            // The drawing document is owned by Plank and linked to Roof by a document link; the
            // second document belongs to no node and is reached only through the nobb document.
            var drawing = Document(Plank, "drawing", lookup);
            var nobbSheet = Document(Guid.NewGuid(), "nobb", lookup);
            var nobbDoc = new Ca_NobbDoc { ID = Guid.NewGuid(), DocumentID = nobbSheet.FXDo_ID, Name = "Plank sheet", NobbNr = "4711" };
            // The two chapter rows are loaded out of order, code 2 before code 1, so sorted output
            // shows that the repository orders them.
            Db.Load(lookup, new FXDl_DocumentLink { FXDl_ID = Guid.NewGuid(), FXDl_Do_ID = drawing.FXDo_ID, FXDl_Owner_ID = Roof }, nobbDoc,
                new Ca_NobbLink { ID = Guid.NewGuid(), OwnerID = Plank, NobbID = nobbDoc.ID },
                new FXLv_LookupValue { FXLv_ID = Guid.NewGuid(), FXLv_Owner_ID = LookupValueTypeBase.Chapter, FXLv_Code = 2, FXLv_Name = "Tømrer", FXLv_Order = 2 },
                new FXLv_LookupValue { FXLv_ID = Guid.NewGuid(), FXLv_Owner_ID = LookupValueTypeBase.Chapter, FXLv_Code = 1, FXLv_Name = "Rigg", FXLv_Order = 1 });

            // Production comes last because its rows refer to House and to the Wall, Roof and
            // Change nodes.
            LoadProduction();
        }

        private AUAu_Authentication Authentication(Guid user, Guid product)
        {
            // Every authentication gets a new id and the admin role.
            return new AUAu_Authentication { AUAu_Id = Guid.NewGuid(), AUAu_User_Id = user, AUAu_Product_Id = product, AUAu_Role_Id = Admin };
        }

        private FXPr_Project Project(string name, string number)
        {
            // Each project gets exactly one calculation-project row, and this is the row that
            // Calculation finds with Single.
            var project = new FXPr_Project { FXPr_ID = Guid.NewGuid(), FXPr_Name = name, FXPr_Number = number };
            Db.Load(project, new Ca_CalculationProject { ID = Guid.NewGuid(), ProjectID = project.FXPr_ID });
            return project;
        }

        private Ca_Calculation Calculation(FXPr_Project project, string name)
        {
            var owner = Db.Rows<Ca_CalculationProject>().Single(p => p.ProjectID == project.FXPr_ID);
            // The calculation is tied to its project through that row's id, not through the
            // project id.
            var calculation = new Ca_Calculation { ID = Guid.NewGuid(), OwnerID = owner.ID, Name = name };
            Db.Load(calculation);
            return calculation;
        }

        private Guid Edge(Guid source, string sourceType, string sourceName, Guid target, string targetType, string targetName, double quantity, double salesPrice, double hours, string number = null, ResourceKind? kind = null, string article = null)
        {
            // Splits the number on dots and types each part by its position: 21.02.1 gives 21 as
            // building part, 02 as chapter and 1 as floor; a fourth part would index past the
            // three-type array.
            var details = number == null ? null : new NumberDetails(number.Split('.').Select((code, i) => new NumberPart { Type = new[] { NumberFormatType.BuildingPart, NumberFormatType.Chapter, NumberFormatType.Floor }[i], Index = i, Code = code }).ToArray());
            // Full cost is 80 % of the sales price (Wall's 800 gives 640), and consumption equals
            // quantity.
            var row = new EdgesAndItem
            {
                ID = Guid.NewGuid(), CalculationID = House.ID, SourceID = source, SourceItemType = sourceType, SourceName = sourceName, TargetID = target, TargetItemType = targetType,
                TargetName = targetName, TargetNumber = number, TargetNumberDetails = details == null ? null : XmlUtils.SerializeXml(details).ToString(), TargetKind = (int?)kind,
                TargetArticleNumber = article, Quantity = quantity, Consumption = quantity, SalesPrice = salesPrice, FullCost = salesPrice * 0.8, TimeConsumptionGross = hours, TargetUnit = "stk"
            };
            // Each end gets an item row the first time its id appears and later edges reuse it, so
            // the number passed here sticks to an item only when that edge creates it: Roof gets
            // 26.03.2 and the shared Plank gets none.
            foreach (var (id, type, name) in new[] { (source, sourceType, sourceName), (target, targetType, targetName) })
            {
                if (!Db.Rows<Ca_CalculationItem>().Any(i => i.ID == id)) Db.Load(new Ca_CalculationItem { ID = id, CalculationID = House.ID, ItemType = type, Name = name, Number = number, Unit = "stk" });
            }
            // The direct edge shares the row's id, so each edge is one view row and one table row
            // with the same key.
            Db.Load(row, new Ca_CalculationDirectEdge { ID = row.ID, CalculationID = House.ID, SourceID = source, TargetID = target, Quantity = quantity, SalesPrice = salesPrice, FullCost = row.FullCost });
            return row.ID;
        }

        private FXDo_Document Document(Guid owner, string name, FXLv_LookupValue lookup)
        {
            var document = new FXDo_Document { FXDo_ID = Guid.NewGuid(), FXDo_OwnerID = owner, FXDo_Name = name, FXDo_Extension = ".pdf" };
            // The version row holds the document's bytes, and its id becomes the document's
            // current version before both rows are loaded.
            var version = new FXDv_DocumentVersion { FXDv_ID = Guid.NewGuid(), FXDv_DocumentID = document.FXDo_ID, FXDv_Version = 1, FXDv_Data = new byte[] { 1, 2, 3 } };
            document.FXDo_CurrentversionID = version.FXDv_ID;
            // The document tag links the document to the given lookup value.
            Db.Load(document, version, new FXDt_DocumentTag { FXDt_ID = Guid.NewGuid(), FXDt_Do_ID = document.FXDo_ID, FXDt_Lv_ID = lookup.FXLv_ID });
            return document;
        }

        private void LoadProduction()
        {
            // The invoice's new subcontractor id is reused below as the key of the subcontractor
            // row.
            var period = new Pr_Period { ID = Guid.NewGuid(), ProductionID = Production, Number = 1, StartDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 1, 31) };
            var invoice = new Pr_Invoice { ID = Guid.NewGuid(), ProductionID = Production, Number = 1, Heading = "A-konto 1", SubcontractorID = Guid.NewGuid() };
            // Each group takes its position as its Order.
            var groups = new[] { "Rigg", "Vegger" }.Select((name, i) => new Pr_GanttGroup { ID = Guid.NewGuid(), ProductionID = Production, Name = name, Order = i, HoursPerDay = 7.5, Workers = 2 }).ToArray();
            var gantt = new Pr_GanttProject { ID = Guid.NewGuid(), ProductionID = Production, Name = "Plan" };
            // Groups are attached to the Gantt project only after it exists, since they need its
            // id.
            foreach (var group in groups) group.ProjectID = gantt.ID;
            // Hour registrations are stored later date first, so a date-ordered result puts
            // "first" before "second"; the reference runs out of the first group into the second,
            // which makes the first group the second group's in-group.
            Db.Load(new Pr_Production { ID = Production, CalculationID = House.ID, ContractType = 1, HoldbackPeriodPercent = 10 }, period,
                new Pr_ItemProgress { ID = Guid.NewGuid(), PeriodID = period.ID, ItemID = Wall, Progress = 0.5, TotalQuantity = 2, FullCost = 320, SalesPrice = 400 },
                new Pr_ProductionItem { ID = Guid.NewGuid(), ProductionID = Production, ItemID = Wall, OriginalQuantity = 2 },
                new Pr_ProductionItem { ID = Guid.NewGuid(), ProductionID = Production, ItemID = Roof, OriginalQuantity = 1 },
                new Pr_ChangeItem { ID = Guid.NewGuid(), ProductionID = Production, ItemID = Change, Number = 1, Status = 1, ChangeData = "{}" },
                invoice, new Pr_InvoiceLine { ID = Guid.NewGuid(), InvoiceID = invoice.ID, Text = "Vegger", Amount = 1000 },
                new Pr_Subcontractor { ID = invoice.SubcontractorID.Value, ProductionID = Production, Name = "Tak AS", ContractType = 0 },
                new Pr_HourRegistration { ID = Guid.NewGuid(), ProductionID = Production, Date = new DateTime(2024, 1, 3), Hours = 7.5f, Comment = "second" },
                new Pr_HourRegistration { ID = Guid.NewGuid(), ProductionID = Production, Date = new DateTime(2024, 1, 2), Hours = 4, Comment = "first" },
                gantt, groups[0], groups[1], new Pr_GanttItem { ID = Guid.NewGuid(), ProductionID = Production, GroupID = groups[1].ID, ItemID = Wall },
                new Pr_GanttReference { ID = Guid.NewGuid(), ProductionID = Production, OutGroup = groups[0].ID, InGroup = groups[1].ID });
        }

        /// <summary>
        /// A Repository signed in with the given authentications, as Login leaves it past the
        /// licence check (test code only: Login itself stays behind the check).
        /// </summary>
        public Repository SignedIn(params AUAu_Authentication[] authentications)
        {
            // The reflection writes need a private Context property on Repository, a LoginHelper
            // property whose value is not null, and a _currentAuthentications field on that value;
            // if a name differs, GetProperty or GetField returns null and the call throws.
            var repository = new Repository();
            typeof(Repository).GetProperty("Context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(repository, Db);
            var loginHelper = typeof(Repository).GetProperty("LoginHelper", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(repository);
            loginHelper.GetType().GetField("_currentAuthentications", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(loginHelper, authentications);
            return repository;
        }

        /// <summary>
        /// The default sign-in uses both of the user's authentications.
        /// </summary>
        public Repository SignedIn() => SignedIn(SmartKalkAuthentication, FrameworkAuthentication);
    }
}
