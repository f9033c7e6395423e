namespace Qualeria.Calculation.Common.Hierarchy
{
  /// <summary>
  /// Base class for direct hierarchy helper classes
  /// </summary>
  public abstract class DirectHierarchyHelper
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DirectHierarchyHelper"/> class.
    /// </summary>
    protected DirectHierarchyHelper()
    {
    }
  }
}
