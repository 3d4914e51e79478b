using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Shows the content of a container model under the title of the view it belongs to.
	/// </summary>
	public class JCTitledContainerControl : JCCoreControl
	{
		public JCTitledContainerControl()
		{
			var title = new TextBlock() { Style = ResourceDictionary["TextBoxTitleLevel2"] as Style };
			title.SetBinding(TextBlock.TextProperty, new Binding("Content.DataContext.Title"));
			DockPanel.SetDock(title, Dock.Top);

			var content = new ContentControl() { Focusable = false };
			content.SetBinding(ContentControl.ContentProperty, new Binding("Content"));

			var panel = new DockPanel() { LastChildFill = true };
			panel.Children.Add(title);
			panel.Children.Add(content);
			Content = panel;
		}
	}
}
