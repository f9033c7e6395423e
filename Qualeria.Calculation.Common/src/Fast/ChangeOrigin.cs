// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Fast
{
    /// <summary>
    /// Where a change message comes from.
    /// </summary>
    public enum ChangeOrigin
    {
        Database,
        Code
    }

    /// <summary>
    /// Where a change message goes to.
    /// </summary>
    public enum ChangeDirection
    {
        ToGui
    }
}
