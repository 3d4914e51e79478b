using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ClientPaymentEditView (its DataContext), one a line.
	/// </summary>
	public partial class ClientPaymentEditControl : JCCoreControl
	{
		public ClientPaymentEditControl()
		{
			InitializeComponent();
		}
	}
}
