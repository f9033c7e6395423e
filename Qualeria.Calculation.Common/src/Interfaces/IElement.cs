/*
 * Extends numbered items with UValue, FireClass, AddPost returning the new edge, and Remove.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IElement : ICalculationItemWithNumber, IHaveNS8360ID
    {
        double? UValue { get; set; }
        string FireClass { get; set; }
        ICalculationEdge AddPost(IPost post, double quantity);
        void Remove(IPost post);
    }
}
