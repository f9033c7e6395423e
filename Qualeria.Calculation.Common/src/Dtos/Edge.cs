/*
 * Stores one parent-to-child link of the calculation graph: quantity inputs, the cost, price,
 * time, GWP and weight figures held for it, the tags selected on it and the id of a connected
 * calculation item. Most setters store a value and raise a change notice only when it differs, so
 * assigning the same numbers again fires nothing; ConsumptionIsLocked and QuantityDelta notify on
 * every set. Rate and IsOptional are not plain fields: they read and write the target item, except
 * that a resource target keeps its optional flag on the edge. The explicit interface members give
 * ICalculationEdge and QuickGraph's IEdge views of Source and Target as ICalculationItem.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Utilities;
using Newtonsoft.Json;
using QuickGraph;
using System;
using System.Collections.Generic;
using System.Linq;
using Calculator = Qualeria.Calculation.Common.Utils.Calculator;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     The link from a parent <see cref="Item"/> (Source) to a child <see cref="Item"/> (Target), with the quantity of the
    ///     child and the costs, prices and times that follow from it (twin of FastEdge). The sums come from the rules in
    ///     <see cref="EdgeExtensions"/> and <see cref="ItemExtensions"/>.
    /// </summary>
    [JsonObject(IsReference = true)]
    public class Edge : DirtyNotifier, ICalculationEdge
    {
        private bool _consumptionIsLocked;
        private int? _order;
        private double _quantity;
        private double? _quantityAmendment;
        private double? _quantityZenvoria;
        private double? _quantityTariff;
        private double? _quantityDelta;
        /// <summary>
        /// Starts empty rather than null, so HaveQuantityString is false for a new edge.
        /// </summary>
        private string _quantityString = "";
        private double _fullCost;
        private double _materialCost;
        private double _subcontractorCost;
        private double _salaryCost;
        private double _gwp;
        private double _weight;
        private double _unitFullCost;
        private double _salesPrice;
        private double _unitSalesPrice;
        private double _consumption;
        private double _timeConsumption;
        private double _timeConsumptionGross;
        private double _unitTimeConsumption;
        private double? _capasity;
        private bool _isOptional;
        private float? _factor;
        private string _tariffData;

        public Edge()
        {
            // Starts with an empty tag list so Tags, NoSelectedTags and the IHaveTags view work
            // before any tag is added.
            SelectedTags = new List<SelectedTag>();
        }

        public Guid ID { get; set; }

        public Guid CalculationId { get; set; }

        public ICalculationSettings CalculationSettings { get; set; }

        public Item Source { get; set; }

        public Item Target { get; set; }

        /// <summary>
        /// Throws NullReferenceException while Source is null; TargetID behaves the same for
        /// Target.
        /// </summary>
        public Guid SourceID => Source.ID;

        public Guid TargetID => Target.ID;

        public Guid? ConnectedCalculationItemId { get; set; }

        /// <summary>
        /// True only when the target is a tariff item and the edge has a connected calculation
        /// item, where a ConnectedCalculationItemId of null or Guid.Empty counts as none.
        /// </summary>
        public bool IsTariffEdge => Target != null && ((ICalculationItem)Target).ItemSubType == ItemSubType.Tariff && (ConnectedCalculationItemId ?? Guid.Empty) != Guid.Empty;

        public bool ConsumptionIsLocked
        {
            get => _consumptionIsLocked;
            // Raises the change notice on every set, even when the value is unchanged.
            set
            {
                _consumptionIsLocked = value;
                SendPropertyChanged(nameof(ConsumptionIsLocked));
            }
        }

        public int? Order
        {
            get => _order;
            set
            {
                if (_order != value)
                {
                    _order = value;
                    SendPropertyChanged(nameof(Order));
                }
            }
        }

        public double Quantity
        {
            get => _quantity;
            set
            {
                // Setting Quantity also raises QuantitySum, because QuantitySum is computed from
                // the edge each time it is read and has no setter of its own.
                if (Calculator.IsNotEqual(_quantity, value))
                {
                    _quantity = value;
                    SendPropertyChanged(nameof(Quantity));
                    RaisePropertyChanged(() => QuantitySum);
                }
            }
        }

        public double? QuantityAmendment
        {
            get => _quantityAmendment;
            set
            {
                // Null and 0 are compared as the same value, so changing one to the other neither
                // stores nor notifies; QuantityZenvoria, QuantityTariff and Capasity follow the
                // same rule.
                if (Calculator.IsNotEqual(_quantityAmendment ?? 0, value ?? 0))
                {
                    _quantityAmendment = value;
                    SendPropertyChanged(nameof(QuantityAmendment));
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

        public double? QuantityDelta
        {
            get => _quantityDelta;
            // Unlike the other quantities this setter stores and notifies on every call, and it
            // also refreshes HaveQuantityDelta.
            set
            {
                _quantityDelta = value;
                SendPropertyChanged(nameof(QuantityDelta));
                RaisePropertyChanged(() => HaveQuantityDelta);
            }
        }

        /// <summary>
        /// False for null and for exactly 0; any other value, such as -0.5, counts as a delta.
        /// </summary>
        public bool HaveQuantityDelta => QuantityDelta != null && !QuantityDelta.Value.Equals(0);

        public double QuantitySum => this.GetQuantitySum();

        public string QuantityString
        {
            get => _quantityString;
            set
            {
                // Ordinal string comparison; a change also refreshes HaveQuantityString.
                if (value != _quantityString)
                {
                    _quantityString = value;
                    SendPropertyChanged(nameof(QuantityString));
                    RaisePropertyChanged(() => HaveQuantityString);
                }
            }
        }

        public bool HaveQuantityString => !string.IsNullOrEmpty(QuantityString);

        public float? Factor
        {
            get => _factor;
            set
            {
                // Nullable comparison, so going from null to 1 counts as a change while 1 to 1
                // does not.
                if (_factor != value)
                {
                    _factor = value;
                    SendPropertyChanged(nameof(Factor));
                }
            }
        }

        public double? Capasity
        {
            get => _capasity;
            set
            {
                if (Calculator.IsNotEqual(_capasity ?? 0, value ?? 0))
                {
                    _capasity = value;
                    SendPropertyChanged(nameof(Capasity));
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
                }
            }
        }

        /// <summary>
        ///     The rate of the target, as the edge sees it; setting it sets the target's rate.
        /// </summary>
        public double Rate
        {
            // No field backs this; every read calls GetRate on the edge.
            get => this.GetRate();
            set
            {
                // The setter needs a non-null Target that implements IHaveRate, or the cast or
                // assignment throws; the notice is raised on the edge although the value is stored
                // on the target. The comparison is exact, not through Calculator.IsNotEqual.
                if (Rate != value)
                {
                    ((IHaveRate)Target).Rate = value;
                    SendPropertyChanged(nameof(Rate));
                }
            }
        }

        public double FullCost
        {
            get => _fullCost;
            set
            {
                // Calculator.IsNotEqual decides whether a new cost counts as a change; the other
                // cost, price and time setters below use the same check.
                if (Calculator.IsNotEqual(_fullCost, value))
                {
                    _fullCost = value;
                    SendPropertyChanged(nameof(FullCost));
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
                // Gwp and Weight compare exactly with !=, so any difference, however small, is
                // stored and notified.
                if (value != _gwp)
                {
                    _gwp = value;
                    SendPropertyChanged(nameof(Gwp));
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

        public double SalesPrice
        {
            get => _salesPrice;
            set
            {
                if (Calculator.IsNotEqual(_salesPrice, value))
                {
                    _salesPrice = value;
                    SendPropertyChanged(nameof(SalesPrice));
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
                    SendPropertyChanged(nameof(TimeConsumption));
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
                }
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

        /// <summary>
        ///     A resource edge keeps its own optional flag; for any other target the flag is the target's.
        /// </summary>
        [JsonIgnore]
        public bool IsOptional
        {
            get
            {
                // Without a target the getter returns false whatever was set, and the setter
                // stores the flag silently so it shows once a resource target is attached.
                if (Target == null)
                {
                    return false;
                }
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
                    _isOptional = value;
                }
                else if (Target.IsResource())
                {
                    // Each edge to a resource keeps its own flag, so one resource can be optional
                    // on one edge and not on another.
                    if (_isOptional != value)
                    {
                        _isOptional = value;
                        SendPropertyChanged(nameof(IsOptional));
                    }
                }
                else if (Target.Optional != value)
                {
                    // For a non-resource target the flag is written to the target item, so every
                    // edge pointing at that target reads the same value.
                    Target.Optional = value;
                    SendPropertyChanged(nameof(IsOptional));
                }
            }
        }

        /// <summary>
        /// True only for a target that is an IGroup with ItemSubType Header; an item of another
        /// type never counts.
        /// </summary>
        [JsonIgnore]
        public bool IsTargetFamily => Target is IGroup family && family.ItemSubType == ItemSubType.Header;

        /// <summary>
        /// Tags and the IHaveTags view expose this same list, not copies, so changes to it show
        /// through all three.
        /// </summary>
        public List<SelectedTag> SelectedTags { get; protected set; }

        [JsonIgnore]
        public IEnumerable<ISelectedTag> Tags => SelectedTags;

        [JsonIgnore]
        public bool NoSelectedTags => !SelectedTags.Any();

        IEnumerable<ISelectedTag> IHaveTags.SelectedTags => SelectedTags;

        ICalculationItem ICalculationEdge.Source
        {
            get => Source;
            // The cast throws InvalidCastException for an ICalculationItem that is not an Item;
            // null passes through.
            set => Source = (Item)value;
        }

        ICalculationItem ICalculationEdge.Target
        {
            get => Target;
            set => Target = (Item)value;
        }

        /// <summary>
        /// QuickGraph's IEdge view is read-only and returns the same Source and Target objects.
        /// </summary>
        ICalculationItem IEdge<ICalculationItem>.Source => Source;

        ICalculationItem IEdge<ICalculationItem>.Target => Target;
    }
}
