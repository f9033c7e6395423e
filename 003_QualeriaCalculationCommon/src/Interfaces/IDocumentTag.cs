namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IDocumentTag
    {
        IDocument Document { get; }
    }
}
