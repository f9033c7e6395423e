/*
 * Builds an in-memory FastCalculation tree from the calculation engine's flat edge rows, and saves
 * or reloads such a tree as gzip-compressed JSON. The engine load first fetches documents,
 * document links, tags and Nobb links, each keyed by owner ID. It then walks the edge rows
 * depth-first from the root, creates each item once in a shared dictionary, and wires every edge
 * into its source's out-edges and its target's in-edges. The filled dictionaries go to the
 * resulting calculation, which then gets template flags and compatibility repairs. The file load
 * restores the graph with Json.NET and rebuilds the in-edges, item, edge, tag and reference-key
 * state by walking out-edges from the root.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Fast;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Tags;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Calculation.Common.Wrappers;
using Qualeria.Utilities;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// Turns engine data into a FastCalculation and back to and from compressed files; every engine
    /// read goes through CalcEngine, which is set in the constructor.
    /// </summary>
    public class CalculationRepository : IDisposable
    {
        /// <summary>
        /// Picks which ID of an edge row, source or target, keys an item in the allItems dictionary
        /// when it is looked up or created.
        /// </summary>
        protected enum CreateMode { Source, Target };

        protected static FastCalculation _myPriceBank;
        protected static FastCalculation _mySharedPriceBank;

        protected bool _isDisposed;

        public ICalculationEngine CalcEngine { get; protected set; }

        public CalculationRepository(ICalculationEngine engine)
        {
            CalcEngine = engine;
        }

        /// <summary>
        /// Each load flag turns off one attachment query; when a flag is false, its dictionary or
        /// tag sequence stays empty, so items are still built but get no documents, links, tags or
        /// Nobb links. itemType is passed through to the engine's edge query.
        /// </summary>
        public FastCalculation Load(Guid calculationId
            , bool loadDocuments = true
            , bool loadLinks = true
            , bool loadTags = true
            , bool loadNobbLinks = true
            , char? itemType = null)
        {
            ICalculation calc = CalcEngine.GetCalculation(calculationId);
            calc.AutoCalculate = false; // will be enabled later on.
            calc.DoRateChangeEvent = false; // will be enabled later on.

            // Flat rows, each describing one edge together with the data of its source and target
            // items; the tree is rebuilt from these by matching SourceID to a parent's ID.
            IEnumerable<IEdgesAndItem> edges = CalcEngine.GetEdgesAndItems(calculationId, itemType);
            IDictionary<Guid, List<FastDocument>> allDocuments = new Dictionary<Guid, List<FastDocument>>();
            IDictionary<Guid, List<FastDocumentLink>> allDocumentLinks = new Dictionary<Guid, List<FastDocumentLink>>();
            IEnumerable<TagAndObjectId> allTags = Enumerable.Empty<TagAndObjectId>();
            IDictionary<Guid, List<FastNobbLink>> allNobbLinks = new Dictionary<Guid, List<FastNobbLink>>();
            IDictionary<string, List<Guid>> allReferencesToQuantities = new Dictionary<string, List<Guid>>();
            IDictionary<string, List<Guid>> allReferencesToPrices = new Dictionary<string, List<Guid>>();

            var calcSettings = GetFastCalculationSettingsFromCalculation(calc);

            // Short-lived calculation that only carries the ID and settings into the attachment
            // helpers below; the calculation returned at the end is a separate object built at the
            // end of this method.
            var fastDocument = new FastCalculation
            {
                Id = calc.ID,
                CalculationSettings = calcSettings
            };

            if (loadDocuments)
            {
                allDocuments = GetDocuments(fastDocument);
            }

            if (loadLinks)
            {
                allDocumentLinks = GetDocumentLinks(fastDocument);
            }

            if (loadTags)
            {
                allTags = GetTags(calculationId);
            }

            if (loadNobbLinks)
            {
                allNobbLinks = GetNobbLinks(fastDocument);
            }

            IEdgesAndItem rootEdge = null;
            // Prefers a stored row whose source type is 'C', the type CreateSourceItem maps to the
            // root; if no such row exists, or there are no rows at all, a root row is created from
            // the engine's calc.Root.
            if (edges.Any())
            {
                rootEdge = edges.FirstOrDefault(i => i.SourceItemType == 'C') ?? CalcEngine.CreateEdgesAndItem(calc.Root.ID, calc.Root.Name);
            }
            else
            {
                // No root found
                rootEdge = CalcEngine.CreateEdgesAndItem(calc.Root.ID, calc.Root.Name);
            }

            // Groups rows by parent ID so CreateEdges can fetch a node's children directly; a key
            // with no rows yields an empty sequence, which ends recursion at leaves.
            var edgeLookup = edges.ToLookup(i => i.SourceID);

            // Shared across the whole walk so an item reached by several edges is created once and
            // reused; the root is never added to it.
            var allItems = new Dictionary<Guid, FastItem>();

            var root = CreateRoot(rootEdge, calc, calcSettings);

            // Fills allItems and both reference-key dictionaries as a side effect and returns the
            // edges in depth-first order starting from the root's ID.
            var calcEdges = CreateEdges(root, root.ID, edgeLookup, allItems, allDocuments, allDocumentLinks, allNobbLinks, allReferencesToQuantities, allReferencesToPrices, allTags, calcSettings);


            var resultingCalculation = new FastCalculation
            {
                Name = calc.Name,
                TenderDate = calc.TenderDate,
                Number = calc.Number,
                Id = calc.ID,
                ProjectId = calc.Owner.ID,
                CalculationSettings = calcSettings,
                AllDocumentLinks = allDocumentLinks,
                AllDocuments = allDocuments,
                AllSelectedTags = allTags,
                AllNobbLinks = allNobbLinks,
                AllReferencesToQuantities = allReferencesToQuantities,
                AllReferencesToPrices = allReferencesToPrices,
                Root = (FastRoot)root
            };

            resultingCalculation.SetAllEdges(calcEdges);
            resultingCalculation.SetAllItems(allItems);

            // Only one of the two template flags can be set, and only when the calculation ID
            // equals the engine's personal or shared template calculation ID.
            if (resultingCalculation.Id == CalcEngine.MyCalculationTemplateID)
            {
                resultingCalculation.CalculationSettings.IsCalculationItemTemplates = true;
            }
            else if (resultingCalculation.Id == CalcEngine.SharedCalculationTemplateId)
            {
                resultingCalculation.CalculationSettings.IsSharedCalculationItemTemplates = true;
            }
            // Dirty state is reset after the tree and flags are in place; FixCompatibility runs
            // after this reset.
            resultingCalculation.ResetDirty();

            FixCompatibility(resultingCalculation);

            // enable AutoCalculate after FixCompatibility
            resultingCalculation.AutoCalculate = true;
            resultingCalculation.CalculationSettings.DoRateChangeEvent = true;

            return resultingCalculation;
        }

        /// <summary>
        /// Writes the whole calculation graph as JSON through a gzip stream, replacing any existing
        /// file. It returns true on completion and lets IO or serialization exceptions propagate.
        /// </summary>
        public bool Save(FastCalculation calculation, string fileName)
        {
            using (var file = new FileStream(fileName, FileMode.Create))
            {
                using (GZipStream zip = new GZipStream(file, CompressionMode.Compress))
                {
                    using (StreamWriter sw = new StreamWriter(zip))
                    {
                        using (JsonTextWriter jsonTW = new JsonTextWriter(sw))
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            // Reference preservation writes $id/$ref markers, so items shared by
                            // several edges and the back-pointers between items and edges survive
                            // without infinite recursion.
                            serializer.PreserveReferencesHandling = PreserveReferencesHandling.All;
                            // Auto writes $type only where the runtime type differs from the
                            // declared type, so derived item types such as groups, posts and
                            // resources can be read back.
                            serializer.TypeNameHandling = TypeNameHandling.Auto;
                            serializer.Serialize(jsonTW, calculation);
                            jsonTW.Flush();
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads a file written by Save using the same reference and type settings; FileMode.Open
        /// throws if the file does not exist. A file whose JSON yields null returns null.
        /// </summary>
        public FastCalculation Load(string fileName)
        {
            FastCalculation result = null;

            using (var file = new FileStream(fileName, FileMode.Open))
            {
                using (GZipStream zip = new GZipStream(file, CompressionMode.Decompress))
                {
                    using (StreamReader sr = new StreamReader(zip))
                    {
                        using (JsonTextReader jsonTR = new JsonTextReader(sr))
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            serializer.PreserveReferencesHandling = PreserveReferencesHandling.All;
                            serializer.TypeNameHandling = TypeNameHandling.Auto;
                            // The binder resolves type names stored in older files, and the extra
                            // converters are registered before deserializing so they apply to
                            // every nested value.
                            serializer.SerializationBinder = new LegacyJsonNamespaceBinder();

                            foreach (var converter in FastJsonConverters.GetAll())
                            {
                                serializer.Converters.Add(converter);
                            }
                            result = serializer.Deserialize<FastCalculation>(jsonTR);
                        }
                    }
                }
            }

            // Only the root and its out-edges are relied on after deserializing; the lookup
            // collections are rebuilt from them, and without a root there is nothing to walk.
            if (result?.Root != null)
            {
                ConnectLoadedItems(result);
            }
            return result;
        }

        /// <summary>
        /// The file holds the tree as out-edges from the root. Gives each edge to its target's
        /// in-edges and the items, edges, selected tags and formula reference keys to the
        /// calculation, as a load from the storage does.
        /// </summary>
        private static void ConnectLoadedItems(FastCalculation calculation)
        {
            // Iterative depth-first walk with an explicit stack, so deep trees do not grow the
            // call stack. Each item is pushed at most once because TryAdd fails for an ID already
            // seen.
            var items = new Dictionary<Guid, FastItem>();
            var edges = new List<FastEdge>();
            var toVisit = new Stack<FastItem>();
            toVisit.Push(calculation.Root);
            // Items or edges with no settings after deserializing take the calculation's settings;
            // ones that already have settings keep them.
            calculation.Root.CalculationSettings ??= calculation.CalculationSettings;

            while (toVisit.Count > 0)
            {
                foreach (FastEdge edge in toVisit.Pop().OutEdges)
                {
                    var target = (FastItem)edge.Target;
                    edge.CalculationSettings ??= calculation.CalculationSettings;
                    target.CalculationSettings ??= calculation.CalculationSettings;
                    // The Contains check avoids a duplicate when the deserialized target already
                    // lists the edge among its in-edges.
                    if (!target.InEdges.Contains(edge))
                    {
                        target.InEdges.Add(edge);
                    }
                    edges.Add(edge);
                    edge.SelectedTags.ForEach(calculation.AddSelectedTag);

                    // Tags of an item are collected and the item is pushed only on its first
                    // visit; an item reached by a second edge still receives that edge as an
                    // in-edge but is not walked again.
                    if (items.TryAdd(target.ID, target))
                    {
                        target.SelectedTags.ToList().ForEach(calculation.AddSelectedTag);
                        toVisit.Push(target);
                    }
                }
            }

            calculation.SetAllEdges(edges);
            calculation.SetAllItems(items);
            // Reference keys are gathered only after items and edges are registered on the
            // calculation.
            edges.ForEach(calculation.AddReferenceKeys);
        }

        /// <summary>
        /// Returns documents grouped by owner ID, so an item finds its documents with one
        /// dictionary lookup. Versions and tags for all documents are fetched in two calls and then
        /// filtered per document by ID.
        /// </summary>
        public IDictionary<Guid, List<FastDocument>> GetDocuments(FastCalculation calculation)
        {
            var docs = CalcEngine.GetDocuments(calculation.Id);
            var ids = docs.Select(i => i.ID).ToArray();

            var versions = CalcEngine.GetDocumentVersions(ids);

            var tags = CalcEngine.GetDocumentTags(ids);

            // Each document is paired with only its own versions and tags by a linear scan of the
            // fetched lists; e.g. 3 documents with 10 versions do 30 comparisons.
            var lookup = docs.Select(x => FastLoadHelper.GetFastDocument(calculation, x
                                    , versions.Where(i => i.Document.ID == x.ID)
                                    , tags.Where(i => i.Document.ID == x.ID))).ToLookup(d => d.OwnerID);
            var result = new Dictionary<Guid, List<FastDocument>>();
            foreach (var item in lookup)
            {
                result.Add(item.Key, item.ToList());
            }
            return result;
        }

        /// <summary>
        /// Like GetDocuments, but for link rows; the same document ID can appear once per link, and
        /// the result is grouped by each link's owner ID.
        /// </summary>
        public IDictionary<Guid, List<FastDocumentLink>> GetDocumentLinks(FastCalculation calculation)
        {
            List<FastDocumentLink> result = new List<FastDocumentLink>();

            var linkAndDocs = CalcEngine.GetDocumentsWithLinks(calculation.Id);

            var ids = linkAndDocs.Select(i => i.Document.ID).ToArray();

            var versions = new List<IDocumentVersion>();
            var tags = new List<IDocumentTag>();

            // Version and tag queries are sent in batches of at most 1000 document IDs; e.g. 2500
            // IDs make three calls of 1000, 1000 and 500 each. Null or empty batch results are
            // skipped.
            foreach (var batch in ids.Batch(1000))
            {
                var currentVersions = CalcEngine.GetDocumentVersions(batch.ToArray());
                if (currentVersions != null && currentVersions.Any())
                {
                    versions.AddRange(currentVersions);
                }

                var currentTags = CalcEngine.GetDocumentTags(batch.ToArray());
                if (currentTags != null && currentTags.Any())
                {
                    tags.AddRange(currentTags);
                }
            }

            var links = linkAndDocs.Select(x => FastLoadHelper.GetFastDocumentLink(calculation
                                , x.DocumentLink
                                , x.Document
                                , versions.Where(i => i.Document.ID == x.Document.ID)
                                , tags.Where(i => i.Document.ID == x.Document.ID)));

            result.AddRange(links);

            var lookup = result.ToLookup(i => i.OwnerID);
            var returnValue = new Dictionary<Guid, List<FastDocumentLink>>();
            foreach (var item in lookup)
            {
                returnValue.Add(item.Key, item.ToList());
            }
            return returnValue;
        }

        /// <summary>
        /// Returns Nobb links grouped by owner ID; CreateResource attaches them to resources only,
        /// by matching the resource ID.
        /// </summary>
        private IDictionary<Guid, List<FastNobbLink>> GetNobbLinks(FastCalculation calculation)
        {
            var linkDocAndNobbDocs = CalcEngine.GetDocumentsWithNobbLinks(calculation.Id);
            var ids = linkDocAndNobbDocs.Select(i => i.Document.ID).ToArray();

            var versions = CalcEngine.GetDocumentVersions(ids);
            var tags = CalcEngine.GetDocumentTags(ids);

            var lookup = linkDocAndNobbDocs.Select(x => FastLoadHelper.GetFastNobbLink(calculation, x.NobbLink, x.NobbDoc, x.Document, versions.Where(i => i.Document.ID == x.Document.ID), tags.Where(i => i.Document.ID == x.Document.ID))).ToLookup(i => i.OwnerID);

            var result = new Dictionary<Guid, List<FastNobbLink>>();
            foreach (var item in lookup)
            {
                result.Add(item.Key, item.ToList());
            }
            return result;
        }

        /// <summary>
        /// Merges calculation, edge and target tags into one list keyed by object ID. Union already
        /// drops duplicates by the type's equality, and Distinct repeats that. ToList makes the
        /// many Any/Where scans during tree building read a list, not re-run the queries.
        /// </summary>
        public IEnumerable<TagAndObjectId> GetTags(Guid calculationId)
        {
            var objectTags = CalcEngine.GetCalculationTags(calculationId);

            var objectTagsEdgeTags =
                CalcEngine.GetEdgeTags(calculationId);
            var objectTagsEdgeTagsTargetTags =
                CalcEngine.GetTargetTags(calculationId);

            return objectTags.Union(objectTagsEdgeTags).Union(objectTagsEdgeTagsTargetTags).Distinct().ToList();
        }

        /// <summary>
        /// Creates the root item from given IEdgesAndItem
        /// </summary>
        /// <param name="edge"></param>
        /// <returns></returns>
        FastRoot CreateRoot(IEdgesAndItem edge, ICalculation calc, FastCalculationSettings settings)
        {
            // The root takes its ID and name from the row's source side, because child rows point
            // at it through SourceID.
            FastRoot root = new FastRoot();
            root.CalculationId = calc.ID;
            root.ID = edge.SourceID;
            root.Name = edge.SourceName;
            root.Unit = "RS";
            root.CalculationSettings = settings;
            // The engine item is installed on calc only when it is an IRoot; otherwise calc keeps
            // its current root.
            var calcRoot = CalcEngine.GetCalculationItem(edge.SourceID) as IRoot;
            if (calcRoot != null)
            {
                calc.SetRoot(calcRoot);
            }

            return root;
        }

        /// <summary>
        /// Recursive depth-first walk over the rows whose SourceID is sourceId. Each edge created
        /// is followed into its target before the next sibling is handled, so the list is in
        /// pre-order. Rows Create rejects are dropped, along with their subtree on that path.
        /// </summary>
        List<FastEdge> CreateEdges(FastRoot root, Guid sourceId, ILookup<Guid, IEdgesAndItem> lookup, IDictionary<Guid, FastItem> allItems, IDictionary<Guid, List<FastDocument>> docs, IDictionary<Guid, List<FastDocumentLink>> links, IDictionary<Guid, List<FastNobbLink>> nobbLinks, IDictionary<string, List<Guid>> allReferencesToQuantities, IDictionary<string, List<Guid>> allReferencesToPrices, IEnumerable<TagAndObjectId> tags, FastCalculationSettings settings)
        {
            var result = new List<FastEdge>();
            if (lookup.Contains(sourceId))
            {
                foreach (var calcItem in lookup[sourceId])
                {
                    if (calcItem.SourceItemType == 'R' || (calcItem.TargetItemType == 'E' && calcItem.SourceItemType == 'P')/*bad data, e.g. wrong import*/)
                    {
                        // opskrift på res. UnitRate subberegningen er fjernet, fordi hvis man slet current leddede i strukturen, når man var i en transient "avanceret mængde" tilstand, ville den garanteret løbe ind i en særdeles lang evt.rekursiv udregning, som desværre forpurrede sletningen.
                    }
                    else
                    {
                        var fastEdge = Create(root, calcItem, allItems, docs, links, nobbLinks, allReferencesToQuantities, allReferencesToPrices, tags, settings);
                        if (fastEdge != null)
                        {
                            // Duplicate edge IDs are filtered only among siblings of this call;
                            // repeats elsewhere are stopped by Create, which returns null when the
                            // source already has that out-edge.
                            if (!result.Any(e => e.ID == fastEdge.ID))
                            {
                                result.Add(fastEdge);
                                // Revisiting a shared target does not duplicate its subtree: its
                                // rows' edges are already on its out-edges, so Create returns null
                                // for each and recursion stops there. The same check ends any
                                // cycle in the data.
                                var innerResult = CreateEdges(root, fastEdge.TargetID, lookup, allItems, docs, links, nobbLinks, allReferencesToQuantities, allReferencesToPrices, tags, settings);
                                result.AddRange(innerResult);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null, and so no edge, when the source or target type is not supported or the
        /// edge already exists on the source. Otherwise it links both ends, adds edge tags and
        /// records formula reference keys.
        /// </summary>
        FastEdge Create(FastRoot root, IEdgesAndItem item, IDictionary<Guid, FastItem> allItems, IDictionary<Guid, List<FastDocument>> docs, IDictionary<Guid, List<FastDocumentLink>> links, IDictionary<Guid, List<FastNobbLink>> nobbLinks, IDictionary<string, List<Guid>> allReferencesToQuantities, IDictionary<string, List<Guid>> allReferencesToPrices, IEnumerable<TagAndObjectId> tags, FastCalculationSettings settings, bool triggerEdgeAddedEvent = false)
        {
            var source = CreateSourceItem(root, item, allItems, docs, links, tags, settings);

            if (source == null)
            {
                return null;
            }

            var target = CreateTargetItem(item, allItems, docs, links, nobbLinks, tags, settings);

            if (target == null)
            {
                return null;
            }

            // Checked before the edge object is built, so a repeated row changes nothing.
            if (source.OutEdges.Any(e => e.ID == item.ID))
            {
                //try to add an edge that already exist - might happen - do nothing, just return null
                return null;
            }

            var edge = CreateEdgeCore(item, settings);
            edge.Source = source;
            edge.Target = target;

            // The in-edge check by ID keeps an item that several rows reach from getting the same
            // edge twice; AddOutEdge is called with the event flag, which loads leave false.
            if (!edge.Target.InEdges.Any(i => i.ID == edge.ID))
            {
                ((FastItem)edge.Target).InEdges.Add(edge);
            }
            edge.Source.AddOutEdge(edge, triggerEdgeAddedEvent);

            if (tags.Any(i => i.ObjectId == edge.ID))
            {
                edge.SelectedTags.AddRange(tags.Where(i => i.ObjectId == edge.ID).Select(i => FastLoadHelper.GetFastTag(null, i.SelectedTag)));
            }

            // Reference keys are recorded per row against the shared dictionaries; they end up on
            // the returned calculation through Load.
            FastCalculation.AddReferenceKeys(item, allItems, allReferencesToQuantities, allReferencesToPrices);

            return edge;
        }

        /// <summary>
        /// 'C' maps to the already built root. 'G', 'E' and 'P' look up or create the source by
        /// SourceID. 'D', 'F' and any other type return null, so such rows produce no edge.
        /// </summary>
        FastItem CreateSourceItem(FastRoot root, IEdgesAndItem item, IDictionary<Guid, FastItem> allItems, IDictionary<Guid, List<FastDocument>> docs, IDictionary<Guid, List<FastDocumentLink>> links, IEnumerable<TagAndObjectId> tags, FastCalculationSettings settings)
        {
            FastItem source = null;
            switch (item.SourceItemType)
            {
                case 'C':
                    source = root;
                    break;
                case 'G':
                    source = CreateItemWithNumber<FastGroup>(item, CreateMode.Source, allItems, docs, links, tags, settings);
                    break;
                case 'E':
                    source = CreateItemWithNumber<FastElement>(item, CreateMode.Source, allItems, docs, links, tags, settings);
                    break;
                case 'P':
                    source = CreateItemWithNumber<FastPost>(item, CreateMode.Source, allItems, docs, links, tags, settings);
                    break;
                case 'D':
                    break;
                case 'F':
                    break;
                default:
                    break;
            }
            return source;
        }

        /// <summary>
        /// Descriptions ('D') can be targets but never sources. Resources ('R') go through
        /// CreateResource. 'F' and unknown types return null.
        /// </summary>
        FastItem CreateTargetItem(IEdgesAndItem item, IDictionary<Guid, FastItem> allItems, IDictionary<Guid, List<FastDocument>> docs, IDictionary<Guid, List<FastDocumentLink>> links, IDictionary<Guid, List<FastNobbLink>> nobbLinks, IEnumerable<TagAndObjectId> tags, FastCalculationSettings settings)
        {

            FastItem target = null;
            switch (item.TargetItemType)
            {
                case 'G':
                    target = CreateItemWithNumber<FastGroup>(item, CreateMode.Target, allItems, docs, links, tags, settings);
                    break;
                case 'E':
                    target = CreateItemWithNumber<FastElement>(item, CreateMode.Target, allItems, docs, links, tags, settings);
                    break;
                case 'P':
                    target = CreateItemWithNumber<FastPost>(item, CreateMode.Target, allItems, docs, links, tags, settings);
                    break;
                case 'R':
                    target = CreateResource(item, allItems, docs, links, nobbLinks, tags, settings);
                    break;
                case 'D':
                    target = CreateItemWithNumber<FastDescription>(item, CreateMode.Target, allItems, docs, links, tags, settings);
                    break;
                case 'F':
                    break;
                default:
                    break;
            }
            return target;
        }

        /// <summary>
        /// Returns the existing item for the chosen ID or creates, fills and registers a new T. If
        /// an existing item is of another type, the as-cast yields null and the caller drops the
        /// edge.
        /// </summary>
        FastItemWithNumber CreateItemWithNumber<T>(IEdgesAndItem edge, CreateMode mode, IDictionary<Guid, FastItem> allItems, IDictionary<Guid, List<FastDocument>> docs, IDictionary<Guid, List<FastDocumentLink>> links, IEnumerable<TagAndObjectId> tags, FastCalculationSettings settings) where T : FastItemWithNumber, new()
        {
            T item = null;
            Guid id = (mode == CreateMode.Source) ? edge.SourceID : edge.TargetID;
            if (allItems.ContainsKey(id))
            {
                item = allItems[id] as T;
            }
            else
            {
                item = new T();
                item.CalculationSettings = settings;
                SetBasicProperties(item, edge, mode);
                SetPostAndElementProperties(item, edge, mode);
                // Registered before attachments are added so later rows reaching the same ID get
                // this instance.
                allItems.Add(id, item);

                if (docs.ContainsKey(item.ID))
                {
                    item.AddRange(item.Documents, docs[item.ID]);
                }
                if (links.ContainsKey(item.ID))
                {
                    item.AddRange(item.DocumentLinks, links[item.ID]);
                }
                if (tags.Any(i => i.ObjectId == item.ID))
                {
                    // Item tags are found by a linear scan of all tags for this item's ID,
                    // de-duplicated, and converted one by one.
                    item.AddRange(item.SelectedTags, tags.Where(i => i.ObjectId == item.ID).Distinct().Select(i => FastLoadHelper.GetFastTag(null, i)));
                }
            }

            return item;
        }

        /// <summary>
        /// Same lookup-or-create pattern as CreateItemWithNumber, always keyed by TargetID, plus
        /// Nobb links, which only resources receive here.
        /// </summary>
        FastResource CreateResource(IEdgesAndItem edge, IDictionary<Guid, FastItem> allItems, IDictionary<Guid, List<FastDocument>> docs, IDictionary<Guid, List<FastDocumentLink>> links, IDictionary<Guid, List<FastNobbLink>> nobbLinks, IEnumerable<TagAndObjectId> tags, FastCalculationSettings settings)
        {
            FastResource resource = null;
            Guid id = edge.TargetID;
            if (allItems.ContainsKey(id))
            {
                resource = allItems[id] as FastResource;
            }
            else
            {
                resource = new FastResource();
                resource.CalculationSettings = settings;
                SetBasicProperties(resource, edge, CreateMode.Target);
                SetResourceProperties(resource, edge, CreateMode.Target);
                allItems.Add(id, resource);
                if (docs.ContainsKey(resource.ID))
                {
                    resource.AddRange(resource.Documents, docs[resource.ID]);
                }
                if (links.ContainsKey(resource.ID))
                {
                    resource.AddRange(resource.DocumentLinks, links[resource.ID]);
                }
                if (tags.Any(i => i.ObjectId == resource.ID))
                {
                    resource.AddRange(resource.SelectedTags, tags.Where(i => i.ObjectId == resource.ID).Distinct().Select(i => FastLoadHelper.GetFastTag(null, i)));
                }
                if (nobbLinks.ContainsKey(resource.ID))
                {
                    resource.AddNobbLinks(nobbLinks[resource.ID]);
                }
            }
            return resource;
        }

        /// <summary>
        /// Copies the fields shared by every item type from the row's Target columns. Null
        /// override-profit and default-optional flags become false, and a missing origin ID falls
        /// back to the item's own target ID.
        /// </summary>
        private void SetBasicProperties(FastItem item, IEdgesAndItem edge, CreateMode mode)
        {
            item.ID = edge.TargetID;
            item.CalculationId = edge.CalculationID;
            item.Name = edge.TargetName;
            item.Unit = edge.TargetUnit;
            item.DescriptionHtml = edge.TargetDescriptionHtml;
            item.Dimension = edge.TargetDimension;
            item.Rate = edge.TargetRate;
            item.OverrideAdvancedProfitRate = edge.TargetOverrideAdvancedProfitRate ?? false;
            item.Optional = edge.TargetOptional;
            item.DefaultOptional = edge.TargetDefaultOptional ?? false;
            item.IsTemplate = edge.TargetIsTemplate;
            item.Profit = edge.TargetProfit;
            item.OriginID = edge.TargetOriginID ?? edge.TargetID;
            item.OriginIDIsPriceBank = edge.TargetOriginIsPriceBank;
            item.CustomIdentifier = edge.TargetCustomIdentifier;
            item.UserDescriptionHtml = edge.TargetUserDescriptionHtml;

            SetIfcProperties(item as IHaveIfcConnection, edge, mode);
        }


        private void SetIfcProperties(IHaveIfcConnection item, IEdgesAndItem edge, CreateMode mode)
        {
            // Only items implementing IHaveIfcConnection carry IFC data; for others the as-cast
            // gives null and nothing is set.
            if (item == null)
            {
                return;
            }
            item.IfcDrawingID = edge.TargetIfcDrawingID;
            item.IfcDrawingType = edge.TargetIfcDrawingType;
            item.IfcReference = edge.TargetIfcReference;
        }

        /// <summary>
        /// Builds the edge's own values from the row. Nullable cost, consumption and GWP columns
        /// become 0 when null, and the time values come from the gross columns.
        /// </summary>
        private FastEdge CreateEdgeCore(IEdgesAndItem item, FastCalculationSettings settings)
        {
            return new FastEdge
            {
                ID = item.ID,
                CalculationId = item.CalculationID,
                CalculationSettings = settings,
                Order = item.Order,
                Quantity = item.Quantity,
                QuantityAmendment = item.QuantityAmendment,
                QuantityDelta = item.QuantityDelta,
                QuantityZenvoria = item.QuantityZenvoria,
                QuantityTariff = item.QuantityTariff,
                QuantityString = item.QuantityString,
                SalesPrice = item.SalesPrice ?? 0d,
                UnitSalesPrice = item.UnitSalesPrice ?? 0d,
                FullCost = item.FullCost ?? 0d,
                SalaryCost = item.SalaryCost ?? 0d,
                MaterialCost = item.MaterialCost ?? 0d,
                SubcontractorCost = item.SubcontractorCost ?? 0d,
                UnitFullCost = item.UnitFullCost ?? 0d,
                Consumption = item.Consumption ?? 0d,
                TimeConsumption = item.TimeConsumptionGross ?? 0d,
                UnitTimeConsumption = item.UnitTimeConsumptionGross ?? 0d,
                Factor = item.Factor,
                TariffData = item.TariffData,
                IsOptional = item.TargetOptional,
                Gwp = item.Gwp ?? 0d
            };
        }

        private void SetPostAndElementProperties(FastItemWithNumber item, IEdgesAndItem edge, CreateMode mode)
        {
            item.Code = edge.TargetCode;
            // A null code type becomes "Unknown"; Enum.Parse throws for a string that names no
            // CodeType member, which aborts the whole load.
            item.CodeType = (CodeType)Enum.Parse(typeof(CodeType), edge.TargetCodeType ?? "Unknown");
            item.CodeUserSelection = CodeUserSelection.Load(edge.TargetCodeUserSelection, item.IsPost());
            item.Number = edge.TargetNumber;
            item.NumberDetails = NumberDetails.Load(edge.TargetNumberDetails);
            item.UserDescription = edge.TargetUserDescriptionHtml;
            item.ExternalComment = edge.TargetExternalComment;
            item.InternalComment = edge.TargetInternalComment;
            item.DescriptionHtml = edge.TargetDescriptionHtml;

            // Post-only and element-only fields are set by interface checks, so an item
            // implementing neither skips both blocks.
            if (item is IPost)
            {
                IPost post = item as IPost;
                post.InOutCode = edge.TargetInOutCode;
                post.MilestoneId = edge.TargetMilestoneId;
                post.MilestoneName = edge.TargetMilestoneName;
            }

            if (item is IElement)
            {
                IElement element = item as IElement;
                element.FireClass = edge.TargetFireClass;
                element.UValue = edge.TargetUValue;
            }

            // A null subtype maps to the enum value 0, and a null building type to Guid.Empty.
            item.ItemSubType = (ItemSubType)(edge.TargetItemSubType ?? 0);

            item.NS3459ID = edge.TargetNS3459ID;
            item.NS3459Number = edge.TargetNS3459Number;
            item.NS8360ID = edge.TargetNS8360ID;

            item.CodeRevision = edge.TargetCodeRevision;

            item.CodeName = edge.TargetCodeName;

            item.CandidateID = edge.TargetCandidateId;

            item.CandidateContactID = edge.TargetCandidateContactID;

            item.BuildingTypeID = edge.TargetBuildingTypeID ?? Guid.Empty;

            item.BuildingPartNumber = edge.TargetBuildingPartNumber;

            item.TradeNr = edge.TargetTradeNr;

            item.IsFinished = edge.TargetIsFinished;
        }

        private void SetResourceProperties(FastResource item, IEdgesAndItem edge, CreateMode mode)
        {
            item.ArticleNumber = edge.TargetArticleNumber;
            // A null kind becomes the enum default instead of throwing on the cast.
            item.Kind = edge.TargetKind.HasValue ? (ResourceKind)edge.TargetKind : default(ResourceKind);

            item.IsPrecut = edge.TargetIsPrecut;
            item.PrecutPercent = edge.TargetPrecutPercent;
            item.PrecutLength = edge.TargetPrecutLength;

            item.SupplierID = edge.TargetSupplierID;
            item.SupplierName = edge.TargetSupplierName;
            item.ArticleID = edge.TargetArticleID;
            item.ArticleNumberType = (ArticleNumberType)edge.TargetArticleNumberType;
            item.GtinNumber = edge.TargetGtinNumber;
            item.VATExemption = edge.TargetVATExemption;
        }

        /// <summary>
        /// Repairs loaded data in two passes. First it fills empty description names in
        /// process-based calculations. Then it drops number parts whose type is not in the
        /// applicable number format and rebuilds Number from what remains.
        /// </summary>
        private void FixCompatibility(FastCalculation calculation)
        {
            var sw = new Stopwatch();
            sw.Start();

            if (calculation.CalculationSettings.IsProcessBased)
            {
                foreach (IDescription description in calculation.AllItems.Values.Where(i => i.IsDescription()).Cast<IDescription>())
                {
                    // Only descriptions with no name but a code are touched. The name comes from
                    // CodeName, or else from a non-RTF description, whose text then moves up a
                    // field.
                    if (string.IsNullOrEmpty(description.Name) && !string.IsNullOrEmpty(description.Code))
                    {
                        if (!string.IsNullOrEmpty(description.CodeName))
                        {
                            description.Name = description.CodeName;
                        }
                        else if (!string.IsNullOrEmpty(description.Description) && !description.Description.StartsWith("{\\rtf")/*invalid rtf*/)
                        {
                            // E.g. CodeName empty, Description "Walls", UserDescription "Outer":
                            // the result is Name "Walls", Description "Outer", UserDescription
                            // null.
                            description.Name = description.Description;
                            description.Description = description.UserDescription;
                            description.UserDescription = null;
                        }
                        // A description equal to the new name is cleared; e.g. CodeName "Walls"
                        // with Description "Walls" leaves Description null.
                        if (description.Description == description.Name)
                        {
                            description.Description = null;
                        }
                    }
                }
            }
            foreach (ICalculationItemWithNumber item in calculation.AllItemsWithNumber)
            {
                if (item.NumberDetails != null)
                {
                    // Iterates a copy of the parts, so removing from NumberDetails.Parts inside
                    // the loop does not break enumeration.
                    List<NumberPart> parts = item.NumberDetails.Parts.ToList();
                    bool somethingChanged = false;

                    foreach (var part in parts)
                    {
                        if (item.IsPost() || item.IsDescription())
                        {
                            if (!calculation.CalculationSettings.NumberFormat.Parts.Any(x => x.Type == part.Type))
                            {
                                item.NumberDetails.Parts.Remove(part);
                                somethingChanged = true;
                            }
                        }
                        else
                        {
                            // Posts and descriptions are checked against NumberFormat. Other
                            // numbered items use NumberFormat in post-calculations, and otherwise
                            // NumberFormatElements, or NumberFormat when that is null.
                            NumberFormat elementNumberFormat = calculation.CalculationSettings.IsPostCalculation ?
                                calculation.CalculationSettings.NumberFormat :
                                calculation.CalculationSettings.NumberFormatElements ?? calculation.CalculationSettings.NumberFormat;

                            if (!elementNumberFormat.Parts.Any(x => x.Type == part.Type))
                            {
                                item.NumberDetails.Parts.Remove(part);
                                somethingChanged = true;
                            }
                        }
                    }

                    if (somethingChanged)
                    {
                        // Number is overwritten only when a part was removed and the remaining
                        // parts render to non-empty text; otherwise the stored number is kept.
                        string numberDetailsCaption = item.NumberDetails.ToString();
                        if (!string.IsNullOrEmpty(numberDetailsCaption))
                        {
                            item.Number = numberDetailsCaption;
                        }
                    }
                }
            }
            sw.Stop();
        }

        /// <summary>
        /// Static so callers can build settings without a repository; it creates a new settings
        /// object filled by ValueTransporter from the engine calculation.
        /// </summary>
        public static FastCalculationSettings GetFastCalculationSettingsFromCalculation(ICalculation calculation)
        {
            FastCalculationSettings settings = new FastCalculationSettings();
            ValueTransporter.TransferCalculationSettings(calculation, settings, true, true, true, true);
            return settings;
        }

        #region IDisposable
        protected void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
            }
        }

        /// <summary>
        /// Runs the disposing path and suppresses finalization for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
