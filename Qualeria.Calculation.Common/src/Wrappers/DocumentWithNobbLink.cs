/*
 * Groups an INobbLink, an INobbDoc and a document. Each is set once through the constructor, in
 * that order, and is read-only afterwards.
 */
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Wrappers
{
    public class DocumentWithNobbLink
    {
        public INobbLink NobbLink { get; private set; }
        public INobbDoc NobbDoc { get; private set; }
        public IDocument Document { get; private set; }

        public DocumentWithNobbLink(INobbLink nl, INobbDoc nd, IDocument d)
        {
            NobbLink = nl;
            NobbDoc = nd;
            Document = d;
        }
    }
}
