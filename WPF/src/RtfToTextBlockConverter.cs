/*
 * Builds a TextBlock from rich text through RtfHelper. When a Guid is bound as a third value, the
 * result is stored as serialized XAML in a static cache shared by every instance. Later
 * conversions with the same id reload that XAML instead of converting the text again. The cache is
 * keyed by id alone, so new text under an already cached id keeps showing the cached version.
 */
using Qualeria.Utilities.Desktop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Diagnostics;
using System.Windows.Markup;
using System.Windows.Threading;

namespace WPF
{
    /// <summary>
    /// RTF converter for TextBlocks. Still some issues with Xaml heights and/or the viewer.
    /// </summary>
    public class RtfToTextBlockConverter : OneWayMultiValueConverter
    {
        /// <summary>
        /// The cache is public and settable, so other code can clear or replace it; the shown code
        /// never removes entries except after a failed load.
        /// </summary>
        public static IDictionary<Guid, string> Cache { get; set; }

        static RtfToTextBlockConverter()
        {
            Cache = new Dictionary<Guid, string>();
        }

        /// <summary>
        /// Supports the arguments (string, double, Guid)
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // At least the text and the width are required; fewer values throw.
            if (values.Count() < 2)
                throw new ArgumentException("Incorrect values provided to RtfToFlowConverter");
            // Null or empty text gives an empty TextBlock and never touches the cache.
            if (values[0] == null || values[0].ToString() == string.Empty)
                return new TextBlock();
            string xaml = null;
            double width = values[1] == DependencyProperty.UnsetValue ? double.NaN : System.Convert.ToDouble(values[1]);
            TextBlock doc = null;
            if (values.Length == 3 && values[2] is Guid)
            {
                var id = (Guid)values[2];
                // If the cached XAML fails to load, the entry is dropped and conversion falls
                // through to rebuild and re-cache it from the text.
                try
                {
                    // Yes, the first time is regenerated but it's relaly not thaaat expensive
                    if (Cache.ContainsKey(id))
                    {
                        xaml = (Cache[id]);
                        using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
                        {
                            // If the cached XAML loads as something other than a TextBlock, the
                            // cast yields null and that null is returned.
                            doc = XamlReader.Load(stream) as TextBlock;
                            return doc;
                        }
                    }
                }
                catch
                {
                    Console.WriteLine("DEBUG: Error during Cache operation, must regenerate Xaml");
                    Cache.Remove(id);
                }
            }

            xaml = values[0].ToString();           


            doc = RtfHelper.GetParagraphsAsTextBlock(RtfHelper.GetStringAsXamlParagraphs(xaml), Dispatcher.CurrentDispatcher);
            // MaxWidth is fixed at 800 rather than taken from the bound width.
            doc.MaxWidth = 800; // Expected Huge One...


            if (values.Length == 3 && values[2] is Guid)
            {
                var id = (Guid)values[2];
                // Entries are only added when absent and are never overwritten here.
                if (!Cache.ContainsKey(id))
                {
                    string newXaml = XamlWriter.Save(doc);
                    Cache[id] = newXaml;
                }
            }
            return doc;
        }
    }
}
