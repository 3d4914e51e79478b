/*
 * Drag-source contract: a drag permission flag, an item source and removal of a dragged item.
 */
using System.Collections;

namespace OBVATO.Core.UI
{
    public interface IJCDragable
    {
        bool AllowDrag { get; }
        void Remove(object item);
        IEnumerable ItemsSource { get; set; }
    }
}
