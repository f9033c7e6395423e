/*
 * An Expander that sits in a column of its parent Grid and controls that column's width. Its
 * template buttons toggle expansion, and dragging its splitter resizes the column. Double-clicking
 * the splitter resets the width to the default. The first Aside applied in a grid creates a
 * ResizeData, stores it on the grid and hooks it to the root element's SizeChanged, so the asides
 * shrink when the window narrows. Every path throws if the parent is not a Grid.
 */
namespace WPF
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    [TemplatePart(Name = "PART_openButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_closeButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_splitter", Type = typeof(GridSplitter))]
    public class Aside : Expander
    {
        /// <summary>
        /// This is both the width that a double-click resets to and the smallest width that a drag
        /// or an automatic shrink will set.
        /// </summary>
        private const double _defaultContentWidth = 240;

        static Aside()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Aside), new FrameworkPropertyMetadata(typeof(Aside)));
        }

        /// <summary>
        /// Right flips the sign of the drag, so for a panel on the right, dragging left makes it
        /// wider.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(HorizontalAlignment), typeof(Aside), new PropertyMetadata(HorizontalAlignment.Left));

        public HorizontalAlignment Orientation
        {
            get
            {
                return (HorizontalAlignment)GetValue(OrientationProperty);
            }

            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// This property is attached to the parent Grid rather than to the Aside, so all Asides in
        /// one grid share a single ResizeData.
        /// </summary>
        private static readonly DependencyProperty CollapseGridResizeProperty =
            DependencyProperty.RegisterAttached("CollapseGridResize", typeof(ResizeData), typeof(Aside));

        private static ResizeData GetCollapseGridResize(DependencyObject obj)
        {
            return (ResizeData)obj.GetValue(CollapseGridResizeProperty);
        }

        private static void SetCollapseGridResize(DependencyObject obj, ResizeData value)
        {
            obj.SetValue(CollapseGridResizeProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var grid = Parent as Grid;

            if (grid == null)
            {
                throw new Exception("Parent has to be System.Windows.Controls.Grid");
            }

            SetResizeData(grid);

            ((Button)Template.FindName("PART_openButton", this)).Click += OpenOrClose_Button_OnClick;
            ((Button)Template.FindName("PART_closeButton", this)).Click += OpenOrClose_Button_OnClick;

            // The cast to Thumb works because GridSplitter derives from Thumb, which is where
            // DragDelta comes from.
            Thumb splitter = (Thumb)Template.FindName("PART_splitter", this);
            splitter.DragDelta += GridSplitter_OnDragDelta;
            splitter.MouseDoubleClick += ((sender, args) =>
            {
                var gridDb = Parent as Grid;

                if (gridDb == null)
                {
                    throw new Exception("Parent has to be System.Windows.Controls.Grid");
                }

                // Despite its name, length holds the column index of this Aside.
                var length = Grid.GetColumn(this);

                gridDb.ColumnDefinitions[length].Width = new GridLength(_defaultContentWidth);
            });
        }

        private void SetResizeData(Grid panel)
        {
            var panelResizeData = GetCollapseGridResize(panel);
            // Only the first Aside in a grid gets here. The others find the stored data, so the
            // root handler is subscribed only once per grid.
            if (panelResizeData == null)
            {
                panelResizeData = new ResizeData(panel, _defaultContentWidth);
                FrameworkElement parent = panel;
                // This walks up the logical parents to the topmost element and attaches the
                // handler there, so window narrowing is seen.
                while (true)
                {
                    if (parent.Parent == null)
                    {
                        Console.WriteLine(parent.DesiredSize);
                        parent.SizeChanged += panelResizeData.RootSizeChanged;
                        SetCollapseGridResize(panel, panelResizeData);
                        break;
                    }

                    parent = (FrameworkElement)parent.Parent;
                }
            }
        }

        private double _prevExpandedWidth = _defaultContentWidth;

        private void GridSplitter_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            var grid = Parent as Grid;

            if (grid == null)
            {
                throw new Exception("Parent has to be System.Windows.Controls.Grid");
            }

            var change = e.HorizontalChange;
            if (Orientation == HorizontalAlignment.Right)
            {
                change *= -1;
            }

            var column = Grid.GetColumn(this);

            // The room left to take is the total actual width of the star columns minus their
            // minimum widths, less one more pixel. For example, star columns at 500 and 300 with
            // minimums of 200 each give 800 - 400 - 1 = 399.
            var sum = grid.ColumnDefinitions
                .Where(a => a.Width.IsStar)
                .Sum(a => a.ActualWidth);

            var sumMin = grid.ColumnDefinitions
                .Where(a => a.Width.IsStar)
                .Sum(a => a.MinWidth);
            sum -= sumMin;

            sum--;

            double newWidth = grid.ColumnDefinitions[column].ActualWidth + change;

            // A drag larger than the room is clamped. Continuing the example, a change of 450
            // makes the new width ActualWidth + 399.
            if (sum - change < 0)
            {
                newWidth = grid.ColumnDefinitions[column].ActualWidth + sum;
            }

            // A drag that would go below the default width is ignored rather than clamped, so a
            // 300 px column dragged by -100 stays at 300.
            if (newWidth < _defaultContentWidth)
            {
                return;
            }

            grid.ColumnDefinitions[column].Width = new GridLength(newWidth);
        }

        /// <summary>
        /// The open button and the close button both simply toggle.
        /// </summary>
        private void OpenOrClose_Button_OnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            SetExpanded(true);
        }

        private void SetExpanded(bool toggleMode, bool expanded = true, double? defaultWidth = null)
        {
            var grid = Parent as Grid;

            if (grid == null)
            {
                throw new Exception("Parent has to be System.Windows.Controls.Grid");
            }

            // Before the state changes, an expanded aside's current width is saved as the width to
            // restore. A finite defaultWidth above 240 overrides it, also on a collapsed aside, so
            // SetIsExpanded(true, 300) sets the column to 300, while a value of 200 keeps ActualWidth.
            var useDefaultWidth = defaultWidth.HasValue && defaultWidth > _defaultContentWidth && !double.IsNaN(defaultWidth.Value) && !double.IsInfinity(defaultWidth.Value);
            if (IsExpanded || useDefaultWidth)
            {
                _prevExpandedWidth = useDefaultWidth
                    ? defaultWidth.Value
                    : ActualWidth;
            }

            if (toggleMode)
            {
                IsExpanded = !IsExpanded;
            }
            else
            {
                IsExpanded = expanded;
            }

            var length = Grid.GetColumn(this);
            // A collapsed column is sized Auto, so it shrinks to whatever the collapsed template
            // needs.
            grid.ColumnDefinitions[length].Width = IsExpanded ? new GridLength(_prevExpandedWidth) : new GridLength(0, GridUnitType.Auto);
        }

        public void ToggleIsExpanded()
        {
            SetExpanded(true);
        }

        public void SetIsExpanded(bool expanded, double? defaultWidth)
        {
            SetExpanded(false, expanded, defaultWidth);
        }
    }
}
