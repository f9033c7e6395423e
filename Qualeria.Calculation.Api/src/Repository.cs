/*
 * Opens an Entity Framework context through the login helper and then serves reads and writes
 * against it. These cover listing the projects the logged-in user may read, creating a project
 * with role and user authorizations, reading a saved estimate from a JSON file and loading
 * production follow-up data for a calculation. Login must run first, since every query uses the
 * Context it sets, and the SmartKalk-guarded methods throw when the helper reports no
 * authentication. Estimate records become a tree through recursive edge creation that shares one
 * item dictionary, so each item is a single object reused by every edge that points at it.
 * Production loading reads each table into memory once and then links the DTOs: progress items to
 * periods and items, invoices to subcontractors, and gantt groups to one another.
 */
using Qualeria.Calculation.Api.Entity;
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Menu;
using IHaveIfcConnection = Qualeria.Calculation.Common.Interfaces.IHaveIfcConnection;
using Qualeria.Production.Common.Dtos;
using Qualeria.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Qualeria.Calculation.Api
{
    /// <summary>
    /// The Repository class is a main calculation API entry points to communicate
    /// with the calculation module
    /// </summary>
    public partial class Repository : IDisposable
    {
        /// <summary>
        /// Set after the first explicit Dispose has released the context, so any later Dispose call
        /// returns at once.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Product id written on every role authorization made here, and the product whose user
        /// authentications CreateProject extends to the new project.
        /// </summary>
        private readonly System.Guid FrameworProductkGuid = new System.Guid("{B4707FB6-BA9B-453f-BCC8-C21F35716C27}");
        /// <summary>
        /// User id whose authentication for the product also receives full access to each new
        /// project, besides the creating user.
        /// </summary>
        private readonly System.Guid ZenvoriaAdminGuid = new System.Guid("{DC813E8C-4292-4FCF-8DF5-613953E803CF}");
        /// <summary>
        /// Role ids given access to each new project: admin and normal get full access, limited
        /// gets modify access, and read gets read access.
        /// </summary>
        private readonly System.Guid AdminRoleGuid = new System.Guid("f8812781-d0eb-4c3c-9a3e-c7818d69d4fa");
        private readonly System.Guid NormalRoleGuid = new System.Guid("6e084a10-1af9-4dd0-bc83-c551539a6153");
        private readonly System.Guid LimitedRoleGuid = new System.Guid("967ce0f8-411c-4f95-a60e-96a3c760a4c1");
        private readonly System.Guid ReadRoleGuid = new System.Guid("f1b5041d-1e5a-4553-bdfd-7c418d6e7f91");

        /// <summary>
        /// Access levels written to authorization rows; user authorizations made here always use
        /// FullAccessGuid.
        /// </summary>
        private readonly System.Guid FullAccessGuid = new Guid("3cb8015b-d27b-4c44-996e-a764a0cb9375");
        private readonly System.Guid ModifyAccessGuid = new Guid("c5ea2842-099d-40b9-b1db-cc884e2a8602");
        private readonly System.Guid ReadAccessGuid = new Guid("7f35684b-28cb-44f4-8c77-78062830ba89");

        /// <summary>
        /// Null until one of the Login overloads assigns it, and null again after Dispose, so query
        /// methods need a prior login.
        /// </summary>
        internal Entity.Entities Context { get; private set; }

        #region Significant members

        /// <summary>
        /// Converts tag records into selected tags for the edges and resources built while loading
        /// estimate trees.
        /// </summary>
        private LoadHelper LoadHelper { get; set; }
        /// <summary>
        /// Holds the login state checked by ListProjects, CreateProject and GetChapters, and
        /// supplies the user id stamped on new projects.
        /// </summary>
        private LoginHelper LoginHelper { get; set; }

        /// <summary>
        /// Both helpers are created up front, but Context stays null until a login runs.
        /// </summary>
        public Repository()
        {
            LoginHelper = new LoginHelper();
            LoadHelper = new LoadHelper();
        }

        /// <summary>
        /// Keeps the context from the helper's result tuple and hands back only the login result.
        /// </summary>
        public LoginResult Login(string server, string database, string userName, string password)
        {
            var result = LoginHelper.Login(server, database, userName, password);
            Context = result.Item1;
            return result.Item2;
        }

        /// <summary>
        /// Same path as the four-argument overload, with null passed for user name and password.
        /// </summary>
        public LoginResult Login(string server, string database)
        {
            var result = LoginHelper.Login(server, database, null, null);
            Context = result.Item1;
            return result.Item2;
        }

        /// <summary>
        /// Paging arguments go straight to ListCalculationsCore with no project filter, and null
        /// skip or take is passed on as is.
        /// </summary>
        public IEnumerable<CalculationListItemDto> ListCalculations(int? skip = null, int? take = null)
        {
            return ListCalculationsCore(null, skip, take);
        }

        /// <summary>
        /// Lists the calculations of one project through the same core method, without paging.
        /// </summary>
        public IEnumerable<CalculationListItemDto> ListCalculations(System.Guid projectId)
        {
            return ListCalculationsCore(projectId);
        }

        /// <summary>
        /// Throws unless the user is authenticated for SmartKalk. The access check runs inside the
        /// query, so a project is kept only when some row returned by CheckTargetAccess for the
        /// user's authentication has AUAc_Read set to true.
        /// </summary>
        public IEnumerable<ProjectListItemDto> ListProjects()
        {
            if (!LoginHelper.IsAuthenticated(LoginHelper.SmartKalkId)) throw new NotAuthenticationExeption("Logged in user is not authenticated to use SmartKalk");

            var skAuthId = LoginHelper.GetAuthentication(LoginHelper.SmartKalkId);

            // Projects to an anonymous type so that only three columns are read; the DTOs are
            // built in memory after ToList.
            var projects = from p in Context.FXPr_Project
                           where Context.CheckTargetAccess(skAuthId, p.FXPr_ID).Any(i => i.AUAc_Read == true)
                           select new
                           {
                               FXPr_ID = p.FXPr_ID,
                               FXPr_Name = p.FXPr_Name,
                               FXPr_Number = p.FXPr_Number
                           };

            // Sorting happens after materialization and compares the numbers as strings, so "10"
            // comes before "9".
            return projects.ToList().Select(p => new ProjectListItemDto()
            {
                Id = p.FXPr_ID,
                Name = p.FXPr_Name,
                Number = p.FXPr_Number
            }).OrderBy(c => c.Number).ToList();
        }

        /// <summary>
        /// Returns false only when the newly generated id already belongs to a project. Otherwise
        /// it inserts and saves the project, adds the role and user authorizations, saves again and
        /// returns true.
        /// </summary>
        public bool CreateProject(string projectName, string projectNumber)
        {
            if (!LoginHelper.IsAuthenticated(LoginHelper.SmartKalkId)) throw new NotAuthenticationExeption("Logged in user is not authenticated to use SmartKalk");

            // Name and number are both required; this check runs after the authentication check,
            // so an unauthenticated caller always gets the authentication exception first.
            if (string.IsNullOrEmpty(projectName)) throw new ArgumentException("Name cannot be null or empty string", nameof(projectName));
            if (string.IsNullOrEmpty(projectNumber)) throw new ArgumentException("Number cannot be null or empty string", nameof(projectNumber));
            // Read before the insert because it becomes FXPr_CreatedBy and also picks the
            // creator's authentication for full access below.
            var userId = LoginHelper.GetUserId();

            var projectId = Guid.NewGuid();
            var exists = Context.FXPr_Project.Any(a => a.FXPr_ID == projectId);

            if (exists) return false;

            var newProject = new FXPr_Project
            {
                FXPr_ID = projectId,
                FXPr_Name = projectName,
                FXPr_Number = projectNumber,
                FXPr_CreatedDate = DateTime.Now,
                FXPr_CreatedBy = userId
            };

            // The first save commits the project row on its own; the authorizations are added
            // afterwards and saved in a second step.
            Context.FXPr_Project.Add(newProject);
            Context.SaveProject();

            // Each call inserts or updates one role authorization for the product on the new
            // project, giving four rows with full, full, modify and read access.
            AddRoleAuthorization(AdminRoleGuid, FullAccessGuid, FrameworProductkGuid, projectId);
            AddRoleAuthorization(NormalRoleGuid, FullAccessGuid, FrameworProductkGuid, projectId);
            AddRoleAuthorization(LimitedRoleGuid, ModifyAccessGuid, FrameworProductkGuid, projectId);
            AddRoleAuthorization(ReadRoleGuid, ReadAccessGuid, FrameworProductkGuid, projectId);

            // User rights are added only where that user has an authentication row for the
            // product; a user without one gets no row and no error.
            AddZenvoriaAdminRightsForEntity(FrameworProductkGuid, projectId);

            AddUserRightsForEntity(FrameworProductkGuid, projectId, userId);
            // Stores the role and user authorizations added since the first save.
            Context.SaveProject();

            return true;

        }

        /// <summary>
        /// Grants full access on the entity to the ZenvoriaAdminGuid user through the same path as
        /// any other user.
        /// </summary>
        private void AddZenvoriaAdminRightsForEntity(System.Guid productId, System.Guid entityId)
        {
            AddUserRightsForEntity(productId, entityId, ZenvoriaAdminGuid);
        }

        /// <summary>
        /// Finds the user's authentication for the product and, when there is one, adds or updates
        /// a full-access authorization on the entity; with no authentication it does nothing.
        /// </summary>
        private void AddUserRightsForEntity(System.Guid productId, System.Guid entityId, System.Guid userId)
        {
            var authentication = Context.AUAu_Authentication.FirstOrDefault(a => a.AUAu_User_Id == userId && a.AUAu_Product_Id == productId);
            if (authentication != null) AddAuthorization(authentication, FullAccessGuid, entityId);
        }

        /// <summary>
        /// Upserts by target: when the authentication already has an authorization for the target,
        /// only its access id is replaced; otherwise a new row with a fresh id and a link to the
        /// authentication is added to the context.
        /// </summary>
        private void AddAuthorization(AUAu_Authentication authentication, System.Guid accessId, System.Guid targetId)
        {
            var auth = authentication.AUAz_Authorization.FirstOrDefault(a => a.AUAz_Target_Id == targetId);
            if (auth == null)
            {
                auth = new AUAz_Authorization();
                auth.AUAz_Id = Guid.NewGuid();
                auth.AUAz_Access_Id = accessId;
                auth.AUAu_Authentication = authentication;
                auth.AUAz_Target_Id = targetId;

                Context.AUAz_Authorization.Add(auth);

            }
            else
                auth.AUAz_Access_Id = accessId;

        }

        /// <summary>
        /// Upserts one role authorization keyed by role, target and product, and an existing row
        /// only has its access id changed. The lookup runs as a database query, so it finds rows
        /// that were saved, not rows added to the context since the last save.
        /// </summary>
        private void AddRoleAuthorization(System.Guid roleId, System.Guid accessId, System.Guid productId, System.Guid targetId)
        {
            var auth = Context.AURa_RoleAuthorization.FirstOrDefault(a => a.AURa_Ro_ID == roleId && a.AURa_Target_ID == targetId && a.AURa_Product_ID == productId);
            if (auth == null)
            {
                auth = new AURa_RoleAuthorization();
                auth.AURa_ID = Guid.NewGuid();
                auth.AURa_Ac_ID = accessId;
                auth.AURa_Ro_ID = roleId;
                auth.AURa_Target_ID = targetId;
                auth.AURa_Product_ID = productId;
                Context.AURa_RoleAuthorization.Add(auth);
            }
            else auth.AURa_Ac_ID = accessId;
        }


        /// <summary>
        /// Reads the whole file and deserializes it as a Calculation. An empty file returns null,
        /// while a missing file or invalid JSON throws to the caller.
        /// </summary>
        public Common.Dtos.Calculation LoadCalculation(string fileName)
        {
            var result = File.ReadAllText(fileName);
            if (!string.IsNullOrEmpty(result))
            {
                try
                {
                    // PreserveReferencesHandling.All restores objects marked with $id and $ref in
                    // the file as shared instances, so an object referenced in several places
                    // comes back as one object. TypeNameHandling.None means no embedded type names
                    // are used.
                    var converters = new JsonConverter[] { new ItemToSubTypeConverter(), new SettingsTypeConverter() };

                    var settings = new JsonSerializerSettings
                    {
                        PreserveReferencesHandling = PreserveReferencesHandling.All,
                        TypeNameHandling = TypeNameHandling.None,
                        Converters = converters
                    };

                    var calc = JsonConvert.DeserializeObject<Common.Dtos.Calculation>(result, settings);

                    return calc;
                }
                catch (Exception ex)
                {
                    // The exception is written to debug output, and the bare throw rethrows it
                    // with its original stack trace.
                    System.Diagnostics.Debug.WriteLine("LoadCalculation failed: {0}", ex);
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the edge records depth first from sourceId: each accepted edge is added and then
        /// followed from its target, so the list comes out in pre-order, for example [C-&gt;G1,
        /// G1-&gt;P1]. An edge whose id is already in this call's list, including the subtrees
        /// added to it, is dropped. The lookup must hold no cycle, since nothing else stops the
        /// recursion.
        /// </summary>
        private List<Edge> CreateEdges(Qualeria.Calculation.Common.Dtos.Root root, Guid sourceId, ILookup<Guid, EdgesAndItem> lookup, IDictionary<Guid, Item> allItems, IDictionary<Guid, List<Document>> docs, IDictionary<Guid, List<DocumentLink>> links, IDictionary<Guid, List<NobbLink>> nobbLinks, IEnumerable<TagAndObjectId> tags, CalculationSettings settings)
        {
            var ret = new List<Qualeria.Calculation.Common.Dtos.Edge>();
            if (lookup.Contains(sourceId))
            {
                foreach (EdgesAndItem item in lookup[sourceId])
                {
                    // Keeps every record except those with an R source and those going from P to
                    // E; for example G->E and P->R pass, while P->E is skipped.
                    if (item.SourceItemType != "R" && (item.SourceItemType != "P" || item.TargetItemType != "E"))
                    {
                        var edge = Create(root, item, allItems, docs, links, nobbLinks, tags, settings);
                        // Create returns null when the source type letter has no case in
                        // CreateSourceItem, and such a record is then ignored together with
                        // everything below it.
                        if (edge != null && !ret.Any(e => e.ID == edge.ID))
                        {
                            ret.Add(edge);
                            var edges = CreateEdges(root, edge.TargetID, lookup, allItems, docs, links, nobbLinks, tags, settings);
                            ret.AddRange(edges);
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the edge from the record, attaches it to its source and target items and to their
        /// edge lists, and copies any tags recorded for the edge id. It returns null before
        /// touching the target when the source type is unknown.
        /// </summary>
        private Qualeria.Calculation.Common.Dtos.Edge Create(Qualeria.Calculation.Common.Dtos.Root root, EdgesAndItem item, IDictionary<Guid, Item> allItems, IDictionary<Guid, List<Document>> docs, IDictionary<Guid, List<DocumentLink>> links, IDictionary<Guid, List<NobbLink>> nobbLinks, IEnumerable<TagAndObjectId> tags, CalculationSettings settings, bool triggerEdgeAddedEvent = false)
        {
            var edge = CreateEdgeCore(item, settings);

            edge.Source = CreateSourceItem(root, item, allItems, docs, links, tags, settings);
            if (edge.Source == null) return null;

            // The target type must be one of G, E, P, R or D, since the InEdges check below uses
            // the result directly.
            edge.Target = CreateTargetItem(item, allItems, docs, links, nobbLinks, tags, settings);
            // The id check stops an item reached again through the same edge record from listing
            // that edge twice in InEdges.
            if (!edge.Target.InEdges.Any(i => i.ID == edge.ID)) edge.Target.InEdges.Add(edge);

            edge.Source.AddOutEdge(edge, triggerEdgeAddedEvent);

            // Tags are matched to the edge by ObjectId and converted with LoadHelper; records for
            // other objects are ignored.
            if (tags.Any(i => i.ObjectId == edge.ID))
                edge.SelectedTags.AddRange(tags.Where(i => i.ObjectId == edge.ID).Select(i => LoadHelper.GetSelectedTag(null, i)));

            return edge;
        }

        /// <summary>
        /// Maps the target type letter to an item kind. R goes through CreateResource, which also
        /// receives the NobbLink lists, and every other known letter uses CreateItemWithNumber in
        /// target mode.
        /// </summary>
        private Item CreateTargetItem(EdgesAndItem item, IDictionary<Guid, Item> allItems, IDictionary<Guid, List<Document>> docs, IDictionary<Guid, List<DocumentLink>> links, IDictionary<Guid, List<NobbLink>> nobbLinks, IEnumerable<TagAndObjectId> tags, CalculationSettings settings)
        {
            Item target = null;
            switch (item.TargetItemType)
            {
                case "G":
                    target = CreateItemWithNumber<Group>(item, CreateMode.Target, allItems, docs, links, tags, settings);
                    break;
                case "E":
                    target = CreateItemWithNumber<Element>(item, CreateMode.Target, allItems, docs, links, tags, settings);
                    break;
                case "P":
                    target = CreateItemWithNumber<Post>(item, CreateMode.Target, allItems, docs, links, tags, settings);
                    break;
                case "R":
                    target = CreateResource(item, allItems, docs, links, nobbLinks, tags, settings);
                    break;
                case "D":
                    target = CreateItemWithNumber<Description>(item, CreateMode.Target, allItems, docs, links, tags, settings);
                    break;
            }
            return target;
        }

        /// <summary>
        /// C resolves to the shared root object, so all top-level edges hang off one Root. G, E and
        /// P build or fetch the item in source mode, and any other letter, including R and D, gives
        /// null.
        /// </summary>
        private Item CreateSourceItem(Root root, EdgesAndItem item, IDictionary<Guid, Item> allItems, IDictionary<Guid, List<Document>> docs, IDictionary<Guid, List<DocumentLink>> links, IEnumerable<TagAndObjectId> tags, CalculationSettings settings)
        {
            Item source = null;
            switch (item.SourceItemType)
            {
                case "C":
                    source = root;
                    break;
                case "G":
                    source = CreateItemWithNumber<Group>(item, CreateMode.Source, allItems, docs, links, tags, settings);
                    break;
                case "E":
                    source = CreateItemWithNumber<Element>(item, CreateMode.Source, allItems, docs, links, tags, settings);
                    break;
                case "P":
                    source = CreateItemWithNumber<Post>(item, CreateMode.Source, allItems, docs, links, tags, settings);
                    break;

            }
            return source;
        }

        /// <summary>
        /// Copies the record's scalar values. Nullable prices, costs and consumption become 0, so a
        /// missing value cannot be told apart from a real zero afterwards, and the time consumption
        /// fields take the gross values.
        /// </summary>
        private Edge CreateEdgeCore(EdgesAndItem item, CalculationSettings settings)
        {
            var edge = new Edge
            {
                ID = item.ID,
                CalculationId = item.CalculationID,
                CalculationSettings = settings,
                Order = item.Order,
                Quantity = item.Quantity,
                QuantityAmendment = item.QuantityAmendment,
                QuantityZenvoria = item.QuantityZenvoria,
                QuantityTariff = item.QuantityTariff,
                QuantityString = item.QuantityString,
                SalesPrice = item.SalesPrice ?? 0,
                UnitSalesPrice = item.UnitSalesPrice ?? 0,
                FullCost = item.FullCost ?? 0,
                UnitFullCost = item.UnitFullCost ?? 0,
                Consumption = item.Consumption ?? 0,
                TimeConsumption = item.TimeConsumptionGross ?? 0,
                UnitTimeConsumption = item.UnitTimeConsumptionGross ?? 0,
                Factor = item.Factor,
                TariffData = item.TariffData
            };

            return edge;
        }

        /// <summary>
        /// Uses the given record's source id and name. With a null record the root gets a fresh id
        /// and the name Root, and its unit is always RS.
        /// </summary>
        private Root CreateRoot(EdgesAndItem edge, Ca_Calculation calc, CalculationSettings settings)
        {
            var root = new Root()
            {
                CalculationId = calc.ID,
                ID = edge?.SourceID ?? System.Guid.NewGuid(),
                Name = edge?.SourceName ?? "Root",
                Unit = "RS",
                CalculationSettings = settings
            };

            return root;
        }


        /// <summary>
        /// Reuses the item already stored in allItems under the target id, so a resource shared by
        /// many edges is one object. The as cast yields null when that id was first stored as
        /// another kind.
        /// </summary>
        private Resource CreateResource(EdgesAndItem edge, IDictionary<Guid, Item> allItems, IDictionary<Guid, List<Document>> docs, IDictionary<Guid, List<DocumentLink>> links, IDictionary<Guid, List<NobbLink>> nobbLinks, IEnumerable<TagAndObjectId> tags, CalculationSettings settings)
        {
            Resource result = null;
            var key = edge.TargetID;
            if (allItems.ContainsKey(key)) result = allItems[key] as Qualeria.Calculation.Common.Dtos.Resource;
            else
            {
                {
                    result = new Qualeria.Calculation.Common.Dtos.Resource() { CalculationSettings = settings };
                    SetBasicProperties(result, edge, CreateMode.Target);
                    SetResourceProperties(result, edge, CreateMode.Target);
                    // Stored in allItems before documents and tags are attached, so later edges
                    // find this same instance.
                    allItems.Add(key, result);

                    // Documents, document links, tags and NobbLink entries are attached only when
                    // the resource is first created, keyed by the resource id that
                    // SetBasicProperties has just set to the target id. Duplicate tag records are
                    // removed with Distinct, using the equality of TagAndObjectId.
                    if (docs.ContainsKey(result.ID)) result.AddRange(result.Documents, docs[result.ID]);
                    if (links.ContainsKey(result.ID)) result.AddRange(result.DocumentLinks, links[result.ID]);
                    if (tags.Any(i => i.ObjectId == result.ID)) result.AddRange(result.SelectedTags, tags.Where(i => i.ObjectId == result.ID).Distinct().Select(i => LoadHelper.GetSelectedTag(null, i)));
                    if (nobbLinks.ContainsKey(result.ID))
                        result.AddNobbLinks(nobbLinks[result.ID]);
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the fields shared by all item kinds from the target columns of the record,
        /// whatever the mode. OriginID falls back to the item's own id when no origin is stored.
        /// </summary>
        private void SetBasicProperties(Item item, EdgesAndItem edge, CreateMode mode)
        {
            item.ID = edge.TargetID;
            item.CalculationId = edge.CalculationID;
            item.Name = edge.TargetName;
            item.Unit = edge.TargetUnit;
            item.Description = edge.TargetDescription;
            item.Dimension = edge.TargetDimension;
            item.Rate = edge.TargetRate;
            item.OverrideAdvancedProfitRate = edge.TargetOverrideAdvancedProfitRate ?? false;
            item.Optional = edge.TargetOptional;
            item.IsTemplate = edge.TargetIsTemplate;
            item.Profit = edge.TargetProfit;            
            item.OriginID = edge.TargetOriginID ?? edge.TargetID;
            item.OriginIDIsPriceBank = edge.TargetOriginIsPriceBank;
            item.CustomIdentifier = edge.TargetCustomIdentifier;


            // Items that do not implement IHaveIfcConnection become null here and are skipped by
            // SetIfcProperties.
            SetIfcProperties(item as IHaveIfcConnection, edge, mode);
        }

        private void SetIfcProperties(IHaveIfcConnection item, EdgesAndItem edge, CreateMode mode)
        {
            if (item == null) return;
            item.IfcDrawingID = edge.TargetIfcDrawingID;
            item.IfcDrawingType = edge.TargetIfcDrawingType;
            item.IfcReference = edge.TargetIfcReference;

        }

        private void SetResourceProperties(Resource item, EdgesAndItem edge, CreateMode mode)
        {
            item.ArticleNumber = edge.TargetArticleNumber;
            // TargetKind.Value throws InvalidOperationException when the record has no kind, so
            // resource records must carry one.
            item.Kind = (ResourceKind)edge.TargetKind.Value;
            item.IsPrecut = edge.TargetIsPrecut;
            item.PrecutPercent = edge.TargetPrecutPercent;
            item.PrecutLength = edge.TargetPrecutLength;
            item.SupplierID = edge.TargetSupplierID;
            item.SupplierName = edge.TargetSupplierName;
            item.ArticleID = edge.TargetArticleID;
            item.VATExemption = edge.TargetVATExemption;
        }

        /// <summary>
        /// Builds fresh settings with every optional section enabled: menu, tariff, price index and
        /// markup.
        /// </summary>
        private static CalculationSettings GetCalculationSettingsFromCalculation(Ca_Calculation calculation)
        {
            var result = new CalculationSettings();

            TransferCalculationSettings(calculation, result, true, true, true, true);

            return result;
        }

        /// <summary>
        /// Copies calculation columns into the settings. The four flags choose which sections are
        /// refreshed, while sort mode, freight, number formats, type flags and lock status are
        /// always copied. BuildingPartMenu is parsed only when updateMenu is set, but NumberFormat
        /// is always parsed, so both XML columns must hold valid XML when they are read.
        /// </summary>
        private static void TransferCalculationSettings(Ca_Calculation source, CalculationSettings target, bool updateMenu, bool updateTariff, bool updateIndex, bool updateMarkup)
        {
            // A null sort mode falls back to SPEKNUM.
            target.SortMode = (SortMode)(source.SortMode ?? (int)SortMode.SPEKNUM);
            if (updateMenu)
            {
                target.MenuRoot = XmlUtils.DeSerializeXml<MenuRoot>(XElement.Parse(source.BuildingPartMenu));
                // The filter is rebuilt whenever the menu is replaced, so it is built from the
                // same menu.
                target.Filter = new CalculationItemFilter(target.MenuRoot);
            }


            // A null index column leaves the target's existing PriceIndex unchanged, even when
            // updateIndex is set.
            if (updateIndex && source.PriceIndexData != null)
            {
                target.PriceIndex = PriceIndex.Load(XElement.Parse(source.PriceIndexData));
            }

            target.FreightClassAPercentage = source.FreightClassAPercentage;
            target.FreightClassBPercentage = source.FreightClassBPercentage;
            target.FreightClassCPercentage = source.FreightClassCPercentage;
            target.FreightClassDPercentage = source.FreightClassDPercentage;
            target.NumberFormat = XmlUtils.DeSerializeXml<NumberFormat>(XElement.Parse(source.NumberFormat));
            // The element number format is optional; when the column is empty the target keeps its
            // previous value.
            if (!string.IsNullOrEmpty(source.NumberFormatElements))
                target.NumberFormatElements = XmlUtils.DeSerializeXml<NumberFormat>(XElement.Parse(source.NumberFormatElements));


            if (updateMarkup)
            {
                target.ProfitMachine = source.ProfitMachine;
                target.ProfitMaterial = source.ProfitMaterial;
                target.ProfitMiscellaneous = source.ProfitMiscellaneous;
                target.ProfitsAdvancedModeBuildingPart = source.ProfitsAdvancedModeBuildingPart;
                target.ProfitsAdvancedModeData = source.ProfitsAdvancedModeData;
                target.ProfitsAdvancedModeIsEnabled = source.ProfitsAdvancedModeIsEnabled;
                target.ProfitSalary = source.ProfitSalary;
                target.ProfitSupportingMaterial = source.ProfitSupportingMaterial;
                target.ProfitFastener = source.ProfitFastener;
            }

            if (updateTariff)
            {
                target.VAT = source.VAT;
                target.Salary = source.Salary;
            }


            // Type 0 sets the element calculation flag and type 1 the post calculation flag.
            // SubType 4 sets the NS3459 quotation flag, and both the Process and NS3459 code types
            // count as process based.
            target.IsElementCalculation = source.Type == 0;
            target.IsNS3459Quotation = source.SubType == 4;
            target.IsPostCalculation = source.Type == 1;
            target.IsProcessBased = source.StandardCodeType == (int)CodeType.Process || source.StandardCodeType == (int)CodeType.NS3459;
            target.IsTemplate = source.IsTemplate ?? false;
            target.StandardCodeType = (CodeType)source.StandardCodeType;
            target.SubType = (CalculationSubType)source.SubType;
            target.Type = (CalculationType)source.Type;
            target.NS3459Version = source.NS3459Version;
            // A null lock status is read as Open.
            target.LockStatus = (LockStatus)(source.LockStatus ?? (int)LockStatus.Open);
        }

        #endregion Significant members

        /// <summary>
        /// The finalizer passes false and Dispose(false) returns at once, so only an explicit
        /// Dispose frees the context.
        /// </summary>
        ~Repository()
        {
            Dispose(false);
        }


        /// <summary>
        /// Runs once: it drops both helpers, disposes the context and then marks the instance
        /// disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_isDisposed || !disposing) return;
            LoginHelper = null;
            LoadHelper = null;
            Context?.Dispose();
            Context = null;
            _isDisposed = true;

        }

        /// <summary>
        /// Suppressing finalization after cleanup skips the finalizer, which would release nothing
        /// anyway.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Throws unless the user is authenticated for SmartKalk. Otherwise it returns the lookup
        /// values whose owner id, as text, equals the chapter lookup id, in their stored order.
        /// </summary>
        public IEnumerable<CodeNameItem> GetChapters()
        {
            if (!LoginHelper.IsAuthenticated(LoginHelper.SmartKalkId)) throw new NotAuthenticationExeption("Logged in user is not authenticated to use SmartKalk");

            // Ordering by FXLv_Order happens in the query, before the codes are turned into text.
            var items = (from i in Context.FXLv_LookupValue
                         where i.FXLv_Owner_ID.ToString() == BuildingPartUtil.ChapterLookupId
                         orderby i.FXLv_Order
                         select i)
                .Select(cni => new CodeNameItem { Code = cni.FXLv_Code.ToString(), Text = cni.FXLv_Name })
                .ToList();
            return items;
        }

        /// <summary>
        /// Static and independent of login; the list comes from embedded XML rather than the
        /// database.
        /// </summary>
        public static Dictionary<string, CodeNameItem> GetBuildingParts(bool addAllBuildingPartItem = false, bool returnExtendedList = true)
        {
            return BuildingPartUtil.GetBuildingPartsFromEmbeddedXml(addAllBuildingPartItem, returnExtendedList);
        }

        /// <summary>
        /// Returns the id of the first production row for the calculation, or Guid.Empty when there
        /// is none.
        /// </summary>
        public Guid GetProductionGuid(Guid calculationId)
        {
            var production = (from p in Context.Pr_Production
                              where p.CalculationID == calculationId
                              select p)
                            .FirstOrDefault()?.ID ?? Guid.Empty;

            return production;
        }

        /// <summary>
        /// Builds the production DTO graph for a calculation, or returns null when the calculation
        /// has no production. Each table is read into a list once. Periods are built first because
        /// they fill the progress dictionary that items need, and invoices are loaded before
        /// subcontractors, whose invoice lists are taken from production.Invoices.
        /// </summary>
        public Production.Common.Dtos.Production GetProduction(Guid calculationId)
        {
            // With no production the id is Guid.Empty, which matches no row, so the next query
            // yields null.
            var productionId = GetProductionGuid(calculationId);

            var productionDb = (from p in Context.Pr_Production
                                where p.ID == productionId
                                select p)
                              .FirstOrDefault();

            if (productionDb == null) return null;

            // A missing contract type and missing holdback percentages default to 0.
            var productionDto = new Production.Common.Dtos.Production
            {
                Id = productionDb.ID,
                Name = productionDb.Ca_Calculation.Name,
                CalculationId = productionDb.CalculationID,
                ContractType = (ContractTypes)(productionDb.ContractType ?? 0),
                PeriodHoldbackPercent = productionDb.HoldbackPeriodPercent ?? 0d,
                TotalHoldbackPercent = productionDb.HoldbackTotalPercent ?? 0d
            };

            var periodItems = Context.Pr_Period.Where(i => i.ProductionID == productionId).ToList(); ;

            var changeItems = (from i in Context.Pr_ChangeItem
                               where i.ProductionID == productionId
                               select i).ToList();

            // Joins the items of the production's calculation with their production items. An item
            // with several production rows appears once per row, and the Items check below keeps
            // only the first one.
            var productionItems = (from c in Context.Ca_CalculationItem
                                   where c.CalculationID == productionDb.CalculationID
                                   from pi in Context.Pr_ProductionItem.Where(i => i.ItemID == c.ID)
                                   select new ItemWrapper
                                   {
                                       CalcItem = c,
                                       ProdItem = pi
                                   }).ToList();

            var periodProgressItems = (from p in Context.Pr_Period
                                       where p.ProductionID == productionId
                                       from ip in Context.Pr_ItemProgress.Where(i => i.PeriodID == p.ID)
                                       select ip).ToList();

            var invoices = (from x in Context.Pr_Invoice
                            where x.ProductionID == productionId
                            select x).ToList();

            var invoiceLines = (from i in Context.Pr_Invoice
                                where i.ProductionID == productionId
                                from il in Context.Pr_InvoiceLine
                                .Where(x => x.InvoiceID == i.ID)
                                select il).ToList();

            var hourRegistrations = (from i in Context.Pr_HourRegistration
                                     where i.ProductionID == productionId
                                     orderby i.Date
                                     select i).ToList();

            var subcontractors = (from i in Context.Pr_Subcontractor
                                  where i.ProductionID == productionId
                                  select i).ToList();

            var ganttProjects = (from i in Context.Pr_GanttProject
                                 where i.ProductionID == productionId
                                 select i).ToList();

            var ganttGroups = (from i in Context.Pr_GanttGroup
                               where i.ProductionID == productionId
                               select i).ToList();

            var ganttReferences = (from i in Context.Pr_GanttReference
                                   where i.ProductionID == productionId
                                   select i).ToList();

            // Maps a calculation item id to its progress rows across all periods. InitializePeriod
            // fills it, so the periods must be built before the item loop.
            var progressItems = new Dictionary<Guid, List<ProgressItem>>();

            // Periods keep database order, and each one also adds its progress rows, reached
            // through its navigation property, to progressItems.
            productionDto.Periods.AddRange(periodItems.Select(i => InitializePeriod(productionDto, i, i.Pr_ItemProgress, progressItems)));

            foreach (var item in productionItems)
            {
                var production = productionDto;
                var columnItem = item;

                // Items with no recorded progress get an empty sequence instead of a missing key.
                var items2 = progressItems.ContainsKey(item.CalcItem.ID) ? progressItems[item.CalcItem.ID] : Enumerable.Empty<ProgressItem>();

                var result = LoadItem(production, columnItem, items2);
                // The first production item for each calculation item wins; later duplicates are
                // built but discarded.
                if (!productionDto.Items.ContainsKey(item.CalcItem.ID)) productionDto.Items.Add(item.CalcItem.ID, result);
            }

            // Invoices must be added before subcontractors, since LoadSubcontractor filters
            // production.Invoices by subcontractor id.
            productionDto.Invoices.AddRange(invoices.Select(i => LoadInvoice(productionDto, i)));
            productionDto.Changes.AddRange(changeItems.Select(i => LoadChangeItem(productionDto, i)));
            productionDto.HourRegistrations.AddRange(hourRegistrations.Select(i => LoadHourRegistration(productionDto, i)));
            productionDto.Subcontractors.AddRange(subcontractors.Select(i => LoadSubcontractor(productionDto, i)));
            // Groups and gantt items are flattened from the projects after those are built, so the
            // production-level lists hold the same objects as the nested ones.
            productionDto.GanttProjects.AddRange(ganttProjects.Select(i => LoadGanttProject(productionDto, i, ganttReferences)));
            productionDto.GanttGroups.AddRange(productionDto.GanttProjects.SelectMany(p => p.Groups));
            productionDto.GanttItems.AddRange(productionDto.GanttGroups.SelectMany(g => g.Items));

            return productionDto;
        }

        /// <summary>
        /// Quantity and unit prices come from the item's first edge in Ca_CalculationDirectEdge1,
        /// and First throws when the item has none. P items and R items with Kind -1 count as
        /// leaves, and OriginItemType is the first letter of ItemType.
        /// </summary>
        private ProductionItem LoadItem(Production.Common.Dtos.Production production, ItemWrapper i, IEnumerable<ProgressItem> progressItems)
        {
            var edge = i.CalcItem.Ca_CalculationDirectEdge1.First();
            var quantity = GetQuantity(edge);

            var item = new ProductionItem
            {
                Id = i.ProdItem.ID,
                ItemId = i.CalcItem.ID,
                Name = i.CalcItem.Name,
                Number = i.CalcItem.Number,
                Unit = i.CalcItem.Unit,
                Comment = i.ProdItem.Comment,
                Quantity = quantity,
                OriginalQuantity = i.ProdItem.OriginalQuantity,
                IsLeaf = (i.CalcItem.ItemType == "P" || (i.CalcItem.ItemType == "R" && i.CalcItem.Kind == -1)),
                UnitFullCost = GetUnitFullCost(edge, quantity),
                UnitSalesPrice = GetUnitSalesPrice(edge, quantity),
                OriginalUnitFullCost = i.ProdItem.OriginalUnitFullCost,
                OriginalUnitSalesPrice = i.ProdItem.OriginalUnitSalesPrice,
                OriginItemType = i.CalcItem.ItemType[0],
                ProgressInPeriod = i.ProdItem.ProgressInPeriod,
                ProgressItems = progressItems.ToList()
            };
            return item;
        }

        /// <summary>
        /// For a P item whose other edge end exists and is not C, the edge quantity is multiplied
        /// by that parent's own first-edge quantity. For example, edge quantity 3 under a parent
        /// with quantity 4 gives 12. Only one level is multiplied, and every other edge returns its
        /// own quantity.
        /// </summary>
        public static double GetQuantity(Ca_CalculationDirectEdge edge)
        {
            if (edge.Ca_CalculationItem1.ItemType == "P" && edge.Ca_CalculationItem != null && edge.Ca_CalculationItem.ItemType != "C")
            {
                return edge.Ca_CalculationItem.Ca_CalculationDirectEdge1.First().Quantity * edge.Quantity;
            }

            return edge.Quantity;
        }

        /// <summary>
        /// Divides the stored total by the quantity and rounds to six decimals, dividing by 1 when
        /// the quantity is zero. For example, full cost 150 gives 150 at quantity 0 and 37.5 at
        /// quantity 4. A missing total gives 0.
        /// </summary>
        public static decimal GetUnitFullCost(Ca_CalculationDirectEdge edge, double quantity)
        {
            if (!edge.FullCost.HasValue)
                return decimal.Zero;
            return (decimal)System.Math.Round((edge.FullCost.Value / (quantity.Equals(0d) ? 1d : quantity)), 6);
        }

        /// <summary>
        /// Same rule as GetUnitFullCost, applied to the sales price: 100 over quantity 3 gives
        /// 33.333333.
        /// </summary>
        public static decimal GetUnitSalesPrice(Ca_CalculationDirectEdge edge, double quantity)
        {
            if (!edge.SalesPrice.HasValue)
                return decimal.Zero;
            return (decimal)System.Math.Round((edge.SalesPrice.Value / (quantity.Equals(0d) ? 1d : quantity)), 6);
        }

        /// <summary>
        /// Builds a period DTO with missing totals set to zero. Each progress row gets a back
        /// reference to the period and is also filed under its item id in the shared progressItems
        /// dictionary, whose list is created the first time an item id appears.
        /// </summary>
        private static Period InitializePeriod(Production.Common.Dtos.Production production, Pr_Period p, IEnumerable<Pr_ItemProgress> periodItems, Dictionary<Guid, List<ProgressItem>> progressItems)
        {
            var period = new Period()
            {
                Id = p.ID,
                StartDate = p.StartDate,
                EndDate = p.EndDate,
                Number = p.Number,
                TotalHoldbackAmount = p.TotalHoldbackAmount ?? decimal.Zero,
                TotalInvoicableAmount = p.TotalInvoicableAmount ?? decimal.Zero,
                Production = production
            };

            period.ProgressItems = new List<ProgressItem>();

            foreach (var pi in periodItems.Select(x => new ProgressItem
            {
                Id = x.ID,
                ItemId = x.ItemID,
                Progress = x.Progress,
                FullCost = x.FullCost,
                SalesPrice = x.SalesPrice,
                TotalQuantity = x.TotalQuantity,
                HoldbackAmount = x.HoldbackAmount,
                Period = period
            }))
            {
                period.ProgressItems.Add(pi);
                if (!progressItems.ContainsKey(pi.ItemId)) progressItems.Add(pi.ItemId, new List<ProgressItem>());
                progressItems[pi.ItemId].Add(pi);
            }

            return period;
        }

        /// <summary>
        /// Copies the invoice columns, with a missing status or source cast from 0, and builds the
        /// lines from the invoice's own line collection with a back reference; a null line amount
        /// becomes 0.
        /// </summary>
        private Qualeria.Production.Common.Dtos.Invoice LoadInvoice(Qualeria.Production.Common.Dtos.Production production, Pr_Invoice i)
        {
            var invoice = new Qualeria.Production.Common.Dtos.Invoice
            {
                Description = i.Description,
                Heading = i.Heading,
                Id = i.ID,
                ProductionId = i.ProductionID,
                ContactId = i.ContactID,
                SubcontractorId = i.SubcontractorID,
                InvoiceStatus = (InvoiceStatus)(i.InvoiceStatus ?? 0),
                Number = i.Number,
                RefNumber = i.RefNumber,
                DueDate = i.DueDate,
                IssuedDate = i.IssuedDate,
                IsTemporary = i.IsTemporary,
                InvoiceType = (InvoiceTypes)i.InvoiceType,
                OwnerId = i.OwnerId,
                Source = (InvoiceSource)(i.Source ?? 0)
            };

            invoice.Lines = new List<InvoiceLine>(i.Pr_InvoiceLine.Select(x => new InvoiceLine()
            {
                Amount = x.Amount ?? decimal.Zero,
                Id = x.ID,
                Invoice = invoice,
                ItemId = x.ItemID,
                Level1Number = x.Level1Number,
                Level2Number = x.Level2Number,
                Level3Number = x.Level3Number,
                Text = x.Text,
            }));
            return invoice;
        }

        /// <summary>
        /// Name and description come from the linked calculation item, ProductionId comes from the
        /// DTO rather than the row, and Details is deserialized from the JSON in ChangeData;
        /// DeserializeObject throws when ChangeData is null.
        /// </summary>
        private ChangeItem LoadChangeItem(Qualeria.Production.Common.Dtos.Production production, Pr_ChangeItem i)
        {
            var ci = new ChangeItem
            {
                Id = i.ID,
                ItemId = i.ItemID,
                CreatedDate = i.CreatedDate,
                Description = i.Ca_CalculationItem.UserDescription,
                Name = i.Ca_CalculationItem.Name,
                NotificationSentDate = i.NotificationSentDate,
                Number = i.Number,
                ProductionId = production.Id,
                ReplyDueDate = i.ReplyDueDate,
                SentDate = i.SentDate,
                Status = (ChangeStatus)i.Status,
                ContactId = i.ContactID,
                Details = JsonConvert.DeserializeObject<ChangeDetails>(i.ChangeData)
            };
            return ci;
        }

        /// <summary>
        /// Copies the hour registration field by field; the caller passes the rows already ordered
        /// by date.
        /// </summary>
        private Qualeria.Production.Common.Dtos.HourRegistration LoadHourRegistration(Qualeria.Production.Common.Dtos.Production production, Pr_HourRegistration i)
        {
            var hr = new Production.Common.Dtos.HourRegistration
            {
                Id = i.ID,
                ProductionId = i.ProductionID,
                ItemId = i.ItemID,
                Level1Name = i.Level1Name,
                Level1Number = i.Level1Number,
                Level2Name = i.Level2Name,
                Level2Number = i.Level2Number,
                Level3Name = i.Level3Name,
                Level3Number = i.Level3Number,
                SyncDate = i.SyncDate,
                ExternalId = i.ExternalID,
                Date = i.Date,
                Hours = i.Hours,
                Comment = i.Comment,
                ChapterName = i.ChapterName,
                ChapterNumber = i.ChapterNumber,
                MilestoneName = i.MilestoneName,
                MilestoneNumber = i.MilestoneNumber,
                PostTagName = i.PostTagName,
                PostTagNumber = i.PostTagNumber,
                UserId = i.UserID,
                UserName = i.UserName,
                Multiplier = i.Multiplier
            };
            return hr;
        }

        /// <summary>
        /// Depends on production.Invoices being filled first; the subcontractor gets the invoices
        /// whose SubcontractorId equals its id.
        /// </summary>
        private Subcontractor LoadSubcontractor(Production.Common.Dtos.Production production, Pr_Subcontractor i)
        {
            return new Subcontractor
            {
                ContactId = i.ContactID,
                Id = i.ID,
                Name = i.Name,
                Notes = i.Notes,
                ContractType = (ContractTypes)(int)i.ContractType,
                Invoices = production.Invoices.Where(x => x.SubcontractorId == i.ID).ToList()
            };
        }

        /// <summary>
        /// Builds a gantt project with its groups, then adds each group's items, then links the
        /// groups in both directions from the reference rows. Missing hours per day and workers per
        /// group default to 7.5 and 1. Missing group dates become default(DateTime), missing fixed
        /// flags become false and a missing days required becomes 1.
        /// </summary>
        private GanttProject LoadGanttProject(Production.Common.Dtos.Production production, Pr_GanttProject i, List<Pr_GanttReference> ganttReferences)
        {
            var result = new GanttProject
            {
                Id = i.ID,
                Groups = new List<GanttGroup>(),
                HoursPerDay = i.HoursPerDay ?? 7.5d,
                Name = i.Name,
                WorkersPerGroup = i.WorkersPerGroup ?? 1,
                Type = (GanttProjectType)i.Type,
                ProductionId = i.ProductionID
            };
            result.Groups.AddRange(i.Pr_GanttGroup.Select(x => new GanttGroup
            {
                Id = x.ID,
                Name = x.Name,
                StartDate = x.StartDate ?? default(DateTime),
                EndDate = x.EndDate ?? default(DateTime),
                HoursPerDay = (float)x.HoursPerDay,
                IsEndDateFixed = x.IsEndDateFixed ?? false,
                IsStartDateFixed = x.IsStartDateFixed ?? false,
                Workers = (float)x.Workers,
                Order = x.Order,
                GanttProject = result,
                Type = (GanttProjectType)x.Type,
                TimeConsumption = x.TimeConsuption,
                DaysRequired = x.DaysRequired ?? 1
            }));

            // The groups were built from this same collection just above, so the lookup by id
            // finds each one.
            foreach (var dbGroup in i.Pr_GanttGroup)
            {
                var result2 = result.Groups.FirstOrDefault(g => g.Id == dbGroup.ID);
                if (result2 != null)
                {
                    foreach (var gItem in dbGroup.Pr_GanttItem)
                    {
                        result2.Items.Add(new GanttItem
                        {
                            Id = gItem.ID,
                            Group = result2,
                            ItemId = gItem.ItemID,
                            StartTime = gItem.StartTime
                        });
                    }
                }
            }

            // Each reference row links its OutGroup to its InGroup: the InGroup lists the OutGroup
            // in InGroups, and the OutGroup lists the InGroup in OutGroups. References cover the
            // whole production, so a referenced group that belongs to another project resolves to
            // null, and that null is added to the list.
            foreach (var group in result.Groups)
            {
                foreach (var ganttRef in ganttReferences)
                {
                    if (group.Id == ganttRef.InGroup)
                    {
                        group.InGroups.Add(result.Groups.FirstOrDefault(g => g.Id == ganttRef.OutGroup));
                    }
                    if (group.Id == ganttRef.OutGroup)
                    {
                        group.OutGroups.Add(result.Groups.FirstOrDefault(g => g.Id == ganttRef.InGroup));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Passed through item creation to state which side of the record an item is built for;
        /// SetBasicProperties and SetIfcProperties read the target columns in either mode.
        /// </summary>
        private enum CreateMode
        {
            Source,
            Target
        }
    }
}
