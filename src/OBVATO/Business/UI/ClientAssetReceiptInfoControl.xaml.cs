using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ReceiptEditView (its DataContext), one a line.
	/// </summary>
	public partial class ClientAssetReceiptInfoControl : JCCoreControl
	{
		public ClientAssetReceiptInfoControl()
		{
			InitializeComponent();
		}
	}
}
