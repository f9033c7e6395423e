/*
 * A document tag with a numeric code, a name and an optional order.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IDocumentTag
    {
        IDocument Document { get; }

        System.Guid ID { get; set; }

        int Code { get; set; }

        string Name { get; set; }

        int? Order { get; set; }
    }
}
