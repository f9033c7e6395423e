/*
 * Turns text into a FlowDocument sized to the bound width. It loads the text as RTF, FlowDocument
 * XAML or plain text, depending on how the trimmed text begins. With a Guid as the third value,
 * the built document is serialized to XAML in a static cache shared by all instances. Later calls
 * with that id load the cached XAML, set only the page width and ignore the current text. Both
 * paths write their elapsed milliseconds to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace WPF
{
    /// <summary>
    /// String converter that converts strings into FlowDocuments,
    /// if the string starts with {\rtf then it will load as RTF,
    /// if it starts with &lt;Flow as Xaml, else as plain text.
    /// Supports (string, double) and (string, double, Guid) for cacheing.
    /// </summary>
    public class RtfToFlowConverter : OneWayMultiValueConverter
    {
        /// <summary>
        /// The cache is keyed by id alone and never trimmed here; other code can remove entries to
        /// force a rebuild.
        /// </summary>
        public static IDictionary<Guid, string> Cache { get; set; }

        static RtfToFlowConverter()
        {
            Cache = new Dictionary<Guid, string>();
        }

        /// <summary>
        /// Supports the arguments (string, double, Guid)
        /// </summary>        
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() < 2)
                throw new ArgumentException("Incorrect values provided to RtfToFlowConverter");
            // A non-string or empty first value gives an empty document and bypasses the cache.
            if (values[0] == null || !(values[0] is string) || values[0].ToString() == string.Empty)
                return new FlowDocument();
            string xaml = null;
            FlowDocument doc = null;
            // The width may be a number or numeric text; it sets both page and column width when
            // the document is built.
            double width = System.Convert.ToDouble(values[1]);
            var stopwatch = new Stopwatch();

            TextRange range = null;

            if (values.Length == 3 && values[2] is Guid)
            {
                var id = (Guid)values[2];

                if (Cache.ContainsKey(id))
                {
                    stopwatch.Start();
                    {
                        xaml = (Cache[id]);
                                                    
                        using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
                        {
                            doc = XamlReader.Load(stream) as FlowDocument;
                            // On the cached path only PageWidth comes from the current width;
                            // every other property comes from the stored XAML.
                            doc.PageWidth = width;
                        }
                                                    
                    }
                    stopwatch.Stop();                    
                    Console.WriteLine("Fetch cached document: " + stopwatch.ElapsedMilliseconds);

                    return doc;
                }

            }

            {
                stopwatch.Reset();
                stopwatch.Start();
                xaml = values[0].ToString();
                // A fixed column width equal to the page width keeps the content in a single
                // column as wide as the target.
                doc = new FlowDocument()
                {
                    IsColumnWidthFlexible = false,
                    IsOptimalParagraphEnabled = true,
                    LineStackingStrategy = LineStackingStrategy.MaxHeight,
                    ColumnWidth = width,
                    PageWidth = width
                };

                // The range spans the whole empty document, so Load fills it with the stream's
                // content.
                range = new TextRange(doc.ContentStart, doc.ContentEnd);
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
                {
                    string trimmed = xaml.Trim();
                    // Detection uses the trimmed text, so RTF preceded by spaces or line breaks is
                    // still recognised; the stream itself holds the untrimmed bytes.
                    if (trimmed.StartsWith("{\\rtf"))
                    {
                        range.Load(stream, DataFormats.Rtf);
                    }
                    else if (trimmed.StartsWith("<Flow"))
                    {
                        range.Load(stream, DataFormats.Xaml);
                    }
                    else
                    {
                        // Any other text, including XAML with a different root, is loaded as plain
                        // text.
                        range.Load(stream, DataFormats.Text);
                    }
                }
                stopwatch.Stop();                
                Console.WriteLine("Create FlowDocument: " + stopwatch.ElapsedMilliseconds);

                if (values.Length == 3 && values[2] is Guid)
                {
                    var id = (Guid)values[2];
                    if (!Cache.ContainsKey(id))
                    {
                        // The cache stores the loaded document rather than the source text, so
                        // later calls skip format detection and parsing.
                        string newXaml = XamlWriter.Save(doc);
                        Cache[id] = newXaml;
                    }
                }
            }

            return doc;
        }
    }
}
