using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// Finds a resource already in a calculation, to be reused instead of added again.
    /// </summary>
    public interface IResourceSearcher
    {
        IResource GetResource(ICalculation calculation, Guid resourceId, string ifcReference, double? precutLength);

        IResource GetResourceByArticleNumber(ICalculation calculation, string articleNumber, string ifcReference, double? precutLength);

        ICalculationItem GetResourceByCustomIdentifier(ICalculation calculation, string customIdentifier, string ifcReference, double? precutLength);
    }
}
