/*
 * Shared base for numbered calculation items such as descriptions and posts, holding number, code,
 * classification identifiers, comments and candidate data, with most setters raising change
 * notification through SendPropertyChanged. Several values are derived from the surrounding graph:
 * quantity totals from InEdges, finish state from the ICanFinish targets of OutEdges, and the
 * trade and level numbers from NumberTool together with CalculationSettings. Description texts are
 * built lazily by the SetDisplayDescription extensions into paired Rtf/Text backing fields and
 * stay cached until ResetDisplayDescriptions clears some of them or RefreshDescriptions rebuilds
 * the external-comment pair. SetupPostPropertyChanged has to run once children are attached so
 * that their IsFinished changes reach this item, and Dispose detaches those handlers again.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;

namespace Qualeria.Calculation.Common.Fast.DTOs
{
  public abstract class FastItemWithNumber : FastItem, ICalculationItemWithNumber
  {
    [JsonIgnore] public override string DisplayName => $"{Number} {Name}";

    /// <summary>
    /// InEdges must hold at least one edge here, because First() throws on an empty sequence; the
    /// quantity is formatted with two decimals and separated from number and name by tabs.
    /// </summary>
    [JsonIgnore] public string QuantityDisplayText => $"{InEdges.First().QuantitySum:N2}\t{Number}\t{Name}";

    private string _number;
    public string Number { 
    
      get => _number; 
    
      set {

        // The tooltip is composed from Number, so a change also raises TooltipString; an equal
        // value raises nothing.
        if (value != _number) {
          _number = value;
          SendPropertyChanged(nameof(Number));
          RaisePropertyChanged(() => TooltipString);
        }
      } 
    }

    private string _code;
    public string Code {
      
      get => _code; 
      
      set { 
        if (value != Code) {
          _code = value; 
          SendPropertyChanged(nameof(Code)); 
        }
      } 
    }

    private CodeType? _codeType;
    public CodeType? CodeType {
      get => _codeType;
      set {
        if (value != _codeType) {
          _codeType = value;
          SendPropertyChanged(nameof(CodeType));
        }
      }
    }

    private CodeUserSelection _userSelection;
    /// <summary>
    /// Unlike the guarded setters, this one notifies on every assignment, even when the value is
    /// unchanged.
    /// </summary>
    public CodeUserSelection CodeUserSelection {
      get => _userSelection;
      set { 
        _userSelection = value;
        SendPropertyChanged(nameof(CodeUserSelection));
      } 
    }

    [JsonIgnore] public override string TooltipString => $"{Number} {Name}";

    private Guid? _buildingTypeID;
    public Guid? BuildingTypeID {
      get => _buildingTypeID;
      set {
        if (_buildingTypeID != value) {
          _buildingTypeID = value;
          SendPropertyChanged(nameof(BuildingTypeID));
        }
      }
    }


    private string _buildingPartNumber;
    public string BuildingPartNumber {
      get => _buildingPartNumber;
      set {
        if (_buildingPartNumber != value) {
          _buildingPartNumber = value;
          SendPropertyChanged(nameof(BuildingPartNumber));
        }
      }
    }

    private string _tradeNr;
    public string TradeNr {
      // In template mode a stored trade number wins unless it is empty or "0"; otherwise the
      // chapter part of the post number supplies the code, and the stored value serves only as
      // fallback when NumberTool finds no chapter part. Example: template mode with a stored "0"
      // skips the stored value and returns the chapter code.
      get { 
        if (CalculationSettings != null) {
          if (CalculationSettings.IsCalculationItemTemplates && !string.IsNullOrEmpty(_tradeNr) && _tradeNr != "0") {
            return _tradeNr;
          }
        }
        var chapterPart = NumberTool.GetPostNumberPart(this, NumberFormatType.Chapter);
        if (chapterPart == null) {
          return _tradeNr;
        }

        return chapterPart.Code;
      }
      set {
        if (_tradeNr != value) {
          _tradeNr = value;
          SendPropertyChanged(nameof(TradeNr));
        }
      }
    }

    public string TradeName { get; set; }

    private bool _isFinished;
    public bool IsFinished {
      // With any ICanFinish child the state is derived: true only when every such child is
      // finished, so the stored flag matters only for items without such children.
      get {
        if (OutEdges?.Any(i => i.Target is ICanFinish) == true)
          return OutEdges.Where(e => e.Target is ICanFinish).All(p => ((ICanFinish)p.Target).IsFinished);
        return _isFinished;
      }
      set {
        // Each child is updated with the relay handler detached, so child notifications do not
        // raise IsFinished on this item once per child during the loop; afterwards the aggregate
        // is read back through the getter.
        if (OutEdges.Any(i => i.Target is ICanFinish)) {
          foreach (var childItem in OutEdges.Where(i => i.Target is ICanFinish)) {
            ((INotifyPropertyChanged)childItem.Target).PropertyChanged -= post_PropertyChanged;
            ((ICanFinish)childItem.Target).IsFinished = value;
            ((INotifyPropertyChanged)childItem.Target).PropertyChanged += post_PropertyChanged;
          }
          _isFinished = IsFinished;
        } else {
          _isFinished = value;
        }

        // Raised once after all children have been updated.
        SendPropertyChanged(nameof(IsFinished));
      }
    }

    /// <summary>
    /// Writes the stored flag only, with no notification and no push to children; the getter still
    /// prefers the children's state when they exist.
    /// </summary>
    public virtual void SetFinishedValue(bool isFinished) {
      _isFinished = isFinished;
    }

    private NumberDetails _details;
    public NumberDetails NumberDetails {
      get => _details;
      set {
        _details = value;
        SendPropertyChanged(nameof(NumberDetails));
      }
    }

    private ItemSubType _itemSubType;
    public ItemSubType ItemSubType {
      get => _itemSubType;
      set {
        if (value != _itemSubType) {
          _itemSubType = value;
          SendPropertyChanged(nameof(ItemSubType));
        }
      }
    }

    /// <summary>
    /// Sums QuantitySumWithAddition over all incoming edges; with no edges the result is 0.
    /// </summary>
    public double QuantitySum => InEdges.Sum(i => i.QuantitySumWithAddition);

    private string _blueBeamID;
    public string BlueBeamID {
      get => _blueBeamID;
      set {
        _blueBeamID = value;
        SendPropertyChanged(nameof(BlueBeamID));
      }
    }

    private string _geometraID;
    public string GeometraID {
      get => _geometraID;
      set {
        _geometraID = value;
        SendPropertyChanged(nameof(GeometraID));
      }
    }

    private string _mesterPrisID;
    public string MesterPrisID {
      get => _mesterPrisID;
      set {
        _mesterPrisID = value;
        SendPropertyChanged(nameof(MesterPrisID));
      }
    }

    private string _factorTableID;
    public string FactorTableID {
      get => _factorTableID;
      set {
        _factorTableID = value;
        SendPropertyChanged(nameof(FactorTableID));
        // Also notifies IsGraduationEnabled so bound views re-read the graduation flag when the
        // factor table changes.
        SendPropertyChanged(nameof(IsGraduationEnabled));
      }
    }

    private bool _isGraduationEnabled;
    public bool IsGraduationEnabled {
      get => _isGraduationEnabled;
      set {
        _isGraduationEnabled = value;
        SendPropertyChanged(nameof(IsGraduationEnabled));
      }
    }

    public FastItemWithNumber(char itemType) : base(itemType) {
      SetupPropertyChanged();
    }

    private void SetupPropertyChanged() {
      
    }

    /// <summary>
    /// Subscribes to every non-null ICanFinish child; removing the handler first keeps a repeated
    /// call from subscribing it twice.
    /// </summary>
    internal void SetupPostPropertyChanged() {
      foreach (var child in OutEdges.Where(e => e.Target != null && e.Target is ICanFinish)) {
        ((INotifyPropertyChanged)child.Target).PropertyChanged -= post_PropertyChanged;
        ((INotifyPropertyChanged)child.Target).PropertyChanged += post_PropertyChanged;
      }
    }

    /// <summary>
    /// Relays only a child's IsFinished change, as an IsFinished change of this item, so views
    /// re-read the aggregated value.
    /// </summary>
    private void post_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      if (e.PropertyName == nameof(IsFinished))
        RaisePropertyChanged(() => IsFinished);
    }

    /// <summary>
    /// Rebuilds the external-comment and display caches unconditionally, passing true as the last
    /// argument where the lazy getters pass false.
    /// </summary>
    public void RefreshDescriptions() {
      this.SetDisplayDescriptionWithExternalComment(ref _displayDescriptionWithExternalCommentRtf, ref _displayDescriptionWithExternalCommentText, ref _displayDescriptionRtf, ref _displayDescriptionText, true);
    }

    /// <summary>
    /// Clears the combined Rtf and the display Rtf/Text caches so their next read rebuilds them;
    /// the external-comment caches and _combinedDescriptionText are left as they are.
    /// </summary>
    public void ResetDisplayDescriptions(bool sendPropertyChanged = false) {
      _combinedDescriptionRtf = null;
      _displayDescriptionText = null;
      _displayDescriptionRtf = null;

      if (sendPropertyChanged) {
        SendPropertyChanged(nameof(CombinedDescription));
        SendPropertyChanged(nameof(DisplayDescriptionText));
        SendPropertyChanged(nameof(DisplayDescriptionRtf));
      }
    }

    /// <summary>
    /// Each level number is null without settings; otherwise NumberTool extracts the part of this
    /// item's number for the matching MenuRoot level.
    /// </summary>
    [JsonIgnore] public string Level1Number => CalculationSettings == null ? null : NumberTool.GetPostNumberPartValue(this, CalculationSettings.MenuRoot.Level1, false, false);
    [JsonIgnore] public string Level2Number => CalculationSettings == null ? null : NumberTool.GetPostNumberPartValue(this, CalculationSettings.MenuRoot.Level2, false, false);
    [JsonIgnore] public string Level3Number => CalculationSettings == null ? null : NumberTool.GetPostNumberPartValue(this, CalculationSettings.MenuRoot.Level3, false, false);

    private string _userDescription;
    public string UserDescription {
      get => _userDescription;
      set {
        if (value != _userDescription) {
          _userDescription = value;
          SendPropertyChanged(nameof(UserDescription));
        }
      }
    }

    private string _externalComment;
    public string ExternalComment {
      get => _externalComment;
      set {
        if (value != _externalComment) {
          _externalComment = value;
          SendPropertyChanged(nameof(ExternalComment));
        }
      }
    }

    private string _internalComment;
    public string InternalComment {
      get => _internalComment;
      set {
        _internalComment = value;
        SendPropertyChanged(nameof(InternalComment));
      }
    }

    protected string _combinedDescriptionRtf;
    protected string _combinedDescriptionText;
    [JsonIgnore]
    public string CombinedDescription {
      get {
        // Built only while the Rtf cache is null or empty; an empty result is therefore rebuilt on
        // every read.
        if (string.IsNullOrEmpty(_combinedDescriptionRtf)) {
          this.SetDisplayDescription(ref _combinedDescriptionRtf, ref _combinedDescriptionText, true, false);
        }
        return _combinedDescriptionRtf;
      }
    }

    protected string _displayDescriptionWithExternalCommentRtf;
    [JsonIgnore]
    public string DisplayDescriptionWithExternalCommentRtf {
      get {
        // One builder call fills the external-comment pair and the display pair together, so
        // reading this property also primes the other three caches.
        if (string.IsNullOrEmpty(_displayDescriptionWithExternalCommentRtf)) {
          this.SetDisplayDescriptionWithExternalComment(ref _displayDescriptionWithExternalCommentRtf, ref _displayDescriptionWithExternalCommentText, ref _displayDescriptionRtf, ref _displayDescriptionText, false);
        }
        return _displayDescriptionWithExternalCommentRtf;
      }
    }

    protected string _displayDescriptionWithExternalCommentText;
    [JsonIgnore]
    public string DisplayDescriptionWithExternalCommentText {
      get {
        // Uses the same call as the Rtf getter, so whichever of the two is read first fills both.
        if (string.IsNullOrEmpty(_displayDescriptionWithExternalCommentText)) {
          this.SetDisplayDescriptionWithExternalComment(ref _displayDescriptionWithExternalCommentRtf, ref _displayDescriptionWithExternalCommentText, ref _displayDescriptionRtf, ref _displayDescriptionText, false);
        }
        return _displayDescriptionWithExternalCommentText;
      }
    }

    protected string _displayDescriptionRtf;
    [JsonIgnore]
    public string DisplayDescriptionRtf {
      get {
        // Rtf and Text share one builder call with flags true, true, while CombinedDescription
        // uses true, false on its own fields.
        if (string.IsNullOrEmpty(_displayDescriptionRtf)) {
          this.SetDisplayDescription(ref _displayDescriptionRtf, ref _displayDescriptionText, true, true);
        }
        return _displayDescriptionRtf;
      }
    }

    protected string _displayDescriptionText;
    [JsonIgnore]
    public string DisplayDescriptionText {
      get {
        if (string.IsNullOrEmpty(_displayDescriptionText)) {
          this.SetDisplayDescription(ref _displayDescriptionRtf, ref _displayDescriptionText, true, true);
        }
        return _displayDescriptionText;
      }
    }

    private string _ns3459ID;
    public string NS3459ID {
      get => _ns3459ID;
      set {
        if (value != _ns3459ID) {
          _ns3459ID = value;
          SendPropertyChanged(nameof(NS3459ID));
        }
      }
    }

    private string _codeRevision;
    public string CodeRevision {
      get => _codeRevision;
      set {
        if (value != _codeRevision) {
          _codeRevision = value;
          SendPropertyChanged(nameof(CodeRevision));
        }
      }
    }

    private string _codeName;
    public string CodeName {
      get => _codeName;
      set {
        if (value != _codeName) {
          _codeName = value;
          SendPropertyChanged(nameof(CodeName));
          // The combined description includes the code name, so views bound to it are told to
          // re-read.
          SendPropertyChanged(nameof(CombinedDescription));
        }
      }
    }

    private string _ns359Number;
    public string NS3459Number {
      get => _ns359Number;
      set {
        if (value != _ns359Number) {
          _ns359Number = value;
          SendPropertyChanged(nameof(NS3459Number));
        }
      }
    }

    private string _ns8360ID;
    public string NS8360ID {
      get => _ns8360ID;
      set {
        if (value != _ns8360ID) {
          _ns8360ID = value;
          SendPropertyChanged(nameof(NS8360ID));
        }
      }
    }

    private Guid? _candidateId;
    public Guid? CandidateID {
      get => _candidateId;
      set {
        _candidateId = value;
        SendPropertyChanged(nameof(CandidateID));
        // Price source and candidate flag depend on both candidate ids, so each id setter raises
        // both.
        SendPropertyChanged(nameof(PriceSource));
        SendPropertyChanged(nameof(HaveCandidate));
      }
    }

    private Guid? _candidateContactId;
    public Guid? CandidateContactID {
      get => _candidateContactId;
      set {
        _candidateContactId = value;
        SendPropertyChanged(nameof(CandidateContactID));
        SendPropertyChanged(nameof(PriceSource));
        SendPropertyChanged(nameof(HaveCandidate));
      }
    }
    /// <summary>
    /// True only when both the candidate and its contact id are set.
    /// </summary>
    [JsonIgnore] public bool HaveCandidate => CandidateID.HasValue && CandidateContactID.HasValue;
    /// <summary>
    /// Empty in the base; FastPost overrides it with a computed source.
    /// </summary>
    [JsonIgnore] public virtual string? PriceSource => string.Empty;
     

    public override void Dispose(bool disposing) {
      // When disposing, the relay handler is detached from every child target so children no
      // longer call back into this item.
      if (disposing) {
        if (OutEdges != null) {
          foreach (var child in OutEdges) {
            ((INotifyPropertyChanged)child.Target).PropertyChanged -= post_PropertyChanged;
          }
        }
      }
      // Text fields and description caches are cleared whether or not disposing is true, before
      // the base cleans up.
      _userDescription = null;
      _externalComment = null;
      _internalComment = null;
      _details = null;
      ResetDisplayDescriptions(false);
      base.Dispose(disposing);
    }
  }
}
