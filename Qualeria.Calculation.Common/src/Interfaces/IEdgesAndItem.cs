/*
 * Flattens an edge between two calculation items, together with fields describing its target item,
 * into one record. Source and target each carry an ID, a single-character item type and a name.
 * The edge itself carries quantity, order, weight, an optional flag and cost figures, and every
 * member prefixed Target describes the target item. Most figures are nullable, so a missing value
 * stays distinct from zero.
 */
using Qualeria.Calculation.Common.Tariff;
using System;
using System.Xml.Linq;
using Qualeria.Calculation.Common.Markup;

namespace Qualeria.Calculation.Common.Interfaces
{
    // ReSharper disable once InconsistentNaming
    public interface IEdgesAndItem
    {
        Guid ID { get; set; }

        String QuantityString { get; set; }

        /// <summary>
        /// SourceItemType and TargetItemType are plain chars, so the type itself does not restrict
        /// which codes are allowed.
        /// </summary>
        char SourceItemType { get; set; }

        Guid SourceID { get; set; }

        Guid TargetID { get; set; }

        String SourceName { get; set; }

        char TargetItemType { get; set; }

        String TargetName { get; set; }

        String TargetUnit { get; set; }

        Guid CalculationID { get; set; }

        int? Order { get; set; }

        /// <summary>
        /// Quantity is a non-nullable double and always holds a number, whereas the amendment,
        /// delta, QuantityZenvoria and tariff quantities may be null.
        /// </summary>
        double Quantity { get; set; }

        double? QuantityAmendment { get; set; }

        double? QuantityDelta { get; set; }

        double? QuantityZenvoria { get; set; }

        double? QuantityTariff { get; set; }

        /// <summary>
        /// Sales price, full cost, and gross and net time consumption each pair a total with a
        /// Unit-prefixed figure; salary, material, subcontractor cost, Gwp and Consumption have no
        /// unit counterpart.
        /// </summary>
        double? SalesPrice { get; set; }

        double? UnitSalesPrice { get; set; }

        double? FullCost { get; set; }

        double? SalaryCost { get; set; }

        double? MaterialCost { get; set; }

        double? SubcontractorCost { get; set; }

        double? Gwp { get; set; }

        double? UnitFullCost { get; set; }

        double? Consumption { get; set; }

        double? TimeConsumptionGross { get; set; }

        double? UnitTimeConsumptionGross { get; set; }

        double? TimeConsumptionNet { get; set; }

        double? UnitTimeConsumptionNet { get; set; }

        /// <summary>
        /// Factor is a nullable float, narrower than the doubles used for the other figures.
        /// </summary>
        float? Factor { get; set; }

        String? TariffData { get; set; }

        [Obsolete("Use TargetDescriptionHtml instead")]
        String TargetDescription { get; set; }

        String TargetDescriptionHtml { get; set; }

        String TargetDimension { get; set; }

        double TargetRate { get; set; }

        bool? TargetOverrideAdvancedProfitRate { get; set; }

        /// <summary>
        /// TargetOptional belongs to the target item and Optional to the edge, with
        /// TargetDefaultOptional as a third, nullable flag.
        /// </summary>
        bool TargetOptional { get; set; }

        bool Optional { get; set; }

        double Weight { get; set; }

        bool? TargetDefaultOptional { get; set; }

        bool? TargetIsTemplate { get; set; }

        double? TargetProfit { get; set; }

        Guid? TargetOriginID { get; set; }

        /// <summary>
        /// TargetOriginType is a plain Int32 that sits with the nullable TargetOriginID and
        /// TargetOriginIsPriceBank.
        /// </summary>
        Int32 TargetOriginType { get; set; }

        bool? TargetOriginIsPriceBank { get; set; }

        String TargetCustomIdentifier { get; set; }

        String TargetIfcDrawingID { get; set; }

        String TargetIfcDrawingType { get; set; }

        String TargetIfcReference { get; set; }

        String TargetCode { get; set; }

        String? TargetCodeType { get; set; }

        /// <summary>
        /// TargetCodeUserSelection and TargetNumberDetails hold nullable XML elements rather than
        /// typed values.
        /// </summary>
        XElement? TargetCodeUserSelection { get; set; }

        String TargetNumber { get; set; }

        XElement? TargetNumberDetails { get; set; }

        [Obsolete("Use TargetUserDescriptionHtml instead")]
        String TargetUserDescription { get; set; }

        String TargetUserDescriptionHtml { get; set; }

        String TargetExternalComment { get; set; }

        String TargetInternalComment { get; set; }

        int? TargetInOutCode { get; set; }

        Guid? TargetMilestoneId { get; set; }

        String TargetMilestoneName { get; set; }

        String TargetFireClass { get; set; }

        double? TargetUValue { get; set; }

        int? TargetItemSubType { get; set; }

        String TargetNS3459ID { get; set; }
        String TargetNS3459Number { get; set; }
        String TargetNS8360ID { get; set; }
        String TargetCodeRevision { get; set; }

        String TargetCodeName { get; set; }

        Guid? TargetCandidateId { get; set; }

        Guid? TargetCandidateContactID { get; set; }

        Guid? TargetBuildingTypeID { get; set; }

        String TargetBuildingPartNumber { get; set; }

        String TargetTradeNr { get; set; }

        bool TargetIsFinished { get; set; }

        bool TargetIsExpired { get; set; }

        String TargetArticleNumber { get; set; }

        int? TargetKind { get; set; }

        bool? TargetIsPrecut { get; set; }
        double? TargetPrecutPercent { get; set; }
        double? TargetPrecutLength { get; set; }
        Guid? TargetSupplierID { get; set; }

        String TargetSupplierName { get; set; }

        Guid? TargetArticleID { get; set; }

        int TargetArticleNumberType { get; set; }

        Int64? TargetGtinNumber { get; set; }

        bool? TargetVATExemption { get; set; }

        Guid? ConnectedCalculationItemId { get; set; }
        
        bool ConsumptionIsLocked { get; set; }



    }
}
