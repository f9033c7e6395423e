using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// An article of a supplier's product list, in an article group.
    /// </summary>
    public interface IArticle
    {
        Guid ID { get; set; }

        string Name { get; set; }

        double? Rate { get; set; }

        bool IsUnitSalary { get; }

        Guid? GroupID { get; set; }

        IArticleGroup ArticleGroup { get; }

        Guid? SupplierID { get; set; }

        ISupplier Supplier { get; }
    }
}
