using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The notifications of a collection model, one per line with its title and message; a double
	/// click opens the selected one.
	/// </summary>
	public class JCNotificationsPanelControl : JCSelectorControl
	{
		public JCNotificationsPanelControl()
		{
			var title = new FrameworkElementFactory(typeof(TextBlock));
			title.SetBinding(TextBlock.TextProperty, new Binding("Title"));
			title.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
			var message = new FrameworkElementFactory(typeof(TextBlock));
			message.SetBinding(TextBlock.TextProperty, new Binding("Message"));
			message.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
			var item = new FrameworkElementFactory(typeof(StackPanel));
			item.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
			item.AppendChild(title);
			item.AppendChild(message);

			var list = new ListBox() { ItemTemplate = new DataTemplate() { VisualTree = item } };
			ScrollViewer.SetHorizontalScrollBarVisibility(list, ScrollBarVisibility.Disabled);
			list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Collection"));
			list.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("SelectedItem") { Mode = BindingMode.TwoWay });
			list.MouseDoubleClick += (s, e) => e.Handled = OpenSelectedItem();
			Content = list;
		}
	}
}
