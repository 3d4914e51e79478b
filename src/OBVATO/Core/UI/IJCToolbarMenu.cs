/*
 * Toolbar contract with separate observable lists of executable items for the left and right
 * sides.
 */
using System.Collections.ObjectModel;

namespace OBVATO.Core.UI
{
    public interface IJCToolbarMenu
    {
        ObservableCollection<IJCExecutableItem> LeftToolbarItems { get; }
        ObservableCollection<IJCExecutableItem> RightToolbarItems { get; }

    }
}
