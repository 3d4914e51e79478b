using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The client card's fields (DataContext: ClientEditView).
	/// </summary>
	public partial class ClientEditControl : JCCoreControl
	{
		public ClientEditControl()
		{
			InitializeComponent();
		}
	}
}
