using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of TrustWithdrawEditView (its DataContext), one a line.
	/// </summary>
	public partial class TrustWithdrawEditControl : JCCoreControl
	{
		public TrustWithdrawEditControl()
		{
			InitializeComponent();
		}
	}
}
