using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The tile of a search: the text searched in the list of the search model and the button (or
	/// Enter) that runs the search.
	/// </summary>
	public class JCSearchTileControl : JCTileControl
	{
		public JCSearchTileControl()
		{
			HeightSpan = 2;
			WidthSpan = 4;

			var title = new TextBlock() { TextWrapping = TextWrapping.Wrap };
			title.SetBinding(TextBlock.TextProperty, new Binding("Title"));

			var text = new TextBox();
			text.SetBinding(TextBox.TextProperty, new Binding("CollectionModel.Filter") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
			text.KeyDown += Text_KeyDown;

			var search = new Button() { Style = ResourceDictionary["SearchButton"] as Style, ToolTip = UIStrings.ToolTipSearch };
			search.SetBinding(Button.CommandProperty, new Binding("SearchCommand"));
			DockPanel.SetDock(search, Dock.Right);

			var line = new DockPanel() { LastChildFill = true };
			line.Children.Add(search);
			line.Children.Add(text);

			var panel = new StackPanel() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5) };
			panel.Children.Add(title);
			panel.Children.Add(line);
			Content = panel;
		}

		private void Text_KeyDown(object sender, KeyEventArgs e)
		{
			var model = DataContext as JCSearchModel;
			if (e.Key == Key.Enter && model != null && model.SearchCommand.CanExecute(null))
			{
				model.SearchCommand.Execute(null);
				e.Handled = true;
			}
		}
	}
}
