using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The control a view shows when it has none of its own (JCCoreView.GetDefaultControl): the
	/// view's title, centred.
	/// </summary>
	public class JCUnavailableControl : JCCoreControl
	{
		public JCUnavailableControl()
		{
			var text = new TextBlock()
			{
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center,
				TextWrapping = TextWrapping.Wrap
			};
			text.SetBinding(TextBlock.TextProperty, new Binding("Title"));
			Content = text;
		}
	}
}
