/*
 * Acts as the top item of a calculation graph (item type 'C') and exposes totals and subtotals
 * over its edges, mostly by delegating to extension methods on itself. Several total getters store
 * their last result in private fields. SumTotal, SumCostAddition, DG, DB2 and DG2 reuse those
 * fields when they are nonzero, and otherwise call the getter again. Reading SalesPrice can run
 * Calculator.Calculate when the price comes back 0 but a positive full cost was cached earlier.
 * UpdateSubTotalSum and UpdateSums raise change notifications so bound views re-read these values.
 * IRoot members are implemented explicitly, and element mutation through IRoot is rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Qualeria.Calculation.Common.Comparers;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils;
using QuickGraph;
using Newtonsoft.Json;


namespace Qualeria.Calculation.Common.Fast.DTOs;

public class FastRoot : FastItem, ICalculationRoot, IRoot
{
    public FastRoot() :base('C')
    {
    }
    
    /// <summary>
    /// These caches are refreshed each time their getters are read. They start at 0, and the
    /// derived sums treat 0 as not yet read, so they fall back to the getter.
    /// </summary>
    private double _fullCost = 0.0d;
    private double _salesPrice = 0.0d;
    private double _timeConsumption = 0.0d;
    private double _salaryCost = 0.0d;
    private double _materialCost = 0.0d;
    private double _subcontractorCost = 0.0d;
    private double _gwp = 0.0d;
    private double _gwpHeated = 0.0d;
    private double _weight = 0.0d;

    [JsonIgnore]
    public IEnumerable<FastResource> Resources => GetResources(this, e => e.Target.ItemType == 'R' && !(((FastResource)e.Target).Kind == ResourceKind.InternalSubContractor)).Distinct().ToList();

    [JsonIgnore]
    public IEnumerable<ICalculationEdge> OutEdgesWithoutGroups
    {
        get
        {
            // Flattens exactly one level. An edge to a group is replaced by that group's
            // out-edges, and a group nested in a group is yielded as is. The walk is lazy and
            // repeats on every enumeration.
            foreach (var e in OutEdges)
            {
                if (!e.Target.IsGroup())
                {
                    yield return e;
                    continue;
                }

                foreach (var ie in ((IHaveOutEdges) e.Target).OutEdges)
                    yield return ie;
            }
        }
    }

    [JsonIgnore]
    public IEnumerable<ICalculationEdge> OrderedEdges => ((IHaveOutEdges)this).OrderedOutEdges.Where(e => ((IEdge<ICalculationItem>)e).Target.ItemType != 'R').ToArray();

    #region Sum/Total Calculation (First Column)

    [JsonIgnore]
    public double QuantitySubTotal => this.GetQuantitySubTotal();

    [JsonIgnore]
    public double SalesPriceSubTotal => this.GetSalesPriceSubTotal();

    [JsonIgnore]
    public double FullCostSubTotal => this.GetFullCostSubTotal();

    [JsonIgnore]
    public double SalaryCostSubTotal => this.GetSalaryFullCostSubTotal();

    [JsonIgnore]
    public double MaterialCostSubTotal => this.GetMaterialFullCostSubTotal();

    [JsonIgnore]
    public double SubcontractorCostSubTotal => this.GetSubcontractorFullCostSubTotal();

    [JsonIgnore]public double GwpSubTotal => this.GetGwpSubTotal();

    [JsonIgnore] public double WeightSubTotal => this.GetWeightSubTotal();

    [JsonIgnore]
    public double UnitFullCostSubTotal => this.GetUnitFullCostSubTotal();

    [JsonIgnore]
    public double TimeConsumptionSubTotal => this.GetTimeConsumptionSubTotal();

    [JsonIgnore]
    public double UnitTimeConsumptionSubTotal => this.GetUnitTimeConsumptionSubTotal();

    [JsonIgnore]
    public double SalesPriceSubContractors => this.GetSalesPriceSubContractors();

    [JsonIgnore]
    public double FullCostSubContractors => this.GetFullCostSubContractors();

    /// <summary>
    /// Raises only these eight subtotals. QuantitySubTotal, the unit subtotals and the
    /// subcontractor totals are refreshed only by UpdateSums.
    /// </summary>
    public void UpdateSubTotalSum()
    {
        this.RaisePropertyChanged(() => this.SalesPriceSubTotal);
        this.RaisePropertyChanged(() => this.FullCostSubTotal);
        this.RaisePropertyChanged(() => this.TimeConsumptionSubTotal);
        this.RaisePropertyChanged(() => this.SalaryCostSubTotal);
        this.RaisePropertyChanged(() => this.MaterialCostSubTotal);
        this.RaisePropertyChanged(() => this.SubcontractorCostSubTotal);
        this.RaisePropertyChanged(() => this.GwpSubTotal);
        this.RaisePropertyChanged(() => this.WeightSubTotal);
    }
    #endregion

    #region Second sum header row
    [JsonIgnore]
    public double FullCost
    {
        get
        {
            // Stores the result so that SalesPrice, DG and the sum properties can reuse it.
            this._fullCost = this.GetFullCost();
            return this._fullCost;
        }
    }

    [JsonIgnore]
    public double SalesPrice
    {
        get
        {
            this._salesPrice = this.GetSalesPrice();
            
            // When the price comes back 0 and the last FullCost read was positive, runs a
            // calculation pass on this root with its settings and then reads the price again. For
            // example, if FullCost earlier gave 1000 and GetSalesPrice now gives 0, the pass runs.
            // If FullCost has never been read, _fullCost is 0 and no pass runs.
            if (this._salesPrice == 0 && this._fullCost > 0)
            {
                Calculator.Calculate(this, this, this.CalculationSettings, false);
                this._salesPrice = this.GetSalesPrice();
            }
            
            return this._salesPrice;
        }
    }

    [JsonIgnore]
    public double TimeConsumption
    {
        get
        {
            this._timeConsumption = this.GetTimeConsumption();
            return this._timeConsumption;
        }
    }

    [JsonIgnore]
    public double SalaryCost
    {
        get
        {
            this._salaryCost = this.GetSalaryCost();
            return this._salaryCost;
        }
    }

    [JsonIgnore]
    public double MaterialCost
    {
        get
        {
            this._materialCost = this.GetMaterialCost();
            return this._materialCost;
        }
    }

    [JsonIgnore]
    public double SubcontractorCost
    {
        get
        {
            this._subcontractorCost = this.GetSubcontractorCost();
            return this._subcontractorCost;
        }
    }

    [JsonIgnore]
    public double Gwp
    {
        get
        {
            this._gwp = this.GetGwp();
            return this._gwp;
        }
    }

    [JsonIgnore]
    public double GwpHeated
    {
        get
        {
            this._gwpHeated = this.GetGwpHeated();
            return this._gwpHeated;
        }
    }
    [JsonIgnore]
    public double Weight
    {
        get
        {
            this._weight = this.GetWeight();
            return this._weight;
        }
    }
  
    [JsonIgnore]
    public double SumTotal => this.GetSumTotal(this.Resources, (this._salesPrice != 0.0 ? this._salesPrice : this.SalesPrice));

    [JsonIgnore]
    public double SumCostAddition => this.GetSumCostAddition(this._salesPrice == 0.0 ? this.SalesPrice : this._salesPrice,
            this._fullCost == 0.0 ? this.FullCost : this._fullCost);

    [JsonIgnore]
    public double SumCostAdditionPercentage => this.GetSumCostAdditionPercentage(this._salesPrice == 0.0 ? this.SalesPrice : this._salesPrice, this._fullCost == 0.0 ? this.FullCost : this._fullCost);

    [JsonIgnore]
    public double? SumEstimatePerM2 => this.GetSumEstimatePerM2();

    [JsonIgnore]
    public double? GwpEstimatePerM2 => this.GetGwpEstimatePerM2();
    #endregion

    #region DB2 and DG2
    [JsonIgnore]
    public double? DG
    {
        get
        {
            // Both inputs come from the caches when they are nonzero, the same way as for
            // SumCostAddition.
            var salesprice = _salesPrice == 0 ? this.SalesPrice : _salesPrice;
            return this.CalculateDG(_fullCost == 0 ? this.FullCost : this._fullCost, salesprice);
        }
    }

    [JsonIgnore]
    public double? DB2 => Math.Round(SumCostAddition - (CalculationSettings?.SalaryCalculatorSettings?.BreakEvenCostPerEmployee ?? (double) 0) * (_timeConsumption == 0 ? this.TimeConsumption : this._timeConsumption), 2);
    
    [JsonIgnore]
    public double? DG2
    {
        get
        {
            var salesprice = this._salesPrice == 0 ? this.SalesPrice : this._salesPrice;
            // Expresses DB2 as a percentage of the sales price, rounded to 2 decimals. A zero
            // price returns 0 instead of dividing. For example, DB2 1000 with price 20000 gives 5.
            return salesprice.Equals(0.0) ? (double?) 0.0 : Math.Round(DB2.GetValueOrDefault() / salesprice * 100.0, 2);
        }
    }
    #endregion

    /// <summary>
    /// If handlers read each property as it is raised, FullCost is refreshed before SalesPrice runs
    /// its zero-price check. Both are refreshed before the sums, DG, DB2 and DG2 that reuse their
    /// cached fields.
    /// </summary>
    public void UpdateSums()
    {
        this.RaisePropertyChanged(() => this.QuantitySubTotal);
        this.RaisePropertyChanged(() => this.SalesPriceSubTotal);
        this.RaisePropertyChanged(() => this.FullCostSubTotal);
        this.RaisePropertyChanged(() => this.TimeConsumptionSubTotal);
        this.RaisePropertyChanged(() => this.SubcontractorCostSubTotal);
        this.RaisePropertyChanged(() => this.MaterialCostSubTotal);
        this.RaisePropertyChanged(() => this.SalaryCostSubTotal);
        this.RaisePropertyChanged(() => this.SalesPriceSubContractors);
        this.RaisePropertyChanged(() => this.FullCostSubContractors);
        this.RaisePropertyChanged(() => this.FullCost);
        this.RaisePropertyChanged(() => this.SalesPrice);
        this.RaisePropertyChanged(() => this.TimeConsumption);
        this.RaisePropertyChanged(() => this.SumTotal);
        this.RaisePropertyChanged(() => this.SumCostAddition);
        this.RaisePropertyChanged(() => this.SumCostAdditionPercentage);
        this.RaisePropertyChanged(() => this.SumEstimatePerM2);
        this.RaisePropertyChanged(() => this.DG);
        this.RaisePropertyChanged(() => this.SalaryCost);
        this.RaisePropertyChanged(() => this.MaterialCost);
        this.RaisePropertyChanged(() => this.SubcontractorCost);
        this.RaisePropertyChanged(() => this.Gwp);
        this.RaisePropertyChanged(() => this.GwpSubTotal);
        this.RaisePropertyChanged(() => this.GwpEstimatePerM2);
        
        this.RaisePropertyChanged(() => this.WeightSubTotal);
        this.RaisePropertyChanged(() => this.Weight);
        
        this.RaisePropertyChanged(() => this.DB2);
        this.RaisePropertyChanged(() => this.DG2);
    }

    #region IRoot

    ICalculationItemFilter IRoot.Filter
    {
        // Yields null when there are no settings.
        get => CalculationSettings?.Filter;
        // Writes into CalculationSettings, so settings must already be set.
        set => CalculationSettings.Filter = value;
    }

    /// <summary>
    /// Distinct removes a post that GetPosts returns once per path.
    /// </summary>
    IEnumerable<ICalculationItemWithNumber> IRoot.Posts => GetPosts(this).Distinct();

    /// <summary>
    /// Works recursively. A post returns itself without looking below it, a resource ends its
    /// branch with nothing, and any other item returns the posts of all its out-edge targets.
    /// </summary>
    private static IEnumerable<ICalculationItemWithNumber> GetPosts(ICalculationItem item)
    {
        if (item.IsPost())
        {
            return new[] { (ICalculationItemWithNumber)item };
        }

        return item.IsResource() ? Enumerable.Empty<ICalculationItemWithNumber>() : item.OutEdges.SelectMany(e => GetPosts(e.Target));
    }

    ICalculationEdge IRoot.AddElement(IElement element, double quantity)
    {
        // Always throws, so elements cannot be added through IRoot on this type.
        throw new NotSupportedException("FastRoot does not support direct element mutation.");
    }

    /// <summary>
    /// Filters the Resources list, which leaves out InternalSubContractor resources, so asking for
    /// that kind yields nothing.
    /// </summary>
    IEnumerable<IResource> IRoot.ResourcesByKind(ResourceKind kind) => Resources.Where(r => r.Kind == kind);

    /// <summary>
    /// Ignores force and always passes true as the last argument, whereas the SalesPrice getter
    /// passes false.
    /// </summary>
    void IRoot.Calculate(bool force) => Calculator.Calculate(this, this, CalculationSettings, true);

    #endregion

  /// <summary>
  /// Walks depth-first. A matching edge adds its target and stops there, and a non-matching edge
  /// recurses into its target. A matching target that is not a FastResource is added as null, and a
  /// non-matching target that is not a FastItem makes the cast throw.
  /// </summary>
  private IEnumerable<FastResource> GetResources(FastItem item, Func<FastEdge, bool> predicate)
    {
      List<FastResource> resourceList = new List<FastResource>();
      foreach (FastEdge outEdge in item.OutEdges)
      {
        if (predicate(outEdge))
          resourceList.Add(outEdge.Target as FastResource);
        else
          resourceList.AddRange(this.GetResources((FastItem) outEdge.Target, predicate));
      }
      return (IEnumerable<FastResource>) resourceList;
    }
}
