using OBVATO.Core.UI;

namespace OBVATO.ESCCRAC.UI
{
	/// <summary>
	/// The tile that opens the enterprise registry search to create a moral actor (DataContext: the
	/// tile item).
	/// </summary>
	public partial class JCEntrepriseSearchTileControl : JCTileControl
	{
		public JCEntrepriseSearchTileControl()
		{
			InitializeComponent();
		}
	}
}
