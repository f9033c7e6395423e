/*
 * One order line linking its order to a calculation item, with a read-only amount and its own
 * settable StatusInternal.
 */
using Qualeria.Calculation.Common.Interfaces;

// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IOrderResource
    {
        IOrder Order { get; }
        double OrderAmount { get; }
        ICalculationItem CalculationItem { get; }
        int? StatusInternal { get; set; }
    }
}
