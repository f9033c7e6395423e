namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// An item that carries a number: group, element, post or description.
    /// </summary>
    public interface ICalculationItemWithNumber : ICalculationItem, IHaveNumber, IHaveCode, IHaveDescription, IHaveNS3459ID, ICanFinish
    {
    }
}
