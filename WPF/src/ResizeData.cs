/*
 * Reacts to the root element shrinking by narrowing one visible Aside column in the grid, so the
 * grid fits inside the root again with 16 px to spare.
 */
namespace WPF
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    internal class ResizeData
    {
        private readonly Grid _panel;
        private readonly double _defaultContentWidth;

        public ResizeData(Grid panel, double defaultContentWidth)
        {
            _panel = panel;
            _defaultContentWidth = defaultContentWidth;
        }

        public void RootSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only shrinking is handled; a root that grows or keeps its width changes nothing.
            if (e.NewSize.Width >= e.PreviousSize.Width)
            {
                return;
            }

            if (_panel.ActualWidth + 16 <= e.NewSize.Width)
            {
                return;
            }

            // For example, a 1000 px panel in a root that is now 900 px gives a margin of 116. An
            // aside column at 400 becomes 284, while one at 300 would drop to 184 and is skipped.
            var margin = _panel.ActualWidth - e.NewSize.Width + 16;

            var asides = _panel.Children.Cast<object>().Where(a => a is Aside).Cast<Aside>().Where(a => a.Visibility != Visibility.Collapsed).ToList();

            for (var i = 0; i < asides.Count; i++)
            {
                var column = Grid.GetColumn(asides[i]);

                var newWidth = _panel.ColumnDefinitions[column].ActualWidth - margin;
                if (newWidth >= _defaultContentWidth)
                {
                    _panel.ColumnDefinitions[column].Width = new GridLength(newWidth);
                    // Only the first aside that can absorb the whole margin while staying at the
                    // default width or above is shrunk; if none can, nothing changes.
                    break;
                }
            }
        }
    }
}
