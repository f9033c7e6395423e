/*
 * Models one edge of a calculation graph, linking a Source item to a Target item and carrying that
 * link's quantities, costs, sales prices, time consumption, GWP and weight, along with tree-view
 * state. Most setters store a value only when it differs and then raise change notifications
 * through DirtyNotifier, also for the computed properties that depend on it, such as Profit,
 * HasQuantityAmendment or HaveCarpenterTariff. Several members (IsOptional, Rate, Level,
 * IsTariffEdge, IsTargetShared) read or write the Target item instead of the edge, so Target
 * should be assigned before they are used. QuantitySum, QuantitySumWithAddition, TimeAddition and
 * the Rate getter come from extension methods on the edge. For JSON, the internal Optional
 * property carries the edge's own optional flag in place of IsOptional.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Utilities;
using Newtonsoft.Json;
using QuickGraph;
using System.Linq.Expressions;
using Calculator = Qualeria.Calculation.Common.Utils.Calculator;

namespace Qualeria.Calculation.Common.Fast.DTOs
{
    /// <summary>
    /// Json.NET writes $id/$ref markers for this type, so an edge reached from several items is
    /// serialized once and restored as a single shared instance.
    /// </summary>
    [JsonObject(IsReference = true)]
    public class FastEdge : DirtyNotifier, ICalculationEdge
    {
        private bool _consumptionIsLocked = false;

        private int? _order;
        private double _quantity;
        private double? _quantityAmendment;
        private double? _quantityZenvoria;
        private double? _quantityTariff;
        /// <summary>
        /// Backing field for QuantityDelta; the setter stores every value, including equal ones.
        /// </summary>
        private double? _quantityDelata;
        private string _quantityString = "";

        private double _fullCost;
        private double _materialCost;
        private double _subcontractorCost;
        private double _salaryCost;
        private double _gwp;
        private double _gwpHeated;
        private double _weight;
        private double _unitFullCost;

        // Value that is the sum of the edge multiplied with the number of times the post on the edge is created
        private double _salesPriceGross;
        // The value of the edge itself
        private double _unitSalesPriceGross;
        // Value sent to an offer, with margin/markup 
        private double _salesPrice;

        private double _unitSalesPrice;

        private double _consumption;
        private double _timeConsumption;
        private double _timeConsumptionGross;
        private double _unitTimeConsumption;

        private double? _capasity;

        private bool _isExpanded = false;
        private bool _isSelected = false;
        private bool _isOptional = false;
        private float? _factor;
        private string _tariffData;

        public Guid ID { get; set; }

        /// <summary>
        /// Reads straight through Source and Target, so both must be set; with a null item these
        /// getters throw NullReferenceException.
        /// </summary>
        public Guid SourceID { get { return Source.ID; } }
        public Guid TargetID { get { return Target.ID; } }

        public Guid? ConnectedCalculationItemId { get; set; }
        public bool IsTariffEdge
        {
            get
            {
                // Counts as a tariff edge only when the target is a Tariff item and a connected
                // item id is set; a null id and Guid.Empty both count as not connected.
                if (Target?.ItemSubType == ItemSubType.Tariff)
                {
                    return (ConnectedCalculationItemId ?? Guid.Empty) != Guid.Empty;
                }
                return false;
            }
        }

        public bool ConsumptionIsLocked
        {
            get => _consumptionIsLocked;
            // No equality check here, so assigning the same value still raises a notification.
            set
            {
                _consumptionIsLocked = value;
                SendPropertyChanged(nameof(ConsumptionIsLocked));
            }
        }

        public ICalculationItem Source { get; set; }

        public ICalculationItem Target { get; set; }

        public int? Order
        {
            get => _order;
            set
            {
                // Nullable comparison: null to null is no change, while null to 0 is a change and
                // notifies.
                if (_order == value)
                {
                    return;
                }
                _order = value;
                SendPropertyChanged(nameof(Order));
            }
        }

        public bool IncludeInReport { get; set; }

        public double Quantity
        {
            get => _quantity;
            set
            {
                // A value is stored only when Calculator.IsNotEqual reports it as different;
                // otherwise nothing is written and no listener is notified.
                if (Calculator.IsNotEqual(_quantity, value))
                {
                    _quantity = value;
                    SendPropertyChanged(nameof(Quantity));
                    // Dependent read-only properties are re-announced so bound views read them
                    // again after the quantity moves.
                    RaisePropertyChanged((() => HaveQuantityString));
                    RaisePropertyChanged((() => QuantitySum));
                    RaisePropertyChanged(() => HaveCarpenterTariff);
                    RaisePropertyChanged((() => QuantityDelta));
                }
            }
        }

        public double? QuantityAmendment
        {
            get => _quantityAmendment;
            set
            {
                // Null and 0 are compared as 0, so switching between them is ignored and leaves
                // the old value (a null stays null, a 0 stays 0).
                if (Calculator.IsNotEqual(_quantityAmendment ?? 0, value ?? 0))
                {
                    _quantityAmendment = value;
                    SendPropertyChanged(nameof(QuantityAmendmentPercentage));
                    SendPropertyChanged(nameof(QuantityAmendment));
                    SendPropertyChanged(nameof(HasQuantityAmendment));
                }
            }
        }

        public double? QuantityZenvoria
        {
            get => _quantityZenvoria;
            set
            {
                if (Calculator.IsNotEqual(_quantityZenvoria ?? 0, value ?? 0))
                {
                    _quantityZenvoria = value;
                    SendPropertyChanged(nameof(QuantityZenvoria));
                }
            }
        }

        public double? QuantityAmendmentPercentage
        {
            // Gives the amendment as a percentage of Quantity, rounded to 3 decimals, e.g.
            // quantity 200 and amendment 15 give 15 / 200 * 100 = 7.5; it is null when there is no
            // amendment or Quantity is not positive, which also avoids dividing by zero.
            get => _quantityAmendment == null || !(_quantity > 0)
                ? (double?)null
                : Math.Round((_quantityAmendment / _quantity * 100).Value, 3);

            set
            {
                // Null and 0 both store an amendment of 0, not null, so HasQuantityAmendment
                // becomes false either way.
                if (value == 0)
                {
                    _quantityAmendment = 0;
                }
                else if (value == null)
                {
                    _quantityAmendment = 0;
                }
                else
                {
                    // Converts the percentage into an absolute amendment against the current
                    // quantity, e.g. quantity 200 and 7.5 % give 15; only the absolute amount is
                    // kept, so a later Quantity change leaves the amendment as is and shifts the
                    // percentage.
                    _quantityAmendment = Math.Round(_quantity * (double)value / 100, 3);
                }

                // Notifies on every assignment, even when the stored amendment does not change.
                SendPropertyChanged(nameof(QuantityAmendmentPercentage));
                SendPropertyChanged(nameof(QuantityAmendment));
                SendPropertyChanged(nameof(HasQuantityAmendment));
            }
        }

        /// <summary>
        /// Uses exact equality with 0 rather than Calculator.IsNotEqual, so a tiny non-zero
        /// amendment still counts.
        /// </summary>
        public bool HasQuantityAmendment => _quantityAmendment != null && !_quantityAmendment.Equals(0);

        public double? QuantityTariff
        {
            get => _quantityTariff;
            set
            {
                if (Calculator.IsNotEqual(_quantityTariff ?? 0, value ?? 0))
                {
                    _quantityTariff = value;
                    SendPropertyChanged(nameof(QuantityTariff));
                }
            }
        }

        public double QuantitySum => this.GetQuantitySum();

        public double QuantitySumWithAddition => this.GetQuantitySumWithAddition();

        public double? QuantityDelta
        {
            get => _quantityDelata;
            set
            {
                // Stores without an equality check and always refreshes HaveQuantityDelta along
                // with the value.
                _quantityDelata = value;
                SendPropertyChanged(nameof(QuantityDelta));
                RaisePropertyChanged(() => QuantityDelta);
                RaisePropertyChanged((() => HaveQuantityDelta));
            }
        }

        public bool HaveQuantityDelta => QuantityDelta != null && !QuantityDelta.Value.Equals(0);

        public double TimeAddition => this.GetTimeAddition();

        public string QuantityString
        {
            get => _quantityString;
            set
            {
                // Ordinal string comparison: null and "" differ here and trigger a notification,
                // though HaveQuantityString treats both as empty.
                if (value != _quantityString)
                {
                    _quantityString = value;
                    SendPropertyChanged(nameof(QuantityString));
                    RaisePropertyChanged((() => HaveQuantityString));
                }
            }
        }

        public double FullCost
        {
            get => _fullCost;

            set
            {
                if (Calculator.IsNotEqual(_fullCost, value))
                {
                    _fullCost = value;
                    SendPropertyChanged(nameof(FullCost));
                    // Profit is derived from FullCost, so it is re-announced whenever the cost
                    // changes.
                    SendPropertyChanged(nameof(Profit));
                }
            }
        }

        public double MaterialCost
        {
            get => _materialCost;

            set
            {
                if (Calculator.IsNotEqual(_materialCost, value))
                {
                    _materialCost = value;
                    SendPropertyChanged(nameof(MaterialCost));
                }
            }
        }

        public double SubcontractorCost
        {
            get => _subcontractorCost;

            set
            {
                if (Calculator.IsNotEqual(_subcontractorCost, value))
                {
                    _subcontractorCost = value;
                    SendPropertyChanged(nameof(SubcontractorCost));
                }
            }
        }

        public double SalaryCost
        {
            get => _salaryCost;

            set
            {
                if (Calculator.IsNotEqual(_salaryCost, value))
                {
                    _salaryCost = value;
                    SendPropertyChanged(nameof(SalaryCost));
                }
            }
        }

        public double Gwp
        {
            get => _gwp;
            set
            {
                // Gwp, GwpHeated and Weight compare with plain != instead of
                // Calculator.IsNotEqual, so any difference notifies, and assigning NaN notifies
                // every time because NaN never equals itself.
                if (value != _gwp)
                {
                    _gwp = value;
                    SendPropertyChanged(nameof(Gwp));
                }
            }
        }

        public double GwpHeated
        {
            get => _gwpHeated;
            set
            {
                if (value != _gwpHeated)
                {
                    _gwpHeated = value;
                    SendPropertyChanged(nameof(GwpHeated));
                }
            }
        }

        public double Weight
        {
            get => _weight;
            set
            {
                if (value != _weight)
                {
                    _weight = value;
                    SendPropertyChanged(nameof(Weight));
                }
            }
        }

        public double UnitFullCost
        {
            get => _unitFullCost;
            set
            {
                if (Calculator.IsNotEqual(_unitFullCost, value))
                {
                    _unitFullCost = value;
                    SendPropertyChanged(nameof(UnitFullCost));
                }
            }
        }

        /// <summary>
        /// Computed from the backing fields and never stored, e.g. SalesPrice 1200 and FullCost
        /// 1000 give 200; the SalesPrice, FullCost and SalesPriceGross setters re-announce it.
        /// </summary>
        public double Profit => _salesPrice - _fullCost;

        // Value that is the sum of the edge multiplied with the number of times the post on the edge is created
        // val * antall
        public double SalesPriceGross
        {
            get => _salesPriceGross;
            set
            {
                if (Calculator.IsNotEqual(_salesPriceGross, value))
                {
                    _salesPriceGross = value;
                    SendPropertyChanged(nameof(SalesPriceGross));
                    SendPropertyChanged(nameof(Profit));
                }
            }
        }

        // The value of the edge itself
        public double UnitSalesPriceGross
        {
            get => _unitSalesPriceGross;
            set
            {
                if (Calculator.IsNotEqual(_unitSalesPriceGross, value))
                {
                    _unitSalesPriceGross = value;
                    SendPropertyChanged(nameof(UnitSalesPriceGross));
                }
            }
        }

        // Value sent to an offer, with margin/markup
        public double SalesPrice
        {
            get => _salesPrice;

            set
            {
                if (Calculator.IsNotEqual(_salesPrice, value))
                {
                    _salesPrice = value;
                    SendPropertyChanged(nameof(SalesPrice));
                    SendPropertyChanged(nameof(Profit));
                }
            }
        }

        public double UnitSalesPrice
        {
            get => _unitSalesPrice;

            set
            {
                if (Calculator.IsNotEqual(_unitSalesPrice, value))
                {
                    _unitSalesPrice = value;
                    SendPropertyChanged(nameof(UnitSalesPrice));
                }
            }
        }

        public double Consumption
        {
            get => _consumption;
            set
            {
                if (Calculator.IsNotEqual(_consumption, value))
                {
                    _consumption = value;
                    SendPropertyChanged(nameof(Consumption));
                }
            }
        }

        public double TimeConsumption
        {
            get => _timeConsumption;
            set
            {
                if (Calculator.IsNotEqual(_timeConsumption, value))
                {
                    _timeConsumption = value;
                    // The markup members depend on both TimeConsumption and TimeConsumptionGross,
                    // so either setter refreshes them.
                    SendPropertyChanged(nameof(TimeConsumption));
                    SendPropertyChanged(nameof(HasTimeConsumptionMarkup));
                    SendPropertyChanged(nameof(TimeConsumptionTotalMarkup));
                }
            }
        }

        public double TimeConsumptionGross
        {
            get => _timeConsumptionGross;
            set
            {
                if (Calculator.IsNotEqual(_timeConsumptionGross, value))
                {
                    _timeConsumptionGross = value;
                    SendPropertyChanged(nameof(TimeConsumptionGross));
                    SendPropertyChanged(nameof(HasTimeConsumptionMarkup));
                    SendPropertyChanged(nameof(TimeConsumptionTotalMarkup));
                }
            }
        }

        public bool HasTimeConsumptionMarkup
        {
            // Exact equality, so any difference between net and gross time counts as a markup.
            get => !(TimeConsumptionGross == TimeConsumption);
        }

        public double? TimeConsumptionTotalMarkup
        {
            get
            {
                // Returns null for a zero gross value, which keeps the division below from running
                // with a zero divisor.
                if (TimeConsumptionGross.Equals(0))
                {
                    return null;
                }

                if (TimeConsumptionGross == TimeConsumption)
                {
                    return null;
                }

                // Percentage change from gross to net time, e.g. gross 10 and net 12 give (12 -
                // 10) / 10 * 100 = 20; a lower net time gives a negative markup.
                return (TimeConsumption - TimeConsumptionGross) / TimeConsumptionGross * 100;
            }
        }

        public double UnitTimeConsumption
        {
            get => _unitTimeConsumption;
            set
            {
                if (Calculator.IsNotEqual(_unitTimeConsumption, value))
                {
                    _unitTimeConsumption = value;
                    SendPropertyChanged(nameof(UnitTimeConsumption));
                }
            }
        }

        public double? Capasity
        {
            get => _capasity;
            set
            {
                // As with the other nullable quantities, null and 0 are treated as equal and the
                // change is ignored.
                if (Calculator.IsNotEqual(_capasity ?? 0, value ?? 0))
                {
                    _capasity = value;
                    SendPropertyChanged(nameof(Capasity));
                }
            }
        }

        /// <summary>
        /// Created as an empty list in the constructor, so Tags, NoSelectedTags and
        /// IHaveTags.SelectedTags always have a list to read unless a subclass replaces it.
        /// </summary>
        public List<FastSelectedTag> SelectedTags { get; protected set; }

        public bool HaveQuantityString => !string.IsNullOrEmpty(QuantityString);

        /// <summary>
        /// Oppdaterer verdien i Edge og sender PropertyChanged hvis sendPropertyChanged = true.
        /// </summary>
        /// <param name="isExpanded"></param>
        /// <param name="sendPropertyChanged"></param>
        public void SetExpanded(bool isExpanded, bool sendPropertyChanged = false)
        {
            // Writes the field directly, without the IsExpanded setter's equality check, and
            // raises a notification only when asked to; the default call changes the state
            // silently.
            _isExpanded = isExpanded;

            if (sendPropertyChanged)
            {
                // Sent even if the value was already the same.
                RaisePropertyChanged(() => IsExpanded);
            }
        }

        /// <summary>
        /// Bruker dette for expand for å vise at treelist nodene kan ekspanderes ytterligere.
        /// Mest for performance men også for å unngå å eksponere rekursiv traversering av hele treet med de potensielle problemene som følger når det så kommer
        /// Det betyr går treelistview sjekker sitt "has children" spørringer så blir alltid isExpanded returnert da sjekkene returnerer TRUE og isExpanded brukes for å returnere eller abortere ytterligere spørringer mot databasen for å hente flere noder.
        /// Den eneste gangen denne virkelig har betydning er hvis du når vil fortsette å se om noden skal vise som en ekspanderbar node.
        /// Dette skjer iiden nodenes Expanded eller Collapsed events kjøres etterhvert som brukeren trykker og hvis virituel modus er aktivert betyr det at hele treet fortsatt behandles av treelist før det faktisk er riktig vis...
        /// Man kan ikke bare butte inn og bytte ikonene prematurt heller fordi da vil treelisten ignorere disse da det kun er isExpanded som brukes.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // Unlike SetExpanded, the setter notifies only when the value actually changes.
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    SendPropertyChanged(nameof(IsExpanded));
                }
            }
        }

        /// <summary>
        /// Not mapped and not saved in database - only used by GUI to find out what is visible at the moment
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    SendPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public FastEdge()
        {
            // Gives every new edge its own tag list.
            SelectedTags = new List<FastSelectedTag>();
        }

        public ICalculationSettings CalculationSettings { get; set; }
        public Guid CalculationId { get; set; }
        public int Level
        {
            get
            {
                // hvis noe feiler ved mottak av O-type så er totalelevel 0
                if (Target?.ItemType == 'C')
                {
                    return 0;
                }

                // Kalkyle-parents skal få hele prosjektet - enda en level ned vil gi element-per-element
                if (Target?.ItemType == 'E')
                {
                    return 1;
                }

                // dette er det eneste nivået som tillater flere level hele
                if (Target?.ItemType == 'P')
                {
                    return 2;
                }

                if (Target?.ItemType == 'R')
                {
                    return 3;
                }

                if (Target != null)
                {
                    return 4;
                }

                return -1;
            }
        }

        public double Rate
        {
            // The edge keeps no rate of its own. The getter derives it with GetRate, and the
            // setter writes to the target, which must implement IHaveRate or the cast throws
            // InvalidCastException.
            get => this.GetRate();
            set
            {
                // Compares against the derived rate, so assigning what GetRate already returns
                // changes nothing and raises no notification.
                if (Rate != value)
                {
                    ((IHaveRate)Target).Rate = value;
                    SendPropertyChanged(nameof(Rate));
                }
            }
        }

        public void RefreshRate()
        {
            // Lets callers announce a new Rate after the target's rate changed elsewhere, since no
            // setter on the edge ran.
            RaisePropertyChanged(() => Rate);
        }

        /// <summary>
        /// Kun til bruk i json, og rammeavtaler må kunne settes/settes her da de har ressurser som ikke tar imot states
        /// Man bør alltid bruke IsOptional med mindre man har en god grunn til å bruke den andre.
        /// Da må man tenke på om det er rimelig at is optional evaluerer til false her i enkelte tilfeller.
        /// </summary>
        [JsonProperty]
        internal bool Optional
        {
            // Reads and writes the edge's own flag directly, whatever the target is, and raises no
            // notification; Json.NET includes this internal member because of JsonProperty.
            get { return _isOptional; }
            set { _isOptional = value; }
        }

        /// <summary>
        /// DENNE brukes alltid på items, med mindre man bruker json
        /// Denne kan IKKE serialiseres og deserialiseres med json-lib
        /// </summary>
        [JsonIgnore]
        public bool IsOptional
        {
            get
            {
                // With no target, the edge's own flag is not consulted and the result is false.
                if (Target == null)
                {
                    return false;
                }
                // Resource targets keep the optional flag per edge; for every other target it
                // lives on the item, so all edges into the same item report the same value.
                if (Target.IsResource())
                {
                    return _isOptional;
                }
                return Target.Optional;
            }
            set
            {
                if (Target == null)
                {
                    // Without a target the value is only stored, silently; it is read back once a
                    // resource target is attached.
                    _isOptional = value;
                }
                else if (Target != null && Target.IsResource())
                {
                    if (_isOptional != value)
                    {
                        _isOptional = value;
                        SendPropertyChanged(nameof(IsOptional));
                    }
                }
                else if (Target != null && Target.Optional != value)
                {
                    // Writes to the shared item, so the change shows on every edge whose Target is
                    // that item, though only this edge notifies.
                    Target.Optional = value;
                    SendPropertyChanged(nameof(IsOptional));
                }
            }
        }

        public float? Factor
        {
            get => _factor;
            set
            {
                // Nullable float comparison, so null and 0 count as different values.
                if (_factor != value)
                {
                    _factor = value;
                    SendPropertyChanged(nameof(Factor));
                }
            }
        }

        public string TariffData
        {
            get => _tariffData;
            set
            {
                if (value != _tariffData)
                {
                    _tariffData = value;
                    SendPropertyChanged(nameof(TariffData));
                    // HaveCarpenterTariff depends on TariffData, so it is refreshed here.
                    RaisePropertyChanged(() => HaveCarpenterTariff);
                }
            }
        }

        [JsonIgnore]
        public bool HaveCarpenterTariff
        {
            get
            {
                // CalculationSettings is dereferenced without a null check, so it must be set
                // before anyone reads this property; the && chain calls
                // Calculator.IsConnectedToCarpenter only when time tariffs are on and TariffData
                // is not empty.
                return CalculationSettings.UseTimeTariff
                    && !string.IsNullOrEmpty(TariffData)
                    && Calculator.IsConnectedToCarpenter(this);
            }
        }

        public void RefreshHaveCarpenterTariff()
        {
            // Used when the settings or the carpenter connection change outside this edge, since
            // no setter here notices that.
            RaisePropertyChanged(() => HaveCarpenterTariff);
        }

        [JsonIgnore]
        public bool IsTargetOptional
        {
            get
            {
                // Same value as IsOptional, including false for a null target.
                return IsOptional;
            }
        }

        [JsonIgnore]
        public bool IsTargetFamily
        {
            get
            {
                // True only when the target implements IGroup and its subtype is Header; a group
                // of any other subtype gives false.
                if (Target == null)
                {
                    return false;
                }
                if (!(Target is IGroup family))
                {
                    return false;
                }
                if (family.ItemSubType != ItemSubType.Header)
                {
                    return false;
                }
                return true;
            }
        }


        [JsonIgnore]
        public bool IsSourceFamily
        {
            get
            {
                // Same test as IsTargetFamily, applied to Source.
                if (Source == null)
                {
                    return false;
                }
                if (!(Source is IGroup family))
                {
                    return false;
                }
                if (family.ItemSubType != ItemSubType.Header)
                {
                    return false;
                }
                return true;
            }
        }



        [JsonIgnore]
        public bool IsTargetShared
        {
            get
            {
                // Shared means more than one incoming edge reaches the target; a missing target or
                // a null InEdges counts as not shared. Count() walks the whole sequence on each
                // read.
                if (Target == null || Target.InEdges == null)
                {
                    return false;
                }

                return Target.InEdges.Count() > 1;
            }
        }

        [JsonIgnore]
        public IEnumerable<ISelectedTag> Tags
        {
            // Returns the same list instance, not a copy.
            get => SelectedTags;
        }

        // Denne burde ligge et annet sted - bare for å gjøre det strømmlinjeformet
        [JsonIgnore]
        public bool NoSelectedTags => !SelectedTags.Any();

        /// <summary>
        /// Adding to or removing from the tag list raises nothing, so callers must call this
        /// afterwards to refresh both tag bindings.
        /// </summary>
        public void SendPropertyChangedNoSelectedTags()
        {
            RaisePropertyChanged(() => NoSelectedTags);
            RaisePropertyChanged(() => SelectedTags);
        }

        public override string ToString()
        {
            // Builds a debug label such as "FastGroup -> FastElement Level1:2 Level2:3 [Wall]";
            // the number part appears only when the target implements IHaveNumber, and a missing
            // Source or Target leaves its side of the arrow empty.
            var between = "";
            var target = "";
            if (Source != null)
            {
                between = Source.GetType().Name;
            }
            if (Target != null)
            {
                target = Target.GetType().Name;
                if (Target is IHaveNumber hasNumber)
                {
                    target += " Level1:" + hasNumber.Level1Number + " Level2:" + hasNumber.Level2Number;
                }

                target += " [" + Target.Name + "]";
            }

            return between + " -> " + target;
        }

        /// <summary>
        /// Plain stored flag; HaveCarpenterTariff does not read it and calls
        /// Calculator.IsConnectedToCarpenter instead.
        /// </summary>
        public bool IsConnectedToCarpenter { get; set; }

        /// <summary>
        /// Explicit IHaveTags implementation that exposes the same concrete tag list as a read-only
        /// sequence.
        /// </summary>
        IEnumerable<ISelectedTag> IHaveTags.SelectedTags => SelectedTags;
    }
}
