/*
 * Extends ICalculationItem with the same capability interfaces as IRoot except ICalculationRoot,
 * and adds only a settable Number.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ICalculationItemGroup : ICalculationItem, System.ComponentModel.INotifyPropertyChanged, IHaveOutEdges, IHaveInEdges, IHaveRate, IHaveTags, Qualeria.Utilities.Interfaces.IIdentifiable, IOrigin
    {
        string Number { get; set; }
    }

}
