/*
 * Holds one chapter's price, cost factors and salary settings, plus at most one markup per
 * resource kind, keyed by that kind. CalculationMarkup builds these items through AddMarkup and
 * reads the percentages back through GetMarkup.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Calculation.Common.Markup
{
  [Serializable]
  public class MarkupItem
  {
    /// <summary>
    /// The key referring to the ZENVORIA menuitems, e.g. 001.001.002
    /// </summary>
    public string ZenvoriaMenuItemNumber { get; private set; }

    /// <summary>
    /// Built from account number and name, e.g. "001.001.002, ROT-arbete"
    /// </summary>
    public string DisplayName { get; set; }

    public decimal Price { get; set; }
    public decimal PricePieceWork { get; set; }

    /// <summary>
    /// Faktor för sociala och direkta kostnader
    /// </summary>
    public double SocialAndDirecCostFactor { get; set; }
    /// <summary>
    /// Faktor för sociala kostnader
    /// </summary>
    public double SocialCostFactor { get; set; }

    [System.Text.Json.Serialization.JsonIgnore]
    public string SalaryCalculatorData { get; set; }

    /// <summary>
    /// Values are percentages, which CalculationMarkup.GetSalaryRate reads as markup / 100.
    /// </summary>
    public Dictionary<ResourceKind, ResourceTypeMarkup> Markups { get; set; }

    public SalaryCalculatorSettings SalaryCalculatorSettingsData { get; set; }

    public double Salary { get; set; }

    public MarkupItem(string zenvoriaMenuItemNumber)
    {
      Markups = new Dictionary<ResourceKind, ResourceTypeMarkup>();
      ZenvoriaMenuItemNumber = zenvoriaMenuItemNumber;
    }

    /// <summary>
    /// A second markup of the same kind replaces the first, so the last one added wins.
    /// </summary>
    public void AddMarkup(ResourceTypeMarkup markup)
    {
      if (!Markups.ContainsKey(markup.Kind))
        Markups.Add(markup.Kind, markup);
      else
        Markups[markup.Kind] = markup;
    }

    void AddMarkups(IEnumerable<ResourceTypeMarkup> markups)
    {
      foreach (var item in markups)
      {
        if (!Markups.ContainsKey(item.Kind))
          Markups.Add(item.Kind, item);
        else
          Markups[item.Kind] = item;
      }
    }

    /// <summary>
    /// Null means either that this kind has no markup or that its stored markup is null;
    /// CalculationMarkup treats both cases as zero.
    /// </summary>
    public double? GetMarkup(ResourceKind kind)
    {
      if (Markups.ContainsKey(kind))
        return Markups[kind].Markup;
      else
        return default;
    }

    /// <summary>
    /// Only changes a kind that is already present; for an absent kind the value is dropped and no
    /// entry is created.
    /// </summary>
    public void SetMarkup(ResourceKind kind, double value)
    {
      if (!Markups.ContainsKey(kind))
        return;
      Markups[kind].Markup = value;
    }
  }
}
