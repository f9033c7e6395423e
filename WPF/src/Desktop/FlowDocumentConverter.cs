/*
 * Turns a FlowDocument's content into XAML text, e.g. to tell whether a document was changed.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace Qualeria.Utilities.Desktop
{
    public static class FlowDocumentConverter
    {
        public static string SerializeFlowDocument(FlowDocument document)
        {
            var range = new TextRange(document.ContentStart, document.ContentEnd);
            using (var stream = new MemoryStream())
            {
                range.Save(stream, DataFormats.Xaml);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
