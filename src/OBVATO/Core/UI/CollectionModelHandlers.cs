/*
 * Delegates for item added, item removed and selection-changed notifications; removal handlers
 * return a Task.
 */
using System.Threading.Tasks;

namespace OBVATO.Core.UI
{
    public delegate void ItemAddedEventHandler(object sender, object item);

    public delegate Task ItemRemovedHandler(object sender, object item);

    public delegate void ItemsSelectionChangedHandler(object sender, object[] items);
}
