namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// A text-only item ('D') in the tree.
    /// </summary>
    public interface IDescription : ICalculationItemWithNumber
    {
    }
}
