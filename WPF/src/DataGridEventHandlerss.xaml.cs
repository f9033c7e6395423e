/*
 * Handles a DataGrid cell's preview left-button press so that the click selects either the whole
 * row or just the cell, depending on the grid's selection unit.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPF
{
    public partial class DataGridEventHandlers : ResourceDictionary
    {
        /// <summary>
        /// Method taken from:
        /// https://stackoverflow.com/questions/884356/how-can-i-select-an-entire-row-in-a-wpf-datagrid-by-left-clicking-a-cell
        /// Selects the entire row or cell hierarchically
        /// When in row mode, clicking on a cell selects that entire row.
        /// Otherwise, clicking on a cell selects that cell.
        /// </summary>
        public void SelectDataGridCellAndRow(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;
            // A cell in edit mode is left alone, so clicks inside its editor are not disturbed.
            // Focus is given before selecting, and the grid and row are found by walking up the
            // visual tree from the cell. Any selection unit other than FullRow selects just the
            // cell.
            if (cell != null && !cell.IsEditing)
            {
                if (!cell.IsFocused)
                {
                    cell.Focus();
                }

                DataGrid dataGrid = UIHelper.FindVisualParent<DataGrid>(cell);

                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit == DataGridSelectionUnit.FullRow)
                    {
                        DataGridRow row = UIHelper.FindVisualParent<DataGridRow>(cell);

                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                    else
                    {
                        if (!cell.IsSelected)
                        {
                            cell.IsSelected = true;
                        }
                    }
                }
            }
        }
    }
}
