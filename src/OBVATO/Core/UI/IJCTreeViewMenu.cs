using System.Collections.ObjectModel;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interface to implement for adding treeview menu options
    /// </summary>
    public interface IJCTreeViewMenu
    {
        /// <summary>
        /// List of treeview items menu options to add at the top
        /// </summary>
        ObservableCollection<IJCExecutableItem> TopTreeViewItems { get;}
        /// <summary>
        /// List of treeview items menu options to add at the bottom
        /// </summary>
        ObservableCollection<IJCExecutableItem> BottomTreeViewItems { get; }

        /// <summary>
        /// Menu container model that exposes available actions
        /// </summary>
        ContainerModel MenuContainerModel { get; set; }
    }
}
