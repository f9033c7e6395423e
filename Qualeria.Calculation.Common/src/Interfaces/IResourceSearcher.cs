namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// Finds a resource already in a calculation, to be reused instead of added again.
    /// </summary>
    public interface IResourceSearcher
    {
    }
}
