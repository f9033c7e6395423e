/*
 * Shows a modal list dialog and returns what the user picked, through static helpers that each
 * build a window, fill it, show it and read back the selection. Each helper constructs the window
 * with a selection mode and captions, sets Owner and calls SetItemSource. Some helpers also put
 * text in the filter box. Each then calls ShowDialog. Only a true dialog result, set by the select
 * button or a double-click, makes a helper return the list box selection; otherwise it returns an
 * empty array or default(T). Filtering reads the data type stored by SetItemSource, the checked
 * radio button and the display member path, and replaces the list's Filter predicate on each
 * search.
 */
using Qualeria.Utilities;
using Qualeria.Utilities.Desktop;
using Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace WPF
{
    /// <summary>
    /// Interaction logic for SelectWindow.xaml
    /// </summary>
    public partial class SelectWindow : Window
    {
        /// <summary>
        /// Bit flags combined with OR into filterVisibility; each set bit shows one filter radio
        /// button, e.g. StartsWith | EndsWith = 6 shows two.
        /// </summary>
        public enum FilterTypeVisibility
        {
            Contains = 1,
            StartsWith = 2,
            EndsWith = 4,
        }

        /// <summary>
        /// Override cursor that was active when the window was built, put back by the Closed
        /// handler.
        /// </summary>
        private Cursor _orgCursor;
        /// <summary>
        /// Chooses how _FilterTextBox_Search matches: INameAndID items by their Name, plain objects
        /// by ToString or by the display member path.
        /// </summary>
        private enum ItemSourceDataType
        {
            Object,
            INameAndID
        }

        /// <summary>
        /// Set by SetItemSource before the items are assigned, so every later search sees the right
        /// data type.
        /// </summary>
        private ItemSourceDataType ItemsDataType
        {
            get; set;
        }
        /// <summary>
        /// The shorter constructors pass null for the missing texts, and null makes the full
        /// constructor keep the default captions.
        /// </summary>
        private SelectWindow(SelectionMode selectionMode)
            : this(selectionMode, null, null, null, null)
        { }

        private SelectWindow(SelectionMode selectionMode, string displayMemberPath)
            : this(selectionMode, displayMemberPath, null, null, null)
        { }

        private SelectWindow(SelectionMode selectionMode, string displayMemberPath, string header)
            : this(selectionMode, displayMemberPath, header, null, null)
        { }

        /// <summary>
        /// Field initializers run before the constructor body, so this value is already 1 when the
        /// visibility checks read it.
        /// </summary>
        private int filterVisibility = (int) FilterTypeVisibility.Contains;
        /// <summary>
        /// Builds the window's controls and defaults; the static helpers assign the items
        /// afterwards.
        /// </summary>
        private SelectWindow(SelectionMode selectionMode, string displayMemberPath, string header, string selectButton, string cancelButton)
        {
            InitializeComponent();
            UIHelper.SetStandardIcon(this);

            // The three checks run in the order EndsWith, StartsWith, Contains. The buttons share
            // one group, so the last visible one checked stays checked. With the value 1, only
            // Contains is visible and checked: 1 & 4 = 0, 1 & 2 = 0, 1 & 1 = 1. With 7, all three
            // show and Contains still ends up checked.
            if ((filterVisibility & ((int)FilterTypeVisibility.EndsWith)) > 0)
            {
                _EndsRadioButton.Visibility = Visibility.Visible;
                _EndsRadioButton.IsChecked = true;
            }
            else
            {
                _EndsRadioButton.Visibility = Visibility.Collapsed;
            }

            if ((filterVisibility & ((int)FilterTypeVisibility.StartsWith)) > 0)
            {
                _StartsRadioButton.Visibility = Visibility.Visible;
                _StartsRadioButton.IsChecked = true;
            }
            else
            {
                _StartsRadioButton.Visibility = Visibility.Collapsed;
            }

            if ((filterVisibility & ((int)FilterTypeVisibility.Contains)) > 0)
            {
                _ContainsRadioButton.Visibility = Visibility.Visible;
                _ContainsRadioButton.IsChecked = true;
            }
            else
            {
                _ContainsRadioButton.Visibility = Visibility.Collapsed;
            }

            _ListBox.SelectionMode = selectionMode;
            // An empty path makes the filter compare each item's ToString instead of a property
            // value.
            _ListBox.DisplayMemberPath = string.Empty;
            if (!string.IsNullOrEmpty(displayMemberPath))
                _ListBox.DisplayMemberPath = displayMemberPath;

            if (!string.IsNullOrEmpty(selectButton))
                _selectButtonTextBlock.Text = selectButton;

            if (!string.IsNullOrEmpty(cancelButton))
                _cancelButtonTextBlock.Text = cancelButton;

            // With no header given, the localized default depends on the mode: single selection
            // gets one text, any other mode the "one or more" text.
            _HeaderTextBlock.Text = string.IsNullOrEmpty(header) ?
                selectionMode == SelectionMode.Single ?
                LocalizationResourceFactory.Get("SelectAnEntry") :
                LocalizationResourceFactory.Get("SelectOneOrMoreEntries") :
                header;

            // Only the multi-select helpers use Extended mode, so only they get this tooltip.
            if (selectionMode == SelectionMode.Extended)
                _ListBox.ToolTip = LocalizationResourceFactory.Get("ToSelectMoreEntriesYouMustHoldCTRLKeyNDownWhileYouSelectEntries");

            //Remove busy cursor from this window
            _orgCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;

            // Restoring on Closed gives the caller its override cursor back however the dialog
            // ends, whether by Select, Cancel or the title bar.
            this.Closed += (s, e) =>
            {
                //Reset busy cursor
                Mouse.OverrideCursor = _orgCursor;
            };
        }

        /// <summary>
        /// Multi-select for INameAndID items: the list shows and filters by Name, and the result is
        /// an empty sequence when the user does not confirm.
        /// </summary>
        public static IEnumerable<T> SelectMultiINameAndID<T>(Window owner, IEnumerable<T> items)
            where T : Qualeria.Utilities.Interfaces.INameAndID
        {
            return SelectMultiINameAndID(owner, items, null, null, null);
        }

        public static IEnumerable<T> SelectMultiINameAndID<T>(Window owner, IEnumerable<T> items,
            string headerLabelCaption)
            where T : Qualeria.Utilities.Interfaces.INameAndID
        {
            return SelectMultiINameAndID(owner, items, headerLabelCaption, null, null);
        }

        public static IEnumerable<T> SelectMultiINameAndID<T>(Window owner, IEnumerable<T> items,
            string headerLabelCaption, string selectButtonCaption, string cancelButtonCaption)
            where T : Qualeria.Utilities.Interfaces.INameAndID
        {
            // "Name" as display member path, together with the INameAndID data type, makes the
            // filter compare each item's Name.
            SelectWindow selectWindow = new SelectWindow(SelectionMode.Extended, "Name", headerLabelCaption, selectButtonCaption, cancelButtonCaption);
            // Without an owner the application's main window becomes the owner.
            selectWindow.Owner = owner ?? Application.Current.MainWindow;
            selectWindow.SetItemSource(items, ItemSourceDataType.INameAndID);

            // ShowDialog blocks until the window closes; only a true result, set by the select
            // button or a double-click, returns the selection.
            bool? dialogResult = selectWindow.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
                return selectWindow.GetSelectedItems<T>();

            // Returns an empty array rather than null, so callers can enumerate the result
            // directly.
            return new T[] { };
        }

        public static T SelectSingleINameAndID<T>(Window owner, IEnumerable<T> items)
            where T : Qualeria.Utilities.Interfaces.INameAndID
        {
            return SelectSingleINameAndID(owner, items, null, null, null);
        }

        public static T SelectSingleINameAndID<T>(Window owner, IEnumerable<T> items,
            string headerLabelCaption)
            where T : Qualeria.Utilities.Interfaces.INameAndID
        {
            return SelectSingleINameAndID(owner, items, headerLabelCaption, null, null);
        }

        public static T SelectSingleINameAndID<T>(Window owner, IEnumerable<T> items,
            string headerLabelCaption, string selectButtonCaption, string cancelButtonCaption)
            where T : Qualeria.Utilities.Interfaces.INameAndID
        {
            // Single mode lets the list hold at most one selected item, so FirstOrDefault below
            // returns either that item or default(T).
            SelectWindow selectWindow = new SelectWindow(SelectionMode.Single, "Name", headerLabelCaption, selectButtonCaption, cancelButtonCaption);

            selectWindow.Owner = owner ?? Application.Current.MainWindow;
            selectWindow.SetItemSource(items, ItemSourceDataType.INameAndID);
            bool? dialogResult = selectWindow.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
                return selectWindow.GetSelectedItems<T>().FirstOrDefault();

            // For reference types default(T) is null, so callers must check for null after a
            // cancel.
            return default(T);
        }

        /// <summary>
        /// Single selection of arbitrary objects; with no display member path, the list and the
        /// filter use each item's ToString.
        /// </summary>
        public static T SelectSingle<T>(Window owner, IEnumerable<T> items)
        {
            return SelectSingle(owner, items, null, null, null, null, null);
        }

        public static T SelectSingle<T>(Window owner, IEnumerable<T> items, string displayMemberPath)
        {
            return SelectSingle(owner, items, displayMemberPath, null, null, null, null);
        }

        public static T SelectSingle<T>(Window owner, IEnumerable<T> items, string displayMemberPath,
            string headerLabelCaption, string selectButtonCaption, string cancelButtonCaption, string searchText = null, bool showInTaskBar = false)
        {
            // Without an owner, the result of GetActiveWindow becomes the parent. If that is null,
            // the window is built directly and Owner stays null.
            Window parent = owner ?? Application.Current.GetActiveWindow();
            SelectWindow selectWindow = null;
            if (parent != null)
                selectWindow = parent.ExecuteThreadSafeAction(() => { return new SelectWindow(SelectionMode.Single, displayMemberPath, headerLabelCaption, selectButtonCaption, cancelButtonCaption); });
            else
                selectWindow = new SelectWindow(SelectionMode.Single, displayMemberPath, headerLabelCaption, selectButtonCaption, cancelButtonCaption);
            selectWindow.Owner = parent;

            selectWindow.ShowInTaskbar = showInTaskBar;
            // Uses the Object data type, so filtering goes by ToString or the display member path,
            // never by INameAndID.Name.
            selectWindow.SetItemSource(items);
            // The text is placed before ShowDialog, so any search run on this box reads it as the
            // filter.
            if (searchText != null)
                selectWindow._FilterTextBox.Text = searchText;

            bool? dialogResult = selectWindow.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
                return selectWindow.GetSelectedItems<T>().FirstOrDefault();

            return default(T);
        }

        public static IEnumerable<T> SelectMulti<T>(Window owner, IEnumerable<T> items, IEnumerable<T> selectedItems = null)
        {
            // 400 by 600 matches the size set in the window's markup, so this overload keeps the
            // default size.
            return SelectMulti(owner, items, null, null, null, null, null, 400, 600, selectedItems);
        }

        public static IEnumerable<T> SelectMulti<T>(Window owner, IEnumerable<T> items,
            string displayMemberPath, int width = 400, int height = 600, IEnumerable<T> selectedItems = null)
        {
            return SelectMulti(owner, items, displayMemberPath, null, null, null, null, width, height, selectedItems);
        }

        public static IEnumerable<T> SelectMulti<T>(Window owner, IEnumerable<T> items,
            string displayMemberPath, string headerLabelCaption, string selectButtonCaption, string cancelButtonCaption, string searchText = null, int width = 400, int height = 600, IEnumerable<T> selectedItems = null)
        {
            Window parent = owner ?? Application.Current.GetActiveWindow();

            SelectWindow selectWindow = null;
            if (parent != null)
                selectWindow = parent.ExecuteThreadSafeAction(() => { return new SelectWindow(SelectionMode.Extended, displayMemberPath, headerLabelCaption, selectButtonCaption, cancelButtonCaption); });
            else
                selectWindow = new SelectWindow(SelectionMode.Extended, displayMemberPath, headerLabelCaption, selectButtonCaption, cancelButtonCaption);
            selectWindow.Owner = parent;
            // The preselected items are passed on here and marked in the list before the dialog
            // opens.
            selectWindow.SetItemSource(items, ItemSourceDataType.Object, selectedItems);

            selectWindow.Width = width;
            selectWindow.Height = height;
            if (searchText != null)
                selectWindow._FilterTextBox.Text = searchText;

            bool? dialogResult = selectWindow.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
                return selectWindow.GetSelectedItems<T>();

            return new T[] { };
        }

        /// <summary>
        /// Copies the items with ToList into a ListCollectionView, so later changes to the source
        /// enumerable do not show up in the list.
        /// </summary>
        private void SetItemSource<T>(IEnumerable<T> selectableItems, ItemSourceDataType dataType = ItemSourceDataType.Object, IEnumerable<T> selectedItems = null)
        {
            using (new BusyCursor())
            {
                ItemsDataType = dataType;
                _ListBox.ItemsSource = new ListCollectionView(selectableItems.ToList());
                
                // Items are matched by ToString equality, not by reference. Every list item whose
                // text equals a preselected item's text gets selected, even when they are
                // different objects. Each list item is compared with every preselected item.
                if (selectedItems != null)
                {
                    foreach (var item in _ListBox.ItemsSource)
                    {
                        foreach (var selectedItem in selectedItems)
                        {
                            if (selectedItem.ToString() == item.ToString())
                                _ListBox.SelectedItems.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cast is deferred, so the returned sequence reads the list box selection when the caller
        /// enumerates it.
        /// </summary>
        private IEnumerable<T> GetSelectedItems<T>()
        {
            return _ListBox.SelectedItems.Cast<T>();
        }

        private void _SelectButton_Click(object sender, RoutedEventArgs e)
        {
            // A true DialogResult is what makes the static helpers return the selection instead of
            // an empty result.
            this.DialogResult = true;
            Close();
        }

        private void _CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // False makes the helpers return an empty sequence or default(T).
            this.DialogResult = false;
            Close();
        }

        /// <summary>
        /// Switching the match type reruns the search with the current text, so the list reflects
        /// the new mode at once.
        /// </summary>
        private void _FilterTypeChanged(object sender, RoutedEventArgs e)
        {
            _FilterTextBox_Search(_FilterTextBox, new RoutedEventArgs());
        }
        /// <summary>
        /// A double-click confirms only when an item is selected and the pointer is at least 45
        /// pixels from the window's right edge. Double-clicks on the scrollbar area are ignored:
        /// with a width of 400, any X of 355 or more does nothing.
        /// </summary>
        private void _ListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_ListBox.SelectedItem != null)
            {
                Point m = e.MouseDevice.GetPosition(this);
                if (m.X < this.Width - (/* top bar X button should be larger than scrollviewer*/30 + 15 /* scrollviewer margin + width*/))
                    _SelectButton_Click(_ListBox, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Replaces the list's Filter predicate using the lowercased text, the data type and the
        /// checked radio button. With empty text, StartsWith, Contains and EndsWith all return
        /// true, so every item shows again.
        /// </summary>
        private void _FilterTextBox_Search(object sender, RoutedEventArgs e)
        {
            var filterText = _FilterTextBox.Text.ToLower();
            _ListBox.Items.Filter = a => (a != null); //BUGFIX Enterprise 4.8.0 Workaround Selected items blank

            // The IsEmpty test runs after the non-null filter is set, so an empty or all-null list
            // keeps only that filter.
            if (!_ListBox.Items.IsEmpty && ItemsDataType == ItemSourceDataType.INameAndID)
            {
                // Each predicate keeps an item only if it is among the list items whose lowercased
                // Name matches. For example, the text "Ab" becomes "ab" and keeps Name "Abc" under
                // StartsWith. The whole item list is rescanned for every item tested.
                if (_StartsRadioButton.IsChecked.HasValue && _StartsRadioButton.IsChecked.Value)
                    _ListBox.Items.Filter = a => _ListBox.Items.Cast<Qualeria.Utilities.Interfaces.INameAndID>().Where(p =>
                                    p.Name.ToLower().StartsWith(filterText)).
                                        Contains(a as Qualeria.Utilities.Interfaces.INameAndID);
                else if (_ContainsRadioButton.IsChecked.HasValue && _ContainsRadioButton.IsChecked.Value)
                    _ListBox.Items.Filter = a => _ListBox.Items.Cast<Qualeria.Utilities.Interfaces.INameAndID>().Where(p =>
                                    p.Name.ToLower().Contains(filterText)).
                                        Contains(a as Qualeria.Utilities.Interfaces.INameAndID);
                else if (_EndsRadioButton.IsChecked.HasValue && _EndsRadioButton.IsChecked.Value)
                    _ListBox.Items.Filter = a => _ListBox.Items.Cast<Qualeria.Utilities.Interfaces.INameAndID>().Where(p =>
                                    p.Name.ToLower().EndsWith(filterText)).
                                        Contains(a as Qualeria.Utilities.Interfaces.INameAndID);
                else
                    _ListBox.Items.Filter = a => _ListBox.Items.Cast<Qualeria.Utilities.Interfaces.INameAndID>().Where(p =>
                                    p.Name.ToLower().Contains(filterText)).
                                        Contains(a as Qualeria.Utilities.Interfaces.INameAndID);
            }
            else if (!_ListBox.Items.IsEmpty && ItemsDataType == ItemSourceDataType.Object)
            {
                // A display member path means the filter reads that property through Getter and
                // compares its ToString value; otherwise the item's own ToString is compared.
                string member = _ListBox.DisplayMemberPath;
                if (string.IsNullOrEmpty(member))
                {
                    if (_StartsRadioButton.IsChecked.HasValue && _StartsRadioButton.IsChecked.Value)
                        _ListBox.Items.Filter = a => a.ToString().ToLower().StartsWith(filterText);
                    else if (_ContainsRadioButton.IsChecked.HasValue && _ContainsRadioButton.IsChecked.Value)
                        _ListBox.Items.Filter = a => a.ToString().ToLower().Contains(filterText);
                    else if (_EndsRadioButton.IsChecked.HasValue && _EndsRadioButton.IsChecked.Value)
                        _ListBox.Items.Filter = a => a.ToString().ToLower().EndsWith(filterText);
                    else
                        _ListBox.Items.Filter = a => a.ToString().ToLower().Contains(filterText);
                }
                else
                {
                    if (_StartsRadioButton.IsChecked.HasValue && _StartsRadioButton.IsChecked.Value)
                        _ListBox.Items.Filter = a =>
                            (Getter.GetPropertyOfObject(a, member)).ToString().ToLower().StartsWith(filterText);
                    else if (_ContainsRadioButton.IsChecked.HasValue && _ContainsRadioButton.IsChecked.Value)
                        _ListBox.Items.Filter = a =>
                            (Getter.GetPropertyOfObject(a, member)).ToString().ToLower().Contains(filterText);
                    else if (_EndsRadioButton.IsChecked.HasValue && _EndsRadioButton.IsChecked.Value)
                        _ListBox.Items.Filter = a =>
                            (Getter.GetPropertyOfObject(a, member)).ToString().ToLower().EndsWith(filterText);
                    else
                        _ListBox.Items.Filter = a =>
                            (Getter.GetPropertyOfObject(a, member)).ToString().ToLower().Contains(filterText);
                }
            }
        }
    }
}
