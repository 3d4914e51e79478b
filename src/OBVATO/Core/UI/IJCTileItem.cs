/*
 * Executable item that supplies the element shown as its tile.
 */
using System.Windows;

namespace OBVATO.Core.UI
{
    public interface IJCTileItem : IJCExecutableItem
    {
        FrameworkElement TileControl { get; }
    }
}
