/*
 * Helpers that locate DataGrid rows and cells by searching the visual tree and forcing virtualized
 * containers into existence. GetRow and GetCell first ask the item container generator. On a miss
 * they update layout or apply the row template, scroll the target into view, and ask again.
 * EditRow builds on them to put each editable cell of one row into edit mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace OBVATO.Core.UI
{
    public static class JCControlExtensions
    {
        /// <summary>
        /// Depth-first search that returns the first match in child order, descending into a
        /// child's whole subtree before trying its next sibling. Returns null when no descendant is
        /// a T.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int index = 0; index < numVisuals; index++)
            {
                Visual childUntyped = (Visual)VisualTreeHelper.GetChild(parent, index);
                child = childUntyped as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(childUntyped);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
        /// <summary>
        /// Returns the selected row if it exists, otherwise null if nothing is selected
        /// </summary>
        public static DataGridRow GetSelectedRow(this DataGrid grid)
        {
            return (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem);
        }
        public static DataGridRow GetRow(this DataGrid grid, int index)
        {
            DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                // May be virtualized, bring into view and try again.
                grid.UpdateLayout();
                // Scrolling forces the virtualizing panel to generate the row's container. The
                // index must lie within Items or this indexer throws.
                grid.ScrollIntoView(grid.Items[index]);
                row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }
        public static DataGridCell GetCell(this DataGrid grid, DataGridRow row, int column)
        {
            if (row != null && column >= 0)
            {
                DataGridCellsPresenter presenter = JCControlExtensions.GetVisualChild<DataGridCellsPresenter>(row);

                // try to get the cell but it may possibly be virtualized
                if (presenter == null)
                {
                    // Before the row's template is applied, the cells presenter is not yet in the
                    // visual tree, so the template is applied and the search repeated.
                    row.ApplyTemplate();
                    presenter = JCControlExtensions.GetVisualChild<DataGridCellsPresenter>(row);
                }

                // Cell containers are generated per column index by the presenter, which is not
                // the grid's own generator.
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null)
                {
                    // bring the column into view
                    // because virtualized data may not exist, neither will the cell, so make sure the virtualized cell is brought into view
                    grid.ScrollIntoView(row, grid.Columns[column]);
                    cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;

                }

                return cell;
            }
            // A null row (for example one GetRow could not realize) or a negative column gives
            // null.
            return null;
        }
        public static DataGridCell GetCell(this DataGrid grid, int row, int column)
        {
            var rowContainer = grid.GetRow(row);
            return grid.GetCell(rowContainer, column);
        }
        public static void EditRow(this DataGrid grid, int row)
        {
            var rowContainer = grid.GetRow(row);
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                // Read-only columns are skipped, and cells that still cannot be realized come back
                // null and are left unchanged.
                if (!grid.Columns[i].IsReadOnly)
                {
                    DataGridCell dgc = grid.GetCell(row, i);
                    if (dgc != null)
                    {
                        dgc.IsEditing = true;
                    }
                }
            }
        }
    }
}
