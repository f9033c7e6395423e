/*
 * Base data object for one item in a calculation graph: it holds identity, descriptive, origin and
 * import-reference values, and most setters raise change notifications through the DirtyNotifier
 * helpers. Items point to their children through OutEdges, which is serialized, and to their
 * parents through InEdges, which is not. Any change to OutEdges clears the cached sorted and
 * filtered edge views, and these are rebuilt lazily the next time OrderedOutEdges or FilteredEdges
 * is read. Whether Rate may be edited depends on the item kind, its outgoing edges and the profit
 * settings. Dispose walks down through the child targets before dropping the edge collections, and
 * the number-part lookups pass to NumberTool only for items that implement IHaveNumber.
 */
using Qualeria.Calculation.Common.Comparers;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Utilities;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Qualeria.Calculation.Common.Fast.DTOs;

/// <summary>
/// Json.NET writes $id/$ref markers for this type, so an item reached through several edges is
/// written once and later occurrences become references.
/// </summary>
[JsonObject(IsReference = true)]
public abstract class FastItem : DirtyNotifier, ICalculationItem
{
    public Guid ID { get; set; }

    public Guid CalculationId { get; set; }

    public char ItemType { get; set; }

    private ItemSubType _itemSubType;
    public ItemSubType ItemSubType
    {
        get => _itemSubType;
        set
        {
            // Notifies only on a real change; several setters below, such as CustomIdentifier and
            // Name, notify on every assignment, even of the same value.
            if (value != _itemSubType)
            {
                _itemSubType = value;
                SendPropertyChanged(nameof(ItemSubType));
            }
        }
    }

    private string _customIdentifier;
    public string? CustomIdentifier
    {
        get => _customIdentifier;
        set
        {
            _customIdentifier = value;
            RaisePropertyChanged(() => CustomIdentifier);

        }
    }

    private string _smartKatalogId;
    public string? SmartKatalogId
    {
        get => _smartKatalogId;
        set
        {
            _smartKatalogId = value;
            RaisePropertyChanged(() => SmartKatalogId);
        }
    }

    private bool? _addPageBreakBefore;
    public bool? AddPageBreakBefore
    {
        get => _addPageBreakBefore;
        set
        {
            if (value != _addPageBreakBefore)
            {
                _addPageBreakBefore = value;
                RaisePropertyChanged(() => AddPageBreakBefore);
            }
        }
    }

