/*
 * Supplies static helpers for DataGrid screens: an attached command run on cell double-clicks, key
 * and focus handlers for editing cells through text boxes, and two routines that write grid
 * contents to a file. The double-click handler reads its command from the static Command property,
 * which all attached grids share. The detailed export reads every value by reflection along each
 * column's binding path, while the simple export goes through a clipboard copy of the whole grid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Localization;
using System.Diagnostics;
using Microsoft.Win32;
using System.Reflection;
using System.Security.Permissions;

namespace WPF
{
    public class DataGridHelper
    {
        #region DoubleClickCommand

        /// <summary>
        /// Setting it on anything but a DataGrid throws ArgumentException; otherwise the value is
        /// copied into the static Command, so the value set most recently is what every attached
        /// grid executes.
        /// </summary>
        public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.RegisterAttached("DoubleClickCommand", typeof(ICommand), typeof(DataGridHelper),
                new FrameworkPropertyMetadata((d, e) =>
                {
                    var dataGrid = d as DataGrid;
                    if (!(d is DataGrid)) throw new ArgumentException("Can only be used on data grids");
                    // Removing before adding keeps a single subscription when the property is set
                    // several times on one grid, so one double-click runs the command once.
                    dataGrid.PreviewMouseDoubleClick -= dataGrid_PreviewMouseDoubleClick;
                    dataGrid.PreviewMouseDoubleClick += dataGrid_PreviewMouseDoubleClick;
                    Command = e.NewValue as ICommand;
                }));


        private static void dataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            IInputElement mouseDevice = e.MouseDevice.DirectlyOver;
            // Acts only when the element directly under the mouse has a DataGridCell as its
            // logical parent, such as the text element of a plain text column; clicks on headers
            // or empty grid area do nothing. The command always gets a null parameter and the
            // event stays unhandled.
            if (mouseDevice != null && mouseDevice is FrameworkElement && ((FrameworkElement)mouseDevice).Parent is DataGridCell)
            {
                if (Command != null && Command.CanExecute(null))
                {
                    Command.Execute(null);
                }
            }
        }

        public static void SetDoubleClickCommand(UIElement element, ICommand value)
        {
            element.SetValue(DoubleClickCommandProperty, value);
        }
        public static ICommand GetDoubleClickCommand(UIElement element)
        {
            return (ICommand)element.GetValue(DoubleClickCommandProperty);
        }

        public static ICommand Command { get; set; }

        #endregion DoubleClickCommand

        /// <summary>
        /// Return and Down move focus down, Up moves it up and Shift+Tab moves to the previous
        /// element; plain Tab and other keys keep their default behaviour, and nothing happens when
        /// the text box's Text has no binding.
        /// </summary>
        public static void DataGridTextBox_PreviewKeyDown(object sender, RoutedEventArgs e)
        {
            TextBox d = e.OriginalSource as TextBox;
            KeyEventArgs k = e as KeyEventArgs;

            if (k != null && d != null)
            {
                Key key = k.Key;

                // Handle return, arrow keys and shift-tab as navigation.
                BindingExpression be = d.GetBindingExpression(TextBox.TextProperty);

                if (be != null)
                {
                    TraversalRequest t = null;
                    switch (key)
                    {
                        case Key.Return:
                        case Key.Down:
                        case Key.Up:
                            t = new TraversalRequest(key == Key.Up ? FocusNavigationDirection.Up : FocusNavigationDirection.Down);
                            break;
                        case Key.Tab:
                            // Modifiers must equal Shift exactly, so Ctrl+Shift+Tab is not treated
                            // as backward navigation.
                            if (Keyboard.Modifiers == ModifierKeys.Shift)
                            {
                                t = new TraversalRequest(FocusNavigationDirection.Previous);
                            }
                            break;
                    }
                    if (t != null)
                    {
                        // The edited text is pushed to the source before focus leaves, whatever
                        // the binding's update trigger is; marking the event handled then keeps
                        // the key from reaching the grid's own handling.
                        be.UpdateSource();
                        d.MoveFocus(t);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// When a cell itself gets focus, editing starts, its row becomes the only selected row and
        /// focus moves into the first TextBox in the cell so typing goes straight into the editor.
        /// When focus comes from a TextBox inside a cell, only the selection is synced: the cell is
        /// selected in cell selection modes, or its row alone in full-row mode.
        /// </summary>
        public static void DataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            DataGridCell dataGridCell = e.OriginalSource as DataGridCell;
            if (dataGridCell != null)
            {
                var dataGrid = (DataGrid)sender;
                dataGrid.BeginEdit(e);

                DataGridRow row = UIHelper.TryFindParent<DataGridRow>(e.OriginalSource as DataGridCell);

                if (row != null)
                {
                    (sender as DataGrid).SelectedItem = null;
                    row.IsSelected = true;
                }

                TextBox txtBox = GetFirstChildByType<TextBox>(e.OriginalSource as DataGridCell);
                if (txtBox != null && txtBox.IsFocused == false)
                {
                    txtBox.Focus();
                }

            }
            else
            {
                TextBox textBox = e.OriginalSource as TextBox;
                if (textBox != null)
                {
                    dataGridCell = UIHelper.TryFindParent<DataGridCell>(textBox);
                    if (dataGridCell != null)
                    {
                        var dataGrid = (DataGrid)sender;
                        if (dataGrid != null)
                        {
                            if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                            {
                                if (!dataGridCell.IsSelected)
                                {
                                    dataGridCell.IsSelected = true;
                                }
                                if (!dataGridCell.IsFocused && !textBox.IsFocused)
                                {
                                    dataGridCell.Focus();
                                }
                            }
                            else
                            {
                                DataGridRow row = UIHelper.FindVisualParent<DataGridRow>(dataGridCell);
                                if (row != null && !row.IsSelected)
                                {
                                    dataGrid.SelectedItem = null;
                                    row.IsSelected = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search in visual-tree order: each child is tested before its descendants and
        /// the first match wins. Returns null when nothing matches or the element has no visual
        /// children yet, for example before its template is applied.
        /// </summary>
        private static T GetFirstChildByType<T>(DependencyObject prop) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(prop); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(prop, i);

                if (child == null)
                    continue;

                T castedProp = child as T;
                if (castedProp != null)
                    return castedProp;

                T childOfChild = GetFirstChildByType<T>(child);

                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }

        #region ExportDataGrid
        /// <summary>
        /// All cells are selected and copied with headers, and the clipboard's comma-separated text
        /// is written to the file. Afterwards the previous grid selection is gone,
        /// ClipboardCopyMode stays IncludeHeader and the clipboard is empty; the file is created or
        /// overwritten before the copy runs.
        /// </summary>
        public static void ExportDataGridToFileSimple(DataGrid dg, string filePath)
        {
            using (StreamWriter swOut = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                dg.SelectAllCells();
                dg.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
                ApplicationCommands.Copy.Execute(null, dg);

                //Unselect above selected rows
                dg.UnselectAllCells();

                // If the clipboard holds no comma-separated data the cast yields null and only an
                // empty line is written.
                string itemString = (string)Clipboard.GetData(DataFormats.CommaSeparatedValue);
                Clipboard.Clear();
                swOut.WriteLine(itemString);

            }
        }



        /// <summary>
        /// filePath only seeds the dialog's file name and folder; the file written is the one the
        /// user picks, and cancelling writes nothing. Rows come from ItemsSource in source order,
        /// not the grid's current sort or filter, and any failure, including a grid without
        /// ItemsSource, ends in an error dialog rather than an exception.
        /// </summary>
        public static void ExportDataGridToFile(DataGrid dg, string filePath)
        {
            string fileName = string.IsNullOrEmpty(filePath) ? string.Empty : System.IO.Path.GetFileName(filePath);
            string inDir = string.IsNullOrEmpty(filePath) ? string.Empty : System.IO.Path.GetDirectoryName(filePath);
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog
            {
                AddExtension = true,
                CheckPathExists = true,
                DefaultExt = "csv",
                OverwritePrompt = true,
                Filter = Localization.LocalizationResourceFactory.Get("Common_Filter_CsvFilesCsvAllFiles"),
                FileName = fileName,
                InitialDirectory = inDir,
            };

            if (dlg.ShowDialog() == false)
            {
                return;
            }

            filePath = dlg.FileName;

            try
            {
                using (StreamWriter swOut = new StreamWriter(filePath, false, Encoding.UTF8))
                {
                    // A header row is written only when both row and column headers are shown;
                    // with HeadersVisibility set to Column alone no header row appears. Headers
                    // are upper-cased with the current culture.
                    if (dg.HeadersVisibility == DataGridHeadersVisibility.All)
                    {
                        string line = string.Empty;
                        foreach (DataGridColumn col in dg.Columns)
                        {
                            // The same filter is applied here and to every data row, so headers
                            // and values stay aligned; visible columns without a header are left
                            // out of both.
                            if (col != null && col.Header != null && col.Visibility == Visibility.Visible)
                            {
                                line += col.Header.ToString().ToUpper() + ";";
                            }
                        }
                        swOut.WriteLine(line);
                    }
                    foreach (var item in dg.ItemsSource)
                    {
                        List<string> line = new List<string>();
                        foreach (DataGridColumn col in dg.Columns)
                        {
                            if (col != null && col.Header != null && col.Visibility == Visibility.Visible)
                            {
                                if (col is DataGridBoundColumn)
                                {
                                    DataGridBoundColumn bCol = col as DataGridBoundColumn;
                                    // ClipboardContentBinding takes precedence, so a column can
                                    // export a different value than it displays.
                                    if (bCol.ClipboardContentBinding != null)
                                    {
                                        line.Add(GetMyPropertyValue(item, bCol.ClipboardContentBinding as Binding));
                                    }
                                    else
                                    {
                                        line.Add(GetMyPropertyValue(item, bCol.Binding as Binding));
                                    }
                                    continue;
                                }
                                else if (col is DataGridTemplateColumn)
                                {
                                    var bCol = (col as DataGridTemplateColumn);
                                    // Template columns export only through
                                    // ClipboardContentBinding; without one the value is an empty
                                    // string.
                                    line.Add(GetMyPropertyValue(item, bCol.ClipboardContentBinding as Binding));
                                    continue;
                                }
                                // Other column types write the literal n/a so later values keep
                                // their position.
                                line.Add("n/a");
                            }
                        }
                        swOut.WriteLine(String.Join(";", line));
                    }
                }
                Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
            }
            catch (Exception e)
            {
                WPFCommonDialogs.ShowErrorDialog(e.Message);
            }

        }

        /// <summary>
        /// Only the binding's Path and StringFormat are used; converters and binding sources are
        /// ignored, and a missing binding or empty path gives an empty string.
        /// </summary>
        private static string GetMyPropertyValue(object myObject, Binding binding)
        {
            string propertyName = binding?.Path?.Path;

            if (string.IsNullOrEmpty(propertyName))
            {
                return string.Empty;
            }
            return GetFormattedValue(GetPropValue(myObject, propertyName), binding.StringFormat);
        }

        /// <summary>
        /// Follows a dotted path one public property at a time: for Customer.Name on an order it
        /// reads order.Customer, then its Name. Returns null as soon as a step is null, a segment
        /// names no property (an indexed segment like Items[0] never matches), or reading throws.
        /// </summary>
        public static object GetPropValue(object obj, string name)
        {
            try
            {
                foreach (string part in name.Split('.'))
                {
                    if (obj == null)
                    {
                        return null;
                    }

                    Type type = obj.GetType();
                    PropertyInfo info = type.GetProperty(part);
                    if (info == null)
                    {
                        return null;
                    }

                    obj = info.GetValue(obj, null);
                }
                return obj;
            }
            catch
            {
                return null;
            }
        }




        /// <summary>
        /// With a format, only IFormattable values such as numbers and dates use it, under the
        /// current culture because the provider is null: 3.5m with N2 gives 3.50 under an English
        /// culture. Other values fall back to ToString.
        /// </summary>
        private static string GetFormattedValue(Object myObject, string stringFormat)
        {
            if (myObject == null)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(stringFormat))
            {
                return myObject.ToString();
            }

            IFormattable formattable = myObject as IFormattable;

            if (formattable != null)
            {
                return formattable.ToString(stringFormat, null);
            }
            return myObject.ToString();
        }
        #endregion ExportDataGrid
    }
}
