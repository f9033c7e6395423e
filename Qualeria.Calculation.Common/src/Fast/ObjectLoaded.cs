using Newtonsoft.Json;
using Qualeria.Calculation.Common.Interfaces;


// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Fast
{
    /// <summary>
    /// Represents the operation that is executed after the loaded calculation is ready for use
    /// (after merging with live data, when the live data exists).
    /// </summary>
    public  class ObjectLoaded : OperationBase<ICanResetPropertyChangedHandler>
    {
    }
}
