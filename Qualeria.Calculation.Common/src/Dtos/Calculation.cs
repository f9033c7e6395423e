/*
 * Holds one estimate's items and edges and keeps them recalculated when they change. SetAllItems
 * and SetAllEdges subscribe to each item and edge. After that, rate, optional and profit changes
 * on items run Calculator.Calculate, and edge changes go to CommonEdgePropertyHandler. Both paths
 * read the shared CalculationSettings and Root. CalculationSettings must be assigned before
 * SetAllItems receives any items, because that loop reads IsTemplate from it. CalculateSalary
 * turns auto-calculation off while it rewrites salary rates, then recalculates once. Dispose
 * detaches every handler and empties the collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Utilities;
namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>  
    /// The data representation of a Calculation 
    /// </summary> 
    public class Calculation : NotifyObject, IDisposable
    {
        private List<Edge> _allEdges;
        private IDictionary<Guid, Item> _allItems;
        private List<TagAndObjectId> _allSelectedTags;
        /// <summary>
        /// Cached on first read of AllEdgeSources and never rebuilt afterwards.
        /// </summary>
        private List<ICalculationItemWithNumber> _allEdgeSources;
        private List<IResource> _allResources;
        private CalculationSettings _settings;
        private bool _isDisposed;

        /// <inheritdoc />
        
        public Guid Id { get; set; }

        /// <inheritdoc />
        public Guid ProjectId { get; set; }

        /// <inheritdoc />
        public string Name { get; set; }

        /// <inheritdoc />
        public string OmxFilePath { get; set; }

        /// <inheritdoc />
        public string IfcFilePath { get; set; }

        /// <inheritdoc />
        public Root Root { get; set; }

        /// <inheritdoc />
        [JsonIgnore]
        public IEnumerable<Edge> AllEdges
        {
            get => _allEdges;
            // Unlike SetAllEdges, this setter attaches no PropertyChanged handlers; it only copies
            // the sequence into a new list and turns null into an empty list.
            set => _allEdges = value != null ? value.ToList() : new List<Edge>();
        }

        /// <inheritdoc />
        [JsonIgnore]
        public IDictionary<Guid, Item> AllItems
        {
            get => _allItems;
            set => _allItems = value;
        }

        /// <inheritdoc />
        [JsonIgnore]
        public IEnumerable<ICalculationItemWithNumber> AllItemsWithNumber => AllItems == null ? new List<ICalculationItemWithNumber>() :
            AllItems.Values?.Where(i => i is ICalculationItemWithNumber).Cast<ICalculationItemWithNumber>().OrderBy(i => i.Number, new PostNumberComparer()).ToList();

        /// <inheritdoc />
        [JsonIgnore]
        public IEnumerable<TagAndObjectId> AllSelectedTags
        {
            get => _allSelectedTags;
            // Null becomes an empty list, so after Dispose this property reads as empty rather
            // than null.
            set => _allSelectedTags = value != null ? value.ToList() : new List<TagAndObjectId>();
        }

        /// <inheritdoc />
        [JsonIgnore]
        public IDictionary<Guid, List<Document>> AllDocuments { get; set; }

        /// <inheritdoc />
        [JsonIgnore]
        public IDictionary<Guid, List<DocumentLink>> AllDocumentLinks { get; set; }

        /// <inheritdoc />
        [JsonIgnore]
        public IDictionary<Guid, List<NobbLink>> AllNobbLinks { get; set; }

        /// <inheritdoc />
        [JsonIgnore]
        public IEnumerable<ICalculationItemWithNumber> AllEdgeSources
        {
            get
            {
                // Built once from the edges present at first access; edges added or replaced later
                // are not reflected.
                if (_allEdgeSources == null)
                    _allEdgeSources =
                        AllEdges.Where(i => i.Source is ICalculationItemWithNumber).Select(i => i.Source as ICalculationItemWithNumber).ToList();

                return _allEdgeSources;
            }
        }

        /// <inheritdoc />
        [JsonIgnore]
        public IEnumerable<ICalculationEdge> SubContractors => AllEdges.Where(e => e.Target.ItemType == 'R' && ((IResource) e.Target).Kind == ResourceKind.InternalSubContractor);

        /// <inheritdoc />
        [JsonIgnore]
        public IEnumerable<IResource> Resources => _allResources;

        /// <inheritdoc />
        public bool AutoCalculate
        {
            // With no settings, auto-calculation counts as on, and the setter below does nothing.
            get => CalculationSettings == null || CalculationSettings.AutoCalculate;
            set
            {
                if (CalculationSettings == null) return;

                CalculationSettings.AutoCalculate = value;

                SendPropertyChanged(nameof(AutoCalculate));
            }
        }

        /// <inheritdoc />
        public CalculationSettings CalculationSettings
        {
            get => _settings;
            set
            {
                if (_settings != null)
                    _settings.PropertyChanged -= Calculation_PropertyChanged;
                _settings = value;
                if (value != null)
                {
                    // Routes settings changes such as SortMode to Calculation_PropertyChanged; a
                    // null value only clears the field.
                    CalculationSettings.PropertyChanged += Calculation_PropertyChanged;
                }

                SendPropertyChanged(nameof(CalculationSettings));
            }
        }

        /// <inheritdoc />
        public Calculation()
        {
            // Must exist before SetAllItems runs, because that method appends every Resource item
            // to this list.
            _allResources = new List<IResource>();
            AllDocuments = new Dictionary<Guid, List<Document>>();
            AllDocumentLinks = new Dictionary<Guid, List<DocumentLink>>();
            AllSelectedTags = Enumerable.Empty<TagAndObjectId>();
            AllNobbLinks = new Dictionary<Guid, List<NobbLink>>();

            SetAllEdges(new List<Edge>());
            // The empty dictionary means the loop body never runs, so CalculationSettings being
            // null at this point does not matter.
            SetAllItems(new Dictionary<Guid, Item>());
        }

        /// <inheritdoc />
        public IEnumerable<ICalculationEdge> GetEdgesBetween(ICalculationItem parent, ICalculationItem child)
        {
            // Matches the parent by ID among the child's incoming edges, so parallel edges are all
            // returned and an unlinked pair yields an empty sequence.
            return child.InEdges.Where(i => i.Source.ID == parent.ID);
        }

        /// <inheritdoc />
        public void SetAllEdges(List<Edge> edges)
        {
            _allEdges = edges;
            foreach (var e in edges)
            {
                e.PropertyChanged += Edge_PropertyChanged;
            }
        }

        /// <inheritdoc />
        public void SetAllItems(IDictionary<Guid, Item> items)
        {
            _allItems = items;
            // Each item is hooked for recalculation and forced to the template flag of the current
            // settings, which must not be null when items are present.
            foreach (var i in items.Values)
            {
                i.PropertyChanged += Item_PropertyChanged;
                if (i is ItemWithNumber) ((ItemWithNumber)i).SetupPostPropertyChanged();
                if (i is Resource) _allResources.Add(i as Resource);
                if (i.IsTemplate != CalculationSettings.IsTemplate)
                    i.IsTemplate = CalculationSettings.IsTemplate;
            }
        }

        /// <inheritdoc />
        public IEnumerable<IResource> ResourcesByKind(ResourceKind resourceKind)
        {
            // Lazy: each enumeration filters Resources again, so CalculateSalary's Any check and
            // its loop each run the filter.
            var results = Resources.Where(r => r.Kind == resourceKind).Select(r => r);
            foreach (var result in results)
            {
                yield return result;
            }
        }

        /// <inheritdoc />
        public void CalculateSalary(double newSalary, bool recalculate = true)
        {
            if (Root == null)
            {
                return;
            }

            var salaryResources = ResourcesByKind(ResourceKind.Salary);
            if (!salaryResources.Any())
            {
                return;
            }

            // Stops each Rate assignment below from triggering its own recalculation through
            // Item_PropertyChanged.
            var wasAutoCalculate = AutoCalculate;
            AutoCalculate = false;

            try
            {
                var advMode = CalculationSettings.ProfitsAdvancedModeIsEnabled;

                // Override flag true with advanced mode on keeps the resource's rate; override true
                // with advanced mode off, or override false, sets it to newSalary.
                foreach (var resource in salaryResources)
                {
                    if (resource.OverrideAdvancedProfitRate)
                    {
                        if (!advMode)
                        {
                            resource.Rate = newSalary;
                        }
                    }
                    else
                    {
                        resource.Rate = newSalary;
                    }
                }
            }
            finally
            {
                // Restores the setting as it was before this call, even if a rate assignment throws.
                AutoCalculate = wasAutoCalculate;
            }

            if (recalculate)
            {
                // A single full pass from Root replaces the per-resource recalculations suppressed
                // above.
                Qualeria.Calculation.Common.Utils.Calculator.Calculate(Root, Root, CalculationSettings, true);
            }
        }

        /// <inheritdoc />
        public IEnumerable<ICalculationItemWithNumber> CalculationItemsForExport2012
        {
            get
            {
                // Walks Root's ordered edges whose target type is E, P, D or G. Groups are
                // expanded one level. An element with no posts in CodeUserSelection is replaced by
                // its children. For example, a group holding element E1 with children P1 and P2
                // and no selected posts, plus post P3, yields P1, P2, P3.
                foreach (var i in Root.OrderedEdges.Where(i => i.Target.ItemType == 'E' || i.Target.ItemType == 'P' || i.Target.ItemType == 'D' || i.Target.ItemType == 'G'))
                {
                    if (i.Target.IsGroup())
                    {
                        var group = i.Target as ICalculationItemWithNumber;
                        foreach (var c in group.OutEdges)
                        {
                            // Elements that do have selected posts are yielded themselves rather
                            // than their children.
                            if (c.Target is IElement && !((IElement)c.Target).CodeUserSelection.Posts.Any())
                            {
                                foreach (var ie in c.Target.OutEdges)
                                {
                                    // The as-cast yields null for any child that is not an IPost.
                                    yield return ie.Target as IPost;
                                }
                            }
                            else
                                yield return c.Target as ICalculationItemWithNumber;

                        }
                    }
                    else
                    {
                        if (i.Target is IElement && !((IElement)i.Target).CodeUserSelection.Posts.Any())
                        {
                            foreach (var ie in i.Target.OutEdges)
                            {
                                yield return ie.Target as ICalculationItemWithNumber;
                            }
                        }
                        else
                            yield return i.Target as ICalculationItemWithNumber;
                    }
                }
            }
        }

        /// <inheritdoc />
        public IEnumerable<ICalculationItemWithNumber> CalculationItemsForExport2009
        {
            get
            {
                // Unlike the 2012 list, every element is replaced by its children whatever its
                // post selection, both at top level and one level inside groups.
                foreach (var i in Root.OrderedEdges.Where(i => i.Target.ItemType == 'E' || i.Target.ItemType == 'P' || i.Target.ItemType == 'D' || i.Target.ItemType == 'G'))
                {
                    if (i.Target is IElement)
                    {
                        foreach (var ie in i.Target.OutEdges)
                        {
                            yield return ie.Target as ICalculationItemWithNumber;
                        }
                    }
                    else if (i.Target.IsGroup())
                    {
                        var group = i.Target as ICalculationItemWithNumber;
                        foreach (var c in group.OutEdges)
                        {
                            if (c.Target is IElement)
                            {
                                foreach (var ie in c.Target.OutEdges)
                                {
                                    yield return ie.Target as IPost;
                                }
                            }
                            else
                                yield return c.Target as ICalculationItemWithNumber;

                        }
                    }
                    else
                        yield return i.Target as ICalculationItemWithNumber;
                }
            }
        }

        /// <summary>
        /// Handles property changes on items
        /// </summary>
        internal void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three property names trigger recalculation, and only while AutoCalculate
            // is on; the sender is the starting item and Root the top of the pass.
            if (e.PropertyName == "Rate" || e.PropertyName == "Optional" || e.PropertyName == "Profit")
            {
                if (AutoCalculate)
                    Calculator.Calculate(sender as ICalculationItem, Root, CalculationSettings);
            }
        }

        /// <summary>
        /// Handles property changes on edges
        /// </summary>
        internal void Edge_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var eSender = sender as ICalculationEdge;

            // Passes the full edge list and the sorted numbered items, with null for the two
            // unused arguments.
            CommonEdgePropertyHandler.HandleEdgePropertyChanged(CalculationSettings, Root, AllEdges, AllItemsWithNumber, null, null, eSender, e);
        }

        private void Calculation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A sort order change rebuilds Root's filtered edges; other settings changes are
            // ignored here.
            if (e.PropertyName == nameof(CalculationSettings.SortMode) && this.Root != null)
            {
                Root.ResetFilteredEdges(false);
            }
        }

        /// <summary>
        /// Handles messages about changes to sums in the Root
        /// </summary>
        /// <param name="message"></param>
        public void Handle(RootSumsUpdated message)
        {
            // Messages for other calculations are ignored.
            if (message.CalculationId == Id)
            {
                if (Root != null)
                {
                    Root.UpdateSums();
                }
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// Finalizer
        /// </summary>
        ~Calculation()
        {
            // Dispose(false) returns at once, so finalization performs no cleanup.
            Dispose(false);
        }

        /// <summary>
        /// Disposes all memory allocations
        /// </summary>
        /// <param name="disposing">Indicates is a manual or finalized dispose</param>
        private void Dispose(bool disposing)
        {
            // Cleanup runs only from the public Dispose, and a second call is a no-op once the
            // flag is set.
            if (_isDisposed || !disposing)
                return;

            try
            {
                if (_allResources != null)
                {
                    _allResources.Clear();
                    _allResources = null;
                }

                // Handlers are removed first so edges and items that outlive this object stop
                // calling back into it.
                if (AllEdges != null)
                {
                    foreach (var c in AllEdges)
                    {
                        c.PropertyChanged -= Edge_PropertyChanged;
                    }
                }

                if (AllItems != null)
                {
                    foreach (var c in AllItems.Values)
                    {
                        c.PropertyChanged -= Item_PropertyChanged;
                    }

                    // Clears the same dictionary instance that was passed to SetAllItems, so a
                    // caller holding it sees it emptied.
                    AllItems.Clear();
                }

                if (AllDocuments != null)
                {
                    foreach (var v in AllDocuments.Values)
                    {
                        foreach (var d in v)
                        {
                            // Releases each document's content before the lists are dropped.
                            d.ResetBytes();
                        }
                    }
                    AllDocuments.Clear();
                }

                if (AllDocumentLinks != null)
                {
                    foreach (var v in AllDocumentLinks.Values)
                    {
                        foreach (var d in v)
                        {
                            d.ResetBytes();
                        }
                    }
                    AllDocumentLinks.Clear();
                }

                if (_settings != null)
                    _settings.PropertyChanged -= Calculation_PropertyChanged;

                if (Root != null)
                {
                    Root.Dispose();
                }

                AllDocumentLinks = null;
                AllDocuments = null;
                // Goes through the setter, which stores an empty list rather than null;
                // AllSelectedTags below behaves the same.
                AllEdges = null;
                AllItems = null;
                AllNobbLinks = null;
                AllSelectedTags = null;

                // Reached only if every step succeeded; an exception is logged and swallowed,
                // leaving the flag false so a later Dispose runs again.
                _isDisposed = true;
            }
            catch (Exception e)
            {
                FileUtils.LogError(e, "Qualeria");
            }
        }

        /// <summary>
        /// Disposes all memory allocations
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
