/*
 * Holds one cost estimate as a graph of FastItem nodes joined by FastEdge links that hang from
 * Root, plus lookup tables for documents, links, tags and formula references. It subscribes to
 * every registered item and edge. While AutoCalculate is on, changes to rates, options and profits
 * go to Calculator, and edge changes go to CommonEdgePropertyHandler. Two reverse indexes map an
 * item reference to the IDs of edges whose quantity formulas mention it, so a renumbering rewrites
 * exactly those formulas. CalculationSettings must be assigned before SetAllItems receives any
 * items, and ResetAllItemsWithNumber must run whenever the cached, number-sorted item list may be
 * out of date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using Qualeria.Calculation.Common.CalculationBuilder;
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Tags;
using TagAndObjectId = Qualeria.Calculation.Common.Tags.TagAndObjectId;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Utilities;
using Qualeria.Utilities.Interfaces;
using Newtonsoft.Json;
using QuickGraph;

namespace Qualeria.Calculation.Common.Fast.DTOs;

public class FastCalculation : NotifyObject,
                               IDisposable,
                               ICalculation,
                               ICalculationSettings,
                               IHaveTags,
                               IIdentifiable
{

    #region Properties

    /// <summary>
    /// The graph operations change these edge and item stores in place. SetAllEdges and SetAllItems
    /// also attach change handlers, while the public AllEdges and AllItems setters only replace the
    /// collection.
    /// </summary>
    private List<FastEdge>                          _allEdges;
    private IDictionary<Guid, FastItem>             _allItems;
    /// <summary>
    /// _allItemsWithNumber and _allEdgeSources are lazy caches. Each is built on first read and
    /// kept until cleared, so neither follows later edits by itself.
    /// </summary>
    private IEnumerable<ICalculationItemWithNumber> _allItemsWithNumber;
    private List<TagAndObjectId>                    _allSelectedTags;
    private List<ICalculationItemWithNumber>        _allEdgeSources;
    private FastCalculationSettings                 _settings;
    /// <summary>
    /// Resource cache kept alongside _allItems. SetAllItems, AddToResourceCache and RemoveEdge add
    /// or drop entries, and Resources and ResourcesByKind read from it.
    /// </summary>
    private List<IResource>                         _allResources;
    /// <summary>
    /// Backing fields for the explicit ICalculation members, reachable only through that interface.
    /// </summary>
    private ICalculationProject                     _owner;
    private ICalculationProject                     _project;
    private IUser                                   _createdBy;

    /// <summary>
    /// Fills QuantityDelta on the in-edges of every resource except salary and precut ones; a null
    /// IsPrecut counts as not precut. Salary and precut resources keep whatever deltas they already
    /// had.
    /// </summary>
    public static void SetQuantityDeltas(FastCalculation activeCalculation)
    {
        foreach (FastResource resource in activeCalculation.Root.Resources.Where(r => !r.IsSalary && !(r.IsPrecut ?? false)))
        {
            SetQuantityDeltaForResource(activeCalculation, resource);
        }
    }

    /// <summary>
    /// Clears QuantityToOrder and every in-edge QuantityDelta on all Root resources, including the
    /// salary and precut ones that SetQuantityDeltas skips, so it fully undoes a previous rounding
    /// pass.
    /// </summary>
    public static void ResetQuantityDeltas(FastCalculation fastCalculation)
    {
        foreach (FastResource resource in fastCalculation.Root.Resources)
        {
            resource.QuantityToOrder = null;


            foreach (FastEdge edge in resource.InEdges)
            {
                edge.QuantityDelta = null;
            }
        }
    }

    /// <summary>
    /// Spreads the gap between a resource's calculated consumption and the next whole number over
    /// its eligible in-edges. The gap is split evenly by edge count, and GetResourceQuantity then
    /// scales each share down by the quantities above the edge's source. Example: a consumption of
    /// 7.3 gives a gap of about 0.7, and with two eligible edges each share is 0.35 before scaling.
    /// </summary>
    public static void SetQuantityDeltaForResource(FastCalculation FastCalculation, FastResource resource, bool resetEdgesFirst = false)
    {
        if (resource?.InEdges == null)
        {
            return;
        }

        // Clearing the deltas before recalculating this resource means the gap below is measured
        // on a consumption computed with no deltas set.
        if (resetEdgesFirst)
        {
            if (resource.InEdges != null)
            {
                foreach (FastEdge edge in resource.InEdges)
                {
                    edge.QuantityDelta = null;
                }
            }

            Calculator.Calculate(resource, FastCalculation.Root, FastCalculation.CalculationSettings, true);
        }

        // Only edges that are not tied to an optional item and that carry a positive consumption
        // share the gap. The query is deferred, so Count and the loop each evaluate it again.
        var validEdges = resource?.InEdges.Where(e => !e.IsConnectedToOptional() &&
                                                      e.Consumption > 0);
        double? deltaConsumption = GetDeltaConsumption(resource);

        if (validEdges == null)
        {
            return;
        }

        int    edgeCount     = validEdges.Count();
        double dividByEdges  = (deltaConsumption / edgeCount) ?? 1;
        double dividedByEdge = dividByEdges;

        foreach (FastEdge edge in validEdges)
        {
            // Every eligible edge gets the same share, which GetResourceQuantity converts into a
            // per-unit quantity for that edge's source.
            edge.QuantityDelta = GetResourceQuantity(edge, dividedByEdge);
        }
    }

    /// <summary>
    /// Returns how much must be added to reach the next whole unit, or 0 when the resource can't be
    /// rounded up. Example: 7.3 gives about 0.7 (floating point) and 8.0 gives 0. The result is
    /// never null.
    /// </summary>
    private static double? GetDeltaConsumption(FastResource resource)
    {
        if (!resource.CanRoundUp())
        {
            return 0;
        }

        double consumption            = resource.ConsumptionCalculated;
        double deltaConsumptionCalc   = Math.Ceiling(consumption) - consumption;
        double? deltaConsumptionCalc2 = deltaConsumptionCalc.Equals(0) ? 0 : deltaConsumptionCalc;

        return deltaConsumptionCalc2;
    }

    /// <summary>
    /// Divides a consumption share by the quantity sums of up to two ancestor edges. It follows the
    /// first in-edge of the edge's source, then the first in-edge of that source's parent, and
    /// stops at root or group items. A zero or missing sum counts as 1. Example: share 0.35, parent
    /// edge QuantitySum 5, grandparent edge QuantitySum 2 gives 0.35 / (5 × 2) = 0.035. A null edge
    /// or a zero share returns 0.
    /// </summary>
    private static double GetResourceQuantity(ICalculationEdge edge, double consumption)
    {
        if (edge == null || consumption.Equals(0))
        {
            return 0;
        }

        double sumQuantitySum = 1;
        double extraQuantity  = 1;
        var    current        = edge.Source;

        if (!current.IsRoot() && !current.IsGroup())
        {
#pragma warning disable CS0618 // Type or member is obsolete
            // Only the first in-edge is followed, so for an item with several parents the result
            // depends on that one edge's QuantitySum.
            var parentEdge = current.InEdges.FirstOrDefault();
#pragma warning restore CS0618 // Type or member is obsolete

            if (parentEdge != null)
            {
                sumQuantitySum   = parentEdge.QuantitySum;
                ICalculationItem source = parentEdge.Source;

                if (source != null && !source.IsRoot() && !source.IsGroup())
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    var parentEdge2 = source.InEdges.FirstOrDefault();
#pragma warning restore CS0618 // Type or member is obsolete
                    // A missing grandparent edge yields 0 here, and the check below turns it back
                    // into 1.
                    extraQuantity = parentEdge2?.QuantitySum ?? 0;
                }
            }
        }

        if (sumQuantitySum.Equals(0))
        {
            sumQuantitySum = 1;
        }

        if (extraQuantity.Equals(0))
        {
            extraQuantity = 1;
        }

        return consumption / (sumQuantitySum * extraQuantity);
    }

    public Guid Id { get; set; }

    public Guid? ProjectId { get; set; }

    public string Name { get; set; }

    public DateTime? TenderDate { get; set; }

    public string Number { get; set; }

    public FastRoot Root { get; set; }

    /// <summary>
    /// The setter copies the sequence into a new list and turns null into an empty list, so
    /// AllEdges is never null after assignment. Unlike SetAllEdges, it attaches no
    /// Edge_PropertyChanged handlers.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<FastEdge> AllEdges
    {
        get => _allEdges;
        set => _allEdges = value?.ToList() ?? new List<FastEdge>();
    }

    /// <summary>
    /// The setter only swaps the dictionary. Handlers and the resource cache are wired by
    /// SetAllItems instead.
    /// </summary>
    [JsonIgnore]
    public IDictionary<Guid, FastItem> AllItems
    {
        get => _allItems;
        set => _allItems = value;
    }

    /// <summary>
    /// Built once from AllItems, keeping only numbered items sorted with PostNumberComparer, then
    /// cached. ResetAllItemsWithNumber drops the cache so the next read rebuilds it. If AllItems is
    /// null at the first read, an empty list is cached and kept.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<ICalculationItemWithNumber> AllItemsWithNumber
    {
        get
        {
            if (_allItemsWithNumber == null)
            {
                if (AllItems == null)
                {
                    _allItemsWithNumber = new List<ICalculationItemWithNumber>();
                }
                else
                {
                    _allItemsWithNumber = AllItems.Values.Where(i => i is ICalculationItemWithNumber)
                                                  .Cast<ICalculationItemWithNumber>().OrderBy(i => i.Number,
                                                                                              new
                                                                                                  PostNumberComparer
                                                                                                  ())
                                                  .ToList();
                }
            }

            return _allItemsWithNumber;
        }
    }

    /// <summary>
    /// As with AllEdges, the setter copies into a fresh list and maps null to empty, so
    /// AddSelectedTag and RemoveSelectedTag always have a list to change.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<TagAndObjectId> AllSelectedTags
    {
        get => _allSelectedTags;
        set => _allSelectedTags = value?.ToList() ?? new List<TagAndObjectId>();
    }

    [JsonIgnore]
    public IDictionary<Guid, List<FastDocument>> AllDocuments { get; set; }

    [JsonIgnore]
    public IDictionary<Guid, List<FastDocumentLink>> AllDocumentLinks { get; set; }

    [JsonIgnore]
    public IDictionary<Guid, List<FastNobbLink>> AllNobbLinks { get; set; }

    /// <summary>
    /// Reverse formula indexes. The key is the item reference text taken from a quantity formula,
    /// and the value is the IDs of edges whose formula mentions it. Price and cost properties go
    /// into AllReferencesToPrices and all other properties into AllReferencesToQuantities;
    /// MaintainReferenceKeys fills both.
    /// </summary>
    [JsonIgnore]
    public IDictionary<string, List<Guid>> AllReferencesToQuantities { get; set; }

    [JsonIgnore]
    public IDictionary<string, List<Guid>> AllReferencesToPrices { get; set; }

    /// <summary>
    /// Numbered sources of all edges, computed once from AllEdges on first read and then reused. An
    /// item with several out-edges appears once per edge.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<ICalculationItemWithNumber> AllEdgeSources
    {
        get
        {
            if (_allEdgeSources == null)
            {
                _allEdgeSources = AllEdges.Where(i => i.Source is ICalculationItemWithNumber)
                                          .Select(i => i.Source as
                                                           ICalculationItemWithNumber)
                                          .ToList();
            }
            return _allEdgeSources;
        }
    }

    /// <summary>
    /// Edges whose target has ItemType 'R' and, cast to IResource, has kind InternalSubContractor.
    /// The query is evaluated anew on every enumeration.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<ICalculationEdge> SubContractors => AllEdges.Where(e => e.Target.ItemType == 'R' && ((IResource)e.Target).Kind == ResourceKind.InternalSubContractor);

    [JsonIgnore]
    public IEnumerable<IResource> Resources => _allResources;

    /// <summary>
    /// Reads true when there are no settings. A write is dropped when there are no settings;
    /// otherwise it is stored and announced. Item_PropertyChanged checks this value before
    /// recalculating.
    /// </summary>
    [JsonIgnore]
    public bool AutoCalculate
    {
        get => CalculationSettings == null || CalculationSettings.AutoCalculate;
        set
        {
            if (CalculationSettings == null)
            {
                return;
            }

            CalculationSettings.AutoCalculate = value;
            SendPropertyChanged("AutoCalculate");
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Every collection starts empty, so later code can index without null checks. SetAllItems with
    /// an empty dictionary is fine here even though CalculationSettings is still null, because its
    /// loop body never runs.
    /// </summary>
    public FastCalculation()
    {
        _allResources            = new List<IResource>();
        AllDocuments             = new Dictionary<Guid, List<FastDocument>>();
        AllDocumentLinks         = new Dictionary<Guid, List<FastDocumentLink>>();
        AllSelectedTags          = Enumerable.Empty<TagAndObjectId>();
        AllNobbLinks             = new Dictionary<Guid, List<FastNobbLink>>();
        AllReferencesToPrices    = new Dictionary<string, List<Guid>>();
        AllReferencesToQuantities = new Dictionary<string, List<Guid>>();

        SetAllEdges(new List<FastEdge>());
        SetAllItems(new Dictionary<Guid, FastItem>());
    }

    /// <summary>
    /// Assigning settings hooks Calculation_PropertyChanged onto the new object, so a SortMode
    /// change there resets Root's filtered edges.
    /// </summary>
    public FastCalculationSettings CalculationSettings
    {
        get => _settings;
        set
        {
            _settings = value;
            if (value != null)
            {
                CalculationSettings.PropertyChanged += Calculation_PropertyChanged;
            }
            SendPropertyChanged("CalculationSettings");
        }
    }

    /// <summary>
    /// Target for the interface setters. It throws InvalidOperationException when no settings
    /// exist, whereas the interface getters fall back to a default.
    /// </summary>
    private FastCalculationSettings WritableSettings =>
        CalculationSettings ?? throw new InvalidOperationException("CalculationSettings is not initialized.");

    public List<FastDocument> ExportedDocuments { get; set; }

    public List<FastDocumentLink> ExportedDocumentLinks { get; set; }

    #endregion

    #region ICalculation

    ICalculationProject ICalculation.Owner
    {
        get => _owner;
        set => _owner = value;
    }

    ICalculationProject ICalculation.Project
    {
        get => _project;
        set => _project = value;
    }

    IUser ICalculation.CreatedBy
    {
        get => _createdBy;
        set => _createdBy = value;
    }

    /// <summary>
    /// Returns the live SubContractors query, so each enumeration reflects the edges as they are at
    /// that moment.
    /// </summary>
    IEnumerable<ICalculationEdge> ICalculation.SubContractors()
    {
        return SubContractors;
    }

    /// <summary>
    /// Setting Root through the interface casts to FastRoot, so any other IRoot implementation
    /// throws InvalidCastException.
    /// </summary>
    IRoot ICalculation.Root
    {
        get => Root;
        set => Root = (FastRoot)value;
    }

    #endregion

    #region ICalculationSettings

    /// <summary>
    /// Each explicit settings member reads through to CalculationSettings with a fallback when it
    /// is null (here ByOrder) and writes through WritableSettings.
    /// </summary>
    SortMode ICalculationSettings.SortMode
    {
        get => CalculationSettings?.SortMode ?? SortMode.ByOrder;
        set => WritableSettings.SortMode = value;
    }

    bool ICalculationSettings.UseTimeTariff
    {
        get => CalculationSettings?.UseTimeTariff ?? false;
        set => WritableSettings.UseTimeTariff = value;
    }

    bool ICalculationSettings.UseNewTimeTariff
    {
        get => CalculationSettings?.UseNewTimeTariff ?? false;
        set => WritableSettings.UseNewTimeTariff = value;
    }

    double ICalculationSettings.TimeAdditionTableSum
    {
        get => CalculationSettings?.TimeAdditionTableSum ?? 0;
        set => WritableSettings.TimeAdditionTableSum = value;
    }

    /// <summary>
    /// Members such as this one have no setter on the interface; they read through and give 0 when
    /// settings are missing.
    /// </summary>
    double ICalculationSettings.TimeTariffAdditionSum => CalculationSettings?.TimeTariffAdditionSum ?? 0;

    double? ICalculationSettings.ProfitSubContractor
    {
        get => CalculationSettings?.ProfitSubContractor;
        set => WritableSettings.ProfitSubContractor = value;
    }

    double? ICalculationSettings.ProfitSalary
    {
        get => CalculationSettings?.ProfitSalary;
        set => WritableSettings.ProfitSalary = value;
    }

    double? ICalculationSettings.ProfitMiscellaneous
    {
        get => CalculationSettings?.ProfitMiscellaneous;
        set => WritableSettings.ProfitMiscellaneous = value;
    }

    double? ICalculationSettings.ProfitMachine
    {
        get => CalculationSettings?.ProfitMachine;
        set => WritableSettings.ProfitMachine = value;
    }

    double? ICalculationSettings.ProfitMaterial
    {
        get => CalculationSettings?.ProfitMaterial;
        set => WritableSettings.ProfitMaterial = value;
    }

    double? ICalculationSettings.ProfitSupportingMaterial
    {
        get => CalculationSettings?.ProfitSupportingMaterial;
        set => WritableSettings.ProfitSupportingMaterial = value;
    }

    double? ICalculationSettings.ProfitFastener
    {
        get => CalculationSettings?.ProfitFastener;
        set => WritableSettings.ProfitFastener = value;
    }

    bool ICalculationSettings.ProfitsAdvancedModeIsEnabled
    {
        get => CalculationSettings?.ProfitsAdvancedModeIsEnabled ?? false;
        set => WritableSettings.ProfitsAdvancedModeIsEnabled = value;
    }

    int? ICalculationSettings.ProfitsAdvancedModeBuildingPart
    {
        get => CalculationSettings?.ProfitsAdvancedModeBuildingPart;
        set => WritableSettings.ProfitsAdvancedModeBuildingPart = value;
    }

    string ICalculationSettings.ProfitsAdvancedModeData
    {
        get => CalculationSettings?.ProfitsAdvancedModeData;
        set => WritableSettings.ProfitsAdvancedModeData = value;
    }

    double ICalculationSettings.Salary
    {
        get => CalculationSettings?.Salary ?? 0;
        set => WritableSettings.Salary = value;
    }

    double ICalculationSettings.SalaryPieceWork => CalculationSettings?.SalaryPieceWork ?? 0;

    string ICalculationSettings.SalaryCalculatorSettingsData
    {
        get => CalculationSettings?.SalaryCalculatorSettingsData;
        set => WritableSettings.SalaryCalculatorSettingsData = value;
    }

    SalaryCalculatorSettings ICalculationSettings.SalaryCalculatorSettings
    {
        get => CalculationSettings?.SalaryCalculatorSettings;
        set => WritableSettings.SalaryCalculatorSettings = value;
    }

    double ICalculationSettings.ReferenceServiceLife
    {
        get => CalculationSettings?.ReferenceServiceLife ?? 0;
        set => WritableSettings.ReferenceServiceLife = value;
    }

    double? ICalculationSettings.VAT
    {
        get => CalculationSettings?.VAT;
        set => WritableSettings.VAT = value;
    }

    CodeType ICalculationSettings.StandardCodeType
    {
        get => CalculationSettings?.StandardCodeType ?? CodeType.Unknown;
        set => WritableSettings.StandardCodeType = value;
    }

    NumberFormat ICalculationSettings.NumberFormat
    {
        get => CalculationSettings?.NumberFormat;
        set => WritableSettings.NumberFormat = value;
    }

    NumberFormat ICalculationSettings.NumberFormatElements
    {
        get => CalculationSettings?.NumberFormatElements;
        set => WritableSettings.NumberFormatElements = value;
    }

    MenuRoot ICalculationSettings.MenuRoot
    {
        get => CalculationSettings?.MenuRoot;
        set => WritableSettings.MenuRoot = value;
    }

    PriceIndex ICalculationSettings.PriceIndex
    {
        get => CalculationSettings?.PriceIndex;
        set => WritableSettings.PriceIndex = value;
    }

    bool? ICalculationSettings.UseIndexAdjustments
    {
        get => CalculationSettings?.UseIndexAdjustments;
        set => WritableSettings.UseIndexAdjustments = value;
    }

    bool ICalculationSettings.IsTemplate
    {
        get => CalculationSettings?.IsTemplate ?? false;
        set => WritableSettings.IsTemplate = value;
    }

    bool ICalculationSettings.IsCalculationItemTemplates
    {
        get => CalculationSettings?.IsCalculationItemTemplates ?? false;
        set => WritableSettings.IsCalculationItemTemplates = value;
    }

    bool ICalculationSettings.IsSharedCalculationItemTemplates
    {
        get => CalculationSettings?.IsSharedCalculationItemTemplates ?? false;
        set => WritableSettings.IsSharedCalculationItemTemplates = value;
    }

    bool ICalculationSettings.DoRateChangeEvent
    {
        get => CalculationSettings?.DoRateChangeEvent ?? false;
        set => WritableSettings.DoRateChangeEvent = value;
    }

    /// <summary>
    /// Falls back to true, like the public AutoCalculate getter, so a calculation without settings
    /// counts as auto-calculating.
    /// </summary>
    bool ICalculationSettings.AutoCalculate
    {
        get => CalculationSettings?.AutoCalculate ?? true;
        set => WritableSettings.AutoCalculate = value;
    }

    bool ICalculationSettings.IsCalculating
    {
        get => CalculationSettings?.IsCalculating ?? false;
        set => WritableSettings.IsCalculating = value;
    }

    /// <summary>
    /// Defaults to true when no settings exist, unlike most boolean members here, which default to
    /// false.
    /// </summary>
    bool ICalculationSettings.AllowSendPropertyChanged
    {
        get => CalculationSettings?.AllowSendPropertyChanged ?? true;
        set => WritableSettings.AllowSendPropertyChanged = value;
    }

    bool ICalculationSettings.IsPerformingBatchOperation
    {
        get => CalculationSettings?.IsPerformingBatchOperation ?? false;
        set => WritableSettings.IsPerformingBatchOperation = value;
    }

    double? ICalculationSettings.FreightClassAPercentage
    {
        get => CalculationSettings?.FreightClassAPercentage;
        set => WritableSettings.FreightClassAPercentage = value;
    }

    double? ICalculationSettings.FreightClassBPercentage
    {
        get => CalculationSettings?.FreightClassBPercentage;
        set => WritableSettings.FreightClassBPercentage = value;
    }

    double? ICalculationSettings.FreightClassCPercentage
    {
        get => CalculationSettings?.FreightClassCPercentage;
        set => WritableSettings.FreightClassCPercentage = value;
    }

    double? ICalculationSettings.FreightClassDPercentage
    {
        get => CalculationSettings?.FreightClassDPercentage;
        set => WritableSettings.FreightClassDPercentage = value;
    }

    ICalculationItemFilter ICalculationSettings.Filter
    {
        get => CalculationSettings?.Filter;
        set => WritableSettings.Filter = value;
    }

    bool ICalculationSettings.IsNS3459Quotation => CalculationSettings?.IsNS3459Quotation ?? false;

    string ICalculationSettings.NS3459Version
    {
        get => CalculationSettings?.NS3459Version;
        set => WritableSettings.NS3459Version = value;
    }

    string ICalculationSettings.NS3459ProjectId
    {
        get => CalculationSettings?.NS3459ProjectId;
        set => WritableSettings.NS3459ProjectId = value;
    }

    string ICalculationSettings.NS3459Currency
    {
        get => CalculationSettings?.NS3459Currency;
        set => WritableSettings.NS3459Currency = value;
    }

    string ICalculationSettings.NS3459ProjectName
    {
        get => CalculationSettings?.NS3459ProjectName;
        set => WritableSettings.NS3459ProjectName = value;
    }

    bool ICalculationSettings.IsPostCalculation => CalculationSettings?.IsPostCalculation ?? false;

    bool ICalculationSettings.IsElementCalculation => CalculationSettings?.IsElementCalculation ?? false;

    bool ICalculationSettings.IsProcessBased => CalculationSettings?.IsProcessBased ?? false;

    /// <summary>
    /// Without settings, the type reads as CalculationType.Post, the subtype as Default and the
    /// lock status as Open.
    /// </summary>
    CalculationType ICalculationSettings.Type
    {
        get => CalculationSettings?.Type ?? CalculationType.Post;
        set => WritableSettings.Type = value;
    }

    CalculationSubType ICalculationSettings.SubType
    {
        get => CalculationSettings?.SubType ?? CalculationSubType.Default;
        set => WritableSettings.SubType = value;
    }

    LockStatus ICalculationSettings.LockStatus
    {
        get => CalculationSettings?.LockStatus ?? LockStatus.Open;
        set => WritableSettings.LockStatus = value;
    }

    int? ICalculationSettings.PriceDecimalPrecision
    {
        get => CalculationSettings?.PriceDecimalPrecision;
        set => WritableSettings.PriceDecimalPrecision = value;
    }

    int? ICalculationSettings.QuantityDecimalPrecision
    {
        get => CalculationSettings?.QuantityDecimalPrecision;
        set => WritableSettings.QuantityDecimalPrecision = value;
    }

    int? ICalculationSettings.GrossFloorArea
    {
        get => CalculationSettings?.GrossFloorArea;
        set => WritableSettings.GrossFloorArea = value;
    }

    int? ICalculationSettings.NetFloorArea
    {
        get => CalculationSettings?.NetFloorArea;
        set => WritableSettings.NetFloorArea = value;
    }

    int? ICalculationSettings.NetFloorHeatedArea
    {
        get => CalculationSettings?.NetFloorHeatedArea;
        set => WritableSettings.NetFloorHeatedArea = value;
    }

    bool? ICalculationSettings.UsePlumberTariff
    {
        get => CalculationSettings?.UsePlumberTariff;
        set => WritableSettings.UsePlumberTariff = value;
    }

    double? ICalculationSettings.PlumberTariffPercent
    {
        get => CalculationSettings?.PlumberTariffPercent;
        set => WritableSettings.PlumberTariffPercent = value;
    }

    string ICalculationSettings.PlumberTariffData
    {
        get => CalculationSettings?.PlumberTariffData;
        set => WritableSettings.PlumberTariffData = value;
    }

    bool? ICalculationSettings.UseElectroTariff
    {
        get => CalculationSettings?.UseElectroTariff;
        set => WritableSettings.UseElectroTariff = value;
    }

    double? ICalculationSettings.ElectroTariffPercent
    {
        get => CalculationSettings?.ElectroTariffPercent;
        set => WritableSettings.ElectroTariffPercent = value;
    }

    string ICalculationSettings.ElectroTariffData
    {
        get => CalculationSettings?.ElectroTariffData;
        set => WritableSettings.ElectroTariffData = value;
    }

    string ICalculationSettings.EnvironmentalSettingsData
    {
        get => CalculationSettings?.EnvironmentalSettingsData;
        set => WritableSettings.EnvironmentalSettingsData = value;
    }

    string ICalculationSettings.TimeAdittionTableData
    {
        get => CalculationSettings?.TimeAdittionTableData;
        set => WritableSettings.TimeAdittionTableData = value;
    }

    double ICalculationSettings.TimeTariffAdditionShortLivedPieceWork
    {
        get => CalculationSettings?.TimeTariffAdditionShortLivedPieceWork ?? 0;
        set => WritableSettings.TimeTariffAdditionShortLivedPieceWork = value;
    }

    double ICalculationSettings.TimeTariffAdditionMissingSerialEffect
    {
        get => CalculationSettings?.TimeTariffAdditionMissingSerialEffect ?? 0;
        set => WritableSettings.TimeTariffAdditionMissingSerialEffect = value;
    }

    double ICalculationSettings.TimeTariffAdditionMissingRecurrence
    {
        get => CalculationSettings?.TimeTariffAdditionMissingRecurrence ?? 0;
        set => WritableSettings.TimeTariffAdditionMissingRecurrence = value;
    }

    double ICalculationSettings.TimeTariffAdditionMissingStandardProduct
    {
        get => CalculationSettings?.TimeTariffAdditionMissingStandardProduct ?? 0;
        set => WritableSettings.TimeTariffAdditionMissingStandardProduct = value;
    }

    double ICalculationSettings.TimeTariffAdditionTransportLargeMaterials
    {
        get => CalculationSettings?.TimeTariffAdditionTransportLargeMaterials ?? 0;
        set => WritableSettings.TimeTariffAdditionTransportLargeMaterials = value;
    }

    double ICalculationSettings.TimeTariffAdditionNonTariffWork
    {
        get => CalculationSettings?.TimeTariffAdditionNonTariffWork ?? 0;
        set => WritableSettings.TimeTariffAdditionNonTariffWork = value;
    }

    GeographicLocation ICalculationSettings.GeographicLocation
    {
        get => CalculationSettings?.GeographicLocation;
        set => WritableSettings.GeographicLocation = value;
    }

    #endregion

    #region IIDentifiable

    /// <summary>
    /// Maps the interface's ID onto Id, so both names read and write the same value.
    /// </summary>
    Guid IIdentifiable.ID
    {
        get => Id;
        set => Id = value;
    }

    #endregion

    #region IHaveTags

    /// <summary>
    /// True when the tag list is null or empty. A null list makes Any() yield null, which ?? turns
    /// into true.
    /// </summary>
    bool IHaveTags.NoSelectedTags => !AllSelectedTags?.Any() ?? true;

    /// <summary>
    /// Tags and SelectedTags return the same projection of AllSelectedTags.
    /// </summary>
    IEnumerable<ISelectedTag> IHaveTags.Tags => AllSelectedTags?.Select(t => t.SelectedTag) ?? Enumerable.Empty<ISelectedTag>();

    IEnumerable<ISelectedTag> IHaveTags.SelectedTags => AllSelectedTags?.Select(t => t.SelectedTag) ?? Enumerable.Empty<ISelectedTag>();

    #endregion

    /// <summary>
    /// Gets or sets the last modified. (read from Database - not used in calculations)
    /// </summary>
    /// <value>
    /// The last modified.
    /// </value>
    public DateTime? Modified { get; set; }

    /// <summary>
    /// Gets or sets the when this calculation was created (Read from Database - get not used in calculations)
    /// </summary>
    /// <value>
    /// The created.
    /// </value>
    public DateTime Created { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether use real project number for orders. 
    /// </summary>
    /// <value>
    ///   <c>true</c> if [use real project number for orders]; otherwise, <c>false</c>.
    /// </value>
    public bool UseRealProjectNumberForOrders { get; set; }

    /// <summary>
    /// Gets or sets the time addition table (in percent for each category)
    /// </summary>
    /// <value>
    /// The time addition table.
    /// </value>
    [JsonIgnore]
    public XElement TimeAdittionTable
    {
        // Parses the stored XML text on every read, so each call returns a new XElement. Editing
        // the returned element changes nothing until it is assigned back, and malformed stored
        // text makes XElement.Parse throw.
        get => CalculationSettings != null ? CalculationSettings.TimeAdittionTableData != null ? XElement.Parse(CalculationSettings.TimeAdittionTableData) : null : null;
        // Stores the element as XML text and stores null when given null. Without settings the
        // assignment is ignored.
        set
        {
            if (CalculationSettings != null)
            {
                CalculationSettings.TimeAdittionTableData = value != null ? value.ToString() : null;
            }
        }
    }

    /// <summary>
    ///     Gets or sets the description (read from Database and not used in calculations)
    /// </summary>
    /// <value>
    ///     The description.
    /// </value>
    [JsonIgnore]
    public string Description
    {
        // These settings-backed properties read null when there are no settings and ignore writes
        // in that case.
        get => CalculationSettings?.Description;
        set
        {
            if (CalculationSettings != null)
            {
                CalculationSettings.Description = value;
            }
        }
    }

    /// <summary>
    ///     Gets or sets the time tariff factor timber. (read from Database - not used in calculations - but used in
    ///     modification of tariff)
    /// </summary>
    /// <value>
    ///     The time addition timber.
    /// </value>
    [JsonIgnore]
    public double? TimeTariffFactorTimber
    {
        get => CalculationSettings?.TimeTariffFactorTimber;
        set
        {
            if (CalculationSettings != null)
            {
                CalculationSettings.TimeTariffFactorTimber = value;
            }
        }
    }

    /// <summary>
    ///     Gets or sets the time tariff factor masonry (read from Database - not used in calculations - but used in
    ///     modification of tariff).
    /// </summary>
    /// <value>
    ///     The time tariff factor masonry.
    /// </value>
    [JsonIgnore]
    public double? TimeTariffFactorMasonry
    {
        get => CalculationSettings?.TimeTariffFactorMasonry;
        set
        {
            if (CalculationSettings != null)
            {
                CalculationSettings.TimeTariffFactorMasonry = value;
            }
        }
    }

    /// <summary>
    ///     Gets or sets the type of the house.   (read from Database - not used in calculations)
    /// </summary>
    /// <value>
    ///     The type of the house.
    /// </value>
    [JsonIgnore]
    public string HouseType
    {
        get => CalculationSettings?.HouseType;
        set
        {
            if (CalculationSettings != null)
            {
                CalculationSettings.HouseType = value;
            }
        }
    }

    /// <summary>
    ///     Gets or sets the tender document number (read from Database - not used in calculations).
    /// </summary>
    /// <value>
    ///     The tender number.
    /// </value>
    [JsonIgnore]
    public string DrawingNo
    {
        get => CalculationSettings?.DrawingNo;
        set
        {
            if (CalculationSettings != null)
            {
                CalculationSettings.DrawingNo = value;
            }
        }
    }

    /// <summary>
    ///     Gets or sets the tender document date (read from Database - not used in calculations).
    /// </summary>
    /// <value>
    ///     The tender date.
    /// </value>
    [JsonIgnore]
    public DateTime? DrawingDate
    {
        get => CalculationSettings?.DrawingDate;
        set
        {
            if (CalculationSettings != null)
            {
                CalculationSettings.DrawingDate = value;
            }
        }
    }

    /// <summary>
    ///     Gets or sets the sales person ID from vCRM (read from Database - not used in calculations).
    /// </summary>
    /// <value>
    ///     The sales person ID.
    /// </value>
    public Guid? SalesPersonID { get; set; }

    /// <summary>
    ///     Gets or sets the building manager ID from vCRM (read from Database - not used in calculations).
    /// </summary>
    /// <value>
    ///     The building manager ID.
    /// </value>
    public Guid? BuildingManagerID { get; set; }

    /// <summary>
    ///     Gets or sets the last revised date (read from Database - not used in calculations).
    /// </summary>
    /// <value>
    ///     The last revised.
    /// </value>
    [JsonIgnore]
    public DateTime? LastRevised
    {
        get => CalculationSettings?.LastRevised;
        set
        {
            if (CalculationSettings != null)
            {
                CalculationSettings.LastRevised = value;
            }
        }
    }

    /// <summary>
    ///     Gets or sets the filepath of the calculation (not used internally at all)
    /// </summary>
    /// <value>
    ///     The filepath.
    /// </value>
    [JsonIgnore]
    public string Filepath
    {
        get => CalculationSettings?.Filepath;
        set
        {
            if (CalculationSettings != null)
            {
                CalculationSettings.Filepath = value;
            }
        }
    }

    /// <summary>
    ///     Gets or sets the filepath converted (not used internally at all)
    /// </summary>
    /// <value>
    ///     The filepath converted.
    /// </value>
    [JsonIgnore]
    public string FilepathConverted
    {
        get => CalculationSettings?.FilepathConverted;
        set
        {
            if (CalculationSettings != null)
            {
                CalculationSettings.FilepathConverted = value;
            }
        }
    }

    /// <summary>
    ///     Gets or sets the calculation items (read from Database - not used in calculations).
    /// </summary>
    /// <value>
    ///     The items.
    /// </value>
    public IEnumerable<ICalculationItem> Items => from i in AllItems select i.Value;

    /// <summary>
    /// Returns Root's direct out-edges in their existing order, without sorting, and leaves out
    /// targets whose ItemType is 'R'. Nested edges are not included.
    /// </summary>
    public ICalculationEdge[] GetAllEdgesOrdered()
    {
        ICalculationEdge[] lines = (from i in Root.OutEdges
                                    where i.Target.ItemType != 'R'
                                    select i).ToArray();
        return lines;
    }

    public string DatabaseVersion { get; set; }

    /// <summary>
    /// Elements and Posts are filtered views over AllItems by concrete type and are evaluated again
    /// on each enumeration.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<IElement> Elements => from i in AllItems.Values where i is FastElement select i as FastElement;

    [JsonIgnore]
    public IEnumerable<IPost> Posts => from i in AllItems.Values where i is FastPost select i as FastPost;

    [JsonIgnore]
    public double BasicTimeConsumption
    {
        // Passes only edges whose target ItemType is 'P' to Root, and yields 0 when Root is null.
        get { return Root?.GetBasicTimeConsumption(AllEdges?.Where(e => e.Target.ItemType == 'P')) ?? 0; }
    }

    /// <summary>
    ///     The number for the current menu item on level 1 (Only used in Online versions.
    /// </summary>
    /// <value>
    ///     The current level1 number.
    /// </value>
    [JsonIgnore]
    public String CurrentLevel1Number
    {
        // Null when there are no settings or no menu root; otherwise the menu root supplies its
        // current level-1 number. The level-2 and level-3 properties below follow the same
        // pattern.
        get
        {
            if (CalculationSettings?.MenuRoot == null)
            {
                return null;
            }

            return CalculationSettings.MenuRoot.GetCurrentLevel1Number();
        }
    }

    /// <summary>
    ///     The number for the current menu item on level 2 (Only used in Online versions.
    /// </summary>
    /// <value>
    ///     The current level2 number.
    /// </value>
    [JsonIgnore]
    public String CurrentLevel2Number
    {
        get
        {
            if (CalculationSettings?.MenuRoot == null)
            {
                return null;
            }

            return CalculationSettings.MenuRoot.GetCurrentLevel2Number();
        }
    }

    /// <summary>
    ///     The number for the current menu item on level 3 (Only used in Online versions.
    /// </summary>
    /// <value>
    ///     The current level3 number.
    /// </value>
    [JsonIgnore]
    public String CurrentLevel3Number
    {
        get
        {
            if (CalculationSettings?.MenuRoot == null)
            {
                return null;
            }

            return CalculationSettings.MenuRoot.GetCurrentLevel3Number();
        }
    }

    /// <summary>
    ///     Gets or sets the edges.
    /// </summary>
    /// <value>
    ///     The edges.
    /// </value>
    [JsonIgnore]
    public IEnumerable<ICalculationEdge> CalculationEdges => AllEdges;

    /// <summary>
    /// Casts to FastRoot like the interface setter, so a different IRoot type throws
    /// InvalidCastException.
    /// </summary>
    public void SetRoot(IRoot root)
    {
        Root = (FastRoot)root;
    }

    /// <summary>
    ///     Adds the reference keys.(Added to speed up adding reference keys for cloning)
    /// </summary>
    /// <param name="edge">The edge.</param>
    /// <param name="allItems">All items.</param>
    /// <param name="allReferencesToQuantities">All references to quantities.</param>
    /// <param name="allReferencesToPrices">All references to prices.</param>
    public static void AddReferenceKeys(IEdgesAndItem edge, IDictionary<Guid, FastItem> allItems,
        IDictionary<string, List<Guid>> allReferencesToQuantities, IDictionary<string, List<Guid>> allReferencesToPrices)
    {
        // All AddReferenceKeys overloads call MaintainReferenceKeys in add mode. The static forms
        // take the dictionaries as arguments, so they can fill indexes other than this instance's
        // own.
        MaintainReferenceKeys(edge.ID, edge.QuantityString, allItems, allReferencesToQuantities, allReferencesToPrices);
    }

    /// <summary>
    ///     Adds the reference keys.
    /// </summary>
    /// <param name="edge">The edge.</param>
    public void AddReferenceKeys(ICalculationEdge edge)
    {
        MaintainReferenceKeys(edge.ID, edge.QuantityString, AllItems, AllReferencesToQuantities, AllReferencesToPrices);
    }

    /// <summary>
    ///     Adds the reference keys.
    /// </summary>
    /// <param name="edgeId">The edge id.</param>
    /// <param name="quantityString">The quantity string.</param>
    public void AddReferenceKeys(Guid edgeId, string quantityString)
    {
        MaintainReferenceKeys(edgeId, quantityString, AllItems, AllReferencesToQuantities,
                              AllReferencesToPrices);
    }

    /// <summary>
    ///     Adds the reference keys.
    /// </summary>
    /// <param name="edge">The edge.</param>
    /// <param name="allItems">All items.</param>
    /// <param name="allReferencesToQuantities">All references to quantities.</param>
    /// <param name="allReferencesToPrices">All references to prices.</param>
    public static void AddReferenceKeys(ICalculationEdge edge, IDictionary<Guid, FastItem> allItems,
        IDictionary<string, List<Guid>> allReferencesToQuantities, IDictionary<string, List<Guid>> allReferencesToPrices)
    {
        MaintainReferenceKeys(edge.ID, edge.QuantityString, allItems, allReferencesToQuantities, allReferencesToPrices);
    }

    /// <summary>
    ///     Removes the reference keys.
    /// </summary>
    /// <param name="edgeId">The edge id.</param>
    /// <param name="quantityString">The quantity string.</param>
    public void RemoveReferenceKeys(Guid edgeId, string quantityString)
    {
        // Removal parses the formula the same way, so it must receive the formula text that was
        // indexed. Passing a changed formula would remove keys for the new references instead of
        // the old ones.
        MaintainReferenceKeys(edgeId, quantityString, AllItems, AllReferencesToQuantities,
                              AllReferencesToPrices, true);
    }

    /// <summary>
    /// Parses the formula with ExpressionBuilder and uses ParameterParser to split each
    /// item-reference parameter into an item reference and a property name. The edge ID is then
    /// added to or removed from the price or quantity index under that item reference. Example: an
    /// edge whose formula names one item's price and another item's quantity ends up listed under
    /// the first item in the price index and under the second in the quantity index.
    /// </summary>
    public static void MaintainReferenceKeys(Guid edgeId, string quantityString,
                                             IDictionary<Guid, FastItem> allItems,
                                             IDictionary<string, List<Guid>> allReferencesToQuantities,
                                             IDictionary<string, List<Guid>> allReferencesToPrices,
                                             bool removeKeys = false)
    {
        // Empty formulas and formulas without '[' hold no item references, so they return without
        // parsing.
        if (string.IsNullOrEmpty(quantityString))
        {
            return;
        }

        if (quantityString.IndexOf('[') < 0)
        {
            return;
        }

        var expressionBuilder = new ExpressionBuilder();

        var exprs = expressionBuilder.Create(quantityString);

        // Only parameter names starting with '[' count as item references; all other parameters
        // are ignored.
        foreach (ParameterExpression parameter in exprs.Parameters)
        {
            if (parameter.Name != null && parameter.Name.StartsWith("["))
            {                
                var itemAndProperty = ParameterParser.GetItemAndProperty(parameter.Name);

                if (ParameterParser.PropertyIsPriceOrCost(itemAndProperty.Item2))
                {
                    AddOrRemoveReferenceToDictionary(itemAndProperty.Item1, edgeId, allReferencesToPrices, removeKeys);
                }
                else
                {
                    AddOrRemoveReferenceToDictionary(itemAndProperty.Item1, edgeId, allReferencesToQuantities, removeKeys);
                }
            }
        }
    }

    /// <summary>
    /// Keeps each key's ID list free of duplicates. Adding creates the key when it is absent.
    /// Removing an ID that empties the list drops the key, and removing under a missing key does
    /// nothing. Example: {"A": [e1]} after removing e1 has no "A" key, and adding e1 twice leaves
    /// [e1].
    /// </summary>
    private static void AddOrRemoveReferenceToDictionary(string number, Guid id,
        IDictionary<string, List<Guid>> references, bool remove = false)
    {
        if (references.ContainsKey(number))
        {
            List<Guid> ids = references[number];
            if (remove)
            {
                if (ids.Any(a => a == id))
                {
                    ids.Remove(id);
                }

                if (!ids.Any())
                {
                    references.Remove(number);
                }
            }
            else
            {
                if (!ids.Any(a => a == id))
                {
                    ids.Add(id);
                }
            }
        }
        else
        {
            if (remove)
            {
                return;
            }

            var ids = new List<Guid> { id };
            references.Add(number, ids);
        }
    }

    /// <summary>
    ///     Updates the quantity strings with new reference. (Use this when number is changed)
    /// </summary>
    /// <param name="oldNumber">The old number.</param>
    /// <param name="newNumber">The new number.</param>
    public void UpdateQuantityStringsWithNewNumber(string oldNumber, string newNumber)
    {
        // An unchanged number leaves nothing to rewrite. Otherwise the price index and then the
        // quantity index are rewritten.
        if (oldNumber == newNumber)
        {
            return;
        }

        UpdateNumberReferenceUsedInFormulas(AllReferencesToPrices, oldNumber, newNumber);
        UpdateNumberReferenceUsedInFormulas(AllReferencesToQuantities, oldNumber, newNumber);
    }

    /// <summary>
    /// Finds every edge indexed under the old number, rewrites its formula text and registers the
    /// edge under the new number, then drops the old key. Empty numbers, or an old number that
    /// isn't indexed, leave everything unchanged.
    /// </summary>
    private void UpdateNumberReferenceUsedInFormulas(IDictionary<string, List<Guid>> references, string oldNumber,
        string newNumber)
    {
        if (string.IsNullOrEmpty(oldNumber) || string.IsNullOrEmpty(newNumber))
        {
            return;
        }

        if (!references.ContainsKey(oldNumber))
        {
            return;
        }

        foreach (var id in references[oldNumber])
        {
            // Each indexed ID costs a linear search over all edges. An ID whose edge no longer
            // exists is skipped, but it still loses its entry when the old key is removed below.
            FastEdge edge = AllEdges.FirstOrDefault(a => a.ID == id);

            if (edge != null && edge.HaveQuantityString)
            {
                // Rewrites every item reference in the formula whose item part is the old number.
                edge.QuantityString = ReplaceItemReference(edge.QuantityString, oldNumber, newNumber);
                AddOrRemoveReferenceToDictionary(newNumber, id, references);
            }
        }

        references.Remove(oldNumber);
    }

    private static string ReplaceItemReference(string quantityString, string oldNumber, string newNumber)
    {
        var exprs = new ExpressionBuilder().Create(quantityString);

        foreach (ParameterExpression parameter in exprs.Parameters)
        {
            if (parameter.Name != null && parameter.Name.StartsWith("[" + oldNumber) &&
                ParameterParser.GetItemAndProperty(parameter.Name).Item1 == oldNumber)
            {
                quantityString = quantityString.Replace(parameter.Name,
                    "[" + newNumber + parameter.Name.Substring(oldNumber.Length + 1));
            }
        }

        return quantityString;
    }

    /// <summary>
    ///     Formats all quantity string item references to use numbers. This the format used in POSTS
    /// </summary>
    public void FormatAllQuantityStringToNumbers()
    {
        // Converts every stored formula in place, edge by edge, from ID references to number
        // references.
        foreach (FastEdge edge in from edge in AllEdges where edge.HaveQuantityString select edge)
        {
            edge.QuantityString = FormatQuantityStringToNumbers(edge.QuantityString);
        }
    }

    /// <summary>
    ///     Formats the quantity string to show numbers rather than the ID.
    /// </summary>
    /// <param name="quanityString">The quanity string.</param>
    /// <returns></returns>
    public string FormatQuantityStringToNumbers(string quanityString)
    {
        // For each parameter starting with "[guid.", the item part is parsed as a Guid. For a
        // known item, "guid." followed by that text is replaced by the item's Number, or by its ID
        // in "N" format (32 hex digits, no hyphens) when the item has no number. Unparseable or
        // unknown IDs stay as they are.
        var expressionBuilder = new ExpressionBuilder();
        var exprs             = expressionBuilder.Create(quanityString);
 
        foreach (ParameterExpression parameter in exprs.Parameters)
        {
            if (parameter.Name != null && parameter.Name.StartsWith("[guid."))
            {
                var itemAndProperty = ParameterParser.GetItemAndProperty(parameter.Name);

                if (Guid.TryParse(itemAndProperty.Item1, out Guid itemId) && AllItems.ContainsKey(itemId))
                {
                    var item = AllItems[itemId];
                    string Number = item is IHaveNumber haveNumber ? haveNumber.Number : item.ID.ToString("N"); //in case of RESOURCES

                    quanityString = quanityString.Replace("guid." + itemAndProperty.Item1, Number);
                }
            }
        }

        return quanityString;
    }

    /// <summary>
    ///     Formats all quantity string item references to use Guid. 
    /// </summary>
    public void FormatAllQuantityStringToIds()
    {
        foreach (FastEdge edge in from edge in AllEdges where edge.HaveQuantityString select edge)
        {
            edge.QuantityString = FormatQuantityStringToIds(edge.QuantityString);
        }
    }

    /// <summary>
    ///     Formats the quantity string to show numbers rather than the ID.
    /// </summary>
    /// <param name="quanityString">The quanity string.</param>
    /// <returns></returns>
    public string FormatQuantityStringToIds(string quanityString)
    {
        // Does the reverse of FormatQuantityStringToNumbers, despite its summary. Item parts that
        // are neither guid references nor "parent" are matched by Number against
        // AllItemsWithNumber and replaced with "guid." plus the ID in "N" format. Because the
        // match uses the cached list, items added after the cache was built are not found until
        // ResetAllItemsWithNumber runs, and unmatched numbers stay as typed.
        var expressionBuilder = new ExpressionBuilder();
        var exprs             = expressionBuilder.Create(quanityString);

        foreach (ParameterExpression parameter in exprs.Parameters)
        {
            if (parameter.Name != null && parameter.Name.StartsWith("["))
            {
                var itemAndProperty = ParameterParser.GetItemAndProperty(parameter.Name);

                if (!itemAndProperty.Item1.StartsWith("guid.") && !itemAndProperty.Item1.Equals("parent"))
                {
                    var item = AllItemsWithNumber.FirstOrDefault(a => a.Number == itemAndProperty.Item1);

                    if (item != null)
                    {
                        var value = "guid." + item.ID.ToString("N");
                        quanityString = quanityString.Replace(itemAndProperty.Item1, value);
                    }
                }
            }
        }

        return quanityString;
    }

    /// <summary>
    ///     Gets the edges between.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="child">The child.</param>
    /// <returns></returns>
    public IEnumerable<ICalculationEdge> GetEdgesBetween(ICalculationItem parent, ICalculationItem child)
    {
        // Reads only the child's in-edges and matches the source by ID. It returns several edges
        // when the child hangs under the same parent more than once.
        return from i in child.InEdges where i.Source.ID == parent.ID select i;
    }

    /// <summary>
    /// Call this after items are added, removed or renumbered, so the next AllItemsWithNumber read
    /// rebuilds and re-sorts the list.
    /// </summary>
    public void ResetAllItemsWithNumber()
    {
        _allItemsWithNumber = null;
    }

    /// <summary>
    /// Uses the given list as the store without copying it and subscribes Edge_PropertyChanged on
    /// each edge. Edges added to the list later are not subscribed by this call.
    /// </summary>
    public void SetAllEdges(List<FastEdge> edges)
    {
        _allEdges = edges;

        foreach (FastEdge edge in edges)
        {
            edge.PropertyChanged += Edge_PropertyChanged;
        }
    }

    /// <summary>
    /// Uses the dictionary as the store, subscribes Item_PropertyChanged on each item and wires
    /// each numbered item's own post notifications. It also adds resources to the resource cache
    /// and sets each item's IsTemplate to the settings value. CalculationSettings must be set
    /// before a non-empty dictionary is passed, because IsTemplate is read from it.
    /// </summary>
    public void SetAllItems(IDictionary<Guid, FastItem> items)
    {
        _allItems = items;

        foreach (FastItem item in items.Values)
        {
            item.PropertyChanged += Item_PropertyChanged;
            if (item is FastItemWithNumber)
            {
                ((FastItemWithNumber)item).SetupPostPropertyChanged();
            }

            if (item is FastResource)
            {
                _allResources.Add(item as FastResource);
            }

            if (item.IsTemplate != CalculationSettings.IsTemplate)
            {
                item.IsTemplate = CalculationSettings.IsTemplate;
            }
        }
    }

    /// <summary>
    /// Adds the resource only when the cache doesn't already contain it, so repeated calls leave a
    /// single entry.
    /// </summary>
    public void AddToResourceCache(IResource resource)
    {
        if (!_allResources.Contains(resource))
        {
            _allResources.Add(resource);
        }
    }

    /// <summary>
    /// Iterates over a copy because RemoveEdge changes the collections the edges came from. Each
    /// edge is removed with full cleanup.
    /// </summary>
    internal void RemoveEdges(IEnumerable<FastEdge> edges)
    {
        foreach (FastEdge edge in edges.ToList())
        {
            RemoveEdge(edge, false);
        }
    }

    /// <summary>
    /// Detaches the edge from its source, its target, its handler and AllEdges. Unless
    /// removeEdgeOnly is set, it then cascades down the target's out-edges: a child reached only
    /// through this path is removed in the same mode, while a child with other parents only loses
    /// the connecting edge. Example: deleting a group edge whose child P has one parent and whose
    /// child R has two removes P from AllItems but keeps R under its other parent.
    /// </summary>
    public void RemoveEdge(ICalculationEdge edge, bool removeEdgeOnly)
    {
        // Matched by ID, so a different instance describing the same edge is accepted; unknown
        // edges are ignored.
        var fastEdge = (_allEdges.FirstOrDefault(i => i.ID == edge.ID));

        if (fastEdge != null)
        {
            fastEdge.PropertyChanged -= Edge_PropertyChanged;
            ((FastItem)fastEdge.Source).OutEdges.Remove(fastEdge);
            ((FastItem)fastEdge.Target).InEdges.Remove(fastEdge);
            _allEdges.Remove(fastEdge);

            ICalculationItem target = fastEdge.Target;

            //Used when deleting - to run cleanup only
            if (!removeEdgeOnly)
            {
                //Allow Duplicate posts ...
                if (target.IsTemplate ?? false)
                {
                    // A template post that still has other parents once this edge is gone is kept
                    // together with its subtree, so the same template post can appear in several
                    // places.
                    if (target.IsPost() && (fastEdge.Target != null &&
                                            fastEdge.Target.InEdges != null &&
                                            fastEdge.Target.InEdges.Count() > 0))
                    {
                        return;
                    }
                }

                if (target != null)
                {
                    foreach (ICalculationEdge edgeToRemove in target.OutEdges.ToList())
                    {
                        // Decided per child. At most one in-edge (this path's own) means the child
                        // is cleaned in the same mode; more than one means only the link is cut.
                        bool removeEdgeOnlyRecursive =
                            ((edgeToRemove.Target == null ||
                              (edgeToRemove.Target.InEdges == null ||
                               edgeToRemove.Target.InEdges.Count() <= 1))
                                ? removeEdgeOnly
                                : true);
                        RemoveEdge(edgeToRemove, removeEdgeOnlyRecursive);
                    }
                }
            }

            if (target != null)
            {
                // The item leaves AllItems and the resource cache only in full-removal mode, and
                // only once no edge points at it any more.
                if (!target.InEdges.Any() && !removeEdgeOnly)
                {
                    _allItems.Remove(target.ID);

                    if (fastEdge.Target.IsResource())
                    {
                        _allResources.Remove(fastEdge.Target as IResource);
                    }
                }

                // A change to an internal subcontractor's links re-announces SubContractors in
                // both modes.
                if (fastEdge.Target.IsResource() && ((IResource)target).Kind == ResourceKind.InternalSubContractor)
                {
                    RefreshSubcontractors();
                }
            }
        }
    }

    /// <summary>
    ///     Adds the selected tag.
    /// </summary>
    /// <param name="tag">The tag.</param>
    public void AddSelectedTag(ISelectedTag tag)
    {
        // Duplicates are detected by the selected tag's ID. The stored entry copies the group,
        // object and tag IDs from the tag as it is at the time it is added.
        if (!_allSelectedTags.Any(i => i.SelectedTag.ID == tag.ID))
        {
            _allSelectedTags.Add(new TagAndObjectId
            {
                AssignedTagId = tag.GroupAssignedTagID,
                GroupId = tag.AssignedTag.TagGroupID,
                ObjectId = tag.ObjectID,
                SelectedTag = tag,
                Tag = tag.AssignedTag.Tag
            });
        }
    }

    /// <summary>
    ///     Removes the selected tag.
    /// </summary>
    /// <param name="tag">The tag.</param>
    public void RemoveSelectedTag(ISelectedTag tag)
    {
        // Matches by selected tag ID, like AddSelectedTag; an unknown tag is ignored.
        TagAndObjectId oldTag = _allSelectedTags.FirstOrDefault(i => i.SelectedTag.ID == tag.ID);
        if (oldTag != null)
        {
            _allSelectedTags.Remove(oldTag);
        }
    }

    /// <summary>
    ///     Checks if calculation can set default option.
    /// </summary>
    /// <returns></returns>
    public bool CanCalculationItemSetDefaultOption(ICalculationItem item, ITag tag)
    {
        // Returns false when another item of the same ItemType is already both Optional and
        // DefaultOptional. When a tag is given, only items carrying that tag (matched by
        // AssignedTag.TagID) count. A null item is allowed.
        if (item == null)
        {
            return true;
        }

        // The queries are deferred and run only at others.Any() inside the try. A failing cast of
        // a tag to FastSelectedTag, or any other error, therefore ends in true.
        try
        {
            IEnumerable<ICalculationItem> others;

            if (tag != null)
            {
                others = from a in AllItems.Values
                    where a.ItemType == item.ItemType &&
                          a.Optional &&
                          a.DefaultOptional &&
                          a.ID != item.ID &&
                          a.Tags.Any(b => ((FastSelectedTag)b).AssignedTag.TagID == tag.ID)
                    select a;
            }
            else
            {
                others = from a in AllItems.Values
                    where
                        a.ItemType == item.ItemType &&
                        a.Optional &&
                        a.DefaultOptional &&
                        a.ID != item.ID
                    select a;
            }

            if (others.Any())
            {
                return false;
            }
        }
        catch
        {
            return true;
        }

        return true;
    }

    /// <summary>
    ///     Resets the dirty.
    /// </summary>
    ///
    public void ResetDirty()
    {
        // Clears the flags that GetDirtyEdges and GetDirtyItems read, on every edge and every
        // item.
        foreach (FastEdge edge in _allEdges)
        {
            edge.IsDirty = false;
        }

        foreach (var item in AllItems)
        {
            item.Value.IsDirty = false;
        }
    }


    public void RefreshSubcontractors()
    {
        // Raises the change notice for SubContractors through an expression, so listeners re-read
        // the query.
        RaisePropertyChanged(() => SubContractors);
    }

    /// <summary>
    ///     Gets the dirty edges.
    /// </summary>
    /// <returns></returns>
    public IEnumerable<ICalculationEdge> GetDirtyEdges()
    {
        // Deferred query over the live edge list. It reflects the dirty flags when it is
        // enumerated, not when it is returned; GetDirtyItems below behaves the same way.
        IEnumerable<FastEdge> edges = from e in _allEdges where e.IsDirty select e;
        return edges;
    }

    /// <summary>
    ///     Gets the dirty items.
    /// </summary>
    /// <returns></returns>
    public IEnumerable<ICalculationItem> GetDirtyItems()
    {
        IEnumerable<FastItem> items = from i in (AllItems.Select(i => i.Value))
                                      where i.IsDirty
                                      select i;
        return items;
    }

    /// <summary>
    ///     Gets the item with the specified id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns></returns>
    public ICalculationItem GetItem(Guid id)
    {
        // Root is matched by its ID before the AllItems lookup. An unknown ID returns null instead
        // of throwing.
        if (id == Root.ID)
        {
            return Root;
        }

        if (!AllItems.ContainsKey(id))
        {
            return null;
        }

        return AllItems[id];
    }

    /// <summary>
    ///     All resources by kind.
    /// </summary>
    /// <param name="resourceKind">Kind of the resource.</param>
    /// <returns></returns>
    public IEnumerable<IResource> ResourcesByKind(ResourceKind resourceKind)
    {
        // Iterator over the resource cache, so nothing runs until enumeration and each enumeration
        // filters again.
        IEnumerable<IResource> resources = from r in Resources where r.Kind == resourceKind select r;

        foreach (IResource resource in resources)
        {
            yield return resource;
        }
    }

    /// <summary>
    ///     Calculates the salary.
    /// </summary>
    public void CalculateSalary(double newSalary, bool recalculate = true)
    {
        // Sets the rate of every hour-based salary resource to newSalary and, by default, then
        // recalculates from Root.
        if (Root == null)
        {
            return;
        }

        var salaries = ResourcesByKind(ResourceKind.Salary);

        if (!salaries.Any())
        {
            return;
        }

        // Item_PropertyChanged recalculates on Rate changes only while AutoCalculate is true, so
        // switching it off keeps the loop from starting one calculation per resource. Its earlier
        // value is restored afterwards.
        bool previousAutoCalculate = AutoCalculate;
        AutoCalculate = false; 

        try
        {
            bool advcancedIsActive = CalculationSettings.ProfitsAdvancedModeIsEnabled;

            foreach (var salary in salaries)
            {
                if (salary?.Unit.UnitIsHours() ?? false)
                {
                    // A resource that overrides the advanced profit rate keeps its rate while advanced
                    // mode is on and takes newSalary when it is off. All other hour-based salaries
                    // always take newSalary.
                    if (salary.OverrideAdvancedProfitRate)
                    {
                        if (!advcancedIsActive)
                        {
                            salary.Rate = newSalary;
                        }
                    }
                    else
                    {
                        salary.Rate = newSalary;
                    }
                }
            }
        }
        finally
        {
            AutoCalculate = previousAutoCalculate;
        }

        if (recalculate)
        {
            // One full pass from Root replaces the per-item recalculations suppressed above. When
            // recalculate is false, the caller must run it.
            Calculator.Calculate(Root, Root, CalculationSettings, true);
        }
    }

    #region Export ...

    /// <summary>
    ///     Adds the item.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <param name="items">The items.</param>
    private void AddItem(ICalculationItemWithNumber item, List<ICalculationItemWithNumber> items)
    {
        // Flattens one numbered item into export lines. A post is added itself. An element is
        // added whole when IsBeElement holds and its user-selected code is valid; otherwise its
        // direct children are added, one level deep. A group is walked recursively, and items of
        // any other kind add nothing.
        if (item == null)
        {
            return;
        }

        if (item.IsPost())
        {
            items.Add(item);
        }
        else if (item.IsElement())
        {
            if (item.IsBeElement() && ((IHaveCode)item).CodeUserSelection.IsValid)
            {
                items.Add(item);
            }
            else
            {
                items.AddRange(item.OrderedOutEdges.Select(i => i.Target as ICalculationItemWithNumber));
            }
        }
        else if (item.IsGroup())
        {
            foreach (ICalculationItemWithNumber child in item.OrderedOutEdges.Select(i => i.Target as
                                                                                         ICalculationItemWithNumber))
            {
                if (child != null)
                {
                    AddItem(child, items);
                }
            }
        }
    }

    /// <summary>
    /// Builds a new flattened list on every read. It starts from Root's ordered edges whose targets
    /// have ItemType 'E', 'P', 'D' or 'G' and expands each target through AddItem.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<ICalculationItemWithNumber> CalculationItemsForExport2012
    {
        get
        {
            var results = new List<ICalculationItemWithNumber>();
            foreach (ICalculationEdge edge in Root.OrderedEdges.Where(i => i.Target.ItemType == 'E' ||
                                                                           i.Target.ItemType == 'P' ||
                                                                           i.Target.ItemType == 'D' ||
                                                                           i.Target.ItemType == 'G'))
            {
                AddItem(edge.Target as ICalculationItemWithNumber, results);
            }

            return results;
        }
    }

    /// <summary>
    /// Yields lazily and walks the graph again on every enumeration. Elements give their direct
    /// children; groups give their children, with element children expanded one more level; other
    /// items give themselves. Unlike the list-building export property above, it follows nesting at
    /// most two levels and does not recurse into nested groups.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<ICalculationItemWithNumber> CalculationItemsForExport2009
    {
        get
        {
            foreach (ICalculationEdge edge in Root.OrderedEdges.Where(i => i.Target.ItemType == 'E' ||
                                                                          i.Target.ItemType == 'P' ||
                                                                          i.Target.ItemType == 'D' ||
                                                                          i.Target.ItemType == 'G'))
            {
                if (edge.Target is IElement)
                {
                    foreach (ICalculationEdge subEdge in edge.Target.OrderedOutEdges)
                    {
                        yield return subEdge.Target as ICalculationItemWithNumber;
                    }
                }
                else if (edge.Target.IsGroup())
                {
                    if (edge.Target is ICalculationItemWithNumber parent)
                    {
                        foreach (ICalculationEdge subEdge in parent.OrderedOutEdges)
                        {
                            if (subEdge.Target is IElement)
                            {
                                foreach (ICalculationEdge subSubEdge in subEdge.Target.OrderedOutEdges)
                                {
                                    yield return subSubEdge.Target as IPost;
                                }
                            }
                            else
                            {
                                yield return subEdge.Target as ICalculationItemWithNumber;
                            }
                        }
                    }
                }
                else
                {
                    yield return edge.Target as ICalculationItemWithNumber;
                }
            }
        }
    }

    #endregion

    #region PropertyChanged

    /// <summary>
    /// Recalculates from the changed item, but only for the listed property names and only while
    /// AutoCalculate is on.
    /// </summary>
    public void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Rate" ||
            e.PropertyName == "Optional" ||
            e.PropertyName == "Profit" ||
            e.PropertyName == "VATExemption" ||
            e.PropertyName == "TariffFactor" ||
            e.PropertyName == "IsGraduationEnabled")
        {
            if (AutoCalculate)
            {
                // The template flag comes from Root's settings, while this calculation's
                // CalculationSettings is passed to the calculator. Item-template calculations run
                // as non-regular.
                var isRegularCalculation = Root.CalculationSettings.IsCalculationItemTemplates ? false : true;
                Calculator.Calculate(sender as ICalculationItem, Root, CalculationSettings, isRegularCalculation);
            }
        }
    }

    /// <summary>
    ///     Edges the property changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
    public void Edge_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // IsSelected and IsExpanded changes are ignored. Every other edge change goes to
        // CommonEdgePropertyHandler together with the current indexes and the numbered item list.
        if (e.PropertyName == "IsSelected" || e.PropertyName == "IsExpanded")
        {
            return;
        }

        var edge = sender as ICalculationEdge;
        CommonEdgePropertyHandler.HandleEdgePropertyChanged(CalculationSettings, Root, AllEdges, AllItemsWithNumber,
                                                            AllReferencesToQuantities, AllReferencesToPrices, edge, e);

        // An Order change outside a batch operation also resets the source item's filtered edges
        // so they are derived again; during a batch the reset is skipped.
        if (e.PropertyName != "SalesPrice" &&
            edge != null &&
            e.PropertyName == "Order" &&
            !CalculationSettings.IsPerformingBatchOperation)
        {
            ((FastItem)edge.Source).ResetFilteredEdges();
        }
    }

    private void Calculation_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only SortMode changes matter here, and only once a Root exists.
        if (e.PropertyName == "SortMode" && Root != null)
        {
            Root.ResetFilteredEdges();
        }
    }

    #endregion

    #region Dispose

    private bool _isDisposed;

    /// <summary>
    /// Finalizes an instance of the <see cref="FastCalculation"/> class.
    /// </summary>
    ~FastCalculation()
    {
        // Passes false, on which Dispose(bool) returns at once, so finalization releases nothing.
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs once and only from Dispose(). It detaches handlers and drops the cached bytes of
    /// documents, document links and the documents behind AllNobbLinks. It then disposes Root and
    /// empties and nulls the collections. Any exception is logged and swallowed, and _isDisposed
    /// then stays false, so a later Dispose call tries again.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (_isDisposed || !disposing)
        {
            return;
        }

        try
        {
            if (_allResources != null)
            {
                _allResources.Clear();
                _allResources = null;
            }

            // Handlers are removed before the collections are cleared, so the events of items and
            // edges no longer hold references back to this calculation.
            if (AllEdges != null)
            {
                foreach (FastEdge e in AllEdges)
                {
                    e.PropertyChanged -= Edge_PropertyChanged;
                }
            }

            if (AllItems != null)
            {
                foreach (FastItem item in AllItems.Values)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }
                AllItems.Clear();
            }

            if (AllDocuments != null)
            {
                foreach (var document in AllDocuments.SelectMany(i => i.Value))
                {
                    document.ResetBytes();
                }
                AllDocuments.Clear();
            }

            if (AllDocumentLinks != null)
            {
                foreach (FastDocumentLink link in AllDocumentLinks.SelectMany(i => i.Value))
                {
                    link.ResetBytes();
                }
                AllDocumentLinks.Clear();
            }

            if (AllNobbLinks != null)
            {
                foreach (var document in AllNobbLinks.SelectMany(i => i.Value))
                {
                    if (((FastNobbDoc)document.NobbDoc)?.Document != null)
                    {
                        ((FastNobbDoc)document.NobbDoc).Document.ResetBytes();
                    }
                }
                AllNobbLinks.Clear();
            }

            if (Root != null)
            {
                Root.Dispose();
            }

            AllDocumentLinks = null;
            AllDocuments = null;
            // Because these go through the property setters, AllEdges and AllSelectedTags become
            // empty lists, not null, while AllItems and the document dictionaries become null.
            AllEdges = null;
            AllItems = null;
            AllNobbLinks = null;
            AllSelectedTags = null;

            _isDisposed = true;
        }
        catch (Exception exc)
        {
            FileUtils.LogError(exc, "Qualeria");
        }
    }
    #endregion
}
