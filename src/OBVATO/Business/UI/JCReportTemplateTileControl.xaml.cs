using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The tile of a menu entry: its icon and name, running its command (DataContext: the tile item).
	/// </summary>
	public partial class JCReportTemplateTileControl : JCTileControl
	{
		public JCReportTemplateTileControl()
		{
			InitializeComponent();
		}
	}
}
