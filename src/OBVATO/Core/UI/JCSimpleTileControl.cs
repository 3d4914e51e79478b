using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A tile that runs the DoCommand of its item when clicked and shows the item's name (or its
	/// title) under its icon.
	/// </summary>
	public class JCSimpleTileControl : JCTileControl
	{
		public JCSimpleTileControl()
		{
			HeightSpan = 2;
			WidthSpan = 2;

			var icon = new ContentControl() { Focusable = false, HorizontalAlignment = HorizontalAlignment.Center };
			icon.SetBinding(ContentControl.ContentProperty, new Binding("Icon"));

			var label = new TextBlock() { TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center };
			var text = new PriorityBinding();
			text.Bindings.Add(new Binding("Name"));
			text.Bindings.Add(new Binding("Title"));
			label.SetBinding(TextBlock.TextProperty, text);

			var panel = new StackPanel() { VerticalAlignment = VerticalAlignment.Center };
			panel.Children.Add(icon);
			panel.Children.Add(label);

			var button = new Button() { Content = panel, HorizontalContentAlignment = HorizontalAlignment.Stretch };
			button.SetBinding(Button.CommandProperty, new Binding("DoCommand"));
			button.Style = ResourceDictionary["TileButton"] as Style;
			Content = button;
		}
	}
}
