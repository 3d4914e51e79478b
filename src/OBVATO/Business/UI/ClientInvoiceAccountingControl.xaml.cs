using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ClientInvoiceAccountingView (its DataContext), one a line.
	/// </summary>
	public partial class ClientInvoiceAccountingControl : JCCoreControl
	{
		public ClientInvoiceAccountingControl()
		{
			InitializeComponent();
		}
	}
}
