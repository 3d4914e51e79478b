/*
 * Menu contract exposing an observable list of executable tile items.
 */
using System.Collections.ObjectModel;

namespace OBVATO.Core.UI
{
    public interface IJCTileMenu
    {
        ObservableCollection<IJCExecutableItem> TilesViewItems { get; }
    }
}
