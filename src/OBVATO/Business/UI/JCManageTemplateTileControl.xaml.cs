using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The tile of the ManageTemplate menu: its icon and name, and a button for each of its
	/// commands (disabled when the user may not run it) (DataContext: the tile item).
	/// </summary>
	public partial class JCManageTemplateTileControl : JCTileControl
	{
		public JCManageTemplateTileControl()
		{
			InitializeComponent();
		}
	}
}
