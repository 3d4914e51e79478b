using OBVATO.Core.UI;

namespace OBVATO.Business.UI.Control
{
	/// <summary>
	/// The text of one plural (accord) field and its preview (DataContext: JDocPluralDetailModel).
	/// </summary>
	public partial class PluralDetailControl : JCCoreControl
	{
		public PluralDetailControl()
		{
			InitializeComponent();
		}
	}
}
