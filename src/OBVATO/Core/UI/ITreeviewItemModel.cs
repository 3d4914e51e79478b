/*
 * Contracts for a filterable tree. Each item links to its parent, its root, its children and a
 * view over those children, and carries search-match and filtered-out state. The root tracks the
 * selected item, removes items and holds custom filters.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace OBVATO.Core.UI
{
    public interface ITreeviewItemModel
    {
        bool IsSelected { get; set; }
        bool IsExpanded { get; set; }

        ITreeviewItemModel Parent { get; set; }
        ITreeviewRootModel Root { get; set; }
        IList<ITreeviewItemModel> Children { get; }
        ICollectionView ChildrenView { get; }

        string SearchString { get; }

        bool IsMatch { get; set; }           
        bool IsFilteredOut { get; set; }
        string[] Filter { get; set; }
        JCFilters CustomFilters { get; set; }
    }

    /// <summary>
    /// The root is reached through each item's Root property and keeps the selection shared by the
    /// whole tree.
    /// </summary>
    public interface ITreeviewRootModel
    {
         ITreeviewItemModel SelectedItem { get; set; }
         void Remove(ITreeviewItemModel item);
         JCFilters CustomFilters { get; set; }

    }
}
