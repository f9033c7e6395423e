using Qualeria.Calculation.Common.Comparers;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Utilities;
using Qualeria.Utilities.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     Item is an abstract class used for all items in a calculation. Each <see cref="Item"/> can have 0-n children 
    ///     and 0-n parents that are represented by <see cref="Edge"/> items in the <see cref="InEdges"/> and <see cref="OutEdges"/> collections.
    /// </summary>
    [JsonObject(IsReference = true)]
    public abstract class Item : DirtyNotifier, ICalculationItem
    {

        #region Private Members

        private string _customIdentifier;
        private string _name;
        private string _description;
        private string _unit;
        private string _dimension;
        private bool? _isTemplate;
        private Guid _originId;
        private bool? _originIdIsPriceBank;
        ObservableEnumerable<ICalculationEdge> _filteredEdges;
        private bool _triggerEvent;
        private bool _overrideAdvancedProfitRate;
        private double _rate;
        private double _oldRateValue;
        private double? _profit;
        private bool _optional;
        private bool _defaultOptional;

        private string _ifcDrawingID;
        private string _ifcReference;
        private string _ifcDrawingType;

        #endregion Private Members

        #region Public Members

        /// <summary>
        ///     Gets or sets the id
        /// </summary>
        /// <value>
        ///     The id
        /// </value>
        public Guid ID { get; set; }

        /// <summary>
        ///     This member is not used and is only here for backwards compatibility
        /// </summary>
        /// <value>
        ///     The calculation identifier
        /// </value>
        public Guid CalculationId { get; set; }

        /// <summary>
        ///     The item type is used to tell what kind of calculation item this is. This member is used internally when creating an instance
        ///     of <see cref="ICalculationItem"/>. The property is not used after that and is only here to improve performance under some circumstances.
        /// </summary>
        /// <remarks>
        ///     See <see cref="CalculationItemType"/> for valid values.
        /// </remarks>
        /// <value>
        ///     The type of the item.
        /// </value>
        public char ItemType { get; set; }

        /// <summary>
        ///     Gets or sets the custom identifier.
        /// </summary>
        /// <value>
        ///     The custom identifier.
        /// </value>
        public string CustomIdentifier
        {
            get => _customIdentifier;
            set
            {
                _customIdentifier = value;
                RaisePropertyChanged(() => CustomIdentifier);
            }
        }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                SendPropertyChanged("Name");
            }
        }

        /// <summary>
        ///     Gets the display name. This can be used for example in masks where the name should be displayed.
        /// </summary>
        /// <value>
        ///     The display name.
        /// </value>
        public virtual string DisplayName => $"{Name}";

        /// <summary>
        ///     Gets or sets the description.
        /// </summary>
        /// <value>
        ///     The description.
        /// </value>
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                SendPropertyChanged("Description");
                SendPropertyChanged("DisplayDescriptionText");
                SendPropertyChanged("DisplayDescriptionRtf");
                SendPropertyChanged("CombinedDescription");
            }
        }

        /// <summary>
        ///     A string that can be used in menus to display a string version of the item. You should override this method when you inherit from
        ///     <see cref="Item"/>.
        /// </summary>
        [JsonIgnore]
        public virtual string TooltipString => Name;

        /// <summary>
        ///     Gets or sets the unit.
        /// </summary>
        /// <value>
        ///     The unit.
        /// </value>
        public string Unit
        {
            get => _unit;
            set
            {
                if (value != _unit)
                {
                    _unit = value;
                    SendPropertyChanged("Unit");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the dimension.
        /// </summary>
        /// <value>
        ///     The Dimension.
        /// </value>
        public string Dimension
        {
            get => _dimension;
            set
            {
                if (value != _dimension)
                {
                    _dimension = value;
                    SendPropertyChanged("Dimension");
                }
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is template.
        ///     Template are used in the calculation item templates mask.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is template; otherwise, <c>false</c>.
        /// </value>
        public bool? IsTemplate
        {
            get => _isTemplate;
            set
            {
                _isTemplate = value;
                SendPropertyChanged("IsTemplate");
            }
        }

        /// <summary>
        ///     Shortcut for checking if this calculation item is a change group
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is change; otherwise, <c>false</c>.
        /// </value>
        public bool IsChange => ItemType == 'G' && ((IGroup)this).ItemSubType is ItemSubType.Change or ItemSubType.SubcontractorChange;

        /// <summary>
        ///     Arbitrary reference to another object or external resource. 
        ///     This can for examples be used to link to objects in external registers. 
        /// </summary>
        /// <value>
        ///     The origin identifier.
        /// </value>
        public Guid OriginID
        {
            get => _originId;
            set
            {
                if (value != _originId)
                {
                    _originId = value;
                    SendPropertyChanged("OriginID");
                }
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the <see cref="OriginID"/> refers to an element in the price bank.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [origin identifier is price bank]; otherwise, <c>false</c>.
        /// </value>
        public bool? OriginIDIsPriceBank
        {
            get => _originIdIsPriceBank;
            set
            {
                if (value != _originIdIsPriceBank)
                {
                    _originIdIsPriceBank = value;
                    SendPropertyChanged("OriginIDIsPriceBank");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the out edges, also called children.
        /// </summary>
        /// <value>
        ///     The out edges.
        /// </value>
        public ObservableCollection<Edge> OutEdges { get; protected set; }

        /// <summary>
        ///     Gets the in edges, also called parents.
        /// </summary>
        /// <value>
        ///     The in edges.
        /// </value>
        public ObservableCollection<Edge> InEdges { get; protected set; }

        /// <summary>
        ///     Gets the documents.
        /// </summary>
        /// <value>
        ///     The documents.
        /// </value>
        public ObservableCollection<Document> Documents { get; protected set; }

        /// <summary>
        ///     Gets the document links.
        /// </summary>
        /// <value>
        ///     The document links.
        /// </value>
        public ObservableCollection<DocumentLink> DocumentLinks { get; protected set; }

        /// <summary>
        ///     Returns <value>true</value> if <see cref="DocumentLinks"/> or <see cref="Documents"/> has items.
        /// </summary>
        public bool HasDocuments => DocumentLinks.Any() || Documents.Any();

        /// <summary>
        ///     Gets all selected <see cref="SelectedTag"/> for this <see cref="Item"/>
        /// </summary>
        /// <value>
        ///     The tags.
        /// </value>
        public ObservableCollection<SelectedTag> SelectedTags { get; protected set; }

        /// <summary>
        ///     Returns <c>true</c> if the item is a type of <see cref="IResource"/> and has a <see cref="IResource.IsPrecut"/> that is true.
        /// </summary>
        public bool IsResourceAndPrecut => this is IResource resource && (resource.IsPrecut ?? false);

        /// <summary>
        ///     Gets or sets the calculation settings instance that was used to create this calculation item. 
        ///     The value should be one instance of <see cref="ICalculationSettings"/>.
        /// </summary>
        /// <value>
        ///     <see cref="ICalculationSettings"/>.
        /// </value>
        public ICalculationSettings CalculationSettings { get; set; }

        #endregion Public Members

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="Item"/> class.
        /// </summary>
        /// <param name="itemType">Type of the item.</param>
        public Item(char itemType)
        {
            ItemType = itemType;
            InEdges = new ObservableCollection<Edge>();
            OutEdges = new ObservableCollection<Edge>();
            Documents = new ObservableCollection<Document>();
            DocumentLinks = new ObservableCollection<DocumentLink>();
            SelectedTags = new ObservableCollection<SelectedTag>();

            OutEdges.CollectionChanged += OutEdges_CollectionChanged;
        }

        #endregion Constructors

        #region Event Handlers

        /// <summary>
        ///     Handles the CollectionChanged event of the OutEdges control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OutEdges_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        #endregion Event Handlers

        #region Methods

        /// <summary>
        ///     Adds an OutEdge (a child item). Does nothing if the item is already added.
        /// </summary>
        /// <param name="edge"></param>
        /// <param name="triggerEvent"></param>
        public void AddOutEdge(Edge edge, bool triggerEvent = false)
        {
            var temp = _triggerEvent;
            _triggerEvent = triggerEvent;
            if (!OutEdges.Any(e => e.ID == edge.ID))
            {
                OutEdges.Add(edge);
            }
            _triggerEvent = temp;
        }

        /// <summary>
        ///     Resets the <see cref="FilteredEdges"/> property so that it will be re-filtered the next time it is accessed.
        /// </summary>
        /// <param name="recursive">if set to <c>true</c> [recursive].</param>
        public void ResetFilteredEdges(bool recursive = false)
        {
            _filteredEdges = null;
            RaisePropertyChanged(() => FilteredEdges);
            if (recursive)
            {
                foreach (var outEdge in OutEdges)
                {
                    outEdge.Target.ResetFilteredEdges(recursive);
                }
            }
        }

        #endregion Methods

        #region Virtual methods

        /// <summary>
        ///     Gets the quantity as a string. For example "30 kvm".
        /// </summary>
        /// <value>
        ///     The in edges source string.
        /// </value>
        public string InEdgesSourceString => this.GetInEdgesSourceString();

        /// <summary>
        ///     Returns <c>True</c> if this object is a <see cref="ICalculationPost"/> or <see cref="ICalculationResource"/> item and
        ///     has no <see cref="OutEdges"/> if the object is a <see cref="ICalculationPost"/> and no <see cref="ICalculationResource"/>
        ///     type has been defined as the <see cref="ICalculationResource.ResourceType"/>.
        ///     
        ///     If <see cref="ICalculationSales.ResourceSubType"/> is <see cref="ResourceSubType.Salary"/> and 
        ///     <see cref="ICalculationSettings.ProfitsAdvancedModeIsEnabled"/> is <c>true</c> then it will also check <see cref="OverrideAdvancedProfitRate"/>.
        /// </summary>
        /// <remarks>
        ///     This method was added for performance reasons, otherwise the UI should use <see cref="IsResource"/> and <see cref="IsPost"/> directly to 
        ///     determine if it should be possible to edit <see cref="Rate"/>.
        /// </remarks>
        /// <returns><c>True</c> if <see cref="Rate"/> can be edited, otherwise <c>false</c> </returns>
        public bool CanEditRate
        {
            get
            {
                if (!this.IsPost() && !this.IsResource())
                {
                    return false;
                }

                if (this.IsPost())
                {
                    if (OutEdges == null)
                    {
                        return true;
                    }

                    return !OutEdges.Any();
                }

                if (!this.IsSalary())
                {
                    return true;
                }

                if (CalculationSettings != null && !CalculationSettings.ProfitsAdvancedModeIsEnabled)
                {
                    return true;
                }

                return OverrideAdvancedProfitRate;
            }
        }

        public bool OverrideAdvancedProfitRate
        {
            get => _overrideAdvancedProfitRate;
            set
            {
                if (_overrideAdvancedProfitRate == value)
                {
                    return;
                }

                _overrideAdvancedProfitRate = value;

                RaisePropertyChanged(() => OverrideAdvancedProfitRate);
                RaisePropertyChanged(() => CanEditRate);
                RaisePropertyChanged(() => Rate);
            }
        }

        /// <summary>
        ///     Gets or sets the rate.
        /// </summary>
        /// <value>
        ///     The rate.
        /// </value>
        public double Rate
        {
            get => _rate;
            set
            {
                if (value == _rate)
                {
                    return;
                }

                OnRateChanging(_rate);
                _rate = value;
                SendPropertyChanged("Rate");
                OnRateChanged();
            }
        }

        private void OnRateChanging(double value) => _oldRateValue = Rate;

        private void OnRateChanged()
        {
            if (CalculationSettings == null)
            {
                return;
            }

            if (CalculationSettings.DoRateChangeEvent)
            {
                if (CalculationSettings.AutoCalculate)
                {
                }
            }
        }

        public void ForceSendRateChanged() => RaisePropertyChanged(() => Rate);

        /// <summary>
        ///     Gets or sets the profit.
        /// </summary>
        /// <value>
        ///     The profit.
        /// </value>
        public double? Profit
        {
            get => _profit;
            set
            {
                if (value != _profit)
                {
                    _profit = value;
                    SendPropertyChanged("Profit");
                }
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [optional].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [optional]; otherwise, <c>false</c>.
        /// </value>
        public bool Optional
        {
            get => _optional;
            set
            {
                if (value != _optional)
                {
                    _optional = value;
                    SendPropertyChanged("Optional");
                }
            }
        }

        public bool DefaultOptional
        {
            get => _defaultOptional;
            set
            {
                if (value != _defaultOptional)
                {
                    _defaultOptional = value;
                    SendPropertyChanged("DefaultOptional");
                }
            }
        }

        [JsonIgnore]
        IEnumerable<ICalculationEdge> IHaveOutEdges.OutEdges => OutEdges.OrderBy(e => e, new CalculationEdgeComparer());

        [JsonIgnore]
        IEnumerable<ICalculationEdge> IHaveInEdges.InEdges => InEdges;

        /// <summary>
        ///     Returns the sum of all quantities in <see cref="InEdges"/>
        /// </summary>
        public double SumQuantity => InEdges.Sum(d => d.QuantitySum);

        /// <summary>
        ///     Gets the filtered edges.
        /// </summary>
        /// <returns></returns>
        [JsonIgnore]
        public ObservableEnumerable<ICalculationEdge> FilteredEdges
        {
            get
            {
                if (_filteredEdges == null)
                {
                    GetFilteredEdges(CalculationSettings.Filter as CalculationItemFilter);
                }
                return _filteredEdges;
            }
        }

        private void GetFilteredEdges(CalculationItemFilter filter)
        {
            var em = new EdgeMatcher();
            _filteredEdges = em.GetFilteredEdges(this, _filteredEdges, filter);
        }

        public void AddRange<T>(ObservableCollection<T> col, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                if (!col.Contains(item))
                {
                    col.Add(item);
                }
            }
        }

        /// <summary>
        ///     Removes a subEdge 
        /// </summary>
        /// <param name="edge"></param>
        public void RemoveChild(ICalculationEdge edge)
        {
            foreach (var subItem in OutEdges.ToList())
            {
                if (subItem.ID == edge.ID)
                {
                    OutEdges.Remove(subItem);
                }
                else
                {
                    subItem.Target.RemoveChild(edge);
                }
            }
        }

        public void AddDocumentLink(DocumentLink link)
        {
            if (!DocumentLinks.Contains(link))
            {
                DocumentLinks.Add(link);
                RaisePropertyChanged(() => HasDocuments);
            }
        }

        public void RemoveDocumentLink(DocumentLink link)
        {
            if (DocumentLinks.Contains(link))
            {
                DocumentLinks.Remove(link);
                RaisePropertyChanged(() => HasDocuments);
            }
        }

        public void AddDocument(Document document)
        {
            if (!Documents.Contains(document))
            {
                Documents.Add(document);
                RaisePropertyChanged(() => HasDocuments);
            }
        }

        public void RemoveDocument(Document document)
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
        ///     Returns <c>True</c> if this instance has no selected tags, otherwise returns <c>false</c>.
        /// </summary>
        /// <value>
        ///     <c>true</c> if there are no selected tags; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool NoSelectedTags => !SelectedTags.Any();

        public void SendPropertyChangedNoSelectedTags() => RaisePropertyChanged(() => NoSelectedTags);

        public string IfcDrawingID
        {
            get => _ifcDrawingID;
            set
            {
                _ifcDrawingID = value;
                SendPropertyChanged("IfcDrawingID");
            }
        }

        public string IfcReference
        {
            get => _ifcReference;
            set
            {
                _ifcReference = value;
                SendPropertyChanged("IfcReference");
            }
        }

        public string IfcDrawingType
        {
            get => _ifcDrawingType;
            set
            {
                _ifcDrawingType = value;
                SendPropertyChanged("IfcDrawingType");
            }
        }

        #endregion Virtual methods

        #region Overrides

        /// <summary>
        ///     Converts the instance of the <see cref="Item"/> to <see cref="string"/> using the <see cref="ItemType"/> and <see cref="TooltipString"/> properties.
        /// </summary>
        /// <returns>
        ///     A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}: {1}", ItemType, TooltipString);
        }

        #endregion Overrides

        #region ICalculationItem

        private ItemSubType _itemSubType;

        ItemSubType ICalculationItem.ItemSubType
        {
            get => _itemSubType;
            set => _itemSubType = value;
        }

        [JsonIgnore]
        public ICalculation Calculation { get; set; }

        [JsonIgnore]
        public IEnumerable<ICalculationItem> Items { get; }

        [JsonIgnore]
        public IEnumerable<ITenderPost> TenderPosts { get; }

        public int? Floor { get; set; }

        public int? Counter { get; set; }

        public XElement NumberDetailsStorage { get; set; }

        public OriginType OriginType { get; set; }

        [JsonIgnore]
        public bool IsCarpenter { get; }

        public int AreaCalculationType { get; set; }

        [JsonIgnore]
        IEnumerable<ICalculationEdge> IHaveOutEdges.OrderedOutEdges => ((IHaveOutEdges)this).OutEdges;

        IEnumerable<ISelectedTag> IHaveTags.SelectedTags => SelectedTags;

        void ICalculationItem.AddOutEdge(ICalculationEdge edge, bool triggerEvent) => AddOutEdge((Edge)edge, triggerEvent);

        public string GetPostNumberPartValue(ZenvoriaMenuItemTypes type, bool trimZeros = false, bool ignoreIfTemplate = false)
        {
            return this is IHaveNumber hn ? NumberTool.GetPostNumberPartValue(hn, type, trimZeros, ignoreIfTemplate) : null;
        }

        public string GetPostNumberPartValue(NumberFormatType type, bool trimZeros = false, bool ignoreIfTemplate = false)
        {
            return this is IHaveNumber hn ? NumberTool.GetPostNumberPartValue(hn, type, trimZeros, ignoreIfTemplate) : null;
        }

        public NumberPart GetPostNumberPart(NumberFormatType type)
        {
            return this is IHaveNumber hn ? NumberTool.GetPostNumberPart(hn, type) : null;
        }

        public NumberPart GetPostNumberPart(ZenvoriaMenuItemTypes type, out int index)
        {
            index = -1;
            return this is IHaveNumber hn ? NumberTool.GetPostNumberPart(hn, type, out index) : null;
        }

        #endregion ICalculationItem

        #region IDisposable

        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (var edge in this.OutEdges)
                    {
                        edge.Target.Dispose(disposing);
                    }
                    OutEdges.CollectionChanged -= OutEdges_CollectionChanged;
                }

                OutEdges = null;
                InEdges = null;
                Description = null;

                disposedValue = true;
            }
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion IDisposable
    }

}
