using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The control a view shows in place of its content when the user may not read it: the
	/// message that the read rights are missing, centred.
	/// </summary>
	public class JCInvalidReadRightsControl : JCCoreControl
	{
		public JCInvalidReadRightsControl()
		{
			Content = new TextBlock()
			{
				Text = UIStrings.InvalidReadRights,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center,
				TextWrapping = TextWrapping.Wrap
			};
		}
	}
}
