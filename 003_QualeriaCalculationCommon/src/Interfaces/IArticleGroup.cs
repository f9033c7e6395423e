using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IArticleGroup
    {
        Guid ID { get; set; }

        void SetArticlesFrom(IEnumerable<IArticle> articles);
    }
}
