using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ClientRefundEditView (its DataContext), one a line.
	/// </summary>
	public partial class ClientRefundEditControl : JCCoreControl
	{
		public ClientRefundEditControl()
		{
			InitializeComponent();
		}
	}
}
