/*
 * Executable item that supplies the element placed in a toolbar.
 */
using System.Windows;

namespace OBVATO.Core.UI
{
    public interface IJCToolbarItem : IJCExecutableItem
    {
        FrameworkElement ToolBarItemControl { get; set; }
    }
}
