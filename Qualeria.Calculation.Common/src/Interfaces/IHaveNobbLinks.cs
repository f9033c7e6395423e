/*
 * Exposes NobbLinks as a read-only sequence; changes go through AddNobbLinks and RemoveNobbLinks,
 * which each take a whole sequence.
 */
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveNobbLinks
    {
        IEnumerable<INobbLink> NobbLinks { get; }

        void AddNobbLinks(IEnumerable<INobbLink> nobbLinks);

        void RemoveNobbLinks(IEnumerable<INobbLink> nobbLinks);
    }
}
