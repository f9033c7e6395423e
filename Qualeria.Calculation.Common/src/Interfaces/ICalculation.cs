/*
 * Describes one calculation: its identity, owning project, dates, descriptive fields, and the
 * collections of items, elements, posts, resources and edges reached from its root. Created is not
 * nullable, but Modified, TenderDate, DrawingDate and LastRevised are, so consumers must handle
 * those dates being absent.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ICalculation : ICalculationSettings, IHaveTags, Qualeria.Utilities.Interfaces.IIdentifiable
    {
        /// <summary>
        /// Owner and Project are both typed ICalculationProject, and ProjectId is a separate
        /// nullable Guid; the contract does not tie the three together, so check how an
        /// implementation treats the others before setting one.
        /// </summary>
        ICalculationProject Owner { get; set; }

        System.Guid? ProjectId { get; set; }

        string Name { get; set; }

        System.DateTime? TenderDate { get; set; }

        string Number { get; set; }

        System.Collections.Generic.IEnumerable<ICalculationEdge> SubContractors();

        System.DateTime? Modified { get; set; }

        /// <summary>
        /// Root has its own setter, and SetRoot below is a second way to assign it.
        /// </summary>
        IRoot Root { get; set; }

        System.DateTime Created { get; set; }

        IUser CreatedBy { get; set; }

        bool UseRealProjectNumberForOrders { get; set; }

        ICalculationProject Project { get; set; }

        System.Xml.Linq.XElement TimeAdittionTable { get; set; }

        string Description { get; set; }

        string DatabaseVersion { get; set; }

        double? TimeTariffFactorTimber { get; set; }

        double? TimeTariffFactorMasonry { get; set; }

        string HouseType { get; set; }

        string DrawingNo { get; set; }

        System.DateTime? DrawingDate { get; set; }

        System.Guid? SalesPersonID { get; set; }

        System.Guid? BuildingManagerID { get; set; }

        System.DateTime? LastRevised { get; set; }

        string Filepath { get; set; }

        string FilepathConverted { get; set; }

        System.Collections.Generic.IEnumerable<ICalculationItem> Items { get; }

        /// <summary>
        /// Returns an array, so callers can index and count it without enumerating again, unlike
        /// the CalculationEdges enumerable.
        /// </summary>
        ICalculationEdge[] GetAllEdgesOrdered();

        System.Collections.Generic.IEnumerable<IElement> Elements { get; }

        System.Collections.Generic.IEnumerable<IPost> Posts { get; }

        System.Collections.Generic.IEnumerable<IResource> Resources { get; }

        string CurrentLevel1Number { get; }

        string CurrentLevel2Number { get; }

        string CurrentLevel3Number { get; }

        System.Collections.Generic.IEnumerable<ICalculationEdge> CalculationEdges { get; }

        void SetRoot(IRoot root);
    }
}
