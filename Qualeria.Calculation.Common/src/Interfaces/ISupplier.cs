/*
 * A supplier with a name and an optional contact reached through ContactID. Its article list is
 * read-only and can be extended through this interface only via AddArticle.
 */
using System;
using System.Collections.Generic;
using Qualeria.Calculation.Common.Contact.Interfaces;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ISupplier
    {
        Guid ID { get; set; }

        string Name { get; set; }

        IContact? Contact { get; }
        Guid? ContactID { get; set; }
        IEnumerable<IArticle> Articles { get; }
        void AddArticle(IArticle article);
    }
}
