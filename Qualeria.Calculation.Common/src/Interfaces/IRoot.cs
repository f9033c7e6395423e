/*
 * The root item of a calculation. It adds a filter, numbered posts, element insertion that returns
 * an ICalculationEdge, and a Calculate call to the item interfaces.
 */
using System.Collections.Generic;
using Qualeria.Calculation.Common.Tariff;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IRoot : ICalculationItem, System.ComponentModel.INotifyPropertyChanged, IHaveOutEdges, IHaveInEdges, IHaveRate, IHaveTags, Qualeria.Utilities.Interfaces.IIdentifiable, IOrigin, ICalculationRoot
    {
        ICalculationItemFilter Filter { get; set; }

        IEnumerable<ICalculationItemWithNumber> Posts { get; }

        ICalculationEdge AddElement(IElement element, double quantity);

        IEnumerable<IResource> ResourcesByKind(ResourceKind salary);

        /// <summary>
        /// force defaults to false, so a plain Calculate() call passes false.
        /// </summary>
        void Calculate(bool force = false);
    }

}
