using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The tiles of a menu (IJCTileMenu.TilesViewItems), each shown by its own tile control, laid
	/// out on the tile grid.
	/// </summary>
	public class JCTilesControl : JCCoreControl
	{
		public JCTilesControl()
		{
			var tile = new FrameworkElementFactory(typeof(ContentPresenter));
			tile.SetBinding(ContentPresenter.ContentProperty, new Binding("TileControl"));

			var items = new ItemsControl()
			{
				Focusable = false,
				ItemTemplate = new DataTemplate() { VisualTree = tile },
				ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(JCTileGridControl)))
			};
			items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("TilesViewItems"));
			Content = new ScrollViewer() { Content = items, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
		}
	}
}
