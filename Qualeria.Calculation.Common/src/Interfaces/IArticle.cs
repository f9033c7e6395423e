namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// An article of a supplier's product list, in an article group.
    /// </summary>
    public interface IArticle
    {
    }
}
