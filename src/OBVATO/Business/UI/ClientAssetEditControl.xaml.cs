using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The client asset fields and its transactions (DataContext: ClientAssetEditView).
	/// </summary>
	public partial class ClientAssetEditControl : JCCoreControl
	{
		public ClientAssetEditControl()
		{
			InitializeComponent();
		}
	}
}
