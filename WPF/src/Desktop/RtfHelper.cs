/*
 * Turns rich text into a TextBlock in two steps: RtfToFlowConverter reads the text (RTF,
 * FlowDocument XAML or plain text) into a document whose content is saved as XAML paragraphs, and
 * those paragraphs become the lines of a wrapping TextBlock built on the given dispatcher's thread.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;
using WPF;

namespace Qualeria.Utilities.Desktop
{
    public static class RtfHelper
    {
        /// <summary>
        /// The text's content as a XAML Section holding its paragraphs.
        /// </summary>
        public static string GetStringAsXamlParagraphs(string text)
        {
            // The document's width does not reach its saved content, so it is left unset.
            var document = (FlowDocument)new RtfToFlowConverter().Convert(new object[] { text, double.NaN }, typeof(FlowDocument), null, CultureInfo.CurrentCulture);
            return FlowDocumentConverter.SerializeFlowDocument(document);
        }

        /// <summary>
        /// One TextBlock with the inlines of every paragraph, a line break between paragraphs.
        /// </summary>
        public static TextBlock GetParagraphsAsTextBlock(string xamlParagraphs, Dispatcher dispatcher)
        {
            return dispatcher.Invoke(() =>
            {
                var textBlock = new TextBlock { TextWrapping = TextWrapping.Wrap };
                object content = XamlReader.Parse(xamlParagraphs);
                // Text within a single paragraph is saved as one Span instead of a Section.
                if (content is Span span)
                {
                    textBlock.Inlines.Add(span);
                    return textBlock;
                }

                var section = (Section)content;
                bool first = true;
                foreach (Paragraph paragraph in section.Blocks.OfType<Paragraph>().ToList())
                {
                    if (!first)
                        textBlock.Inlines.Add(new LineBreak());
                    first = false;

                    // An inline has one parent, so it leaves the paragraph before joining the
                    // TextBlock.
                    var inlines = paragraph.Inlines.ToList();
                    paragraph.Inlines.Clear();
                    textBlock.Inlines.AddRange(inlines);
                }

                return textBlock;
            });
        }
    }
}
