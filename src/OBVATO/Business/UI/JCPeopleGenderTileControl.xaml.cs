using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The tile of the people by gender: the number of men and of women, opening the list of the physical persons (DataContext: JCPeopleGenderSearchModel).
	/// </summary>
	public partial class JCPeopleGenderTileControl : JCTileControl
	{
		public JCPeopleGenderTileControl()
		{
			InitializeComponent();
		}
	}
}