    private string _name;
    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            SendPropertyChanged(nameof(Name));
            // TooltipString defaults to Name, so bindings to the tooltip must be told as well.
            RaisePropertyChanged(() => TooltipString);
        }
    }

    public virtual string DisplayName => string.Format("{0}", Name);

    private string _description;
    public string Description
    {
        get => _description;
        set
        {
            _description = value;
            SendPropertyChanged(nameof(Description));

            // Numbered items cache display forms of the description, so the caches are cleared
            // first; the three notifications below then make bindings read freshly derived text
            // rather than the stale cache.
            if (this is FastItemWithNumber itemWithNumber)
            {
                itemWithNumber.ResetDisplayDescriptions();
            }

            // These names are passed as strings because the properties are not declared on this
            // base type.
            SendPropertyChanged("DisplayDescriptionText");
            SendPropertyChanged("DisplayDescriptionRtf");
            SendPropertyChanged("CombinedDescription");
        }
    }

    private string? _descriptionHtml;

    public string? DescriptionHtml
    {
        get => _descriptionHtml;
        set
        {
            // Unlike most properties here, the HTML description setters raise no change
            // notification, so bound views do not refresh on their own.
            if (value != _descriptionHtml)
            {
                _descriptionHtml = value;
            }
        }
    }

    private string? _userDescriptionHtml;

    public string? UserDescriptionHtml
    {
        get => _userDescriptionHtml;
        set
        {
            if (value != _userDescriptionHtml)
            {
                _userDescriptionHtml = value;
            }
        }
    }

    [JsonIgnore]
    public virtual string TooltipString => Name;

    private string? _unit;
    public string? Unit
    {
        get => _unit;
        set
        {
            if (value != _unit)
            {
                _unit = value;
                SendPropertyChanged(nameof(Unit));
            }
        }
    }

    private string? _dimension;
    public string? Dimension
    {
        get => _dimension;
        set
        {
            if (value != _dimension)
            {
                _dimension = value;
                SendPropertyChanged(nameof(Dimension));
            }
        }
    }

    private bool? _isTemplate;
    public bool? IsTemplate
    {
        get => _isTemplate;
        set
        {
            _isTemplate = value;
            SendPropertyChanged(nameof(IsTemplate));
        }
    }

    private bool _hasOrignalAlternativeData;
    public bool HasOrignalAlternativeData
    {
        get => _hasOrignalAlternativeData;
        set
        {
            _hasOrignalAlternativeData = value;
            SendPropertyChanged(nameof(HasOrignalAlternativeData));
        }
    }

    private bool _isExpired;
    public bool IsExpired
    {
        get => _isExpired;
        set
        {
            _isExpired = value;
            SendPropertyChanged(nameof(IsExpired));
        }
    }

    private Guid _originId;
    public Guid OriginID
    {
        get => _originId;
        set
        {
            if (value != _originId)
            {
                _originId = value;
                SendPropertyChanged(nameof(OriginID));
            }
        }
    }

    private bool? _originIdIsPriceBank;
    public bool? OriginIDIsPriceBank
    {
        get => _originIdIsPriceBank;
        set
        {
            if (value != _originIdIsPriceBank)
            {
                _originIdIsPriceBank = value;
                SendPropertyChanged(nameof(OriginIDIsPriceBank));
            }
        }
    }

    public ObservableCollection<FastEdge> OutEdges { get; protected set; }

    [JsonIgnore]
    public ObservableCollection<FastEdge> InEdges { get; protected set; }

    public ObservableCollection<FastDocument> Documents { get; protected set; }

    public ObservableCollection<FastDocumentLink> DocumentLinks { get; protected set; }

    public ObservableCollection<FastSelectedTag> SelectedTags { get; protected set; }

    public bool HasDocuments => DocumentLinks.Any() || Documents.Any();

    /// <summary>
    /// A resource whose IsPrecut is null counts as not precut.
    /// </summary>
    public bool IsResourceAndPrecut => this is IResource && (((IResource)this).IsPrecut ?? false);

    public ICalculationSettings CalculationSettings { get; set; }

    /// <summary>
    /// Only stores the settings that CanEditRate and FilteredEdges read; this overload does not
    /// create the edge or document collections or subscribe to OutEdges.
    /// </summary>
    public FastItem(FastCalculationSettings settings)
    {
        CalculationSettings = settings;
    }

    public OriginType OriginType { get; set; }
    public string OriginTypeInfo { get; set; }
    public string GeographicFactorData { get; set; }


    /// <summary>
    /// Only OutEdges gets a handler, so adding or removing parents, documents or tags never clears
    /// the edge caches.
    /// </summary>
    public FastItem(char itemType)
    {
        ItemType = itemType;
        InEdges = new ObservableCollection<FastEdge>();
        OutEdges = new ObservableCollection<FastEdge>();
        Documents = new ObservableCollection<FastDocument>();
        DocumentLinks = new ObservableCollection<FastDocumentLink>();
        SelectedTags = new ObservableCollection<FastSelectedTag>();
        OutEdges.CollectionChanged += OutEdges_CollectionChanged;
    }

    #region Children
    /// <summary>
    /// For a post, CanEditRate is announced when AddOutEdge asked for it, or when the change
    /// carries no new items, as with a remove or reset. Both edge caches are cleared whatever the
    /// item type.
    /// </summary>
    private void OutEdges_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (this.IsPost())
        {
            if (_triggerEvent || e.NewItems == null)
                RaisePropertyChanged(() => CanEditRate);
        }

        ResetFilteredEdges();
    }

    /// <summary>
    /// The previous flag is saved and restored so the CollectionChanged handler, which runs during
    /// Add, sees the caller's choice; nested calls leave the outer value intact. An edge whose ID
    /// is already present is ignored, and an edge that is not a FastEdge throws
    /// InvalidCastException at the cast.
    /// </summary>
    public void AddOutEdge(ICalculationEdge edge, bool triggerEvent = false)
    {
        bool oldTriggerEvent = _triggerEvent;
        _triggerEvent = triggerEvent;
        if (!OutEdges.Any(e => e.ID == edge.ID))
        {
            OutEdges.Add((FastEdge)edge);
        }

        _triggerEvent = oldTriggerEvent;
    }

    /// <summary>
    /// Clears both caches and announces FilteredEdges; with recursive set, the same is done for
    /// every descendant reached through the edge targets.
    /// </summary>
    public void ResetFilteredEdges(bool recursive = false)
    {
        _filteredEdges = null;
        _outEdges = null;
        RaisePropertyChanged(() => FilteredEdges);

        if (recursive)
        {
            foreach (var edge in OutEdges)
            {
                ((IHaveOutEdges)edge.Target).ResetFilteredEdges(recursive);
            }
        }
    }

    /// <summary>
    /// Drops only the sorted cache, without raising any notification.
    /// </summary>
    public void ResetOutEdges() => _outEdges = null;

    [JsonIgnore]
    public string InEdgesSourceString => this.GetInEdgesSourceString();


    /// <summary>
    /// OrderBy is deferred, so the cached value is a query over the live collection that sorts
    /// again on every enumeration; the cache saves rebuilding the query, not the sort.
    /// </summary>
    public void GetOutEdges(bool forceUpdate = false)
    {
        if (_outEdges != null && !forceUpdate)
            return;

        if (OutEdges.Count == 0)
        {
            _outEdges = Enumerable.Empty<FastEdge>();
        }
        else
        {
            _outEdges = OutEdges.OrderBy<FastEdge, ICalculationEdge>(e => e, new CalculationEdgeComparer());
        }
    }

    [JsonIgnore]
    IEnumerable<ICalculationEdge> IHaveOutEdges.OutEdges => OutEdges;

    [JsonIgnore]
    IEnumerable<ICalculationEdge> IHaveOutEdges.OrderedOutEdges
    {
        get
        {
            GetOutEdges();

            return _outEdges;
        }
    }

    [JsonIgnore]
    IEnumerable<ICalculationEdge> IHaveInEdges.InEdges => InEdges;

    /// <summary>
    /// Cache for OrderedOutEdges; null means it has not been built since the last reset.
    /// </summary>
    protected IEnumerable<FastEdge> _outEdges;

    /// <summary>
    /// Set only for the length of an AddOutEdge call.
    /// </summary>
    private bool _triggerEvent;
    private bool _overrideAdvancedProfitRate;

    /// <summary>
    /// Sums QuantitySum over the incoming edges, so an item with no parents yields 0.
    /// </summary>
    [JsonIgnore]
    public double SumQuantity 
        => InEdges.Sum(d => d.QuantitySum);

    /// <summary>
    /// Example: a post with one child returns false, while a post with none returns true. A
    /// resource that is not a salary returns true. A salary returns true when advanced profit mode
    /// is off, and otherwise returns OverrideAdvancedProfitRate. Any item that is neither a post
    /// nor a resource returns false.
    /// </summary>
    [JsonIgnore]
    public bool CanEditRate
    {
        get
        {
            if (!this.IsPost() && !this.IsResource())
                return false;

            if (this.IsPost())
            {
                if (OutEdges == null)
                    return true;

                return !OutEdges.Any();
            }

            if (!this.IsSalary()) // labor hour
                return true;

            // With no settings attached, this check is skipped and the result falls through to the
            // override flag.
            if (CalculationSettings != null && !CalculationSettings.ProfitsAdvancedModeIsEnabled)
                return true;

            return OverrideAdvancedProfitRate;
        }
    }

    public void RefreshCanEditRate() { RaisePropertyChanged(() => CanEditRate); }


    public bool OverrideAdvancedProfitRate
    {
        get => _overrideAdvancedProfitRate;
        // CanEditRate reads this flag for salary items, so it is announced along with Rate
        // whenever the flag changes.
        set
        {
            if (_overrideAdvancedProfitRate != value)
            {
                _overrideAdvancedProfitRate = value;
                RaisePropertyChanged(() => OverrideAdvancedProfitRate);
                RaisePropertyChanged(() => CanEditRate);
                RaisePropertyChanged(() => Rate);
            }
        }
    }

    #endregion

    private double _rate;
    private double _oldRateValue;

    public double Rate
    {
        get => _rate;
        set
        {

            // The old value is recorded before assignment, so after a change _oldRateValue holds
            // the previous rate; assigning the same value records nothing.
            if (value != _rate)
            {
                OnRateChanging(_rate);
                _rate = value;
                SendPropertyChanged(nameof(Rate));
                OnRateChanged();
            }

        }
    }

    private void OnRateChanging(double value)
    {
        // Reads the current property, which at this point still equals the value passed in.
        _oldRateValue = Rate;
    }

    private void OnRateChanged()
    {
    }

    public void ForceSendRateChanged() { RaisePropertyChanged(() => Rate); }


    private double? _profit;

    public double? Profit
    {
        get => _profit;
        set
        {
            if (value != _profit)
            {
                _profit = value;
                SendPropertyChanged(nameof(Profit));
                RaisePropertyChanged(() => HasProfit);
            }
        }
    }

    /// <summary>
    /// Only null counts as having no profit, so a Profit of 0 still counts. For 'P' items, any
    /// outgoing edge hides the profit: a post with Profit 5 and one child gives false. After
    /// disposal the null-conditional access treats the item as having no children.
    /// </summary>
    public bool HasProfit => ItemType != 'P' ? Profit != null : Profit != null && OutEdges?.Any() != true;

    private bool _optional;
    public bool Optional
    {
        get => _optional;
        set
        {
            if (value != _optional)
            {
                _optional = value;
                SendPropertyChanged(nameof(Optional));
            }
        }
    }

    private bool _defaultOptional;
    public bool DefaultOptional
    {
        get => _defaultOptional;
        set
        {
            if (value != _defaultOptional)
            {
                _defaultOptional = value;
                SendPropertyChanged(nameof(DefaultOptional));
            }
        }
    }

    /// <summary>
    /// Built on first read from CalculationSettings.Filter, so the settings must be set whenever
    /// the cache is empty or the read throws NullReferenceException. It is rebuilt only after
    /// ResetFilteredEdges or a change to OutEdges.
    /// </summary>
    [JsonIgnore]
    public ObservableEnumerable<ICalculationEdge> FilteredEdges
    {
        get
        {
            if (_filteredEdges == null)
                GetFilteredEdges(CalculationSettings.Filter);

            return _filteredEdges;
        }
    }

    private ObservableEnumerable<ICalculationEdge> _filteredEdges;

    private bool disposedValue;

    private void GetFilteredEdges(ICalculationItemFilter filter)
    {
        // A new matcher is created for each rebuild; no matcher state is carried between builds.
        var matcher = new EdgeMatcher();

        _filteredEdges = matcher.GetFilteredEdges(this, filter);
    }

    /// <summary>
    /// Uses Contains, which relies on the items' equality, and checks after each addition, so
    /// duplicates within items are added once. Each check scans the whole collection.
    /// </summary>
    public void AddRange<T>(ObservableCollection<T> col, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            if (!col.Contains(item))
                col.Add(item);
        }
    }

    /// <summary>
    /// Removes every edge with a matching ID at any depth. It iterates over a snapshot because
    /// removing from an ObservableCollection while enumerating it throws. Matching edges are
    /// removed without searching their own targets.
    /// </summary>
    public void RemoveChild(ICalculationEdge edge)
    {
        foreach (var child in OutEdges.ToList())
        {
            if (child.ID == edge.ID)
            {
                OutEdges.Remove(child);
            }
            else
            {
                child.Target.RemoveChild(edge);
            }
        }
    }

    /// <summary>
    /// HasDocuments is announced only when the collection actually changes; duplicates and missing
    /// links are ignored.
    /// </summary>
    public void AddDocumentLink(FastDocumentLink link)
    {
        if (!DocumentLinks.Contains(link))
        {
            DocumentLinks.Add(link);
            RaisePropertyChanged(() => HasDocuments);
        }
    }

    public void RemoveDocumentLink(FastDocumentLink link)
    {

        if (DocumentLinks.Contains(link))
        {
            DocumentLinks.Remove(link);
            RaisePropertyChanged(() => HasDocuments);
        }
    }

    public void AddDocument(FastDocument document)
    {
        if (!Documents.Contains(document))
        {
            Documents.Add(document);
            RaisePropertyChanged(() => HasDocuments);
        }
    }

    public void RemoveDocument(FastDocument document)
    {

        if (Documents.Contains(document))
        {
            Documents.Remove(document);
            RaisePropertyChanged(() => HasDocuments);
        }
    }


    [JsonIgnore]
    public IEnumerable<ISelectedTag> Tags => SelectedTags;

    /// <summary>
    /// Changes to SelectedTags raise no notification here; callers use
    /// SendPropertyChangedNoSelectedTags after editing the tags.
    /// </summary>
    [JsonIgnore]
    public bool NoSelectedTags => !SelectedTags.Any();

    public void SendPropertyChangedNoSelectedTags()
    {
        RaisePropertyChanged(() => NoSelectedTags);
        RaisePropertyChanged(() => SelectedTags);
    }

    private string _ifcDrawingID;
    public string IfcDrawingID
    {
        get => _ifcDrawingID;
        set
        {
            _ifcDrawingID = value;
            SendPropertyChanged(nameof(IfcDrawingID));
        }
    }

    private string _ifcReference;
    public string IfcReference
    {
        get => _ifcReference;
        set
        {
            _ifcReference = value;
            SendPropertyChanged(nameof(IfcReference));
        }
    }

    private string _ifcDrawingType;
    public string IfcDrawingType
    {
        get => _ifcDrawingType;
        set
        {
            _ifcDrawingType = value;
            SendPropertyChanged(nameof(IfcDrawingType));
        }
    }

    private int _areaCalculationType;
    public int AreaCalculationType
    {
        get => _areaCalculationType;
        set
        {
            _areaCalculationType = value;
            SendPropertyChanged(nameof(AreaCalculationType));
        }
    }

    private string _blueBeamID;
    public string BlueBeamID
    {
        get => _blueBeamID;
        set
        {
            _blueBeamID = value;
            SendPropertyChanged(nameof(BlueBeamID));
        }
    }

    private string _geometraID;
    public string GeometraID
    {
        get => _geometraID;
        set
        {
            _geometraID = value;
            SendPropertyChanged(nameof(GeometraID));
        }
    }

    private string _factorTableID;
    public string FactorTableID
    {
        get => _factorTableID;
        set
        {
            _factorTableID = value;
            SendPropertyChanged(nameof(FactorTableID));
        }
    }

    [JsonIgnore]
    public bool IsCalculationItemDescription => ItemType == 'D';


    [JsonIgnore]
    public bool IsCalculationGroup => ItemType == 'G';

    [JsonIgnore]
    public XElement NumberDetailsStorage { get; set; }



    [JsonIgnore]
    public ICalculation Calculation { get; set; }

    /// <summary>
    /// Always an empty sequence for this type.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<ITenderPost> TenderPosts { get; } = Enumerable.Empty<ITenderPost>();

    [JsonIgnore]
    public int? Floor { get; set; }

    [JsonIgnore]
    public int? Counter { get; set; }

    [JsonIgnore]
    public IEnumerable<ICalculationItem> Items { get; }

    [JsonIgnore]
    public XElement CodeUserSelectionStorage { get; }

    [JsonIgnore]
    public int? ItemSubTypeInternal { get; }

    [JsonIgnore]
    public string? BuildingPartNumberForTemplates { get; set; }

    [JsonIgnore]
    public string? TradeNrForTemplates { get; set; }

    IEnumerable<ISelectedTag> IHaveTags.SelectedTags => SelectedTags;

    [JsonIgnore]
    public bool IsCarpenter { get; }

    [JsonIgnore]
    public IBuildingType BuildingType { get; set; }

    /// <summary>
    /// Example: ItemType 'P' with Name "Wall" and the default tooltip gives "P: Wall".
    /// </summary>
    public override string ToString()
    {
        return $"{ItemType}: {TooltipString}";
    }

    /// <summary>
    /// Targets are disposed depth-first, and a target shared by several parents is reached more
    /// than once; disposedValue makes the repeat calls return at once. The handler is detached
    /// before OutEdges is set to null, and the references are dropped even when disposing is false.
    /// </summary>
    public virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                foreach (var child in OutEdges)
                {
                    ((FastItem)child.Target).Dispose(disposing);
                }

                OutEdges.CollectionChanged -= OutEdges_CollectionChanged;
            }

            OutEdges = null;
            InEdges = null;

            _description = null;

            // Run after _description is cleared, so cached display text does not outlive the
            // description.
            if (this is FastItemWithNumber itemWithNumber)
            {
                itemWithNumber.ResetDisplayDescriptions();
            }
            

            _filteredEdges = null;

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// Returns null for items without a number; otherwise the lookup and the trimZeros and
    /// ignoreIfTemplate handling are left entirely to NumberTool.
    /// </summary>
    public string GetPostNumberPartValue(ZenvoriaMenuItemTypes type, bool trimZeros = false, bool ignoreIfTemplate = false)
    {
        if (this is not IHaveNumber hn)
            return null;

        return NumberTool.GetPostNumberPartValue(hn, type, trimZeros, ignoreIfTemplate);
    }
    public string GetPostNumberPartValue(NumberFormatType type, bool trimZeros = false, bool ignoreIfTemplate = false)
    {
        if (this is not IHaveNumber hn)
            return null;

        return NumberTool.GetPostNumberPartValue(hn, type, trimZeros, ignoreIfTemplate);
    }

    public NumberPart? GetPostNumberPart(NumberFormatType type)
    {
        if (this is not IHaveNumber hn)
            return null;

        return NumberTool.GetPostNumberPart(hn, type);
    }

    /// <summary>
    /// Items without a number get index -1 and a null part, so callers should check the result
    /// before using the index.
    /// </summary>
    public NumberPart? GetPostNumberPart(ZenvoriaMenuItemTypes type, out int index)
    {
        if (this is not IHaveNumber hn)
        {
            index = -1;
            return null;
        }

        return NumberTool.GetPostNumberPart(hn, type, out index);
    }
}
