namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// A document version whose content is stored as a blob.
    /// </summary>
    public interface IBinaryVersion : IDocumentVersion
    {
    }
}
