using Newtonsoft.Json;
using System;

namespace Qualeria.Calculation.Common.Markup
{
  /// <summary>
  /// A markup level to be used when adding or merging markups.
  /// </summary>
  [Serializable]
  public class ResourceTypeMarkup
  {
    /// <summary>
    /// The kind of resource for the margup level
    /// </summary>
    public ResourceKind Kind { get; private set; }

    /// <summary>
    /// If null, the default value will be used when calculating.
    /// </summary>
    public double? Markup { get; set; }

    public ResourceTypeMarkup(ResourceKind kind, double? markup)
    {
      Kind = kind;
      this.Markup = markup;
    }
  }
}
