using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The control of a view that holds several views of the same data (by matter, by client...):
	/// it shows the control of the view selected (the DataContext's SelectedControlView), and
	/// follows the selection.
	/// </summary>
	public class JCMultipleViewControl : JCCoreControl
	{
		public JCMultipleViewControl()
		{
			var content = new ContentControl()
			{
				HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
				VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch
			};
			content.SetBinding(ContentControl.ContentProperty, new Binding("SelectedControlView"));
			Content = content;
		}
	}
}
