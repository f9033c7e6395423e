/*
 * Declares the contract for a resource item, which shares edges, rate, tags, origin and IFC
 * connection with posts and groups, and adds Nobb links. It has no number, description or
 * candidate members; instead it covers kind, code, discount, salary and VAT flags, precut
 * settings, and article and supplier details.
 */
using Qualeria.Utilities.Interfaces;
using System;
using System.ComponentModel;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IResource : ICalculationItem, INotifyPropertyChanged, IHaveOutEdges, IHaveInEdges, IHaveRate, IHaveTags
        , IIdentifiable, IOrigin, IHaveNobbLinks, IHaveIfcConnection
    {
        ResourceKind Kind { get; set; }

        string Code { get; set; }

        double? DiscountPercentage { get; set; }

        bool IsSalary { get; }

        bool? IsPrecut { get; set; }

        double? PrecutPercent { get; set; }

        double? PrecutLength { get; set; }

        string ArticleNumber { get; set; }

        bool? VATExemption { get; set; }

        /// <summary>
        /// ConsumptionCalculated is read-only, while QuantityToOrder and ConsumptionToOrder are
        /// settable.
        /// </summary>
        double ConsumptionCalculated { get; }

        double? QuantityToOrder { get; set; }

        double ConsumptionToOrder { get; set; }

        Guid? ArticleID { get; }

        Guid? SupplierID { get; }

        string SupplierName { get; }

        bool ArticleNumberHasValue { get; }

        long? GtinNumber { get; set; }

        ArticleNumberType ArticleNumberType { get; set; }
    }
}
