/*
 * Numbered post item of type 'P' adding in/out code, milestone, tariff factor and discount, whose
 * setters notify only on real change and also raise the dependent flags. Resources are read from
 * outgoing edges whose target is a resource, and PriceSource comes from the GetPriceSource
 * extension.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Fast.DTOs {
  public class FastPost : FastItemWithNumber, IPost {
    private int? _inOutCode;
    public int? InOutCode {
      get => _inOutCode;
      set {
        if (value != _inOutCode) {
          _inOutCode = value;
          SendPropertyChanged(nameof(InOutCode));
        }
      }
    }

    /// <summary>
    /// Starts empty, so HaveMilestone is false until a name is set.
    /// </summary>
    private string _milestoneName = string.Empty;
    public string? MilestoneName {
      get => _milestoneName;
      set {
        if (_milestoneName != value) {
          _milestoneName = value;
          SendPropertyChanged(nameof(MilestoneName));
          // HaveMilestone is derived from the name, so it is raised alongside it.
          RaisePropertyChanged(() => HaveMilestone);
        }
      }
    }

    public string? MilestoneNr { get; set; }

    public bool HaveMilestone => !string.IsNullOrEmpty(_milestoneName);

    public Guid? MilestoneId { get; set; }

    public FastPost() : base('P') {
      
    }

    private float? _TariffFactor;
    public float? TariffFactor {
      get => _TariffFactor;
      set {
        if (value != _TariffFactor) {
          _TariffFactor = value;
          SendPropertyChanged(nameof(TariffFactor));
          SendPropertyChanged(nameof(HasTariffFactor));
          SendPropertyChanged(nameof(TariffPercentage));
        }
      }
    }

    private double? _discountPercentage;
    public double? DiscountPercentage {
      get => _discountPercentage; 
      set {
        if (value != _discountPercentage) {
          _discountPercentage = value; 
          SendPropertyChanged(nameof(DiscountPercentage));
        }
      }
    }

    /// <summary>
    /// A factor of exactly 1 counts as no tariff factor.
    /// </summary>
    public bool HasTariffFactor => TariffFactor.HasValue && TariffFactor.Value != 1;
    /// <summary>
    /// Converts the factor to a percentage change: 1.15 gives about 15 and 0.9 gives -10, while
    /// null stays null.
    /// </summary>
    public float? TariffPercentage => TariffFactor.HasValue ? ((TariffFactor.Value - 1) * 100) : TariffFactor;

    /// <summary>
    /// Evaluated anew on each enumeration, filtering outgoing edges to resource targets.
    /// </summary>
    [JsonIgnore] public IEnumerable<Calculation.Common.Interfaces.IResource> Resources { get => OutEdges.Where(e => e.Target.IsResource()).Select(i => i.Target).Cast<Calculation.Common.Interfaces.IResource>(); }

    [JsonIgnore] public override string? PriceSource => this.GetPriceSource();
  }
}
