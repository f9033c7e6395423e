/*
 * Pairs a document with its link, both fixed once set. The constructor takes the link first and
 * the document second.
 */
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Wrappers
{
    public class DocumentWithLink
    {
        public IDocument Document { get; private set; }
        public IDocumentLink DocumentLink { get; private set; }

        public DocumentWithLink(IDocumentLink link, IDocument doc)
        {
            Document = doc;
            DocumentLink = link;
        }
    }
}
