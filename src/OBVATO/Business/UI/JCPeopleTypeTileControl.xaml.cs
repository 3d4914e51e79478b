using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The tile of the people by type: the number of physical and of moral persons, opening the list of the people (DataContext: JCPeopleTypeSearchModel).
	/// </summary>
	public partial class JCPeopleTypeTileControl : JCTileControl
	{
		public JCPeopleTypeTileControl()
		{
			InitializeComponent();
		}
	}
}
