using OBVATO.Core.UI;

namespace OBVATO.ESCCRAC.UI
{
	/// <summary>
	/// The enterprise registry search of JCEntrepriseSearchModel (its DataContext): the text, the
	/// search by name or number, the enterprises found and the creation of the one chosen.
	/// </summary>
	public partial class JCEntrepriseSearchControl : JCCoreControl
	{
		public JCEntrepriseSearchControl()
		{
			InitializeComponent();
		}
	}
}
