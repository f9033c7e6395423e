/*
 * Turns rich text into a TextBlock in two steps: the text (RTF, FlowDocument XAML or plain text,
 * told apart as RtfToFlowConverter does) is read into XAML paragraphs, and those paragraphs become
 * the lines of a wrapping TextBlock built on the given dispatcher's thread.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Qualeria.Utilities.Desktop
{
    public static class RtfHelper
    {
        /// <summary>
        /// The text's content as a XAML Section holding its paragraphs.
        /// </summary>
        public static string GetStringAsXamlParagraphs(string text)
        {
            var document = new FlowDocument();
            var range = new TextRange(document.ContentStart, document.ContentEnd);
            string trimmed = text.Trim();
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
            {
                if (trimmed.StartsWith("{\\rtf"))
                    range.Load(stream, DataFormats.Rtf);
                else if (trimmed.StartsWith("<Flow"))
                    range.Load(stream, DataFormats.Xaml);
                else
                    range.Load(stream, DataFormats.Text);
            }

            using (var stream = new MemoryStream())
            {
                range.Save(stream, DataFormats.Xaml);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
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
