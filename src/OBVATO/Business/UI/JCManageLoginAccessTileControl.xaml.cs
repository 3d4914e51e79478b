using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The tile of the ManageLoginAccess menu: its icon and name, and a button for each of its
	/// commands (disabled when the user may not run it) (DataContext: the tile item).
	/// </summary>
	public partial class JCManageLoginAccessTileControl : JCTileControl
	{
		public JCManageLoginAccessTileControl()
		{
			InitializeComponent();
		}
	}
}
