/*
 * Executable tree-view menu entry with a name, an icon, selection and expansion state, and nested
 * sub-items.
 */
using System.Collections.ObjectModel;

namespace OBVATO.Core.UI
{
    public interface IJCTreeViewItem : IJCExecutableItem
    {
        string Name { get; set; }
        object Icon { get; set; }
        bool IsSelected { get; set; }
        bool IsExpanded { get; set; }
        ObservableCollection<IJCExecutableItem> SubTreeViewItems { get; }
    }
}
