using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The tool bar of a view (IJCToolbarMenu, its DataContext): its left items on the left and its
	/// right items on the right, in a row; each item is shown by the data template of its type.
	/// </summary>
	public class JCToolBarControl : DockPanel
	{
		public JCToolBarControl()
		{
			LastChildFill = false;

			ItemsControl right = CreateItems(nameof(IJCToolbarMenu.RightToolbarItems));
			SetDock(right, Dock.Right);
			Children.Add(right);

			ItemsControl left = CreateItems(nameof(IJCToolbarMenu.LeftToolbarItems));
			SetDock(left, Dock.Left);
			Children.Add(left);
		}

		private static ItemsControl CreateItems(string path)
		{
			var items = new ItemsControl { Focusable = false };
			var panel = new FrameworkElementFactory(typeof(StackPanel));
			panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			items.ItemsPanel = new ItemsPanelTemplate(panel);
			items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(path));
			return items;
		}
	}
}
