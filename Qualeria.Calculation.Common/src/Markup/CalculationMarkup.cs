/*
 * Keeps the markup items of one calculation in a dictionary keyed by chapter string, and derives
 * markup percentages and salary rates from them. AddMarkup fills the dictionary and the Get
 * methods read it. Save and Load turn the whole object into JSON text and back through Json.NET.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Markup
{
  [Serializable]
  public class CalculationMarkup
  {
    public MarkupSource Source { get; set; }

    public string Description { get; set; }

    public Guid CalculationID { get; private set; }

    public Dictionary<string, MarkupItem> ChapterMarkups { get; set; }

    public CalculationMarkup(Guid calculationID)
    {
      ChapterMarkups = new Dictionary<string, MarkupItem>();
      CalculationID = calculationID;
    }

    internal CalculationMarkup()
    {
      ChapterMarkups = new Dictionary<string, MarkupItem>();
    }

    /// <summary>
    /// The first entry for a chapter key wins: a repeated key returns at once and leaves the stored
    /// price and markups unchanged.
    /// </summary>
    public void AddMarkup(string chapterKey, decimal price, IEnumerable<ResourceTypeMarkup> markups)
    {
      if (ChapterMarkups.ContainsKey(chapterKey))
      {
        var original = ChapterMarkups[chapterKey];
        return;
      }
      MarkupItem pricemarkup = new MarkupItem(chapterKey);
      pricemarkup.Price = price;
      foreach (var markup in markups)
        pricemarkup.AddMarkup(markup);
      ChapterMarkups.Add(chapterKey, pricemarkup);
    }

    /// <summary>
    /// Tries the exact key first, then the form returned by StringUtils.TrimZeros, and returns null
    /// when neither is stored.
    /// </summary>
    public MarkupItem GetMarkupItem(string accountPlanLevelNr)
    {
      MarkupItem item = null;
      if (ChapterMarkups.ContainsKey(accountPlanLevelNr))
      {
        item = ChapterMarkups[accountPlanLevelNr];
      }
      if (item == null)
      {
        string zeroTrimmed = Utilities.StringUtils.TrimZeros(accountPlanLevelNr);
        if (ChapterMarkups.ContainsKey(zeroTrimmed))
        {
          item = ChapterMarkups[zeroTrimmed];
        }
      }
      return item;
    }

    /// <summary>
    /// Looks up only the exact key; a missing chapter and a null markup both give 0.
    /// </summary>
    public double GetMarkup(string chapterKey, ResourceKind kind)
    {
      MarkupItem item = null;
      if (ChapterMarkups.ContainsKey(chapterKey))
      {
        item = ChapterMarkups[chapterKey];
      }
      if (item == null)
        return 0;
      double? res = item.GetMarkup(kind);
      if (res == null)
        return 0;
      else
        return (double)res;
    }

    public decimal GetSalaryRate(string chapterKey)
    {
      MarkupItem item = null;
      if (ChapterMarkups.ContainsKey(chapterKey))
      {
        item = ChapterMarkups[chapterKey];
      }
      decimal salary = 0;
      if (item != null)
      {
        double? salaryMarkup = item.GetMarkup(ResourceKind.Salary);

        // Markups are percentages: price 400 with salary markup 25 gives 400 * 1.25 = 500. A null
        // markup leaves the price as it is, and an unknown chapter gives 0.
        salary = item.Price * (decimal)(1.0d + ((salaryMarkup == null) ? 0.0d : ((double)salaryMarkup / 100.0d)));
      }
      return salary;
    }

    public string Save()
    {
      return JsonConvert.SerializeObject(this);
    }

    /// <summary>
    /// Empty input, or a parse failure after it has been logged, gives a new markup with no
    /// chapters.
    /// </summary>
    public static CalculationMarkup Load(string markupData)
    {
      if (string.IsNullOrEmpty(markupData))
        return new CalculationMarkup();
      try
      {
        // Default constructor handling makes Json.NET use the public constructor, so
        // CalculationID, which has a private setter, is filled in through its parameter.
        return JsonConvert.DeserializeObject<CalculationMarkup>(markupData, new JsonSerializerSettings { ConstructorHandling = ConstructorHandling.Default });
      }
      catch (Exception ex)
      {
        Utilities.FileUtils.LogError(ex, "Qualeria");
      }
      return new CalculationMarkup();
    }
  }
}
