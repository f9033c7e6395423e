/*
 * Declares a calculation graph node with its kind letter, sub type, texts, settings, calculation
 * link, child items and tender posts. It also offers edge editing and reads of its post number
 * parts.
 */
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Menu;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// A node of the calculation graph: the root ('C'), a group ('G'), an element ('E'), a post ('P'),
    /// a description ('D') or a resource ('R'), with its in- and out-edges.
    /// </summary>
    public interface ICalculationItem : INotifyPropertyChanged, IHaveOutEdges, IHaveInEdges, IHaveTags, IHaveRate, IOrigin, IHaveIfcConnection
    {
        char ItemType { get; set; }
        Guid CalculationId { get; set; }
        ItemSubType ItemSubType { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string Unit { get; set; }
        string Dimension { get; set; }
        bool? IsTemplate { get; set; }
        bool Optional { get; set; }
        double? Profit { get; set; }
        double SumQuantity { get; }
        ICalculationSettings CalculationSettings { get; set; }
        ICalculation Calculation { get; set; }
        IEnumerable<ICalculationItem> Items { get; }
        IEnumerable<ITenderPost> TenderPosts { get; }
        int? Floor { get; set; }
        int? Counter { get; set; }
        XElement NumberDetailsStorage { get; set; }
        OriginType OriginType { get; set; }
        bool IsCarpenter { get; }

        /// <summary>
        /// triggerEvent defaults to false when the caller omits it.
        /// </summary>
        void AddOutEdge(ICalculationEdge edge, bool triggerEvent = false);
        void RemoveChild(ICalculationEdge edge);
        /// <summary>
        /// The overloads take a level as either enum, which ConvertToNumberFormatType links by
        /// mapping every custom level to Name. trimZeros and ignoreIfTemplate both default to
        /// false.
        /// </summary>
        string GetPostNumberPartValue(ZenvoriaMenuItemTypes type, bool trimZeros = false, bool ignoreIfTemplate = false);
        string GetPostNumberPartValue(NumberFormatType type, bool trimZeros = false, bool ignoreIfTemplate = false);
        NumberPart GetPostNumberPart(NumberFormatType type);
        /// <summary>
        /// Only the menu-type overload also reports the part's index, through out.
        /// </summary>
        NumberPart GetPostNumberPart(ZenvoriaMenuItemTypes type, out int index);
    }
}
