using System.Windows.Controls;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A tile of a dashboard or menu: a header over a list of entries; its look comes from the
	/// style it is given.
	/// </summary>
	public class JCTile : HeaderedItemsControl
	{
		public JCTile()
		{
			Focusable = false;
		}
	}
}
