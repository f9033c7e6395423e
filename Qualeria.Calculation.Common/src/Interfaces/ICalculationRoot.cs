namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// The top item of a calculation ('C'), holding the sums of the tree below it.
    /// </summary>
    public interface ICalculationRoot : ICalculationItem
    {
        double SumTotal { get; }
        void UpdateSums();
    }
}
