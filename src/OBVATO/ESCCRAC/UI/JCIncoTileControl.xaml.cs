using OBVATO.Core.UI;

namespace OBVATO.ESCCRAC.UI
{
	/// <summary>
	/// The tile of an incorporation: its name and the jurisdiction chosen in its drop-down (the
	/// tile focuses it when enlarged), starting the incorporation (DataContext: JCIncoTileItemModel).
	/// </summary>
	public partial class JCIncoTileControl : JCTileControl
	{
		public JCIncoTileControl()
		{
			InitializeComponent();
		}
	}
}
