/*
 * Declares a calculation graph edge as a QuickGraph IEdge between two ICalculationItem nodes. The
 * edge also carries tags, change notification, quantity parts, costs, times and state flags.
 */
using QuickGraph;
using System;
using System.ComponentModel;

namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// A link from a parent item (Source) to a child item (Target) with the quantity of the child
    /// and the costs, prices and times that follow from it.
    /// </summary>
    public interface ICalculationEdge : IEdge<ICalculationItem>, IHaveTags, INotifyPropertyChanged
    {
        /// <summary>
        /// new hides IEdge's get-only Source and Target with settable ones; code holding the edge
        /// as IEdge&lt;ICalculationItem&gt; can only read them.
        /// </summary>
        new ICalculationItem Source { get; set; }
        new ICalculationItem Target { get; set; }
        /// <summary>
        /// The ids are get-only, so they cannot be assigned through this interface.
        /// </summary>
        Guid SourceID { get; }
        Guid TargetID { get; }
        Guid CalculationId { get; set; }
        ICalculationSettings CalculationSettings { get; set; }
        Guid? ConnectedCalculationItemId { get; set; }
        bool IsTariffEdge { get; }
        bool ConsumptionIsLocked { get; set; }
        int? Order { get; set; }

        /// <summary>
        /// Quantity is a plain double, while the amendment, Zenvoria, tariff and delta parts are
        /// nullable. QuantitySum and HaveQuantityDelta are get-only.
        /// </summary>
        double Quantity { get; set; }
        double? QuantityAmendment { get; set; }
        double? QuantityZenvoria { get; set; }
        double? QuantityTariff { get; set; }
        double? QuantityDelta { get; set; }
        bool HaveQuantityDelta { get; }
        double QuantitySum { get; }
        string QuantityString { get; set; }
        bool HaveQuantityString { get; }
        float? Factor { get; set; }
        double? Capasity { get; set; }
        string TariffData { get; set; }

        double FullCost { get; set; }
        double MaterialCost { get; set; }
        double SubcontractorCost { get; set; }
        double SalaryCost { get; set; }
        double Gwp { get; set; }
        double Weight { get; set; }
        double UnitFullCost { get; set; }
        double SalesPrice { get; set; }
        double UnitSalesPrice { get; set; }
        double Consumption { get; set; }
        double TimeConsumption { get; set; }
        double TimeConsumptionGross { get; set; }
        double UnitTimeConsumption { get; set; }

        bool IsOptional { get; set; }
        bool IsTargetFamily { get; }
    }
}
