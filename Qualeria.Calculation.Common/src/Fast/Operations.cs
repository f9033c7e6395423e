/*
 * Defines the message objects that describe a change to one calculation. Each names the
 * calculation by Guid and gives the change's origin and direction. It carries the affected edge or
 * item and a flag for automatic recalculation. OperationBase pairs a calculation ID with a typed
 * payload.
 */
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Fast;

public class EdgeChanged
{
    public Guid CalculationId { get; set; }
    public ChangeOrigin Source { get; set; }
    public ChangeDirection Target { get; set; }
    public ICalculationEdge Edge { get; set; }
    /// <summary>
    /// Travels with the change. These classes do not act on it themselves.
    /// </summary>
    public bool AutoCalculate { get; set; }
}

public class ItemChanged
{
    public Guid CalculationId { get; set; }
    public ChangeOrigin Source { get; set; }
    public ChangeDirection Target { get; set; }
    public ICalculationItem Item { get; set; }
    public bool AutoCalculate { get; set; }
}

public class ItemCreated
{
    public Guid CalculationId { get; set; }
    public ChangeOrigin Source { get; set; }
    public ChangeDirection Target { get; set; }
    public ICalculationItem Item { get; set; }
    public bool AutoCalculate { get; set; }
}

public abstract class OperationBase<T>
{
    public Guid CalculationId { get; set; }
    public T Item { get; set; }
}
